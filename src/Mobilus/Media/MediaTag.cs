/*
 * Holds the descriptive tag fields of one track. They are filled one name and value pair at a time
 * through AssignData and stored as XML attributes in the catalogue file.
 */
using System;

using Mobilus.FMod;
using Mobilus.Helper;

using System.Xml.Serialization;

namespace Mobilus.Media
{
    public class MediaTag
    {
        [XmlAttributeAttribute("Artist")]
        public string Artist;
        [XmlAttributeAttribute("Album")]
        public string Album;
        [XmlAttributeAttribute("Year")]
        public string Year;
        [XmlAttributeAttribute("Genre")]
        public string Genre;
        [XmlAttributeAttribute("TrackNumber")]
        public string TrackNumber;
        [XmlAttributeAttribute("TrackName")]
        public string TrackName;
        [XmlAttributeAttribute("Dimensions")]
        public string Dimensions;
        [XmlAttributeAttribute("Publisher")]
        public string Publisher;
        [XmlAttributeAttribute("Comment")]
        public string Comment;
        [XmlAttributeAttribute("LengthMS")]
        public int LengthMS;

        
        public MediaTag (){}


        /// <summary>
        /// Names are matched after ToUpper, so four-letter frame IDs such as TIT2, TALB and TRCK
        /// and plain names such as TITLE, ALBUM and ARTIST land in the same fields. TITLE falls
        /// through to TIT2. TPE1 and TPE2 both write Artist, so the later one wins. Unlisted names
        /// are ignored, and LengthMS and Dimensions are never set here.
        /// </summary>
        public void AssignData(string Name, string Data) {

            switch (Name.ToUpper()) {
                case ("TITLE"):

                case ("TIT2"): this.TrackName = Data; break;
                case ("TALB"):
                case ("ALBUM"): this.Album = Data; break;

                case ("TPE1"):
                case ("TPE2"):
                case ("ARTIST"): this.Artist = Data; break;

                case ("YEAR"): this.Year = Data; break;

                case ("COMMENT"): this.Comment = Data; break;
                
                case ("GENRE"): this.Genre = Data; break;
                
                case ("TRACK"):
                case ("TRCK"): this.TrackNumber = Data; break;

                case ("TPUB"): this.Publisher = Data; break;

                default: break; //We don't need any other tags

            }

        }
    }
}
