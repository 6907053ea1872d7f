/*
 * Builds the CAD shapes for a sky-map diagram and returns each group as a List<Shape> on the
 * current layer. The groups are scale circles and radial lines, compass ticks with N/W/S/E labels,
 * sun paths for up to three seasons, orthographic-projection outlines, the outer circle, and a
 * block of info text. Styling comes from the shared customSettings and addInSettings. Shapes are
 * made through the shared app.ShapeFactory, and the info block reads the form's check boxes to
 * pick its rows. The sun paths are first laid out with the center as origin, then rotated by
 * dueNorthDeg + 270 at the end. Two helpers sit alongside: a test for whether two 3D base lines
 * share an endpoint, and a routine that numbers base lines in one running sequence.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Geometry;


namespace ZalmeRex
{
    public partial class DockingBarUserControl : UserControl
    {
        public bool IsConnectedBaseLine3D(BaseLine3D baseLine1, BaseLine3D baseLine2)
        {
            //ベースライン１：水平線始点
            Point2d point1 = baseLine1.line.StartPoint;
            //ベースライン１：水平線終点
            Point2d point2 = baseLine1.line.EndPoint;
            //ベースライン１：指定高さ始点
            double height1 = baseLine1.startPointHeight;
            //ベースライン１：指定高さ終点
            double height2 = baseLine1.endPointHeight;
            //ベースライン２：水平線始点
            Point2d point11 = baseLine2.line.StartPoint;
            //ベースライン２：水平線終点
            Point2d point12 = baseLine2.line.EndPoint;
            //ベースライン２：指定高さ始点
            double height11 = baseLine2.startPointHeight;
            //ベースライン２：指定高さ終点
            double height12 = baseLine2.endPointHeight;

            //辺が連続しているかを判断　始点と始点(#1)　始点と終点(#2)   終点と始点(#3)　終点と終点(#4)
            if ((IsPointEquals(point1, point11) && Math.Abs(height1 - height11) <= RcPrecisionConfusion) ||
                (IsPointEquals(point1, point12) && Math.Abs(height1 - height12) <= RcPrecisionConfusion) ||
                (IsPointEquals(point2, point11) && Math.Abs(height2 - height11) <= RcPrecisionConfusion) ||
                (IsPointEquals(point2, point12) && Math.Abs(height2 - height12) <= RcPrecisionConfusion))
            {
                // Reached as soon as one of the four end pairings matches; the || chain stops at
                // the first match.
                return true;
            }
            else
            {
                // No end pairing matches in both plan and height, so the lines are not treated as
                // continuous.
                return false;
            }
        }

        /// <summary>
        /// Builds the angle scale. Circles are drawn at radius R·cos(k·step) for each multiple of
        /// scaleAngleDeg below 90°, and radial lines are drawn every scaleAngleDeg around the full
        /// circle. All use the measure color and line width, with the line type alternating between
        /// two settings.
        /// </summary>
        List<Shape> CreateScaleShapeList(Point2d centerPoint, double hemisphereRadius, double dueNorthDeg, double scaleAngleDeg, Document doc, Layer currentLayer)
        {
            // Circles are added first and radial lines after them, so the list holds all circles
            // before any line.
            List<Shape> scaleShapeList = new List<Shape>();

            // 同心円
            int count = (int)(90 / scaleAngleDeg);
            // Starting at n = 1 and stopping before count leaves out 0° (radius R, which is the
            // rim) and 90° when it divides exactly (radius 0). With step 10, count = 9 and circles
            // are drawn for 10°…80°. The int cast truncates, so step 35 gives count 2 and only the
            // 35° circle.
            for (int n = 1; n < count; n++)
            {
                double angle = scaleAngleDeg * n;
                // Altitude maps to radius by cosine. Example: R = 100 and angle 60 gives r = 50;
                // angle 30 gives about 86.6.
                double r = hemisphereRadius * Math.Cos(ToRadian(angle));
                CircleShape circleShape = app.ShapeFactory.CreateCircle(centerPoint, r);
                circleShape.ColorNumber = customSettings.memeasureColorNumber;
                // Even n takes line type 1 and odd n takes line type 2, so neighbouring circles
                // differ.
                if (n % 2 == 0)
                {
                    circleShape.LinetypeNumber = customSettings.memeasureLineTypeNumber1;
                }
                else
                {
                    circleShape.LinetypeNumber = customSettings.memeasureLineTypeNumber2;
                }
                circleShape.LinewidthNumber = customSettings.memeasureLinewidthNumber;
                circleShape.Layer = currentLayer;
                scaleShapeList.Add(circleShape);
            }

            // 放射線
            count = (int)(360 / scaleAngleDeg);
            // count is 360 / step truncated; step 10 gives 36 lines, n = 0…35. A step that does
            // not divide 360 leaves a gap before the first line.
            for (int n = 0; n < count; n++)
            {
                // Each radial line starts as a rim point on the +X side of the center. It is then
                // rotated by n·step + dueNorthDeg + 90 degrees, so n = 0 lies 90° plus the north
                // offset from +X.
                Point2d point = new Point2d(centerPoint.X + hemisphereRadius, centerPoint.Y);
                point = app.Geometry.RotatePoint(point, centerPoint, scaleAngleDeg * n + dueNorthDeg + 90d);
                LineShape lineShape = app.ShapeFactory.CreateLine(centerPoint, point);
                lineShape.ColorNumber = customSettings.memeasureColorNumber;
                // Even lines take line type 1 and odd lines take line type 2, matching the circle
                // scheme.
                if (n % 2 == 0)
                {
                    lineShape.LinetypeNumber = customSettings.memeasureLineTypeNumber1;
                }
                else
                {
                    lineShape.LinetypeNumber = customSettings.memeasureLineTypeNumber2;
                }
                lineShape.LinewidthNumber = customSettings.memeasureLinewidthNumber;
                lineShape.Layer = currentLayer;
                scaleShapeList.Add(lineShape);
            }
            return scaleShapeList;
        }

        /// <summary>
        /// NESW方位の作図オブジェクトを作成する
        /// </summary>
        List<Shape> CreateEWSNShapeList(Point2d centerPoint, double hemisphereRadius, double dueNorthDeg, Document doc, Layer currentLayer)
        {
            // One tick and one label are made per direction, so the list holds eight shapes in
            // line, text order for N, W, S, E.
            List<Shape> EWSNShapeList = new List<Shape>();
            // Each tick runs outward from the rim with length R·directionLineRatio. Example: R =
            // 100 and ratio 0.1 give ticks from radius 100 to 110.
            double lineLength = hemisphereRadius * customSettings.directionLineRatio;
            string[] names = new string[] { "N", "W", "S", "E", };
            // Label height is set equal to the tick length.
            double textHeight = lineLength;
            for (int n = 0; n < 4; n++)
            {
                // N sits at dueNorthDeg + 90, and W, S, E follow at +90° steps in the order of
                // names. The label angle fitAng is the same rotation minus 90.
                double angle = 90 * n + dueNorthDeg + 90.0f;
                Point2d pointS = new Point2d(centerPoint.X + hemisphereRadius, centerPoint.Y);
                pointS = app.Geometry.RotatePoint(pointS, centerPoint, angle);
                Point2d pointE = new Point2d(centerPoint.X + hemisphereRadius + lineLength, centerPoint.Y);
                pointE = app.Geometry.RotatePoint(pointE, centerPoint, angle);
                LineShape lineShape = app.ShapeFactory.CreateLine(pointS, pointE);
                // Document defaults are copied first. The color and width settings then override
                // them only when they are 0 or more, so a negative setting keeps the default.
                doc.BasicShapeSettings.CopyToShape(lineShape);
                if (customSettings.skymap_CircleShapeLineColorNumber >= 0)
                {
                    lineShape.ColorNumber = customSettings.skymap_CircleShapeLineColorNumber;
                }
                lineShape.LinetypeNumber = 1;
                if (customSettings.skymap_CircleShapeLinewidthNumber >= 0)
                {
                    lineShape.LinewidthNumber = customSettings.skymap_CircleShapeLinewidthNumber;
                }
                lineShape.Layer = currentLayer;
                EWSNShapeList.Add(lineShape);

                //文字列
                string name = names[n];
                double fitAng = 90 * n + dueNorthDeg;
                // The label is centered on the outer end of the tick (MiddleCenter), so it is
                // centered on the tick's outer end.
                AddTextShape(EWSNShapeList, name, pointE, fitAng, textHeight, 0, Alignment.MiddleCenter, customSettings.triclinicTextColorNumber, doc, currentLayer);
            }
            return EWSNShapeList;
        }

        /// <summary>
        /// 太陽軌跡の作図オブジェクトを作成する
        /// </summary>
        List<Shape> CreateSolarTrajectoryShapeList(Point2d centerPoint, double hemisphereRadius, double dueNorthDeg, double latitudeDeg, bool interval10Minutes, bool drawSeasonsSolarTrajectoryFlg, double textHeight, List<Shape> solarSeasonNameShape, Document doc, Layer currentLayer)
        {
            // Plots the sun path from 8:00 to 16:00 for the winter solstice, or for winter,
            // equinox and summer when drawSeasonsSolarTrajectoryFlg is set. Each sample's altitude
            // h and azimuth are placed at radius R·cos h and turned by the azimuth. Consecutive
            // samples are joined by line segments and marked at each hour. The season name for
            // each path is added to the caller's solarSeasonNameShape list, not to the returned
            // list.
            List<Shape> solarTrajectoryShapeList = new List<Shape>();
            double latitudeRad = latitudeDeg * DtoR;
            int startHour = 8;
            int endHour = 16;
            // The sample step is 600 seconds (10 minutes), so 6 steps make one hour.
            int interval = 600;
            // Hour markers are half the text height; the 10-minute markers at the bottom are half
            // of that again.
            double hourMarkerSize = textHeight * 0.5;
            // This circle is never added to any list; it serves only as the target for the
            // vertical ray that places each season name.
            CircleShape hemisphereShape = app.ShapeFactory.CreateCircle(centerPoint, hemisphereRadius);
            doc.BasicShapeSettings.CopyToShape(hemisphereShape);

            int seasonCount = 1;
            if (drawSeasonsSolarTrajectoryFlg)
            {
                seasonCount = 3;
            }
            for (int season = 0; season < seasonCount; season++)
            {
                // Season 0 uses declination −23.45°, season 1 uses 0 and season 2 uses +23.45°,
                // all held in radians.
                double declination = -23.45 * Math.PI / 180.0;//23.45度的弧度表示
                string seasonName = "冬至 太陽軌跡";
                if (season == 1)
                {
                    declination = 0;
                    seasonName = "春秋分 太陽軌跡";
                }
                else if (season == 2)
                {
                    declination = 23.45 * Math.PI / 180.0;
                    seasonName = "夏至 太陽軌跡";
                }

                //1から順に加算減算すると誤差が発生するので、整数でループ回数を指定して
                //計算経過時間を求める。
                Point2d prePoint = new Point2d();
                double hour = 0.0;
                int count = 0;
                while (true)
                {
                    // Example: count = 3 gives 8 + 1800/3600 = 8.5, so 8:30.
                    hour = startHour + interval * count / 3600.0;
                    double height = (double)RCShadowDataCalculator.GetSolarHeight(latitudeRad, declination, hour);//太陽高度
                    double dirRad = (double)RCShadowDataCalculator.GetSolarDirection(latitudeRad, declination, hour, height);//太陽方位
                    // h is used as radians, so altitude 0 lands on the rim and 90° on the center.
                    // Example: R = 100 and h = 30° give a radius of about 86.6.
                    double projectedRadius = hemisphereRadius * Math.Cos(height);//太陽高度値によって計算される半径の長さ
                    Point2d rpoint = new Point2d(centerPoint.X + projectedRadius, centerPoint.Y);
                    double dirDeg = dirRad * RtoD;
                    // The azimuth is converted to degrees because RotatePoint is given degrees
                    // here, as the other calls in this file pass degree values.
                    rpoint = app.Geometry.RotatePoint(rpoint, centerPoint, dirDeg);

                    // The first sample (8:00) always gets a full-size marker. It also gets an "8"
                    // label shifted one text height to the left, right-aligned so it ends at that
                    // point.
                    if (count == 0)
                    {
                        //最初のbeだけ必ず書き入れ
                        AddPointMarkerShape(solarTrajectoryShapeList,
                                            rpoint, RootPro.RootProCAD.PointMarkerType.DoubleCircle,
                                            hourMarkerSize,
                                            customSettings.sunPointMarkerLColorNumber,
                                            doc, currentLayer);

                        //測定時刻
                        string timeText = startHour.ToString();
                        Point2d textPoint = new Point2d(rpoint.X - textHeight, rpoint.Y);
                        AddTextShape(solarTrajectoryShapeList, timeText, textPoint, 90,
                                            textHeight, 0,
                                            Alignment.MiddleRight, customSettings.triclinicTextColorNumber,
                                            doc, currentLayer);
                    }
                    else
                    {
                        //１０分間隔が指定されていた場合は、10分間隔おきに表示
                        //１０分間隔が指定されていない場合は、１時間ごとに表示
                        //prePointから現在のrpointの間を結ぶ線分を描く
                        LineShape arc = app.ShapeFactory.CreateLine(prePoint, rpoint);
                        doc.BasicShapeSettings.CopyToShape(arc);
                        // Only a color setting of 0 or more overrides the document default color;
                        // line type and width are fixed at 1.
                        if (customSettings.sunLineColorNumber >= 0)
                        {
                            arc.ColorNumber = customSettings.sunLineColorNumber;
                        }
                        arc.LinetypeNumber = 1;
                        arc.LinewidthNumber = 1;
                        arc.Layer = currentLayer;
                        // A segment from the previous sample is drawn for every count after 0, so
                        // the curve keeps 10-minute resolution whichever marker mode is chosen.
                        solarTrajectoryShapeList.Add(arc);

                        //1時間ごとにマーク
                        //10分間隔が指定されているとき
                        if (interval10Minutes)
                        {
                            // In 10-minute mode, samples off the hour get a small marker in the S
                            // color, and samples on the hour (count a multiple of 6) get the full
                            // marker in the L color.
                            if (count % 6 != 0)
                            {
                                AddPointMarkerShape(solarTrajectoryShapeList,
                                    rpoint, RootPro.RootProCAD.PointMarkerType.DoubleCircle,
                                    hourMarkerSize * 0.5,
                                    customSettings.sunPointMarkerSColorNumber,
                                    doc, currentLayer);
                            }
                            else
                            {
                                // Every hour point gets the full marker, but only the 16:00 point
                                // passes the endHour test below. So the time labels on each path
                                // are just "8" and "16".
                                AddPointMarkerShape(solarTrajectoryShapeList,
                                    rpoint, RootPro.RootProCAD.PointMarkerType.DoubleCircle,
                                    hourMarkerSize,
                                    customSettings.sunPointMarkerLColorNumber,
                                    doc, currentLayer);

                                //測定時刻(countが6(1時間)ごとに)
                                if (Math.Abs(hour - endHour) <= RcPrecisionConfusion)
                                {
                                    //測定時刻
                                    string timeText = endHour.ToString();
                                    Point2d textPoint = new Point2d(rpoint.X - textHeight, rpoint.Y);
                                    AddTextShape(solarTrajectoryShapeList, timeText, textPoint, 90,
                                        textHeight, 0,
                                        Alignment.MiddleRight, customSettings.triclinicTextColorNumber,
                                        doc, currentLayer);

                                    //太陽の季節名
                                    double margin = textHeight * 1.5;
                                    // Example: textHeight 5 gives a margin of 7.5, used both above
                                    // the ray hit and as the fallback offset.
                                    Point2d textPoint2 = new Point2d(rpoint.X, rpoint.Y + margin);
                                    // A vertical ray from the 16:00 point finds the rim of the
                                    // hemisphere circle above it, so the season name sits just
                                    // outside the circle; if nothing is hit it stays textHeight *
                                    // 1.5 above the point.
                                    HalfInfiniteLineShape hlShape = app.ShapeFactory.CreateHalfInfiniteLine(rpoint, 90);
                                    IntersectionPoint[] ips = hemisphereShape.GetIntersectionPoint(hlShape);
                                    if (ips.Length != 0)
                                    {
                                        // PointOnShape1 is taken from the first intersection,
                                        // which belongs to hemisphereShape, the shape the call was
                                        // made on.
                                        textPoint2.Y = ips[0].PointOnShape1.Point.Y + margin;
                                    }
                                    // The season name is placed bottom-centered in the caller's
                                    // list, so it grows upward away from the circle.
                                    AddTextShape(solarSeasonNameShape, seasonName, textPoint2, 90,
                                        textHeight, 0,
                                        Alignment.BottomCenter, customSettings.triclinicTextColorNumber,
                                        doc, currentLayer);
                                }
                            }
                        }
                        // 1時間ごとにだけマークする
                        else
                        {
                            // In hourly mode, only counts that are multiples of 6 get a marker;
                            // the 10-minute segments are still drawn.
                            if (count % 6 == 0)
                            {
                                AddPointMarkerShape(solarTrajectoryShapeList,
                                    rpoint, RootPro.RootProCAD.PointMarkerType.DoubleCircle,
                                    hourMarkerSize,
                                    customSettings.sunPointMarkerLColorNumber,
                                    doc, currentLayer);

                                //測定時刻(countが6(1時間)ごとに)
                                if (Math.Abs(hour - endHour) <= RcPrecisionConfusion)
                                {
                                    //測定時刻
                                    string timeText = endHour.ToString();
                                    Point2d textPoint = new Point2d(rpoint.X - textHeight, rpoint.Y);
                                    AddTextShape(solarTrajectoryShapeList, timeText, textPoint, 90,
                                        textHeight, 0,
                                        Alignment.MiddleRight, customSettings.triclinicTextColorNumber,
                                        doc, currentLayer);

                                    //太陽の季節名
                                    double margin = textHeight * 1.5;
                                    Point2d textPoint2 = new Point2d(rpoint.X, rpoint.Y + margin);
                                    HalfInfiniteLineShape hlShape = app.ShapeFactory.CreateHalfInfiniteLine(rpoint, 90);
                                    IntersectionPoint[] ips = hemisphereShape.GetIntersectionPoint(hlShape);
                                    if (ips.Length != 0)
                                    {
                                        textPoint2.Y = ips[0].PointOnShape1.Point.Y + margin;
                                    }
                                    AddTextShape(solarSeasonNameShape, seasonName, textPoint2, 90,
                                        textHeight, 0,
                                        Alignment.BottomCenter, customSettings.triclinicTextColorNumber,
                                        doc, currentLayer);
                                }
                            }
                        }
                    }

                    // The current sample becomes the start of the next segment; prePoint's initial
                    // value is never used because count 0 draws no segment.
                    prePoint = rpoint;
                    // The stop test adds half a step so rounding cannot skip 16:00. At count 47,
                    // 15.833 + 0.083 < 16 and the loop continues. At count 48, hour is 16 and the
                    // loop ends, leaving 49 samples and 48 segments per season.
                    count++;
                    //時間で打ち切る
                    if ((hour + interval / 3600.0 * 0.5) >= endHour) break;
                }
            }

            //作図された太陽軌跡と文字列を回転する
            RotateAndMirrorShapes(solarTrajectoryShapeList, centerPoint, dueNorthDeg + 270, dueNorthDeg + 270);

            // Season names get only Shape.Rotate, by the same angle. Every shape already in the
            // list is turned, including any the caller put there before this call.
            foreach (Shape shape in solarSeasonNameShape)
            {
                shape.Rotate(centerPoint, dueNorthDeg + 270);
            }

            // The returned list holds segments, markers and time labels for all seasons, already
            // rotated.
            return solarTrajectoryShapeList;
        }

        /// <summary>
        /// ベースライン毎に連番をつける
        /// </summary>
        void UpdateBaseLine3DPositionNumber(List<BaseLine3D> baseLine3DList, List<BaseLine3D> overhangBaseLine3DList)
        {
            // Numbering runs through the main list and then the overhang list in order. The value
            // returned by SetPositionNumber is used as the start for the next line, so overhang
            // lines continue the sequence instead of restarting at 1.
            int num = 1;
            foreach (BaseLine3D baseLine3D in baseLine3DList)
            {
                num = baseLine3D.SetPositionNumber(num);
            }

            foreach (BaseLine3D overhangBaseLine3D in overhangBaseLine3DList)
            {
                num = overhangBaseLine3D.SetPositionNumber(num);
            }
        }

        /// <summary>
        /// OrthographicProjectionShapeリストをLineShapeに変換する
        /// </summary>
        /// <param name="orthographicProjectionShapeList">一時床投影軌跡と延長線列リスト</param>
        /// <param name="overhangOrthographicProjectionShapeList">一時床投影軌跡と延長線グリッドリスト</param>
        /// <returns>LineShapeリスト</returns>
        List<Shape> CreateOrthographicProjectionShapeList(List<OrthographicProjectionShape> orthographicProjectionShapeList, List<OrthographicProjectionShape> overhangOrthographicProjectionShapeList, List<LinePoints> cornerLines, Document doc, Layer currentLayer)
        {
            // The polylines from both projection lists are styled in place and added to the
            // result, as the same objects. New LineShapes are created only for the corner lines.
            List<Shape> shapeList = new List<Shape>();
            foreach (OrthographicProjectionShape orthographicProjectionShape in orthographicProjectionShapeList)
            {
                PolylineShape shape = orthographicProjectionShape.polylineShape;
                // The document defaults come first. The color and width settings override them
                // only when they are 0 or more, and the line type is forced to 1.
                doc.BasicShapeSettings.CopyToShape(shape);
                shape.Layer = currentLayer;
                if (customSettings.orthographicProjection_LineColorNumber >= 0)
                {
                    shape.ColorNumber = customSettings.orthographicProjection_LineColorNumber;
                }
                shape.LinetypeNumber = 1;
                if (customSettings.orthographicProjection_LinewidthNumber >= 0)
                {
                    shape.LinewidthNumber = customSettings.orthographicProjection_LinewidthNumber;
                }
                shapeList.Add(shape);
            }

            foreach (OrthographicProjectionShape orthographicProjectionShape in overhangOrthographicProjectionShapeList)
            {
                PolylineShape shape = orthographicProjectionShape.polylineShape;
                doc.BasicShapeSettings.CopyToShape(shape);
                shape.Layer = currentLayer;
                if (customSettings.orthographicProjection_LineColorNumber >= 0)
                {
                    shape.ColorNumber = customSettings.orthographicProjection_LineColorNumber;
                }
                shape.LinetypeNumber = 1;
                if (customSettings.orthographicProjection_LinewidthNumber >= 0)
                {
                    shape.LinewidthNumber = customSettings.orthographicProjection_LinewidthNumber;
                }
                shapeList.Add(shape);
            }

            foreach (LinePoints cornerLine in cornerLines)
            {
                // Each corner line becomes a new segment between its two stored points, with the
                // same styling as the polylines.
                LineShape shape = app.ShapeFactory.CreateLine(cornerLine.point1, cornerLine.point2);
                doc.BasicShapeSettings.CopyToShape(shape);
                shape.Layer = currentLayer;
                if (customSettings.orthographicProjection_LineColorNumber >= 0)
                {
                    shape.ColorNumber = customSettings.orthographicProjection_LineColorNumber;
                }
                shape.LinetypeNumber = 1;
                if (customSettings.orthographicProjection_LinewidthNumber >= 0)
                {
                    shape.LinewidthNumber = customSettings.orthographicProjection_LinewidthNumber;
                }
                shapeList.Add(shape);
            }
            return shapeList;
        }

        /// <summary>
        /// 大円オブジェクトを作成する
        /// </summary>
        List<Shape> CreateSkymapCircleShapeList(Point2d centerPoint, double hemisphereRadius, Document doc, Layer currentLayer)
        {
            // Returns a one-element list holding the rim circle of radius hemisphereRadius. It is
            // styled like the direction ticks, with negative settings keeping the document
            // default.
            List<Shape> shapeList = new List<Shape>();
            CircleShape shape = app.ShapeFactory.CreateCircle(centerPoint, hemisphereRadius);
            doc.BasicShapeSettings.CopyToShape(shape);
            shape.Layer = currentLayer;
            if (customSettings.skymap_CircleShapeLineColorNumber >= 0)
            {
                shape.ColorNumber = customSettings.skymap_CircleShapeLineColorNumber;
            }
            shape.LinetypeNumber = 1;
            if (customSettings.skymap_CircleShapeLinewidthNumber >= 0)
            {
                shape.LinewidthNumber = customSettings.skymap_CircleShapeLinewidthNumber;
            }
            shapeList.Add(shape);
            return shapeList;
        }

        /// <summary>
        /// Skyrate、係数情報
        /// CheckBoxが選択されている場合は付け足す
        /// </summary>
        List<Shape> CreateSkyRateBasicInfoShapes(int samplingPointNumber,
                                                    Point2d centerPoint, double hemisphereRadius, double textHeight,
                                                    string scaleText,
                                                    double latitudeDeg, double locationHeight,
                                                    TriclinicMode triclinicMode,
                                                    TriclinicSkyRateAttribute triclinicSkyRateAttribute,
                                                    bool drawNWSEFlg,
                                                    bool onlySkyRate,
                                                    Document doc, Layer currentLayer,
                                                    out BndBox infoShapesBndBox)
        {
            // Stacks text rows downward, each aligned top-left at ptTxt, and reports their
            // combined bounds through infoShapesBndBox.
            List<Shape> infoShape = new List<Shape>();

            infoShapesBndBox = null;

            // When onlySkyRate is set, the block starts at the circle center.
            Point2d ptTxt = new Point2d(centerPoint.X, centerPoint.Y);
            if (!(onlySkyRate))
            {
                ptTxt.X = centerPoint.X;
                // Otherwise the block starts two text heights below the rim. When the direction
                // ticks are drawn, it also clears the tick length plus one text height. Example:
                // center Y = 0, R = 100, text 5 and ratio 0.1 give Y = −110, or −125 with ticks.
                ptTxt.Y = centerPoint.Y - hemisphereRadius - textHeight * 2;
                if (drawNWSEFlg)
                {
                    ptTxt.Y -= hemisphereRadius * customSettings.directionLineRatio + textHeight;
                }
            }
            // Rows after the first move down by textHeight + 0.5·textHeight; text 5 gives a pitch
            // of 7.5.
            double rowInterval = textHeight * 0.5f;

            // realRowIndex counts the rows already placed. The first row drawn stays at the start
            // point, whichever check box it comes from.
            int realRowIndex = 0;

            string cellText = "";

            //図面測定点番号
            if (samplingPointNumberCheckBox.Checked)
            {
                if (realRowIndex > 0)
                {
                    ptTxt.Y -= textHeight + rowInterval;
                }

                cellText = samplingPointNumber.ToString();
                cellText = "測定点 " + customSettings.samplingNumberHeadText + cellText;

                AddTextShape(infoShape, cellText, ptTxt, 0, textHeight, 0,
                                Alignment.TopLeft, customSettings.triclinicTextColorNumber,
                                doc, currentLayer);
                realRowIndex++;
            }

            //水平円射影モードの場合
            if (!(onlySkyRate))
            {
                //目盛間隔
                if (scaleText != "")
                {
                    if (realRowIndex > 0)
                    {
                        ptTxt.Y -= textHeight + rowInterval;
                    }

                    // The sampling-point and scale rows appear only when their condition holds;
                    // the rows close up so that no blank space is left.
                    string scale = scaleText == "" ? "0°" : scaleText;
                    cellText = "目盛間隔 " + scale;

                    AddTextShape(infoShape, cellText, ptTxt, 0, textHeight, 0,
                                    Alignment.TopLeft, customSettings.triclinicTextColorNumber,
                                    doc, currentLayer);
                    realRowIndex++;
                }
                //黄道
                if (solarTrajectoryCheckBox.Checked)
                {
                    if (realRowIndex > 0)
                    {
                        ptTxt.Y -= textHeight + rowInterval;
                    }

                    // The latitude row appears only when the sun-path check box is on, since
                    // latitude is what drives the path.
                    string latitude = DegreeToString(latitudeDeg, 2, true);
                    cellText = "緯度 = " + latitude;

                    AddTextShape(infoShape, cellText, ptTxt, 0, textHeight, 0,
                                    Alignment.TopLeft, customSettings.triclinicTextColorNumber,
                                    doc, currentLayer);
                    realRowIndex++;
                }

                // The height row is always drawn outside onlySkyRate mode.
                if (realRowIndex > 0)
                {
                    ptTxt.Y -= textHeight + rowInterval;
                }
                // Rounding away from zero is applied first; the format string is then built for
                // the same decimals, for example 2 gives "{0:f2}". Example: 3.125 with 2 decimals
                // becomes 3.13.
                double fixedLocationHeight = Math.Round(locationHeight, addInSettings.skymapLengthValueDecimals, MidpointRounding.AwayFromZero);
                string cellVal = string.Format(string.Format("{{0:f{0}}}", addInSettings.skymapLengthValueDecimals), fixedLocationHeight);
                cellText = "正射影 測定面高さ = " + cellVal + " m";

                AddTextShape(infoShape, cellText, ptTxt, 0, textHeight, 0,
                                Alignment.TopLeft, customSettings.triclinicTextColorNumber,
                                doc, currentLayer);
                realRowIndex++;
            }

            //水平円射影面積、正射影面積、天空率
            if (circularProjectionAreaCheckBox.Checked | skyRateCheckBox.Checked)
            {
                // The circle area πR² is rounded per triclinicMode. The projected area and sky
                // rate stay 0 unless a measured attribute is given, and in that case all three
                // values are taken from it.
                double skyMapCircleArea = hemisphereRadius * hemisphereRadius * Math.PI;
                skyMapCircleArea = GetSkymapRoundValue(skyMapCircleArea, triclinicMode, addInSettings.skymapAreaValueDecimals);
                double circularProjectionArea = 0;
                double skyRate = 0;

                //実測時
                if (triclinicSkyRateAttribute != null)
                {
                    skyMapCircleArea = triclinicSkyRateAttribute.skyMapCircleArea;
                    circularProjectionArea = triclinicSkyRateAttribute.circularProjectionArea;
                    skyRate = triclinicSkyRateAttribute.skyRate;
                }

                if (circularProjectionAreaCheckBox.Checked && !(onlySkyRate))
                {
                    if (realRowIndex > 0)
                    {
                        ptTxt.Y -= textHeight + rowInterval;
                    }

                    string cellFormat = string.Format("{{0:f{0}}}", addInSettings.skymapAreaValueDecimals);
                    string cellVal1L = string.Format(cellFormat, skyMapCircleArea);
                    string cellVal1R = string.Format(cellFormat, circularProjectionArea);

                    cellText = "水平円射影面積 " + cellVal1L + " , " + cellVal1R;

                    AddTextShape(infoShape, cellText, ptTxt, 0, textHeight, 0,
                                    Alignment.TopLeft, customSettings.triclinicTextColorNumber,
                                    doc, currentLayer);
                    realRowIndex++;
                }

                // onlySkyRate forces the sky-rate row, but only inside this block. If neither the
                // area nor the sky-rate check box is on, no rate row is drawn even in onlySkyRate
                // mode.
                if ((skyRateCheckBox.Checked) || onlySkyRate)
                {
                    if (realRowIndex > 0)
                    {
                        ptTxt.Y -= textHeight + rowInterval;
                    }

                    // The sky rate is formatted with its own decimal setting and followed by " %".
                    string cellVal2 = string.Format(string.Format("{{0:f{0}}}", addInSettings.skyRateValueDecimals), skyRate);
                    cellText = customSettings.skyRateHeadText + cellVal2 + " %";

                    AddTextShape(infoShape, cellText, ptTxt, 0, textHeight, 0,
                                    Alignment.TopLeft, customSettings.triclinicTextColorNumber,
                                    doc, currentLayer);
                    realRowIndex++;
                }
            }

            // The bounds cover only the rows actually added; they are null when no row was drawn.
            infoShapesBndBox = GetShapesBndBox(infoShape);
            return infoShape;
        }

        /// <summary>
        /// Merges each shape's bounding box, pts[0] and pts[1] as opposite corners, into one box.
        /// The first shape seeds the box and later corners extend it. An empty list returns null.
        /// </summary>
        BndBox GetShapesBndBox(List<Shape> shapes)
        {
            BndBox bndBox = null;
            foreach (Shape shape in shapes)
            {
                Point2d[] pts = shape.GetBoundingBox();
                if (bndBox == null)
                {
                    bndBox = new BndBox(pts[0], pts[1]);
                }
                else
                {
                    bndBox.Add(pts[0]);
                    bndBox.Add(pts[1]);
                }
            }
            return bndBox;
        }
    }
}
