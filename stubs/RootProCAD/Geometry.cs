// Stand-in for the host CAD's API: points, tolerances and the geometry helpers behind app.Geometry.
using System;
using System.Globalization;

namespace RootPro.RootProCAD.Geometry
{
    /// <summary>A point (or a vector) in drawing units.</summary>
    public struct Point2d
    {
        public Point2d(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public override string ToString()
        {
            return X.ToString("R", CultureInfo.InvariantCulture) + "," + Y.ToString("R", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Tolerances used by every comparison of the stand-in.</summary>
    public static class Precision
    {
        /// <summary>Two points closer than this are one point (drawing units, mm).</summary>
        public static double Confusion => 0.001;

        /// <summary>Two angles closer than this are one angle (radians).</summary>
        public static double RadianAngular => 0.001;

        /// <summary>Two shape parameters closer than this are one parameter.</summary>
        internal const double Parameter = 1e-9;
    }

    /// <summary>A point on a shape and the shape's parameter there.</summary>
    public class PointOnShape
    {
        internal PointOnShape(Point2d point, double parameter)
        {
            Point = point;
            Parameter = parameter;
        }

        public Point2d Point { get; }
        public double Parameter { get; }
    }

    /// <summary>One crossing of two shapes: PointOnShape1 is on the shape asked, PointOnShape2 on the argument.</summary>
    public class IntersectionPoint
    {
        internal IntersectionPoint(PointOnShape pointOnShape1, PointOnShape pointOnShape2)
        {
            PointOnShape1 = pointOnShape1;
            PointOnShape2 = pointOnShape2;
        }

        public PointOnShape PointOnShape1 { get; }
        public PointOnShape PointOnShape2 { get; }
    }

    /// <summary>The geometry helpers (app.Geometry). Angles in degrees unless the name says radians.</summary>
    public class GeometryUtility
    {
        /// <summary>Turns p about center by deg, counter-clockwise.</summary>
        public Point2d RotatePoint(Point2d p, Point2d center, double deg)
        {
            return Rotate(p, center, deg);
        }

        public double GetDistance(Point2d p1, Point2d p2)
        {
            return Distance(p1, p2);
        }

        /// <summary>Direction from p1 to p2 in degrees, 0 ≤ angle &lt; 360.</summary>
        public double GetAngle(Point2d p1, Point2d p2)
        {
            return Direction(p1, p2);
        }

        /// <summary>Angle turned counter-clockwise about center from start to end, 0 ≤ angle &lt; 360.</summary>
        public double GetAngle(Point2d center, Point2d start, Point2d end)
        {
            return Wrap360(Direction(center, end) - Direction(center, start));
        }

        public bool IsPointEquals(Point2d p1, Point2d p2)
        {
            return PointEquals(p1, p2);
        }

        public Point2d GetMiddlePoint(Point2d p1, Point2d p2)
        {
            return new Point2d((p1.X + p2.X) * 0.5, (p1.Y + p2.Y) * 0.5);
        }

        public bool IsParameterEquals(double parameter1, double parameter2)
        {
            return Math.Abs(parameter1 - parameter2) < Precision.Parameter;
        }

        /// <summary>True when the two angles (radians) differ by less than RadianAngular, across the 0/2π seam too.</summary>
        public bool IsRadianEquals(double radian1, double radian2)
        {
            double d = Wrap2PI(radian1 - radian2);
            return d < Precision.RadianAngular || 2 * Math.PI - d < Precision.RadianAngular;
        }

        /// <summary>0 ≤ result &lt; 2π.</summary>
        public double WrapAngleTo2PI(double radian)
        {
            return Wrap2PI(radian);
        }

        /// <summary>0 ≤ result &lt; 360.</summary>
        public double WrapAngleTo360(double degree)
        {
            return Wrap360(degree);
        }

        public double DegreeToRadian(double degree)
        {
            return degree * Math.PI / 180.0;
        }

        public double RadianToDegree(double radian)
        {
            return radian * 180.0 / Math.PI;
        }

        /// <summary>
        /// Where p lies against the polygon (closed from its last point back to its first):
        /// 0 outside, ±1 on an edge (within Confusion), ±2 strictly inside. The sign is the
        /// polygon's turning sense: + counter-clockwise, - clockwise; callers that only need the
        /// place take Math.Abs.
        /// </summary>
        public int ContainsPointInPolygon(Point2d p, Point2d[] polygon)
        {
            if (polygon == null || polygon.Length == 0)
            {
                return 0;
            }
            int n = polygon.Length;
            double area2 = 0;
            for (int i = 0; i < n; i++)
            {
                Point2d a = polygon[i];
                Point2d b = polygon[(i + 1) % n];
                area2 += a.X * b.Y - b.X * a.Y;
            }
            int orientation = area2 < 0 ? -1 : 1;

            for (int i = 0; i < n; i++)
            {
                if (SegmentDistance(p, polygon[i], polygon[(i + 1) % n]) <= Precision.Confusion)
                {
                    return orientation;
                }
            }

            // Winding number: how often the boundary turns around p.
            int winding = 0;
            for (int i = 0; i < n; i++)
            {
                Point2d a = polygon[i];
                Point2d b = polygon[(i + 1) % n];
                double side = (b.X - a.X) * (p.Y - a.Y) - (p.X - a.X) * (b.Y - a.Y);
                if (a.Y <= p.Y)
                {
                    if (b.Y > p.Y && side > 0) winding++;
                }
                else
                {
                    if (b.Y <= p.Y && side < 0) winding--;
                }
            }
            if (winding == 0)
            {
                return 0;
            }
            return winding > 0 ? 2 : -2;
        }

        // ---- shared helpers for the other stand-in files ----

        internal static Point2d Rotate(Point2d p, Point2d center, double deg)
        {
            double r = deg * Math.PI / 180.0;
            double c = Math.Cos(r);
            double s = Math.Sin(r);
            double dx = p.X - center.X;
            double dy = p.Y - center.Y;
            return new Point2d(center.X + dx * c - dy * s, center.Y + dx * s + dy * c);
        }

        internal static double Distance(Point2d p1, Point2d p2)
        {
            double dx = p2.X - p1.X;
            double dy = p2.Y - p1.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        internal static double Direction(Point2d p1, Point2d p2)
        {
            return Wrap360(Math.Atan2(p2.Y - p1.Y, p2.X - p1.X) * 180.0 / Math.PI);
        }

        internal static bool PointEquals(Point2d p1, Point2d p2)
        {
            return Distance(p1, p2) < Precision.Confusion;
        }

        internal static double Wrap360(double degree)
        {
            double d = degree % 360.0;
            if (d < 0) d += 360.0;
            if (d >= 360.0) d -= 360.0;
            return d;
        }

        internal static double Wrap2PI(double radian)
        {
            double twoPi = 2 * Math.PI;
            double r = radian % twoPi;
            if (r < 0) r += twoPi;
            if (r >= twoPi) r -= twoPi;
            return r;
        }

        /// <summary>Distance from p to the segment a-b.</summary>
        internal static double SegmentDistance(Point2d p, Point2d a, Point2d b)
        {
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            double len2 = dx * dx + dy * dy;
            double t = len2 > 0 ? ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len2 : 0;
            if (t < 0) t = 0;
            if (t > 1) t = 1;
            return Distance(p, new Point2d(a.X + dx * t, a.Y + dy * t));
        }
    }
}
