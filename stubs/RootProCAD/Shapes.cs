// Stand-in for the host CAD's API: the shapes, their attributes and their geometry.
using System;
using System.Collections.Generic;
using System.Linq;
using RootPro.RootProCAD.Geometry;

namespace RootPro.RootProCAD
{
    /// <summary>Where a text's insertion point sits on the text, and the corners of a rectangle.</summary>
    public enum Alignment
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
    }

    public enum PointMarkerType
    {
        Point,
        Ballon,
        DoubleCircle,
        MediumCross,
    }

    public enum HatchType
    {
        LINE,
    }

    /// <summary>The RGB of a colour number.</summary>
    public class ColorItem
    {
        // Colour numbers 1..16; 0 and negatives are black, higher numbers wrap round.
        private static readonly byte[,] Palette =
        {
            { 0, 0, 0 },       // 1 black
            { 255, 0, 0 },     // 2 red
            { 0, 160, 0 },     // 3 green
            { 0, 0, 255 },     // 4 blue
            { 200, 160, 0 },   // 5 yellow (dark enough for a white sheet)
            { 255, 0, 255 },   // 6 magenta
            { 0, 160, 160 },   // 7 cyan
            { 128, 128, 128 }, // 8 grey
            { 128, 0, 0 },     // 9 maroon
            { 0, 96, 0 },      // 10 dark green
            { 0, 0, 128 },     // 11 navy
            { 128, 128, 0 },   // 12 olive
            { 128, 0, 128 },   // 13 purple
            { 0, 128, 128 },   // 14 teal
            { 160, 160, 160 }, // 15 light grey
            { 255, 128, 0 },   // 16 orange
        };

        private ColorItem(byte r, byte g, byte b)
        {
            R = r;
            G = g;
            B = b;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        public static ColorItem FromNumber(int colorNumber)
        {
            if (colorNumber <= 0)
            {
                return new ColorItem(0, 0, 0);
            }
            int i = (colorNumber - 1) % Palette.GetLength(0);
            return new ColorItem(Palette[i, 0], Palette[i, 1], Palette[i, 2]);
        }
    }

    /// <summary>One named value on a shape.</summary>
    public class ShapeAttribute
    {
        internal ShapeAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public string Value { get; }
    }

    public class ShapeAttributeCollection
    {
        private readonly List<ShapeAttribute> items = new List<ShapeAttribute>();

        internal ShapeAttributeCollection()
        {
        }

        public int Count => items.Count;

        public ShapeAttribute this[int index] => items[index];

        public ShapeAttribute Add(string name, string value)
        {
            var attribute = new ShapeAttribute(name ?? "", value ?? "");
            items.Add(attribute);
            return attribute;
        }

        internal void CopyFrom(ShapeAttributeCollection other)
        {
            foreach (ShapeAttribute a in other.items)
            {
                items.Add(new ShapeAttribute(a.Name, a.Value));
            }
        }
    }

    /// <summary>The base of every shape.</summary>
    public abstract class Shape
    {
        private Layer layer;
        internal Drawing drawing;
        internal GroupShape group;
        internal LinkedListNode<Shape> node;

        internal Shape()
        {
            Attributes = new ShapeAttributeCollection();
        }

        /// <summary>The shape's layer; a shape never given one is on the empty layer (IsEmpty).</summary>
        public Layer Layer
        {
            get => layer ?? Layer.Empty;
            set => layer = value;
        }

        public int LayerID => Layer.ID;

        /// <summary>The drawing the shape was added to; null until it is added.</summary>
        public Drawing Drawing => drawing;

        public ShapeAttributeCollection Attributes { get; }

        /// <summary>A copy with the same geometry, style, layer and attributes, in no drawing.</summary>
        public Shape Clone()
        {
            Shape copy = CloneGeometry();
            copy.layer = layer;
            copy.Attributes.CopyFrom(Attributes);
            return copy;
        }

        /// <summary>Scales by (sx, sy) and turns by angleDeg about basePoint, then moves basePoint to targetPoint.</summary>
        public void Transform(Point2d basePoint, double scaleX, double scaleY, double angleDeg, Point2d targetPoint)
        {
            Apply(Affine.Transform(basePoint, scaleX, scaleY, angleDeg, targetPoint), angleDeg);
        }

        public void Rotate(Point2d center, double angleDeg)
        {
            Apply(Affine.Transform(center, 1, 1, angleDeg, center), angleDeg);
        }

        public void Scale(Point2d basePoint, double scaleX, double scaleY)
        {
            Apply(Affine.Transform(basePoint, scaleX, scaleY, 0, basePoint), 0);
        }

        /// <summary>Reflects across the line through p1 and p2. Texts keep their angle, so they stay readable.</summary>
        public void Mirror(Point2d p1, Point2d p2)
        {
            if (GeometryUtility.Distance(p1, p2) <= 0)
            {
                return;
            }
            Apply(Affine.Mirror(p1, p2), 0);
        }

        /// <summary>[0] = (min X, min Y), [1] = (max X, max Y). Infinite lines reach infinity.</summary>
        public abstract Point2d[] GetBoundingBox();

        /// <summary>
        /// Crossings with another shape, sorted by the parameter on this shape. Touching ends count;
        /// collinear overlaps give the ends of the overlap. Parameters: a line 0 at its start to 1 at
        /// its end; a polyline i + t on segment i; a circle its angle in radians; an infinite or
        /// half-infinite line the distance from its base point.
        /// </summary>
        public IntersectionPoint[] GetIntersectionPoint(Shape shape)
        {
            var result = new List<IntersectionPoint>();
            if (shape == null)
            {
                return result.ToArray();
            }
            List<Piece> mine = GetPieces().ToList();
            List<Piece> others = shape.GetPieces().ToList();
            foreach (Piece a in mine)
            {
                foreach (Piece b in others)
                {
                    foreach (IntersectionPoint ip in Piece.Intersect(a, b))
                    {
                        bool seen = result.Any(r => GeometryUtility.PointEquals(r.PointOnShape1.Point, ip.PointOnShape1.Point));
                        if (!seen)
                        {
                            result.Add(ip);
                        }
                    }
                }
            }
            return result.OrderBy(r => r.PointOnShape1.Parameter).ToArray();
        }

        /// <summary>Distance from a point to the shape (0 on it, or inside a text's box).</summary>
        public virtual double GetDistance(Point2d point)
        {
            double best = double.PositiveInfinity;
            foreach (Piece piece in GetPieces())
            {
                best = Math.Min(best, piece.Distance(point));
            }
            return best;
        }

        public bool IsPointOnShape(Point2d point)
        {
            return GetDistance(point) <= Precision.Confusion;
        }

        internal abstract Shape CloneGeometry();

        /// <summary>Maps the shape by m; rotationDeg is the turn that texts take when m reflects.</summary>
        internal abstract void Apply(Affine m, double rotationDeg);

        internal virtual IEnumerable<Piece> GetPieces()
        {
            return Enumerable.Empty<Piece>();
        }

        internal static Point2d[] Box(IEnumerable<Point2d> points)
        {
            double minX = double.PositiveInfinity, minY = double.PositiveInfinity;
            double maxX = double.NegativeInfinity, maxY = double.NegativeInfinity;
            foreach (Point2d p in points)
            {
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
            }
            if (minX > maxX)
            {
                return new[] { new Point2d(0, 0), new Point2d(0, 0) };
            }
            return new[] { new Point2d(minX, minY), new Point2d(maxX, maxY) };
        }
    }

    /// <summary>Lines, polylines, circles and (half-)infinite lines: the shapes with a line style.</summary>
    public abstract class BasicShape : Shape
    {
        internal BasicShape()
        {
        }

        public int ColorNumber { get; set; } = 1;
        public int LinetypeNumber { get; set; } = 1;
        public int LinewidthNumber { get; set; } = 1;

        public ColorItem Color => ColorItem.FromNumber(ColorNumber);

        /// <summary>
        /// The shape as a polyline: curves are cut so that no chord strays more than tolerance from
        /// the curve, in at most division pieces. Infinite lines have none and throw.
        /// </summary>
        public PolylineShape ConvertToPolyline(double tolerance, int division)
        {
            PolylineShape polyline = new PolylineShape(PolylinePoints(tolerance, division));
            polyline.CopyStyleFrom(this);
            polyline.Layer = Layer;
            return polyline;
        }

        internal abstract Point2d[] PolylinePoints(double tolerance, int division);

        internal void CopyStyleFrom(BasicShape other)
        {
            ColorNumber = other.ColorNumber;
            LinetypeNumber = other.LinetypeNumber;
            LinewidthNumber = other.LinewidthNumber;
        }
    }

    public class LineShape : BasicShape
    {
        internal LineShape(Point2d startPoint, Point2d endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Point2d StartPoint { get; private set; }
        public Point2d EndPoint { get; private set; }

        /// <summary>Direction from start to end in degrees, 0 ≤ angle &lt; 360.</summary>
        public double Angle => GeometryUtility.Direction(StartPoint, EndPoint);

        public double Length => GeometryUtility.Distance(StartPoint, EndPoint);

        public double StartParameter => 0.0;
        public double EndParameter => 1.0;

        public void SetPoint(Point2d startPoint, Point2d endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Point2d GetPointAtParameter(double parameter)
        {
            return new Point2d(StartPoint.X + (EndPoint.X - StartPoint.X) * parameter,
                               StartPoint.Y + (EndPoint.Y - StartPoint.Y) * parameter);
        }

        /// <summary>The point length away from the point at parameter, toward the end (negative: toward the start).</summary>
        public PointOnShape GetPointAtLength(double parameter, double length)
        {
            double len = Length;
            double p = len > 0 ? parameter + length / len : parameter;
            return new PointOnShape(GetPointAtParameter(p), p);
        }

        /// <summary>The nearest point of the segment (its ends included).</summary>
        public PointOnShape GetClosestPoint(Point2d point)
        {
            var piece = (LinePiece) GetPieces().First();
            double t = piece.Clamp(piece.Project(point));
            return new PointOnShape(GetPointAtParameter(t), t);
        }

        public override Point2d[] GetBoundingBox()
        {
            return Box(new[] { StartPoint, EndPoint });
        }

        internal override Shape CloneGeometry()
        {
            var copy = new LineShape(StartPoint, EndPoint);
            copy.CopyStyleFrom(this);
            return copy;
        }

        internal override void Apply(Affine m, double rotationDeg)
        {
            StartPoint = m.Apply(StartPoint);
            EndPoint = m.Apply(EndPoint);
        }

        internal override IEnumerable<Piece> GetPieces()
        {
            yield return LinePiece.Segment(StartPoint, EndPoint, 0);
        }

        internal override Point2d[] PolylinePoints(double tolerance, int division)
        {
            return new[] { StartPoint, EndPoint };
        }
    }

    public class PolylineShape : BasicShape
    {
        private Point2d[] points;

        internal PolylineShape(Point2d[] points)
        {
            this.points = (points ?? new Point2d[0]).ToArray();
        }

        /// <summary>A copy of the vertices; a closed polyline repeats its first point at the end.</summary>
        public Point2d[] Points => points.ToArray();

        /// <summary>One line a segment, in the polyline's style and layer; zero-length segments are left out.</summary>
        public LineShape[] GetSplitLineShapes()
        {
            var lines = new List<LineShape>();
            for (int i = 0; i + 1 < points.Length; i++)
            {
                if (GeometryUtility.Distance(points[i], points[i + 1]) <= 0)
                {
                    continue;
                }
                var line = new LineShape(points[i], points[i + 1]);
                line.CopyStyleFrom(this);
                line.Layer = Layer;
                lines.Add(line);
            }
            return lines.ToArray();
        }

        /// <summary>A corner (or side middle, or centre) of the rectangle this polyline draws; null when it is no rectangle.</summary>
        public Point2d? GetRectanglePoint(Alignment alignment)
        {
            if (!GetRectangle(out Point2d center, out Point2d u, out double width, out double height))
            {
                return null;
            }
            string name = alignment.ToString();
            double lx = name.EndsWith("Left") ? -width / 2 : name.EndsWith("Right") ? width / 2 : 0;
            double ly = name.StartsWith("Bottom") ? -height / 2 : name.StartsWith("Top") ? height / 2 : 0;
            return new Point2d(center.X + lx * u.X - ly * u.Y, center.Y + lx * u.Y + ly * u.X);
        }

        /// <summary>The length of the rectangle's sides nearer the X axis; null when it is no rectangle.</summary>
        public double? GetRectangleWidth()
        {
            if (!GetRectangle(out _, out _, out double width, out _))
            {
                return null;
            }
            return width;
        }

        /// <summary>The length of the rectangle's other sides; null when it is no rectangle.</summary>
        public double? GetRectangleHeight()
        {
            if (!GetRectangle(out _, out _, out _, out double height))
            {
                return null;
            }
            return height;
        }

        /// <summary>
        /// A rectangle is four corners (a fifth equal to the first is allowed) whose diagonals halve
        /// each other and have one length. Its X direction u is the side nearer the X axis, pointing right.
        /// </summary>
        private bool GetRectangle(out Point2d center, out Point2d u, out double width, out double height)
        {
            center = new Point2d();
            u = new Point2d(1, 0);
            width = 0;
            height = 0;
            Point2d[] p = points;
            if (p.Length == 5 && GeometryUtility.PointEquals(p[0], p[4]))
            {
                p = p.Take(4).ToArray();
            }
            if (p.Length != 4)
            {
                return false;
            }
            Point2d m1 = new Point2d((p[0].X + p[2].X) / 2, (p[0].Y + p[2].Y) / 2);
            Point2d m2 = new Point2d((p[1].X + p[3].X) / 2, (p[1].Y + p[3].Y) / 2);
            if (!GeometryUtility.PointEquals(m1, m2))
            {
                return false;
            }
            if (Math.Abs(GeometryUtility.Distance(p[0], p[2]) - GeometryUtility.Distance(p[1], p[3])) >= Precision.Confusion)
            {
                return false;
            }
            double side0 = GeometryUtility.Distance(p[0], p[1]);
            double side1 = GeometryUtility.Distance(p[1], p[2]);
            if (side0 < Precision.Confusion || side1 < Precision.Confusion)
            {
                return false;
            }
            Point2d v0 = new Point2d(p[1].X - p[0].X, p[1].Y - p[0].Y);
            Point2d v1 = new Point2d(p[2].X - p[1].X, p[2].Y - p[1].Y);
            Point2d wide;
            if (Math.Abs(v0.X) >= Math.Abs(v0.Y))
            {
                wide = v0;
                width = side0;
                height = side1;
            }
            else
            {
                wide = v1;
                width = side1;
                height = side0;
            }
            double len = Math.Sqrt(wide.X * wide.X + wide.Y * wide.Y);
            u = new Point2d(wide.X / len, wide.Y / len);
            if (u.X < 0 || (u.X == 0 && u.Y < 0))
            {
                u = new Point2d(-u.X, -u.Y);
            }
            center = new Point2d((m1.X + m2.X) / 2, (m1.Y + m2.Y) / 2);
            return true;
        }

        public override Point2d[] GetBoundingBox()
        {
            return Box(points);
        }

        internal override Shape CloneGeometry()
        {
            var copy = new PolylineShape(points);
            copy.CopyStyleFrom(this);
            return copy;
        }

        internal override void Apply(Affine m, double rotationDeg)
        {
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = m.Apply(points[i]);
            }
        }

        internal override IEnumerable<Piece> GetPieces()
        {
            if (points.Length == 1)
            {
                yield return LinePiece.Segment(points[0], points[0], 0);
            }
            for (int i = 0; i + 1 < points.Length; i++)
            {
                yield return LinePiece.Segment(points[i], points[i + 1], i);
            }
        }

        internal override Point2d[] PolylinePoints(double tolerance, int division)
        {
            return points.ToArray();
        }
    }

    public class CircleShape : BasicShape
    {
        internal CircleShape(Point2d center, double radius)
        {
            Center = center;
            Radius = Math.Abs(radius);
        }

        public Point2d Center { get; private set; }
        public double Radius { get; private set; }

        public override Point2d[] GetBoundingBox()
        {
            return new[] { new Point2d(Center.X - Radius, Center.Y - Radius), new Point2d(Center.X + Radius, Center.Y + Radius) };
        }

        internal override Shape CloneGeometry()
        {
            var copy = new CircleShape(Center, Radius);
            copy.CopyStyleFrom(this);
            return copy;
        }

        internal override void Apply(Affine m, double rotationDeg)
        {
            Center = m.Apply(Center);
            Radius *= m.LengthFactor;
        }

        internal override IEnumerable<Piece> GetPieces()
        {
            yield return new CirclePiece(Center, Radius);
        }

        internal override Point2d[] PolylinePoints(double tolerance, int division)
        {
            int n = 4;
            if (tolerance > 0 && tolerance < Radius)
            {
                // A chord over angle 2π/n strays Radius·(1 − cos(π/n)) from the arc.
                n = (int) Math.Ceiling(Math.PI / Math.Acos(1 - tolerance / Radius));
            }
            n = Math.Max(n, 4);
            if (division > 0)
            {
                n = Math.Min(n, Math.Max(division, 3));
            }
            var result = new Point2d[n + 1];
            for (int i = 0; i < n; i++)
            {
                double a = 2 * Math.PI * i / n;
                result[i] = new Point2d(Center.X + Radius * Math.Cos(a), Center.Y + Radius * Math.Sin(a));
            }
            result[n] = result[0];
            return result;
        }
    }

    /// <summary>A line through BasePoint at Angle (degrees): without ends, or from BasePoint on (half).</summary>
    public abstract class StraightLineShape : BasicShape
    {
        private readonly bool half;

        internal StraightLineShape(Point2d basePoint, double angleDeg, bool half)
        {
            BasePoint = basePoint;
            Angle = angleDeg;
            this.half = half;
        }

        public Point2d BasePoint { get; private set; }
        public double Angle { get; private set; }

        public override Point2d[] GetBoundingBox()
        {
            return LinePiece.Ray(BasePoint, Angle, half).Box();
        }

        internal override Shape CloneGeometry()
        {
            Shape copy = half ? (Shape)new HalfInfiniteLineShape(BasePoint, Angle) : new InfiniteLineShape(BasePoint, Angle);
            ((BasicShape)copy).CopyStyleFrom(this);
            return copy;
        }

        internal override void Apply(Affine m, double rotationDeg)
        {
            BasePoint = m.Apply(BasePoint);
            Angle = m.MapAngle(Angle);
        }

        internal override IEnumerable<Piece> GetPieces()
        {
            yield return LinePiece.Ray(BasePoint, Angle, half);
        }

        internal override Point2d[] PolylinePoints(double tolerance, int division)
        {
            throw new InvalidOperationException("An infinite line has no polyline.");
        }
    }

    public class InfiniteLineShape : StraightLineShape
    {
        internal InfiniteLineShape(Point2d basePoint, double angleDeg) : base(basePoint, angleDeg, false)
        {
        }
    }

    public class HalfInfiniteLineShape : StraightLineShape
    {
        internal HalfInfiniteLineShape(Point2d basePoint, double angleDeg) : base(basePoint, angleDeg, true)
        {
        }
    }

    public class TextShape : Shape
    {
        internal TextShape(string text, Point2d point, double angleDeg)
        {
            Text = text ?? "";
            Point = point;
            Angle = angleDeg;
        }

        public string Text { get; set; }

        /// <summary>The insertion point; Alignment says which point of the text it is.</summary>
        public Point2d Point { get; set; }

        public double FontHeight { get; set; } = 2.5;

        /// <summary>Direction of the text's baseline in degrees.</summary>
        public double Angle { get; set; }

        public Alignment Alignment { get; set; } = Alignment.BottomLeft;

        public int ColorNumber { get; set; } = 1;

        public bool DirectionVertical { get; set; }

        /// <summary>Gap between lines of a text with several lines.</summary>
        public double LineSpacing { get; set; }

        /// <summary>
        /// The text's box before it is turned, relative to the insertion point: lines split at line
        /// breaks; a full-width character is FontHeight wide, others half of it.
        /// </summary>
        internal void GetLocalBox(out double x0, out double y0, out double width, out double height)
        {
            string[] lines = (Text ?? "").Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            width = 0;
            foreach (string line in lines)
            {
                double w = 0;
                foreach (char c in line)
                {
                    bool half = c < 0x80 || (c >= 0xFF61 && c <= 0xFF9F);
                    w += half ? 0.5 : 1.0;
                }
                width = Math.Max(width, w * FontHeight);
            }
            height = lines.Length * FontHeight + (lines.Length - 1) * LineSpacing;
            string name = Alignment.ToString();
            x0 = name.EndsWith("Left") ? 0 : name.EndsWith("Right") ? -width : -width / 2;
            y0 = name.StartsWith("Bottom") ? 0 : name.StartsWith("Top") ? -height : -height / 2;
        }

        public override Point2d[] GetBoundingBox()
        {
            GetLocalBox(out double x0, out double y0, out double w, out double h);
            var corners = new[]
            {
                new Point2d(x0, y0), new Point2d(x0 + w, y0), new Point2d(x0 + w, y0 + h), new Point2d(x0, y0 + h),
            };
            return Box(corners.Select(c => GeometryUtility.Rotate(new Point2d(Point.X + c.X, Point.Y + c.Y), Point, Angle)));
        }

        public override double GetDistance(Point2d point)
        {
            GetLocalBox(out double x0, out double y0, out double w, out double h);
            Point2d local = GeometryUtility.Rotate(point, Point, -Angle);
            double lx = local.X - Point.X;
            double ly = local.Y - Point.Y;
            double dx = Math.Max(0, Math.Max(x0 - lx, lx - (x0 + w)));
            double dy = Math.Max(0, Math.Max(y0 - ly, ly - (y0 + h)));
            return Math.Sqrt(dx * dx + dy * dy);
        }

        internal override Shape CloneGeometry()
        {
            return new TextShape(Text, Point, Angle)
            {
                FontHeight = FontHeight,
                Alignment = Alignment,
                ColorNumber = ColorNumber,
                DirectionVertical = DirectionVertical,
                LineSpacing = LineSpacing,
            };
        }

        internal override void Apply(Affine m, double rotationDeg)
        {
            Point = m.Apply(Point);
            Angle = m.Determinant > 0 ? m.MapAngle(Angle) : GeometryUtility.Wrap360(Angle + rotationDeg);
            FontHeight *= m.LengthFactor;
            LineSpacing *= m.LengthFactor;
        }
    }

    public class PointMarkerShape : Shape
    {
        internal PointMarkerShape(Point2d point)
        {
            Point = point;
        }

        public Point2d Point { get; private set; }

        /// <summary>The marker's width in drawing units.</summary>
        public double Size { get; set; } = 1.0;

        public PointMarkerType MarkerType { get; set; } = PointMarkerType.Point;

        public int ColorNumber { get; set; } = 1;

        public override Point2d[] GetBoundingBox()
        {
            double r = Size / 2;
            return new[] { new Point2d(Point.X - r, Point.Y - r), new Point2d(Point.X + r, Point.Y + r) };
        }

        public override double GetDistance(Point2d point)
        {
            return Math.Max(0, GeometryUtility.Distance(point, Point) - Size / 2);
        }

        internal override Shape CloneGeometry()
        {
            return new PointMarkerShape(Point) { Size = Size, MarkerType = MarkerType, ColorNumber = ColorNumber };
        }

        internal override void Apply(Affine m, double rotationDeg)
        {
            Point = m.Apply(Point);
            Size *= m.LengthFactor;
        }
    }

    /// <summary>A hatch inside boundary shapes (they belong to the hatch, not to a drawing).</summary>
    public class HatchShape : Shape
    {
        private readonly List<Shape> shapes;

        internal HatchShape(IEnumerable<Shape> boundary)
        {
            shapes = (boundary ?? Enumerable.Empty<Shape>()).Where(s => s != null).ToList();
        }

        /// <summary>The boundary shapes.</summary>
        public Shape[] Shapes => shapes.ToArray();

        public HatchType HatchType { get; set; } = HatchType.LINE;
        public bool ShowRegion { get; set; }
        public bool ReverseColor { get; set; }
        public int ColorNumber { get; set; } = 1;

        public override Point2d[] GetBoundingBox()
        {
            return Box(shapes.SelectMany(s => s.GetBoundingBox()));
        }

        internal override Shape CloneGeometry()
        {
            return new HatchShape(shapes.Select(s => s.Clone()))
            {
                HatchType = HatchType,
                ShowRegion = ShowRegion,
                ReverseColor = ReverseColor,
                ColorNumber = ColorNumber,
            };
        }

        internal override void Apply(Affine m, double rotationDeg)
        {
            foreach (Shape s in shapes)
            {
                s.Apply(m, rotationDeg);
            }
        }

        internal override IEnumerable<Piece> GetPieces()
        {
            return shapes.SelectMany(s => s.GetPieces());
        }
    }

    /// <summary>A draw group: shapes of one drawing that belong together; they stay shapes of the drawing.</summary>
    public class GroupShape : Shape
    {
        internal readonly List<Shape> members;

        internal GroupShape(IEnumerable<Shape> members)
        {
            this.members = members.ToList();
        }

        public Shape[] Shapes => members.ToArray();

        public override Point2d[] GetBoundingBox()
        {
            return Box(members.SelectMany(s => s.GetBoundingBox()));
        }

        public override double GetDistance(Point2d point)
        {
            return members.Count == 0 ? double.PositiveInfinity : members.Min(s => s.GetDistance(point));
        }

        internal override Shape CloneGeometry()
        {
            return new GroupShape(members.Select(s => s.Clone()));
        }

        internal override void Apply(Affine m, double rotationDeg)
        {
            foreach (Shape s in members)
            {
                s.Apply(m, rotationDeg);
            }
        }

        internal override IEnumerable<Piece> GetPieces()
        {
            return members.SelectMany(s => s.GetPieces());
        }
    }

    // ---------------------------------------------------------------------------------------
    // Geometry kernel (internal): affine maps and the pieces shapes are made of.

    /// <summary>x' = A·x + B·y + E, y' = C·x + D·y + F.</summary>
    internal struct Affine
    {
        public double A, B, C, D, E, F;

        public static Affine Transform(Point2d basePoint, double sx, double sy, double angleDeg, Point2d target)
        {
            double r = angleDeg * Math.PI / 180.0;
            double c = Math.Cos(r), s = Math.Sin(r);
            var m = new Affine { A = c * sx, B = -s * sy, C = s * sx, D = c * sy };
            m.E = target.X - (m.A * basePoint.X + m.B * basePoint.Y);
            m.F = target.Y - (m.C * basePoint.X + m.D * basePoint.Y);
            return m;
        }

        public static Affine Mirror(Point2d p1, Point2d p2)
        {
            double len = GeometryUtility.Distance(p1, p2);
            double ux = (p2.X - p1.X) / len, uy = (p2.Y - p1.Y) / len;
            var m = new Affine { A = 2 * ux * ux - 1, B = 2 * ux * uy, C = 2 * ux * uy, D = 2 * uy * uy - 1 };
            m.E = p1.X - (m.A * p1.X + m.B * p1.Y);
            m.F = p1.Y - (m.C * p1.X + m.D * p1.Y);
            return m;
        }

        public Point2d Apply(Point2d p)
        {
            return new Point2d(A * p.X + B * p.Y + E, C * p.X + D * p.Y + F);
        }

        public double Determinant => A * D - B * C;

        /// <summary>How lengths scale (exact for uniform scales).</summary>
        public double LengthFactor => Math.Sqrt(Math.Abs(Determinant));

        /// <summary>The direction angleDeg maps to, in degrees.</summary>
        public double MapAngle(double angleDeg)
        {
            double r = angleDeg * Math.PI / 180.0;
            double x = Math.Cos(r), y = Math.Sin(r);
            double mx = A * x + B * y, my = C * x + D * y;
            if (mx == 0 && my == 0)
            {
                return angleDeg;
            }
            return GeometryUtility.Wrap360(Math.Atan2(my, mx) * 180.0 / Math.PI);
        }
    }

    internal abstract class Piece
    {
        public abstract double Distance(Point2d p);

        /// <summary>Crossings of a and b; PointOnShape1 on a, PointOnShape2 on b, with shape parameters.</summary>
        public static IEnumerable<IntersectionPoint> Intersect(Piece a, Piece b)
        {
            if (a is LinePiece la && b is LinePiece lb)
            {
                return LinePiece.IntersectLines(la, lb);
            }
            if (a is LinePiece la2 && b is CirclePiece cb)
            {
                return LinePiece.IntersectLineCircle(la2, cb, false);
            }
            if (a is CirclePiece ca && b is LinePiece lb2)
            {
                return LinePiece.IntersectLineCircle(lb2, ca, true);
            }
            return CirclePiece.IntersectCircles((CirclePiece) a, (CirclePiece) b);
        }

        protected static IntersectionPoint Hit(Point2d p1, double param1, Point2d p2, double param2, bool swap)
        {
            var s1 = new PointOnShape(p1, param1);
            var s2 = new PointOnShape(p2, param2);
            return swap ? new IntersectionPoint(s2, s1) : new IntersectionPoint(s1, s2);
        }
    }

    /// <summary>P + t·(Dx, Dy) for TMin ≤ t ≤ TMax (either may be infinite); shape parameter = Offset + t.</summary>
    internal sealed class LinePiece : Piece
    {
        public Point2d P;
        public double Dx, Dy, TMin, TMax, Offset;

        public static LinePiece Segment(Point2d s, Point2d e, double offset)
        {
            return new LinePiece { P = s, Dx = e.X - s.X, Dy = e.Y - s.Y, TMin = 0, TMax = 1, Offset = offset };
        }

        public static LinePiece Ray(Point2d basePoint, double angleDeg, bool half)
        {
            double r = angleDeg * Math.PI / 180.0;
            return new LinePiece
            {
                P = basePoint, Dx = Math.Cos(r), Dy = Math.Sin(r),
                TMin = half ? 0 : double.NegativeInfinity, TMax = double.PositiveInfinity, Offset = 0,
            };
        }

        public double Length => Math.Sqrt(Dx * Dx + Dy * Dy);

        public bool IsPoint => Length < 1e-12;

        public Point2d At(double t)
        {
            return new Point2d(P.X + Dx * t, P.Y + Dy * t);
        }

        public double Project(Point2d p)
        {
            double len2 = Dx * Dx + Dy * Dy;
            return len2 > 0 ? ((p.X - P.X) * Dx + (p.Y - P.Y) * Dy) / len2 : TMin;
        }

        public double Clamp(double t)
        {
            return Math.Max(TMin, Math.Min(TMax, t));
        }

        /// <summary>A t within Confusion of a finite end becomes that end.</summary>
        public double Snap(double t)
        {
            double len = Length;
            if (!double.IsInfinity(TMin) && Math.Abs(t - TMin) * len <= Precision.Confusion) return TMin;
            if (!double.IsInfinity(TMax) && Math.Abs(t - TMax) * len <= Precision.Confusion) return TMax;
            return t;
        }

        public bool InRange(double t)
        {
            double tol = Precision.Confusion / Length;
            return t >= TMin - tol && t <= TMax + tol;
        }

        /// <summary>The t of the piece's point nearest p, snapped to an end within Confusion.</summary>
        public double Nearest(Point2d p)
        {
            return Snap(Clamp(Project(p)));
        }

        public override double Distance(Point2d p)
        {
            return GeometryUtility.Distance(p, At(IsPoint ? TMin : Clamp(Project(p))));
        }

        public Point2d[] Box()
        {
            double tiny = 1e-12;
            double minX = P.X, maxX = P.X, minY = P.Y, maxY = P.Y;
            if (Dx > tiny) { maxX = double.PositiveInfinity; if (double.IsInfinity(TMin)) minX = double.NegativeInfinity; }
            if (Dx < -tiny) { minX = double.NegativeInfinity; if (double.IsInfinity(TMin)) maxX = double.PositiveInfinity; }
            if (Dy > tiny) { maxY = double.PositiveInfinity; if (double.IsInfinity(TMin)) minY = double.NegativeInfinity; }
            if (Dy < -tiny) { minY = double.NegativeInfinity; if (double.IsInfinity(TMin)) maxY = double.PositiveInfinity; }
            return new[] { new Point2d(minX, minY), new Point2d(maxX, maxY) };
        }

        private IEnumerable<Point2d> FiniteEnds()
        {
            if (!double.IsInfinity(TMin)) yield return At(TMin);
            if (!double.IsInfinity(TMax)) yield return At(TMax);
        }

        public static IEnumerable<IntersectionPoint> IntersectLines(LinePiece a, LinePiece b)
        {
            var hits = new List<IntersectionPoint>();
            if (a.IsPoint || b.IsPoint)
            {
                LinePiece pt = a.IsPoint ? a : b;
                LinePiece other = a.IsPoint ? b : a;
                Point2d p = pt.At(pt.TMin);
                if (other.Distance(p) <= Precision.Confusion)
                {
                    double t = other.IsPoint ? other.TMin : other.Nearest(p);
                    hits.Add(Hit(p, pt.Offset + pt.TMin, other.At(t), other.Offset + t, !a.IsPoint));
                }
                return hits;
            }

            double cross = a.Dx * b.Dy - a.Dy * b.Dx;
            double qx = b.P.X - a.P.X, qy = b.P.Y - a.P.Y;
            if (Math.Abs(cross) <= 1e-12 * a.Length * b.Length)
            {
                // Parallel: only collinear pieces meet, at the ends of their overlap.
                double offLine = Math.Abs(qx * a.Dy - qy * a.Dx) / a.Length;
                if (offLine > Precision.Confusion)
                {
                    return hits;
                }
                foreach (Point2d p in a.FiniteEnds().Concat(b.FiniteEnds()))
                {
                    if (a.Distance(p) > Precision.Confusion || b.Distance(p) > Precision.Confusion)
                    {
                        continue;
                    }
                    double ta = a.Nearest(p), tb = b.Nearest(p);
                    Point2d pa = a.At(ta);
                    if (hits.Any(h => GeometryUtility.PointEquals(h.PointOnShape1.Point, pa)))
                    {
                        continue;
                    }
                    hits.Add(Hit(pa, a.Offset + ta, b.At(tb), b.Offset + tb, false));
                }
                return hits;
            }

            double t1 = (qx * b.Dy - qy * b.Dx) / cross;
            double t2 = (qx * a.Dy - qy * a.Dx) / cross;
            if (!a.InRange(t1) || !b.InRange(t2))
            {
                return hits;
            }
            t1 = a.Snap(a.Clamp(t1));
            t2 = b.Snap(b.Clamp(t2));
            hits.Add(Hit(a.At(t1), a.Offset + t1, b.At(t2), b.Offset + t2, false));
            return hits;
        }

        public static IEnumerable<IntersectionPoint> IntersectLineCircle(LinePiece a, CirclePiece c, bool swap)
        {
            var hits = new List<IntersectionPoint>();
            if (a.IsPoint)
            {
                Point2d p = a.At(a.TMin);
                if (c.Distance(p) <= Precision.Confusion)
                {
                    hits.Add(Hit(p, a.Offset + a.TMin, c.Nearest(p), c.Param(p), swap));
                }
                return hits;
            }
            double fx = a.P.X - c.C.X, fy = a.P.Y - c.C.Y;
            double qa = a.Dx * a.Dx + a.Dy * a.Dy;
            double qb = 2 * (fx * a.Dx + fy * a.Dy);
            double qc = fx * fx + fy * fy - c.R * c.R;
            double fromLine = Math.Abs(fx * a.Dy - fy * a.Dx) / a.Length;
            if (fromLine > c.R + Precision.Confusion)
            {
                return hits;
            }
            var ts = new List<double>();
            if (Math.Abs(fromLine - c.R) <= Precision.Confusion)
            {
                ts.Add(-qb / (2 * qa));
            }
            else
            {
                double sq = Math.Sqrt(Math.Max(0, qb * qb - 4 * qa * qc));
                ts.Add((-qb - sq) / (2 * qa));
                ts.Add((-qb + sq) / (2 * qa));
            }
            foreach (double t0 in ts)
            {
                if (!a.InRange(t0))
                {
                    continue;
                }
                double t = a.Snap(a.Clamp(t0));
                Point2d p = a.At(t);
                hits.Add(Hit(p, a.Offset + t, c.Nearest(p), c.Param(p), swap));
            }
            return hits;
        }
    }

    /// <summary>A full circle; shape parameter = angle in radians, 0 ≤ angle &lt; 2π.</summary>
    internal sealed class CirclePiece : Piece
    {
        public readonly Point2d C;
        public readonly double R;

        public CirclePiece(Point2d center, double radius)
        {
            C = center;
            R = radius;
        }

        public double Param(Point2d p)
        {
            return GeometryUtility.Wrap2PI(Math.Atan2(p.Y - C.Y, p.X - C.X));
        }

        public Point2d Nearest(Point2d p)
        {
            double d = GeometryUtility.Distance(p, C);
            if (d <= 0)
            {
                return new Point2d(C.X + R, C.Y);
            }
            return new Point2d(C.X + (p.X - C.X) * R / d, C.Y + (p.Y - C.Y) * R / d);
        }

        public override double Distance(Point2d p)
        {
            return Math.Abs(GeometryUtility.Distance(p, C) - R);
        }

        public static IEnumerable<IntersectionPoint> IntersectCircles(CirclePiece a, CirclePiece b)
        {
            var hits = new List<IntersectionPoint>();
            double d = GeometryUtility.Distance(a.C, b.C);
            if (d < 1e-12)
            {
                return hits;
            }
            if (d > a.R + b.R + Precision.Confusion || d < Math.Abs(a.R - b.R) - Precision.Confusion)
            {
                return hits;
            }
            double along = (d * d + a.R * a.R - b.R * b.R) / (2 * d);
            double h = Math.Sqrt(Math.Max(0, a.R * a.R - along * along));
            bool touch = Math.Abs(d - (a.R + b.R)) <= Precision.Confusion || Math.Abs(d - Math.Abs(a.R - b.R)) <= Precision.Confusion;
            double ux = (b.C.X - a.C.X) / d, uy = (b.C.Y - a.C.Y) / d;
            Point2d m = new Point2d(a.C.X + ux * along, a.C.Y + uy * along);
            var points = touch || h <= 0
                ? new[] { m }
                : new[] { new Point2d(m.X - uy * h, m.Y + ux * h), new Point2d(m.X + uy * h, m.Y - ux * h) };
            foreach (Point2d p in points)
            {
                hits.Add(Hit(a.Nearest(p), a.Param(p), b.Nearest(p), b.Param(p), false));
            }
            return hits;
        }
    }
}
