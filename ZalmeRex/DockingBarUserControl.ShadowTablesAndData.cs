/*
 * Samples the sun's position over a chosen part of the day and turns it into CAD shapes: a
 * shadow-magnification table, a shadow-length table, a radial azimuth and magnification drawing,
 * or a one-line settings text. CreateShapesForCommandShadowTable reads and checks the panel inputs
 * through GetShadowBaseData, gets the samples from GetShadowDataList, and lays out text and lines
 * at multiples of the scaled font height from GetTextFontHeight. GetTitleInfoText, TimeToString
 * and the degree formatters supply all text, reading the season and time-range boxes themselves.
 * CheckDocument and CheckLayout are separate checks that reject unsuitable paper and part layout
 * arrangements and show a message box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Geometry;
using RootPro.RootProCAD.Command;
using RootPro.RootProCAD.UI;

namespace ZalmeRex
{
    public partial class DockingBarUserControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// 日影・影倍率表のシェイプの作成
        /// </summary>
        /// <param name="command"></param>
        /// <param name="drawing"></param>
        /// <param name="locatePoint"></param>
        /// <returns></returns>
        private Shape[] CreateShapesForCommandShadowTable(Command command, Drawing drawing, Point2d locatePoint)
        {
            Document doc = drawing.Document;
            // Defaults used when the command is neither the length table nor the azimuth drawing.
            // The radius and north angle matter only to the azimuth branch. locationHeightForCalc
            // of 5 only reaches GetTitleInfoText, which uses heights just for the length table.
            double azimuthMagnificationRadius = 100;
            double northDegInCad = 0;

            double latitude = 0;
            double solarDeclination = 0;
            double locationHeight = 0;
            double thisHeight = 0;
            double locationHeightForCalc = 5;
            // Reads latitude, declination and measuring-plane height from the panel. On bad input
            // a message box has already been shown, and null is returned so no shapes are made;
            // this differs from the empty array that an unrecognised command name produces.
            if (!GetShadowBaseData(out latitude, out solarDeclination, out locationHeight))
            {
                return null;
            }

            // DtoR scales the degree inputs into the radian values that GetShadowDataList takes;
            // the degree originals are kept for the title text.
            double latitudeRad = latitude * DtoR;
            double solarDeclinationRad = solarDeclination * DtoR;
            // The length table needs a height parameter; its calculation height is that height
            // minus the measuring-plane height, e.g. 12 and 2 give 10. A missing or empty
            // parameter, or a height not above the measuring plane, returns null.
            if (command.UniqueName == ShadowDrawingShadowLengthTableCommandName)
            {
                LengthParameterItem parameterItem = (LengthParameterItem)command.GetParameterItemByID(thisHeightParameterId);
                if (parameterItem == null)
                {
                    return null;
                }
                if (parameterItem.IsEmpty)
                {
                    return null;
                }
                thisHeight = parameterItem.Length;
                locationHeightForCalc = thisHeight - locationHeight;
                if (locationHeightForCalc <= 0)
                {
                    return null;
                }
            }
            else if (command.UniqueName == ShadowDrawingAzimuthMagnificationDrawingCommandName)
            {
                // The azimuth drawing goes on only when DueNorthSearch returns exactly 1; it also
                // yields the north angle used to rotate every ray and the title.
                if (DueNorthSearch(doc, out northDegInCad) != 1)
                {
                    return null;
                }
                LengthParameterItem parameterItem = (LengthParameterItem)command.GetParameterItemByID(azimuthLengthParameterId);
                if (parameterItem == null)
                {
                    return null;
                }
                if (parameterItem.IsEmpty)
                {
                    return null;
                }
                // The radius comes from the azimuth length parameter and must exceed 10; a value
                // of 10 or less returns null.
                azimuthMagnificationRadius = parameterItem.Length;
                if (azimuthMagnificationRadius <= 10)
                {
                    return null;
                }
            }

            // Only index 1 of the time-range box selects 9 to 15; any other index, including -1
            // with nothing selected, keeps 8 to 16.
            bool nineToFifteen = (timeRangeComboBox.SelectedIndex == 1);
            double shadowStartTime = 8;
            double shadowEndTime = 16;
            if (nineToFifteen)
            {
                shadowStartTime = 9;
                shadowEndTime = 15;
            }
            // Samples are 1800 seconds apart, so 8 to 16 gives 17 rows (8:00, 8:30 … 16:00) and 9
            // to 15 gives 13. The list is built for every command, including the settings output,
            // which does not use it.
            List<ShadowData> sunDataList = GetShadowDataList(latitudeRad, solarDeclinationRad, 1800, shadowStartTime, shadowEndTime);

            // Shapes are gathered in creation order and converted to a Shape array at the end.
            ArrayList shapeArrayList = new ArrayList();
            if (command.UniqueName == ShadowDrawingShadowMagnificationTableCommandName || command.UniqueName == ShadowDrawingShadowLengthTableCommandName)
            {
                int sunDataCount = sunDataList.Count;

                // cellMaxCount must equal the lengths of both cellWidthList and titleNameList
                // chosen below (6 or 3), because the loops index them up to it.
                int cellMaxCount = 6;
                if (command.UniqueName == ShadowDrawingShadowLengthTableCommandName)
                {
                    cellMaxCount = 3;
                }

                double drawingTextFontHeight = GetTextFontHeight();//縮尺を考慮した文字のフォントの高さ
                // Every size is a multiple of the scaled font height, so the table keeps its
                // proportions at any layout scale. The magnification table is 4+6+6+5+5+5 = 31
                // font heights wide and the length table 4+5+8.5 = 17.5.
                double cellMinHeight = drawingTextFontHeight * 1.8;
                double column0Width = drawingTextFontHeight * 4.0;
                double column1Width = drawingTextFontHeight * 6.0;
                double column2Width = drawingTextFontHeight * 6.0;
                double column3Width = drawingTextFontHeight * 5.0;
                double column4Width = drawingTextFontHeight * 5.0;
                double column5Width = drawingTextFontHeight * 5.0;
                double column6Width = drawingTextFontHeight * 8.5;
                double[] cellWidthList = null;
                string[] titleNameList = null;
                if (command.UniqueName == ShadowDrawingShadowMagnificationTableCommandName)
                {
                    cellWidthList = new double[] { column0Width, column1Width, column2Width, column3Width, column4Width, column5Width };
                    titleNameList = new String[] { "時刻", "太陽高度", "太陽方位角", "影長倍率", "X 倍率", "Y 倍率" };
                }
                else if (command.UniqueName == ShadowDrawingShadowLengthTableCommandName)
                {
                    // The length table reuses the column 3 width for its magnification column and
                    // the wider column 6 width for the length.
                    cellWidthList = new double[] { column0Width, column3Width, column6Width };
                    titleNameList = new String[] { "時刻", "影長倍率", "日影長さ(m)" };
                }

                double tableWidth = 0;
                // One header row plus one row per sample: 17 samples give 18 rows of
                // cellMinHeight.
                double tableHeight = (sunDataCount + 1) * cellMinHeight;

                //表の外枠左線　下向き
                LineShape lineShape;
                Point2d lineStartPoint;
                Point2d lineEndPoint;
                {//表のタイトル
                    //表のタイトルを　作成
                    Point2d editPointForTitle;

                    // The title sits a quarter font height above locatePoint with bottom-left
                    // alignment, so it stays clear of the top border drawn at locatePoint.Y.
                    String titleInfoStr = GetTitleInfoText(command, latitude, solarDeclination, thisHeight, locationHeight, locationHeightForCalc);
                    editPointForTitle = locatePoint;
                    editPointForTitle.Y += drawingTextFontHeight * 0.25;
                    TextShape textShapeForDrawing = app.ShapeFactory.CreateText(titleInfoStr, editPointForTitle, 0);
                    doc.TextSettings.CopyToShape(textShapeForDrawing);
                    textShapeForDrawing.DirectionVertical = false;
                    textShapeForDrawing.FontHeight = drawingTextFontHeight;
                    textShapeForDrawing.Alignment = Alignment.BottomLeft;
                    shapeArrayList.Add(textShapeForDrawing);
                }

                // Builds tableWidth as the running sum of column widths, draws the left border
                // once, then a vertical line at each column's right edge, the last being the right
                // border. The row loop below uses tableWidth for its horizontal lines, so this
                // loop must run first.
                for (int i = 0; i < cellMaxCount; i++)
                {
                    tableWidth += cellWidthList[i];
                    if (i == 0)
                    {
                        lineStartPoint = locatePoint;
                        lineEndPoint = lineStartPoint;
                        lineEndPoint.Y -= tableHeight;
                        lineShape = app.ShapeFactory.CreateLine(lineStartPoint, lineEndPoint);
                        doc.BasicShapeSettings.CopyToShape(lineShape);
                        shapeArrayList.Add(lineShape);//c
                    }
                    //表の外枠右線　下向き
                    lineStartPoint = locatePoint;
                    lineEndPoint = lineStartPoint;
                    lineStartPoint.X += tableWidth;
                    lineEndPoint.X = lineStartPoint.X;
                    lineEndPoint.Y -= tableHeight;
                    lineShape = app.ShapeFactory.CreateLine(lineStartPoint, lineEndPoint);
                    doc.BasicShapeSettings.CopyToShape(lineShape);
                    shapeArrayList.Add(lineShape);//c
                }
                // One row per sample; the first pass also draws the top border, the line under the
                // header and the centred header captions.
                for (int i = 0; i < sunDataCount; i++)
                {
                    ShadowData shadowData = sunDataList[i];
                    if (i == 0)
                    {
                        //表の外枠　上辺
                        lineStartPoint = locatePoint;
                        lineEndPoint = lineStartPoint;
                        lineEndPoint.X += tableWidth;
                        lineShape = app.ShapeFactory.CreateLine(lineStartPoint, lineEndPoint);
                        doc.BasicShapeSettings.CopyToShape(lineShape);
                        shapeArrayList.Add(lineShape);//h
                        // Moving both copied points down one cellMinHeight gives the line under
                        // the header row.
                        lineStartPoint.Y -= cellMinHeight;
                        lineEndPoint.Y = lineStartPoint.Y;
                        lineShape = app.ShapeFactory.CreateLine(lineStartPoint, lineEndPoint);
                        doc.BasicShapeSettings.CopyToShape(lineShape);
                        shapeArrayList.Add(lineShape);//h

                        // titlePoint steps to each column's right edge; stepping back half the
                        // column width centres the caption in its cell.
                        Point2d titlePoint = lineStartPoint;
                        for (int j = 0; j < cellMaxCount; j++)
                        {
                            titlePoint.X += cellWidthList[j];
                            Point2d editPoint3 = titlePoint;
                            editPoint3.X -= cellWidthList[j] * 0.5;
                            editPoint3.Y += cellMinHeight * 0.5;
                            TextShape titleTextShape = app.ShapeFactory.CreateText(titleNameList[j], editPoint3, 0);
                            doc.TextSettings.CopyToShape(titleTextShape);
                            titleTextShape.DirectionVertical = false;
                            titleTextShape.FontHeight = drawingTextFontHeight;
                            titleTextShape.Alignment = Alignment.MiddleCenter;
                            shapeArrayList.Add(titleTextShape);
                        }
                    }
                    //表の外枠　下辺
                    lineStartPoint = locatePoint;
                    lineEndPoint = lineStartPoint;
                    // Row i's bottom line lies (i+2) row heights below the top: one for the
                    // header, i for earlier rows and one for this row. For example, the first
                    // sample's bottom is 2 × cellMinHeight down.
                    lineStartPoint.Y -= cellMinHeight * (i + 2);


                    lineEndPoint = lineStartPoint;
                    lineEndPoint.X += tableWidth;
                    lineShape = app.ShapeFactory.CreateLine(lineStartPoint, lineEndPoint);
                    doc.BasicShapeSettings.CopyToShape(lineShape);
                    shapeArrayList.Add(lineShape);


                    // dataPoint starts at the row's left end and steps right by column. Each value
                    // is right-aligned half a font height inside the column's right edge and
                    // centred vertically in the row.
                    Point2d dataPoint = lineStartPoint;
                    for (int j = 0; j < cellMaxCount; j++)
                    {
                        String dataStr = "";
                        if (j == 0)
                        {
                            dataStr = TimeToString(shadowData.solarTime);
                        }
                        else if (j == 1)
                        {
                            // Columns 1 and 2 depend on the command. The magnification table shows
                            // solar height and azimuth as sexagesimal angles; the length table
                            // shows the shadow magnification and the shadow length.
                            if (command.UniqueName == ShadowDrawingShadowMagnificationTableCommandName)
                            {
                                dataStr = DegreeToDmsString(shadowData.solarHeight * RtoD, 1);
                            }
                            else if (command.UniqueName == ShadowDrawingShadowLengthTableCommandName)
                            {
                                double data1 = Math.Round(shadowData.shadowMagnification, 3, MidpointRounding.AwayFromZero);
                                dataStr = data1.ToString("F3");
                            }
                        }
                        else if (j == 2)
                        {
                            if (command.UniqueName == ShadowDrawingShadowMagnificationTableCommandName)
                            {
                                dataStr = DegreeToDmsString(shadowData.solarDirection * RtoD, 1);
                            }
                            else if (command.UniqueName == ShadowDrawingShadowLengthTableCommandName)
                            {
                                // The length uses the magnification already rounded to three
                                // decimals, so it equals the shown magnification times the
                                // calculation height; e.g. 1.877 × 10 prints 18.770.
                                double data1 = Math.Round(shadowData.shadowMagnification, 3, MidpointRounding.AwayFromZero);
                                data1 *= locationHeightForCalc;
                                dataStr = data1.ToString("F3");
                            }
                        }
                        else if (j == 3)
                        {
                            // Columns 3 to 5 are reached only by the magnification table, since
                            // the length table stops at cellMaxCount 3.
                            double data1 = Math.Round(shadowData.shadowMagnification, 3, MidpointRounding.AwayFromZero);
                            dataStr = data1.ToString("F3");
                        }
                        else if (j == 4)
                        {
                            double data1 = Math.Round(shadowData.xMagnification, 3, MidpointRounding.AwayFromZero);
                            dataStr = data1.ToString("F3");
                        }
                        else if (j == 5)
                        {
                            double data1 = Math.Round(shadowData.yMagnification, 3, MidpointRounding.AwayFromZero);
                            dataStr = data1.ToString("F3");
                        }
                        // The x position advances for every column, even one left without text, so
                        // later columns stay aligned.
                        dataPoint.X += cellWidthList[j];
                        if (dataStr != "")
                        {
                            Point2d editPoint1 = dataPoint;
                            editPoint1.X -= drawingTextFontHeight * 0.5;
                            editPoint1.Y += cellMinHeight * 0.5;
                            TextShape textShapeForDrawing1 = app.ShapeFactory.CreateText(dataStr, editPoint1, 0);
                            doc.TextSettings.CopyToShape(textShapeForDrawing1);
                            textShapeForDrawing1.DirectionVertical = false;
                            textShapeForDrawing1.FontHeight = drawingTextFontHeight;
                            textShapeForDrawing1.Alignment = Alignment.MiddleRight;
                            shapeArrayList.Add(textShapeForDrawing1);
                        }
                    }
                }
            }
            else if (command.UniqueName == ShadowDrawingAzimuthMagnificationDrawingCommandName)
            {
                // One ray per sample from locatePoint, its length equal to the radius parameter.
                double lengthForDrawing = azimuthMagnificationRadius;

                double drawingTextFontHeight = GetTextFontHeight();//縮尺を考慮した文字のフォントの高さ

                String titleInfoStr = GetTitleInfoText(command, latitude, solarDeclination);
                // The title is rotated by the north angle and hangs below locatePoint through
                // top-centre alignment.
                TextShape textShapeForDrawing = app.ShapeFactory.CreateText(titleInfoStr, locatePoint, northDegInCad);
                doc.TextSettings.CopyToShape(textShapeForDrawing);
                textShapeForDrawing.DirectionVertical = false;
                textShapeForDrawing.FontHeight = drawingTextFontHeight;
                textShapeForDrawing.Alignment = Alignment.TopCenter;
                shapeArrayList.Add(textShapeForDrawing);

                for (int i = 0; i < sunDataList.Count; i++)
                {
                    ShadowData shadowData = sunDataList[i];
                    Point2d editPoint1 = locatePoint;
                    Point2d editPoint2 = locatePoint;

                    // Each ray starts along +Y from locatePoint and is rotated about it by the
                    // north angle combined with the solar azimuth, so an azimuth of 0 gives the
                    // ray turned by the north angle alone.
                    editPoint2.Y += lengthForDrawing;
                    //左手系のCADなので　-1を掛けてます
                    double degree = (-shadowData.solarDirection * RtoD) + northDegInCad;
                    editPoint2 = app.Geometry.RotatePoint(editPoint2, editPoint1, degree);

                    LineShape lineShapeForDrawing = app.ShapeFactory.CreateLine(editPoint1, editPoint2);
                    doc.BasicShapeSettings.CopyToShape(lineShapeForDrawing);
                    shapeArrayList.Add(lineShapeForDrawing);

                    // Along each ray the azimuth label sits at 0.6 of the radius, the
                    // magnification at 0.85 and the time just past the tip. Each label uses the
                    // ray's angle plus 90 as its text angle, so the text runs along the ray.
                    string data1Str = DegreeToDmsString(shadowData.solarDirection * RtoD, 1);
                    Point2d editPoint3 = locatePoint;
                    editPoint3.Y += lengthForDrawing * 0.6;
                    editPoint3 = app.Geometry.RotatePoint(editPoint3, locatePoint, degree);
                    TextShape TextShapeForDrawing1 = app.ShapeFactory.CreateText(data1Str, editPoint3, degree + 90);
                    doc.TextSettings.CopyToShape(TextShapeForDrawing1);
                    TextShapeForDrawing1.DirectionVertical = false;
                    TextShapeForDrawing1.FontHeight = drawingTextFontHeight;
                    TextShapeForDrawing1.Alignment = Alignment.BottomCenter;
                    shapeArrayList.Add(TextShapeForDrawing1);

                    // Captions are added only beside the first ray, offset 1.1 font heights
                    // towards -X before rotation, so they sit next to that ray's first values.
                    if (i == 0)
                    {
                        Point2d editPoint5 = locatePoint;
                        editPoint5.X -= TextShapeForDrawing1.FontHeight * 1.1d;
                        editPoint5.Y += lengthForDrawing * 0.6;
                        editPoint5 = app.Geometry.RotatePoint(editPoint5, locatePoint, degree);
                        TextShape captionTextShape = app.ShapeFactory.CreateText("太陽方位角", editPoint5, degree + 90);
                        doc.TextSettings.CopyToShape(captionTextShape);
                        captionTextShape.FontHeight = drawingTextFontHeight;
                        captionTextShape.Alignment = Alignment.BottomCenter;
                        shapeArrayList.Add(captionTextShape);

                    }
                    double data4 = Math.Round(shadowData.shadowMagnification, 3, MidpointRounding.AwayFromZero);
                    string data4Str = data4.ToString("F3");
                    Point2d editPoint4 = locatePoint;
                    editPoint4.Y += lengthForDrawing * 0.85;
                    editPoint4 = app.Geometry.RotatePoint(editPoint4, locatePoint, degree);
                    TextShape TextShapeForDrawing4 = app.ShapeFactory.CreateText(data4Str, editPoint4, degree + 90);
                    doc.TextSettings.CopyToShape(TextShapeForDrawing4);
                    TextShapeForDrawing4.DirectionVertical = false;
                    TextShapeForDrawing4.FontHeight = drawingTextFontHeight;
                    TextShapeForDrawing4.Alignment = Alignment.BottomCenter;
                    shapeArrayList.Add(TextShapeForDrawing4);

                    if (i == 0)
                    {
                        Point2d editPoint5 = locatePoint;
                        editPoint5.X -= TextShapeForDrawing4.FontHeight * 1.1d;
                        editPoint5.Y += lengthForDrawing * 0.85;
                        editPoint5 = app.Geometry.RotatePoint(editPoint5, locatePoint, degree);
                        TextShape captionTextShape = app.ShapeFactory.CreateText("影長倍率", editPoint5, degree + 90);
                        doc.TextSettings.CopyToShape(captionTextShape);
                        captionTextShape.DirectionVertical = false;
                        captionTextShape.FontHeight = drawingTextFontHeight;
                        captionTextShape.Alignment = Alignment.BottomCenter;
                        shapeArrayList.Add(captionTextShape);

                    }
                    string data5Str = TimeToString(shadowData.solarTime);
                    Point2d editPoint6 = locatePoint;
                    // The time label starts half a font height beyond the ray's end; this offset
                    // uses the document font height rather than the scaled one, and MiddleLeft
                    // alignment lets the text run outward from the tip.
                    editPoint6.Y += lengthForDrawing + doc.TextSettings.FontHeight * 0.5d;
                    editPoint6 = app.Geometry.RotatePoint(editPoint6, locatePoint, degree);
                    TextShape timeTextShape = app.ShapeFactory.CreateText(data5Str, editPoint6, degree + 90);
                    doc.TextSettings.CopyToShape(timeTextShape);
                    timeTextShape.DirectionVertical = false;
                    timeTextShape.FontHeight = drawingTextFontHeight;
                    timeTextShape.Alignment = Alignment.MiddleLeft;
                    shapeArrayList.Add(timeTextShape);
                }
            }
            else if (command.UniqueName == ShadowDrawingSettingsOutputCommandName)
            {
                // The settings output makes only one top-left aligned text at locatePoint: no
                // table and no rays.
                double drawingTextFontHeight = GetTextFontHeight();//縮尺を考慮した文字のフォントの高さ

                String titleInfoStr = GetTitleInfoText(command, latitude, solarDeclination, 0, locationHeight, 0);
                TextShape textShapeForDrawing = app.ShapeFactory.CreateText(titleInfoStr, locatePoint, 0);
                doc.TextSettings.CopyToShape(textShapeForDrawing);
                textShapeForDrawing.DirectionVertical = false;
                textShapeForDrawing.FontHeight = drawingTextFontHeight;
                textShapeForDrawing.Alignment = Alignment.TopLeft;
                shapeArrayList.Add(textShapeForDrawing);
            }
            // An unrecognised command name reaches here with an empty list and returns an empty
            // array.
            return (Shape[])shapeArrayList.ToArray(typeof(Shape));
        }

        /// <summary>
        /// 縮尺を考慮した文字のフォントの高さを求める
        /// </summary>
        /// <returns></returns>
        private double GetTextFontHeight()
        {
            // The document font height is multiplied by the horizontal factor from GetSizeScale;
            // e.g. 2.5 at a layout ScaleX of 0.01 becomes 250. When GetSizeScale returns false,
            // the unscaled height is returned and scaleY is never used.
            double textFontHeight = app.ActiveDocument.TextSettings.FontHeight;
            double scaleX, scaleY;
            if (GetSizeScale(out scaleX, out scaleY))
            {
                textFontHeight = textFontHeight * scaleX;
            }
            return textFontHeight;
        }

        /// <summary>
        /// 図寸法から実寸法へ係数
        /// </summary>
        /// <param name="scaleX"></param>
        /// <param name="scaleY"></param>
        /// <returns></returns>
        private bool GetSizeScale(out double scaleX, out double scaleY)
        {
            // Both factors start at 1, so every false return and a layout that is not current
            // leave them at 1.
            scaleX = 1;
            scaleY = 1;
            Layout layout = app.ActiveDocument.CurrentLayout;
            if (layout == null)
            {
                return false;
            }
            //図寸法と実寸法の係数に対応
            if (layout.IsCurrent)
            {
                double layoutScaleX = layout.ScaleX;
                double layoutScaleY = layout.ScaleY;
                // Scales not above RcPrecisionScale are rejected before the reciprocal is taken,
                // so a zero or negative scale returns false instead of dividing.
                if (layoutScaleX <= RcPrecisionScale || layoutScaleY <= RcPrecisionScale)
                {
                    return false;
                }
                scaleX = 1.0 / layoutScaleX;
                scaleY = 1.0 / layoutScaleY;
            }
            return true;
        }

        /// <summary>
        /// 複数の用紙に部分図レイアウト配置されているかチェック
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="showErrMessage"></param>
        /// <returns></returns>
        private bool CheckDocument(Document doc, bool showErrMessage)
        {
            //用紙のリスト
            List<List<int>> paperDrawingIdListList = new List<List<int>>();
            // For each paper, collects the distinct IDs of drawings placed on it through its
            // layouts. A paper with no layouts adds no list, so it never counts below.
            DrawingCollection drawingCollection = doc.Drawings;
            for (int i = 0; i < drawingCollection.Count; i++)
            {
                Drawing drawing = drawingCollection[i];
                if (drawing is Paper)
                {
                    //用紙の配置先リスト
                    List<int> partDrawingIdList;
                    LayoutCollection layoutCollection = drawing.Layouts;
                    partDrawingIdList = new List<int>();
                    for (int j = 0; j < layoutCollection.Count; j++)
                    {
                        Layout layout = layoutCollection[j];
                        int partDrawingId = layout.Drawing.ID;
                        if (!partDrawingIdList.Contains(partDrawingId))
                        {
                            partDrawingIdList.Add(partDrawingId);
                        }
                    }
                    if (partDrawingIdList.Count > 0)
                    {
                        paperDrawingIdListList.Add(partDrawingIdList);
                    }
                }
            }

            int paperCount = paperDrawingIdListList.Count;
            // With fewer than two papers that hold layouts, no drawing can be placed on two
            // papers.
            if (paperCount <= 1)
            {
                return true;
            }

            // Compares each paper's IDs with those of every later paper, so each pair of papers is
            // checked once. The first shared drawing that is current or visible ends the check
            // with false, with a message only if showErrMessage is set; shared drawings that are
            // neither are allowed.
            for (int paperStart = 0; paperStart < paperCount; paperStart++)
            {
                List<int> partDrawingIdList = paperDrawingIdListList[paperStart];
                foreach (int partDrawingId in partDrawingIdList)
                {
                    for (int paperend = paperStart + 1; paperend < paperCount; paperend++)
                    {
                        List<int> otherPartDrawingIdList = paperDrawingIdListList[paperend];
                        foreach (int partDrawingId2 in otherPartDrawingIdList)
                        {
                            //複数の用紙で同じ部分図が配置されている、カレントまたは表示のとき
                            if (partDrawingId == partDrawingId2)
                            {
                                Drawing partDrawing = drawingCollection.GetDrawingByID(partDrawingId);
                                if (partDrawing.IsCurrent || partDrawing.Visible)
                                {
                                    if (showErrMessage)
                                    {
                                        System.Windows.Forms.MessageBox.Show("表示している部分図(" + partDrawing.Name + ")のレイアウトが複数の用紙に配置されているため実行できません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 基本的なチェック
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="textShapeList"></param>
        /// <returns></returns>
        private bool CheckLayout(Document doc, List<RootPro.RootProCAD.TextShape> textShapeList)
        {
            // kind records the problem found: 0 none, 99 wrong view, 100 current layout is a
            // paper, 101 current part layout not on this paper, 10 a text shape lies on the paper
            // itself, 1 to 4 placement differences. Any non-zero value shows a message and returns
            // false.
            int kind = 0;
            Drawing paperDrawing = null;
            Layout currentLayout = null;

            {
                //作業ビューがあるとき
                DrawingView workingTabView = app.ActiveTabView as DrawingView;
                // A working drawing view decides the case: a part view passes at once with no
                // further checks, a paper view becomes the paper to check, and any other view is
                // rejected.
                if (workingTabView != null)
                {
                    Drawing workingDrawing = workingTabView.Drawing;
                    if (workingDrawing is Part)
                    {
                        //部分図はOK
                        return true;
                    }
                    else if (workingDrawing is Paper)
                    {
                        paperDrawing = workingDrawing;
                    }
                    else
                    {
                        kind = 99;
                    }
                }
                else if (!(doc.CurrentLayout.Drawing is Paper))
                {
                    kind = 99;
                }

                // kind 99 means the view is neither a part nor a paper, or that there is no
                // working view while a part layout is current, so there is no paper to check.
                if (kind != 99)
                {
                    // A current layout whose drawing is a paper is rejected as kind 100.
                    currentLayout = doc.CurrentLayout;
                    //カレントが用紙
                    if (currentLayout.Drawing as Paper != null)
                    {
                        //カレントが用紙
                        kind = 100;
                    }
                    else
                    {
                        // paperDrawing is set on this path: without a working paper view, the
                        // current layout is either a paper, which gives kind 100, or rejected as
                        // 99. The current part layout must be one of this paper's layouts, or kind
                        // becomes 101.
                        LayoutCollection layoutCollection = paperDrawing.Layouts;
                        bool existCurrentLayout = false;
                        for (int i = 0; i < layoutCollection.Count; i++)
                        {
                            Layout layout = layoutCollection[i];
                            if (currentLayout.ID == layout.ID)
                            {
                                existCurrentLayout = true;
                                break;
                            }
                        }
                        if (!existCurrentLayout)
                        {
                            //用紙上以外の部分図レイアウトがカレント
                            kind = 101;
                        }
                        else
                        {
                            // Distinct drawing IDs of the given text shapes. Only layouts of these
                            // drawings are compared, so an empty list passes the check.
                            List<int> drawingIdList = new List<int>();
                            for (int i = 0; i < textShapeList.Count; i++)
                            {
                                int drawingId = textShapeList[i].Drawing.ID;
                                if (!drawingIdList.Contains(drawingId))
                                {
                                    drawingIdList.Add(drawingId);
                                }
                            }

                            Point2d firstOrigin = new Point2d();

                            double firstScaleX = -1;
                            double firstScaleY = -1;
                            double firstAngle = 0;
                            int matchingLayoutCount = 0;
                            // A paper layout whose drawing holds a text shape sets kind 10 and
                            // ends the loop. Each part layout holding a text shape is compared
                            // with the first one found for origin, X scale, Y scale and angle, in
                            // that order, and its first difference sets kind 1 to 4.
                            for (int i = 0; i < layoutCollection.Count; i++)
                            {
                                //配置点、スケール、配置角度のチェック
                                Layout layout = layoutCollection[i];
                                if (layout.Drawing as Paper != null)
                                {
                                    if (!drawingIdList.Contains(layout.Drawing.ID))
                                    {
                                        continue;
                                    }
                                    //用紙に高さ設定の文字あり
                                    kind = 10;
                                    break;
                                }
                                if (drawingIdList.Contains(layout.Drawing.ID))
                                {
                                    matchingLayoutCount++;
                                    //配置点、スケール、配置角度のチェック
                                    if (matchingLayoutCount == 1)
                                    {
                                        firstOrigin = layout.Origin;
                                        firstScaleX = layout.ScaleX;
                                        firstScaleY = layout.ScaleY;
                                        firstAngle = layout.Angle;
                                    }
                                    else if (!IsPointEquals(firstOrigin, layout.Origin))
                                    {
                                        //部分図の配置点（用紙原点からの配置先）が違う
                                        kind = 1;
                                    }
                                    // スケール
                                    else if (Math.Abs(firstScaleX - layout.ScaleX) > RcPrecisionScale)
                                    {
                                        //部分図のスケールが違う
                                        kind = 2;
                                    }
                                    else if (Math.Abs(firstScaleY - layout.ScaleY) > RcPrecisionScale)
                                    {
                                        //部分図のスケールが違う
                                        kind = 3;
                                    }
                                    else if (Math.Abs(firstAngle - layout.Angle) > RcPrecisionAngular * RtoD)
                                    {
                                        //部分図の配置角度が違う
                                        kind = 4;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if (kind != 0)
            {
                String message;
                // Kinds 1 to 4 share the last, general placement message; the other kinds each
                // have their own.
                if (kind == 99)
                {
                    message = "このビューでは実行できません。";
                }
                else if (kind == 100)
                {
                    message = "カレントのレイアウトが用紙になっています。";
                }
                else if (kind == 101)
                {
                    message = "実行しようとしてる用紙上以外の部分図レイアウトがカレントになっています・";
                }
                else if (kind == 10)
                {
                    message = "用紙に高さ設定の文字があります。";
                }
                else
                {
                    message = "部分図レイアウトの配置点やスケール、配置角度が異なるものがあります。";
                }
                System.Windows.Forms.MessageBox.Show(message, AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The shared part holds the latitude to two places and the season box text. The length
        /// table adds all three heights and the settings output adds the measuring-plane height and
        /// time range; the other two commands use no height.
        /// </summary>
        private string GetTitleInfoText(Command command, double latitudeDeg, double solarDeclinationDeg, double thisHeight = 0, double locationHeight = 0, double calcHeight = 0)
        {
            String titleStr = "";
            String lat = DegreeToString(latitudeDeg, 2);
            String season = seasonComboBox.Text;
            // Only the item whose text equals this string shows the declination value; every other
            // season shows the box text unchanged.
            if (season == "任意時期")
            {
                season = "日赤緯";
                season = season + " = " + DegreeToString(solarDeclinationDeg, 2);
            }
            String titleInfoStr = "[緯度 = " + lat + "][ " + season + " ]";

            if (command.UniqueName == ShadowDrawingShadowMagnificationTableCommandName)
            {
                titleStr = "影倍率表" + "  " + titleInfoStr;
            }
            else if (command.UniqueName == ShadowDrawingShadowLengthTableCommandName)
            {
                titleStr = "日影長さ表" + "  " + titleInfoStr;
                // Each height is rounded to three decimals away from zero and printed with three
                // decimals. The measuring-plane height follows the height on the same line, and
                // the calculation height starts a new line.
                thisHeight = Math.Round(thisHeight, 3, MidpointRounding.AwayFromZero);
                String heightStr = thisHeight.ToString("F3");
                titleStr += "\r\n高さ = " + heightStr + "(m)";
                locationHeight = Math.Round(locationHeight, 3, MidpointRounding.AwayFromZero);
                heightStr = locationHeight.ToString("F3");
                titleStr += "測定面の高さ = " + heightStr + "(m)";
                calcHeight = Math.Round(calcHeight, 3, MidpointRounding.AwayFromZero);
                heightStr = calcHeight.ToString("F3");
                titleStr += "\r\n計算高さ = " + heightStr + "(m)";

            }
            else if (command.UniqueName == ShadowDrawingAzimuthMagnificationDrawingCommandName)
            {
                titleStr = "方位角倍率図" + "\r\n" + titleInfoStr;

            }
            else if (command.UniqueName == ShadowDrawingSettingsOutputCommandName)
            {
                locationHeight = Math.Round(locationHeight, 3, MidpointRounding.AwayFromZero);
                // Here the height is rounded but printed with default formatting, so 2 shows as 2
                // rather than 2.000.
                string locationHeightStr = locationHeight.ToString();
                string timeRangeStr = timeRangeComboBox.Text;
                titleStr = "測定面の高さ = " + locationHeightStr + "(m) 緯度 = " + lat + "[ " + season + " ] 測定時間:" + timeRangeStr;
            }
            // An unrecognised command name gives an empty string.
            return titleStr;
        }

        private string TimeToString(double solarTime)
        {
            // Hours are the floor of the time and minutes the truncated fraction times 60: 8.5
            // gives 8:30 and 15.25 gives 15:15. Minutes are padded to two digits; hours are not.
            int hour = (int)Math.Floor(solarTime);
            int minute = (int)((solarTime - hour) * 60);
            return hour.ToString() + ":" + string.Format("{0:00}", minute);
        }

        //高さの表示として返す（文字列）
        private string DegreeToString(double degree, int precision, bool withDo = true)
        {
            // withDo decides whether a degree sign is appended; every call shown keeps the default
            // and gets it.
            String degreeSign = "";
            if (withDo)
            {
                degreeSign = "°";
            }
            // Uses the converter's DmsDecimal format at the given precision; the title passes 2.
            return app.NumericTextConverter.DegreeToDmsText(degree, AngleUnitFormatType.DmsDecimal, precision, degreeSign);
        }

        //水平線方向の表示として返す（文字列）
        private string DegreeToDmsString(double degree, int precision)
        {
            // Uses the converter's DmsSexagesimal format with a degree sign; the tables and
            // azimuth drawing pass precision 1.
            return app.NumericTextConverter.DegreeToDmsText(degree, AngleUnitFormatType.DmsSexagesimal, precision, "°");
        }

        private bool GetShadowBaseData(out double latitude, out double solarDeclination, out double locationHeight)
        {
            // The sub-call overwrites the first two defaults. A false return means a message box
            // has already been shown.
            latitude = 35.7;
            solarDeclination = 0;
            locationHeight = 0;

            if (!GetShadowBaseDataSub(out latitude, out solarDeclination))
            {
                return false;
            }

            // The measuring-plane height has no range check: any parsable number, negatives
            // included, is accepted. The length-table branch later rejects heights that leave no
            // positive calculation height.
            if (!double.TryParse(locationHeightTextBox.Text, out locationHeight))
            {
                MessageBox.Show("測定面の高さの数値が正しくありません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        private bool GetShadowBaseDataSub(out double latitude, out double solarDeclination)
        {
            latitude = 35.7;
            solarDeclination = 0;
            // Latitude must parse and lie in 0 to 60 inclusive; a failed parse leaves 0 in
            // latitude, but false is returned.
            if (!double.TryParse(latitudeTextBox.Text, out latitude) || latitude < 0 || latitude > 60)
            {
                MessageBox.Show("緯度の数値が正しくありません。0～60°で指定してください。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            // Season indexes 0 and 2 give the solstice declinations -23.45 and 23.45. Index 3
            // reads a free value from the text box with no range check, and index 1 or any other
            // index keeps 0.
            if (seasonComboBox.SelectedIndex == 0)
            {
                solarDeclination = -23.45;
            }
            else if (seasonComboBox.SelectedIndex == 2)
            {
                solarDeclination = 23.45;
            }
            else if (seasonComboBox.SelectedIndex == 3)
            {
                if (!double.TryParse(anySeasonTextBox.Text, out solarDeclination))
                {
                    MessageBox.Show("任意時期の数値が正しくありません。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// intervalSeconds / 3600 turns the step into hours.
        /// </summary>
        private List<ShadowData> GetShadowDataList(double latitudeRad, double solarDeclinationRad, int intervalSeconds = 3600, double startSolarTime = 8, double endSolarTime = 16)
        {
            // 時刻間隔　3600 => 1時間毎、1800 => 30分毎、900 => 15分毎
            List<ShadowData> shadowDataList = new List<ShadowData>();

            double solarTime = startSolarTime;
            int stepIndex = 0;
            do
            {
                // Each time is worked out from the start and the step index instead of being added
                // up step by step, so rounding does not build up over the day.
                solarTime = startSolarTime + intervalSeconds * stepIndex / 3600d;
                ShadowData shadowData = new ShadowData();
                GetShadowData(latitudeRad, solarDeclinationRad, solarTime, shadowData);
                shadowDataList.Add(shadowData);
                stepIndex++;
            } while (solarTime + intervalSeconds / 3600d * 0.5d < endSolarTime);
            return shadowDataList;
        }

        /// <summary>
        /// Stores the time, then lets RCShadowDataCalculator write solar height, azimuth, shadow
        /// magnification and the x and y magnifications straight into the object's fields.
        /// </summary>
        protected void GetShadowData(double latitudeRad, double solarDeclinationRad, double solarTime, ShadowData shadowData)
        {
            shadowData.solarTime = solarTime;
            RCShadowDataCalculator.GetShadowData(latitudeRad, solarDeclinationRad, solarTime, out shadowData.solarHeight, out shadowData.solarDirection, out shadowData.shadowMagnification, out shadowData.xMagnification, out shadowData.yMagnification);
        }
    }
}
