/*
 * Builds an equal-time shadow diagram for the active drawing and handles the docking bar buttons
 * around it. A shadow button sets a duration, and DrawShadowDrawing checks true north, the site
 * data and the height text shapes. It then picks a sample area and grid pitch and builds shadow
 * quadrilaterals for every time step between the start and end solar times. Each grid point is
 * tested against those quadrilaterals and the base-line polygons; the flags are moved onto a grid
 * of cell corners, and the resulting shapes are added as one group in one undo unit. The pitch
 * shown afterwards gates the pitch command, and in range mode the range rectangle replaces the
 * automatic sample area.
 */
using RootPro.RootProCAD;
using RootPro.RootProCAD.Geometry;
using RootPro.RootProCAD.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZalmeRex
{
    public partial class DockingBarUserControl : UserControl
    {
        /// <summary>
        /// Returns the horizontal lines first, then the vertical ones, as shapes not yet added to
        /// any drawing. frameType 3 or 4 adds a top strip and 2 or 4 a left strip, each 0.15 of the
        /// cell height; other values give a plain row of locateSize cells. circleCenterPoint lands
        /// in the middle of the first cell: with circleRadius 10, cellHeight is 33, each strip is
        /// 4.95 and the centre lies 4.95 + 4 + 10 = 18.95 below the top edge.
        /// </summary>
        private List<Shape> CreateFrameShapes(Drawing drawing, Point2d frameLTPoint, double circleRadius, double cellWidth, int frameType, int locateSize, out Point2d circleCenterPoint)
        {
            List<Shape> shapeList = new List<Shape>();
            double cellHeight = circleRadius * 2.0 * 1.65;

            double upperH = 0.0;
            bool addUpperH = false;
            if (frameType == 3 ||
                frameType == 4)
            {
                upperH = cellHeight * 0.15;
                addUpperH = true;
            }
            double leftW = 0.0;
            bool addLeftW = false;
            if (frameType == 2 ||
                frameType == 4)
            {
                leftW = cellHeight * 0.15;
                addLeftW = true;
            }

            double circleMargin = circleRadius * 2.0 * 0.2;
            double yMoveH = upperH + circleMargin + circleRadius;

            double xMoveW = leftW + cellWidth * 0.5;

            circleCenterPoint = new Point2d(frameLTPoint.X + xMoveW, frameLTPoint.Y - yMoveH);

            Document doc = drawing.Document;
            Layer currentLayer = doc.LayerTable.CurrentLayer;

            // With a top strip there are three horizontal lines: the top edge, the strip's lower
            // edge and the bottom edge.
            int hLineNumber = addUpperH ? 3 : 2;
            double hX1 = frameLTPoint.X;
            double hX2 = frameLTPoint.X + leftW + cellWidth * locateSize;
            for (int h = 0; h < hLineNumber; h++)
            {
                double hY = frameLTPoint.Y - h * cellHeight;
                if (addUpperH && h >= 1)
                {
                    hY += (cellHeight - upperH);
                }
                Point2d hp1 = new Point2d(hX1, hY);
                Point2d hp2 = new Point2d(hX2, hY);
                LineShape line = app.ShapeFactory.CreateLine(hp1, hp2);
                doc.BasicShapeSettings.CopyToShape(line);
                line.Layer = currentLayer;
                // A negative colour or width number in the settings keeps the value copied from
                // the document's basic shape settings.
                if (customSettings.frameLineColorNumber >= 0)
                {
                    line.ColorNumber = this.customSettings.frameLineColorNumber;
                }
                line.LinetypeNumber = 1;
                if (customSettings.frameLinewidthNumber >= 0)
                {
                    line.LinewidthNumber = this.customSettings.frameLinewidthNumber;
                }
                shapeList.Add(line);
            }

            double vY1 = frameLTPoint.Y;
            // Vertical lines cross both the strip and the cell row, ending at the same bottom edge
            // as the last horizontal line.
            double vY2 = frameLTPoint.Y - upperH - cellHeight;
            // locateSize cells need locateSize + 1 dividers, plus one more for the left strip.
            int vLineNumber = addLeftW ? locateSize + 2 : locateSize + 1;
            for (int v = 0; v < vLineNumber; v++)
            {
                double vX = frameLTPoint.X + v * cellWidth;
                if (addLeftW && v > 0)
                {
                    vX -= (cellWidth - leftW);
                }
                Point2d vp1 = new Point2d(vX, vY1);
                Point2d vp2 = new Point2d(vX, vY2);
                LineShape line = app.ShapeFactory.CreateLine(vp1, vp2);
                doc.BasicShapeSettings.CopyToShape(line);
                line.Layer = currentLayer;
                if (customSettings.frameLineColorNumber >= 0)
                {
                    line.ColorNumber = this.customSettings.frameLineColorNumber;
                }
                line.LinetypeNumber = 1;
                if (customSettings.frameLinewidthNumber >= 0)
                {
                    line.LinewidthNumber = this.customSettings.frameLinewidthNumber;
                }
                shapeList.Add(line);
            }

            return shapeList;
        }

        /// <summary>
        /// Reselecting the long option after relabelling keeps a valid choice for the new mode; the
        /// label pairs match the spans DrawShadowDrawing uses, 10 s and 4 s in range mode and 60 s
        /// and 10 s otherwise.
        /// </summary>
        private void RangeCalculationCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateCalculationSpanButton();
            this.calculationSpanLongRadioButtonA.Checked = true;
        }

        private void UpdateCalculationSpanButton()
        {
            if (this.rangeCalculationCheckBox.Checked)
            {
                this.calculationSpanLongRadioButtonA.Text = "10秒間隔";
                this.calculationSpanShortRadioButtonA.Text = "4秒間隔";
            }
            else
            {
                this.calculationSpanLongRadioButtonA.Text = "1分間隔";
                this.calculationSpanShortRadioButtonA.Text = "10秒間隔";
            }
        }

        /// <summary>
        /// A paper layout is refused. DueNorthSearch must return 1, meaning exactly one true north.
        /// The codes 0 and -1 each show a message, and any other value returns silently.
        /// </summary>
        private void DrawRangeButton_Click(object sender, EventArgs e)
        {
            app.CommandManager.CancelCurrentCommand();
            Document document = app.ActiveDocument;
            if (document.CurrentLayout.Drawing is Paper)
            {
                MessageBox.Show("カレントのレイアウトが用紙になっています。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            double dueNorthDeg = 0.0;
            int dueNorthSearchRet = DueNorthSearch(document, out dueNorthDeg);
            if (dueNorthSearchRet != 1)
            {
                if (dueNorthSearchRet == 0)
                {
                    MessageBox.Show("真北が設定されていません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else if (dueNorthSearchRet == -1)
                {
                    MessageBox.Show("真北が図面中に複数あります。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                return;
            }

            // The angle is stored in the field before ExecuteCommand, so it already holds this
            // drawing's true north when the command starts.
            dueNorthDegForDrawRangeCommand = dueNorthDeg;
            app.CommandManager.ExecuteCommand(ShadowDrawingDrawRangeCommandName);
        }

        /// <summary>
        /// Removes the rectangle found by FindCalcRange. Nothing happens when there is none, and
        /// removal is refused when its drawing or its layer is neither current nor editable.
        /// </summary>
        private void DeleteRangeButton_Click(object sender, EventArgs e)
        {
            Document doc = app.ActiveDocument;

            PolylineShape calcRange = FindCalcRange();
            Drawing drawing = null;
            if (calcRange != null)
            {
                drawing = calcRange.Drawing;
                if ((drawing.IsCurrent == false && drawing.Editable == false) ||
                   (calcRange.Layer.IsCurrent == false && calcRange.Layer.Editable == false))
                {
                    MessageBox.Show("編集できない部分図かレイヤに既に「範囲」があります。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }
            else
            {
                return;
            }

            // Wrapping the removal in an undo unit lets one undo restore the rectangle.
            doc.UndoManager.BeginUndoUnit();

            if (calcRange != null)
            {
                drawing.Shapes.Remove(calcRange);
            }

            doc.UndoManager.EndUndoUnit();
        }

        /// <summary>
        /// Each shadow button passes its number times 6 as minutes: 20 gives 120 minutes, which
        /// DrawShadowDrawing turns into a required shadow time of 2.0 hours.
        /// </summary>
        private void ShadowDrawing20Button_Click(object sender, EventArgs e)
        {
            app.CommandManager.CancelCurrentCommand();
            DrawShadowDrawing(20.0f * 6.0f);
        }

        private void ShadowDrawing25Button_Click(object sender, EventArgs e)
        {
            app.CommandManager.CancelCurrentCommand();
            DrawShadowDrawing(25.0f * 6.0f);
        }

        private void ShadowDrawing30Button_Click(object sender, EventArgs e)
        {
            app.CommandManager.CancelCurrentCommand();
            DrawShadowDrawing(30.0f * 6.0f);
        }

        private void ShadowDrawing40Button_Click(object sender, EventArgs e)
        {
            app.CommandManager.CancelCurrentCommand();
            DrawShadowDrawing(40.0f * 6.0f);
        }

        private void ShadowDrawing50Button_Click(object sender, EventArgs e)
        {
            app.CommandManager.CancelCurrentCommand();
            // 50 × 6 = 300 minutes, the longest button duration at 5.0 hours.
            DrawShadowDrawing(50.0f * 6.0f);
        }

        private void shadowDrawingSpecifiedTimeButton_Click(object sender, EventArgs e)
        {
            app.CommandManager.CancelCurrentCommand();
            app.CommandManager.ExecuteCommand(ShadowDrawingSpecifyTimeBCommandName);
        }

        /// <summary>
        /// pitchTextBox is cleared at the start of DrawShadowDrawing and filled only at its end, so
        /// an empty box means no diagram has been completed since the last attempt, and the pitch
        /// command is refused.
        /// </summary>
        private void pitchButton_Click(object sender, EventArgs e)
        {
            app.CommandManager.CancelCurrentCommand();
            if (this.pitchTextBox.Text == "")
            {
                MessageBox.Show("等時間日影図を作成した後に実行できます。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            app.CommandManager.ExecuteCommand(ShadowDrawingPitchCommandName);
        }

        /// <summary>
        /// minutes is the required shadow duration. Each failed check returns early, either after
        /// its own message or after one shown by the helper; the shapes are added only in the undo
        /// unit near the end.
        /// </summary>
        private void DrawShadowDrawing(float minutes)
        {
            // Clearing the box and repainting it at once marks the previous pitch as stale during
            // the long calculation; if any check fails, the box stays empty.
            this.pitchTextBox.Text = "";
            this.pitchTextBox.Update();

            Cursor.Current = Cursors.WaitCursor;
            Document document = app.ActiveDocument;
            Drawing drawing = document.CurrentDrawing;

            if (!CheckDocument(document, true))
            {
                return;
            }

            double latitudeDeg = 0.0;
            double declinationDeg = 0.0;
            double locationHeight = 0.0;
            double dueNorthDeg = 0.0;
            int dueNorthSearchRet = DueNorthSearch(document, out dueNorthDeg);
            if (dueNorthSearchRet != 1)
            {
                if (dueNorthSearchRet == 0)
                {
                    MessageBox.Show("真北が設定されていません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else if (dueNorthSearchRet == -1)
                {
                    MessageBox.Show("真北が図面中に複数あります。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                return;
            }
            if (GetShadowBaseData(out latitudeDeg, out declinationDeg, out locationHeight) == false)
            {
                return;
            }

            List<TextShape> heightTextShapeList = new List<TextShape>();
            // ChkHeightTextShapeList also yields the greatest height, which later widens the
            // automatic sample area.
            int heightTextCount = GetWithAttributesTextShapeList(document, attributesValueZ, heightTextShapeList);
            double maxHeightValue = 0.0;
            if (heightTextCount == 0)
            {
                MessageBox.Show("高さの設定された線がありません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            else
            {
                if (!ChkHeightTextShapeList(heightTextShapeList, out maxHeightValue))
                {
                    MessageBox.Show("高さのデータまたは測定面の高さが正しくありません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }

            if (CheckLayout(document, heightTextShapeList) == false)
            {
                return;
            }

            double calcRangeWidth = 1000.0;
            double calcRangeHeight = 1000.0;
            Point2d calcRangeOriginPoint = new Point2d();
            // Sample spacing in seconds: range mode offers 10 s or 4 s and normal mode 60 s or 10
            // s; with neither radio button checked it stays 60 s.
            int calcSpanForShadowDrawingInSeconds = 60;
            if (this.rangeCalculationCheckBox.Checked == true)
            {
                if (this.calculationSpanLongRadioButtonA.Checked)
                {
                    calcSpanForShadowDrawingInSeconds = 10;
                }
                else if (this.calculationSpanShortRadioButtonA.Checked)
                {
                    calcSpanForShadowDrawingInSeconds = 4;
                }
                // In range mode the user's rectangle fixes the sample area; on failure
                // GetCalcRangeData has already shown its message.
                if (GetCalcRangeData(dueNorthDeg, out calcRangeWidth, out calcRangeHeight, out calcRangeOriginPoint) == false)
                {
                    return;
                }
            }
            else
            {
                if (this.calculationSpanLongRadioButtonA.Checked)
                {
                    calcSpanForShadowDrawingInSeconds = 60;
                }
                else if (this.calculationSpanShortRadioButtonA.Checked)
                {
                    calcSpanForShadowDrawingInSeconds = 10;
                }
            }

            List<List< BaseLine>> baseLinesList = GetHeightBaseLineShapeList(document, heightTextShapeList);
            // An empty base-line list ends the command here without a message of its own.
            if (baseLinesList.Count == 0)
            {
                return;
            }

            List<BaseLinePolygon> allBaseLinesPolygonList = new List<BaseLinePolygon>();
            // Polygons from every group are pooled, so each time step below produces
            // quadrilaterals for all of them together.
            foreach (List<BaseLine> baseLines in baseLinesList)
            {
                List<BaseLinePolygon> _baseLinesPolygonList =
                     GetBaseLinesPolygonList(document, locationHeight, baseLines);
                if (_baseLinesPolygonList.Count > 0)
                {
                    allBaseLinesPolygonList.AddRange(_baseLinesPolygonList);
                }
            }

            Point2d linesBoxCenterPoint = GetLinesBoxCenterPoint(baseLinesList);
            // The box is measured after turning the lines by −dueNorthDeg about their centre, the
            // same angle by which the sample grid is turned.
            BndBox linesBndBox = GetRotateLinesBndBox(baseLinesList,
                linesBoxCenterPoint, -dueNorthDeg);

            double latitudeRad = latitudeDeg * Math.PI / 180.0;
            double declinationRad = declinationDeg * Math.PI / 180.0;

            // For example, 150 minutes gives 2.5 hours, used both as the threshold and as the
            // frameText "2.5".
            double shadowTime = minutes / 60.0;

            // The solar time window runs from 8 to 16, or from 9 to 15 when the combo box's second
            // entry is selected.
            double startSolarTime = 8.0;
            double endSolarTime = 16.0;
            if (this.timeRangeComboBox.SelectedIndex == 1)
            {
                startSolarTime = 9.0;
                endSolarTime = 15.0;
            }

            // An A2 sheet at 1:200 gives a reference area of 84000 × 118800 drawing units. This is
            // the largest automatic sample area and the size at which the grid pitch is 660.
            double referenceScale = 1.0 / 200.0;
            double a2w = 420.0 / referenceScale;
            double a2h = 594.0 / referenceScale;
            double referenceGridPitch = 660.0; // デフォルトの値
            // Taller buildings widen the assumed shade reach: a maximum height of 400 gives a
            // factor of 5.0.
            double shadowMargin = maxHeightValue / 100.0 + 1.0; 
            // Normal mode samples three times the box width and four times its height, scaled by
            // the margin: a 20 × 30 box with maximum height 50 (margin 1.5) becomes 90 × 180.
            double widenedWidth = linesBndBox.GetWidth() * 3.0 * shadowMargin;
            double widenedHeight = linesBndBox.GetHeight() * 4.0 * shadowMargin;

            double useAreaWidth = a2w;
            double useAreaHeight = a2h;
            Point2d useOriginPoint = new Point2d();
            if (this.rangeCalculationCheckBox.Checked == true)
            {
                useAreaWidth = calcRangeWidth;
                useAreaHeight = calcRangeHeight;
                useOriginPoint = calcRangeOriginPoint;
            }
            else
            {
                useAreaWidth = Math.Min(widenedWidth, a2w);
                useAreaHeight = Math.Min(widenedHeight, a2h);
                // The area is centred across the box's centre, and its origin sits on the box's
                // lower edge in the turned frame; RotatePoint then carries that origin back into
                // drawing coordinates about the same centre.
                useOriginPoint = new Point2d(
                    linesBoxCenterPoint.X - useAreaWidth * 0.5, linesBoxCenterPoint.Y - linesBndBox.GetHeight() * 0.5);
                useOriginPoint = app.Geometry.RotatePoint(useOriginPoint, linesBoxCenterPoint, dueNorthDeg);
            }

            // The pitch scales with the area's larger side: a largest side of 5940 gives 660 ×
            // 5940 / 118800 = 33.
            double gridPitch = referenceGridPitch * Math.Max(useAreaWidth, useAreaHeight) / Math.Max(a2w, a2h);
            // When the active view shows a paper, the pitch is rescaled from the 1:200 reference
            // by the layout's ScaleX.
            if (app.ActiveTabView is DrawingView dv && dv.Drawing is Paper)
            {
                double sx = document.CurrentLayout.ScaleX;
                gridPitch = gridPitch * referenceScale / sx;
            }

            // Rounding to two decimals of a thousandth snaps the pitch to a multiple of 10: 33
            // becomes 0.033, then 0.03, then 30.
            gridPitch = gridPitch / 1000.0;
            gridPitch = Math.Round(gridPitch, 2, MidpointRounding.AwayFromZero);
            gridPitch = gridPitch * 1000.0;
            // Clamping after rounding keeps the settings' bounds exact even when they are not
            // multiples of 10.
            gridPitch = Math.Min(gridPitch, customSettings.maxGridPitch);
            gridPitch = Math.Max(gridPitch, customSettings.minGridPitch);

            // The counts include both ends: a height of 5940 at pitch 30 gives 198 + 1 = 199 rows.
            int vCountForShadowArea = (int)(useAreaHeight / gridPitch) + 1;
            int hCountForShadowArea = (int)(useAreaWidth / gridPitch) + 1;
            Grid shadowCellCenterPointGrid = new Grid(app, useOriginPoint,
                vCountForShadowArea, hCountForShadowArea, gridPitch, dueNorthDeg);

            // There is one ShadowData per time step. shadowQuadsList keeps the same order, and the
            // run detection in CreatePinpointShadowAreaInfo depends on that order.
            List<ShadowData> shadowDataList = GetShadowDataList(latitudeRad, declinationRad, calcSpanForShadowDrawingInSeconds, startSolarTime, endSolarTime);
            List<List<Quadrilateral>> shadowQuadsList = new List<List<Quadrilateral>>(shadowDataList.Count);

            for (int j = 0; j < shadowDataList.Count; j++)
            {
                ShadowData sd = shadowDataList[j];
                double solarTime = sd.solarTime;
                double xMagnification = sd.xMagnification;
                double yMagnification = sd.yMagnification;

                List<Quadrilateral> _quadList = new List<Quadrilateral>(allBaseLinesPolygonList.Count);
                foreach (BaseLinePolygon bp in allBaseLinesPolygonList)
                {
                    _quadList.AddRange(
                        GetQuadrilateralList(document, bp, heightTextShapeList,
                        solarTime, xMagnification, yMagnification, locationHeight, dueNorthDeg));
                }
                shadowQuadsList.Add(_quadList);
            }

            // Both flags are merged into the same grid points with OR, so their order does not
            // change the result.
            SetInBaseLinesPolygonGridPointStat(shadowCellCenterPointGrid, allBaseLinesPolygonList);

            SetShadowFlgToGridPoints(shadowQuadsList, shadowCellCenterPointGrid, shadowTime);

            // The diagram is drawn on cell corners rather than cell centres, and
            // MakeShadowAreaGrid makes that move.
            Grid shadowGrid = MakeShadowAreaGrid(shadowCellCenterPointGrid);

            // With createFrame false, the added shapes are always grouped below.
            bool createFrame = false;
            string frameText = shadowTime.ToString("F1");
            List<Shape> shadowShapeList = CreateShadowAreaShapes(shadowGrid, createFrame, frameText, linesBoxCenterPoint);

            // All shapes go onto the current layer and into one draw group inside one undo unit,
            // so a single undo removes the whole diagram.
            document.UndoManager.BeginUndoUnit();
            Drawing currentDrawing = document.CurrentDrawing;
            ArrayList addedShapes = new ArrayList();
            for (int n = 0; n < shadowShapeList.Count; n++)
            {
                Shape s = shadowShapeList[n];
                Layer currentLayer = document.LayerTable.CurrentLayer;
                s.Layer = currentLayer;
                Shape added = currentDrawing.Shapes.Add(s);
                addedShapes.Add(added);
            }
            if (addedShapes.Count > 0)
            {
                if (createFrame == false)
                {
                    currentDrawing.Shapes.AddDrawGroup((Shape[])addedShapes.ToArray(typeof(Shape)), false);
                }
            }
            document.UndoManager.EndUndoUnit();

            // The pitch is shown in thousands of drawing units, so 30 appears as 0.03; filling the
            // box is what lets the pitch command run.
            double pitch = gridPitch / 1000.0;
            this.pitchTextBox.Text = pitch.ToString();
        }

        /// <summary>
        /// Returns the range's lower-left corner, width and height measured in a frame turned by
        /// −dueNorthDeg, with the corner carried back into drawing coordinates. When false is
        /// returned, the outputs keep 1000, 1000 and a default point.
        /// </summary>
        private bool GetCalcRangeData(double dueNorthDeg,
            out double calcRangeWidth, out double calcRangeHeight,
            out Point2d calcRangeOriginPoint)
        {
            calcRangeWidth = 1000.0;
            calcRangeHeight = 1000.0;
            calcRangeOriginPoint = new Point2d();

            PolylineShape calcRange = FindCalcRange();

            if (calcRange == null)
            {
                MessageBox.Show("範囲が見つかりません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            Point2d[] rectPoints = calcRange.Points;

            // The first edge passes if it matches dueNorthDeg + 90, directly or after a turn of
            // 90, 180 or 270 degrees. Any rectangle whose edges run along or across that direction
            // qualifies, whichever corner it starts from.
            double dueNorthRad = app.Geometry.DegreeToRadian(dueNorthDeg + 90.0);
            dueNorthRad = app.Geometry.WrapAngleTo2PI(dueNorthRad);

            LineShape line1 = app.ShapeFactory.CreateLine(rectPoints[0], rectPoints[1]);

            double line1Apa1 = app.Geometry.DegreeToRadian(line1.Angle);
            line1Apa1 = app.Geometry.WrapAngleTo2PI(line1Apa1);

            double line1Apa2 = app.Geometry.DegreeToRadian(line1.Angle + 90.0);
            line1Apa2 = app.Geometry.WrapAngleTo2PI(line1Apa2);

            double line1Apa3 = app.Geometry.DegreeToRadian(line1.Angle + 180.0);
            line1Apa3 = app.Geometry.WrapAngleTo2PI(line1Apa3);

            double line1Apa4 = app.Geometry.DegreeToRadian(line1.Angle + 270.0);
            line1Apa4 = app.Geometry.WrapAngleTo2PI(line1Apa4);

            bool isDueNorthRad_Apa1_Equals = app.Geometry.IsRadianEquals(dueNorthRad, line1Apa1);
            bool isDueNorthRad_Apa2_Equals = app.Geometry.IsRadianEquals(dueNorthRad, line1Apa2);
            bool isDueNorthRad_Apa3_Equals = app.Geometry.IsRadianEquals(dueNorthRad, line1Apa3);
            bool isDueNorthRad_Apa4_Equals = app.Geometry.IsRadianEquals(dueNorthRad, line1Apa4);

            if (!isDueNorthRad_Apa1_Equals && !isDueNorthRad_Apa2_Equals && !isDueNorthRad_Apa3_Equals && !isDueNorthRad_Apa4_Equals)
            {
                MessageBox.Show("範囲の傾きが真北の方向と一致していません。作成しなおしてください。",
                    AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            // Points 0 and 2 are taken as opposite corners, so their midpoint is the centre.
            // Turning every point by −dueNorthDeg about it gives an axis-aligned copy whose corner
            // and sizes can be read directly.
            Point2d standardRotateCenterPoint = CenterPoint(rectPoints[0], rectPoints[2]);
            int ptsNum = rectPoints.Length;
            Point2d[] _pts = new Point2d[ptsNum];
            for (int j = 0; j < ptsNum; j++)
            {
                _pts[j] = app.Geometry.RotatePoint(rectPoints[j], standardRotateCenterPoint, -dueNorthDeg);
            }
            PolylineShape tempPLT = app.ShapeFactory.CreatePolyline(_pts);
            Point2d? tempRectP1 = tempPLT.GetRectanglePoint(Alignment.BottomLeft);
            double? tempRectW = tempPLT.GetRectangleWidth();
            double? tempRectH = tempPLT.GetRectangleHeight();
            // Width and height must each lie between miniCalcRangeSize and maxCalcRangeSize,
            // allowing RcPrecisionConfusion at both ends; the null checks come first and
            // short-circuit the rest.
            if (tempRectP1 == null
                || tempRectW == null
                 || tempRectH == null
                 || (customSettings.miniCalcRangeSize - tempRectW > this.RcPrecisionConfusion)
                 || (tempRectW - customSettings.maxCalcRangeSize > this.RcPrecisionConfusion)
                 || (customSettings.miniCalcRangeSize - tempRectH > this.RcPrecisionConfusion)
                 || (tempRectH - customSettings.maxCalcRangeSize > this.RcPrecisionConfusion))
            {
                MessageBox.Show("範囲の四角形が不正です。作成しなおしてください。",
                   AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            // Only the corner is turned back, because width and height keep their lengths under
            // rotation.
            calcRangeOriginPoint = app.Geometry.RotatePoint(tempRectP1.GetValueOrDefault(), standardRotateCenterPoint, dueNorthDeg);
            calcRangeWidth = tempRectW.GetValueOrDefault();
            calcRangeHeight = tempRectH.GetValueOrDefault();
            return true;
        }

        /// <summary>
        /// Marks every grid point inside any base-line polygon with InStructure. Every point is
        /// tested against every polygon, so the cost grows with polygons × rows × columns.
        /// </summary>
        private void SetInBaseLinesPolygonGridPointStat(Grid grid, List<BaseLinePolygon> baseLinesPolygonList)
        {
            GridPoint[,] gps = grid.GetGridPoints();
            int vCount = grid.GetVCount();
            int hCount = grid.GetHCount();

            foreach (var bp in baseLinesPolygonList)
            {
                List<Point2d> bpPts = bp.polygonPoints;
                int n = bpPts.Count;
                // A polygon with fewer than three points has no inside and is passed over.
                if (n < 3)
                {
                    continue;
                }

                // For an open ring, a copy of the first point is appended so pps ends where it
                // starts: an open square of 4 points becomes 5.
                Point2d point1 = bpPts.First();
                Point2d point2 = bpPts.Last();
                int num = n;
                bool equals = true;
                if (!app.Geometry.IsPointEquals(point1, point2))
                {
                    num = n + 1;
                    equals = false;
                }
                Point2d[] pps = new Point2d[num];
                for (int j = 0; j < n; j++)
                {
                    pps[j] = bpPts[j];
                    if (j == n - 1 && !equals)
                    {
                        pps[j + 1] = bpPts.First();
                    }
                }

                for (int v = 0; v < vCount; v++)
                {
                    for (int h = 0; h < hCount; h++)
                    {
                        if (IsPointInPolygon(gps[v, h].point, pps))
                        {
                            gps[v, h].shadowStatus |= GridPointStatus.InStructure;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An even-odd test with a ray cast toward +Y: each edge whose x span holds p and which
        /// lies above p flips the result. For the unit square and p = (0.5, 0.5), only the top edge
        /// counts, so the result is true.
        /// </summary>
        private bool IsPointInPolygon(Point2d p, Point2d[] polyPoints)
        {
            int n = polyPoints.Length;
            bool inside = false;
            Point2d p1;
            Point2d p2;
            Point2d pointPrev = polyPoints[n - 1];
            for (var i = 0; i < n; i++)
            {
                Point2d pointNext = polyPoints[i];
                // Ordering each edge so that p1.X ≤ p2.X lets one test handle edges in either
                // direction.
                if (pointNext.X > pointPrev.X)
                {
                    p1 = pointPrev;
                    p2 = pointNext;
                }
                else
                {
                    p1 = pointNext;
                    p2 = pointPrev;
                }
                // The half-open span p1.X < p.X ≤ p2.X counts a shared vertex once and never
                // counts a vertical edge. The cross-multiplied form checks that p lies below the
                // edge without dividing by its width.
                if (((p1.X < p.X) == (p.X <= p2.X))
                    && ((p.Y - p1.Y) * (p2.X - p1.X) < (p2.Y - p1.Y) * (p.X - p1.X)))
                {
                    inside = !inside;
                }
                pointPrev = pointNext;
            }
            return inside;
        }

        /// <summary>
        /// Flags a grid point MoreThanATimeShadow when its total shadow time reaches the threshold;
        /// equal time counts. shadowTime is in hours and is converted to seconds once, before the
        /// loop.
        /// </summary>
        private void SetShadowFlgToGridPoints(List<List<Quadrilateral>> shadowQuadsList, Grid grid, double shadowTime)
        {
            int vCount = grid.GetVCount();
            int hCount = grid.GetHCount();

            GridPoint[,] gps = grid.GetGridPoints();

            int shadowTimeSeconds = ShadowTimes.RoundShadowTimeToSeconds(shadowTime);

            for (int v = 0; v < vCount; v++)
            {
                for (int h = 0; h < hCount; h++)
                {
                    PinpointShadowAreaInfo pinpointShadowAreaInfo =
                    CreatePinpointShadowAreaInfo(shadowQuadsList, "0", gps[v, h].point);
                    // Only the total from this info object is used here.
                    int shadowTotalSeconds = pinpointShadowAreaInfo.GetTotalShadowTimesSeconds();
                    if (shadowTotalSeconds >= shadowTimeSeconds)
                    {
                        gps[v, h].shadowStatus |= GridPointStatus.MoreThanATimeShadow;
                    }
                }
            }
        }

        /// <summary>
        /// Consecutive shaded steps form a run that starts at the first hit's solar time and ends
        /// at the last hit's, and a miss closes the run. A run is kept only if it ends later than
        /// it starts, so a single shaded step adds nothing. Hits at 8.0, 8.0167 and 8.0333 followed
        /// by a miss give one run from 8.0 to 8.0333.
        /// </summary>
        private PinpointShadowAreaInfo CreatePinpointShadowAreaInfo(List<List<Quadrilateral>> shadowQuadsList, string numberText, Point2d point)
        {
            PinpointShadowAreaInfo info = new PinpointShadowAreaInfo(numberText);

            double latestHitSolarTime = 0;
            double firstHitSolarTime = 0;
            bool valid = false;
            for (int i = 0, n = shadowQuadsList.Count; i < n; i++)
            {
                List<Quadrilateral> shadowQuads = shadowQuadsList[i];
                double currentHitSolarTime;
                if (IsPointInShadowQuads(shadowQuads, point, out currentHitSolarTime))
                {
                    if (!valid)
                    {
                        valid = true;
                        firstHitSolarTime = currentHitSolarTime;
                    }
                    latestHitSolarTime = currentHitSolarTime;
                }
                else
                {
                    if (valid)
                    {
                        if (latestHitSolarTime > firstHitSolarTime)
                        {
                            ShadowTimes st = new ShadowTimes(firstHitSolarTime, latestHitSolarTime);
                            info.AddShadowTimes(st);
                        }
                    }
                    valid = false;
                }
            }
            // A run still open after the last step is closed here.
            if (valid)
            {
                if (latestHitSolarTime > firstHitSolarTime)
                {
                    ShadowTimes st = new ShadowTimes(firstHitSolarTime, latestHitSolarTime);
                    info.AddShadowTimes(st);
                }
            }
            return info;
        }

        /// <summary>
        /// Returns the solar time of the first quadrilateral that holds the point. Each list is
        /// built for a single time step in DrawShadowDrawing, so stopping at the first hit loses
        /// nothing.
        /// </summary>
        private bool IsPointInShadowQuads(List<Quadrilateral> shadowQuads, Point2d point, out double hitSolarTime)
        {
            hitSolarTime = 0.0;
            for (int i = 0, n = shadowQuads.Count; i < n; i++)
            {
                Quadrilateral q = shadowQuads[i];
                if (IsPointInPolygon(point, q.GetPoints()))
                {
                    hitSolarTime = q.solarTime;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a grid of cell corners that carries the centre grid's flags, keeping its pitch
        /// and rotation.
        /// </summary>
        private Grid MakeShadowAreaGrid(Grid shadowCellCenterPointGrid)
        {
            int vCount = shadowCellCenterPointGrid.GetVCount();
            int hCount = shadowCellCenterPointGrid.GetHCount();

            double pitch = shadowCellCenterPointGrid.GetPitch();
            Point2d o = shadowCellCenterPointGrid.GetOriginPoint();
            GridPoint[,] cellCenterPoints = shadowCellCenterPointGrid.GetGridPoints();

            int newVCount = vCount + 1;
            int newHCount = hCount + 1;
            double newPitch = pitch;
            // Grid points of the new grid sit on cell corners: the origin moves half a pitch back
            // on both grid axes and each count grows by one, so cell (v, h) of the centre grid has
            // corners (v, h), (v+1, h), (v+1, h+1), (v, h+1). With 3 x 4 centres this gives 4 x 5
            // corners.
            double newRotateAngle = shadowCellCenterPointGrid.GetRotateAngle();
            Point2d newOriginPoint = GetRotatePoint(new Point2d(o.X - pitch * 0.5, o.Y - pitch * 0.5), o, ToRadian(newRotateAngle));

            Grid newShadowGrid = new Grid(app, newOriginPoint, newVCount, newHCount, newPitch, newRotateAngle);

            // Each centre's flags spread to the four corners of its cell by OR, so a corner shared
            // by neighbouring cells holds the flags of any of them.
            for (int v = 0; v < vCount; v++)
            {
                for (int h = 0; h < hCount; h++)
                {
                    GridPointStatus ccpv = cellCenterPoints[v, h].shadowStatus;
                    if ((ccpv & GridPointStatus.MoreThanATimeShadow) == GridPointStatus.MoreThanATimeShadow)
                    {
                        AddShadowStatusTo4Points(newShadowGrid, v, h, GridPointStatus.MoreThanATimeShadow);
                    }
                    if ((ccpv & GridPointStatus.InStructure) == GridPointStatus.InStructure)
                    {
                        AddShadowStatusTo4Points(newShadowGrid, v, h, GridPointStatus.InStructure);
                    }
                }
            }

            return newShadowGrid;
        }

        /// <summary>
        /// v and h index the centre grid, and the corner grid is one larger on each axis, so v + 1
        /// and h + 1 stay in range.
        /// </summary>
        private void AddShadowStatusTo4Points(Grid shadowGrid, int v, int h, GridPointStatus gridPointStatus)
        {
            GridPoint[,] gps = shadowGrid.GetGridPoints();

            gps[v, h].shadowStatus |= gridPointStatus;
            gps[v + 1, h].shadowStatus |= gridPointStatus;
            gps[v + 1, h + 1].shadowStatus |= gridPointStatus;
            gps[v, h + 1].shadowStatus |= gridPointStatus;
        }
    }
}
