/*
 * Builds the CAD shapes for two tables placed beside a sky map: a triangle tally that ends with a
 * sky-rate calculation, and a building position table. It also builds the position rows that the
 * second table lists. Each table method first writes a multi-line title with AddTextShape and
 * measures its bounding box. It then works out the table's top-left corner from the locate mode
 * and moves the title to sit just above that corner. Next it draws the vertical and horizontal
 * grid lines and, unless forRubberBand is set, fills the cells; every shape goes into one list
 * that is returned. Position rows come from CreatePositionDataItemList, which turns flagged
 * baseline end points into items through CreatePositionDataItem, while addInSettings and
 * customSettings supply decimals, colours, titles and number brackets.
 */
using RootPro.RootProCAD;
using RootPro.RootProCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalmeRex
{
    public partial class DockingBarUserControl : UserControl
    {
        /// <summary>
        /// 天空図集計表を作成
        /// </summary>
        /// <param name="scaleText"></param>
        /// <param name="locationHeight"></param>
        /// <param name="centerPoint"></param>
        /// <param name="hemisphereRadius"></param>
        /// <param name="maxSeparateAngleText"></param>
        /// <param name="triclinicTriangleList"></param>
        /// <param name="triclinicSkyRateAttribute"></param>
        /// <param name="skyMapTableLocateMode"></param>
        /// <param name="locatePoint"></param>
        /// <param name="textHeight"></param>
        /// <param name="forRubberBand"></param>
        /// <param name="doc"></param>
        /// <param name="currentLayer"></param>
        /// <returns></returns>
        private List<Shape> CreateQuadratureTableShapes(
            string scaleText,
            double locationHeight,
            Point2d centerPoint,
            double hemisphereRadius,
            string maxSeparateAngleText,
            List<TriclinicTriangle> triclinicTriangleList,
            TriclinicSkyRateAttribute triclinicSkyRateAttribute,
            SkyMapTableLocateMode skyMapTableLocateMode,
            Point2d locatePoint,
            double textHeight,
            bool forRubberBand,
            Document doc,
            Layer currentLayer)
        {
            // Every line and text shape created below is appended to this list in drawing order,
            // and the list is the method's result.
            var shapes = new List<Shape>();
            // s gathers the title text line by line; it stays empty when scaleText is empty, so
            // the title then starts with the measuring-plane height line.
            var s = "";

            if (scaleText != "")
            {
                string formatS = scaleText == "" ? "0°" : scaleText;
                s = "目盛間隔 " + formatS;
            }
            // A line break follows the scale line only when one was written, so an empty scaleText
            // leaves no blank first line.
            if (s != "")
            {
                s += Environment.NewLine;
            }

            // Rounding here uses the half-away-from-zero rule before formatting, so 1.25 at one
            // decimal shows as 1.3, and the format below then pads to exactly that many decimals.
            double v = Math.Round(locationHeight, addInSettings.skymapLengthValueDecimals, MidpointRounding.AwayFromZero);
            // The inner Format builds a pattern such as {0:f2} when the setting is 2, and the
            // outer Format prints v with that pattern, so 12.5 becomes 12.50.
            string vString = string.Format(string.Format("{{0:f{0}}}", addInSettings.skymapLengthValueDecimals), v);
            s += "正射影 測定面高さ = " + vString + " m";
            s += Environment.NewLine;

            // The radius uses its own decimals setting, separate from the length decimals used for
            // the height line above.
            double r = Math.Round(hemisphereRadius, addInSettings.hemisphereRadiusDecimals, MidpointRounding.AwayFromZero);
            string rString = string.Format(string.Format("{{0:f{0}}}", addInSettings.hemisphereRadiusDecimals), r);
            s += "天空図半径(R) = " + rString + "(実寸mm)";
            s += Environment.NewLine;

            string modeTitle = "";
            string triangleNumberKakkoStart = "";
            string triangleNumberKakkoEnd = "";

            // The triclinic mode picks the title and the strings placed before and after each
            // triangle number; any other mode leaves all three empty.
            if (triclinicSkyRateAttribute.triclinicMode == TriclinicMode.TriclinicMode_Plan)
            {
                modeTitle = customSettings.plan_TriclinicTitle_Standard;
                triangleNumberKakkoStart = customSettings.plan_TriangleNumberKakkoStart;
                triangleNumberKakkoEnd = customSettings.plan_TriangleNumberKakkoEnd;
            }
            else if (triclinicSkyRateAttribute.triclinicMode == TriclinicMode.TriclinicMode_Standard)
            {
                modeTitle = customSettings.standard_TriclinicTitle;
                triangleNumberKakkoStart = customSettings.standard_TriangleNumberKakkoStart;
                triangleNumberKakkoEnd = customSettings.standard_TriangleNumberKakkoEnd;
            }
            s += modeTitle + " 三斜計算    最大分割角 = " + maxSeparateAngleText;
            // Title lines are spaced by half a text height, and the same lineSpacing later sets
            // the extra gap between footer lines.
            double lineSpacing = textHeight * 0.5;
            // The title is placed at locatePoint only so its bounding box can be measured; its
            // final position is set once the table corner is known.
            var textShape = AddTextShape(shapes, s, locatePoint, 0.0, textHeight, lineSpacing, Alignment.TopLeft, customSettings.triclinicTextColorNumber, doc, currentLayer);
            // The bounding box height is used both by the locate modes and by the final title
            // placement, so it must be read before the title is moved.
            Point2d[] bbox = textShape.GetBoundingBox();
            var bndBox = new BndBox(bbox[0], bbox[1]);

            // The list is sorted in place by triangle number, ascending, so the caller's list is
            // reordered too and the body rows follow that order.
            triclinicTriangleList.Sort((a, b) => Math.Sign(a.triangleNumber - b.triangleNumber));
            int triangleCount = triclinicTriangleList.Count;

            // Each row is one text height plus a quarter-height margin above and below; cell text
            // sits yTextSpace above the row's bottom edge, and right-aligned cells stop xTextSpace
            // short of the column's right line.
            double yTextSpace = textHeight * 0.25;
            double xTextSpace = textHeight * 0.5;
            double rowHeight = textHeight + yTextSpace * 2;
            // The two extra rows are the heading row and the closing total row.
            int extraRows = 2;
            // For example, textHeight 2.5 gives yTextSpace 0.625 and rowHeight 3.75. With 10
            // triangles that makes 12 rows, so tableHeight is 45.
            double tableHeight = rowHeight * (triangleCount + extraRows);
            // Width grows with text height through a setting and is split into four equal columns:
            // number, base, height and area. With textHeight 2.5 and a scale of 40, width is 100
            // and each column is 25.
            double tableWidth = textHeight * customSettings.tableWidthTextScale;
            int columnCount = 4;
            double columnSpan = tableWidth / columnCount;
            // yLowerSpan is the gap between the title's bottom and the table's top edge, and again
            // between the table's bottom and the first footer line.
            double yLowerSpan = textHeight * 0.5;

            double xSpaceRight = textHeight * 4;

            // locatePointCopy becomes the table's top-left corner, and the grid, cells and footer
            // are all laid out from it.
            Point2d locatePointCopy = new Point2d();
            if (skyMapTableLocateMode == SkyMapTableLocateMode.SkyMapTableLocateMode_LowerLower)
            {
                // The table is centred horizontally on locatePoint, and its top sits one title
                // height plus the gap below it, so once the title is moved its top is back at
                // locatePoint.Y. With width 100, the left edge is 50 left of locatePoint.
                locatePointCopy = new Point2d(locatePoint.X - tableWidth * 0.5, locatePoint.Y - bndBox.GetHeight() - yLowerSpan);
            }
            else if (skyMapTableLocateMode == SkyMapTableLocateMode.SkyMapTableLocateMode_RightLower)
            {
                // The left edge is four text heights right of the sky map circle (centre X plus
                // radius), and the top edge is raised above the centre by half of title height,
                // gap and table height together.
                locatePointCopy = new Point2d(centerPoint.X + hemisphereRadius + xSpaceRight, centerPoint.Y + (bndBox.GetHeight() + yLowerSpan + tableHeight) * 0.5);
            }
            else if (skyMapTableLocateMode == SkyMapTableLocateMode.SkyMapTableLocateMode_Free)
            {
                // In free mode locatePoint is the table's top-left corner itself, and the title is
                // moved up above it.
                locatePointCopy = locatePoint;
            }

            // Title and footer labels are indented one text height from the table's left line.
            double xInset = textHeight;

            // The title uses TopLeft alignment, so putting its anchor the gap plus its own height
            // above the table top leaves its lower edge yLowerSpan above the table.
            textShape.Point = new Point2d(locatePointCopy.X + xInset, locatePointCopy.Y + yLowerSpan + bndBox.GetHeight());
            // Five vertical lines bound the four columns, at X offsets of 0 to 4 column spans from
            // the left edge.
            for (int i = 0; i < columnCount + 1; i++)
            {
                double columnHeight = tableHeight;
                if (i > 0 && i < 3)
                {
                    columnHeight -= rowHeight;
                }
                Point2d p1 = new Point2d(locatePointCopy.X + columnSpan * i, locatePointCopy.Y);
                Point2d p2 = new Point2d(p1.X, locatePointCopy.Y - columnHeight);
                LineShape lineShape = app.ShapeFactory.CreateLine(p1, p2);
                // The document's basic shape settings are copied first so the overrides below win.
                // Colour and line width change only when their setting is zero or more, otherwise
                // the copied values stay, while the line type is always set to 1.
                doc.BasicShapeSettings.CopyToShape(lineShape);
                lineShape.Layer = currentLayer;
                if (customSettings.tableLineColorNumber >= 0)
                {
                    lineShape.ColorNumber = customSettings.tableLineColorNumber;
                }
                lineShape.LinetypeNumber = 1;
                if (customSettings.tableLinewidthNumber >= 0)
                {
                    lineShape.LinewidthNumber = customSettings.tableLinewidthNumber;
                }
                shapes.Add(lineShape);
            }

            // There are triangleCount + 3 horizontal lines, spaced one rowHeight apart from the
            // top edge, for the heading, one row per triangle and the total row; 10 triangles give
            // 13 lines.
            for (int i = 0; i < triangleCount + extraRows + 1; i++)
            {
                Point2d p1 = new Point2d(locatePointCopy.X, locatePointCopy.Y - rowHeight * i);
                Point2d p2 = new Point2d(locatePointCopy.X + tableWidth, p1.Y);
                LineShape lineShape = app.ShapeFactory.CreateLine(p1, p2);
                doc.BasicShapeSettings.CopyToShape(lineShape);
                lineShape.Layer = currentLayer;
                if (customSettings.tableLineColorNumber >= 0)
                {
                    lineShape.ColorNumber = customSettings.tableLineColorNumber;
                }
                lineShape.LinetypeNumber = 1;
                if (customSettings.tableLinewidthNumber >= 0)
                {
                    lineShape.LinewidthNumber = customSettings.tableLinewidthNumber;
                }
                shapes.Add(lineShape);
            }
            
            // For rubber-band drawing the cell texts are skipped, so only the title, grid and
            // footer are produced.
            if (!forRubberBand)
            {
                // sum is built from the area values as they are printed, at the area decimals,
                // rather than from the raw areas.
                double sum = 0.0;
                var titles = new string[] { "三角形 No.", "底辺(mm)", "高さ(mm)", "面積(mm2)" };

                for (int i = 0; i < triangleCount + extraRows; i++)
                {
                    // p starts at the row's bottom edge raised by yTextSpace; only its X changes
                    // from column to column.
                    Point2d p = new Point2d(locatePointCopy.X, locatePointCopy.Y - rowHeight * (i + 1) + yTextSpace);
                    string text = "";
                    var alignment = Alignment.BottomCenter;
                    // Row 0 is the heading, rows 1 to triangleCount show triangle i - 1, and the
                    // last row is the total, so only body rows get data.
                    TriclinicTriangle data = null;
                    if (i > 0 && i < triangleCount + 1)
                    {
                        data = triclinicTriangleList[i - 1];
                    }
                    for (int j = 0; j < columnCount; j++)
                    {
                        // The number column is centred in its cell, and the other three are
                        // right-aligned xTextSpace inside the column's right line. For column 2,
                        // with columnSpan 25 and xTextSpace 1.25, X is the left edge plus 73.75.
                        if (j == 0)
                        {
                            alignment = Alignment.BottomCenter;
                            p.X = locatePointCopy.X + columnSpan * 0.5;
                        }
                        else
                        {
                            alignment = Alignment.BottomRight;
                            p.X = locatePointCopy.X + columnSpan * (j + 1) - xTextSpace;
                        }

                        if (i == 0)
                        {
                            text = titles[j];
                        }
                        else if (i < triangleCount + 1)
                        {
                            if (j == 0)
                            {
                                // Triangle numbers are wrapped in the start and end strings chosen
                                // by the mode above, which may be empty.
                                text = triangleNumberKakkoStart + data.triangleNumber.ToString() + triangleNumberKakkoEnd;
                            }
                            else if (j == 1)
                            {
                                // Base and height use the triangle-length decimals, and the area
                                // column below uses the area decimals.
                                text = string.Format(string.Format("{{0:f{0}}}", addInSettings.skymapTriangleLengthValueDecimals), data.baselineLength);
                            }
                            else if (j == 2)
                            {
                                text = string.Format(string.Format("{{0:f{0}}}", addInSettings.skymapTriangleLengthValueDecimals), data.height);
                            }
                            else if (j == 3)
                            {
                                text = string.Format(string.Format("{{0:f{0}}}", addInSettings.skymapAreaValueDecimals), data.triangleArea);
                                // The printed area is parsed back and added, so with 2 decimals,
                                // areas 1.234 and 2.341 print as 1.23 and 2.34 and add up to 3.57,
                                // not 3.575. If parsing fails, printedArea is 0 and nothing is
                                // added.
                                Double.TryParse(text, out double printedArea);
                                sum += printedArea;
                            }
                        }
                        else
                        {
                            // In the total row only columns 2 and 3 get text: the label and the
                            // summed area. Columns 0 and 1 keep the empty text set for the row and
                            // are skipped.
                            if (j == 2)
                            {
                                text = "三斜面積合計";
                            }
                            else if (j == 3)
                            {
                                text = string.Format(string.Format("{{0:f{0}}}", addInSettings.skymapAreaValueDecimals), sum);
                            }
                        }
                        // Empty cells create no text shape.
                        if (text != "")
                        {
                            AddTextShape(shapes, text, p, 0.0, textHeight, 0.0, alignment, customSettings.triclinicTextColorNumber, doc, currentLayer);
                        }
                    }
                }
            }

            // The footer is drawn even for rubber-band previews, and its values come straight from
            // the attribute object rather than being worked out here.
            string sectorAngleString = string.Format(string.Format("{{0:f{0}}}", addInSettings.skymapAngleValueDecimals), triclinicSkyRateAttribute.sectorAngleDeg);
            s = "扇形面積(扇形中心角 = " + sectorAngleString + "°)";
            // The footer starts one gap plus one text height below the table's bottom edge. Each
            // later line steps down by lineSpacing + textHeight from the previous line's anchor.
            Point2d locationPoint = new Point2d(locatePointCopy.X + xInset, locatePointCopy.Y - tableHeight - yLowerSpan - textHeight);
            textShape = AddTextShape(shapes, s, locationPoint, 0.0, textHeight, 0.0, Alignment.BottomLeft, customSettings.triclinicTextColorNumber, doc, currentLayer);
            var sectorArea = triclinicSkyRateAttribute.sectorArea;
            // formatString is reused for the sector, projection and circle areas, so all three
            // show the area decimals.
            string formatString = string.Format("{{0:f{0}}}", addInSettings.skymapAreaValueDecimals);
            s = string.Format(formatString, sectorArea);
            locationPoint.X = locatePointCopy.X + tableWidth - xTextSpace;
            // Each value is right-aligned on the table's right line less xTextSpace, at the same Y
            // as its label, read back from the label just created.
            locationPoint.Y = textShape.Point.Y;
            textShape = AddTextShape(shapes, s, locationPoint, 0.0, textHeight, 0.0, Alignment.BottomRight, customSettings.triclinicTextColorNumber, doc, currentLayer);
            s = "扇形面積 - 三斜面積合計 = 水平円射影面積";
            locationPoint.X = locatePointCopy.X + xInset;
            // Each new footer line sits one lineSpacing plus one text height below the previous
            // anchor; with textHeight 2.5 that is 3.75 lower.
            locationPoint.Y = textShape.Point.Y - lineSpacing - textHeight;
            textShape = AddTextShape(shapes, s, locationPoint, 0.0, textHeight, 0.0, Alignment.BottomLeft, customSettings.triclinicTextColorNumber, doc, currentLayer);
            string circularProjectionAreaString = string.Format(formatString, triclinicSkyRateAttribute.circularProjectionArea);
            s = circularProjectionAreaString;
            locationPoint.X = locatePointCopy.X + tableWidth - xTextSpace;
            locationPoint.Y = textShape.Point.Y;
            textShape = AddTextShape(shapes, s, locationPoint, 0.0, textHeight, 0.0, Alignment.BottomRight, customSettings.triclinicTextColorNumber, doc, currentLayer);
            s = "天空図円面積";
            locationPoint.X = locatePointCopy.X + xInset;
            locationPoint.Y = textShape.Point.Y - lineSpacing - textHeight;
            textShape = AddTextShape(shapes, s, locationPoint, 0.0, textHeight, 0.0, Alignment.BottomLeft, customSettings.triclinicTextColorNumber, doc, currentLayer);
            // The circle-area string is kept because it appears twice in the formula line below.
            string skyMapCircleAreaString = string.Format(formatString, triclinicSkyRateAttribute.skyMapCircleArea);
            s = skyMapCircleAreaString;
            locationPoint.X = locatePointCopy.X + tableWidth - xTextSpace;
            locationPoint.Y = textShape.Point.Y;
            textShape = AddTextShape(shapes, s, locationPoint, 0.0, textHeight, 0.0, Alignment.BottomRight, customSettings.triclinicTextColorNumber, doc, currentLayer);
            s = "三斜計算";
            locationPoint.X = locatePointCopy.X + xInset;
            locationPoint.Y = textShape.Point.Y - lineSpacing - textHeight;
            textShape = AddTextShape(shapes, s, locationPoint, 0.0, textHeight, 0.0, Alignment.BottomLeft, customSettings.triclinicTextColorNumber, doc, currentLayer);
            string skyRateString = string.Format(string.Format("{{0:f{0}}}", addInSettings.skyRateValueDecimals), triclinicSkyRateAttribute.skyRate);
            // The formula line only restates the printed circle and projection area strings and
            // the sky rate taken from the attribute; the rate itself is not computed from them
            // here.
            s = "(" + skyMapCircleAreaString + " - " + circularProjectionAreaString + ") / " + skyMapCircleAreaString + " * 100.0 = " + skyRateString;
            locationPoint.X = locatePointCopy.X + xInset;
            locationPoint.Y = textShape.Point.Y - lineSpacing - textHeight;
            textShape = AddTextShape(shapes, s, locationPoint, 0.0, textHeight, 0.0, Alignment.BottomLeft, customSettings.triclinicTextColorNumber, doc, currentLayer);
            s = customSettings.skyRateHeadText + skyRateString + " %";
            // The final sky-rate line is right-aligned on the table's right line itself, without
            // the xTextSpace inset used by the value column.
            locationPoint.X = locatePointCopy.X + tableWidth;
            locationPoint.Y = textShape.Point.Y - lineSpacing - textHeight;
            textShape = AddTextShape(shapes, s, locationPoint, 0.0, textHeight, 0.0, Alignment.BottomRight, customSettings.triclinicTextColorNumber, doc, currentLayer);

            return shapes;
        }

        /// <summary>
        /// 建物位置確認表を作成
        /// </summary>
        /// <param name="scaleText"></param>
        /// <param name="positionDataItemList"></param>
        /// <param name="locationHeight"></param>
        /// <param name="hemisphereRadius"></param>
        /// <param name="triclinicMode"></param>
        /// <param name="skyMapTableLocateMode"></param>
        /// <param name="locatePoint"></param>
        /// <param name="textHeight"></param>
        /// <param name="forRubberBand"></param>
        /// <param name="doc"></param>
        /// <param name="currentLayer"></param>
        /// <returns></returns>
        private List<Shape> CreatePositionTableShapes(
            string scaleText,
            List<PositionDataItem> positionDataItemList,
            double locationHeight,
            double hemisphereRadius,
            TriclinicMode triclinicMode,
            SkyMapTableLocateMode skyMapTableLocateMode,
            Point2d locatePoint,
            double textHeight,
            bool forRubberBand,
            Document doc,
            Layer currentLayer)
        {
            // Unlike the triangle table, this table has no footer; every shape is the title, a
            // grid line or cell text.
            var shapes = new List<Shape>();
            var s = "";
            string positionNumberKakkoStart = "";
            string positionNumberKakkoEnd = "";

            // The first three title lines are built just as in CreateQuadratureTableShapes; only
            // the last line differs, naming the table and the mode title.
            if (scaleText != "")
            {
                string formatS = scaleText == "" ? "0°" : scaleText;
                s = "目盛間隔 " + formatS;
            }
            if (s != "")
            {
                s += Environment.NewLine;
            }

            double v = Math.Round(locationHeight, addInSettings.skymapLengthValueDecimals, MidpointRounding.AwayFromZero);
            string vString = string.Format(string.Format("{{0:f{0}}}", addInSettings.skymapLengthValueDecimals), v);
            s += "正射影 測定面高さ = " + vString + " m";
            s += Environment.NewLine;

            double r = Math.Round(hemisphereRadius, addInSettings.hemisphereRadiusDecimals, MidpointRounding.AwayFromZero);
            string rString = string.Format(string.Format("{{0:f{0}}}", addInSettings.hemisphereRadiusDecimals), r);
            s += "天空図半径(R) = " + rString + "(実寸mm)";
            s += Environment.NewLine;

            string modeTitle = "";

            // The mode chooses the title and the strings placed around each position number; any
            // other mode leaves them empty.
            if (triclinicMode == TriclinicMode.TriclinicMode_Standard)
            {
                modeTitle = customSettings.standard_TriclinicTitle;
                positionNumberKakkoStart = customSettings.standard_PositionNumberKakkoStart;
                positionNumberKakkoEnd = customSettings.standard_PositionNumberKakkoEnd;
            }
            else if (triclinicMode == TriclinicMode.TriclinicMode_Plan)
            {
                modeTitle = customSettings.plan_TriclinicTitle_Standard;
                positionNumberKakkoStart = customSettings.plan_PositionNumberKakkoStart;
                positionNumberKakkoEnd = customSettings.plan_PositionNumberKakkoEnd;
            }

            s += "建物位置確認表" + "  " + modeTitle;

            double lineSpacing = textHeight * 0.5;
            // As in the triangle table, the title is placed here only to measure its bounding box
            // before it is moved.
            var textShape = AddTextShape(shapes, s, locatePoint, 0.0, textHeight, lineSpacing, Alignment.TopLeft, customSettings.triclinicTextColorNumber, doc, currentLayer);
            Point2d[] bbox = textShape.GetBoundingBox();
            var bndBox = new BndBox(bbox[0], bbox[1]);

            // Rows follow the list in the order it is given; this method does not sort it.
            int positionRecordCount = positionDataItemList.Count;

            double yTextSpace = textHeight * 0.25;
            double xTextSpace = textHeight * 0.5;
            double rowHeight = textHeight + yTextSpace * 2;
            // The heading takes three rows: group titles, column names and units.
            int extraRows = 3;
            double tableHeight = rowHeight * (positionRecordCount + extraRows);
            double tableWidth = textHeight * customSettings.tableWidthTextScale;
            // Six equal columns show Number, Distance, Height, AngleDeg, AngleDegH and DistanceH,
            // in that order.
            int columnCount = 6;
            double columnSpan = tableWidth / columnCount;
            double yLowerSpan = textHeight * 0.5;

            Point2d locatePointCopy = new Point2d();
            // Both lower and right placements centre the table under locatePoint, so the sky map
            // centre plays no part here; any other mode takes locatePoint as the top-left corner.
            if (skyMapTableLocateMode == SkyMapTableLocateMode.SkyMapTableLocateMode_LowerLower || skyMapTableLocateMode == SkyMapTableLocateMode.SkyMapTableLocateMode_RightLower)
            {
                locatePointCopy = new Point2d(locatePoint.X - tableWidth * 0.5, locatePoint.Y - bndBox.GetHeight() - yLowerSpan);
            }
            else
            {
                locatePointCopy = locatePoint;
            }
            
            double xInset = textHeight;
            // The title's lower edge ends up yLowerSpan above the table's top edge, the same as in
            // the triangle table.
            textShape.Point = new Point2d(locatePointCopy.X + xInset, locatePointCopy.Y + yLowerSpan + bndBox.GetHeight());
            // Seven vertical lines bound the six columns, and every one of them reaches the
            // table's bottom edge.
            for (int i = 0; i < columnCount + 1; i++)
            {
                double columnTopY = locatePointCopy.Y;
                // Lines 2, 4 and 5 start one row below the top, which merges the first header row across
                // columns 1–2 and 3–5. That is why 配置図 is centred on line 2 and 天空図 in column 4.
                if (i == 2 || i == 4 || i == 5)
                {
                    columnTopY -= rowHeight;
                }
                Point2d p1 = new Point2d(locatePointCopy.X + columnSpan * i, columnTopY);
                Point2d p2 = new Point2d(p1.X, locatePointCopy.Y - tableHeight);
                LineShape lineShape = app.ShapeFactory.CreateLine(p1, p2);
                doc.BasicShapeSettings.CopyToShape(lineShape);
                lineShape.Layer = currentLayer;
                if (customSettings.tableLineColorNumber >= 0)
                {
                    lineShape.ColorNumber = customSettings.tableLineColorNumber;
                }
                lineShape.LinetypeNumber = 1;
                if (customSettings.tableLinewidthNumber >= 0)
                {
                    lineShape.LinewidthNumber = customSettings.tableLinewidthNumber;
                }
                shapes.Add(lineShape);
            }
            
            // The line at row 1 starts one column in, and the line at row 2 is skipped. Column 0's
            // heading therefore spans three rows, and in the other columns rows 1 and 2 form one
            // two-row heading cell.
            for (int i = 0; i < positionRecordCount + extraRows + 1; i++)
            {
                double x1 = locatePointCopy.X;
                if (i == 1)
                {
                    x1 += columnSpan;
                }
                else if (i == 2)
                {
                    continue;
                }
                Point2d p1 = new Point2d(x1, locatePointCopy.Y - rowHeight * (i + 0));
                Point2d p2 = new Point2d(locatePointCopy.X + tableWidth, p1.Y);
                LineShape lineShape = app.ShapeFactory.CreateLine(p1, p2);
                doc.BasicShapeSettings.CopyToShape(lineShape);
                lineShape.Layer = currentLayer;
                if (customSettings.tableLineColorNumber >= 0)
                {
                    lineShape.ColorNumber = customSettings.tableLineColorNumber;
                }
                lineShape.LinetypeNumber = 1;
                if (customSettings.tableLinewidthNumber >= 0)
                {
                    lineShape.LinewidthNumber = customSettings.tableLinewidthNumber;
                }
                shapes.Add(lineShape);
            }

            if (!forRubberBand)
            {
                // Empty heading strings are skipped, so each row gets text only where a cell has a
                // label.
                var titles1 = new string[] { "位置", "配置図", "", "", "天空図", "" };
                var titles2 = new string[] { customSettings.samplingNumberHeadText, "距離", "高さ", "方位角", "仰角:h", "R*cos(h)" };
                var titles3 = new string[] { "", "実寸(m)", "実寸(m)", "(°)", "(°)", "実寸(mm)" };
                for (int i = 0; i < positionRecordCount + extraRows; i++)
                {
                    Point2d p = new Point2d(locatePointCopy.X, locatePointCopy.Y - rowHeight * (i + 1) + yTextSpace);
                    string text = "";
                    var alignment = Alignment.BottomCenter;
                    // Row 0 labels use MiddleCenter, and each label's anchor is set per column
                    // below.
                    if (i == 0)
                    {
                        alignment = Alignment.MiddleCenter;
                        for (int j = 0; j < columnCount; j++)
                        {
                            text = titles1[j];
                            if (text == "")
                            {
                                continue;
                            }
                            if (j == 0)
                            {
                                // The position label is centred on column 0 at one row below the
                                // top, on the boundary between rows 0 and 1, inside column 0's
                                // three-row cell.
                                p.Y = locatePointCopy.Y - rowHeight;
                                p.X = locatePointCopy.X + columnSpan * 0.5;
                            }
                            else if (j == 1)
                            {
                                p.X = locatePointCopy.X + columnSpan * (j + 1);
                                // Y is the middle of row 0: its bottom edge plus half a row.
                                p.Y = locatePointCopy.Y - rowHeight * (i + 1) + rowHeight * 0.5;
                            }
                            else if (j == 4)
                            {
                                p.X = locatePointCopy.X + columnSpan * (j + 1) - columnSpan * 0.5;
                                p.Y = locatePointCopy.Y - rowHeight * (i + 1) + rowHeight * 0.5;
                            }
                            
                            AddTextShape(shapes, text, p, 0.0, textHeight, 0.0, alignment, customSettings.triclinicTextColorNumber, doc, currentLayer);
                        }
                    }
                    else if (i == 1)
                    {
                        // Row 1 puts its text on the middle of the row, and X is chosen per
                        // column.
                        p.Y = locatePointCopy.Y - rowHeight * (i + 1) + rowHeight * 0.5;
                        for (int j = 0; j < columnCount; j++)
                        {
                            text = titles2[j];
                            if (text == "")
                            {
                                continue;
                            }
                            if (j == 0)
                            {
                                // Column 0's name hangs down from the middle of row 1 with
                                // TopCenter, into the space left open by the skipped row-2 line,
                                // while the other names are right-aligned.
                                alignment = Alignment.TopCenter;
                                p.X = locatePointCopy.X + columnSpan * 0.5;
                            }
                            else
                            {
                                alignment = Alignment.MiddleRight;
                                p.X = locatePointCopy.X + columnSpan * (j + 1) - xTextSpace;
                            }
                            AddTextShape(shapes, text, p, 0.0, textHeight, 0.0, alignment, customSettings.triclinicTextColorNumber, doc, currentLayer);
                        }
                    }
                    else if (i == 2)
                    {
                        // In the units row column 0 is empty and skipped, and the rest are
                        // right-aligned like the data below.
                        alignment = Alignment.MiddleRight;
                        p.Y = locatePointCopy.Y - rowHeight * (i + 1) + rowHeight * 0.5;
                        for (int j = 0; j < columnCount; j++)
                        {
                            text = titles3[j];
                            if (text == "")
                            {
                                continue;
                            }
                            p.X = locatePointCopy.X + columnSpan * (j + 1) - xTextSpace;
                            AddTextShape(shapes, text, p, 0.0, textHeight, 0.0, alignment, customSettings.triclinicTextColorNumber, doc, currentLayer);
                        }
                    }
                    else
                    {
                        // Body rows come after the three heading rows, so row 3 shows item 0.
                        var data = positionDataItemList[i - extraRows];
                        for (int j = 0; j < columnCount; j++)
                        {
                            // number is used only by column 0 and length only by columns 1 to 5;
                            // each pass reads one field into one of them.
                            var number = 0;
                            var length = 0.0;
                            if (j == 0)
                            {
                                number = data.Number;
                            }
                            else if (j == 1)
                            {
                                length = data.Distance;
                            }
                            else if (j == 2)
                            {
                                length = data.Height;
                            }
                            else if (j == 3)
                            {
                                length = data.AngleDeg;
                            }
                            else if (j == 4)
                            {
                                length = data.AngleDegH;
                            }
                            else if (j == 5)
                            {
                                length = data.DistanceH;
                            }

                            if (j == 0)
                            {
                                p.Y = locatePointCopy.Y - rowHeight * (i + 1) + yTextSpace;
                                p.X = locatePointCopy.X + columnSpan * 0.5;
                                text = positionNumberKakkoStart + number.ToString() + positionNumberKakkoEnd;
                                alignment = Alignment.BottomCenter;
                            }
                            else
                            {
                                p.Y = locatePointCopy.Y - rowHeight * (i + 1) + yTextSpace;
                                p.X = locatePointCopy.X + columnSpan * (j + 1) - xTextSpace;
                                // Bearing and elevation angle use the angle decimals, while
                                // distance, height and DistanceH use the length decimals; in both
                                // cases rounding half away from zero comes before formatting.
                                if (j == 3 || j == 4)
                                {
                                    double length2 = Math.Round(length, addInSettings.skymapAngleValueDecimals, MidpointRounding.AwayFromZero);
                                    text = string.Format(string.Format("{{0:f{0}}}", addInSettings.skymapAngleValueDecimals), length2);
                                }
                                else
                                {
                                    double length2 = Math.Round(length, addInSettings.skymapLengthValueDecimals, MidpointRounding.AwayFromZero);
                                    text = string.Format(string.Format("{{0:f{0}}}", addInSettings.skymapLengthValueDecimals), length2);
                                }
                                alignment = Alignment.BottomRight;
                            }
                            AddTextShape(shapes, text, p, 0.0, textHeight, 0.0, alignment, customSettings.triclinicTextColorNumber, doc, currentLayer);
                        }
                    }
                }
            }

            return shapes;
        }

        /// <summary>
        /// 天空図上での位置情報リスト作成
        /// </summary>
        /// <param name="dueNorthDeg"></param>
        /// <param name="samplingPoint"></param>
        /// <param name="hemisphereRadius"></param>
        /// <param name="baseLine3DList"></param>
        /// <param name="overhangBaseLine3DList"></param>
        /// <returns></returns>
        private List<PositionDataItem> CreatePositionDataItemList(
            double dueNorthDeg,
            Point2d samplingPoint,
            double hemisphereRadius,
            List<BaseLine3D> baseLine3DList,
            List<BaseLine3D> overhangBaseLine3DList)
        {
            // The items come out in order of start-side position number, with each baseline's
            // end-side item right after its start-side item.
            var positionDataItemList = new List<PositionDataItem>();

            // Ordinary and overhang baselines are merged, so their numbered points are sorted and
            // compared together.
            var baseLine3DListAll = new List<BaseLine3D>();
            baseLine3DListAll.AddRange(baseLine3DList);
            baseLine3DListAll.AddRange(overhangBaseLine3DList);

            // Only baselines that have a position number and at least one end flagged for the sky
            // map take part.
            var baseLine3DPositionList = baseLine3DListAll.FindAll(
                n => n.IsPositionNumber() && (n.isDrawStartPointSidePositionNumberAtSkymap || n.isDrawEndPointSidePositionNumberAtSkymap)).ToList();

            // Sorting is by start-side number, ascending. A baseline numbered 3 at its start and 4
            // at its end yields item 3 and then item 4.
            baseLine3DPositionList.Sort((a, b) => Math.Sign(a.startPointSidePositionNumber - b.startPointSidePositionNumber));

            foreach (BaseLine3D baseLine3D in baseLine3DPositionList)
            {
                if (baseLine3D.IsPositionNumber())
                {
                    if (baseLine3D.isDrawStartPointSidePositionNumberAtSkymap)
                    {
                        var number = baseLine3D.startPointSidePositionNumber;
                        var baseLinePoint = baseLine3D.line.StartPoint;
                        var baseLineHeight = baseLine3D.startPointHeight;
                        // The start point, its number and its height go through
                        // CreatePositionDataItem; a null result moves the loop on to the next
                        // baseline.
                        var positionDataItem = CreatePositionDataItem(dueNorthDeg, samplingPoint, hemisphereRadius, number, baseLinePoint, baseLineHeight);
                        if (positionDataItem == null)
                        {
                            continue;
                        }
                        int count = positionDataItemList.Count();
                        if (count > 0)
                        {
                            var lastPositionDataItem = positionDataItemList.Last();
                            // If the previous item has the number just before this one and the
                            // same distance, bearing and height within RcPrecisionConfusion, the
                            // two points coincide. The earlier one is dropped so only the later
                            // number is listed. This check runs only for start-point-side numbers.
                            if (lastPositionDataItem.Number == positionDataItem.Number - 1 &&
                                Math.Abs(positionDataItem.Distance - lastPositionDataItem.Distance) <= RcPrecisionConfusion &&
                                Math.Abs(positionDataItem.AngleDeg - lastPositionDataItem.AngleDeg) <= RcPrecisionConfusion &&
                                Math.Abs(positionDataItem.Height - lastPositionDataItem.Height) <= RcPrecisionConfusion)
                            {
                                positionDataItemList.RemoveAt(count - 1);
                            }
                        }

                        // The new item is added whether or not the previous one was dropped.
                        positionDataItemList.Add(positionDataItem);
                    }
                    if (baseLine3D.isDrawEndPointSidePositionNumberAtSkymap)
                    {
                        var number = baseLine3D.endPointSidePositionNumber;
                        var baseLinePoint = baseLine3D.line.EndPoint;
                        var baseLineHeight = baseLine3D.endPointHeight;
                        var positionDataItem = CreatePositionDataItem(dueNorthDeg, samplingPoint, hemisphereRadius, number, baseLinePoint, baseLineHeight);
                        // A null end-side result is simply not listed.
                        if (positionDataItem != null)
                        {
                            positionDataItemList.Add(positionDataItem);
                        }
                    }
                }
            }

            int positionDataItemListCount2 = positionDataItemList.Count();
            if (positionDataItemListCount2 > 1)
            {
                var firstPositionDataItem = positionDataItemList.First();
                var lastPositionDataItem = positionDataItemList.Last();
                // When the first and last items share distance, bearing and height, the outline
                // has closed back on its start point. The trailing duplicate is removed, but only
                // when there are at least two items.
                if (Math.Abs(firstPositionDataItem.Distance - lastPositionDataItem.Distance) <= RcPrecisionConfusion &&
                    Math.Abs(firstPositionDataItem.AngleDeg - lastPositionDataItem.AngleDeg) <= RcPrecisionConfusion &&
                    Math.Abs(firstPositionDataItem.Height - lastPositionDataItem.Height) <= RcPrecisionConfusion)
                {
                    positionDataItemList.RemoveAt(positionDataItemListCount2 - 1);
                }
            }

            return positionDataItemList;
        }

        /// <summary>
        /// 天空図上での位置情報作成
        /// </summary>
        /// <param name="dueNorthDeg"></param>
        /// <param name="samplingPoint"></param>
        /// <param name="hemisphereRadius"></param>
        /// <param name="number"></param>
        /// <param name="baseLinePoint"></param>
        /// <param name="baseLineHeight"></param>
        /// <returns></returns>
        private PositionDataItem CreatePositionDataItem(
            double dueNorthDeg,
            Point2d samplingPoint,
            double hemisphereRadius,
            int number,
            Point2d baseLinePoint,
            double baseLineHeight)
        {
            // 射影上の距離
            double dist2D;
            // 方位角
            double angle;
            // dist2D receives the distance on the projection and angle the bearing. A false result
            // means no item is made and null is returned.
            if (!GetOrthographicProjectionDistanceAndAngle(
                samplingPoint,
                hemisphereRadius,
                baseLinePoint,
                baseLineHeight,
                out dist2D,
                out angle))
            {
                return null;
            }

            // The plan distance from the sampling point and the point's height are both divided by
            // 1000 for the metre columns of the table.
            double dist = app.Geometry.GetDistance(samplingPoint, baseLinePoint) / 1000.0;
            double height = baseLineHeight / 1000.0;
            // drc is the projected distance as a fraction of the sky map radius, and acos turns it
            // into the elevation angle. With R 100 and dist2D 50, drc is 0.5 and the angle is 60°;
            // dist2D equal to R gives 0°, and 0 gives 90°.
            double drc = dist2D / hemisphereRadius;
            double angleDegH = app.Geometry.RadianToDegree(Math.Acos(drc));
            // The item holds the number, the scaled distance and height, the bearing as returned,
            // the elevation angle and the projected distance itself, which equals R*cos(h) for
            // that angle.
            return new PositionDataItem(number, dist, height, angle, angleDegH, dist2D);
        }

        /// <summary>
        /// 天空図上に文字列を作成
        /// </summary>
        /// <param name="shapes"></param>
        /// <param name="str"></param>
        /// <param name="locatePoint"></param>
        /// <param name="angle"></param>
        /// <param name="textHeight"></param>
        /// <param name="lineSpacing"></param>
        /// <param name="alignment"></param>
        /// <param name="colorNumber"></param>
        /// <param name="doc"></param>
        /// <param name="currentLayer"></param>
        /// <returns></returns>
        private TextShape AddTextShape(
            List<Shape> shapes,
            string str,
            Point2d locatePoint,
            double angle,
            double textHeight,
            double lineSpacing,
            Alignment alignment,
            int colorNumber,
            Document doc,
            Layer currentLayer)
        {
            // The text is created at locatePoint with the given angle; every caller in this file
            // passes 0.
            var textShape = app.ShapeFactory.CreateText(str, locatePoint, angle);
            // The document's text settings are copied first, and then font height, horizontal
            // direction, line spacing and alignment overwrite them.
            doc.TextSettings.CopyToShape(textShape);
            textShape.FontHeight = textHeight;
            textShape.DirectionVertical = false;
            textShape.LineSpacing = lineSpacing;
            textShape.Alignment = alignment;
            // A negative colour number keeps the colour copied from the document settings.
            if (colorNumber >= 0)
            {
                textShape.ColorNumber = colorNumber;
            }
            textShape.Layer = currentLayer;
            // The shape is appended to the caller's list and also returned, so callers can read
            // its bounding box or Point to place later text.
            shapes.Add(textShape);

            return textShape;
        }
    }
}
