/*
 * Carries a point through XML as two integer attributes and converts to and from
 * System.Drawing.Point. The Point constructor passes its coordinates to the X,Y one.
 */
using System.Drawing;
using System.Xml.Serialization;

namespace Mobilus.Helper
{
    //A serialisable point: <Location X="10" Y="20" />
    public struct MPoint
    {
        [XmlAttribute("X")] public int X;
        [XmlAttribute("Y")] public int Y;

        public MPoint(int X, int Y)
        {
            this.X = X;
            this.Y = Y;
        }

        public MPoint(Point p) : this(p.X, p.Y)
        {
        }

        public Point GetPoint()
        {
            return new Point(X, Y);
        }
    }
}
