/*
 * Builds sun-shadow lines in a RootPro CAD document from line shapes whose endpoints carry height
 * texts tagged with the height attribute. The height texts are gathered and checked first, because
 * base lines are found by pairing each text with a line endpoint on the same drawing and layer,
 * and those lines are then grouped per layer. Each height text is combined with the "#lv" levels
 * in the layer and parent-layer names, made relative to the measurement-surface height and
 * multiplied by 1000. ShadowDrawing turns these heights into shadow outlines for one or more solar
 * times and adds the outlines and time labels to the current drawing in a single undo unit.
 * GetBase3DLines and AddZeroHeightLines instead produce 3D line sets from the same data. All
 * methods work on this.app's active document and share the add-in's settings fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using RootPro.RootProCAD.Geometry;
using RootPro.RootProCAD;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using RC3DForm;

namespace ZalmeRex
{
    public partial class DockingBarUserControl : UserControl
    {
        /// <summary>
        /// 高さの設定された線から3Dの線を取得する
        /// </summary>
        private bool GetBase3DLines(List<Point3D[]> line3ds, TextBox heightBox)
        {
            // Appends four 3D segments per base line to line3ds and returns true; on any failure
            // it shows one error message and returns false. A height error stops the loop midway,
            // so line3ds may already hold the segments of earlier base lines when false is
            // returned.
            Document doc = this.app.ActiveDocument;
            if (doc == null)
            {
                return false;
            }

            // 0 means success; codes 1 to 6 select the message shown at the end. The nested else
            // chain keeps the first failure, so later checks never overwrite it.
            int errorCode = 0;
            double locationHeight;
            // The measurement-surface height is in the same unit as the height texts, because
            // GetHeightValue subtracts it before scaling by 1000.
            if (!double.TryParse(heightBox.Text, out locationHeight))
            {
                errorCode = 1;
            }
            else
            {
                List<TextShape> heightTextShapeList = new List<TextShape>();
                // The list starts empty, so the returned count is exactly the number of tagged
                // texts found.
                if (GetWithAttributesTextShapeList(doc, attributesValueZ, heightTextShapeList) == 0)
                {
                    errorCode = 2;
                }
                else
                {
                    double maxHeightValue = 0.0;
                    if (!ChkHeightTextShapeList(heightTextShapeList, out maxHeightValue))
                    {
                        errorCode = 3;
                    }
                    else if (!CheckLayout(doc, heightTextShapeList))
                    {
                        errorCode = 4;
                    }
                    else
                    {
                        // Each inner list holds the base lines of one layer of one drawing; an
                        // empty outer list means no line endpoint met a height text.
                        List<List<BaseLine>> baseLinesList = GetHeightBaseLineShapeList(doc, heightTextShapeList);
                        if (baseLinesList.Count == 0)
                        {
                            errorCode = 5;
                        }
                        else
                        {
                            LayerTable layerTable = doc.LayerTable;
                            foreach (List<BaseLine> baseLines in baseLinesList)
                            {
                                foreach (BaseLine baseLine in baseLines)
                                {
                                    LineShape line = baseLine.line;
                                    double startTop = 0.0;
                                    double startBottom = 0.0;
                                    double endTop = 0.0;
                                    double endBottom = 0.0;

                                    // Base lines from GetHeightBaseLineShapeList always have a
                                    // text on at least one end, so this branch runs for each of
                                    // them. An end without a text keeps top and bottom at 0, so
                                    // its vertical segment collapses to a point at Z 0.
                                    if (baseLine.startPointSideHeightText != null || baseLine.endPointSideHeightText != null)
                                    {
                                        // The layer name and its parent layer's name are passed on
                                        // so GetHeightValue can add their "#lv" levels.
                                        Layer layer = layerTable.GetLayerByID(line.LayerID);
                                        Layer layerGroup = layer.ParentLayer;
                                        string layerName = layer.Name;
                                        string layerGroupName = layerGroup.Name;

                                        bool heightOk = true;
                                        if (baseLine.startPointSideHeightText != null)
                                        {
                                            try
                                            {
                                                // GetHeightValue throws when a text has more than
                                                // two comma-separated values; the catch turns that
                                                // into the same failure as a false return.
                                                heightOk = GetHeightValue(baseLine.startPointSideHeightText.Text, layerGroupName, layerName, locationHeight, out startTop, out startBottom);
                                            }
                                            catch
                                            {
                                                heightOk = false;
                                            }
                                        }
                                        // The end side is evaluated only if the start side
                                        // succeeded, so one bad text is enough to stop.
                                        if (heightOk && baseLine.endPointSideHeightText != null)
                                        {
                                            try
                                            {
                                                heightOk = GetHeightValue(baseLine.endPointSideHeightText.Text, layerGroupName, layerName, locationHeight, out endTop, out endBottom);
                                            }
                                            catch
                                            {
                                                heightOk = false;
                                            }
                                        }
                                        if (!heightOk)
                                        {
                                            errorCode = 6;
                                            // This break leaves only the inner loop; the check
                                            // after it leaves the outer loop as well.
                                            break;
                                        }
                                    }

                                    //始点側の縦線
                                    Point3D[] startSideLine = new Point3D[2];
                                    // Example: with startBottom 0 and startTop 15000, the start
                                    // vertical runs from (x, y, 0) to (x, y, 15000) above the
                                    // line's start point.
                                    startSideLine[0] = new Point3D(line.StartPoint.X, line.StartPoint.Y, startBottom);
                                    startSideLine[1] = new Point3D(line.StartPoint.X, line.StartPoint.Y, startTop);
                                    //終点側の縦線
                                    Point3D[] endSideLine = new Point3D[2];
                                    endSideLine[0] = new Point3D(line.EndPoint.X, line.EndPoint.Y, endBottom);
                                    endSideLine[1] = new Point3D(line.EndPoint.X, line.EndPoint.Y, endTop);
                                    //下側の線
                                    Point3D[] bottomLine = new Point3D[2];
                                    // The bottom and top segments reuse the ends of the two
                                    // verticals, so the four segments close a rectangle, or a
                                    // trapezoid when the heights differ, in the vertical plane
                                    // over the line.
                                    bottomLine[0] = new Point3D(startSideLine[0].X, startSideLine[0].Y, startSideLine[0].Z);
                                    bottomLine[1] = new Point3D(endSideLine[0].X, endSideLine[0].Y, endSideLine[0].Z);
                                    //上側の線
                                    Point3D[] topLine = new Point3D[2];
                                    topLine[0] = new Point3D(startSideLine[1].X, startSideLine[1].Y, startSideLine[1].Z);
                                    topLine[1] = new Point3D(endSideLine[1].X, endSideLine[1].Y, endSideLine[1].Z);

                                    // Each base line adds four entries in a fixed order: start
                                    // vertical, end vertical, bottom, top.
                                    line3ds.Add(startSideLine);
                                    line3ds.Add(endSideLine);
                                    line3ds.Add(bottomLine);
                                    line3ds.Add(topLine);
                                }
                                if (errorCode != 0)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            if (errorCode != 0)
            {
                string message = "";
                if (errorCode == 1)
                {
                    message = "測定面の高さの数値が正しくありません。";
                }
                else if (errorCode == 2)
                {
                    message = "高さの設定された線がありません。";
                }
                else if (errorCode == 3)
                {
                    message = "高さのデータまたは測定面の高さが正しくありません・";
                }
                else if (errorCode == 4)
                {
                    message = "実行できるレイアウトの図面ではありません。";
                }
                else if (errorCode == 5)
                {
                    message = "高さの「ベース線」取得でエラーになりました。";
                }
                else if (errorCode == 6)
                {
                    message = "測定面より低い高さの線があるか、レイヤ名、レイヤーグループ名でレベルの高さが適切でなないためエラーになりました。";
                }
                if (message != "")
                {
                    // Only the first failing check is reported, with the add-in name as the
                    // caption.
                    MessageBox.Show(message, AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// 高さ0の図形を3Dの線として追加する
        /// </summary>
        private void AddZeroHeightLines(List<RcLine> line3ds, Point3D centerPoint3D, double scale)
        {
            // Adds every drawable basic shape of the searchable model drawings as flat 3D lines at
            // Z 0. Each shape is first moved so that centerPoint3D becomes the origin and then
            // multiplied by scale. Nothing is added when there is no active document.
            Document doc = this.app.ActiveDocument;
            if (doc == null)
            {
                return;
            }

            List<Shape> shapeList = new List<Shape>();
            // GetSearchDrawingIDList decides which drawings are scanned, and Paper drawings among
            // them are skipped.
            List<int> drawingIDList = GetSearchDrawingIDList(doc);
            RootPro.RootProCAD.DrawingCollection drawings = doc.Drawings;
            for (int i = 0; i < drawingIDList.Count; i++)
            {
                int drawingID = drawingIDList[i];
                RootPro.RootProCAD.Drawing drawing = drawings.GetDrawingByID(drawingID);
                if (drawing is Paper)
                {
                    continue;
                }

                Shape shape = null;
                while ((shape = drawing.Shapes.GetNextShape(shape)) != null)
                {
                    if (shape.Layer.IsEmpty)
                    {
                        continue;
                    }
                    // These are the same layer rules as in GetWithAttributesTextShapeList: the
                    // layer must be non-empty and either current or editable.
                    if (!(shape.Layer.IsCurrent || shape.Layer.Editable))
                    {
                        continue;
                    }
                    // Half-infinite and infinite lines are left out; every other BasicShape is
                    // collected.
                    if (shape is BasicShape && !(shape is HalfInfiniteLineShape) && !(shape is InfiniteLineShape))
                    {
                        shapeList.Add(shape);
                    }
                }
            }

            foreach (Shape shape in shapeList)
            {
                BasicShape basicShape = shape as BasicShape;
                if (basicShape == null)
                {
                    continue;
                }

                ColorItem colorItem = basicShape.Color;
                // The shape's RGB color is used with alpha fixed at 255, so every line is opaque.
                System.Windows.Media.Color color = System.Windows.Media.Color.FromArgb(255, colorItem.R, colorItem.G, colorItem.B);
                double polylineTolerance = 10.0;
                int polylineDivision = 512;
                // ConvertToPolyline flattens the shape with the given tolerance and division, and
                // GetSplitLineShapes yields its individual segments.
                foreach (LineShape line in basicShape.ConvertToPolyline(polylineTolerance, polylineDivision).GetSplitLineShapes())
                {
                    Point3D[] points = new Point3D[2];
                    // Example: point (1500, 2000) with center (1000, 1000) and scale 0.001 becomes
                    // (0.5, 1.0, 0).
                    points[0] = new Point3D((line.StartPoint.X - centerPoint3D.X) * scale, (line.StartPoint.Y - centerPoint3D.Y) * scale, 0.0);
                    points[1] = new Point3D((line.EndPoint.X - centerPoint3D.X) * scale, (line.EndPoint.Y - centerPoint3D.Y) * scale, 0.0);
                    // Every segment gets a width of 1.0 and the source shape's color.
                    line3ds.Add(new RcLine(points[0], points[1], color, 1.0));
                }
            }
        }

        /// <summary>
        /// 日影線を作図する
        /// </summary>
        private void ShadowDrawing(ShadowDrawingType shadowDrawingType, double specifyTime = 12.0)
        {
            // Runs the whole shadow pipeline: it checks the document, reads the due-north angle
            // and site data, validates height texts, builds base-line polygons, computes shadow
            // outlines for each solar time and adds them to the document. Each failed check
            // returns before anything is added.
            Cursor.Current = Cursors.WaitCursor;

            Document doc = this.app.ActiveDocument;
            if (doc == null)
            {
                return;
            }
            if (!CheckDocument(doc, true))
            {
                return;
            }

            double latitudeDeg = 0.0;
            double declinationDeg = 0.0;
            double dueNorthDeg = 0.0;
            double locationHeight = 0.0;

            // Result 1 means exactly one due-north setting was found. 0 means none and -1 means
            // several, each with its own message. Any other value returns without a message.
            int dueNorthResult = DueNorthSearch(doc, out dueNorthDeg);
            if (dueNorthResult != 1)
            {
                if (dueNorthResult == 0)
                {
                    MessageBox.Show("真北が設定されていません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                if (dueNorthResult == -1)
                {
                    MessageBox.Show("真北が図面中に複数あります。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }

            // Supplies the latitude, solar declination in degrees and measurement-surface height.
            // A false return aborts here without a message from this method.
            if (!GetShadowBaseData(out latitudeDeg, out declinationDeg, out locationHeight))
            {
                return;
            }

            List<TextShape> heightTextShapeList = new List<TextShape>();
            if (GetWithAttributesTextShapeList(doc, attributesValueZ, heightTextShapeList) == 0)
            {
                MessageBox.Show("高さの設定された線がありません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            double maxHeightValue = 0.0;
            if (!ChkHeightTextShapeList(heightTextShapeList, out maxHeightValue))
            {
                MessageBox.Show("高さのデータまたは測定面の高さが正しくありません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // A failed layout check or an empty base-line list returns here without a message.
            if (!CheckLayout(doc, heightTextShapeList))
            {
                return;
            }

            List<List<BaseLine>> baseLinesList = GetHeightBaseLineShapeList(doc, heightTextShapeList);
            if (baseLinesList.Count == 0)
            {
                return;
            }

            // Polygons from every layer group are pooled into one list, so one call per solar time
            // covers all layers.
            List<BaseLinePolygon> baseLinePolygonList = new List<BaseLinePolygon>();
            List<BaseLinePolygon> polygonList = null;
            foreach (List<BaseLine> baseLines in baseLinesList)
            {
                polygonList = GetBaseLinesPolygonList(doc, locationHeight, baseLines);
                if (polygonList.Count > 0)
                {
                    baseLinePolygonList.AddRange(polygonList);
                }
            }

            // The center of the base lines' bounding box is used later to place and orient each
            // time label.
            Point2d centerPoint = GetLinesBoxCenterPoint(baseLinesList);
            // DtoR converts degrees to the radians the shadow calculations take.
            double latitudeRad = latitudeDeg * DtoR;
            double declinationRad = declinationDeg * DtoR;
            // One hour in seconds. Only the ThirtyMinutesInterval type changes it, to 1800.
            int intervalSeconds = 3600;

            List<ShadowData> shadowDataList = null;
            // A specified time yields a single ShadowData entry, so only one set of outlines is
            // drawn.
            if (shadowDrawingType == ShadowDrawingType.SpecifyTime)
            {
                ShadowData shadowData = new ShadowData();
                GetShadowData(latitudeRad, declinationRad, specifyTime, shadowData);
                shadowDataList = new List<ShadowData>();
                shadowDataList.Add(shadowData);
            }
            else
            {
                if (shadowDrawingType == ShadowDrawingType.ThirtyMinutesInterval)
                {
                    intervalSeconds = 1800;
                }
                // Time-range combo index 1 selects 9:00 to 15:00; any other selection uses 8:00 to
                // 16:00.
                bool isShortRange = this.timeRangeComboBox.SelectedIndex == 1;
                double startTime = 8.0;
                double endTime = 16.0;
                if (isShortRange)
                {
                    startTime = 9.0;
                    endTime = 15.0;
                }
                shadowDataList = GetShadowDataList(latitudeRad, declinationRad, intervalSeconds, startTime, endTime);
            }

            List<ArrayList> shapeGroupList = new List<ArrayList>();
            for (int i = 0; i < shadowDataList.Count; i++)
            {
                double solarTime = shadowDataList[i].solarTime;
                double xMagnification = shadowDataList[i].xMagnification;
                double yMagnification = shadowDataList[i].yMagnification;

                // Returns lists of outline segments for this solar time; consecutive lists are
                // joined into frames below.
                List<List<LineShape>> shadowOutlinesList = GetShadowOutlinesList(doc, baseLinePolygonList, heightTextShapeList, solarTime, xMagnification, yMagnification, locationHeight, dueNorthDeg, null, true);

                List<LineShape> frameLines = new List<LineShape>();
                ArrayList shapes = new ArrayList();
                for (int j = 0; j < shadowOutlinesList.Count; j++)
                {
                    List<LineShape> outlines = shadowOutlinesList[j];
                    for (int k = 0; k < outlines.Count; k++)
                    {
                        LineShape outline = outlines[k];
                        // For a specified time the line type follows the time. Example: 12.0 is a
                        // whole hour and gets type 1, 12.5 gets type 2, and 12.25 gets type 3.
                        if (shadowDrawingType == ShadowDrawingType.SpecifyTime)
                        {
                            outline.ColorNumber = this.customSettings.shadowLineColor2No;
                            if (solarTime % 1.0 == 0.0)
                            {
                                outline.LinetypeNumber = this.customSettings.shadowLineType1No;
                            }
                            else if (solarTime % 0.5 == 0.0)
                            {
                                outline.LinetypeNumber = this.customSettings.shadowLineType2No;
                            }
                            else
                            {
                                outline.LinetypeNumber = this.customSettings.shadowLineType3No;
                            }
                        }
                        else
                        {
                            outline.ColorNumber = this.customSettings.shadowLineColor1No;
                            // With half-hour steps, entries at odd positions in the list get type
                            // 2 and those at even positions get type 1. With hourly steps every
                            // entry gets type 1.
                            if (intervalSeconds == 1800 && i % 2 == 1)
                            {
                                outline.LinetypeNumber = this.customSettings.shadowLineType2No;
                            }
                            else
                            {
                                outline.LinetypeNumber = this.customSettings.shadowLineType1No;
                            }
                        }
                        shapes.Add(outline);
                    }

                    // Outlines accumulate in frameLines until IsLastSingleFrameLines marks the end
                    // of a frame. Each completed frame gets at most one time label.
                    if (IsLastSingleFrameLines(j, shadowOutlinesList))
                    {
                        frameLines.AddRange(outlines);
                        Point2d textPoint;
                        double textAngle;
                        // A label is added only when a point and angle can be found from the frame
                        // lines and the center point.
                        if (GetTimeTextPointAndAngle(frameLines, centerPoint, out textPoint, out textAngle))
                        {
                            TextShape timeText = CreateTimeText(solarTime);
                            timeText.Point = textPoint;
                            timeText.Angle = textAngle;
                            timeText.Alignment = Alignment.BottomCenter;
                            shapes.Add(timeText);
                        }
                        // Clearing here keeps the next frame's label from being placed using this
                        // frame's lines.
                        frameLines.Clear();
                    }
                    else
                    {
                        frameLines.AddRange(outlines);
                    }
                }
                // Solar times that produce no outlines create no group, so no empty draw group is
                // added.
                if (shapes.Count > 0)
                {
                    shapeGroupList.Add(shapes);
                }
            }

            // Every shape of every solar time is added inside this one undo unit, so a single undo
            // removes the whole result.
            doc.UndoManager.BeginUndoUnit();
            RootPro.RootProCAD.Drawing currentDrawing = doc.CurrentDrawing;
            foreach (ArrayList shapes in shapeGroupList)
            {
                ArrayList addedShapes = new ArrayList();
                for (int count = shapes.Count, i = 0; i < count; i++)
                {
                    Shape shape = (Shape)shapes[i];
                    Layer currentLayer = doc.LayerTable.CurrentLayer;
                    // Each shape is placed on the current layer before it is added, whatever layer
                    // it came from.
                    shape.Layer = currentLayer;
                    // The shape returned by Add, not the prepared one, is collected, because that
                    // is the shape now held by the drawing and the one the draw group is built
                    // from.
                    Shape addedShape = currentDrawing.Shapes.Add(shape);
                    addedShapes.Add(addedShape);
                }
                // Each solar time becomes its own draw group of outlines and its label.
                currentDrawing.Shapes.AddDrawGroup((Shape[])addedShapes.ToArray(typeof(Shape)), false);
            }
            doc.UndoManager.EndUndoUnit();
        }

        /// <summary>
        /// 指定された属性を持つ文字図形のリストを取得する
        /// </summary>
        private int GetWithAttributesTextShapeList(Document doc, string attributesValue, List<TextShape> textShapeList)
        {
            // Appends matching text shapes to textShapeList and returns the list's total count,
            // which also includes any entries it held before the call. A text matches when it is
            // on a non-Paper searchable drawing, on a non-empty current or editable layer, and
            // AttributeSearch accepts it for attributesName and the given value.
            List<int> drawingIDList = GetSearchDrawingIDList(doc);
            RootPro.RootProCAD.DrawingCollection drawings = doc.Drawings;
            for (int i = 0; i < drawingIDList.Count; i++)
            {
                int drawingID = drawingIDList[i];
                RootPro.RootProCAD.Drawing drawing = drawings.GetDrawingByID(drawingID);
                if (drawing is Paper)
                {
                    continue;
                }

                Shape shape = null;
                while ((shape = drawing.Shapes.GetNextShape(shape)) != null)
                {
                    if (shape.Layer.IsEmpty)
                    {
                        continue;
                    }
                    if (!(shape.Layer.IsCurrent || shape.Layer.Editable))
                    {
                        continue;
                    }
                    if (shape is TextShape && AttributeSearch(shape, attributesName, attributesValue))
                    {
                        textShapeList.Add((TextShape)shape);
                    }
                }
            }
            return textShapeList.Count;
        }

        /// <summary>
        /// 高さの文字をチェックし、最大の高さを取得する
        /// </summary>
        private bool ChkHeightTextShapeList(List<TextShape> heightTextShapeList, out double maxHeightValue)
        {
            // Returns false only when a text has more than two comma-separated parts. A part that
            // does not parse is taken as 0 instead of failing.
            maxHeightValue = 0.0;
            for (int i = 0; i < heightTextShapeList.Count; i++)
            {
                string[] values = heightTextShapeList[i].Text.Split(new char[] { ',' });
                if (values.Length > 2)
                {
                    return false;
                }

                double heightTop = 0.0;
                double heightBottom = 0.0;
                bool hasBottom = false;
                for (int j = 0; j < values.Length; j++)
                {
                    double value;
                    // TrimStart lets a text such as "10, 3" parse its second value.
                    if (double.TryParse(values[j].TrimStart(), out value))
                    {
                        if (j == 0)
                        {
                            heightTop = value;
                        }
                        else
                        {
                            heightBottom = value;
                            hasBottom = true;
                        }
                    }
                }

                // Example: "3,10" is swapped to top 10 and bottom 3, so top is never below bottom.
                if (hasBottom && heightBottom > heightTop)
                {
                    double temp = heightTop;
                    heightTop = heightBottom;
                    heightBottom = temp;
                }
                // A single negative value means a body whose top and bottom are equal. Example:
                // "-5" gives top 5 and bottom 5.
                if (!hasBottom && heightTop < 0.0)
                {
                    heightTop *= -1.0;
                    heightBottom = heightTop;
                    hasBottom = true;
                }

                // maxHeightValue starts at 0, so it never drops below 0 even when every top is
                // negative.
                if (heightTop > maxHeightValue)
                {
                    maxHeightValue = heightTop;
                }
            }
            return true;
        }

        /// <summary>
        /// 高さの文字が端点にある線をレイヤ毎にまとめて取得する
        /// </summary>
        private List<List<BaseLine>> GetHeightBaseLineShapeList(Document doc, List<TextShape> heightTextShapeList)
        {
            // Scans the current or editable drawings and, on each, the line shapes on non-empty
            // current or editable layers. For each line it looks for height texts at its endpoints
            // and groups the found lines per layer ID within each drawing.
            List<List<BaseLine>> baseLinesList = new List<List<BaseLine>>();
            RootPro.RootProCAD.DrawingCollection drawings = doc.Drawings;
            for (int i = 0; i < drawings.Count; i++)
            {
                RootPro.RootProCAD.Drawing drawing = drawings[i];
                // Drawings are taken from the full collection using their own current or editable
                // flags, not from GetSearchDrawingIDList, and there is no Paper check here.
                if (!(drawing.IsCurrent || drawing.Editable))
                {
                    continue;
                }

                // This dictionary is created per drawing, so the same layer ID in two drawings
                // gives two separate lists.
                IDictionary<int, List<BaseLine>> layerBaseLines = new Dictionary<int, List<BaseLine>>();
                Shape shape = null;
                while ((shape = drawing.Shapes.GetNextShape(shape)) != null)
                {
                    if (shape.Layer.IsEmpty)
                    {
                        continue;
                    }
                    if (!(shape.Layer.IsCurrent || shape.Layer.Editable))
                    {
                        continue;
                    }
                    if (!(shape is LineShape))
                    {
                        continue;
                    }

                    LineShape line = (LineShape)shape;
                    int layerID = line.LayerID;
                    // -1 means no end matched yet, 0 means only the start matched, 1 means only
                    // the end matched, and 2 means both matched.
                    int foundState = -1;
                    BaseLine baseLine = null;
                    for (int j = 0; j < heightTextShapeList.Count; j++)
                    {
                        TextShape heightText = heightTextShapeList[j];
                        // Text and lines are paired only within the same drawing and the same
                        // layer, so the height of a line comes only from its own layer. A text of
                        // another layer is passed over, but as the last text it still ends the search.
                        bool sameLayer = heightText.Drawing.ID == drawing.ID && line.LayerID == heightText.LayerID;

                        Point2d textPoint = heightText.Point;
                        // Because of the else, a text at the start point is never also tested
                        // against the end point. Example: on a zero-length line, one text fills
                        // only the start side.
                        if (sameLayer && IsPointEquals(textPoint, line.StartPoint))
                        {
                            // A second text at an end that already has one is ignored, so the
                            // first matching text in list order wins.
                            if (foundState < 0)
                            {
                                foundState = 0;
                                baseLine = new BaseLine() { line = line, startPointSideHeightText = heightText };
                            }
                            else if (foundState == 1)
                            {
                                foundState = 2;
                                baseLine.startPointSideHeightText = heightText;
                            }
                        }
                        else if (sameLayer && IsPointEquals(textPoint, line.EndPoint))
                        {
                            if (foundState < 0)
                            {
                                foundState = 1;
                                baseLine = new BaseLine() { line = line, endPointSideHeightText = heightText };
                            }
                            else if (foundState == 0)
                            {
                                foundState = 2;
                                baseLine.endPointSideHeightText = heightText;
                            }
                        }

                        // A line is stored once both ends have a text, or after the last text
                        // when it has a text at just one end.
                        if (foundState == 2 || foundState >= 0 && j == heightTextShapeList.Count - 1)
                        {
                            // A list is created only when its first line is added, so no list in
                            // the result is ever empty.
                            List<BaseLine> baseLines = null;
                            if (layerBaseLines.ContainsKey(layerID))
                            {
                                baseLines = layerBaseLines[layerID];
                            }
                            else
                            {
                                baseLines = new List<BaseLine>();
                                layerBaseLines.Add(layerID, baseLines);
                            }
                            baseLines.Add(baseLine);
                            // The break ends the text search for this line; the reset is for the
                            // next line.
                            foundState = -1;
                            break;
                        }
                    }
                }

                // Lines that matched no text were never stored, so they do not appear in any list.
                foreach (List<BaseLine> baseLines in layerBaseLines.Values)
                {
                    baseLinesList.Add(baseLines);
                }
            }
            return baseLinesList;
        }

        /// <summary>
        /// ベース線の多角形の各辺から日影の四角形のリストを取得する
        /// </summary>
        private List<Quadrilateral> GetQuadrilateralList(Document doc, BaseLinePolygon baseLinePolygon, List<TextShape> heightTextShapeList, double solarTime, double xMagnification, double yMagnification, double locationHeight, double dueNorthDeg)
        {
            // Builds one quadrilateral per polygon edge: the edge's ends and the shadow points of
            // their tops, and of their bottoms when raised. Edges whose heights fail, whose side
            // is zero-length, or whose sides cross are skipped.
            LayerTable layerTable = doc.LayerTable;
            int pointCount = baseLinePolygon.polygonPoints.Count;
            List<Quadrilateral> quadrilateralList = new List<Quadrilateral>(pointCount);
            // There are pointCount - 1 edges between consecutive points, so a polygon with fewer
            // than two points yields an empty list.
            for (int i = 0; i < pointCount - 1; i++)
            {
                Point2d startPoint = baseLinePolygon.polygonPoints[i];
                Point2d endPoint = baseLinePolygon.polygonPoints[i + 1];
                string startHeightText = "";
                string endHeightText = "";
                int drawingID = baseLinePolygon.drawingID;
                int layerID = baseLinePolygon.layerID;

                // Only texts of the polygon's own drawing and layer are considered, and the first
                // one found at each endpoint is used.
                for (int j = 0; j < heightTextShapeList.Count; j++)
                {
                    TextShape heightText = heightTextShapeList[j];
                    if (drawingID == heightText.Drawing.ID && layerID == heightText.LayerID)
                    {
                        Point2d textPoint = heightText.Point;
                        if (startHeightText == "" && IsPointEquals(startPoint, textPoint))
                        {
                            startHeightText = heightText.Text;
                        }
                        else if (endHeightText == "" && IsPointEquals(endPoint, textPoint))
                        {
                            endHeightText = heightText.Text;
                        }
                        if (startHeightText != "" && endHeightText != "")
                        {
                            break;
                        }
                    }
                }

                Layer layer = layerTable.GetLayerByID(layerID);
                Layer layerGroup = layer.ParentLayer;
                string layerName = layer.Name;
                string layerGroupName = layerGroup.Name;
                double startTop = 0.0;
                double startBottom = 0.0;
                double endTop = 0.0;
                double endBottom = 0.0;
                try
                {
                    // A false return or an exception from GetHeightValue skips only this edge; the
                    // remaining edges are still processed.
                    if (!GetHeightValue(startHeightText, layerGroupName, layerName, locationHeight, out startTop, out startBottom))
                    {
                        continue;
                    }
                }
                catch
                {
                    continue;
                }
                try
                {
                    if (!GetHeightValue(endHeightText, layerGroupName, layerName, locationHeight, out endTop, out endBottom))
                    {
                        continue;
                    }
                }
                catch
                {
                    continue;
                }

                bool hasBottom = false;
                Point2d startBottomPoint = startPoint;
                Point2d startTopPoint = startBottomPoint;
                // A bottom is shadowed only when it is above the tolerance. Otherwise the bottom
                // point stays on the base point, and hasBottom is true when either end was raised.
                if (startBottom > RcPrecisionConfusion)
                {
                    hasBottom = true;
                    // Example: a height of 10000 with xMagnification 0.5 and yMagnification -1.2
                    // moves the point by (5000, -12000) before rotation.
                    startBottomPoint.X += startBottom * xMagnification;
                    startBottomPoint.Y += startBottom * yMagnification;
                    // The offset is rotated about the base point by the due-north angle, so the
                    // shadow direction follows true north.
                    startBottomPoint = this.app.Geometry.RotatePoint(startBottomPoint, startPoint, dueNorthDeg);
                }
                startTopPoint.X += startTop * xMagnification;
                startTopPoint.Y += startTop * yMagnification;
                startTopPoint = this.app.Geometry.RotatePoint(startTopPoint, startPoint, dueNorthDeg);

                Point2d endBottomPoint = endPoint;
                Point2d endTopPoint = endBottomPoint;
                if (endBottom > RcPrecisionConfusion)
                {
                    hasBottom = true;
                    endBottomPoint.X += endBottom * xMagnification;
                    endBottomPoint.Y += endBottom * yMagnification;
                    endBottomPoint = this.app.Geometry.RotatePoint(endBottomPoint, endPoint, dueNorthDeg);
                }
                endTopPoint.X += endTop * xMagnification;
                endTopPoint.Y += endTop * yMagnification;
                endTopPoint = this.app.Geometry.RotatePoint(endTopPoint, endPoint, dueNorthDeg);

                // When both top shadows land on the same point, the side checks below are skipped
                // and the quadrilateral is kept.
                if (!IsPointEquals(startTopPoint, endTopPoint))
                {
                    // A side whose bottom and top shadows coincide has zero length, and the edge
                    // is dropped.
                    if (IsPointEquals(startBottomPoint, startTopPoint))
                    {
                        continue;
                    }
                    LineShape startSideLine = this.app.ShapeFactory.CreateLine(startBottomPoint, startTopPoint);
                    if (IsPointEquals(endBottomPoint, endTopPoint))
                    {
                        continue;
                    }
                    LineShape endSideLine = this.app.ShapeFactory.CreateLine(endBottomPoint, endTopPoint);
                    //両側の線が交差する場合は除外
                    if (startSideLine.GetIntersectionPoint(endSideLine).Length > 0)
                    {
                        continue;
                    }
                }

                // The points are passed in the order start bottom, start top, end top, end bottom,
                // which walks around the quadrilateral.
                quadrilateralList.Add(new Quadrilateral(this.app, solarTime, startBottomPoint, startTopPoint, endTopPoint, endBottomPoint, hasBottom));
            }
            return quadrilateralList;
        }

        /// <summary>
        /// 高さの文字とレイヤのレベルから、測定面を基準とした上端と下端の高さを取得する
        /// </summary>
        private bool GetHeightValue(string heightText, string layerGroupName, string layerName, double locationHeight, out double heightTop, out double heightBottom)
        {
            // Returns false when either layer name has an unparsable "#lv" level. Otherwise it
            // returns top and bottom relative to the measurement surface, multiplied by 1000.
            // Example: "12, 3" on layer "A#lv=4.5" with no group level and locationHeight 1.5
            // gives 15000 and 6000. A single value "8" gives 11000 and a bottom of 0.
            heightTop = 0.0;
            heightBottom = 0.0;

            double layerGroupLevel;
            bool hasLayerGroupLevel = GetLayerLevelValue(layerGroupName, out layerGroupLevel);
            double layerLevel;
            bool hasLayerLevel = GetLayerLevelValue(layerName, out layerLevel);
            // A level text after "#lv" that does not parse makes the height invalid.
            if (!hasLayerGroupLevel || !hasLayerLevel)
            {
                return false;
            }

            // More than two values is an error thrown to the caller; both callers catch it and
            // treat the height as invalid.
            string[] values = heightText.Split(new char[] { ',' });
            if (values.Length > 2)
            {
                throw new ArgumentException("heightText arr.Length > 2");
            }

            bool hasBottom = false;
            for (int i = 0; i < values.Length; i++)
            {
                double value;
                if (double.TryParse(values[i].TrimStart(), out value))
                {
                    if (i == 0)
                    {
                        heightTop = value;
                    }
                    else if (i == 1)
                    {
                        heightBottom = value;
                        hasBottom = true;
                    }
                }
            }

            if (hasBottom && heightBottom > heightTop)
            {
                double temp = heightTop;
                heightTop = heightBottom;
                heightBottom = temp;
            }
            if (!hasBottom && heightTop < 0.0)
            {
                heightTop = heightTop * -1.0;
                heightBottom = heightTop;
                hasBottom = true;
            }

            // Both flags are true at this point, so both levels are added, each 0 when its name
            // has no "#lv". The bottom is shifted only when the text supplied one.
            if (hasLayerGroupLevel)
            {
                heightTop = heightTop + layerGroupLevel;
                if (hasBottom)
                {
                    heightBottom = heightBottom + layerGroupLevel;
                }
            }
            if (hasLayerLevel)
            {
                heightTop = heightTop + layerLevel;
                if (hasBottom)
                {
                    heightBottom = heightBottom + layerLevel;
                }
            }

            // Without a bottom value, heightBottom stays 0, which is the measurement surface
            // itself.
            heightTop = heightTop - locationHeight;
            if (hasBottom)
            {
                heightBottom = heightBottom - locationHeight;
            }

            // Example: a relative top of 15 becomes 15000.
            heightTop = heightTop * 1000.0;
            heightBottom = heightBottom * 1000.0;
            return true;
        }

        /// <summary>
        /// レイヤ名に含まれる「#lv」からレベルの高さを取得する
        /// </summary>
        private bool GetLayerLevelValue(string layerName, out double layerLevelValue)
        {
            // Returns true with 0 when the name has no "#lv" or fewer than two characters follow
            // it. The level text starts one character after "#lv", so "#lv=4.5" reads "4.5".
            layerLevelValue = 0.0;
            int index = layerName.IndexOf("#lv");
            if (index >= 0 && layerName.Length > index + 3 + 1)
            {
                // Every character other than a digit or a dot becomes a space before trimming.
                // Example: "=4.5m" reads 4.5, "=-1.5" reads 1.5 because the minus sign is blanked,
                // and "1F2" becomes "1 2", which fails to parse and returns false.
                string levelText = System.Text.RegularExpressions.Regex.Replace(layerName.Substring(index + 3 + 1), "[^0-9.]", " ");
                levelText = levelText.Trim();
                if (!double.TryParse(levelText, out layerLevelValue))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 与えられた点配列からBox境界を取得する、点配列は斜め状態であっても構えない
        /// </summary>
        public BndBox GetLinesBndBox(List<List<BaseLine>> linesList)
        {
            // Returns null when the lists hold no base lines; otherwise the box grows to cover
            // both endpoints of each line.
            BndBox bndBox = null;

            LineShape line = null;
            foreach (List<BaseLine> lines in linesList)
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    line = lines[i].line;
                    if (bndBox == null)
                    {
                        // The first line seeds the box from its two endpoints; every later
                        // endpoint is added to it.
                        bndBox = new BndBox(line.StartPoint, line.EndPoint);
                        continue;
                    }
                    bndBox.Add(line.StartPoint);
                    bndBox.Add(line.EndPoint);
                }
            }
            return bndBox;
        }

        /// <summary>
        /// 与えられたラインリストの始終点を中心点を基準に回転させて、 上記リストのラインから外接座標を取得する
        /// </summary>
        public BndBox GetRotateLinesBndBox(List<List<BaseLine>> linesList, Point2d orgPoint, double rotateDeg)
        {
            // Same as GetLinesBndBox, but each endpoint is first rotated about orgPoint by
            // rotateDeg, so the box is aligned with the rotated frame. The two point variables are
            // reused for every line.
            BndBox bndBox = null;

            LineShape line = null;
            Point2d startPoint;
            startPoint = new Point2d();
            Point2d endPoint;
            endPoint = new Point2d();
            foreach (List<BaseLine> lines in linesList)
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    line = lines[i].line;
                    startPoint.X = line.StartPoint.X;
                    startPoint.Y = line.StartPoint.Y;
                    endPoint.X = line.EndPoint.X;
                    endPoint.Y = line.EndPoint.Y;

                    //始終点を回転
                    startPoint = this.app.Geometry.RotatePoint(startPoint, orgPoint, rotateDeg);
                    endPoint = this.app.Geometry.RotatePoint(endPoint, orgPoint, rotateDeg);
                    if (bndBox == null)
                    {
                        bndBox = new BndBox(startPoint, endPoint);
                        continue;
                    }
                    bndBox.Add(startPoint);
                    bndBox.Add(endPoint);
                }
            }
            return bndBox;
        }

        /// <summary>
        /// Returns the midpoint of the base lines' bounding box. A null box would fail here, but
        /// ShadowDrawing calls it only with a non-empty list from GetHeightBaseLineShapeList, whose
        /// inner lists are never empty.
        /// </summary>
        public Point2d GetLinesBoxCenterPoint(List<List<BaseLine>> linesList)
        {
            BndBox bndBox = this.GetLinesBndBox(linesList);

            Point2d[] bndBoxPoints = bndBox.GetBoundingBox();

            // The midpoint of the first two points returned by GetBoundingBox is taken as the
            // center.
            return CenterPoint(bndBoxPoints[0], bndBoxPoints[1]);
        }
    }
}
