/*
 * Polygon helpers that find a bounding rectangle, shift points to a new origin and test whether a
 * point lies inside. The inside test takes a Mobigon and converts it to an SDL polygon before
 * testing. Offsetting builds a new polygon and leaves the one passed in unchanged.
 */
using System;
using System.Drawing;
using SdlDotNet;

namespace Mobilus.Helper
{
    public class Geometry
    {
        public static Rectangle GetBoundingRect(Polygon Poly)
        {
            // The extreme seed values let the first point set all four edges. For points (2,5) and
            // (8,1) the result is left 2, top 1, right 8, bottom 5.
            int left = int.MaxValue, top = int.MaxValue, right = int.MinValue, bottom = int.MinValue;
            foreach (Point p in Poly.Points)
            {
                left = Math.Min(left, p.X);
                top = Math.Min(top, p.Y);
                right = Math.Max(right, p.X);
                bottom = Math.Max(bottom, p.Y);
            }
            return Rectangle.FromLTRB(left, top, right, bottom);
        }

        //Moves the polygon so that Origin becomes (0,0)
        public static Polygon OffsetPolygonPosition(Polygon Poly, Point Origin)
        {
            Point[] moved = new Point[Poly.Points.Length];
            for (int i = 0; i < moved.Length; i++)
                moved[i] = new Point(Poly.Points[i].X - Origin.X, Poly.Points[i].Y - Origin.Y);
            return new Polygon(moved);
        }

        /// <summary>
        /// Uses the rectangle's top-left corner as the new origin.
        /// </summary>
        public static Polygon OffsetPolygonPosition(Polygon Poly, Rectangle Bounds)
        {
            return OffsetPolygonPosition(Poly, Bounds.Location);
        }

        //Even-odd rule: a ray from the point crosses the polygon's edges an odd number of times when inside
        public static bool PolygonContainsPoint(Mobigon Poly, Point Pt)
        {
            Point[] pts = Poly.GetSDLPolygon().Points;
            bool inside = false;
            // j trails i by one and starts at the last point, so each pass tests the edge from
            // pts[j] to pts[i], including the closing edge. The Y test keeps only edges that
            // straddle the point's height, which also keeps the divisor nonzero. The X test checks
            // whether that crossing lies to the right of the point.
            for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
            {
                if ((pts[i].Y > Pt.Y) != (pts[j].Y > Pt.Y) &&
                    Pt.X < (pts[j].X - pts[i].X) * (Pt.Y - pts[i].Y) / (double) (pts[j].Y - pts[i].Y) + pts[i].X)
                    inside = !inside;
            }
            return inside;
        }
    }
}
