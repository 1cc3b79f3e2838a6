/*
 * Holds the loaded catalogue and a cursor into it (the current track index and its directory),
 * moves that cursor by track or by directory, and announces moves through two static events.
 * SetMediaDirectory must run first, because every other member reads CurrentMedia.
 * SetFirstDirectory then places the cursor.
 */
using System;
using System.IO;
using System.Xml.Serialization;

using Mobilus.Helper;
using Mobilus.FMod;
using Mobilus.Skin.InterfaceObjects;


namespace Mobilus.Media {
    public delegate void ChangedTrackEventHandler(object Sender, ChangedEventArgs e);
    public delegate void ChangedDirectoryEventHandler(object Sender, ChangedEventArgs e);
    
    public class MediaManager {
        public static MediaManager Current;
        
        public MediaCollection CurrentMedia; //Holds our current Media Catalogue

        
        public string CurrentDirectory; //Location of Directory
        public int CurrentTrackID; //Index of our Current Track
        public string CurrentTrack
        {
            get {
                    return this.CurrentMedia.GetFullTrackLocation(this.CurrentTrackID);
            }
        }

        public static event ChangedTrackEventHandler OnTrackChange;
        public static event ChangedDirectoryEventHandler OnDirectoryChange;

        public MediaManager()
        {
        }

        /// <summary>
        /// An existing media.xml is loaded as is and Path is only validated, so Path is scanned
        /// only when that file is absent, and the scan is then saved. A malformed file makes the
        /// load throw; false means no catalogue was obtained.
        /// </summary>
        public bool SetMediaDirectory (string Path) {
            if (Path == null || Path == "" || !Directory.Exists(Path)) {
                MobilusApp.Die("Media Path \"" + Path + "\" is Invalid\n\nPlease change in Config.XML and re-run Mobilus");
            }

            //Serialize all of our Media to file
            if (File.Exists("..\\config\\media.xml"))
                this.CurrentMedia = (MediaCollection)XMLSerialize.DeSerializeObject(typeof(MediaCollection), "..\\config\\media.xml");
            else {
                HiResTimer t = new HiResTimer();
                
                
                t.Start();
                this.CurrentMedia = new MediaCollection(new DirectoryInfo(Path));
                t.Stop();

                Log.Verbose("Indexing " + this.CurrentMedia.Items.Length + " tracks took " + (t.MilliSeconds/1000.0m).ToString("N2") + " seconds" );

                t.Start();
                XMLSerialize.SerializeObject(this.CurrentMedia, "..\\config\\media.xml");
                t.Stop();
                
                Log.Verbose("Serializing Media Definition took " + (t.MilliSeconds/1000.0m).ToString("N2") + " seconds" );
            }
            


            if (this.CurrentMedia == null)
                return false;

            return true;
        }
        
        /// <summary>
        /// Points the cursor at the first item's directory and its first index, which is 0. Needs
        /// at least one item.
        /// </summary>
        public void SetFirstDirectory() {

            this.CurrentDirectory = this.CurrentMedia.GetFirstDirectory();
            this.CurrentTrackID = this.CurrentMedia.GetFirstTrackIndex(this.CurrentDirectory);
        
        }

        public void NextDirectory() {
            Log.Verbose("Trying to advance one directory");
            // Scans forward for the first item outside the current run and moves the cursor to the
            // start of that item's run. If the current run reaches the end of the list, nothing
            // changes and no event is raised.
            for (int i = this.CurrentTrackID; i < this.CurrentMedia.Items.Length; i++) {
                if (this.CurrentMedia.Items[i].Directory != this.CurrentMedia.Items[this.CurrentTrackID].Directory) {
                    // Keeps the collection's sequential directory counter in step: NextDirectory
                    // adds one and PreviousDirectory subtracts one.
                    this.CurrentMedia.CurrentDirectory++;

                    this.CurrentDirectory = this.CurrentMedia.Items[i].Directory;

                    Log.Verbose("We found our directory.. its " + this.CurrentMedia.Items[i].Directory);

                    this.CurrentTrackID = this.CurrentMedia.GetFirstTrackIndex(this.CurrentDirectory);
                    OnDirectoryChange(this, new ChangedEventArgs(this.CurrentDirectory));
                    return;
                }
            }
        }

        public void SetDirectory(string Directory) {
            if (Directory.StartsWith(Config.Current.MediaDirectory)) //a full path: the index keeps it relative
                Directory = Directory.Remove(0, Config.Current.MediaDirectory.Length);
            // Linear search from the start. An unknown directory leaves the cursor as it was and
            // raises no event.
            int first = this.CurrentMedia.GetFirstTrackIndex(Directory);
            if (first < 0) {
                Log.Verbose("No tracks in directory " + Directory);
                return;
            }
            this.CurrentDirectory = Directory;
            this.CurrentTrackID = first;
            OnDirectoryChange(this, new ChangedEventArgs(this.CurrentDirectory));
        }
       
        public void PreviousDirectory() {
            Log.Verbose("Trying to advance one directory");
            // Scans back for the last item before the current run, which belongs to the preceding
            // directory, and GetFirstTrackIndex(string) then moves the cursor to that run's start.
            // At the first run nothing changes.
            for (int i = this.CurrentTrackID; i >= 0; i--) {
                if (this.CurrentMedia.Items[i].Directory != this.CurrentMedia.Items[this.CurrentTrackID].Directory) {
                    this.CurrentMedia.CurrentDirectory--;

                    this.CurrentDirectory = this.CurrentMedia.Items[i].Directory;

                    Log.Verbose("We found our directory.. its " + this.CurrentMedia.Items[i].Directory);

                    this.CurrentTrackID = this.CurrentMedia.GetFirstTrackIndex(this.CurrentDirectory);
                    OnDirectoryChange(this, new ChangedEventArgs(this.CurrentDirectory));
                    return;
                }
            }

        }
       

        /// <summary>
        /// Announces the current track without moving the cursor; the returned string is always
        /// empty.
        /// </summary>
        public string FirstTrack() {

             
        	OnTrackChange(this, new ChangedEventArgs(this.FormatMediaString()));
        
            return "";
        }

        /// <summary>
        /// Matches by rebuilt full path, the same form GetMusicList stores as each listbox value.
        /// No match leaves the index unchanged, and no event is raised here.
        /// </summary>
        public void SetCurrentTrack(string Value) {

            for (int i = 0;i < this.CurrentMedia.Items.Length; i++) {
                if (this.CurrentMedia.Items[i].GetFullPath() == Value) {
                    this.CurrentTrackID = i;
                    return;
                }
            }
        }

        public string LastTrack() {


            return "";
        }
        /// <summary>
        /// Returns the next item's full path, or null at the end: with 10 items and CurrentTrackID
        /// 9, 9 + 1 &gt;= 10 stops. Crossing into another directory raises OnDirectoryChange before
        /// OnTrackChange.
        /// </summary>
        public string NextTrack() {
            if (this.CurrentTrackID + 1 >= this.CurrentMedia.Items.Length) {
                Log.Verbose("Already at the last track");
                return null;
            }

            MediaItem Item = this.CurrentMedia.Items[++this.CurrentTrackID];

            if (CurrentDirectory != Item.Directory) {
                this.CurrentDirectory = Item.Directory;
                OnDirectoryChange(this, new ChangedEventArgs(Item.Directory));
            }


            OnTrackChange(this, new ChangedEventArgs(this.FormatMediaString(Item)));

            return Item.GetFullPath();
        }

        /// <summary>
        /// Mirror of NextTrack: returns null at index 0; otherwise it steps back and raises the
        /// same events in the same order.
        /// </summary>
        public string PreviousTrack() {
            if (this.CurrentTrackID <= 0) {
                Log.Verbose("Already at the first track");
                return null;
            }

            MediaItem Item = this.CurrentMedia.Items[--this.CurrentTrackID];

            if (CurrentDirectory != Item.Directory) {
                this.CurrentDirectory = Item.Directory;
                OnDirectoryChange(this, new ChangedEventArgs(Item.Directory));
            }

            OnTrackChange(this, new ChangedEventArgs(this.FormatMediaString(Item)));

            return Item.GetFullPath();
        }

        public string FormatMediaString() {

        	
            return FormatMediaString(this.CurrentMedia.Items[this.CurrentTrackID]);
        
        }

        /// <summary>
        /// The tag is used only when Album, Artist and TrackName are all non-empty; otherwise the
        /// bare filename is shown. %LENGTH% gives seconds with two decimals in the culture's number
        /// format, so 215000 ms reads 215.00.
        /// </summary>
        public string FormatMediaString(MediaItem item) {
            if (item.Tag.Album != "" && item.Tag.Artist != "" && item.Tag.TrackName != "") {

                string rtn = Config.Current.TracklistFormat;

                
                
                rtn = rtn.Replace("%LENGTH%",(item.Tag.LengthMS / 1000.0m).ToString("N2"));
                rtn = rtn.Replace("%YEAR%",item.Tag.Year);
                rtn = rtn.Replace("%GENRE%",item.Tag.Genre);
                rtn = rtn.Replace("%PUBLISHER%",item.Tag.Publisher);
                rtn = rtn.Replace("%ALBUM%",item.Tag.Album);
                rtn = rtn.Replace("%ARTIST%",item.Tag.Artist);
                rtn = rtn.Replace("%TRACKNAME%",item.Tag.TrackName);
                rtn = rtn.Replace("%TRACKNUM%", item.Tag.TrackNumber);
                

                return rtn;
            } else
                return item.Filename;
        }

        /// <summary>
        /// Refills the listbox from scratch with the current directory's run, using
        /// FormatMediaString text and the full path as value, then scrolls back to the top.
        /// </summary>
        public void GetMusicList(Listbox lb) {
            lb.ClearItems();

            MediaItem[] Items = this.CurrentMedia.GetMediaList();

            Log.Verbose("Dumping out Media to Listbox");
            foreach(MediaItem item in Items) {
                lb.AddItem(this.FormatMediaString(item), item.GetFullPath());
            }
            lb.SetFieldValue("ScrollPosition", 0);

        }

    }

}
