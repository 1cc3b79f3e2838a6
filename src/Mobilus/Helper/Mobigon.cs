/*
 * Stores a polygon parsed from a flat list of integers and hands out SDL polygons built from it.
 * ToString writes the points back in the same comma-separated x,y form.
 */
using System.Drawing;

namespace Mobilus.Helper
{
    //A polygon read from a skin's "x,y,x,y..." point list
    public class Mobigon
    {
        private Point[] Points;

        public Mobigon(int[] PointList)
        {
            // Pairs consecutive values as x and y, and integer division drops an odd trailing
            // value. For example, {1,2,3,4,5} gives the points (1,2) and (3,4).
            Points = new Point[PointList.Length / 2];
            for (int i = 0; i < Points.Length; i++)
                Points[i] = new Point(PointList[i * 2], PointList[i * 2 + 1]);
        }

        public SdlDotNet.Polygon GetSDLPolygon()
        {
            // Passes a copy of the array, so changes made through the returned polygon's points do
            // not reach this Mobigon.
            return new SdlDotNet.Polygon((Point[]) Points.Clone());
        }

        public override string ToString()
        {
            string[] Coords = new string[Points.Length];
            for (int i = 0; i < Points.Length; i++)
                Coords[i] = Points[i].X + "," + Points[i].Y;
            return string.Join(",", Coords);
        }
    }
}
