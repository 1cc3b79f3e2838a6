/*
 * One catalogue entry that stores its folder relative to the configured media directory, so the
 * full path is rebuilt on demand.
 */
using System;
using System.IO;
using Mobilus.FMod;

using System.Xml.Serialization;


namespace Mobilus.Media {
    [XmlRootAttribute("Media")]
    public class MediaItem {
        [XmlAttributeAttribute("Directory")]
        public string Directory;
        
        [XmlAttributeAttribute("Filename")]
        public string Filename; 

        public MediaTag Tag; 

        [XmlAttributeAttribute("TimesPlayed")]
        public int TimesPlayed; 

        [XmlAttributeAttribute("LastPlayed")]
        public DateTime LastPlayed; 

	    public MediaItem (){}

        public MediaItem (FileInfo FInf)
        {
            this.Filename = FInf.Name;
            // Example: with MediaDirectory D:\Music and a file a.mp3 in D:\Music\Rock, Directory
            // becomes \Rock and GetFullPath rebuilds D:\Music\Rock\a.mp3.
            this.Directory = FInf.DirectoryName.Remove(0,Config.Current.MediaDirectory.Length);
            this.Tag = SoundManager.Current.GetTagForItem(GetFullPath());

        }

        public string GetFullPath()
        {
            return String.Format("{0}{1}\\{2}",Config.Current.MediaDirectory,this.Directory, this.Filename);
        }

    }
}
