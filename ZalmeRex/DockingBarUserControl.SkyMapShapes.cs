/*
 * Builds the shapes for a sky map around one sampling point: lines that carry height labels are
 * raised to 3D, projected onto a hemisphere of the chosen radius and drawn as polylines. The same
 * pass can add scale marks, direction lines, solar paths, hatching, triangles, sky-rate figures, a
 * quadrature table and a position table. CreateShapesForSkyMapCommand drives it: it reads the
 * form's controls, customSettings and addInSettings, and calls the projection, corner-line and
 * connection helpers below in a fixed order. It returns the map shapes and hands the tables and
 * position numbers back through out lists. Every failure returns null and may show a message
 * chosen by a numeric code in ShowSkyMapErrorMessage. The smaller helpers parse sampling heights,
 * label sampling points and work out the horizontal spacing between maps.
 */
using RootPro.RootProCAD;
using RootPro.RootProCAD.Command;
using RootPro.RootProCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZalmeRex
{
    public partial class DockingBarUserControl : UserControl
    {
        /// <summary>
        /// Parses the comma-separated heights parameter into one double per entry, trimming each
        /// one. With defaultZero the list always has pointSize items: missing entries become 0 and
        /// extra entries are ignored. Without it the list has exactly as many items as entries, and
        /// null comes back when there are more entries than points. Any entry that is not a number
        /// returns null, including an empty one, as in "1,,2" or a trailing comma. Example: "1.5,
        /// 3" with pointSize 4 gives [1.5, 3, 0, 0] with defaultZero and [1.5, 3] without.
        /// </summary>
        private List<double> GetLocationHeightList(Command command, int pointSize, bool defaultZero)
        {
            var samplingPointHeightText = ((TextParameterItem)command.GetParameterItemByID(samplingPointHeightsParameterId)).Text;

            var eleAry = samplingPointHeightText.Split(',').ToList();
            // Splitting "" still yields one empty element, so an empty text is counted as zero
            // entries here. Otherwise it would fail parsing. A text of only spaces is not "", so
            // it counts as one entry and then fails.
            var eleNum = samplingPointHeightText == "" ? 0 : eleAry.Count;

            // The defaultZero mode walks the points and pads. The other mode walks only the
            // entries actually typed.
            var loopSize = defaultZero ? pointSize : eleNum;

            if (!defaultZero && eleNum > pointSize)
            {
                return null;
            }

            var list = new List<double>();
            for (int i = 0; i < loopSize; i++)
            {
                if (i < eleNum)
                {
                    var elm = eleAry[i].Trim();
                    double height = 0.0;
                    if (double.TryParse(elm, out height))
                    {
                        list.Add(height);
                    }
                    else
                    {
                        return null; //失敗=数値でない
                    }
                }
                else
                {
                    // Reached only in defaultZero mode, for points past the last typed entry.
                    list.Add(0.0);
                }
            }
            return list;
        }

        /// <summary>
        /// Makes one label and one point marker per sampling point, in list order. Each label is
        /// the configured head text followed by a running number, and an empty point list gives an
        /// empty shape list. Example: with a start value of 5 and three points, the numbers are 5,
        /// 6 and 7.
        /// </summary>
        private List<Shape> CreateSamplingPointNumberShapes(List<Point2d> samplingPointList, double textHeight, Document doc)
        {
            List<Shape> shapes = new List<Shape>();

            // The up-down value is a decimal, and the cast to int drops any fraction.
            int samplingPointStartNumber = (int)samplingPointNumberUpDown.Value;
            var loopNum = samplingPointList.Count();
            for (int i = 0; i < loopNum; i++)
            {
                var text = customSettings.samplingNumberHeadText + (samplingPointStartNumber + i).ToString();
                var point = samplingPointList[i];

                // The current layer is read again for every point, and the text and marker both go
                // on it.
                var layer = doc.LayerTable.CurrentLayer;
                AddTextShape(shapes, text, point, 0.0, textHeight, 0.0, default(RootPro.RootProCAD.Alignment), customSettings.triclinicTextColorNumber, doc, layer);

                // The marker scales with the text. Its colour argument is -1, while the sky map's
                // own sampling marker passes a configured colour number.
                var markerSize = textHeight * addInSettings.samplingPointMarkerSizeRatio;
                AddPointMarkerShape(shapes, point, customSettings.samplingPointMarkerType, markerSize, -1, doc, layer);
            }
            return shapes;
        }

        /// <summary>
        /// Returns the horizontal distance between neighbouring maps: two radii, plus a gap of
        /// radius times a ratio, all multiplied by drawScale. Index 0 of the list parameter, or a
        /// missing parameter, keeps the default ratio, scaled by textSizeRatio. A higher index uses
        /// the item's number as the ratio and leaves textSizeRatio out. Example: radius 100, ratio
        /// 0.5, scale 1 gives 200 + 50 = 250.
        /// </summary>
        private double GetSpaceX(Command command, double hemisphereRadius, double textSizeRatio, double drawScale)
        {
            var spaceXRatio = customSettings.skymapSpaceRatioDefault;
            var spaceX = (2.0 * hemisphereRadius + hemisphereRadius * spaceXRatio * textSizeRatio) * drawScale;
            var param = (ListParameterItem)command.GetParameterItemByID(spaceXParameterId);
            if (param != null)
            {
                int index = param.SelectedIndex;
                var value = param.Items[index];
                if (index >= 1)
                {
                    // If the item text is not a number, TryParse leaves the ratio at 0, so the
                    // spacing shrinks to 2 × radius × drawScale.
                    double.TryParse(value, out spaceXRatio);
                    spaceX = (2.0 * hemisphereRadius + hemisphereRadius * spaceXRatio) * drawScale;
                }
            }
            return spaceX;
        }

        /// <summary>
        /// Produces one complete sky map for samplingPoint, with locationHeight as the
        /// measuring-plane height, or null on any failure. Checks run in this order: document, base
        /// data (latitude), true north, height texts, layout, base lines, per-line heights, radius,
        /// then the angle texts. Codes 2 to 5 and 8 fall through to the single message call at the
        /// end. Codes 1, 6 and 7 show their message and return at once. The table lists are set
        /// only when tables are requested, and optionShapes only when triangles are drawn.
        /// </summary>
        private List<Shape> CreateShapesForSkyMapCommand(
                Drawing drawing, bool drawPositionNumberText, Point2d samplingPoint, double locationHeight, int samplingPointNumber,
                bool makeQuadratureTable, bool makePositionTable, SkyMapTableLocateMode skyMapTableLocateMode,
                Point2d quadratureTableLocatePoint, Point2d positionTableLocatePoint,
                out List<Shape> quadratureTableShapes, out List<Shape> positionTableShapes,
                out List<PositionNumberShape> optionShapes,
                double drawScale, bool onlySkyRate, bool forRubberBand = false)
        {
            // Stays null until base lines are found, so every early exit returns null and never a
            // partial list.
            List<Shape> shapes = null;

            int errorCode = 0;

            //result
            quadratureTableShapes = null;
            positionTableShapes = null;
            optionShapes = null;

            Document doc = drawing.Document;
            // CheckDocument and GetShadowBaseDataSub produce no errorCode here. Any message they
            // show is their own.
            if (!CheckDocument(doc, true))
            {
                return null;
            }

            //添付データの値取得
            double latitude = 0.0;
            double solarDeclination = 0.0;
            if (!GetShadowBaseDataSub(out latitude, out solarDeclination))
            {
                return null;
            }

            //東西南北線、太陽高度軌跡線を描くか
            bool drawSolar = (triclinicTriangleCheckBox.Checked || !solarTrajectoryCheckBox.Checked || onlySkyRate) ? false : true;
            bool interval10Minutes = false;
            bool seasons = false;
            bool directCorrection = false;
            if (drawSolar)
            {
                if (solarTrajectoryInterval10MinutesCheckBox.Checked)
                {
                    interval10Minutes = true;
                }
                if (seasonsCheckBox.Checked)
                {
                    seasons = true;
                }
                if (directCorrectionCheckBox.Checked)
                {
                    directCorrection = true;
                }
            }

            // The solar declination read above is not used. True north is taken only
            // from DueNorthSearch, so whenever solar paths are off, every rotation below uses 0.
            double trueNorthAngle = 0.0;
            if (drawSolar)
            {
                int result = DueNorthSearch(doc, out trueNorthAngle);
                // DueNorthSearch returns 1 for exactly one true north. 0 and -1 get their own
                // messages, and any other result returns null with no message.
                if (result != 1)
                {
                    if (result == 0)
                    {
                        MessageBox.Show("真北が設定されていません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else if (result == -1)
                    {
                        MessageBox.Show("真北が図面中に複数あります。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return null;
                }
            }

            var heightTextShapeList = new List<TextShape>();
            // From here the error checks nest. Each failing test sets errorCode and skips the
            // rest, ending at the ShowSkyMapErrorMessage call after the nested blocks.
            if (GetWithAttributesTextShapeList(doc, attributesValueZ, heightTextShapeList) == 0)
            {
                errorCode = 2;
            }
            else
            {
                //高さを示したテキスト一覧のすべての高さ取得
                double maxHeightValue = 0;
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
                    //高さを持つ線を取得
                    List<List<BaseLine>> heightBaseLinesShapeList = GetHeightBaseLineShapeList(doc, heightTextShapeList);
                    if (heightBaseLinesShapeList.Count == 0)
                    {
                        errorCode = 5; //高さを持つ線がない
                    }
                    else
                    {
                        //斜天図を描く時の計算の仕方コード
                        TriclinicMode triclinicMode = TriclinicMode.TriclinicMode_Standard;
                        if (planRadioButton.Checked)
                        {
                            triclinicMode = TriclinicMode.TriclinicMode_Plan;
                        }

                        //三斜三角形を描くか
                        bool drawTriclinicTriangles = false;
                        if (triclinicTriangleCheckBox.Checked && !onlySkyRate)
                        {
                            drawTriclinicTriangles = true;
                        }

                        //天空図の各面の頂点にも方位番号を付けるか
                        bool triclinicAllPointNumber = false;
                        if (drawAllPointNumberCheckBox.Checked && !onlySkyRate)
                        {
                            triclinicAllPointNumber = true;
                        }

                        shapes = new List<Shape>();
                        LayerTable layerTable = doc.LayerTable;
                        // Numbers every base line from 1 across all groups, so IDs are unique
                        // within this call.
                        int baseLineID = 0;
                        List<BaseLine3D> baseLine3DList = new List<BaseLine3D>(); //基底線図形を３D座標に上げた図形
                        List<BaseLine3D> overhangBaseLine3DList = new List<BaseLine3D>(); //オーバーハング部分の図形

                        //高さを持つ線とその高さ（始点、終点）をリストに入れる
                        foreach (List<BaseLine> baseLinesAry in heightBaseLinesShapeList)
                        {
                            foreach (BaseLine baseLine in baseLinesAry)
                            {
                                //対象図形取得
                                int layerId = (baseLine.line as Shape).LayerID;
                                Layer layer = layerTable.GetLayerByID(layerId);
                                Layer parentLayer = layer.ParentLayer;
                                string layerName = layer.Name;
                                string parentLayerName = parentLayer.Name;

                                double startHeightSide = 0, startHeight = 0;
                                double endHeightSide = 0, endHeight = 0;

                                try
                                {
                                    // An end without a text reads "", height 0, as in the shadow.
                                    string startHeightText = baseLine.startPointSideHeightText?.Text ?? "";
                                    // A height that cannot be resolved and an exception while
                                    // reading the label text are both reported as error 6 at once,
                                    // rather than through errorCode.
                                    if (!GetHeightValue(startHeightText, parentLayerName, layerName, locationHeight, out startHeightSide, out startHeight))
                                    {
                                        ShowSkyMapErrorMessage(6);
                                        return null;
                                    }
                                }
                                catch
                                {
                                    ShowSkyMapErrorMessage(6);
                                    return null;
                                }

                                try
                                {
                                    string endHeightText = baseLine.endPointSideHeightText?.Text ?? "";
                                    if (!GetHeightValue(endHeightText, parentLayerName, layerName, locationHeight, out endHeightSide, out endHeight))
                                    {
                                        ShowSkyMapErrorMessage(6);
                                        return null;
                                    }
                                }
                                catch
                                {
                                    ShowSkyMapErrorMessage(6);
                                    return null;
                                }
                                // The side line and its overhang line share one ID.
                                // CreateCornerLines depends on this to pair an overhang projection
                                // with its side projection.
                                baseLineID++;
                                int baselineIDavailable = baseLineID;
                                BaseLine3D baseLine3D = new BaseLine3D(baselineIDavailable, baseLine.line, startHeightSide, endHeightSide);
                                baseLine3DList.Add(baseLine3D);
                                // An overhang line is made only when at least one end has a top
                                // height above 0. Lines with no top height appear only in
                                // baseLine3DList.
                                if (startHeight > 0 || endHeight > 0)
                                {
                                    BaseLine3D baseLineTop = new BaseLine3D(baselineIDavailable, baseLine.line, startHeight, endHeight);
                                    overhangBaseLine3DList.Add(baseLineTop);
                                }
                            }
                        }
                        // Links touching base lines before any projection is done. Only the side
                        // lines are linked; the overhang list is left as built.
                        UpdateConnectList(baseLine3DList);

                        //斜天図基準点は、サンプリング点
                        Point2d origin = samplingPoint;
                        // The radius comes back from GetHemisphereRadius as an int. -1 marks an
                        // invalid value in a final command, and that maps to error 8.
                        double hemisphereRadius = GetHemisphereRadius(forRubberBand);
                        if (hemisphereRadius < 0)
                        {
                            errorCode = 8;
                        }
                        else
                        {
                            //***高さを持つ線の、半球へ正射影したPolyLine取得を取得
                            List<OrthographicProjectionShape> orthographicProjectionShapeList = ConvertOrthographicProjectionShapeList(origin, hemisphereRadius, baseLine3DList);

                            //高さを持つ線のオーバーハング部分の正射影
                            List<OrthographicProjectionShape> overhangOrthographicProjectionShapeList = ConvertOrthographicProjectionShapeList(origin, hemisphereRadius, overhangBaseLine3DList);

                            //***角を結ぶ線を取得
                            List<LinePoints> cornerLineList = CreateCornerLines(orthographicProjectionShapeList, overhangOrthographicProjectionShapeList, origin, hemisphereRadius);

                            Layer entLayer = layerTable.CurrentLayer;

                            //***描くテキストの文字サイズを取得
                            double textSizeRatio = GetSkymapTextSizeRatio();
                            // Example: radius 100, a default text-size ratio of 0.05 and a slider
                            // ratio of 0.7 give a text height of 3.5, a sub text of 1.75 and, at
                            // scale 2, a result text height of 7.
                            double textHeight = hemisphereRadius * customSettings.skymapDefaultTextSizeRatio * textSizeRatio;
                            // The sub text is half the main text height. resultTextHeight also
                            // includes the drawing scale and is passed to the position texts.
                            double subTextHeight = textHeight * 0.5;
                            double resultTextHeight = textHeight * drawScale;
                            //***目盛の図形取得
                            string scaleText = "";
                            // The scale is drawn only when the combo has text. scaleText stays ""
                            // otherwise, and that empty text is what the info block and the tables
                            // receive.
                            if (scaleComboBox.Text != "" && !onlySkyRate)
                            {
                                scaleText = scaleComboBox.SelectedItem.ToString();
                                double scaleAngle = 90.0;
                                try
                                {
                                    scaleAngle = app.NumericTextConverter.DmsTextToDegree(scaleText);
                                }
                                catch (Exception)
                                {
                                    ShowSkyMapErrorMessage(1);
                                    return null;
                                }

                                //メモリ図形集合を取得
                                List<Shape> scaleShapeList = CreateScaleShapeList(origin, hemisphereRadius, trueNorthAngle, scaleAngle, doc, entLayer);

                                //左右反転
                                if (scaleShapeList.Count > 0)
                                {
                                    if (directCorrection)
                                    {
                                        // In direct-correction mode, the scale, direction lines,
                                        // solar paths, hatching and projection lines all get the
                                        // same rotate-by-minus-true-north and mirror call. That
                                        // keeps them lined up with one another.
                                        RotateAndMirrorShapes(scaleShapeList, origin, -trueNorthAngle, 90.0);
                                    }

                                    shapes.AddRange(scaleShapeList.ToList());
                                }
                            }

                            //***東西南北線を描く
                            if (drawSolar)
                            {
                                List<Shape> ewsnShapeList = CreateEWSNShapeList(origin, hemisphereRadius, trueNorthAngle, doc, entLayer);
                                if (ewsnShapeList.Count > 0)
                                {
                                    if (directCorrection)
                                    {
                                        RotateAndMirrorShapes(ewsnShapeList, origin, -trueNorthAngle, 90.0);
                                    }
                                    shapes.AddRange(ewsnShapeList.ToList());
                                }
                            }


                            //***太陽高度軌跡描く
                            if (drawSolar)
                            {
                                List<Shape> solarTrajectoryOtherShapeList = new List<Shape>();

                                List<Shape> solarTrajectoryShapeList = CreateSolarTrajectoryShapeList(origin, hemisphereRadius, trueNorthAngle, latitude, interval10Minutes, seasons, textHeight,
                                        solarTrajectoryOtherShapeList, doc, entLayer);

                                if (solarTrajectoryShapeList.Count > 0)
                                {
                                    if (directCorrection)
                                    {
                                        RotateAndMirrorShapes(solarTrajectoryShapeList, origin, -trueNorthAngle, 90.0);
                                    }
                                    shapes.AddRange(solarTrajectoryShapeList.ToList());
                                }

                                //直接法の場合、回転のみ行う
                                if (solarTrajectoryOtherShapeList.Count > 0)
                                {
                                    if (directCorrection)
                                    {
                                        foreach (Shape shape in solarTrajectoryOtherShapeList)
                                        {
                                            shape.Rotate(origin, -trueNorthAngle);
                                        }
                                    }
                                    shapes.AddRange(solarTrajectoryOtherShapeList.ToList());
                                }
                            }

                            //***測定点が建物内部にあるか
                            bool pointOnBaseLineInSideBuilding = false;
                            // The result decides both how hatching is drawn and whether triangles
                            // and the sky rate are computed at all.
                            if (IsPointInBuilding(origin, hemisphereRadius, baseLine3DList, orthographicProjectionShapeList))
                            {
                                pointOnBaseLineInSideBuilding = true;
                            }

                            //建物内部で上が屋根の場合の指定
                            bool topRoofBool = topRoofCheckBox.Checked;

                            //***ハッチング線の始角取得、ハッチング線を描く
                            if (hatchComboBox.Text != "" && !onlySkyRate)
                            {
                                // Hatching is added only when the hatch combo has text. A
                                // conversion failure gives code 1, which shows no message.
                                String hatchText = hatchComboBox.SelectedItem.ToString();
                                double hatchAngle = 2.0;
                                try
                                {
                                    hatchAngle = app.NumericTextConverter.DmsTextToDegree(hatchText);
                                }
                                catch (Exception)
                                {
                                    ShowSkyMapErrorMessage(1);
                                    return null;
                                }

                                //線図形集合を取得
                                List<Shape> hatchShapeList = CreateHatchShapes(origin, hemisphereRadius, hatchAngle, baseLine3DList, orthographicProjectionShapeList, overhangOrthographicProjectionShapeList, pointOnBaseLineInSideBuilding, topRoofBool, doc, entLayer);

                                //左右反転
                                if (hatchShapeList.Count > 0)
                                {
                                    if (directCorrection)
                                    {
                                        RotateAndMirrorShapes(hatchShapeList, origin, -trueNorthAngle, 90.0);
                                    }
                                    // Hatch shapes go to the front of the list, ahead of
                                    // everything added so far, while all other groups are
                                    // appended.
                                    shapes.InsertRange(0, hatchShapeList);
                                }
                            }

                            //最大分割角度
                            string maxSeparateAngleStr = maxSeparateAngleComboBox.Text;
                            // As with the scale and hatch texts, a bad entry ends the map quietly.
                            double maxSeparateAngleDeg;
                            try
                            {
                                // This angle is parsed even when only the sky rate is wanted, so a
                                // bad entry stops that mode too.
                                maxSeparateAngleDeg = app.NumericTextConverter.DmsTextToDegree(maxSeparateAngleStr);
                            }
                            catch (Exception)
                            {
                                ShowSkyMapErrorMessage(1);
                                return null;
                            }

                            List<TriclinicTriangle> triclinicTriangleList = null;
                            TriclinicSkyRateAttribute skyRateAttribute = null;
                            List<PositionNumberShape> heightBaseLinePositionNumbers = null;
                            List<PositionNumberShape> overhangPositionNumbers = null;
                            // A sampling point inside a building with a roof above gets no
                            // triangles and no sky rate. skyRateAttribute stays null for the info
                            // block, and the quadrature table is skipped.
                            if (!(pointOnBaseLineInSideBuilding && topRoofBool))
                            {
                                List<BaseTriangleInfo> baseTriangleInfoList = CreateBaseTriangleInfoList(orthographicProjectionShapeList, origin, hemisphereRadius);
                                // The maximum split angle limits how finely the projected outline
                                // is cut into triangles. The sky rate below is computed from these
                                // triangles.
                                triclinicTriangleList = CreateTriclinicTriangleList(triclinicMode, baseTriangleInfoList, orthographicProjectionShapeList, maxSeparateAngleDeg,
                                        origin, hemisphereRadius);

                                //***天空率計算
                                skyRateAttribute = GetSkyRate(triclinicMode, hemisphereRadius, triclinicTriangleList);

                                //***三斜三角形図形描く
                                if (drawTriclinicTriangles && !onlySkyRate)
                                {
                                    List<Shape> triclinicTriangleShapes = CreateTriclinicTriangleShapeList(triclinicTriangleList, triclinicMode, hemisphereRadius, pointOnBaseLineInSideBuilding, doc, entLayer, subTextHeight);
                                    if (triclinicTriangleShapes.Count > 0)
                                    {
                                        shapes.AddRange(triclinicTriangleShapes);
                                    }

                                    //***方位番号更新
                                    UpdateBaseLine3DPositionNumber(baseLine3DList, overhangBaseLine3DList);

                                    // optionShapes is created only in this branch.
                                    // CreateSkymapPositionTexts fills it for both the side lines
                                    // and the overhang lines.
                                    if (optionShapes == null)
                                    {
                                        optionShapes = new List<PositionNumberShape>();
                                    }
                                    heightBaseLinePositionNumbers = CreateSkymapPositionTexts(baseLine3DList, orthographicProjectionShapeList, baseTriangleInfoList, triclinicMode,
                                            drawPositionNumberText, triclinicAllPointNumber, optionShapes, doc, entLayer, resultTextHeight, subTextHeight);

                                    // The overhang pass reuses the side lines' triangle info and
                                    // does not pass the drawPositionNumberText flag.
                                    if (orthographicProjectionShapeList.Count > 0)
                                    {
                                        overhangPositionNumbers = CreateSkymapPositionTexts(overhangBaseLine3DList, overhangOrthographicProjectionShapeList,
                                                baseTriangleInfoList, triclinicMode,
                                                false, triclinicAllPointNumber, optionShapes, doc, entLayer, resultTextHeight, subTextHeight);
                                    }
                                }
                            }

                            //***正射影線描く
                            if (!onlySkyRate)
                            {
                                // The projection polylines, corner lines, hemisphere circle and
                                // sampling marker are all skipped when only the sky rate is
                                // wanted. The basic info text below is not skipped.
                                List<Shape> polylineShapeList = CreateOrthographicProjectionShapeList(orthographicProjectionShapeList, overhangOrthographicProjectionShapeList, cornerLineList, doc, entLayer);
                                if (polylineShapeList.Count > 0)
                                {
                                    if (directCorrection)
                                    {
                                        RotateAndMirrorShapes(polylineShapeList, origin, -trueNorthAngle, 90.0);
                                    }
                                    shapes.AddRange(polylineShapeList.ToList());
                                }

                                //***半球描く
                                List<Shape> hemisphereShapeList = CreateSkymapCircleShapeList(origin, hemisphereRadius, doc, entLayer);
                                if (hemisphereShapeList.Count > 0)
                                {
                                    shapes.AddRange(hemisphereShapeList);
                                }

                                //***サンプリング点描く
                                double markerSize = textHeight * addInSettings.positionPointMarkerSizeRatio;
                                // The marker size uses positionPointMarkerSizeRatio, which is a
                                // different ratio from the one used for the sampling number
                                // labels.
                                AddPointMarkerShape(shapes, origin, customSettings.positionPointMarkerType, markerSize, customSettings.samplingPointMarkerColorNumber, doc, entLayer);
                            }

                            //***基本情報描く
                            BndBox texts_bndbox;
                            // Always built, even in sky-rate-only mode. Its bounding box is the
                            // anchor for the automatically placed tables.
                            List<Shape> texts = CreateSkyRateBasicInfoShapes(samplingPointNumber, origin, hemisphereRadius, textHeight, scaleText, latitude, locationHeight,
                                    triclinicMode, skyRateAttribute, drawSolar, onlySkyRate,
                                    doc, entLayer, out texts_bndbox);

                            if (texts.Count > 0)
                            {
                                shapes.AddRange(texts.ToList());
                            }

                            //表の作成
                            if ((makeQuadratureTable || makePositionTable) && !onlySkyRate)
                            {
                                // Error 7 is raised only when a table is requested. Without
                                // tables, the inside-under-roof case still returns a map with no
                                // sky rate.
                                if (pointOnBaseLineInSideBuilding && topRoofBool)
                                {
                                    ShowSkyMapErrorMessage(7);
                                    return null;
                                }
                                // The gap between tables is three text heights. Example: a text
                                // height of 3.5 gives 10.5.
                                double spaceY = textHeight * 3;
                                Point2d[] bndBoxPoints = texts_bndbox.GetBoundingBox();
                                // The default table point sits horizontally at the middle of the
                                // info text box. Vertically it is one gap below the Y of the box's
                                // first corner.
                                Point2d tableHemisphereLocatePoint = new Point2d(bndBoxPoints[0].X + texts_bndbox.GetWidth() * 0.5, bndBoxPoints[0].Y - spaceY);
                                if (skyMapTableLocateMode == SkyMapTableLocateMode.SkyMapTableLocateMode_Free)
                                {
                                    // In free mode the quadrature-table point also becomes the
                                    // starting point for the position table, until the position
                                    // table step below replaces it.
                                    tableHemisphereLocatePoint = quadratureTableLocatePoint;
                                }
                                Point2d positionTablePoint = new Point2d(tableHemisphereLocatePoint.X, tableHemisphereLocatePoint.Y);

                                //求積表
                                if (makeQuadratureTable)
                                {
                                    if (triclinicTriangleList != null && skyRateAttribute != null)
                                    {
                                        quadratureTableShapes = CreateQuadratureTableShapes(scaleText, locationHeight, origin, hemisphereRadius, maxSeparateAngleStr, triclinicTriangleList, skyRateAttribute, skyMapTableLocateMode, tableHemisphereLocatePoint, textHeight, forRubberBand, doc, entLayer);
                                        // In LowerLower mode the position table moves down by the
                                        // quadrature table's height plus one gap, so the two
                                        // tables stack. In other modes both tables start from the
                                        // same point.
                                        if (quadratureTableShapes != null && quadratureTableShapes.Count > 0 && skyMapTableLocateMode == SkyMapTableLocateMode.SkyMapTableLocateMode_LowerLower)
                                        {
                                            BndBox quadratureTableShapeBndBox = GetShapesBndBox(quadratureTableShapes);
                                            positionTablePoint.Y -= quadratureTableShapeBndBox.GetHeight() + spaceY;
                                        }
                                    }
                                }

                                //***測定点データ集約
                                List<PositionDataItem> positionDataItemList = null;
                                // Position data is needed for the table and also to filter
                                // optionShapes. It is collected whenever either is present.
                                if (makePositionTable || optionShapes != null)
                                {
                                    positionDataItemList = CreatePositionDataItemList(trueNorthAngle, samplingPoint, hemisphereRadius, baseLine3DList, overhangBaseLine3DList);
                                }

                                //方位表
                                if (makePositionTable)
                                {
                                    if (skyMapTableLocateMode == SkyMapTableLocateMode.SkyMapTableLocateMode_Free)
                                    {
                                        positionTablePoint = positionTableLocatePoint;
                                    }
                                    positionTableShapes = CreatePositionTableShapes(scaleText, positionDataItemList, locationHeight, hemisphereRadius, triclinicMode, skyMapTableLocateMode, positionTablePoint, textHeight, forRubberBand, doc, entLayer);

                                    // Position numbers on the map reach the returned shapes only
                                    // here, when a position table is made. Numbers with no
                                    // matching position data item are removed first.
                                    if (heightBaseLinePositionNumbers != null)
                                    {
                                        RemoveNonNumberPositionNumberShapes(positionDataItemList, heightBaseLinePositionNumbers);
                                        foreach (PositionNumberShape positionNumberShape in heightBaseLinePositionNumbers)
                                        {
                                            shapes.AddRange(positionNumberShape.Shapes);
                                        }
                                    }

                                    if (overhangPositionNumbers != null)
                                    {
                                        RemoveNonNumberPositionNumberShapes(positionDataItemList, overhangPositionNumbers);
                                        foreach (PositionNumberShape positionNumberShape in overhangPositionNumbers)
                                        {
                                            shapes.AddRange(positionNumberShape.Shapes);
                                        }
                                    }
                                }

                                // optionShapes is filtered against the same data, so the caller
                                // gets only the numbers that appear in the position data.
                                if (optionShapes != null && positionDataItemList != null)
                                {
                                    RemoveNonNumberPositionNumberShapes(positionDataItemList, optionShapes);
                                }
                            }

                            return shapes;
                        }

                    }
                }
            }

            // Reached only through the errorCode path. A code of 0 here would return null without
            // any message.
            ShowSkyMapErrorMessage(errorCode);
            return null;
        }

        /// <summary>
        /// Shows a message box for codes 2 to 8. Code 0, code 1 and any unknown code show nothing,
        /// so those failures end quietly.
        /// </summary>
        private void ShowSkyMapErrorMessage(int errorCode)
        {
            if (errorCode != 0)
            {
                String errorMes = "";
                // Code 1, a failed angle-text conversion, maps to an empty message, and the
                // empty-text check below then skips the box.
                if (errorCode == 1)
                {
                    errorMes = "";
                }
                else if (errorCode == 2)
                {
                    errorMes = "高さの設定された線がありません。";
                }
                else if (errorCode == 3)
                {
                    errorMes = "高さのデータまたは測定面の高さが正しくありません・";
                }
                else if (errorCode == 4)
                {
                    errorMes = "実行できるレイアウトの図面ではありません。";
                }
                else if (errorCode == 5)
                {
                    errorMes = "高さの「ベース線」取得でエラーになりました。";
                }
                else if (errorCode == 6)
                {
                    errorMes = "測定面より低い高さの線があるか、レイヤ名、レイヤーグループ名でレベルの高さが適切でなないためエラーになりました。";
                }
                else if (errorCode == 7)
                {
                    errorMes = "測定点が建物内部で上が屋根の場合計算しません。";
                }
                else if (errorCode == 8)
                {
                    errorMes = "天空図の半径の値が正しくありません。";
                }
                if (errorMes != "")
                {
                    MessageBox.Show(errorMes, AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Removes, in place, every position number shape whose Number matches no item in the
        /// position data. An empty data list removes them all.
        /// </summary>
        private void RemoveNonNumberPositionNumberShapes(List<PositionDataItem> positionDataItemList, List<PositionNumberShape> positionShapes)
        {
            // Walks backwards, so that RemoveAt does not shift elements that have not been visited
            // yet.
            for (int i = positionShapes.Count - 1; i >= 0; i--)
            {
                var positionShape = positionShapes[i];
                if (!IsPositionNumber(positionDataItemList, positionShape.Number))
                {
                    positionShapes.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Reads the radius from the up-down control's text, not from its Value. Text that is not a
        /// whole number, or a value outside Minimum..Maximum, falls back to 100 for a rubber band
        /// and to -1 otherwise. Example: "abc" while the rubber band is shown gives 100, so the
        /// preview keeps drawing. The same text in the final command gives -1, which becomes error
        /// 8.
        /// </summary>
        private int GetHemisphereRadius(bool isRubberBand = false)
        {
            int hemisphereRadius = -1;
            int defaultRadius = 100;
            try
            {
                hemisphereRadiusUpDown.Validate();
                // int.Parse rejects decimals such as "100.5", and they take the same fallback path
                // as non-numeric text.
                hemisphereRadius = int.Parse(hemisphereRadiusUpDown.Text);
                if (hemisphereRadius < hemisphereRadiusUpDown.Minimum || hemisphereRadius > hemisphereRadiusUpDown.Maximum)
                {
                    if (isRubberBand)
                    {
                        hemisphereRadius = defaultRadius;
                    }
                    else
                    {
                        hemisphereRadius = -1;
                    }
                }
            }
            catch
            {
                if (isRubberBand)
                {
                    hemisphereRadius = defaultRadius;
                }
                else
                {
                    hemisphereRadius = -1;
                }
            }

            return hemisphereRadius;
        }

        /// <summary>
        /// Linear search that stops at the first item with a matching Number.
        /// </summary>
        private bool IsPositionNumber(List<PositionDataItem> positionDataItemList, int number)
        {
            foreach (var positionDataItem in positionDataItemList)
            {
                if (positionDataItem.Number == number)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Linear search using Point2d.Equals. CreateCornerLines uses it to allow at most one
        /// corner line per start point.
        /// </summary>
        private bool IsSamePointInPoints(List<Point2d> points, Point2d point)
        {
            foreach (var p in points)
            {
                if (point.Equals(p))
                {
                    return true;
                }
            }
            return false;
        }

        //天空図の文字高さ比率取得
        private double GetSkymapTextSizeRatio()
        {
            // Maps the slider value to a text-size factor that is continuous at 100. Values 0 to
            // 100 map linearly to 0.5 to 1.0, and values above 100 give value / 100. Examples: 40
            // gives (50 + 20) × 0.01 = 0.7, and 150 gives 1.5.
            double textSizeRatio = textSizeTrackBar.Value;
            if (textSizeRatio <= 100)
            {
                textSizeRatio = (50.0 + 50.0 * textSizeRatio * 0.01) * 0.01;
            }
            else
            {
                textSizeRatio = (100.0 + (textSizeRatio - 100)) * 0.01;
            }
            return textSizeRatio;
        }

        //２Ｄへの正射影したPolyLine取得
        private List<OrthographicProjectionShape> ConvertOrthographicProjectionShapeList(Point2d centerPoint,
                double hemisphereRadius, List<BaseLine3D> baseLine3DList)
        {
            // For each 3D line, samples points evenly along its plan length, with heights
            // interpolated linearly between its end heights. Each sample is projected toward the
            // hemisphere centre, and the surviving points are joined into a polyline that keeps
            // the line's baseLineID. A polyline can have fewer points than samples, or none at
            // all.
            var orthographicProjectionShapeList = new List<OrthographicProjectionShape>();

            foreach (var baseLine3D in baseLine3DList)
            {
                var points = new List<Point2d>();

                int baseLineID = baseLine3D.baseLineID;
                Point2d startPoint = baseLine3D.line.StartPoint;
                Point2d endPoint = baseLine3D.line.EndPoint;
                double startPointHeight = baseLine3D.startPointHeight;
                double endPointHeight = baseLine3D.endPointHeight;

                // The angle the line subtends at the centre, folded into 0..180 so that the
                // direction of measurement does not matter.
                double angleDeg = app.Geometry.GetAngle(centerPoint, startPoint, endPoint);
                if (angleDeg > 180.0)
                {
                    angleDeg = 360.0 - angleDeg;
                }

                double orthographicProjectionSeparateAngleDeg = customSettings.orthographicProjectionSeparateAngleDeg;

                // Segment count = the truncated angle divided by the truncated split angle, plus
                // one if there is any remainder or the result is 0. Examples with a split angle of
                // 10: 25.3° gives 2 + 1 = 3 segments, 20° gives 2, and 0° gives 1.
                int baseLineN = (int)angleDeg / (int)orthographicProjectionSeparateAngleDeg;
                if (angleDeg % orthographicProjectionSeparateAngleDeg > 0 || baseLineN == 0)
                {
                    baseLineN += 1;
                }

                double baseLineAngle = app.Geometry.GetAngle(startPoint, endPoint);
                double baseLineDistance = app.Geometry.GetDistance(startPoint, endPoint);
                // Makes N + 1 samples, including both ends. Each one is placed at fraction i / N
                // along the X axis from the start point, then rotated about the start to the
                // line's direction.
                for (int i = 0; i <= baseLineN; i++)
                {
                    Point2d basePoint = new Point2d(startPoint.X + baseLineDistance / (double)baseLineN * (double)i, startPoint.Y);
                    basePoint = app.Geometry.RotatePoint(basePoint, startPoint, baseLineAngle);


                    // Example: end heights 10 and 40 with N = 3 give sample heights 10, 20, 30 and
                    // 40.
                    double pointWithHeight = startPointHeight + (endPointHeight - startPointHeight) / baseLineN * i;
                    double orthographicProjectionDistance;
                    double orthographicProjectionGetAngleDeg;
                    // Samples too close to the centre in 3D are dropped instead of producing a
                    // projected point.
                    if (GetOrthographicProjectionDistanceAndAngle(centerPoint,
                                    hemisphereRadius, basePoint, pointWithHeight,
                                    out orthographicProjectionDistance, out orthographicProjectionGetAngleDeg))
                    {
                        Point2d basePoint2 = new Point2d(centerPoint.X + orthographicProjectionDistance, centerPoint.Y);

                        basePoint2 = app.Geometry.RotatePoint(basePoint2, centerPoint, orthographicProjectionGetAngleDeg);
                        points.Add(basePoint2);
                    }
                }

                var pathPoints = new Point2d[points.Count];
                for (int i = 0; i < points.Count; i++)
                {
                    pathPoints[i] = points[i];
                }

                var polylineShape = app.ShapeFactory.CreatePolyline(pathPoints);
                OrthographicProjectionShape orthographicProjectionShape = new OrthographicProjectionShape(baseLineID, polylineShape);
                orthographicProjectionShapeList.Add(orthographicProjectionShape);
            }

            return orthographicProjectionShapeList;
        }

        /// <summary>
        /// Projects one 3D point onto the hemisphere and flattens it: the radial distance is radius
        /// × d / sqrt(h² + d²), where d is the plan distance, and the direction is the plan angle
        /// from the centre. Returns false only when the 3D distance is within RcPrecisionConfusion
        /// of zero. Example: radius 100, d = 30, h = 40 gives a 3D distance of 50 and a projected
        /// distance of 60.
        /// </summary>
        private bool GetOrthographicProjectionDistanceAndAngle(Point2d centerPoint, double hemisphereRadius,
                Point2d pointOnBaseLine, double pointOnBaseLineHeight,
                out double centerToOrthographicProjectionDistance, out double centerToPointAngleDeg)
        {
            centerToOrthographicProjectionDistance = 0;
            centerToPointAngleDeg = 0;

            var dist = app.Geometry.GetDistance(centerPoint, pointOnBaseLine);
            var distanceFromCenter = Math.Sqrt((pointOnBaseLineHeight * pointOnBaseLineHeight) + (dist * dist));
            if (!(distanceFromCenter > RcPrecisionConfusion))
            {
                return false;
            }
            centerToOrthographicProjectionDistance = (hemisphereRadius / (distanceFromCenter)) * dist;
            centerToPointAngleDeg = app.Geometry.GetAngle(centerPoint, pointOnBaseLine);
            return true;
        }

        /// <summary>
        /// Adds short lines at the first point of each projection. Any plan point at height 0
        /// projects onto the circle at its own angle, and all heights at one plan point fall on one
        /// ray. So these lines follow the rays that vertical edges lie on. Overhang links are made
        /// first, so a start point used by an overhang link gets no line to the circle.
        /// </summary>
        private List<LinePoints> CreateCornerLines(List<OrthographicProjectionShape> orthographicProjectionShapeList,
            List<OrthographicProjectionShape> overhangOrthographicProjectionShapeList,
            Point2d centerPoint, double hemisphereRadius)
        {
            var cornerLineList = new List<LinePoints>();
            var cornerPointList = new List<Point2d>();

            //オーバーハング側
            foreach (var overhangOrthographicProjectionShape in overhangOrthographicProjectionShapeList)
            {
                // Empty polylines, produced when every sample was dropped, are skipped.
                var overhangOrthographicProjectionShapePolyline = overhangOrthographicProjectionShape.polylineShape;
                if (overhangOrthographicProjectionShapePolyline.Points.Length < 1)
                {
                    continue;
                }
                var overhangOrthographicProjectionPoint = overhangOrthographicProjectionShapePolyline.Points.First();
                var overhangOrthographicProjectionShapeBaseLineID = overhangOrthographicProjectionShape.baseLineID;
                // The overhang projection is paired with the side projection that has the same
                // baseLineID. An overhang with no partner adds nothing.
                OrthographicProjectionShape orthographicProjectionShape = orthographicProjectionShapeList.FirstOrDefault(o => o.baseLineID == overhangOrthographicProjectionShapeBaseLineID);
                if (orthographicProjectionShape != null)
                {
                    var orthographicProjectionShapePolyline = orthographicProjectionShape.polylineShape;
                    var orthographicProjectionStartPoint = orthographicProjectionShapePolyline.Points.First();
                    // Each side start point is recorded on first use, so a shared start point gets
                    // only one corner line.
                    if (!IsSamePointInPoints(cornerPointList, orthographicProjectionStartPoint))
                    {
                        cornerPointList.Add(orthographicProjectionStartPoint);
                        if (!orthographicProjectionStartPoint.Equals(overhangOrthographicProjectionPoint))
                        {
                            var cornerLine = new LinePoints(orthographicProjectionStartPoint, overhangOrthographicProjectionPoint);
                            cornerLineList.Add(cornerLine);
                        }
                    }
                }
            }

            //半球の円周側
            foreach (var orthographicProjectionShape in orthographicProjectionShapeList)
            {
                // The second pass links every start point not yet used straight out to the circle.
                var orthographicProjectionShapePolyline = orthographicProjectionShape.polylineShape;
                if (orthographicProjectionShapePolyline.Points.Length < 1)
                {
                    continue;
                }
                var orthographicProjectionPoint = orthographicProjectionShapePolyline.Points.First();
                double angle = app.Geometry.GetAngle(centerPoint, orthographicProjectionPoint);

                if (!IsSamePointInPoints(cornerPointList, orthographicProjectionPoint))
                {
                    cornerPointList.Add(orthographicProjectionPoint);

                    // The point on the circle at the same angle as the start point.
                    Point2d basePoint = new Point2d(centerPoint.X + hemisphereRadius, centerPoint.Y);
                    basePoint = app.Geometry.RotatePoint(basePoint, centerPoint, angle);
                    if (!orthographicProjectionPoint.Equals(basePoint))
                    {
                        var corner = new LinePoints(orthographicProjectionPoint, basePoint);
                        cornerLineList.Add(corner);
                    }
                }
            }
            return cornerLineList;
        }

        /// <summary>
        /// Records which base lines touch one another, using IsConnectedBaseLine3D. Each pair is
        /// checked in both orders, so AddConnectID is called again on the second visit. When a pair
        /// is linked, each side's new ID is also passed to every line already in that side's
        /// connect list. This spreads links across groups that are already joined.
        /// </summary>
        private void UpdateConnectList(List<BaseLine3D> baseLine3DList)
        {
            for (int i = baseLine3DList.Count, j = 0; j < i; j++)
            {
                var baseLine3D_master = baseLine3DList[j];

                // i holds the list count fixed for the whole pass, and k runs from the end down to
                // 0, skipping j itself.
                for (int k = i - 1; k >= 0; k--)
                {
                    if (j == k)
                    {
                        continue;
                    }
                    var baseLine3D_target = baseLine3DList[k];

                    if (IsConnectedBaseLine3D(baseLine3D_master, baseLine3D_target))
                    {
                        int baseLine3D_master_id = baseLine3D_master.baseLineID;
                        int baseLine3D_target_id = baseLine3D_target.baseLineID;

                        // The master records the target, then every line listed as connected to
                        // the master records the target too.
                        baseLine3D_master.AddConnectID(baseLine3D_target_id);
                        foreach (int id in baseLine3D_master.connectLineIDList)
                        {
                            var baseLine3D_connect = baseLine3DList.FirstOrDefault(o => o.baseLineID == id);
                            if (baseLine3D_connect != null)
                            {
                                baseLine3D_connect.AddConnectID(baseLine3D_target_id);
                            }
                        }

                        // The mirror step: the target, and each line listed as connected to it,
                        // records the master's ID.
                        baseLine3D_target.AddConnectID(baseLine3D_master_id);
                        foreach (int id in baseLine3D_target.connectLineIDList)
                        {
                            var baseLine3D_connect = baseLine3DList.FirstOrDefault(o => o.baseLineID == id);
                            if (baseLine3D_connect != null)
                            {
                                baseLine3D_connect.AddConnectID(baseLine3D_master_id);
                            }
                        }
                    }
                }
            }
        }
    }
}
