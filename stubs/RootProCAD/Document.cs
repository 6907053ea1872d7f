// Stand-in for the host CAD's API: documents, drawings, layouts, layers, shape collections, settings, the shape factory and the angle text converter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using RootPro.RootProCAD.Geometry;

namespace RootPro.RootProCAD
{
    public enum AngleUnitFormatType
    {
        /// <summary>Decimal degrees, e.g. 12.345678°.</summary>
        DmsDecimal,
        /// <summary>Degrees, minutes and seconds, e.g. 12°20'44.4408".</summary>
        DmsSexagesimal,
    }

    /// <summary>The open documents (app.Documents).</summary>
    public class DocumentCollection
    {
        private readonly List<Document> documents = new List<Document>();
        private Document active;

        /// <summary>The document the person works on; null when none is open.</summary>
        public Document ActiveDocument => active;

        /// <summary>Raised when ActiveDocument changes (for the main window).</summary>
        internal event EventHandler ActiveDocumentChanged;

        internal IList<Document> Items => documents;

        /// <summary>A new document with the defaults (one part drawing, layout 1/100, a current layer), made active.</summary>
        public Document Add()
        {
            Document document = Document.CreateDefault();
            Attach(document);
            document.Activate();
            return document;
        }

        /// <summary>
        /// Opens a drawing file and makes it active. A file already open gives its document again.
        /// readOnly only marks the document; it can still be saved under another name.
        /// </summary>
        public Document Open(string path, bool readOnly)
        {
            string found = DrawingFile.FindFile(path);
            string fullPath = Path.GetFullPath(found);
            Document document = documents.FirstOrDefault(d => d.FileName != null &&
                string.Equals(Path.GetFullPath(d.FileName), fullPath, StringComparison.Ordinal));
            if (document == null)
            {
                document = DrawingFile.Read(fullPath);
                document.FileName = fullPath;
                document.ReadOnly = readOnly;
                Attach(document);
            }
            document.Activate();
            return document;
        }

        private void Attach(Document document)
        {
            document.Documents = this;
            documents.Add(document);
        }

        internal void SetActive(Document document)
        {
            if (active == document)
            {
                return;
            }
            active = document;
            ActiveDocumentChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Document
    {
        private readonly Dictionary<string, int> nextIDs = new Dictionary<string, int>();

        internal Document()
        {
            Drawings = new DrawingCollection();
            LayerTable = new LayerTable(this);
            UndoManager = new UndoManager();
            BasicShapeSettings = new BasicShapeSettings();
            TextSettings = new TextSettings();
            PointMarkerSettings = new PointMarkerSettings();
            HatchSettings = new HatchSettings();
        }

        internal DocumentCollection Documents { get; set; }

        internal bool ReadOnly { get; set; }

        /// <summary>Raised when a shape is added or removed in any drawing (for painting).</summary>
        internal event EventHandler Changed;

        /// <summary>The path it was opened from or last saved to; null for a new document.</summary>
        public string FileName { get; internal set; }

        public Drawing CurrentDrawing { get; internal set; }

        public Layout CurrentLayout { get; internal set; }

        public DrawingCollection Drawings { get; }

        public LayerTable LayerTable { get; }

        public UndoManager UndoManager { get; }

        public BasicShapeSettings BasicShapeSettings { get; }

        public TextSettings TextSettings { get; }

        public PointMarkerSettings PointMarkerSettings { get; }

        public HatchSettings HatchSettings { get; }

        public void Activate()
        {
            Documents?.SetActive(this);
        }

        /// <summary>Writes the document as a plain text drawing file and remembers the path.</summary>
        public void Save(string path)
        {
            string fullPath = Path.GetFullPath(DrawingFile.NormalizePath(path));
            DrawingFile.Write(this, fullPath);
            FileName = fullPath;
        }

        internal void RaiseChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>IDs count up per kind (drawings, layers with their groups, layouts); 0 is no ID.</summary>
        internal int TakeID(string kind, int wanted = 0)
        {
            nextIDs.TryGetValue(kind, out int next);
            next = Math.Max(next, 1);
            int id = wanted > 0 ? wanted : next;
            nextIDs[kind] = Math.Max(next, id + 1);
            return id;
        }

        internal Drawing AddDrawing(bool paper, string name, int id = 0)
        {
            id = TakeID("drawing", id);
            Drawing drawing = paper ? (Drawing) new Paper(this, id, name) : new Part(this, id, name);
            Drawings.Items.Add(drawing);
            return drawing;
        }

        internal Layout AddLayout(Drawing owner, Drawing shown, int id = 0)
        {
            var layout = new Layout(this, TakeID("layout", id), shown);
            owner.Layouts.Items.Add(layout);
            return layout;
        }

        internal static Document CreateDefault()
        {
            var document = new Document();
            Layer group = document.LayerTable.AddLayer("グループ1", null, true);
            document.LayerTable.CurrentLayer = document.LayerTable.AddLayer("レイヤ1", group, false);
            Drawing part = document.AddDrawing(false, "部分図1");
            part.Visible = true;
            part.Editable = true;
            document.CurrentDrawing = part;
            Layout layout = document.AddLayout(part, part);
            layout.ScaleX = 0.01;
            layout.ScaleY = 0.01;
            document.CurrentLayout = layout;
            return document;
        }
    }

    public class DrawingCollection
    {
        internal readonly List<Drawing> Items = new List<Drawing>();

        internal DrawingCollection()
        {
        }

        public int Count => Items.Count;

        public Drawing this[int index] => Items[index];

        /// <summary>The drawing with that ID, or null.</summary>
        public Drawing GetDrawingByID(int id)
        {
            return Items.FirstOrDefault(d => d.ID == id);
        }
    }

    /// <summary>A drawing of a document: a part (部分図) or a paper (用紙).</summary>
    public abstract class Drawing
    {
        internal Drawing(Document document, int id, string name)
        {
            Document = document;
            ID = id;
            Name = name ?? "";
            Shapes = new ShapeCollection(this);
            Layouts = new LayoutCollection();
        }

        public int ID { get; }
        public string Name { get; internal set; }
        public Document Document { get; }
        public ShapeCollection Shapes { get; }

        /// <summary>The layouts placed on this drawing (a paper's parts; a part's own layout).</summary>
        public LayoutCollection Layouts { get; }

        public bool IsCurrent => Document.CurrentDrawing == this;
        public bool Visible { get; internal set; }
        public bool Editable { get; internal set; }
    }

    public class Part : Drawing
    {
        internal Part(Document document, int id, string name) : base(document, id, name)
        {
        }
    }

    public class Paper : Drawing
    {
        internal Paper(Document document, int id, string name) : base(document, id, name)
        {
        }
    }

    public class LayoutCollection
    {
        internal readonly List<Layout> Items = new List<Layout>();

        internal LayoutCollection()
        {
        }

        public int Count => Items.Count;

        public Layout this[int index] => Items[index];
    }

    /// <summary>
    /// How a drawing is placed: world = Origin + turn(Angle) · (ScaleX · x, ScaleY · y) for a point
    /// (x, y) of the drawing (local).
    /// </summary>
    public class Layout
    {
        private readonly Document document;

        internal Layout(Document document, int id, Drawing drawing)
        {
            this.document = document;
            ID = id;
            Drawing = drawing;
        }

        public int ID { get; }

        /// <summary>The drawing this layout shows.</summary>
        public Drawing Drawing { get; }

        public bool IsCurrent => document.CurrentLayout == this;
        public Point2d Origin { get; internal set; }

        /// <summary>Degrees.</summary>
        public double Angle { get; internal set; }

        public double ScaleX { get; internal set; } = 1.0;
        public double ScaleY { get; internal set; } = 1.0;

        public Point2d TransformPointWorldToLocal(Point2d point)
        {
            Point2d turned = GeometryUtility.Rotate(new Point2d(point.X - Origin.X, point.Y - Origin.Y), new Point2d(0, 0), -Angle);
            return new Point2d(turned.X / ScaleX, turned.Y / ScaleY);
        }
    }

    /// <summary>A layer, or a layer group (the ParentLayer of layers).</summary>
    public class Layer
    {
        /// <summary>The layer of a shape that was never given one.</summary>
        internal static readonly Layer Empty = new Layer(null, 0, "", null, false) { IsEmpty = true };

        private readonly LayerTable table;
        private readonly Layer parent;

        internal Layer(LayerTable table, int id, string name, Layer parent, bool isGroup)
        {
            this.table = table;
            ID = id;
            Name = name ?? "";
            this.parent = parent;
            IsGroup = isGroup;
            Editable = true;
        }

        public int ID { get; }
        public string Name { get; internal set; }

        /// <summary>The layer group; a group's (and the empty layer's) is null.</summary>
        public Layer ParentLayer => parent;

        public bool IsEmpty { get; private set; }
        public bool IsCurrent => table != null && table.CurrentLayer == this;
        public bool Editable { get; internal set; }

        internal bool IsGroup { get; }
    }

    public class LayerTable
    {
        private readonly Document document;
        internal readonly List<Layer> Items = new List<Layer>();

        internal LayerTable(Document document)
        {
            this.document = document;
        }

        public Layer CurrentLayer { get; internal set; }

        /// <summary>The layer or group with that ID; 0 gives the empty layer; an unknown ID gives null.</summary>
        public Layer GetLayerByID(int id)
        {
            if (id == 0)
            {
                return Layer.Empty;
            }
            return Items.FirstOrDefault(l => l.ID == id);
        }

        internal Layer AddLayer(string name, Layer group, bool isGroup, int id = 0)
        {
            var layer = new Layer(this, document.TakeID("layer", id), name, group, isGroup);
            Items.Add(layer);
            return layer;
        }
    }

    /// <summary>The shapes of a drawing, in the order they were added.</summary>
    public class ShapeCollection
    {
        private readonly Drawing drawing;
        private readonly LinkedList<Shape> shapes = new LinkedList<Shape>();
        internal readonly List<GroupShape> Groups = new List<GroupShape>();

        internal ShapeCollection(Drawing drawing)
        {
            this.drawing = drawing;
        }

        /// <summary>
        /// Adds the shape (a copy if it is already in a drawing) and returns what was added. A shape
        /// without a layer goes on the current layer.
        /// </summary>
        public Shape Add(Shape shape)
        {
            if (shape == null)
            {
                throw new ArgumentNullException(nameof(shape));
            }
            if (shape is GroupShape group)
            {
                return AddDrawGroup(group.Shapes, false);
            }
            if (shape.drawing != null)
            {
                shape = shape.Clone();
            }
            if (shape.Layer.IsEmpty)
            {
                shape.Layer = drawing.Document.LayerTable.CurrentLayer;
            }
            shape.drawing = drawing;
            shape.node = shapes.AddLast(shape);
            drawing.Document.RaiseChanged();
            return shape;
        }

        /// <summary>
        /// Puts the shapes into one draw group; shapes not yet in this drawing are added first. The
        /// members stay shapes of the drawing (GetNextShape walks them). The flag is not used.
        /// </summary>
        public GroupShape AddDrawGroup(Shape[] shapes, bool flag)
        {
            var members = new List<Shape>();
            foreach (Shape s in shapes ?? new Shape[0])
            {
                if (s == null || s is GroupShape)
                {
                    continue;
                }
                Shape member = s.drawing == drawing && s.node != null ? s : Add(s);
                LeaveGroup(member);
                if (!members.Contains(member))
                {
                    members.Add(member);
                }
            }
            var group = new GroupShape(members);
            group.drawing = drawing;
            group.Layer = members.Count > 0 ? members[0].Layer : drawing.Document.LayerTable.CurrentLayer;
            foreach (Shape member in members)
            {
                member.group = group;
            }
            Groups.Add(group);
            drawing.Document.RaiseChanged();
            return group;
        }

        /// <summary>A text with the document's text settings, on the current layer.</summary>
        public TextShape AddText(string text, Point2d point, double angleDeg)
        {
            var textShape = new TextShape(text, point, angleDeg);
            drawing.Document.TextSettings.CopyToShape(textShape);
            textShape.Layer = drawing.Document.LayerTable.CurrentLayer;
            return (TextShape) Add(textShape);
        }

        /// <summary>The shape after previous (the first for null); null after the last.</summary>
        public Shape GetNextShape(Shape previous)
        {
            if (previous == null)
            {
                return shapes.First?.Value;
            }
            if (previous.node == null || previous.node.List != shapes)
            {
                return null;
            }
            return previous.node.Next?.Value;
        }

        /// <summary>Takes the shape out of the drawing; a group goes with its members.</summary>
        public void Remove(Shape shape)
        {
            if (shape is GroupShape group)
            {
                if (!Groups.Contains(group))
                {
                    return;
                }
                foreach (Shape member in group.members.ToList())
                {
                    Remove(member);
                }
                Groups.Remove(group);
                group.drawing = null;
                drawing.Document.RaiseChanged();
                return;
            }
            if (shape == null || shape.node == null || shape.node.List != shapes)
            {
                return;
            }
            shapes.Remove(shape.node);
            shape.node = null;
            shape.drawing = null;
            LeaveGroup(shape);
            drawing.Document.RaiseChanged();
        }

        private void LeaveGroup(Shape shape)
        {
            GroupShape old = shape.group;
            if (old == null)
            {
                return;
            }
            old.members.Remove(shape);
            shape.group = null;
            if (old.members.Count == 0)
            {
                Groups.Remove(old);
                old.drawing = null;
            }
        }
    }

    /// <summary>Undo units; the stand-in only counts how deep they are nested.</summary>
    public class UndoManager
    {
        internal UndoManager()
        {
        }

        internal int Depth { get; private set; }

        public void BeginUndoUnit()
        {
            Depth++;
        }

        public void EndUndoUnit()
        {
            if (Depth > 0)
            {
                Depth--;
            }
        }
    }

    /// <summary>The base of the document's four shape settings.</summary>
    public abstract class ShapeSettings
    {
        internal ShapeSettings()
        {
        }

        /// <summary>Gives the shape these settings; a shape of another kind is left as it is.</summary>
        public abstract void CopyToShape(Shape shape);
    }

    /// <summary>Colour, line type and line width for lines, polylines, circles and infinite lines.</summary>
    public class BasicShapeSettings : ShapeSettings
    {
        internal BasicShapeSettings()
        {
        }

        internal int ColorNumber { get; set; } = 1;
        internal int LinetypeNumber { get; set; } = 1;
        internal int LinewidthNumber { get; set; } = 1;

        public override void CopyToShape(Shape shape)
        {
            if (shape is BasicShape basic)
            {
                basic.ColorNumber = ColorNumber;
                basic.LinetypeNumber = LinetypeNumber;
                basic.LinewidthNumber = LinewidthNumber;
            }
        }
    }

    public class TextSettings : ShapeSettings
    {
        internal TextSettings()
        {
        }

        /// <summary>Text height in paper units (mm); 2.5 by default.</summary>
        public double FontHeight { get; set; } = 2.5;

        internal int ColorNumber { get; set; } = 1;

        public override void CopyToShape(Shape shape)
        {
            if (shape is TextShape text)
            {
                text.FontHeight = FontHeight;
                text.ColorNumber = ColorNumber;
            }
        }
    }

    public class PointMarkerSettings : ShapeSettings
    {
        internal PointMarkerSettings()
        {
        }

        internal int ColorNumber { get; set; } = 1;
        internal PointMarkerType MarkerType { get; set; } = PointMarkerType.Point;
        internal double Size { get; set; } = 1.0;

        public override void CopyToShape(Shape shape)
        {
            if (shape is PointMarkerShape marker)
            {
                marker.ColorNumber = ColorNumber;
                marker.MarkerType = MarkerType;
                marker.Size = Size;
            }
        }
    }

    public class HatchSettings : ShapeSettings
    {
        internal HatchSettings()
        {
        }

        internal int ColorNumber { get; set; } = 1;
        internal HatchType HatchType { get; set; } = HatchType.LINE;

        public override void CopyToShape(Shape shape)
        {
            if (shape is HatchShape hatch)
            {
                hatch.ColorNumber = ColorNumber;
                hatch.HatchType = HatchType;
            }
        }
    }

    /// <summary>Makes shapes that belong to no drawing yet (app.ShapeFactory). Angles in degrees.</summary>
    public class ShapeFactory
    {
        public LineShape CreateLine(Point2d startPoint, Point2d endPoint)
        {
            return new LineShape(startPoint, endPoint);
        }

        public TextShape CreateText(string text, Point2d point, double angleDeg)
        {
            return new TextShape(text, point, angleDeg);
        }

        public PointMarkerShape CreatePointMarker(Point2d point)
        {
            return new PointMarkerShape(point);
        }

        public PolylineShape CreatePolyline(Point2d[] points)
        {
            return new PolylineShape(points);
        }

        public CircleShape CreateCircle(Point2d center, double radius)
        {
            return new CircleShape(center, radius);
        }

        public HatchShape CreateHatch(Shape[] boundary)
        {
            return new HatchShape(boundary);
        }

        public InfiniteLineShape CreateInfiniteLine(Point2d point, double angleDeg)
        {
            return new InfiniteLineShape(point, angleDeg);
        }

        public HalfInfiniteLineShape CreateHalfInfiniteLine(Point2d point, double angleDeg)
        {
            return new HalfInfiniteLineShape(point, angleDeg);
        }
    }

    /// <summary>Angle texts to numbers and back (app.NumericTextConverter).</summary>
    public class NumericTextConverter
    {
        // [sign] degrees [° [minutes ' [seconds "]]]; a bare number is degrees.
        private static readonly Regex DmsPattern = new Regex(
            @"^\s*(?<sign>[+\-－])?\s*(?<d>\d+(\.\d*)?|\.\d+)\s*" +
            @"(?:[°º˚度]\s*" +
            @"(?:(?<m>\d+(\.\d*)?)\s*['′’分]\s*" +
            @"(?:(?<s>\d+(\.\d*)?)\s*(?:""|″|”|''|′′|秒)\s*)?)?)?$",
            RegexOptions.CultureInvariant);

        /// <summary>Degrees from a text such as 12.5, 12.5°, 12°30' or -0°30'15.25"; throws FormatException on any other text.</summary>
        public double DmsTextToDegree(string text)
        {
            Match match = text == null ? Match.Empty : DmsPattern.Match(text);
            if (!match.Success)
            {
                throw new FormatException("Not an angle: \"" + text + "\"");
            }
            double degrees = ParseNumber(match.Groups["d"].Value);
            double minutes = match.Groups["m"].Success ? ParseNumber(match.Groups["m"].Value) : 0;
            double seconds = match.Groups["s"].Success ? ParseNumber(match.Groups["s"].Value) : 0;
            if (minutes >= 60 || seconds >= 60 || (match.Groups["m"].Success && degrees % 1 != 0) ||
                (match.Groups["s"].Success && minutes % 1 != 0))
            {
                throw new FormatException("Not an angle: \"" + text + "\"");
            }
            double value = degrees + minutes / 60.0 + seconds / 3600.0;
            return match.Groups["sign"].Success && match.Groups["sign"].Value != "+" ? -value : value;
        }

        /// <summary>
        /// DmsDecimal: "12.345678" + unitText; DmsSexagesimal: 12 + unitText + "20'44.4408\"" with
        /// two-digit minutes and seconds and precision decimals on the seconds.
        /// </summary>
        public string DegreeToDmsText(double degree, AngleUnitFormatType format, int precision, string unitText)
        {
            precision = Math.Max(0, Math.Min(precision, 8));
            unitText = unitText ?? "";
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (format == AngleUnitFormatType.DmsDecimal)
            {
                double rounded = Math.Round(degree, precision, MidpointRounding.AwayFromZero);
                if (rounded == 0)
                {
                    rounded = 0; // no "-0"
                }
                return rounded.ToString("F" + precision, inv) + unitText;
            }
            long scale = 1;
            for (int i = 0; i < precision; i++)
            {
                scale *= 10;
            }
            long units = (long) Math.Round(Math.Abs(degree) * 3600.0 * scale, MidpointRounding.AwayFromZero);
            long d = units / (3600 * scale);
            long rest = units - d * 3600 * scale;
            long m = rest / (60 * scale);
            long s = rest - m * 60 * scale;
            string secondsText = (s / scale).ToString("00", inv);
            if (precision > 0)
            {
                secondsText += "." + (s % scale).ToString(new string('0', precision), inv);
            }
            string sign = degree < 0 && units > 0 ? "-" : "";
            return sign + d.ToString(inv) + unitText + m.ToString("00", inv) + "'" + secondsText + "\"";
        }

        private static double ParseNumber(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
