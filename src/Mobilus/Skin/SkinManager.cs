/*
 * Finds every skin folder under the application's Skins directory, deserializes each folder's
 * skin.xml into a SkinDefinition, runs its integrity check and keeps them all in SkinList. Other
 * code then looks skins up by display name or folder name and builds asset file paths inside a
 * skin's folder. It also picks the active skin, falling back to "Classic", and fills list boxes
 * and text areas with skin details. GetSkinDefinitions must run before the lookups, since they
 * iterate SkinList.
 */
#region

using System;
using System.IO;
using System.Xml.Serialization;
using Mobilus.Helper;
using Mobilus.Skin.InterfaceObjects;

#endregion

namespace Mobilus.Skin
{
    public class SkinManager
    {
        public static SkinManager Current;
        private string SkinDirectory;
        private SkinDefinition[] SkinList;

        public SkinDefinition ActiveSkin;

        public SkinManager()
        {
            SkinDirectory = Application.GetDirectory("\\Skins\\");
        }


        public void GetSkinDefinitions()
        {
            string[] dirs = Directory.GetDirectories(SkinDirectory);

            SkinList = new SkinDefinition[dirs.Length]; //Range from 0-number of directories
            int i = 0;
            foreach (string dir in dirs)
            {
                var fi = new FileInfo(Path.GetFullPath(dir) + "\\skin.xml");
                string[] tmp = fi.FullName.Split("\\/".ToCharArray());
                // The second-to-last path part is the folder name, so "...\Skins\Classic\skin.xml"
                // gives "Classic". The entry is stored in SkinList before the check because the
                // screens' background loading finds its asset folder through FindSkin. After the
                // loop, ActiveSkin is the last folder's skin.
                ActiveSkin = SkinList[i] = LoadSkin(tmp[tmp.Length - 2]); //the skin being checked is the active one until SetActiveSkin
                SkinList[i].IntegrityCheck();

                Log.Verbose(
                            String.Format("Found skin:{0} by {1}",
                                          SkinList[i].Name, SkinList[i].Author)
                    );
                i++;
            }
        }

        public string GetSkinPath()
        {
            return SkinDirectory;
        }

        public string GetSkinPath(string SkinName)
        {
            SkinDefinition tmp = FindSkin(SkinName);
            if (tmp != null)
                return tmp.SkinDirectoryName;
            return "";
        }

        public SkinDefinition FindSkinByDirectoryName(string DirectoryName)
        {
            // Skins without a Name are skipped, and the first match wins.
            foreach (SkinDefinition skin in SkinList)
                if (skin != null && skin.Name != null)
                {
                    if (skin.SkinDirectoryName == DirectoryName)
                        return skin;
                }
            return null;
        }

        public SkinDefinition FindSkin(string SkinName)
        {
            foreach (SkinDefinition skin in SkinList)
                if (skin != null && skin.Name != null)
                {
                    if (skin.Name == SkinName)
                        return skin;
                }
            return null;
        }

        public string GetAssetPath(string Asset)
        {
            return GetAssetPath(ActiveSkin.Name, Asset);
        }

        public string GetAssetPath(string SkinName, string Asset)
        {
            // If SkinName matches no loaded skin, the folder part is empty and the asset is looked
            // up directly under the Skins directory.
            string loc = SkinDirectory +
                         "\\" +
                         GetSkinPath(SkinName) +
                         "\\" +
                         Asset;
            return Path.GetFullPath(loc);
        }

        public SkinDefinition LoadSkin(string SkinName)
        {
            var x = new XmlSerializer(typeof (SkinDefinition));
            Log.Verbose("Attempting to load Skin Name: [" + SkinName + "]");
            TextReader fr;
            string Fileloc = Application.GetDirectory("\\Skins\\") + SkinName +
                             "\\skin.xml";
            try
            {
                fr = new StreamReader(Fileloc);
            }
            catch
            {
                // Failure to open the file is logged and ends the process through
                // Environment.Exit(-1), so the null return after it is never reached.
                Log.Exception("Could not open " + Fileloc + " Skin Definition!");
                Log.Exception("Fatal Error, Terminating Application");
                System.Environment.Exit(-1);
                return null;
            }
            if (fr == null) return null;

            SkinDefinition ret;
            try
            {
                // The finally closes the reader even when the XML is malformed; the
                // deserialization exception itself still reaches the caller.
                ret = (SkinDefinition) x.Deserialize(fr);
            }
            finally
            {
                fr.Close();
            }
            // The folder name comes from the load argument and overrides any value from the XML,
            // since folder lookups and asset paths depend on it.
            ret.SkinDirectoryName = SkinName;
            return ret;
        }

        public bool SaveSkin(string SkinName)
        {
            SkinDefinition skin = FindSkin(SkinName);
            if (skin == null) return false;
            var x = new XmlSerializer(typeof (SkinDefinition));
            string Fileloc = AppDomain.CurrentDomain.BaseDirectory +
                             "\\..\\SkinExport.xml";
            TextWriter tw = new StreamWriter(Fileloc);
            x.Serialize(tw, skin);
            tw.Close();
            Log.Debug("Skin Exported to:" + Fileloc);
            return true;
        }

        public void SetActiveSkin(string SkinName)
        {
            ActiveSkin = FindSkin(SkinName);
            if (ActiveSkin == null)
                ActiveSkin = FindSkin("Classic");
            if (ActiveSkin == null)
                MobilusApp.Die("Could not activate skin " + SkinName +
                               " or the Fail-Safe 'Classic'");
            ActiveSkin.SetupAuxillary();
        }

        public void SetupDefaultSkin()
        {
            ActiveSkin = FindSkin("Classic");
        }


        public string[] GetSkinList()
        {
            var list = new string[1];
            return list;
        }


        /// <summary>
        /// Add all the skins to a Listbox interace
        /// </summary>
        /// <param name="lb"></param>
        public void GetSkinList(Listbox lb)
        {
            Log.Verbose("Dumping " + SkinList.Length + " into Listbox " + lb.Name);
            lb.ClearItems();
            // Each item shows the skin name and carries its folder name, which is the key
            // ShowSkinInfo expects.
            foreach (SkinDefinition skin in SkinList)
                if (skin != null && skin.Name != null)
                    lb.AddItem(skin.Name, skin.SkinDirectoryName);
        }


        /// <summary>
        /// Outputs information about a skin
        /// </summary>
        /// <param name="SkinName"></param>
        public void ShowSkinInfo(string SkinName)
        {
            // Details go into the text areas of the active skin, not of the skin described; an
            // unknown folder changes only the Name area.
            SkinDefinition skin = FindSkinByDirectoryName(SkinName);
            if (skin == null)
            {
                Log.Verbose("Cannot Set NULL Skin for INFO");
                ActiveSkin.SetTextArea("Name", "--Invalid--");
                return;
            }
            ActiveSkin.SetTextArea("Author", skin.Author);
            ActiveSkin.SetTextArea("Website", skin.Website);
            ActiveSkin.SetTextArea("Description", skin.Description);
            ActiveSkin.SetTextArea("Name", skin.Name);
            ActiveSkin.SetTextArea("Version", skin.Version);
        }
    }
    //End class
}
//End namespace
