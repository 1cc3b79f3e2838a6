/*
 * Carries a colour through XML as three byte attributes. The alpha channel is not stored, so
 * GetColor always returns a fully opaque colour.
 */
using System.Drawing;
using System.Xml.Serialization;

namespace Mobilus.Helper
{
    //A serialisable colour: <ForeColor R="255" G="255" B="255" />
    public struct MColor
    {
        [XmlAttribute("R")] public byte R;
        [XmlAttribute("G")] public byte G;
        [XmlAttribute("B")] public byte B;

        public MColor(Color c)
        {
            R = c.R;
            G = c.G;
            B = c.B;
        }

        public Color GetColor()
        {
            return Color.FromArgb(R, G, B);
        }
    }
}
