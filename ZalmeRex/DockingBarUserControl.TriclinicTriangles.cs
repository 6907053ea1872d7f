/*
 * Builds the triangle geometry and CAD shapes for a drawing centred on one point, inside the
 * docking bar control. CreateTriclinicTriangleList cuts each base triangle's angular span into
 * equal slices no wider than a given angle. It intersects each slice's edge rays with the
 * projection polyline for that base line and wraps each pair of center-to-hit lines in a numbered
 * TriclinicTriangle. CreateTriclinicTriangleShapeList and CreateTriangleInfoListShapeList turn
 * those results into styled lines and labels on the current layer. The remaining helpers search
 * angle-tagged TriangleLine lists and intersect radii with projection polylines, keeping hits
 * nearest the center. All methods rely on the class fields app, customSettings and addInSettings.
 */
using RootPro.RootProCAD;
using RootPro.RootProCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Point2d = RootPro.RootProCAD.Geometry.Point2d;

namespace ZalmeRex
{
    public partial class DockingBarUserControl : UserControl
    {
        /// <summary>
        /// Numbers triangles from 1 upward across all base triangles. If any edge ray after a base
        /// triangle's first slice fails to meet the polyline exactly once, the whole list is
        /// cleared and returned empty. If the first slice fails, only that base triangle is skipped
        /// and work continues with the next one. maxSeparateAngleDeg must be positive, since it
        /// divides the span.
        /// </summary>
        private List<TriclinicTriangle> CreateTriclinicTriangleList(
            TriclinicMode triclinicMode, List<BaseTriangleInfo> triangleInfoList,
            List<OrthographicProjectionShape> orthographicProjectionShapeList,
            double maxSeparateAngleDeg, Point2d centerPoint, double hemisphereRadius)
        {
            List<TriclinicTriangle> triclinicTriangleList = new List<TriclinicTriangle>();

            int triangleNumber = 0;

            int triangleInfoListCount = triangleInfoList.Count;

            for (int t = 0; t < triangleInfoListCount; t++)
            {
                BaseTriangleInfo baseTriInfo = triangleInfoList[t];

                int baseLineID = baseTriInfo.baseLineID;

                // Every baseLineID in triangleInfoList needs a matching projection shape; with no
                // match FirstOrDefault yields null and reading polylineShape throws.
                var basepolylineShape = orthographicProjectionShapeList.FirstOrDefault(o => o.baseLineID == baseLineID).polylineShape;

                Point2d vertexPoint1 = baseTriInfo.vertexPoint1;
                Point2d vertexPoint2 = baseTriInfo.vertexPoint2;

                // The angle is folded to 180 or less just below, so the split always covers the
                // narrower side between the two vertices; when folded, it starts from vertex 2.
                double angle12Deg = app.Geometry.GetAngle(centerPoint, vertexPoint1, vertexPoint2);

                //180度以上なら逆の角度計算　2021/08/05
                if (angle12Deg > 180)
                {

                    angle12Deg = 360 - angle12Deg;
                    vertexPoint1 = vertexPoint2;
                }

                // Slice count is the span divided by the maximum, rounded up, and at least 1. For
                // example, 50 degrees with a maximum of 20 gives 2 with remainder 10, so 3 slices
                // of about 16.67 degrees. 40 with a maximum of 20 gives exactly 2 slices of 20. A
                // zero span still gets one slice of 0 degrees.
                int lineCount = (int)(angle12Deg / maxSeparateAngleDeg);

                if ((angle12Deg % maxSeparateAngleDeg) > 0 || lineCount == 0)
                {
                    lineCount++;
                }

                double separateAngleDeg = angle12Deg / lineCount;

                // Half a slice, used in standard mode to aim a ray through the middle of the
                // slice.
                double hAngleDeg = separateAngleDeg * 0.5;

                // Slices are laid out counter-clockwise from vertexPoint1, the start of the
                // narrower side.
                double baseAngleDeg = app.Geometry.GetAngle(centerPoint, vertexPoint1);

                for (int l1 = 0; l1 < lineCount; l1++)
                {

                    // Edges of slice l1; consecutive slices share an edge, so the last edge of
                    // slice n is the first edge of slice n+1.
                    double triangleBaseAngleDeg = baseAngleDeg + separateAngleDeg * l1;
                    double triangleBaseAngleDeg2 = triangleBaseAngleDeg + separateAngleDeg;

                    HalfInfiniteLineShape triBaseHalfInfLine = app.ShapeFactory.CreateHalfInfiniteLine(centerPoint, triangleBaseAngleDeg);
                    HalfInfiniteLineShape triBaseHalfInfLine2 = app.ShapeFactory.CreateHalfInfiniteLine(centerPoint, triangleBaseAngleDeg2);

                    Point2d baseLineEndPoint = new Point2d();
                    Point2d baseLineEndPoint2 = new Point2d();

                    // In standard mode both slice edges are cut against one straight line. That
                    // line extends the polyline segment hit by the slice's middle ray, so both
                    // ends lie on one line even if the polyline bends inside the slice.
                    if (triclinicMode == TriclinicMode.TriclinicMode_Standard)
                    {
                        //立体的な図形を作る

                        double angle90_180 = triangleBaseAngleDeg + hAngleDeg;

                        HalfInfiniteLineShape halfInfLine90_180 = app.ShapeFactory.CreateHalfInfiniteLine(centerPoint, angle90_180);

                        //180度の半直線に対応する中心線投影図の折れ線を探す
                        IntersectionPoint[] intersectionPoints = halfInfLine90_180.GetIntersectionPoint(basepolylineShape);

                        // Zero or several hits along the middle ray means no single segment can be
                        // chosen for this slice.
                        if (intersectionPoints.Length != 1)
                        {
                            // A break here only leaves the slice loop, so this base triangle
                            // yields no triangles while earlier results are kept.
                            if (l1 == 0)
                            {
                                break;
                            }

                            // Once a base triangle has produced slices, a later failure discards
                            // every triangle built so far.
                            goto breakLineLoop;
                        }

                        // PointOnShape2 is the point on the polyline, the second shape in the
                        // intersection call.
                        Point2d cp180 = intersectionPoints[0].PointOnShape2.Point;

                        InfiniteLineShape infinitelinePlan = null;

                        // Walks the polyline's segments in order; a hit on a vertex shared by two
                        // segments takes the earlier segment.
                        LineShape[] splitLines = basepolylineShape.GetSplitLineShapes();

                        for (int ls = 0; ls < splitLines.Length; ls++)
                        {
                            LineShape splitLine = splitLines[ls];

                            if (splitLine.IsPointOnShape(cp180))
                            {
                                Point2d sp = splitLine.StartPoint;
                                double splitLineAngleDeg = splitLine.Angle;

                                // The segment is extended to an infinite line so edge rays just
                                // past the segment's ends still meet it.
                                infinitelinePlan = app.ShapeFactory.CreateInfiniteLine(sp, splitLineAngleDeg);

                                break;
                            }
                        }

                        // Reached if no segment reports the hit point as lying on it, for example
                        // through tolerance differences.
                        if (infinitelinePlan == null) goto breakLineLoop;

                        var ip1 = triBaseHalfInfLine.GetIntersectionPoint(infinitelinePlan);

                        if (ip1.Length != 1) goto breakLineLoop;

                        // PointOnShape1 is the point on the half-infinite edge ray, the first
                        // shape in the call.
                        baseLineEndPoint = ip1[0].PointOnShape1.Point;

                        var ip2 = triBaseHalfInfLine2.GetIntersectionPoint(infinitelinePlan);

                        if (ip2.Length != 1) goto breakLineLoop;

                        baseLineEndPoint2 = ip2[0].PointOnShape1.Point;

                    }
                    else if (triclinicMode == TriclinicMode.TriclinicMode_Plan)
                    {
                        //平面の場合

                        var ip_1 = triBaseHalfInfLine.GetIntersectionPoint(basepolylineShape);

                        //ここで今回の表示用中心線投影図に重なっているはずの投影線がみつからないのはおかしい。
                        if (ip_1.Length != 1)
                        {
                            // Same rule as in standard mode: a failure on the first slice skips
                            // this base triangle, and a later failure clears everything.
                            if (l1 == 0)
                            {
                                break;
                            }
                            goto breakLineLoop;
                        }

                        // In plan mode the edge ray meets the projection polyline itself, so the
                        // triangle follows the polyline's actual shape.
                        baseLineEndPoint = ip_1[0].PointOnShape1.Point;

                        var ip_2 = triBaseHalfInfLine2.GetIntersectionPoint(basepolylineShape);

                        //ここで今回の表示用中心線投影図に重なっているはずの投影線がみつからないのはおかしい。
                        if (ip_2.Length != 1)
                        {
                            if (l1 == 0)
                            {
                                break;
                            }

                            goto breakLineLoop;
                        }

                        baseLineEndPoint2 = ip_2[0].PointOnShape1.Point;

                    }

                    // Both lines start at the shared center; the TriclinicTriangle constructor
                    // derives its own points from these two lines.
                    var baseLine1 = app.ShapeFactory.CreateLine(centerPoint, baseLineEndPoint);

                    var baseLine2 = app.ShapeFactory.CreateLine(centerPoint, baseLineEndPoint2);

                    // Incremented before use, so the first triangle is 1, and numbering carries on
                    // across base triangles.
                    triangleNumber++;

                    TriclinicTriangle triclinicTriangle = new TriclinicTriangle(
                        triangleNumber,
                        baseLine1, baseLine2, triclinicMode, addInSettings);

                    triclinicTriangleList.Add(triclinicTriangle);

                }
            }

            // Normal exit; the label below is reached only through goto on a failure after the
            // first slice.
            return triclinicTriangleList;

        breakLineLoop:

            triclinicTriangleList.Clear();

            return triclinicTriangleList;


        }


        /// <summary>
        /// Outlines each base triangle with three lines: center to vertex 1, vertex 1 to vertex 2,
        /// and vertex 2 back to the center. The center comes from each BaseTriangleInfo. Color 6
        /// and linewidth 5 are fixed. An empty input gives an empty list.
        /// </summary>
        private List<Shape> CreateTriangleInfoListShapeList(List<BaseTriangleInfo> triangleInfoList,
            double hemisphereRadius,
            bool isCenterPointInside, Document doc, Layer currentLayer)
        {
            int lineColorNumber = 6; //ここは決め打ち。緑
            int lineLinewidthNumber = 5; //線太

            int triangleInfoListCount = triangleInfoList.Count;


            List<Shape> triangleInfoShapeList = new List<Shape>();

            if (triangleInfoListCount == 0)
            {
                return triangleInfoShapeList;
            }

            for (int t = 0; t < triangleInfoListCount; t++)
            {
                BaseTriangleInfo baseTriangleInfo = triangleInfoList[t];

                LineShape[] lineShapes = new LineShape[3];

                lineShapes[0] = app.ShapeFactory.CreateLine(baseTriangleInfo.centerPoint, baseTriangleInfo.vertexPoint1);
                lineShapes[1] = app.ShapeFactory.CreateLine(baseTriangleInfo.vertexPoint1, baseTriangleInfo.vertexPoint2);
                lineShapes[2] = app.ShapeFactory.CreateLine(baseTriangleInfo.vertexPoint2, baseTriangleInfo.centerPoint);

                //３角形の線を作成
                for (int l = 0; l < 3; l++)
                {
                    // Document defaults are copied first so the layer, color and width set next
                    // override them.
                    doc.BasicShapeSettings.CopyToShape(lineShapes[l]);

                    lineShapes[l].Layer = currentLayer;

                    lineShapes[l].ColorNumber = lineColorNumber;
                    lineShapes[l].LinewidthNumber = lineLinewidthNumber;

                    triangleInfoShapeList.Add(lineShapes[l]);
                }

            }

            return triangleInfoShapeList;
        }



        /// <summary>
        /// For each triangle it emits four lines. Three form the outline through the center, the
        /// height-line top and the baseline point; the fourth is the height line down to its foot
        /// on the baseline. It then adds two boundary radii when the center is outside, and one
        /// number label per triangle. Custom color or width values below zero leave the document
        /// default in place. An empty triangle list returns an empty shape list.
        /// </summary>
        private List<Shape> CreateTriclinicTriangleShapeList(List<TriclinicTriangle> triclinicTriangleList,
            TriclinicMode triclinicMode,
            double hemisphereRadius, bool isCenterPointInside, Document doc, Layer currentLayer,
            double textHeight)
        {


            List<Shape> triclinicTriangleShapeList = new List<Shape>();

            if (triclinicTriangleList.Count == 0)
            {
                return triclinicTriangleShapeList;
            }

            //三角線の存在する角度リストを作成
            List<double> AngleDegList = new List<double>();

            // All triangles are treated as sharing the first triangle's center for the boundary
            // radii and labels.
            Point2d centerPoint = triclinicTriangleList[0].centerPoint;

            int triclinicTriangleListCount = triclinicTriangleList.Count;

            for (int t = 0; t < triclinicTriangleListCount; t++)
            {
                //三角形を作成
                TriclinicTriangle tTriangle = triclinicTriangleList[t];

                // Both edge angles of every triangle are gathered so the outermost ones can bound
                // the radii drawn later.
                AngleDegList.Add(tTriangle.baselineAngleDeg);
                AngleDegList.Add(tTriangle.otherlineAngleDeg);


                LineShape[] triLines = new LineShape[4];

                triLines[0] = app.ShapeFactory.CreateLine(tTriangle.centerPoint, tTriangle.heightLineTopPoint);
                triLines[1] = app.ShapeFactory.CreateLine(tTriangle.heightLineTopPoint, tTriangle.baselinePoint);
                triLines[2] = app.ShapeFactory.CreateLine(tTriangle.baselinePoint, tTriangle.centerPoint);
                triLines[3] = app.ShapeFactory.CreateLine(tTriangle.heightLineTopPoint, tTriangle.heightLinePointOnBaseline);

                //３角形の線を作成
                for (int l = 0; l < 4; l++)
                {
                    doc.BasicShapeSettings.CopyToShape(triLines[l]);

                    triLines[l].Layer = currentLayer;

                    // Index 3 is the height line, styled with its own height color and width
                    // settings.
                    if (l == 3)
                    {
                        if (customSettings.triangleHightColorNumber >= 0)
                            triLines[l].ColorNumber = customSettings.triangleHightColorNumber;
                        if (customSettings.triangleHightLinewidthNumber >= 0)
                            triLines[l].LinewidthNumber = customSettings.triangleHightLinewidthNumber;

                    }
                    else
                    {
                        if (customSettings.triangleColorNumber >= 0)
                            triLines[l].ColorNumber = customSettings.triangleColorNumber;
                        if (customSettings.triangleLinewidthNumber >= 0)
                            triLines[l].LinewidthNumber = customSettings.triangleLinewidthNumber;

                    }


                    // Linetype 1 is forced on every outline line, whatever the document defaults
                    // are.
                    triLines[l].LinetypeNumber = 1;

                    triclinicTriangleShapeList.Add(triLines[l]);
                }
            }

            //もし中心点が内部に無かった場合は残りの余白部分に軸を作る
            if (!isCenterPointInside)
            {
                //最小・最大
                double angleDeg1 = AngleDegList.Min();
                // Raw min and max are right unless the span crosses 0 degrees; that case is
                // handled next.
                double angleDeg2 = AngleDegList.Max();

                //360度中、
                //①　0度-90度の間と360度-270度に分かれている場合は、
                //　　180度の加算もしくは減算を行い、判定を分かりやすくする

                if (angleDeg1 < 90 && angleDeg2 >= 270)
                {
                    //①
                    IEnumerable<double> addList = AngleDegList.Select(x => x + ((x < 180) ? 180 : -180));

                    // When angles fall on both sides of 0, each is shifted by 180, the min and max
                    // are taken, and then both are shifted back. For example, 350, 10 and 20
                    // become 170, 190 and 200; the min 170 maps back to 350 and the max 200 maps
                    // back to 20. So the radii bound the span from 350 through 0 to 20.
                    angleDeg1 = addList.Min();
                    angleDeg2 = addList.Max();

                    angleDeg1 += (angleDeg1 >= 180) ? -180 : 180;
                    angleDeg2 += (angleDeg2 >= 180) ? -180 : 180;

                }

                // A point hemisphereRadius along +X from the center, rotated to each boundary
                // angle so both radii have the hemisphere's length.
                Point2d radiusLinePoint1 = new Point2d(centerPoint.X + hemisphereRadius, centerPoint.Y);

                Point2d radiusLinePoint2 = app.Geometry.RotatePoint(radiusLinePoint1, centerPoint, angleDeg1);

                Point2d radiusLinePoint3 = app.Geometry.RotatePoint(radiusLinePoint1, centerPoint, angleDeg2);

                LineShape radiusLine1 = app.ShapeFactory.CreateLine(centerPoint, radiusLinePoint2);

                LineShape radiusLine2 = app.ShapeFactory.CreateLine(centerPoint, radiusLinePoint3);

                doc.BasicShapeSettings.CopyToShape(radiusLine1);
                doc.BasicShapeSettings.CopyToShape(radiusLine2);

                radiusLine1.Layer = currentLayer;
                radiusLine2.Layer = currentLayer;

                // Boundary radii use the triangle color and width settings, with the same
                // negative-means-default rule.
                if (customSettings.triangleColorNumber >= 0)
                {
                    radiusLine1.ColorNumber = customSettings.triangleColorNumber;
                    radiusLine2.ColorNumber = customSettings.triangleColorNumber;
                }

                radiusLine1.LinetypeNumber = 1;
                radiusLine2.LinetypeNumber = 1;
                if (customSettings.triangleLinewidthNumber >= 0)
                {
                    radiusLine1.LinewidthNumber = customSettings.triangleLinewidthNumber;
                    radiusLine2.LinewidthNumber = customSettings.triangleLinewidthNumber;
                }


                triclinicTriangleShapeList.Add(radiusLine1);
                triclinicTriangleShapeList.Add(radiusLine2);


            }

            // Modes other than standard and plan leave both strings empty, so the label is the
            // bare number. With settings "[" and "]", triangle 3 would read "[3]".
            string kakkoStart = "";
            string kakkoEnd = "";

            if (triclinicMode == TriclinicMode.TriclinicMode_Standard) //立体的な図形の場合
            {
                kakkoStart = customSettings.standard_TriangleNumberKakkoStart;
                kakkoEnd = customSettings.standard_TriangleNumberKakkoEnd;
            }
            else if (triclinicMode == TriclinicMode.TriclinicMode_Plan) //平面の場合
            {
                kakkoStart = customSettings.plan_TriangleNumberKakkoStart;
                kakkoEnd = customSettings.plan_TriangleNumberKakkoEnd;
            }

            foreach (TriclinicTriangle triclinicTriangle in triclinicTriangleList)
            {
                string text = kakkoStart + triclinicTriangle.triangleNumber.ToString() + kakkoEnd;

                // The text starts at the center; its real position is set after the document text
                // settings are copied.
                var triangleNumberTextShape = app.ShapeFactory.CreateText(text, centerPoint, 0);
                doc.TextSettings.CopyToShape(triangleNumberTextShape);
                triangleNumberTextShape.DirectionVertical = false;

                Point2d bLinePoint = triclinicTriangle.baselinePoint;
                Point2d hLinePoint = triclinicTriangle.heightLineTopPoint;

                // The label sits on the ray toward the midpoint between the baseline point and the
                // height-line top, at 85 percent of that distance. For example, a midpoint 100
                // units from the center puts the label 85 units out, inside the triangle.
                var middlePoint = app.Geometry.GetMiddlePoint(bLinePoint, hLinePoint);

                double angleDeg = Get2PointsAngle(centerPoint, middlePoint);

                double length = Get2PointsDistance(centerPoint, middlePoint) * 0.85;

                Point2d point2 = new Point2d(centerPoint.X + length, centerPoint.Y);

                point2 = app.Geometry.RotatePoint(point2, centerPoint, angleDeg);

                triangleNumberTextShape.Point = point2;
                triangleNumberTextShape.FontHeight = textHeight;
                triangleNumberTextShape.Alignment = Alignment.MiddleCenter;
                triangleNumberTextShape.Layer = currentLayer;

                if (customSettings.triclinicTextColorNumber >= 0)
                {
                    triangleNumberTextShape.ColorNumber = customSettings.triclinicTextColorNumber;
                }

                triclinicTriangleShapeList.Add(triangleNumberTextShape);

            }

            return triclinicTriangleShapeList;

        }

        /// <summary>
        /// Returns true once any polyline endpoint lies at an angle below 90 and any endpoint,
        /// possibly on another polyline, lies at 270 or more. In other words, the projections reach
        /// into both the first and fourth quadrants around the center. Only each polyline's first
        /// and last points are checked. An empty list returns false.
        /// </summary>
        private bool IsPointIn14Area(List<OrthographicProjectionShape> orthographicProjectionShapes, Point2d centerPoint)
        {
            //第一象限、第四象限を判定

            bool flg1 = false;
            bool flg2 = false;

            foreach (OrthographicProjectionShape ops in orthographicProjectionShapes)
            {
                Point2d[] polylinePoints = ops.polylineShape.Points;

                Point2d p1 = polylinePoints.First();
                Point2d p2 = polylinePoints.Last();

                double angleDeg1 = Get2PointsAngle(centerPoint, p1);
                double angleDeg2 = Get2PointsAngle(centerPoint, p2);

                if (angleDeg1 < 90 || angleDeg2 < 90)
                {
                    flg1 = true;
                }

                if (angleDeg1 >= 270 || angleDeg2 >= 270)
                {
                    flg2 = true;
                }

                // The flags accumulate across shapes, so the two conditions may be met by
                // different polylines.
                if (flg1 & flg2) return true;

            }

            return false;
        }

        /// <summary>
        /// Returns new projection shapes with the same baseLineIDs, each holding a cloned polyline
        /// transformed about centerPoint by rotateAngleDeg; the input polylines are left unchanged.
        /// </summary>
        private List<OrthographicProjectionShape> RotateOrthographicProjectionShapes(List<OrthographicProjectionShape> orthographicProjectionShapes, Point2d centerPoint, double rotateAngleDeg)
        {
            List<OrthographicProjectionShape> retList = new List<OrthographicProjectionShape>();

            foreach (OrthographicProjectionShape ops in orthographicProjectionShapes)
            {
                int baseLineID = ops.baseLineID;

                PolylineShape newpolylineShape = (PolylineShape)ops.polylineShape.Clone();
                newpolylineShape.Transform(centerPoint, 1, 1, rotateAngleDeg, centerPoint);

                var newOps = new OrthographicProjectionShape(baseLineID, newpolylineShape);

                retList.Add(newOps);

            }

            return retList;
        }



        /// <summary>
        /// Casts a radius of the given length from the center at lineAngleDeg and intersects it
        /// with the projection polyline of each candidate TriangleLine. It returns the hit nearest
        /// the center and the index of that candidate. On false, crossPoint stays (0,0) and
        /// selectedOtherLineIndex stays -1. Candidates with no projection shape are skipped. From
        /// each polyline, only its first reported intersection is considered.
        /// </summary>
        private bool GetCrossPoint(Point2d centerPoint, double radius, double lineAngleDeg, List<OrthographicProjectionShape> orthographicProjectionShapes, List<TriangleLine> triangleLines, List<int> otherLineIndexList, out Point2d crossPoint, out int selectedOtherLineIndex)
        {
            crossPoint = new Point2d(0, 0);

            selectedOtherLineIndex = -1;

            Point2d radEnd = new Point2d(centerPoint.X + radius, centerPoint.Y);

            radEnd = app.Geometry.RotatePoint(radEnd, centerPoint, lineAngleDeg);

            LineShape radiusLine = app.ShapeFactory.CreateLine(centerPoint, radEnd);

            List<IntersectionPointInfo2> ip2List = new List<IntersectionPointInfo2>();

            for (int o = 0; o < otherLineIndexList.Count; o++)
            {
                int triangleLineIndex = otherLineIndexList[o];

                int baseLineID = triangleLines[triangleLineIndex].baseLineID;

                OrthographicProjectionShape ops = orthographicProjectionShapes.FirstOrDefault(s => s.baseLineID == baseLineID);

                if (ops != null)
                {

                    PolylineShape pShape1 = ops.polylineShape;

                    var ips = radiusLine.GetIntersectionPoint(pShape1);

                    if (ips.Length != 0)
                    {

                        IntersectionPointInfo2 ip2Info = new IntersectionPointInfo2(ips[0].PointOnShape1.Parameter, triangleLineIndex);

                        ip2List.Add(ip2Info);

                    }
                }
            }

            if (ip2List.Count > 0)
            {
                // Sorts by parameter along the radius, ascending, so index 0 is the hit closest to
                // the center.
                ip2List.Sort(delegate (IntersectionPointInfo2 a, IntersectionPointInfo2 b)
                {
                    return Math.Sign(a.parameter - b.parameter);
                });

                double parameter = ip2List[0].parameter;

                crossPoint = radiusLine.GetPointAtParameter(parameter);

                selectedOtherLineIndex = ip2List[0].index;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Casts two radii from the center and looks for one projection polyline that both of them
        /// cross. Hits on the first radius are tried from nearest to farthest, and the first
        /// polyline ID also hit by the second radius wins. The out values are those hit points and
        /// that ID. Returns false with (0,0) points and ID -1 if either radius hits nothing or no
        /// ID is shared.
        /// </summary>
        private bool GetCrossPoint2(Point2d centerPoint, double radius,
            List<OrthographicProjectionShape> orthographicProjectionShapes,
            List<TriangleLine> triangleLines,
            double lineAngleDeg1, List<int> sameAngleLine1IndexList,
            double lineAngleDeg2, List<int> sameAngleLine2IndexList,
            out Point2d crossPoint1, out Point2d crossPoint2, out int usedBaseLineID)
        {
            crossPoint1 = new Point2d(0, 0);
            crossPoint2 = new Point2d(0, 0);

            usedBaseLineID = -1;

            Point2d radEnd1 = new Point2d(centerPoint.X + radius, centerPoint.Y);

            radEnd1 = app.Geometry.RotatePoint(radEnd1, centerPoint, lineAngleDeg1);

            LineShape radiusLine1 = app.ShapeFactory.CreateLine(centerPoint, radEnd1);

            Point2d radEnd2 = new Point2d(centerPoint.X + radius, centerPoint.Y);

            radEnd2 = app.Geometry.RotatePoint(radEnd2, centerPoint, lineAngleDeg2);

            LineShape radiusLine2 = app.ShapeFactory.CreateLine(centerPoint, radEnd2);

            List<IntersectionPointInfo3> sameAngleLine1SpList =
                GetIntersectionPointInfo3List(radiusLine1,
                orthographicProjectionShapes, triangleLines,
                lineAngleDeg1, sameAngleLine1IndexList);

            if (sameAngleLine1SpList.Count == 0)
            {
                return false;
            }

            List<IntersectionPointInfo3> sameAngleLine2SpList =
                GetIntersectionPointInfo3List(radiusLine2,
                orthographicProjectionShapes, triangleLines,
                lineAngleDeg2, sameAngleLine2IndexList);

            if (sameAngleLine2SpList.Count == 0)
            {
                return false;
            }


            for (int l1 = 0; l1 < sameAngleLine1SpList.Count; l1++)
            {
                int baseLineID1 = sameAngleLine1SpList[l1].baseLineID;

                IntersectionPointInfo3 sp2 =
                    sameAngleLine2SpList.FirstOrDefault(o => o.baseLineID == baseLineID1);

                if (sp2 != null)
                {
                    //１つ目の直線とかならいものみつかった。決定
                    double param1 = sameAngleLine1SpList[l1].parameter;

                    crossPoint1 = radiusLine1.GetPointAtParameter(param1);

                    double param2 = sp2.parameter;

                    crossPoint2 = radiusLine2.GetPointAtParameter(param2);

                    usedBaseLineID = baseLineID1;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects radius hits for each listed TriangleLine whose baseLineID occurs only once in
        /// triangleLines. For such a line it intersects the radius with every projection shape, not
        /// just the matching one. Each hit records the parameter, the line index and the
        /// projection's baseLineID. The result is sorted by parameter, nearest first. Several
        /// qualifying indices each add their own copies of the same hits.
        /// </summary>
        private List<IntersectionPointInfo3> GetIntersectionPointInfo3List(LineShape lineShape, List<OrthographicProjectionShape> orthographicProjectionShapes, List<TriangleLine> triangleLines, double lineAngleDeg, List<int> sameAngleLineIndexList)
        {
            List<IntersectionPointInfo3> sameAngleLineSpList = new List<IntersectionPointInfo3>();

            for (int a = 0; a < sameAngleLineIndexList.Count; a++)
            {
                //直線１と同じ角度の投射線リストをみつけ、それぞれと放線１で交点をもとめて、一番交点までの長さが少ないものを
                //半径が交わる線に採用する。
                //一番交点まで長い方は採用しない。

                int sameAngleLineIndex = sameAngleLineIndexList[a];

                int baseLineID = triangleLines[sameAngleLineIndex].baseLineID;

                // A baseLineID shared by two or more triangle lines excludes those lines entirely.
                int sameIdLineCount = triangleLines.Count((o) => o.baseLineID == baseLineID);

                if (sameIdLineCount == 1)
                {
                    //同角度での該当ラインIDがかぶっているのは除く
                    //割り切れないデータではありえないのでありえないデータは判別できているから対応した

                    int orthographicProjectionShapesCount = orthographicProjectionShapes.Count();

                    for (int p = 0; p < orthographicProjectionShapesCount; p++)
                    {
                        PolylineShape pShape1 = orthographicProjectionShapes[p].polylineShape;

                        var ips = lineShape.GetIntersectionPoint(pShape1);

                        if (ips.Length != 0)
                        {
                            int baseLineID2 = orthographicProjectionShapes[p].baseLineID;

                            IntersectionPointInfo3 ipInfo = new IntersectionPointInfo3(ips[0].PointOnShape1.Parameter, sameAngleLineIndex, baseLineID2);

                            sameAngleLineSpList.Add(ipInfo);

                        }
                    }
                }
            }

            if (sameAngleLineSpList.Count > 0)
            {
                sameAngleLineSpList.Sort(delegate (IntersectionPointInfo3 a, IntersectionPointInfo3 b)
                {
                    return Math.Sign(a.parameter - b.parameter);
                });
            }
            return sameAngleLineSpList;
        }

        /// <summary>
        /// Finds a line in the angle group at thisIndex and a line in the next angle group that
        /// share a baseLineID. Groups are searched in index order and the first matching pair is
        /// returned. toFirstIndex controls both whether thisIndex joins its own group and whether
        /// the search for the next group may wrap to the start. On a false result after searching,
        /// the outs hold the last pair tried rather than -1.
        /// </summary>
        private bool GetFirstAngleLineIndex(List<TriangleLine> triangleLines, int thisIndex, bool toFirstIndex, out int lineIndex1, out int lineIndex2)
        {
            lineIndex1 = -1;
            lineIndex2 = -1;

            List<int> sameAngleIndexList = GetSameAngleLineIndexList(triangleLines, thisIndex, toFirstIndex);

            int nextChangeIndex = GetNextChangeAngleFirstIndex(triangleLines, thisIndex, toFirstIndex);

            if (nextChangeIndex < 0)
            {
                return false;
            }

            List<int> nextSameAngleIndexList = GetSameAngleLineIndexList(triangleLines, nextChangeIndex, toFirstIndex);

            //同一線見つける
            for (int s1 = 0; s1 < sameAngleIndexList.Count; s1++)
            {
                lineIndex1 = sameAngleIndexList[s1];

                int baseLineID1 = triangleLines[lineIndex1].baseLineID;

                for (int s2 = 0; s2 < nextSameAngleIndexList.Count; s2++)
                {
                    lineIndex2 = nextSameAngleIndexList[s2];

                    int baseLineID2 = triangleLines[lineIndex2].baseLineID;

                    if (baseLineID1 == baseLineID2)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns, in ascending index order, every line whose angle IsEqualAngleDeg judges equal
        /// to the angle at thisIndex, including thisIndex only when the flag is set.
        /// </summary>
        private List<int> GetSameAngleLineIndexList(List<TriangleLine> triangleLines, int thisIndex, bool thisIndexIncludeFlg)
        {
            double thisAngleDeg = triangleLines[thisIndex].lineAngleDeg;

            List<int> retList = new List<int>();

            for (int l1 = 0; l1 < triangleLines.Count; l1++)
            {
                if (thisIndexIncludeFlg || (l1 != thisIndex))
                {
                    double pointAngleDeg = triangleLines[l1].lineAngleDeg;

                    if (IsEqualAngleDeg(thisAngleDeg, pointAngleDeg))
                    {
                        retList.Add(l1);
                    }
                }
            }

            return retList;
        }

        /// <summary>
        /// Scans forward from thisIndex+1 for the first line at a different angle and, if none is
        /// found and toFirstIndex is set, wraps around from index 0. For angles [10, 10, 20], index
        /// 0 gives 2; index 2 gives -1 without wrapping and 0 with it. The result is by list
        /// position, not the nearest angle.
        /// </summary>
        private int GetNextChangeAngleFirstIndex(List<TriangleLine> triangleLines, int thisIndex, bool toFirstIndex)
        {
            int triangleLinesCount = triangleLines.Count;

            double thisAngleDeg = triangleLines[thisIndex].lineAngleDeg;

            for (int i1 = thisIndex + 1; i1 < triangleLinesCount; i1++)
            {
                double pointAngleDeg = triangleLines[i1].lineAngleDeg;

                if (!IsEqualAngleDeg(thisAngleDeg, pointAngleDeg)) return i1;
            }

            if (toFirstIndex)
            {
                for (int i2 = 0; i2 < thisIndex; i2++)
                {
                    double pointAngleDeg = triangleLines[i2].lineAngleDeg;

                    if (!IsEqualAngleDeg(thisAngleDeg, pointAngleDeg)) return i2;
                }
            }

            return -1;
        }

        /// <summary>
        /// Counts runs of equal consecutive angles and returns true once three runs are seen. For
        /// example, [10, 10, 20, 10] is true even though only two distinct angles occur, while [10,
        /// 20, 20] is false. Lists of two or fewer lines are always false.
        /// </summary>
        private bool IsDifferent3AnglesLines(List<TriangleLine> triangleLines)
        {
            int triangleLinesCount = triangleLines.Count;

            if (triangleLinesCount <= 2) return false;

            int cnt = 1;

            double lastAngleDeg = triangleLines[0].lineAngleDeg;

            for (int t = 1; t < triangleLinesCount; t++)
            {
                double thisAngleDeg = triangleLines[t].lineAngleDeg;

                if (!IsEqualAngleDeg(lastAngleDeg, thisAngleDeg)) cnt++;

                if (cnt >= 3) return true;

                lastAngleDeg = thisAngleDeg;
            }

            return false;
        }

        /// <summary>
        /// Rotates each shape in place about the center and then mirrors it across the line through
        /// the center at mirrorLineAngle. The order matters, since mirroring before rotating
        /// generally gives a different result.
        /// </summary>
        public void RotateAndMirrorShapes(List<Shape> shapes, Point2d centerPoint, double rotateAngle, double mirrorLineAngle)
        {
            Point2d pt1 = centerPoint;
            // The 100-unit offset only provides a second point on the mirror line; any positive
            // distance defines the same line.
            Point2d pt2 = new Point2d(centerPoint.X + 100, centerPoint.Y);

            pt2 = app.Geometry.RotatePoint(pt2, centerPoint, mirrorLineAngle);

            foreach (var sp in shapes)
            {
                sp.Rotate(centerPoint, rotateAngle);
                sp.Mirror(pt1, pt2);
            }

        }


    }



}
