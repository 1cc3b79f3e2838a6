using System;
using System.Xml.Serialization;
using SdlDotNet;

namespace Mobilus.Skin.InterfaceObjects
{
    /// <summary>
    /// Name and Value have no attribute, so XmlSerializer writes them as child elements. Image is
    /// private and never serialized.
    /// </summary>
    public class ListboxItem : IDisposable
    {

        public string Name;
        public string Value;

        private Surface Image; //Sadly, Playlist Scrollbar items actually have Images! 

        [XmlAttributeAttribute("Enabled")]
        public bool Enabled; // Is it Selectable

        [XmlAttributeAttribute("Selected")]
        public bool Selected; // Is it Visually Selected

        [XmlAttributeAttribute("Depth")]
        public int Depth; //Is it "Currently selected"

        public ListboxItem()
        {
            this.Image = null;
        }

        /// <summary>
        /// Enabled and Selected start false, and Image stays null.
        /// </summary>
        public ListboxItem(string Name, string Value, int depth)
        {
            this.Name = Name;
            this.Value = Value;
            this.Depth = depth;

        }

        /// <summary>
        /// Only Image holds an unmanaged surface.
        /// </summary>
        public void Dispose() {
            if (this.Image != null)
                this.Image.Dispose();
        }

    }
}
