/*
 * Draws a sky map for each sampling point in two steps, driven by two command events. While the
 * user moves the mouse, CommandSkyMap_MouseMove reads the in-progress (temporary) parameter values
 * and draws a preview as a rubber band. When a parameter is confirmed,
 * CommandSkyMap_ParameterChanged reads the committed values, builds the final shapes and adds them
 * to the current drawing as one undo step. Both handlers read the draw scale, the hemisphere
 * radius and the frame mode the same way. Both lay the sky maps out in a row, one every spaceX
 * units from the frame point. The preview caches its generated shapes in rubberBandShapes and the
 * related lists, with per-point counts, and each mouse move clones and transforms those cached
 * shapes again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using RootPro.RootProCAD;
using RootPro.RootProCAD.Geometry;
using RootPro.RootProCAD.Command;

namespace ZalmeRex
{
    public partial class DockingBarUserControl : UserControl
    {
        /// <summary>
        /// Builds the preview in stages: it checks the scale, works out which point inputs exist,
        /// resolves where the tables go, then collects points and heights from the temporary items.
        /// It builds and caches template shapes once, and finally clones and places them per point.
        /// Any bad or missing input ends the handler with no preview and no message, unlike the
        /// parameter-changed handler.
        /// </summary>
        private void CommandSkyMap_MouseMove(object sender, CommandMouseMoveEventArgs e)
        {
            Command command = (Command)sender;

            bool onlySkyRate = onlySkyRateCheckBox.Checked;

            string drawScaleComboBoxText = drawScaleComboBox.Text;
            double drawScale = 1.0;
            // The scale must parse and lie in (0, 1000]; for example "0", "-1", "1500" or "abc"
            // skip this mouse move, while "1000" is accepted.
            if (double.TryParse(drawScaleComboBoxText, out drawScale) == false
                || drawScale <= 0.0 || drawScale > 1000.0)
            {
                return;
            }

            // The current drawing is passed to the shape builders, which create shapes for it.
            Document doc = app.ActiveDocument;
            Drawing drawing = doc.CurrentDrawing;
			
            // 番号付きのパラメータグループIndexを特定する
			var withNumberGroupIndex = 0;
			var drawPositionNumberText = false;
			// When the numbering-mode list parameter exists, the command has two parameter groups
			// and the point inputs are in the second one, at index 1. List index 1 of this
			// parameter (する) draws the position numbers on the plan, passed on as drawPositionNumberText.
			ListParameterItem withNumberModeListParameterItem = (ListParameterItem)command.GetParameterItemByID(withNumberModeParameterId);
			if (withNumberModeListParameterItem != null)
			{
				withNumberGroupIndex = 1;
				if (withNumberModeListParameterItem.SelectedIndex == 1)
                {
					drawPositionNumberText = true;
                }
			}
			
            // The current item of the group that holds the point inputs decides the branch: one
            // sampling point or a point list. If the current item is neither, both emptiness flags
            // below stay true.
            int itemID = command.ParameterGroups[withNumberGroupIndex].CurrentItem.ID;
			// selectingPI is the item the user is entering right now; the table reuse checks below
			// compare its ID.
			ParameterItem selectingPI = command.CurrentParameterItem;
			
			// False means the input has already been given. samplingPointIsEmpty follows the
			// sampling point(s) and locatePointIsEmpty follows the locate point.
			var locatePointIsEmpty = true;
			var samplingPointIsEmpty = true;
            // tableMode stays LowerLower, and both table flags stay false, unless the table block
            // further down runs.
            SkyMapTableLocateMode tableMode = SkyMapTableLocateMode.SkyMapTableLocateMode_LowerLower;
            Point2d table1FreePoint = new Point2d();
            Point2d table2FreePoint = new Point2d();
            bool table1FreeExist = false;
            bool table2FreeExist = false;

            // With a single sampling point, a preview needs at least one of the sampling point and
            // the locate point to have a value; if both are empty, nothing is drawn yet.
            if (itemID == samplingPointParameterId)
            {
                PointParameterItem pItem = (PointParameterItem)command.GetParameterItemByID(samplingPointParameterId);
                if (pItem == null)
                {
                    return;
                }

                PointParameterItem locatePointParameterItem = (PointParameterItem)command.GetParameterItemByID(locatePointParameterId);
                if (locatePointParameterItem == null)
                {
                    return;
                }

                if (pItem.IsEmpty == true && locatePointParameterItem.IsEmpty == true)
                {
                    return;
                }
                if (pItem.IsEmpty == false)
                {
                    samplingPointIsEmpty = false;
                }
                if (locatePointParameterItem.IsEmpty == false)
                {
                    locatePointIsEmpty = false;
                }
            }
            else if (itemID == samplingPointsParameterId)
            {
                // Same checks as the single-point branch, but for the point-list parameter.
                PointListParameterItem pItem = (PointListParameterItem)command.GetParameterItemByID(samplingPointsParameterId);
                if (pItem == null)
                {
                    return;
                }

                PointParameterItem locatePointParameterItem = (PointParameterItem)command.GetParameterItemByID(locatePointParameterId);
                if (locatePointParameterItem == null)
                {
                    return;
                }

                if (pItem.IsEmpty == true && locatePointParameterItem.IsEmpty == true)
                {
                    return;
                }
                if (pItem.IsEmpty == false)
                {
                    samplingPointIsEmpty = false;
                }
                if (locatePointParameterItem.IsEmpty == false)
                {
                    locatePointIsEmpty = false;
                }

                // While the locate point is still empty and the point list is not finished, only
                // the sampling point number labels are previewed. The full sky maps wait until the
                // list is complete or a locate point exists.
                if (locatePointIsEmpty == true && pItem.Complete == false)
                {
                    // 測定点が全部入力されていない
                    DrawRubberBandSamplingPointNumber(command, doc, drawScale);
                    return;
                }
            }
			
            // Tables are positioned only when the triclinic triangle option is on and the
            // sky-rate-only option is off. Otherwise table1FreeExist and table2FreeExist stay
            // false and the shape builder is told not to make tables.
            if (triclinicTriangleCheckBox.Checked == true && onlySkyRate == false)
            {
                ListParameterItem tableLocateModeListParameterItem = (ListParameterItem)command.GetParameterItemByID(tableLocateModeParameterId);
                // The locate mode is read only once some point input exists. Before that, the else
                // branch copies the table flags straight from the checkboxes.
                if (tableLocateModeListParameterItem != null && (samplingPointIsEmpty == false || locatePointIsEmpty == false))
                {
                    // The list's selected index is cast directly to the enum, so the list entries
                    // must be in the same order as SkyMapTableLocateMode.
                    tableMode = (SkyMapTableLocateMode)tableLocateModeListParameterItem.SelectedIndex;
                    if (tableMode == SkyMapTableLocateMode.SkyMapTableLocateMode_Free)
                    {
                        // 相対指定
                        if (quadratureTableCheckBox.Checked == true)
                        {
                            // reuse = true means the temporary table point is not read.
                            // table1FreeExist stays false, so this table is not placed at a free
                            // point in the preview.
                            bool reuse = false;
                            PointParameterItem table1LocatePointParameterItem = (PointParameterItem)command.GetParameterItemByID(table1LocatePointParameterId);
                            if (table1LocatePointParameterItem == null)
                            {
                                return;
                            }
                            if (positionTableCheckBox.Checked == true && locatePointIsEmpty == false)
                            {
                                PointParameterItem table2LocatePointParameterItem = (PointParameterItem)command.GetParameterItemByID(table2LocatePointParameterId);
                                // With both tables on, a fixed locate point and neither table
                                // point entered yet, the quadrature table is skipped unless the
                                // user is entering its own point right now.
                                if (table1LocatePointParameterItem.IsEmpty == true && table2LocatePointParameterItem.IsEmpty == true && selectingPI.ID != table1LocatePointParameterId)
                                {
                                    reuse = true;
                                }
                            }
                            if (table1LocatePointParameterItem.IsEmpty == true)
                            {
                                // The table is also skipped while the user is still on the
                                // sampling or locate point and no table point has been entered.
                                if (selectingPI.ID == samplingPointParameterId || selectingPI.ID == locatePointParameterId)
                                {
                                    reuse = true;
                                }
                            }
                            if (reuse == false)
                            {
                                // The temporary item follows the cursor while this point is being
                                // entered. If it is still empty, the whole preview for this move
                                // is skipped.
                                table1LocatePointParameterItem = (PointParameterItem)command.GetTemporaryParameterItemByID(table1LocatePointParameterId);
                                if (table1LocatePointParameterItem.IsEmpty == true)
                                {
                                    return;
                                }
                                table1FreePoint = table1LocatePointParameterItem.Point;
                                table1FreeExist = true;
                            }
                        }
                        // This mirrors the quadrature-table block for the position table, using
                        // the table 2 locate point and table2FreeExist.
                        if (positionTableCheckBox.Checked == true)
                        {
                            bool reuse_ = false;
                            PointParameterItem table2LocatePointParameterItem_ = (PointParameterItem)command.GetParameterItemByID(table2LocatePointParameterId);
                            if (table2LocatePointParameterItem_ == null)
                            {
                                return;
                            }
                            if (quadratureTableCheckBox.Checked == true && locatePointIsEmpty == false)
                            {
                                PointParameterItem table1LocatePointParameterItem = (PointParameterItem)command.GetParameterItemByID(table1LocatePointParameterId);
                                if (table1LocatePointParameterItem == null)
                                {
                                    return;
                                }
                                if (table1LocatePointParameterItem.IsEmpty == true && table2LocatePointParameterItem_.IsEmpty == true && selectingPI.ID != table2LocatePointParameterId)
                                {
                                    reuse_ = true;
                                }
                            }
                            if (table2LocatePointParameterItem_.IsEmpty == true)
                            {
                                if (selectingPI.ID == samplingPointParameterId || selectingPI.ID == locatePointParameterId)
                                {
                                    reuse_ = true;
                                }
                            }
                            if (reuse_ == false)
                            {
                                table2LocatePointParameterItem_ = (PointParameterItem)command.GetTemporaryParameterItemByID(table2LocatePointParameterId);
                                if (table2LocatePointParameterItem_.IsEmpty == true)
                                {
                                    return;
                                }
                                table2FreePoint = table2LocatePointParameterItem_.Point;
                                table2FreeExist = true;
                            }
                        }
                    }
                    else
                    {
                        // In the fixed (non-free) modes no extra point is needed, so each table is
                        // drawn whenever its checkbox is on.
                        table1FreeExist = quadratureTableCheckBox.Checked;
                        table2FreeExist = positionTableCheckBox.Checked;
                    }
                }
                else
                {
                    table1FreeExist = quadratureTableCheckBox.Checked;
                    table2FreeExist = positionTableCheckBox.Checked;
                }
            }

            // points and heightList stay index-aligned: heightList[i] is the height used for
            // points[i].
            List<Point2d> points = new List<Point2d>();
            List<double> heightList = null;
                
            if (itemID == samplingPointParameterId)
            {
                // The temporary item is read here so that a point still under the cursor is
                // included in the preview.
                PointParameterItem pItem = (PointParameterItem)command.GetTemporaryParameterItemByID(samplingPointParameterId);
                if (pItem == null)
                {
                    return;
                }
                if (pItem.IsEmpty == true)
                {
                    return;
                }

                Point2d p = new Point2d(pItem.Point.X, pItem.Point.Y);
                points.Add(p);

                string locationHeightText = locationHeightTextBox2.Text;
                double locationHeight = 0.0;
                // In the preview, unparseable height text falls back to 0.0 rather than stopping.
                if (double.TryParse(locationHeightText, out locationHeight) == false)
                {
                    locationHeight = 0.0;
                }

                heightList = new List<double>();
                heightList.Add(locationHeight);
            }
            else if (itemID == samplingPointsParameterId)
            {
                PointListParameterItem pItem = (PointListParameterItem)command.GetTemporaryParameterItemByID(samplingPointsParameterId);
                // Each point is copied into a new Point2d, in input order.
                int count = pItem.Points.Length;
                for (int i = 0; i < count; ++i)
                {
                    Point2d p = new Point2d(pItem.Points[i].X, pItem.Points[i].Y);
                    points.Add(p);
                }

                // A null list means the heights could not be produced; the preview is then
                // skipped.
                heightList = GetLocationHeightList(command, count, true /* 高さ未入力の場合は 0.0 を強制的に返す */);
                if (heightList == null)
                {
                    return;
                }
            }

            // The locate point anchors the frame and the row of sky maps. It is read from the
            // temporary item so it follows the cursor, and without it there is no preview.
            PointParameterItem locatePointParameterItem_ = (PointParameterItem)command.GetTemporaryParameterItemByID(locatePointParameterId);
            if (locatePointParameterItem_ == null)
            {
                return;
            }
            if (locatePointParameterItem_.IsEmpty == true)
            {
                return;
            }
            Point2d locatePoint = locatePointParameterItem_.Point;

            // Once the locate point has been entered, ClearRubberBand runs before every redraw.
            if (locatePointIsEmpty == false)
            {
                ClearRubberBand();
            }

            // In fixed modes, tablePoint is the first sampling point and tablePoint2 and
            // tablePoint3 are the locate point. In free mode the source is the origin (0,0), and
            // the targets are the free table points, or the origin when a free point was not read.
            Point2d tablePoint = points.First();
            Point2d tablePoint2 = locatePoint;
            Point2d tablePoint3 = locatePoint;
            if (tableMode == SkyMapTableLocateMode.SkyMapTableLocateMode_Free)
            {
                tablePoint = new Point2d();
                tablePoint2 = new Point2d();
                tablePoint3 = new Point2d();

                if (table1FreeExist == true)
                {
                    tablePoint2 = table1FreePoint;
                }
                if (table2FreeExist == true)
                {
                    tablePoint3 = table2FreePoint;
                }
            }

            List<Shape> shapesTable = null;		// サンプリング番号
            List<Shape> shapesTable2 = null;    // 直交格子
            List<PositionNumberShape> optionShapes = null;	// オプション(直交格子位置番号、点列数、番号付き)

            // Point i is numbered start + i; for example, a start of 5 with three points gives 5,
            // 6 and 7.
            int samplingPointNumber = decimal.ToInt32(samplingPointNumberUpDown.Value);
            int count2 = points.Count();

            // The templates are built only while the cache is empty. The per-point count lists
            // record how many shapes each point added, so the placement loop can slice the flat
            // lists: counts [12, 12] mean point 0 owns items 0..11 and point 1 owns items 12..23.
            if (rubberBandShapes == null)
            {
                // レイヤ名など毎回取得しなくても変化しないので最初だけ作る
                for (int i = 0; i < count2; ++i)
                {
                    Point2d p = points[i];
                    double h = heightList[i];
                    List<Shape> shapes = CreateShapesForSkyMapCommand(drawing, drawPositionNumberText, p, h, samplingPointNumber + i, 
                                                                      table1FreeExist,
                                                                      table2FreeExist, tableMode, tablePoint, tablePoint,
                                                                      out shapesTable, out shapesTable2, out optionShapes,
                                                                      drawScale, onlySkyRate, true);

                    // A null result from the shape builder cancels the whole command, not just the
                    // preview.
                    if (shapes == null)
                    {
                        // コマンド中止
                        app.CommandManager.CancelCurrentCommand();
                        return;
                    }

                    if (rubberBandShapes == null)
                    {
                        rubberBandShapes = new List<Shape>();
                    }
                    rubberBandShapes.AddRange(shapes);
                    // This list gets one entry per point, in the same order as points, and the
                    // placement loop reads it by the point's index.
                    rubberBandShapesCountList.Add(shapes.Count());

                    if (shapesTable != null)
                    {
                        if (rubberBandTable1Shapes == null)
                        {
                            rubberBandTable1Shapes = new List<Shape>();
                        }
                        rubberBandTable1Shapes.AddRange(shapesTable);
                        rubberBandTable1ShapesCountList.Add(shapesTable.Count());
                    }

                    if (shapesTable2 != null)
                    {
                        if (rubberBandTable2Shapes == null)
                        {
                            rubberBandTable2Shapes = new List<Shape>();
                        }
                        rubberBandTable2Shapes.AddRange(shapesTable2);
                        rubberBandTable2ShapesCountList.Add(shapesTable2.Count());
                    }

                    // The option labels are cached only from the first point that produces them,
                    // because rubberBandOptionShapes is filled once and then left alone.
                    if (optionShapes != null && rubberBandOptionShapes == null)
                    {
                        rubberBandOptionShapes = new List<Shape>();
                        foreach (PositionNumberShape pns in optionShapes)
                        {
                            rubberBandOptionShapes.AddRange(pns.Shapes);
                        }
                    }
                }
            }

            List<Shape> rubberBandShapes2 = new List<Shape>();

            // 天空図の半径の取得
            double radius2 = GetHemisphereRadius(true);
            // A negative radius marks an invalid radius setting; the preview then stops without a
            // message.
            if (radius2 < 0.0)
            {
                return;
            }

            // フレームのサイズを求める
            double textSizeRatio = GetSkymapTextSizeRatio();
            // spaceX is the horizontal step between consecutive sky maps in the row, and it also
            // sizes the frame.
            double spaceX = GetSpaceX(command, radius2, textSizeRatio, drawScale);

            // フレームを作る
            Point2d framePoint = new Point2d(locatePoint.X, locatePoint.Y);
            // Frame mode 0 draws no frame and leaves framePoint at the locate point. Any higher
            // mode builds frame shapes, and CreateFrameShapes sets framePoint, the start of the
            // row.
            ListParameterItem flpi = (ListParameterItem)command.GetParameterItemByID(withFrameParameterId);
            if (flpi != null)
            {
                int frameDrawMode = flpi.SelectedIndex;
                if (frameDrawMode > 0)
                {
                    double scaledRadius = radius2 * drawScale;
                    List<Shape> frames = CreateFrameShapes(drawing, locatePoint, scaledRadius, spaceX, frameDrawMode, count2, out framePoint);
                    foreach (Shape s in frames)
                    {
                        rubberBandShapes2.Add(s);
                    }
                }
            }

            // These are running offsets into the three flat cached lists, one per list, and each
            // moves forward by the count recorded for the current point.
            int tableIdx = 0;
            int table2Idx = 0;
            int table3Idx = 0;
            for (int i = 0; i < count2; ++i)
            {
                Point2d p = points[i];
                // idx is the number of sky map shapes that point i contributed to
                // rubberBandShapes.
                int idx = rubberBandShapesCountList[i];

                // サンプリング点ごとに傾きとか変わるので、直交格子は個々で生成するが
                // 位置合わせ点が違うのでInsertPointを登録しない
                // 変形して原点＝サンプリング順番に並ぶよう配置する
                Point2d p2 = new Point2d(framePoint.X + spaceX * i, framePoint.Y);
                // Point i lands at framePoint shifted by spaceX * i; for example, framePoint (100,
                // 50), spaceX 30 and i = 2 give p2 = (160, 50).
                for (int j = tableIdx; j < tableIdx + idx; ++j)
                {
                    // The cached shape is cloned before Transform, so the cached templates stay
                    // unchanged and each mouse move places them again from the same originals.
                    Shape s = rubberBandShapes[j].Clone();
                    s.Transform(p, drawScale, drawScale, 0.0, p2);
                    rubberBandShapes2.Add(s);
                }
                tableIdx += idx;

                // In free mode a table is moved from the origin to its free point; otherwise it
                // travels with its sky map from p to p2.
                if (rubberBandTable1Shapes != null)
                {
                    int idx2 = rubberBandTable1ShapesCountList[i];
                    for (int k = table2Idx; k < table2Idx + idx2; ++k)
                    {
                        Shape s = rubberBandTable1Shapes[k].Clone();
                        if (tableMode == SkyMapTableLocateMode.SkyMapTableLocateMode_Free)
                        {
                            s.Transform(tablePoint, drawScale, drawScale, 0.0, tablePoint2);
                        }
                        else
                        {
                            s.Transform(p, drawScale, drawScale, 0.0, p2);
                        }
                        rubberBandShapes2.Add(s);
                    }

                    table2Idx += idx2;
                }

                if (rubberBandTable2Shapes != null)
                {
                    int idx3 = rubberBandTable2ShapesCountList[i];
                    for (int k = table3Idx; k < table3Idx + idx3; ++k)
                    {
                        Shape s = rubberBandTable2Shapes[k].Clone();
                        if (tableMode == SkyMapTableLocateMode.SkyMapTableLocateMode_Free)
                        {
                            s.Transform(tablePoint, drawScale, drawScale, 0.0, tablePoint3);
                        }
                        else
                        {
                            s.Transform(p, drawScale, drawScale, 0.0, p2);
                        }
                        rubberBandShapes2.Add(s);
                    }

                    table3Idx += idx3;
                }
            }

            // The option labels are added as cached, without a per-point transform.
            if (rubberBandOptionShapes != null)
            {
                if (rubberBandOptionShapes.Count > 0)
                {
                    rubberBandShapes2.AddRange(rubberBandOptionShapes);
                }
            }
            
            // 測定点の数を描く
            if (samplingPointNumberCheckBox.Checked == true && drawSamplingPointNumberCheckBox.Checked == true)
            {
                // サンプリング数(文字の高さ)
                double textSize = radius2 * customSettings.skymapDefaultTextSizeRatio * textSizeRatio * drawScale;

                // The label height is radius × skymapDefaultTextSizeRatio × textSizeRatio ×
                // drawScale; for example, 10 × 0.1 × 1.0 × 2 = 2.
                List<Shape> numberShapes = CreateSamplingPointNumberShapes(points, textSize, doc);

                rubberBandShapes2.AddRange(numberShapes);
            }
            
            // 表示
            try
            {
                // Every preview shape is passed in a single DrawShapeRubberBand call, and any
                // exception from it is rethrown unchanged.
                command.DrawShapeRubberBand(rubberBandShapes2.ToArray());
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// ラバーバンド時の測定点の数描画(簡易)
        /// </summary>
        /// <param name="command"></param>
        /// <param name="doc"></param>
        /// <param name="drawScale"></param>
        private void DrawRubberBandSamplingPointNumber(Command command, Document doc, double drawScale)
        {
            // Draws only the sampling point number labels, and only when both number checkboxes
            // are on. It reads the temporary point list, so a point under the cursor is labelled
            // too.
            if (samplingPointNumberCheckBox.Checked == true && drawSamplingPointNumberCheckBox.Checked == true)
            {
                List<Point2d> points = new List<Point2d>();
                PointListParameterItem ppi = (PointListParameterItem)command.GetTemporaryParameterItemByID(samplingPointsParameterId);
                int count = ppi.Points.Length;
                for (int i = 0; i < count; ++i)
                {
                    Point2d p = new Point2d(ppi.Points[i].X, ppi.Points[i].Y);
                    points.Add(p);
                }

                List<Shape> rubberBandShapes2 = new List<Shape>();

                // サンプリング点の数字を表示
                double radius2 = GetHemisphereRadius(true);
                // The label height uses the same formula as the full preview.
                double textSizeRatio = GetSkymapTextSizeRatio();
                double textSize = radius2 * customSettings.skymapDefaultTextSizeRatio * textSizeRatio * drawScale;

                List<Shape> numberShapes = CreateSamplingPointNumberShapes(points, textSize, doc);

                rubberBandShapes2.AddRange(numberShapes);

                // 表示
                try
                {
                    command.DrawShapeRubberBand(rubberBandShapes2.ToArray());
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// 天空図作図コマンドのパラメータ変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CommandSkyMap_ParameterChanged(object sender, CommandParameterChangedEventArgs e)
        {
            // Reads the committed (not temporary) values and reports bad input with a message box,
            // setting CommandState to Cancel or TemporaryParameter. If all is valid, it adds every
            // shape to the drawing, finishes the command and advances the sampling number. The
            // rubber band is cleared first so no preview is left on screen, whichever way the
            // handler exits.
            ClearRubberBand();

            Command command = (Command)sender;

            bool onlySkyRate = onlySkyRateCheckBox.Checked;

            Document doc = app.ActiveDocument;
            Drawing drawing = doc.CurrentDrawing;

            string drawScaleComboBoxText = drawScaleComboBox.Text;
            double drawScale = 1.0;
            // Here an invalid scale is an error: the user is told, and the command is cancelled.
            if (double.TryParse(drawScaleComboBoxText, out drawScale) == false
                || drawScale <= 0.0 || drawScale > 1000.0)
            {
                MessageBox.Show("作図倍率が適正な値ではありません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                e.CommandState = CommandState.Cancel;
                ClearRubberBand();
                return;
            }

            // A change to the numbering mode alone draws nothing.
            if (e.ParameterID == withNumberModeParameterId)
            {
                return;
            }

            // When the table locate mode item is current, UpdateTableLocateCommandParameter runs
            // before the inputs are read, so the reads below see its result.
            if (command.CurrentParameterItem.ID == tableLocateModeParameterId)
            {
                UpdateTableLocateCommandParameter(command, -1);
            }

            // 番号付きのパラメータグループIndexを特定する
            var withNumberGroupIndex = 0;
            var drawPositionNumberText = false;
            // The parameter group is chosen as in the mouse-move handler: the point inputs are in
            // group 1 when the numbering-mode list exists, and list index 1 turns on position
            // numbers.
            ListParameterItem withNumberModeListParameterItem = (ListParameterItem)command.GetParameterItemByID(withNumberModeParameterId);
            if (withNumberModeListParameterItem != null)
            {
                withNumberGroupIndex = 1;
                if (withNumberModeListParameterItem.SelectedIndex == 1)
                {
                    drawPositionNumberText = true;
                }
            }

            int itemID = command.ParameterGroups[withNumberGroupIndex].CurrentItem.ID;

            List<Point2d> points = new List<Point2d>();
            List<double> heightList = null;
                
            if (itemID == samplingPointParameterId)
            {
                // The committed value is used here, so only a confirmed sampling point is drawn.
                PointParameterItem pItem = (PointParameterItem)command.GetParameterItemByID(samplingPointParameterId);
                if (pItem == null)
                {
                    return;
                }
                if (pItem.IsEmpty == true)
                {
                    return;
                }

                Point2d p = new Point2d(pItem.Point.X, pItem.Point.Y);
                points.Add(p);

                string locationHeightText = locationHeightTextBox2.Text;
                double locationHeight = 0.0;
                // Unlike the preview, a height that will not parse stops drawing with a message,
                // and CommandState is left as it was.
                if (double.TryParse(locationHeightText, out locationHeight) == false)
                {
                    MessageBox.Show("測定面の高さの数値が正しくありません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }

                heightList = new List<double>();
                heightList.Add(locationHeight);
            }
            else if (itemID == samplingPointsParameterId)
            {
                PointListParameterItem pItem = (PointListParameterItem)command.GetParameterItemByID(samplingPointsParameterId);
                if (pItem == null)
                {
                    return;
                }
                if (pItem.IsEmpty == true)
                {
                    return;
                }

                int count = pItem.Points.Length;
                // The list may hold at most customSettings.maxSamplingPointSize points; more than
                // that cancels the command.
                if (count > customSettings.maxSamplingPointSize)
                {
                    MessageBox.Show("点列数が多すぎます。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    e.CommandState = CommandState.Cancel;
                    return;
                }
                if (pItem.Complete == false)
                {
                    // TemporaryParameter keeps the command running so the user can keep adding points.
                    e.CommandState = CommandState.TemporaryParameter;
                    return;
                }

                for (int i = 0; i < count; ++i)
                {
                    Point2d p = new Point2d(pItem.Points[i].X, pItem.Points[i].Y);
                    points.Add(p);
                }

                // false makes missing heights return null. The user then sees a message and stays
                // in TemporaryParameter to correct the input.
                heightList = GetLocationHeightList(command, count, false /* 高さ未入力だとfalese */);
                if (heightList == null)
                {
                    MessageBox.Show("測定面の高さ(連続)の入力が正しくありません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    e.CommandState = CommandState.TemporaryParameter;
                    return;
                }
                int heightListCount = heightList.Count();
                // The counts are compared only when both are positive; for example, three points
                // with two heights shows the mismatch message and keeps the command waiting.
                if (heightListCount > 0 && count > 0 && heightListCount != count)
                {
                    MessageBox.Show("測定点の数と測定面の高さの数が一致していません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    e.CommandState = CommandState.TemporaryParameter;
                    return;
                }
            }

            PointParameterItem locatePointParameterItem = (PointParameterItem)command.GetParameterItemByID(locatePointParameterId);
            if (locatePointParameterItem == null)
            {
                return;
            }
            if (locatePointParameterItem.IsEmpty == true)
            {
                return;
            }
            // The locate point must be committed before anything is drawn.
            Point2d locatePoint = locatePointParameterItem.Point;

            // True means the table is drawn.
            var makePositionTable = false;
            var makeQuadratureTable = false;
            SkyMapTableLocateMode tableMode = SkyMapTableLocateMode.SkyMapTableLocateMode_LowerLower;
            Point2d table1FreePoint = new Point2d();
            Point2d table2FreePoint = new Point2d();
            // The tables are resolved as in the preview, except that in free mode a table that is
            // switched on requires its committed locate point. If that point is missing, the
            // handler returns without drawing and without changing CommandState.
            if (triclinicTriangleCheckBox.Checked == true && onlySkyRate == false)
            {
                ListParameterItem tableLocateModeListParameterItem = (ListParameterItem)command.GetParameterItemByID(tableLocateModeParameterId);
                if (tableLocateModeListParameterItem != null)
                {
                    tableMode = (SkyMapTableLocateMode)tableLocateModeListParameterItem.SelectedIndex;
                    if (tableMode == SkyMapTableLocateMode.SkyMapTableLocateMode_Free)
                    {
                        // 相対指定
                        if (quadratureTableCheckBox.Checked == true)
                        {
                            PointParameterItem table1LocatePointParameterItem = (PointParameterItem)command.GetParameterItemByID(table1LocatePointParameterId);
                            if (table1LocatePointParameterItem == null)
                            {
                                return;
                            }
                            if (table1LocatePointParameterItem.IsEmpty == true)
                            {
                                return;
                            }
                            table1FreePoint = table1LocatePointParameterItem.Point;
                            makeQuadratureTable = true;
                        }
                        if (positionTableCheckBox.Checked == true)
                        {
                            PointParameterItem table2LocatePointParameterItem = (PointParameterItem)command.GetParameterItemByID(table2LocatePointParameterId);
                            if (table2LocatePointParameterItem == null)
                            {
                                return;
                            }
                            if (table2LocatePointParameterItem.IsEmpty == true)
                            {
                                return;
                            }
                            table2FreePoint = table2LocatePointParameterItem.Point;
                            makePositionTable = true;
                        }
                    }
                    else
                    {
                        makeQuadratureTable = quadratureTableCheckBox.Checked;
                        makePositionTable = positionTableCheckBox.Checked;
                    }
                }
                else
                {
                    makeQuadratureTable = quadratureTableCheckBox.Checked;
                    makePositionTable = positionTableCheckBox.Checked;
                }
            }

            // The wait cursor covers shape generation and the insertion into the drawing that
            // follows.
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            List<Shape> shapesTable = null;		// サンプリング番号
            List<Shape> shapesTable2 = null;    // 直交格子
            List<PositionNumberShape> optionShapes = null;	// オプション(直交格子位置番号、点列数、番号付き)

            // 天空図の半径の取得
            double radius2 = GetHemisphereRadius(false);
            // For an invalid radius, the radius control gets focus with all its text selected so
            // it can be retyped, and the command is cancelled.
            if (radius2 < 0.0)
            {
                MessageBox.Show("天空図の半径値が正しく入力されていません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                hemisphereRadiusUpDown.Focus();
                hemisphereRadiusUpDown.Select(0, hemisphereRadiusUpDown.Text.Length);
				
                e.CommandState = CommandState.Cancel;
                return;
            }
			
            // フレームのサイズを求める
            double textSizeRatio = GetSkymapTextSizeRatio();
            double spaceX = GetSpaceX(command, radius2, textSizeRatio, drawScale);

			// Point i is given startNumber + i, matching the numbering of the preview.
			var startNumber = decimal.ToInt32(samplingPointNumberUpDown.Value);
			
            int count2 = points.Count();

            List<Shape> addShapes = new List<Shape>();
			   
            // フレームを作る
            Point2d framePoint = new Point2d(locatePoint.X, locatePoint.Y);
            // The frame is built the same way as in the preview, so the row starts at the same
            // framePoint.
            ListParameterItem flpi = (ListParameterItem)command.GetParameterItemByID(withFrameParameterId);
            if (flpi != null)
            {
                int frameDrawMode = flpi.SelectedIndex;
                if (frameDrawMode > 0)
                {
                    double scaledRadius = radius2 * drawScale;
                    List<Shape> frames = CreateFrameShapes(drawing, locatePoint, scaledRadius, spaceX, frameDrawMode, count2, out framePoint);
                    foreach (Shape s in frames)
                    {
                        addShapes.Add(s);
                    }
                }
            }

            for (int i = 0; i < count2; ++i)
            {
                Point2d p = points[i];
                double h = heightList[i];

                // Unlike the preview, the table targets passed here are the committed free points,
                // and the shapes are new for each point, so they are changed in place without
                // cloning.
                List<Shape> shapes = CreateShapesForSkyMapCommand(drawing, drawPositionNumberText, p, h, startNumber + i,
                                                                  makeQuadratureTable, makePositionTable, tableMode, table1FreePoint, table2FreePoint,
                                                                  out shapesTable, out shapesTable2, out optionShapes,
                                                                  drawScale, onlySkyRate, false);
                if (shapes == null)
                {
                    e.CommandState = CommandState.Cancel;
                    ClearRubberBand();
                    return;
                }

                // In the fixed modes the table shapes join the sky map's list, so the loop below
                // moves them together with it.
                if (tableMode != SkyMapTableLocateMode.SkyMapTableLocateMode_Free)
                {
                    if (shapesTable != null)
                    {
                        shapes.AddRange(shapesTable);
                    }

                    if (shapesTable2 != null)
                    {
                        shapes.AddRange(shapesTable2);
                    }
                }

                // サンプリング点ごとに傾きとか変わるので、直交格子は個々で生成するが
                // 位置合わせ点が違うのでInsertPointを登録しない
                // 変形して原点＝サンプリング順番に並ぶよう配置する
                Point2d p2 = new Point2d(framePoint.X + spaceX * i, framePoint.Y);

                foreach (Shape s in shapes)
                {
                    // Each shape is placed from p to p2 with the same Transform call used in the
                    // preview.
                    s.Transform(p, drawScale, drawScale, 0.0, p2);
                    addShapes.Add(s);
                }

                // In free mode the tables are not moved: each is only scaled by drawScale about
                // its own free point.
                if (tableMode == SkyMapTableLocateMode.SkyMapTableLocateMode_Free)
                {
                    if (shapesTable != null)
                    {
                        foreach (Shape s in shapesTable)
                        {
                            s.Scale(table1FreePoint, drawScale, drawScale);
                            addShapes.Add(s);
                        }
                    }

                    if (shapesTable2 != null)
                    {
                        foreach (Shape s in shapesTable2)
                        {
                            s.Scale(table2FreePoint, drawScale, drawScale);
                            addShapes.Add(s);
                        }
                    }
                }

                // The option labels from the first point are added once; later points' option
                // shapes are not added.
                if (optionShapes != null && i == 0)
                {
                    // 1個も書くラベル類は1行目だけ
                    foreach (PositionNumberShape pns in optionShapes)
                    {
                        addShapes.AddRange(pns.Shapes);
                    }
                }
			}
			
            // 測定点の数を描く
            if (samplingPointNumberCheckBox.Checked == true && drawSamplingPointNumberCheckBox.Checked == true)
            {
                // サンプリング数(文字の高さ)
                double textSize = radius2 * customSettings.skymapDefaultTextSizeRatio * textSizeRatio * drawScale;

                List<Shape> numberShapes = CreateSamplingPointNumberShapes(points, textSize, doc);

                addShapes.AddRange(numberShapes);
            }

            // All new shapes are added between BeginUndoUnit and EndUndoUnit, so one undo removes
            // the whole result.
            doc.UndoManager.BeginUndoUnit();
            foreach (Shape s in addShapes)
            {
                drawing.Shapes.Add(s);
            }
            doc.UndoManager.EndUndoUnit();

            // CommandFinished ends the command once the shapes have been added.
            e.CommandState = CommandState.CommandFinished;

            // The numbering-mode list is reset to index 0 after drawing.
            if (withNumberModeListParameterItem != null)
            {
                // 200円だけのとき
                withNumberModeListParameterItem.SelectedIndex = 0;
            }

            // The start number moves past the numbers just used; for example, a start of 5 with
            // three points becomes 8.
            if (samplingPointNumberCheckBox.Checked == true)
            {
                // サンプリング数をカウントアップ
				samplingPointNumberUpDown.Value += count2;
                samplingPointNumberUpDown.Update();
            }

            // The rubber band is cleared again now that the final shapes are in the drawing.
            ClearRubberBand();
        }
    }
}
