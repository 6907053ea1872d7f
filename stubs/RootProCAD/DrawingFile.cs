// Stand-in for the host CAD's API: its drawing file, here a plain text format (read by Documents.Open, written by Document.Save).
//
// UTF-8, one record a line, fields separated by tabs; blank lines and lines starting with # are skipped.
//   layergroup  <id>  <name>                                        a layer group (the ParentLayer of layers)
//   layer       <id>  <name>  parent=<group id>  [current] [editable]
//   drawing     <id>  Part|Paper  <name>  [current] [visible] [editable]
//   layout      <id>  drawing=<id shown>  origin=x,y  angle=<deg>  scale=sx,sy  [current]
//                     (a layout of the drawing above: a part's own, or a part placed on a paper)
//   <shape>     <layer id>  <coordinates...>  [key=value...]           a shape of the drawing above
// Shapes and their coordinates:
//   line x1,y1 x2,y2 | polyline x,y x,y ... | circle cx,cy r | infiniteline x,y angle |
//   halfinfiniteline x,y angle | text x,y | pointmarker x,y | hatch (its boundary shapes follow
//   on lines starting with "+", e.g. "+polyline")
// Keys: color linetype linewidth (lines), text height angle align spacing vertical color (texts),
// type size color (markers), type region reverse color (hatches), drawgroup=<n> (shapes with one
// n form a draw group), @<name>=<value> (an attribute; its name holds no "="). In names and values
// \t \n \r \\ stand for tab, line break, carriage return and backslash. Missing keys take the defaults of new shapes;
// a file without drawings, layers or layouts gets those of a new document.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using RootPro.RootProCAD.Geometry;

namespace RootPro.RootProCAD
{
    internal static class DrawingFile
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>The path as given, or with \ read as / where that is the separator; throws when neither exists.</summary>
        internal static string FindFile(string path)
        {
            if (File.Exists(path))
            {
                return path;
            }
            string normalized = NormalizePath(path);
            if (File.Exists(normalized))
            {
                return normalized;
            }
            throw new FileNotFoundException("Drawing file not found: " + path, path);
        }

        internal static string NormalizePath(string path)
        {
            return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
        }

        // ------------------------------------------------------------------ reading

        private sealed class Record
        {
            public int Line;
            public string Kind;
            public List<string> Fields = new List<string>();           // after the kind, up to the first key=value
            public Dictionary<string, string> Keys = new Dictionary<string, string>();
            public List<KeyValuePair<string, string>> Attributes = new List<KeyValuePair<string, string>>();
            public List<Record> Boundary = new List<Record>();         // a hatch's "+" lines
        }

        internal static Document Read(string path)
        {
            string[] lines = File.ReadAllLines(path, new UTF8Encoding(false));
            var records = new List<Record>();
            for (int i = 0; i < lines.Length; i++)
            {
                string text = lines[i].TrimEnd('\r');
                if (text.Trim().Length == 0 || text.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                Record record = Split(text, i + 1);
                if (record.Kind.StartsWith("+"))
                {
                    Record hatch = records.LastOrDefault();
                    if (hatch == null || hatch.Kind != "hatch")
                    {
                        throw Error(path, record, "a boundary line must follow a hatch");
                    }
                    record.Kind = record.Kind.Substring(1);
                    hatch.Boundary.Add(record);
                    continue;
                }
                records.Add(record);
            }

            var document = new Document();
            try
            {
                Build(document, records);
            }
            catch (FormatException e)
            {
                throw new FormatException(path + ": " + e.Message, e);
            }
            return document;
        }

        private static Exception Error(string path, Record record, string message)
        {
            return new FormatException(path + ":" + record.Line + ": " + message);
        }

        // How many fields after the kind are positional; -1: up to the first field with "=".
        private static readonly Dictionary<string, int> Positional = new Dictionary<string, int>
        {
            { "layergroup", 2 }, { "layer", 2 }, { "drawing", 3 }, { "layout", 1 },
            { "line", 3 }, { "circle", 3 }, { "infiniteline", 3 }, { "halfinfiniteline", 3 },
            { "text", 2 }, { "pointmarker", 2 }, { "hatch", 1 },
        };

        private static Record Split(string text, int line)
        {
            string[] parts = text.Split('\t');
            var record = new Record { Line = line, Kind = parts[0].Trim() };
            if (!Positional.TryGetValue(record.Kind.TrimStart('+'), out int positional))
            {
                positional = -1;
            }
            for (int i = 1; i < parts.Length; i++)
            {
                string part = parts[i];
                bool isPositional = positional >= 0 ? record.Fields.Count < positional : record.Keys.Count == 0 && record.Attributes.Count == 0 && part.IndexOf('=') < 0;
                if (isPositional)
                {
                    record.Fields.Add(part);
                    continue;
                }
                if (part.Trim().Length == 0)
                {
                    continue;
                }
                int eq = part.IndexOf('=');
                if (eq < 0)
                {
                    record.Keys[part.Trim()] = ""; // a flag such as current
                    continue;
                }
                string name = part.Substring(0, eq).Trim();
                string value = Unescape(part.Substring(eq + 1));
                if (name.StartsWith("@"))
                {
                    record.Attributes.Add(new KeyValuePair<string, string>(Unescape(name.Substring(1)), value));
                }
                else
                {
                    record.Keys[name] = value;
                }
            }
            return record;
        }

        private static void Build(Document document, List<Record> records)
        {
            LayerTable table = document.LayerTable;
            var layersById = new Dictionary<int, Layer>();
            Layer currentLayer = null;

            // Layer groups, then layers (a layer may name a group written after it).
            foreach (Record r in records.Where(r => r.Kind == "layergroup"))
            {
                int id = Int(r, 0, "id");
                if (layersById.ContainsKey(id)) throw Line(r, "layer ID " + id + " used twice");
                layersById[id] = table.AddLayer(Unescape(Field(r, 1, "name")), null, true, id);
            }
            Layer defaultGroup = null;
            foreach (Record r in records.Where(r => r.Kind == "layer"))
            {
                int id = Int(r, 0, "id");
                if (layersById.ContainsKey(id)) throw Line(r, "layer ID " + id + " used twice");
                Layer parent;
                if (r.Keys.TryGetValue("parent", out string parentText))
                {
                    if (!layersById.TryGetValue(ParseInt(r, parentText), out parent) || !parent.IsGroup)
                    {
                        throw Line(r, "parent " + parentText + " is no layer group");
                    }
                }
                else
                {
                    parent = defaultGroup ?? (defaultGroup = table.AddLayer("グループ1", null, true));
                }
                Layer layer = table.AddLayer(Unescape(Field(r, 1, "name")), parent, false, id);
                layer.Editable = Flag(r, "editable");
                layersById[id] = layer;
                if (Flag(r, "current")) currentLayer = layer;
            }
            if (!table.Items.Any(l => !l.IsGroup))
            {
                Layer group = defaultGroup ?? table.Items.FirstOrDefault(l => l.IsGroup) ?? table.AddLayer("グループ1", null, true);
                currentLayer = table.AddLayer("レイヤ1", group, false);
            }
            table.CurrentLayer = currentLayer ?? table.Items.First(l => !l.IsGroup);

            // Drawings, with the layouts and shapes written under each.
            var drawingsById = new Dictionary<int, Drawing>();
            var layoutRecords = new List<KeyValuePair<Drawing, Record>>();
            var shapeRecords = new List<KeyValuePair<Drawing, Record>>();
            Drawing drawing = null;
            Layout currentLayout = null;
            foreach (Record r in records)
            {
                switch (r.Kind)
                {
                    case "layergroup":
                    case "layer":
                        break;
                    case "drawing":
                        int id = Int(r, 0, "id");
                        if (drawingsById.ContainsKey(id)) throw Line(r, "drawing ID " + id + " used twice");
                        string kind = Field(r, 1, "Part or Paper");
                        if (kind != "Part" && kind != "Paper") throw Line(r, "a drawing is Part or Paper, not " + kind);
                        drawing = document.AddDrawing(kind == "Paper", Unescape(Field(r, 2, "name")), id);
                        drawing.Visible = Flag(r, "visible");
                        drawing.Editable = Flag(r, "editable");
                        if (Flag(r, "current")) document.CurrentDrawing = drawing;
                        drawingsById[id] = drawing;
                        break;
                    case "layout":
                        if (drawing == null) throw Line(r, "a layout must follow its drawing");
                        layoutRecords.Add(new KeyValuePair<Drawing, Record>(drawing, r));
                        break;
                    default:
                        if (drawing == null)
                        {
                            drawing = document.AddDrawing(false, "部分図1");
                            drawing.Visible = true;
                            drawing.Editable = true;
                        }
                        shapeRecords.Add(new KeyValuePair<Drawing, Record>(drawing, r));
                        break;
                }
            }
            if (document.Drawings.Count == 0)
            {
                Drawing part = document.AddDrawing(false, "部分図1");
                part.Visible = true;
                part.Editable = true;
            }
            if (document.CurrentDrawing == null)
            {
                document.CurrentDrawing = document.Drawings[0];
            }

            foreach (var pair in layoutRecords)
            {
                Record r = pair.Value;
                Drawing shown = pair.Key;
                if (r.Keys.TryGetValue("drawing", out string shownText) &&
                    !drawingsById.TryGetValue(ParseInt(r, shownText), out shown))
                {
                    throw Line(r, "no drawing " + shownText);
                }
                Layout layout = document.AddLayout(pair.Key, shown, Int(r, 0, "id"));
                if (r.Keys.TryGetValue("origin", out string origin)) layout.Origin = ParsePoint(r, origin);
                if (r.Keys.TryGetValue("angle", out string angle)) layout.Angle = ParseDouble(r, angle);
                if (r.Keys.TryGetValue("scale", out string scale))
                {
                    string[] s = scale.Split(',');
                    layout.ScaleX = ParseDouble(r, s[0]);
                    layout.ScaleY = s.Length > 1 ? ParseDouble(r, s[1]) : layout.ScaleX;
                }
                if (Flag(r, "current")) currentLayout = layout;
            }
            foreach (Drawing d in document.Drawings.Items.Where(d => d is Part && !AllLayouts(document).Any(l => l.Drawing == d)))
            {
                Layout own = document.AddLayout(d, d);
                own.ScaleX = 0.01;
                own.ScaleY = 0.01;
            }
            document.CurrentLayout = currentLayout
                ?? AllLayouts(document).FirstOrDefault(l => l.Drawing == document.CurrentDrawing)
                ?? AllLayouts(document).FirstOrDefault();

            // Shapes, then the draw groups of each drawing.
            var groups = new Dictionary<Drawing, SortedDictionary<int, List<Shape>>>();
            foreach (var pair in shapeRecords)
            {
                Shape shape = ReadShape(pair.Value, layersById);
                shape = pair.Key.Shapes.Add(shape);
                if (pair.Value.Keys.TryGetValue("drawgroup", out string groupText))
                {
                    if (!groups.TryGetValue(pair.Key, out var byNumber))
                    {
                        groups[pair.Key] = byNumber = new SortedDictionary<int, List<Shape>>();
                    }
                    int n = ParseInt(pair.Value, groupText);
                    if (!byNumber.TryGetValue(n, out var members)) byNumber[n] = members = new List<Shape>();
                    members.Add(shape);
                }
            }
            foreach (var perDrawing in groups)
            {
                foreach (List<Shape> members in perDrawing.Value.Values)
                {
                    perDrawing.Key.Shapes.AddDrawGroup(members.ToArray(), false);
                }
            }
        }

        private static IEnumerable<Layout> AllLayouts(Document document)
        {
            return document.Drawings.Items.SelectMany(d => d.Layouts.Items);
        }

        private static Shape ReadShape(Record r, Dictionary<int, Layer> layers)
        {
            int layerId = Int(r, 0, "layer id");
            Layer layer = null;
            if (layerId != 0 && (!layers.TryGetValue(layerId, out layer) || layer.IsGroup))
            {
                throw Line(r, "no layer " + layerId);
            }
            Shape shape;
            switch (r.Kind)
            {
                case "line":
                    shape = new LineShape(Point(r, 1), Point(r, 2));
                    break;
                case "polyline":
                    shape = new PolylineShape(Enumerable.Range(1, r.Fields.Count - 1).Select(i => Point(r, i)).ToArray());
                    break;
                case "circle":
                    shape = new CircleShape(Point(r, 1), Double(r, 2, "radius"));
                    break;
                case "infiniteline":
                    shape = new InfiniteLineShape(Point(r, 1), Double(r, 2, "angle"));
                    break;
                case "halfinfiniteline":
                    shape = new HalfInfiniteLineShape(Point(r, 1), Double(r, 2, "angle"));
                    break;
                case "text":
                    var text = new TextShape(Get(r, "text", ""), Point(r, 1), DoubleKey(r, "angle", 0));
                    text.FontHeight = DoubleKey(r, "height", text.FontHeight);
                    text.LineSpacing = DoubleKey(r, "spacing", text.LineSpacing);
                    text.ColorNumber = (int) DoubleKey(r, "color", text.ColorNumber);
                    text.DirectionVertical = Get(r, "vertical", "0") == "1";
                    text.Alignment = EnumKey(r, "align", text.Alignment);
                    shape = text;
                    break;
                case "pointmarker":
                    var marker = new PointMarkerShape(Point(r, 1));
                    marker.Size = DoubleKey(r, "size", marker.Size);
                    marker.ColorNumber = (int) DoubleKey(r, "color", marker.ColorNumber);
                    marker.MarkerType = EnumKey(r, "type", marker.MarkerType);
                    shape = marker;
                    break;
                case "hatch":
                    var hatch = new HatchShape(r.Boundary.Select(b => ReadShape(b, layers)));
                    hatch.ColorNumber = (int) DoubleKey(r, "color", hatch.ColorNumber);
                    hatch.HatchType = EnumKey(r, "type", hatch.HatchType);
                    hatch.ShowRegion = Get(r, "region", "0") == "1";
                    hatch.ReverseColor = Get(r, "reverse", "0") == "1";
                    shape = hatch;
                    break;
                default:
                    throw Line(r, "unknown record " + r.Kind);
            }
            if (shape is BasicShape basic)
            {
                basic.ColorNumber = (int) DoubleKey(r, "color", basic.ColorNumber);
                basic.LinetypeNumber = (int) DoubleKey(r, "linetype", basic.LinetypeNumber);
                basic.LinewidthNumber = (int) DoubleKey(r, "linewidth", basic.LinewidthNumber);
            }
            shape.Layer = layer;
            foreach (var a in r.Attributes)
            {
                shape.Attributes.Add(a.Key, a.Value);
            }
            return shape;
        }

        private static FormatException Line(Record r, string message)
        {
            return new FormatException("line " + r.Line + ": " + message);
        }

        private static bool Flag(Record r, string name)
        {
            return r.Keys.ContainsKey(name);
        }

        private static string Field(Record r, int index, string what)
        {
            if (index >= r.Fields.Count) throw Line(r, r.Kind + " needs its " + what);
            return r.Fields[index];
        }

        private static int Int(Record r, int index, string what)
        {
            return ParseInt(r, Field(r, index, what));
        }

        private static double Double(Record r, int index, string what)
        {
            return ParseDouble(r, Field(r, index, what));
        }

        private static Point2d Point(Record r, int index)
        {
            return ParsePoint(r, Field(r, index, "point x,y"));
        }

        private static string Get(Record r, string key, string fallback)
        {
            return r.Keys.TryGetValue(key, out string value) ? value : fallback;
        }

        private static double DoubleKey(Record r, string key, double fallback)
        {
            return r.Keys.TryGetValue(key, out string value) ? ParseDouble(r, value) : fallback;
        }

        private static T EnumKey<T>(Record r, string key, T fallback) where T : struct
        {
            if (!r.Keys.TryGetValue(key, out string value)) return fallback;
            if (!Enum.TryParse(value, false, out T result) || !Enum.IsDefined(typeof(T), result))
            {
                throw Line(r, value + " is no " + typeof(T).Name);
            }
            return result;
        }

        private static int ParseInt(Record r, string text)
        {
            if (!int.TryParse(text.Trim(), NumberStyles.Integer, Inv, out int value)) throw Line(r, "not a whole number: " + text);
            return value;
        }

        private static double ParseDouble(Record r, string text)
        {
            if (!double.TryParse(text.Trim(), NumberStyles.Float, Inv, out double value)) throw Line(r, "not a number: " + text);
            return value;
        }

        private static Point2d ParsePoint(Record r, string text)
        {
            string[] xy = text.Split(',');
            if (xy.Length != 2) throw Line(r, "not a point x,y: " + text);
            return new Point2d(ParseDouble(r, xy[0]), ParseDouble(r, xy[1]));
        }

        private static string Unescape(string text)
        {
            if (text.IndexOf('\\') < 0) return text;
            var sb = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\\' && i + 1 < text.Length)
                {
                    char n = text[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        // ------------------------------------------------------------------ writing

        internal static void Write(Document document, string path)
        {
            var w = new StringBuilder();
            w.Append("# RootProCAD drawing: tab-separated records, see the head of DrawingFile.cs\n");
            LayerTable table = document.LayerTable;
            foreach (Layer group in table.Items.Where(l => l.IsGroup))
            {
                Line(w, "layergroup", N(group.ID), Escape(group.Name));
            }
            foreach (Layer layer in table.Items.Where(l => !l.IsGroup))
            {
                Line(w, "layer", N(layer.ID), Escape(layer.Name), "parent=" + N(layer.ParentLayer.ID),
                     layer.IsCurrent ? "current" : null, layer.Editable ? "editable" : null);
            }
            foreach (Drawing drawing in document.Drawings.Items)
            {
                Line(w, "drawing", N(drawing.ID), drawing is Paper ? "Paper" : "Part", Escape(drawing.Name),
                     drawing.IsCurrent ? "current" : null, drawing.Visible ? "visible" : null, drawing.Editable ? "editable" : null);
                foreach (Layout layout in drawing.Layouts.Items)
                {
                    Line(w, "layout", N(layout.ID), "drawing=" + N(layout.Drawing.ID), "origin=" + P(layout.Origin),
                         "angle=" + N(layout.Angle), "scale=" + N(layout.ScaleX) + "," + N(layout.ScaleY),
                         layout.IsCurrent ? "current" : null);
                }
                var groupNumbers = new Dictionary<GroupShape, int>();
                foreach (GroupShape g in drawing.Shapes.Groups)
                {
                    groupNumbers[g] = groupNumbers.Count + 1;
                }
                Shape shape = null;
                while ((shape = drawing.Shapes.GetNextShape(shape)) != null)
                {
                    string group = shape.group != null && groupNumbers.TryGetValue(shape.group, out int n) ? "drawgroup=" + N(n) : null;
                    WriteShape(w, shape, "", group);
                }
            }
            File.WriteAllText(path, w.ToString(), new UTF8Encoding(false));
        }

        private static void WriteShape(StringBuilder w, Shape shape, string prefix, string group)
        {
            var f = new List<string>();
            string kind;
            switch (shape)
            {
                case LineShape line:
                    kind = "line";
                    f.Add(P(line.StartPoint));
                    f.Add(P(line.EndPoint));
                    break;
                case PolylineShape polyline:
                    kind = "polyline";
                    f.AddRange(polyline.Points.Select(P));
                    break;
                case CircleShape circle:
                    kind = "circle";
                    f.Add(P(circle.Center));
                    f.Add(N(circle.Radius));
                    break;
                case StraightLineShape straight:
                    kind = straight is HalfInfiniteLineShape ? "halfinfiniteline" : "infiniteline";
                    f.Add(P(straight.BasePoint));
                    f.Add(N(straight.Angle));
                    break;
                case TextShape text:
                    kind = "text";
                    f.Add(P(text.Point));
                    f.Add("text=" + Escape(text.Text));
                    f.Add("height=" + N(text.FontHeight));
                    f.Add("angle=" + N(text.Angle));
                    f.Add("align=" + text.Alignment);
                    f.Add("color=" + N(text.ColorNumber));
                    if (text.LineSpacing != 0) f.Add("spacing=" + N(text.LineSpacing));
                    if (text.DirectionVertical) f.Add("vertical=1");
                    break;
                case PointMarkerShape marker:
                    kind = "pointmarker";
                    f.Add(P(marker.Point));
                    f.Add("type=" + marker.MarkerType);
                    f.Add("size=" + N(marker.Size));
                    f.Add("color=" + N(marker.ColorNumber));
                    break;
                case HatchShape hatch:
                    kind = "hatch";
                    f.Add("type=" + hatch.HatchType);
                    f.Add("color=" + N(hatch.ColorNumber));
                    f.Add("region=" + (hatch.ShowRegion ? "1" : "0"));
                    f.Add("reverse=" + (hatch.ReverseColor ? "1" : "0"));
                    break;
                default:
                    return;
            }
            if (shape is BasicShape basic)
            {
                f.Add("color=" + N(basic.ColorNumber));
                f.Add("linetype=" + N(basic.LinetypeNumber));
                f.Add("linewidth=" + N(basic.LinewidthNumber));
            }
            if (group != null) f.Add(group);
            for (int i = 0; i < shape.Attributes.Count; i++)
            {
                f.Add("@" + Escape(shape.Attributes[i].Name) + "=" + Escape(shape.Attributes[i].Value));
            }
            f.Insert(0, N(shape.LayerID));
            Line(w, prefix + kind, f.ToArray());
            if (shape is HatchShape h)
            {
                foreach (Shape boundary in h.Shapes)
                {
                    if (!(boundary is HatchShape)) WriteShape(w, boundary, "+", null);
                }
            }
        }

        private static void Line(StringBuilder w, string kind, params string[] fields)
        {
            w.Append(kind);
            foreach (string field in fields)
            {
                if (field != null) w.Append('\t').Append(field);
            }
            w.Append('\n');
        }

        private static string N(double value)
        {
            return value.ToString("R", Inv);
        }

        private static string N(int value)
        {
            return value.ToString(Inv);
        }

        private static string P(Point2d p)
        {
            return N(p.X) + "," + N(p.Y);
        }

        private static string Escape(string text)
        {
            return (text ?? "").Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        }
    }
}
