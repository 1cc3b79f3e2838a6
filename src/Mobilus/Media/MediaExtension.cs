using System;
using System.Xml.Serialization;

namespace Mobilus.Media
{
    /// <summary>
    /// One recognised extension with its display name and MediaType, all read as XML attributes.
    /// </summary>
    public class MediaExtension
    {
        [XmlAttributeAttribute("Extension")]
        public string Extension;//Media Item Extension

        [XmlAttributeAttribute("Description")]
        public string Description;// Media Item friendly Name

        [XmlAttributeAttribute("Type")]
        public MediaType Type;// Media ITem format sub Type
    }
}
