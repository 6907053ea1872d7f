/*
 * Builds the shapes of a sky map drawn around a center point: hatch segments along radial rays,
 * position-number labels with point markers, and the triangles and summed angles behind a sky
 * rate. CreateHatchShapes casts rays at a fixed angular step and collects each ray's crossings
 * with outline polylines (tagged +1) and overhang polylines (tagged -1) through
 * GetIntersectionPointInfo. It sorts them by distance along the ray, and GetCutHatchLineShapes
 * turns them into segments, also reading the ray half a turn away through
 * GetIntersectionPointInfoList. CreateBaseTriangleInfoList keeps the outline crossings visible
 * from the center and groups them by angle into BaseTriangleInfo triangles, the type
 * CreateSkymapPositionTexts matches polyline ends against. CreateSkymapPositionTexts also writes
 * back onto each shared BaseLine3D whether its ends were labeled. IsPointInBuilding tests a point
 * with two horizontal rays, and GetSkyRate sums triangle angles and areas into a
 * TriclinicSkyRateAttribute.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Geometry;

namespace ZalmeRex
{
    public partial class DockingBarUserControl : UserControl
    {
        /// <summary>
        /// 点マーカーシェイプを作成し、リストに格納する
        /// </summary>
        /// <param name="shapes">点マーカーシェイプを格納するリスト（戻り値）</param>
        /// <param name="locatePoint">点マーカーの挿入座標(WCS)</param>
        /// <param name="pointMarkerType">設定パラメータ：点マーカータイプ</param>
        /// <param name="size">設定パラメータ：点マーカーのサイズ(mm)</param>
        /// <param name="colorNumber">設定パラメータ：色番号
        /// 色番号=Shapeから取得される,文字色=-1,現図面の点マーカー色設定値=-2</param>
        /// <param name="doc">図面</param>
        /// <param name="currentLayer">レイヤ</param>
        private PointMarkerShape AddPointMarkerShape(List<Shape> shapes, Point2d locatePoint, PointMarkerType pointMarkerType, double size, int colorNumber, Document doc, Layer currentLayer)
        {
            PointMarkerShape pointMarkerShape = app.ShapeFactory.CreatePointMarker(locatePoint);
            // Copying the drawing's point-marker settings first makes them the defaults. The lines
            // below then always override type and size, but override color only when colorNumber
            // is 0 or more.
            doc.PointMarkerSettings.CopyToShape(pointMarkerShape);
            pointMarkerShape.MarkerType = pointMarkerType;
            pointMarkerShape.Size = size;
            // Any negative number keeps the copied drawing color; callers resolve -1 to a text
            // color before calling, as CreateSkymapPositionTexts does.
            if (colorNumber >= 0)
            {
                pointMarkerShape.ColorNumber = colorNumber;
            }
            pointMarkerShape.Layer = currentLayer;
            // The same marker object is both stored in the caller's list and returned, so a caller
            // can keep adjusting what the list holds.
            shapes.Add(pointMarkerShape);
            return pointMarkerShape;
        }

        /// <summary>
        /// 指定点が建物の中にあるかどうか判別する
        /// </summary>
        private bool IsPointInBuilding(Point2d centerPoint, double hemisphereRadius, List<BaseLine3D> baseLine3DList, List<OrthographicProjectionShape> orthographicProjectionShapeList)
        {
            // Two horizontal rays of length hemisphereRadius are cast from the point, one toward
            // +X and one toward -X, and every crossing is tagged with type 1.
            Point2d point1 = new Point2d(centerPoint.X + hemisphereRadius, centerPoint.Y);
            //十字線のXの＋方向の線でアウトラインとの交点を検査（Intersectionメソッドで評価（面と線の重なり判定））
            LineShape crossLineShape = app.ShapeFactory.CreateLine(centerPoint, point1);
            List<IntersectionPointInfo> intersectionPointInfoList1 = new List<IntersectionPointInfo>();
            GetIntersectionPointInfo(intersectionPointInfoList1, crossLineShape, orthographicProjectionShapeList, 1);
            
            Point2d point2 = new Point2d(centerPoint.X - hemisphereRadius, centerPoint.Y);
            //十字線のXの－方向の線でアウトラインとの交点を検査（Intersectionメソッドで評価（面と線の重なり判定））
            LineShape crossLineShape2 = app.ShapeFactory.CreateLine(centerPoint, point2);
            List<IntersectionPointInfo> intersectionPointInfoList2 = new List<IntersectionPointInfo>();
            GetIntersectionPointInfo(intersectionPointInfoList2, crossLineShape2, orthographicProjectionShapeList, 1);

            // The point counts as inside when a base line hit by the -X ray is reported by
            // IsConnectID as connected to a base line hit by the +X ray. If either ray has no
            // crossings, the loops do not run and the result is false.
            int count1 = intersectionPointInfoList1.Count;
            int count2 = intersectionPointInfoList2.Count;
            for (int j = 0; j < count1; j++)
            {
                int polylineID1 = intersectionPointInfoList1[j].baseLineID;
                for (int k = 0; k < count2; k++)
                {
                    int polylineID2 = intersectionPointInfoList2[k].baseLineID;
                    // Only the -X side ID is looked up; when it has no entry in baseLine3DList,
                    // that pair is skipped.
                    BaseLine3D baseLine3D = baseLine3DList.FirstOrDefault((BaseLine3D o) => o.baseLineID == polylineID2);
                    if (baseLine3D != null && baseLine3D.IsConnectID(polylineID1))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 天空図のハッチングを作成する
        /// </summary>
        private List<Shape> CreateHatchShapes(Point2d centerPoint, double hemisphereRadius, double radialIntervalAngleDeg, List<BaseLine3D> baseLine3DList, List<OrthographicProjectionShape> orthographicProjectionShapeList, List<OrthographicProjectionShape> overhangOrthographicProjectionShapeList, bool isCenterPointInside, bool isInsideTopRoof, Document doc, Layer currentLayer)
        {
            // The ray count truncates, e.g. 360/7 = 51.43 gives 51 rays, so the last gap is wider;
            // GetIntersectionPointInfoList pairs ray i with ray i + rayCount/2, which is the opposite
            // direction only when rayCount is even.
            int rayCount = (int)(360.0 / radialIntervalAngleDeg);
            // Overhang crossings are collected only when the overhang list is non-empty.
            bool isOverhang = overhangOrthographicProjectionShapeList.Count > 0;
            List<IntersectionPointInfoListSet> intersectionPointInfoListSetList = new List<IntersectionPointInfoListSet>();
            for (int i = 0; i < rayCount; i++)
            {
                // Each ray starts as the +X radius and is rotated by i steps about the center, so
                // a step of 10 gives rays at 0, 10, …, 350 degrees.
                Point2d point = new Point2d(centerPoint.X + hemisphereRadius, centerPoint.Y);
                point = app.Geometry.RotatePoint(point, centerPoint, radialIntervalAngleDeg * (double)i);
                //十字線のXの＋方向の線でアウトラインとの交点を検査（Intersectionメソッドで評価（面と線の重なり判定））
                LineShape crossLineShape = app.ShapeFactory.CreateLine(centerPoint, point);
                List<IntersectionPointInfo> intersectionPointInfoList = new List<IntersectionPointInfo>();
                // Outline crossings are tagged +1 and overhang crossings -1, and both go into one
                // list so GetCutHatchLineShapes can keep a running count of them.
                GetIntersectionPointInfo(intersectionPointInfoList, crossLineShape, orthographicProjectionShapeList,1);
                if (isOverhang)
                {
                    GetIntersectionPointInfo(intersectionPointInfoList, crossLineShape, overhangOrthographicProjectionShapeList, -1);
                }
                // Sorting by the parameter on the ray orders crossings from the center outward,
                // which the walk in GetCutHatchLineShapes depends on. Equal parameters compare
                // equal, and List.Sort does not keep their order.
                intersectionPointInfoList.Sort((IntersectionPointInfo a, IntersectionPointInfo b) => Math.Sign(a.parameter - b.parameter));
                // The ray is stored with its crossings so that its start (the center) and end (the
                // rim) can serve as default segment ends.
                IntersectionPointInfoListSet item = new IntersectionPointInfoListSet(crossLineShape, intersectionPointInfoList);
                intersectionPointInfoListSetList.Add(item);
            }

            List<Shape> cutHatchLinesShapes = new List<Shape>();
            // Segments are cut only after every ray is collected, because each ray also reads the
            // crossings of the ray opposite it.
            for (int i = 0; i < intersectionPointInfoListSetList.Count; i++)
            {
                List<Shape> lineShapes = GetCutHatchLineShapes(intersectionPointInfoListSetList, i, isCenterPointInside, isInsideTopRoof, baseLine3DList);
                cutHatchLinesShapes.AddRange(lineShapes);
            }
            // Every shape GetCutHatchLineShapes returns is created by CreateLine, so the cast to
            // LineShape holds for each element.
            foreach (LineShape item in cutHatchLinesShapes)
            {
                // The basic shape settings become defaults. Linetype is always forced to 1, while
                // hatch color and linewidth replace the defaults only when their setting is 0 or
                // more.
                doc.BasicShapeSettings.CopyToShape(item);
                if (customSettings.hatchColorNumber >= 0)
                {
                    item.ColorNumber = customSettings.hatchColorNumber;
                }
                item.LinetypeNumber = 1;
                if (customSettings.hatchLinewidthNumber >= 0)
                {
                    item.LinewidthNumber =customSettings.hatchLinewidthNumber;
                }
                item.Layer = currentLayer;
            }
            return cutHatchLinesShapes;
        }

        /// <summary>
        /// 図面からとった線との交点情報をリストに格納する
        /// </summary>
        /// <param name="crossLineShape">図面からとった線</param>
        /// <param name="intersectionPointInfoList">交点情報格納リスト</param>
        /// <param name="orthographicProjectionShapeList">2D透視図ポリラインリスト</param>
        private void GetIntersectionPointInfo(List<IntersectionPointInfo> intersectionPointInfoList, LineShape crossLineShape, List<OrthographicProjectionShape> orthographicProjectionShapeList,int crossLineType)
        {
            // Hits are appended, never cleared, so calling this twice with the same list merges
            // outline and overhang crossings, as CreateHatchShapes does. Each entry keeps the
            // crossLineType given by the caller.
            foreach (OrthographicProjectionShape orthographicProjectionShape in orthographicProjectionShapeList)
            {
                PolylineShape polylineShape = orthographicProjectionShape.polylineShape;
                int baseLineID = orthographicProjectionShape.baseLineID;
                //十字線のXの＋方向の線でアウトラインとの交点を検査（Intersectionメソッドで評価（面と線の重なり判定））
                IntersectionPoint[] array = crossLineShape.GetIntersectionPoint(polylineShape);
                for (int j = 0; j < array.Length; j++)
                {
                    IntersectionPoint intersectionPoint = array[j];
                    // The parameter is read from shape 1, the cross line, so values from different
                    // polylines are measured along the same line and can be sorted together.
                    double parameter = intersectionPoint.PointOnShape1.Parameter;
                    Point2d point = intersectionPoint.PointOnShape1.Point;
                    IntersectionPointInfo intersectionPointInfo = new IntersectionPointInfo(parameter, point, baseLineID, crossLineType);
                    intersectionPointInfoList.Add(intersectionPointInfo);
                }
            }
        }

        /// <summary>
        /// 交点情報のリストをとる
        /// </summary>
        /// <param name="intersectionPointInfoListSetList">交点情報リストセットのリスト</param>
        /// <param name="listIndex">交点情報リストセットのリストのインデックス番号</param>
        /// <param name="lineShape">線</param>
        /// <param name="intersectionPointInfoList">交点情報のリスト</param>
        /// <param name="oppositesideIntersectionPointInfoList">交点情報のリスト（線の反対側分）</param>
        private void GetIntersectionPointInfoList(List<IntersectionPointInfoListSet> intersectionPointInfoListSetList, int listIndex, out LineShape lineShape, out List<IntersectionPointInfo> intersectionPointInfoList, out List<IntersectionPointInfo> oppositesideIntersectionPointInfoList)
        {
            // The out lists are the ones held in the sets themselves, so changes made through them
            // show in intersectionPointInfoListSetList.
            int rayCount = intersectionPointInfoListSetList.Count;
            lineShape = intersectionPointInfoListSetList[listIndex].lineShape;
            intersectionPointInfoList = intersectionPointInfoListSetList[listIndex].intersectionPointInfoList;
            // The paired index is half the ray count ahead, wrapped once. For example, with 36
            // rays and listIndex 30: 30 + 18 = 48, then 48 - 36 = 12, so the ray at 300° pairs
            // with the ray at 120°.
            int oppositesideIndex = listIndex + rayCount / 2;
            if (oppositesideIndex >= rayCount)
            {
                oppositesideIndex -= rayCount;
            }
            oppositesideIntersectionPointInfoList = intersectionPointInfoListSetList[oppositesideIndex].intersectionPointInfoList;
        }

        /// <summary>
        /// 交点から2点ごとにハッチング用線分をとる
        /// </summary>
        private List<Shape> GetCutHatchLineShapes(List<IntersectionPointInfoListSet> intersectionPointInfoListSetList, int listIndex, bool insideFlg, bool isInsideTopRoof, List<BaseLine3D> baseLine3DList)
        {
            GetIntersectionPointInfoList(intersectionPointInfoListSetList, listIndex, out var lineShape, out var intersectionPointInfoList, out var oppositesideIntersectionPointInfoList);
            List<Shape> ret = new List<Shape>();
            // Segments default to the ray's own ends: the center for a start and the rim for an
            // end.
            Point2d startPoint = lineShape.StartPoint;
            Point2d endPoint = lineShape.EndPoint;
            int count = intersectionPointInfoList.Count;
            // crossingCount is the running sum of crossLineType over the crossings already passed.
            // A segment opens at an outline crossing while the count is 0 and closes at an
            // overhang crossing while it is 1.
            int crossingCount = 0;
            bool isInside = false;
            // isInside is set only when both flags hold. In that case the first crossing leaves
            // startPoint at the center, so the first segment begins there.
            if (insideFlg && isInsideTopRoof)
            {
                isInside = true;
            }
            // While this flag is set, an overhang crossing does not close the segment and the next
            // opening keeps the earlier startPoint, so one segment spans past that crossing.
            bool isCheckSideIntersection = false;
            for (int i = 0; i < count; i++)
            {
                bool isLastIndex = i == count - 1;
                int baselineID = intersectionPointInfoList[i].baseLineID;
                int crossLineType = intersectionPointInfoList[i].crossLineType;
                Point2d point = intersectionPointInfoList[i].point;
                //交点カウントがゼロ＆線の種類が1を含んでいたら
                if (crossingCount == 0 && crossLineType == 1)
                {
                    // startPoint stays where it is for the first crossing when inside, or while a
                    // side intersection is pending; otherwise the segment opens at this crossing.
                    if (!(i == 0 & isInside) && !isCheckSideIntersection)
                    {
                        startPoint = point;
                    }
                    //最後の交点データの場合
                    if (isLastIndex)
                    {
                        // When the opening crossing is the ray's last one, nothing can close the
                        // segment, so it runs to the rim.
                        endPoint = lineShape.EndPoint;
                        LineShape line = app.ShapeFactory.CreateLine(startPoint, endPoint);
                        ret.Add(line);
                    }
                }
                //交点カウントが1＆線の種類が-1を含んでいたら
                else if (crossingCount == 1 && crossLineType == -1)
                {
                    // The flag is reset at each overhang crossing so that an earlier result does
                    // not carry over.
                    isCheckSideIntersection = false;
                    // The code searches backward through earlier crossings for a base line that
                    // IsConnectID links to any later crossing on this ray. A match sets the flag
                    // and leaves the segment open. Earlier IDs with no BaseLine3D entry are
                    // skipped.
                    for (int j = i - 1; j >= 0; j--)
                    {
                        int polylineID0 = intersectionPointInfoList[j].baseLineID;
                        BaseLine3D baseLine3D = baseLine3DList.FirstOrDefault((BaseLine3D o) => o.baseLineID == polylineID0);
                        if (baseLine3D != null)
                        {
                            for (int k = i + 1; k < count; k++)
                            {
                                if (baseLine3D.IsConnectID(intersectionPointInfoList[k].baseLineID))
                                {
                                    isCheckSideIntersection = true;
                                    break;
                                }
                            }
                            if (isCheckSideIntersection)
                            {
                                break;
                            }
                        }
                    }
                    // With the center inside and no match found yet, crossings on the opposite ray
                    // are also treated as earlier ones and checked against the later crossings on
                    // this ray.
                    if (isInside && !isCheckSideIntersection)
                    {
                        for (int l = oppositesideIntersectionPointInfoList.Count, j = 0; j < l; j++)
                        {
                            int polylineID0 = oppositesideIntersectionPointInfoList[j].baseLineID;
                            BaseLine3D baseLine3D = baseLine3DList.FirstOrDefault((BaseLine3D o) => o.baseLineID == polylineID0);
                            if (baseLine3D != null)
                            {
                                for (int k = i + 1; k < count; k++)
                                {
                                    if (baseLine3D.IsConnectID(intersectionPointInfoList[k].baseLineID))
                                    {
                                        isCheckSideIntersection = true;
                                        break;
                                    }
                                }
                                if (isCheckSideIntersection)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // For example, an outline crossing at parameter 0.3 followed by an overhang
                    // crossing at 0.6 with no connection gives a segment from P(0.3) to P(0.6),
                    // and the count goes from 1 back to 0.
                    if (!isCheckSideIntersection)
                    {
                        endPoint = point;
                        LineShape line = app.ShapeFactory.CreateLine(startPoint, endPoint);
                        ret.Add(line);
                    }
                }
                else
                {
                    //線上の交点リストの末端だった場合
                    if (crossingCount > 0 && isLastIndex)
                    {
                        // When the count is still positive at the last crossing, meaning outline
                        // crossings outnumber overhang ones, the open segment runs to the rim.
                        endPoint = lineShape.EndPoint;
                        LineShape line = app.ShapeFactory.CreateLine(startPoint, endPoint);
                        ret.Add(line);
                    }
                }
                // An overhang crossing met before any outline crossing drives the count to -1.
                // Neither of the first two branches can match until the count returns to 0 or 1.
                crossingCount += crossLineType;
            }
            // A ray with no crossings yields an empty list.
            return ret;
        }

        /// <summary>
        /// 傾斜の階層の斜線角度から屋根勾配の分数表示を得る
        /// </summary>
        private TriclinicSkyRateAttribute GetSkyRate(
            TriclinicMode triclinicMode,
            double hemisphereRadius,
            List<TriclinicTriangle> triclinicTriangleList)
        {
            // The hemisphere radius is passed on unchanged as the denominator.
            double denominator = hemisphereRadius;
            double totalAngle = 0;
            double totalArea = 0;
            foreach (TriclinicTriangle triclinicTriangle in triclinicTriangleList)
            {
                Point2d centerPoint = triclinicTriangle.centerPoint;
                Point2d heightLineTopPoint = triclinicTriangle.heightLineTopPoint;
                Point2d baselinePoint = triclinicTriangle.baselinePoint;
                double triangleArea = triclinicTriangle.triangleArea;
                // The angle is folded into 0–180, so 270 becomes 90, and it is summed over all
                // triangles along with their areas.
                double Angle = app.Geometry.GetAngle(centerPoint, heightLineTopPoint, baselinePoint);
                if (Angle > 180.0)
                {
                    Angle = 360.0 - Angle;
                }
                totalAngle += Angle;
                totalArea += triangleArea;
            }

            // An empty triangle list passes zero totals. addInSettings is handed through
            // unchanged.
            return new TriclinicSkyRateAttribute(triclinicMode, denominator, totalAngle, totalArea, addInSettings);
        }

        /// <summary>
        /// 天空図の建物の角のポイント（と桁行布設の原点）に位置番号を作成する
        /// 重なりを検査したTriangleInfoのリストを使用する
        /// </summary>
        private List<PositionNumberShape> CreateSkymapPositionTexts(List<BaseLine3D> baseLine3DList, List<OrthographicProjectionShape> orthographicProjectionShapeList, List<BaseTriangleInfo> triangleInfoList, TriclinicMode triclinicMode, bool drawPositionNumberText, bool drawAllPointNumber, List<PositionNumberShape> optionShapes, Document doc, Layer currentLayer, double positionNumberTextHeight, double textHeight)
        {
            // The returned list holds the labels at projected polyline ends. Labels at 3D base
            // line ends go into optionShapes instead.
            List<PositionNumberShape> positionNumberTextList = new List<PositionNumberShape>();
            string kakkoStart = "";
            string kakkoEnd = "";
            // The brackets around each number depend on the mode; any other mode keeps the initial
            // values.
            if (triclinicMode == TriclinicMode.TriclinicMode_Standard)
            {
                kakkoStart = customSettings.standard_PositionNumberKakkoStart;
                kakkoEnd = customSettings.standard_PositionNumberKakkoEnd;
            }
            else if (triclinicMode == TriclinicMode.TriclinicMode_Plan)
            {
                kakkoStart = customSettings.plan_PositionNumberKakkoStart;
                kakkoEnd = customSettings.plan_PositionNumberKakkoEnd;
            }

            if (drawPositionNumberText)
            {
                List<Shape> positionTextShapes = new List<Shape>();
                // Each base line whose start or end number is above 0 gets a label at its line's
                // start or end point, at positionNumberTextHeight. An end equal to the start is
                // skipped, so start 3 and end 3 give one label.
                foreach (BaseLine3D baseLine3D in baseLine3DList)
                {
                    if (baseLine3D.startPointSidePositionNumber > 0)
                    {
                        string text = kakkoStart + baseLine3D.startPointSidePositionNumber.ToString() + kakkoEnd;
                        Point2d insPoint = baseLine3D.line.StartPoint;
                        TextShape textShape = AddTextShape(positionTextShapes, text, insPoint, 0.0, positionNumberTextHeight, 0, Alignment.MiddleCenter, customSettings.triclinicTextColorNumber, doc, currentLayer);
                        PositionNumberShape item = new PositionNumberShape();
                        item.Number = baseLine3D.startPointSidePositionNumber;
                        item.Shapes.Add(textShape);
                        // These labels are appended to the caller's optionShapes list, not to the
                        // returned list.
                        optionShapes.Add(item);
                    }
                    if (baseLine3D.endPointSidePositionNumber > 0)
                    {
                        if (baseLine3D.startPointSidePositionNumber != baseLine3D.endPointSidePositionNumber)
                        {
                            string text = kakkoStart + baseLine3D.endPointSidePositionNumber.ToString() + kakkoEnd;
                            Point2d insPoint = baseLine3D.line.EndPoint;
                            TextShape textShape = AddTextShape(positionTextShapes, text, insPoint, 0.0, positionNumberTextHeight, 0, Alignment.MiddleCenter, customSettings.triclinicTextColorNumber, doc, currentLayer);
                            PositionNumberShape item = new PositionNumberShape();
                            item.Number = baseLine3D.endPointSidePositionNumber;
                            item.Shapes.Add(textShape);
                            optionShapes.Add(item);
                        }
                    }
                }
            }

            foreach (OrthographicProjectionShape orthographicProjectionShape in orthographicProjectionShapeList)
            {
                // The first and last polyline points are the positions where the start and end
                // labels go.
                Point2d[] polylinePoints = orthographicProjectionShape.polylineShape.Points;
                Point2d startPoint = polylinePoints.First();
                Point2d endPoint = polylinePoints.Last();

                int baseLineID = orthographicProjectionShape.baseLineID;
                // The lookup result is used without a null check, so every projection's baseLineID
                // is expected to match an entry in baseLine3DList.
                BaseLine3D baseLine3D = baseLine3DList.FirstOrDefault((BaseLine3D o) => o.baseLineID == baseLineID);
                int startPointSidePositionNumber = baseLine3D.startPointSidePositionNumber;
                int endPointSidePositionNumber = baseLine3D.endPointSidePositionNumber;
                bool drawStart = false;
                bool drawEnd = false;
                // With drawAllPointNumber set, the start is always labeled, and the end only when
                // its number is above 0 and differs from the start number.
                if (drawAllPointNumber)
                {
                    drawStart = true;
                    if (endPointSidePositionNumber > 0)
                    {
                        if (startPointSidePositionNumber != endPointSidePositionNumber)
                        {
                            drawEnd = true;
                        }
                    }
                }
                else
                {
                    // Without drawAllPointNumber, an end is labeled only when it matches a vertex
                    // of a kept triangle. The loop stops once both ends have matched.
                    foreach (BaseTriangleInfo triangleInfo in triangleInfoList)
                    {
                        // Ends are compared with IsPointEquals against vertexPoint1 and
                        // vertexPoint2 of each triangle.
                        if (IsPointEquals(startPoint, triangleInfo.vertexPoint1) || IsPointEquals(startPoint, triangleInfo.vertexPoint2))
                        {
                            drawStart = true;
                        }
                        if (endPointSidePositionNumber > 0)
                        {
                            if (startPointSidePositionNumber != endPointSidePositionNumber)
                            {
                                if (IsPointEquals(endPoint, triangleInfo.vertexPoint1) || IsPointEquals(endPoint, triangleInfo.vertexPoint2))
                                {
                                    drawEnd = true;
                                }
                            }
                        }
                        if (drawStart & drawEnd)
                        {
                            break;
                        }
                    }
                }
                // Each PositionNumberShape holds both the text and its marker, so the two stay
                // grouped under one number.
                if (drawStart)
                {
                    string text = kakkoStart + startPointSidePositionNumber.ToString() + kakkoEnd;
                    Point2d insPoint = startPoint;
                    PositionNumberShape positionNumberShape = new PositionNumberShape();
                    positionNumberShape.Number = startPointSidePositionNumber;
                    TextShape textShape = AddTextShape(positionNumberShape.Shapes, text, insPoint, 0.0, textHeight, 0, Alignment.MiddleCenter, customSettings.triclinicTextColorNumber, doc, currentLayer);
                    // A setting of -1 takes the color the text actually received. Any other
                    // negative value reaches AddPointMarkerShape, which then keeps the drawing's
                    // marker color.
                    int positionPointMarkerColorNumber = customSettings.positionPointMarkerColorNumber;
                    if (customSettings.positionPointMarkerColorNumber == -1)
                    {
                        positionPointMarkerColorNumber = textShape.ColorNumber;
                    }
                    // The marker size is a fifth of the text height, so a text height of 2.5 gives
                    // a marker of 0.5.
                    AddPointMarkerShape(positionNumberShape.Shapes, insPoint, customSettings.positionPointMarkerType, textHeight * 0.2, positionPointMarkerColorNumber, doc, currentLayer);
                    positionNumberTextList.Add(positionNumberShape);
                }
                if (drawEnd)
                {
                    string text = kakkoStart + endPointSidePositionNumber.ToString() + kakkoEnd;
                    Point2d insPoint = endPoint;
                    PositionNumberShape positionNumberShape = new PositionNumberShape();
                    positionNumberShape.Number = endPointSidePositionNumber;
                    TextShape textShape = AddTextShape(positionNumberShape.Shapes, text, insPoint, 0.0, textHeight, 0, Alignment.MiddleCenter, customSettings.triclinicTextColorNumber, doc, currentLayer);
                    int positionPointMarkerColorNumber = customSettings.positionPointMarkerColorNumber;
                    if (customSettings.positionPointMarkerColorNumber == -1)
                    {
                        positionPointMarkerColorNumber = textShape.ColorNumber;
                    }
                    AddPointMarkerShape(positionNumberShape.Shapes, insPoint, customSettings.positionPointMarkerType, textHeight * 0.2, positionPointMarkerColorNumber, doc, currentLayer);
                    positionNumberTextList.Add(positionNumberShape);
                }
                // Both flags are written onto the shared BaseLine3D each time, false when not
                // drawn. If two projections share one baseLineID, the last one processed decides.
                baseLine3D.isDrawStartPointSidePositionNumberAtSkymap = drawStart;
                baseLine3D.isDrawEndPointSidePositionNumberAtSkymap = drawEnd;
            }
            return positionNumberTextList;
        }

        /// <summary>
        /// 各線素データの入線側をはじく
        /// </summary>
        private List<BaseTriangleInfo> CreateBaseTriangleInfoList(List<OrthographicProjectionShape> orthographicProjectionShapes, Point2d centerPoint, double hemisphereRadius)
        {
            // shapes refers to the input list unless the rotation below replaces it with rotated
            // copies.
            var shapes = orthographicProjectionShapes;
            double rotateAngle = 0;
            //重心から180°方向の領域に重心が含まれた場合、4分割した座標系の一方の系に重心が入り込んだ座標を考慮して180°回転させる
            if (IsPointIn14Area(orthographicProjectionShapes, centerPoint))
            {
                // After a 180° rotation about the center, the triangle points are rotated back
                // before they are stored, so the output stays in the input's coordinates.
                rotateAngle = 180;
                shapes = RotateOrthographicProjectionShapes(orthographicProjectionShapes, centerPoint, rotateAngle);
            }

            //天空図用
            //各線の交点から線リストを作る
            List<TriangleLine> triangleLinelist = new List<TriangleLine>();
            // Every ordered pair of distinct polylines is intersected, so a crossing of A and B is
            // recorded twice: once with A's ID and once with B's.
            for (int i = 0; i < shapes.Count; i++)
            {
                OrthographicProjectionShape orthographicProjectionShape = shapes[i];
                int basePolyId = orthographicProjectionShape.baseLineID;
                PolylineShape polylineShape = orthographicProjectionShape.polylineShape;
                for (int j = 0; j < shapes.Count; j++)
                {
                    if (i != j)
                    {
                        PolylineShape polylineShape2 = shapes[j].polylineShape;
                        IntersectionPoint[] array = polylineShape.GetIntersectionPoint(polylineShape2);
                        for (int k = 0; k < array.Length; k++)
                        {
                            Point2d vertexPoint = array[k].PointOnShape1.Point;
                            TriangleLine triangleLine = new TriangleLine(basePolyId, centerPoint, vertexPoint);
                            triangleLinelist.Add(triangleLine);
                        }
                    }
                }
            }
            //リストを角度のパラメータでソートする
            triangleLinelist.Sort((TriangleLine a, TriangleLine b) => Math.Sign(a.lineAngleDeg - b.lineAngleDeg));

            //重心から見て見えない線分（＝重心から線分を引いたら屋根からはみ出る線分）はリストから抜く
            for (int i = triangleLinelist.Count - 1; i >= 0; i--)
            {
                // The loop walks backward so that RemoveAt(i) does not shift entries that have not
                // been checked yet.
                double triAngleDeg = triangleLinelist[i].lineAngleDeg;
                Point2d triVertexPoint = triangleLinelist[i].vertexPoint;
                //重心から交点まで線を描く
                LineShape linepolyline = app.ShapeFactory.CreateLine(centerPoint, triVertexPoint);

                bool isRemove = false;
                foreach (OrthographicProjectionShape item in shapes)
                {
                    PolylineShape shape2 = item.polylineShape;
                    //線が輪郭の線素と交点以外で交わる場合は見えない線と判断して、リストから除く
                    IntersectionPoint[] array = linepolyline.GetIntersectionPoint(shape2);
                    if (array.Length != 0)
                    {
                        for (int k = 0; k < array.Length; k++)
                        {
                            Point2d vertexPoint2 = array[k].PointOnShape1.Point;
                            // A crossing at the vertex itself, per IsPointEquals, does not count;
                            // any other crossing with any polyline removes the line.
                            if (!IsPointEquals(triVertexPoint, vertexPoint2))
                            {
                                isRemove = true;
                                break;
                            }
                        }
                        if (isRemove)
                        {
                            break;
                        }
                    }
                }
                if (isRemove)
                {
                    triangleLinelist.RemoveAt(i);
                }
            }

            bool isDifferent3AnglesLines = IsDifferent3AnglesLines(triangleLinelist);
            //複数ある線の角度ごとに角度外周の分割部をつくる
            List<BaseTriangleInfo> triangleInfoList = new List<BaseTriangleInfo>();
            //処理済みの線のリストを用意して一度見た線をスキップできるように工夫する。
            List<int> terminalIndex = new List<int>();
            //前の3角形配置情報の角度
            double frontAngleDeg = -360;
            // terminalIndex holds indices already used as triangle edges. frontAngleDeg of -360
            // means there is no previous triangle; otherwise an index at the same angle as the
            // previous triangle's start is skipped.
            for (int j = 0; j < triangleLinelist.Count; j++)
            {
                if (terminalIndex.Contains(j))
                {
                    continue;
                }
                if (frontAngleDeg >= 0)
                {
                    if(IsEqualAngleDeg(frontAngleDeg , triangleLinelist[j].lineAngleDeg))
                    {
                        continue;
                    }
                }
                int jIndex = j;
                int fromLineIndex = -1;
                int toLineIndex = -1;
                Point2d selectPoint1 = new Point2d(0.0, 0.0);
                Point2d selectPoint2 = new Point2d(0.0, 0.0);
                int baseLineID = -1;
                // The first attempt takes both triangle edges from existing list vertices, and the
                // from line supplies the base line ID.
                if (GetFirstAngleLineIndex(triangleLinelist, jIndex, isDifferent3AnglesLines, out fromLineIndex, out toLineIndex))
                {
                    selectPoint1 = triangleLinelist[fromLineIndex].vertexPoint;
                    selectPoint2 = triangleLinelist[toLineIndex].vertexPoint;
                    baseLineID = triangleLinelist[fromLineIndex].baseLineID;
                    (terminalIndex).Add(fromLineIndex);
                    (terminalIndex).Add(toLineIndex);
                    int nextLineAngleDegIndex = GetNextChangeAngleFirstIndex(triangleLinelist, jIndex, false);
                    // If toLineIndex < fromLineIndex, the pair wrapped past the end, and setting j
                    // to the last index ends the loop. Otherwise, after j++ the loop resumes at
                    // the first index of the next angle: with angles [10, 10, 25, 40], the
                    // next-angle index is 2, so j = 1 and then 2.
                    if (toLineIndex < fromLineIndex)
                    {
                        j = triangleLinelist.Count - 1;
                    }
                    else
                    {
                        j = nextLineAngleDegIndex - 1;
                    }
                }
                else
                {
                    //1番複数ある線の角度を確認してその角度の線をまずリストに入れる。
                    List<int> sameAngleLineIndexList = GetSameAngleLineIndexList(triangleLinelist, jIndex, isDifferent3AnglesLines);
                    // Otherwise the code works with the group of lines at this angle and the group
                    // at the next differing angle.
                    if (sameAngleLineIndexList.Count > 0)
                    {
                        //次に、その角度でない角度の角度線をとる   
                        int nextLineAngleDegIndex = GetNextChangeAngleFirstIndex(triangleLinelist, jIndex, isDifferent3AnglesLines);
                        if (nextLineAngleDegIndex >= 0)
                        {
                            double angleDeg = triangleLinelist[jIndex].lineAngleDeg;
                            double nextAngleDeg = triangleLinelist[nextLineAngleDegIndex].lineAngleDeg;
                            List<int> nextSameAngleLineIndexList = GetSameAngleLineIndexList(triangleLinelist, nextLineAngleDegIndex, isDifferent3AnglesLines);
                            Point2d crossPoint0;
                            // Three tries run in order: a crossing on the next angle paired with a
                            // vertex of this group, then a crossing on this angle paired with a
                            // vertex of the next group, then two crossings from GetCrossPoint2.
                            if (GetCrossPoint(centerPoint, hemisphereRadius, nextAngleDeg, shapes, triangleLinelist, sameAngleLineIndexList, out crossPoint0, out toLineIndex))
                            {
                                selectPoint1 = triangleLinelist[toLineIndex].vertexPoint;
                                selectPoint2 = crossPoint0;
                                baseLineID = triangleLinelist[toLineIndex].baseLineID;
                                fromLineIndex = nextSameAngleLineIndexList.First();
                                (terminalIndex).Add(toLineIndex);
                                (terminalIndex).Add(fromLineIndex);
                            }
                            else
                            {
                                Point2d crossPoint1;
                                if (GetCrossPoint(centerPoint, hemisphereRadius, angleDeg, shapes, triangleLinelist, nextSameAngleLineIndexList, out crossPoint1, out toLineIndex))
                                {
                                    selectPoint1 = crossPoint1;
                                    selectPoint2 = triangleLinelist[toLineIndex].vertexPoint;
                                    baseLineID = triangleLinelist[toLineIndex].baseLineID;
                                    fromLineIndex = sameAngleLineIndexList.Last();
                                    (terminalIndex).Add(fromLineIndex);
                                    (terminalIndex).Add(toLineIndex);
                                }
                                else
                                {
                                    int baseLineID2 = -1;
                                    if(GetCrossPoint2(centerPoint, hemisphereRadius, shapes, triangleLinelist, angleDeg, sameAngleLineIndexList, nextAngleDeg, nextSameAngleLineIndexList, out crossPoint0 , out crossPoint1,out baseLineID2))
                                    {
                                        selectPoint1 = crossPoint0;
                                        selectPoint2 = crossPoint1;
                                        baseLineID = baseLineID2;
                                        fromLineIndex = sameAngleLineIndexList.Last();
                                        toLineIndex = nextSameAngleLineIndexList.Last();
                                        (terminalIndex).Add(fromLineIndex);
                                        (terminalIndex).Add(toLineIndex);
                                    }
                                }
                            }
                        }
                    }
                }
                // baseLineID stays -1 when every try failed, and any ID of 0 or less counts as no
                // triangle. frontAngleDeg is reset so the next index is not skipped as having the
                // same angle.
                if (baseLineID <= 0)
                {
                    //3角形が定義できなかった箇所は処理をスキップする
                    frontAngleDeg = -360;
                    continue;
                }
                // The rotation is undone only on the two selected points; the center needs no
                // change because the rotation was made about it.
                if (rotateAngle != 0)
                {
                    selectPoint1 = app.Geometry.RotatePoint(selectPoint1, centerPoint, 0.0 - rotateAngle);
                    selectPoint2 = app.Geometry.RotatePoint(selectPoint2, centerPoint, 0.0 - rotateAngle);
                }
                BaseTriangleInfo triInformation = new BaseTriangleInfo(centerPoint, selectPoint1, selectPoint2, baseLineID);
                triangleInfoList.Add(triInformation);
                // This triangle's start angle is stored for the same-angle skip at the top of the
                // loop.
                frontAngleDeg = triangleLinelist[jIndex].lineAngleDeg;
            }
            return triangleInfoList;
        }
    }
}
