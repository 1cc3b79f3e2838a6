/*
 * Builds the media catalogue by walking a directory tree depth-first, keeping only files whose
 * extension the config accepts, and answers index queries over the resulting flat array. Each
 * directory's files are added in one pass after its subdirectories, so any directory's items form
 * one contiguous run; the first-track lookups and GetMediaList rely on this. The parameterless
 * constructor and public fields let it round-trip through XmlSerializer.
 */
using System;
using System.IO;

using Mobilus.Helper;
using Mobilus;
using Mobilus.FMod;
using Mobilus.Skin.InterfaceObjects;
using System.Collections;

using System.Xml.Serialization;

namespace Mobilus.Media //We dont want these classes to be confused with .NET's media classes
{
    [XmlRootAttribute("MediaCollection")]
    public class MediaCollection {
        [XmlElementAttribute("Media")]
        public MediaItem[] Items;

        public int NumDirectories = 0;
        public int CurrentDirectory; //Current Directory Index for sequential browsing

        public MediaCollection()
        {}

        public MediaCollection(DirectoryInfo DInf)
        {
            ArrayList Construct = new ArrayList();

            NumDirectories = RecursiveMediaPopulate(DInf, Construct);
            CurrentDirectory = 0;

            Items = (MediaItem[])Construct.ToArray(typeof(MediaItem));
        }

        /// <summary>
        /// Returns the number of directories below inf and appends matching files to construction,
        /// children first. Example: a root holding A and B, with C inside A, gives 2 + (1 + 0) + 0
        /// = 3.
        /// </summary>
        public int RecursiveMediaPopulate(DirectoryInfo inf, ArrayList construction) {
            int Directories = 0;

            DirectoryInfo[] Dirs = inf.GetDirectories();
            if (Dirs != null) {
                Directories = Dirs.Length;

                for (int i = 0; i < Dirs.Length; i++)
                    Directories += RecursiveMediaPopulate(Dirs[i], construction);
            }

            FileInfo[] Files = inf.GetFiles();
            if (Files != null) {
                for (int i = 0; i < Files.Length; i++)
                    if (Config.Current.IsMediaExtension(Files[i].Extension)) {
                        construction.Add(new MediaItem(Files[i]));
                    }
            }
            return Directories;
        }

        public string GetFullTrackLocation(int TrackIndex) {
            return Items[TrackIndex].GetFullPath();
        }

        public string GetFirstDirectory() {
            return Items[0].Directory;
        }

        public int GetFirstTrackIndex(string SearchDirectory) {

            for (int i = 0;i < Items.Length; i++)
                if (Items[i].Directory == SearchDirectory)
                    return i;
            
            return -1;
        }

        /// <summary>
        /// Walks back from TrackIndex to the start of its directory's run. With directories [A, A,
        /// B, B, B] and TrackIndex 4 it returns 2. With TrackIndex 1 it reaches index 0 without a
        /// change and returns -1, which GetMediaList maps to 0.
        /// </summary>
        public int GetFirstTrackIndex(int TrackIndex) {
            Log.Verbose("InitialDirectory " + Items[TrackIndex].Directory);

            for (int i = TrackIndex; i >= 0; i--) {
                
                if (Items[i].Directory != Items[TrackIndex].Directory) {
                    return (i+1);
                }
            }

            return -1;
        }

        public MediaItem[] GetMediaList(string Directory) {
            return new MediaItem[0];
        }

        /// <summary>
        /// Lists the run of items sharing the current track's directory, read through
        /// MediaManager.Current.
        /// </summary>
        public MediaItem[] GetMediaList() {

            ArrayList construct = new ArrayList();

            int cd = GetFirstTrackIndex(MediaManager.Current.CurrentTrackID);

            if (cd < 0)
                cd = 0;

            for (int i = cd; i < Items.Length; i++) {
                if (Items[cd].Directory != Items[i].Directory)
                    break;

                construct.Add(Items[i]);
            }

            return (MediaItem[])construct.ToArray(typeof(MediaItem));
        }
    }

    public class ChangedEventArgs: EventArgs
    {
        public string Text;
        public ChangedEventArgs(string Text)
        {
            this.Text = Text;
        }
    }
}
