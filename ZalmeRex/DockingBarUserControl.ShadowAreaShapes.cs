/*
 * Turns the shadowStatus flags of a grid into CAD shapes that outline the regions of points
 * flagged MoreThanATimeShadow. It also handles the command that draws the rectangular calculation
 * range. CreateShadowAreaShapes repeatedly picks a shadow point that is not yet covered and traces
 * its outline counterclockwise with GetNextShadowPointIndex and GetShadowPointPosition. It turns
 * the traced points into segments and then flags every point inside that outline so it is not
 * picked again. The segments are finally joined at their midpoints into lines and labelled with a
 * time text. All tracing state lives in the grid's flags, which this code writes and does not
 * clear. The range command previews a north-aligned rectangle on mouse move and, once both corners
 * are committed, replaces any existing tagged range inside one undo unit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows.Forms;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Geometry;
using RootPro.RootProCAD.Command;

namespace ZalmeRex
{
    public partial class DockingBarUserControl : UserControl

    {
        // --------------------------------------------------------
        // CreateShadowAreaShapes
        // --------------------------------------------------------
        private List<Shape> CreateShadowAreaShapes(Grid shadowGrid, bool addShadowAreaPointMarker, string shadowTimeText, Point2d basePoint)
        {
            // vCount and hCount only size the step guard below; the grid itself is read and
            // changed through gridPoints, whose flags drive every later step.
            int vCount = shadowGrid.GetVCount();
            int hCount = shadowGrid.GetHCount();
            GridPoint[,] gridPoints = shadowGrid.GetGridPoints();

            List<Shape> shadowShapes = new List<Shape>();
            // Segments from every traced outline are appended here in trace order.
            // AddLinePointsListToShadowShapes joins two list neighbours only when they share an
            // endpoint, so this order must be kept.
            List<LinePoints> linePointsList = new List<LinePoints>();
            
            // 影面積にそって、それが何時に作られた影なのかを示すマーカーを描く。
            if (addShadowAreaPointMarker == true)
            {
                // Markers are added first, so they come before every outline line and label in the
                // returned list.
                AddShadowAreaPointMarkerShape(shadowShapes, shadowGrid);
            }

            // Each pass traces one outline and ends by flagging its points On and the points
            // inside it In. GetFirstShadowPointOnOutlineIndex skips both flags, so each pass
            // starts on an uncovered shadow point. The loop ends when none is left or when the
            // step guard trips.
            bool isNoMoreShadowOutline = false;
            while (isNoMoreShadowOutline == false)
            {
                int startV = 0;
                int startH = 0;
                // startV and startH are written only when a start point is found; false means
                // there is nothing left to trace.
                if (GetFirstShadowPointOnOutlineIndex(shadowGrid, ref startV, ref startH) == false)
                {
                    isNoMoreShadowOutline = true;
                    break;
                }

                // 要素1：まずは最初のポイント
                List<PointIndexVH> pointIndexVHList = new List<PointIndexVH>();
                int v = startV;
                int h = startH;
                // ToR makes the first search start at neighbour position 1, so on this first step
                // position 8, (v, h-1), is the one neighbour not tested.
                JointToThisPointVector jointToThisPointVector = JointToThisPointVector.ToR;
                // The start point is flagged before tracing, so stepping back onto it ends the
                // trace.
                gridPoints[startV, startH].shadowStatus |= GridPointStatus.OnMoreThanATimeShadowAreaOutline;
                PointIndexVH firstPointIndexVH = new PointIndexVH(startV, startH);
                pointIndexVHList.Add(firstPointIndexVH);

                // 要素2：2個目以降のポイント。これが回り続けて最初のポイントに戻ったらループが終了するようにする。
                int i = 0;
                // Step guard: once more than vCount*hCount steps are taken, both this trace and
                // the outer loop end, and any points not yet traced keep no outline flags.
                int max = vCount * hCount;
                bool isLoopEnd = false;
                while (isLoopEnd == false)
                {
                    if (GetNextShadowPointIndex(shadowGrid, ref jointToThisPointVector, ref v, ref h) == true)
                    {
                        // Reaching any point already flagged On ends the trace, whether that is
                        // the start or a point of an earlier outline. The point is still added, so
                        // a trace that closes at its start has that point at both ends of the
                        // list.
                        if ((gridPoints[v, h].shadowStatus & GridPointStatus.OnMoreThanATimeShadowAreaOutline) == GridPointStatus.OnMoreThanATimeShadowAreaOutline)
                        {                           
                            isLoopEnd = true;
                        }
                        gridPoints[v, h].shadowStatus |= GridPointStatus.OnMoreThanATimeShadowAreaOutline;
                        PointIndexVH nextPointIndexVH = new PointIndexVH(v, h);
                        pointIndexVHList.Add(nextPointIndexVH);
                    }
                    else
                    {
                        // No shadow neighbour apart from the one just left. An isolated point
                        // gives a one-point list, which yields no segment and no interior flags
                        // but keeps its On flag, so it is not picked again.
                        isLoopEnd = true;
                    }
                    i++;
                    if (i > max)
                    {
                        isLoopEnd = true;
                        isNoMoreShadowOutline = true;
                    }
                }

                // 線の基準点になるものリストを作って、
                AddLinePointsList(linePointsList, shadowGrid, pointIndexVHList);

                // 図形にあたるグリッドポイントはInMoreThanATimeShadowAreaOutlineにする。
                SetInMoreThanATimeShadowAreaOutlineFlg(shadowGrid, pointIndexVHList);
            }

            // Segments become shapes only after all outlines are traced, so chains are looked for
            // across the whole list.
            AddLinePointsListToShadowShapes(linePointsList, shadowShapes, shadowTimeText, basePoint);

            // The list holds markers (if asked), outline lines and time texts; none of them is
            // added to a drawing here.
            return shadowShapes;
        }

        // --------------------------------------------------------
        // GetNextShadowPointIndex
        // --------------------------------------------------------
        private bool GetNextShadowPointIndex(Grid grid, ref JointToThisPointVector jointToThisPointVector, ref int v, ref int h)
        {
            // 本メソッドでは、影があるポイントの中で、影の外郭線になるポイントの
            // 情報だけを取得するようにしている。

            //   △：nextVH
            //    〇：受取vHIndex
            //   単位当たりの、反時計回りの周囲ポイントの位置を変数index1～8で表している。
            //    z4 
            //    △ ▽▽▽▽▽ z8
            //    △ ▽▽▽▽▽
            //    △ ▽▽▽▽▽
            //    ■－－－－－ x   h = 0   vector = 1（受取１）         index1（受取２）
            //    △ ▽▽▽▽▽        h = 1   vector = 2（受取２）         index2（受取３）
            //    △ ▽▽▽▽▽        h = 2   vector = 3（受取３）         index3（受取４）
            //    △ ▽▽▽▽▽        h = 3   vector = 4（受取４）         index4（受取５）
            //    △ ▽▽▽▽▽ z6     h = 4   vector = 5（受取５）         index5（受取６）
            //    △ ▽▽▽▽〇△ z5   h = 3   vector = 6（受取６）         index6（受取７）
            //    △ ▽△△△△ z1     h = 2   vector = 7（受取７）     　　index7（受取８）
            //    0 x4 x3 x2 x1  h = 1   vector = 8（受取８）         index8（受取１）

            // 過去の地点vHIndexから、次の地点nextVHIndexを示す単位ベクトルは、
            // 上図の通りである。
            // グリッド地点を、時計回りではなく、反時計回りでトレースする。
            // 反時計回りの順番でベクトルをチェックするとき、最初にチェックする
            // 位置は、一つ前の対象点ベクトルから反時計回りに一つ進んだインデックス
            // になっている。
            int index1 = 0;
            // The incoming direction picks the first neighbour position to test. After a step
            // through position p, the direction is set so the next search starts at p+5 (wrapping
            // past 8). Position p+4 is the point just left, and it is the one the seven tests
            // skip. Example: a step through position 2 (v+1, h) sets ToT, so index1 = 7. The next
            // point then tests 7, 8, 1, 2, 3, 4, 5 and skips 6, which is (v-1, h), the point it
            // came from.
            switch (jointToThisPointVector)
            {
                case JointToThisPointVector.ToR:
                    index1 = 1;
                    break;
                case JointToThisPointVector.ToRB:
                    index1 = 2;
                    break;
                case JointToThisPointVector.ToB:
                    index1 = 3;
                    break;
                case JointToThisPointVector.ToLB:
                    index1 = 4;
                    break;
                case JointToThisPointVector.ToL:
                    index1 = 5;
                    break;
                case JointToThisPointVector.ToLT:
                    index1 = 6;
                    break;
                case JointToThisPointVector.ToT:
                    index1 = 7;
                    break;
                case JointToThisPointVector.ToRT:
                    index1 = 8;
                    break;
            }

            int nextV = 0;
            int nextH = 0;
            // Seven tests, not eight: the untested position is index1 - 1 (wrapping), which is the
            // neighbour the trace came from on every step but the first.
            for(int i = 0; i < 7; i++)
            {
                // 8つの周囲を反時計回りにチェックしていく。
                int nextPosition = 0;
                nextPosition = i + index1;
                // i is at most 6 and index1 at most 8, so positions 9 to 14 wrap back to 1 to 6.
                if (nextPosition > 8)
                {
                    nextPosition -= 8;
                }

                // この位置は次のポイント位置としてふさわしいか？
                GetShadowPointPosition(nextPosition, v, h, ref nextV, ref nextH);
                // Out-of-grid neighbours test false, so the grid edge acts as non-shadow. The test
                // ignores the On and In flags, which lets the trace step back onto an outline
                // point and close.
                if (IsMoreThanATimeShadowPoint(grid, nextV, nextH) == true)
                {
                    // v and h are ref, so the caller's position moves only when a next point is
                    // found; on false they keep the last point.
                    v = nextV;
                    h = nextH;

                    // その位置は次に通ってきたポイントベクトルを示すようにする
                    // ここでのベクトル値は、トレース先で最初にいく位置のことを指しており
                    // ここで得る値は、一つ次のトレース先の最初の方向を指すことになる。
                    switch (nextPosition)
                    {
                        // Position p maps to the direction whose start index is p+5: 1 gives ToLT
                        // (6), 4 gives ToR (1), 8 gives ToL (5).
                        case 1:
                            jointToThisPointVector = JointToThisPointVector.ToLT;
                            break;
                        case 2:
                            jointToThisPointVector = JointToThisPointVector.ToT;
                            break;
                        case 3:
                            jointToThisPointVector = JointToThisPointVector.ToRT;
                            break;
                        case 4:
                            jointToThisPointVector = JointToThisPointVector.ToR;
                            break;
                        case 5:
                            jointToThisPointVector = JointToThisPointVector.ToRB;
                            break;
                        case 6:
                            jointToThisPointVector = JointToThisPointVector.ToB;
                            break;
                        case 7:
                            jointToThisPointVector = JointToThisPointVector.ToLB;
                            break;
                        case 8:
                            jointToThisPointVector = JointToThisPointVector.ToL;
                            break;
                    }

                    return true;
                }
            }

            // 見つからなかった。
            return false;
        }

        // --------------------------------------------------------
        // GetShadowPointPosition
        // --------------------------------------------------------
        private void GetShadowPointPosition(int nextPosition, int v, int h, ref int positionV, ref int positionH)
        {
            //    ■ ▽▽▽▽▽   受取る位置は、１～8のうちのどれか。
            //    △　▽▽▽▽▽    h = 0   index1
            //    △　▽４▽▽▽   h = 1   index8
            //    △　▽▽５▽▽   h = 2   index7
            //    △　▽▽▽６▽   h = 3   index6
            //    △　▽▽▽7▽   h = 4   index5
            //    △　▽▽３▽▽   h = 3   index4
            //    △　▽２▽▽▽   h = 2   index3
            //    △　▽▽▽▽〇   h = 1   index2

            switch (nextPosition)
            {
                // Positions 1 to 3 lie at v+1 with h-1, h and h+1; 4 and 8 keep v with h+1 and
                // h-1; 5 to 7 lie at v-1 with h+1, h and h-1. Each p and p+4 are opposite offsets,
                // which the direction mapping in GetNextShadowPointIndex relies on. Results may
                // fall outside the grid.
                case 1:
                    positionV = v + 1;
                    positionH = h - 1;
                    break;
                case 2:
                    positionV = v + 1;
                    positionH = h;
                    break;
                case 3:
                    positionV = v + 1;
                    positionH = h + 1;
                    break;
                case 4:
                    positionV = v;
                    positionH = h + 1;
                    break;
                case 5:
                    positionV = v - 1;
                    positionH = h + 1;
                    break;
                case 6:
                    positionV = v - 1;
                    positionH = h;
                    break;
                case 7:
                    positionV = v - 1;
                    positionH = h - 1;
                    break;
                case 8:
                    positionV = v;
                    positionH = h - 1;
                    break;
                // An unknown position leaves positionV and positionH unchanged, and the caller then
                // tests that previous position.
                default:
                    break;
            }
        }

        // --------------------------------------------------------
        // IsMoreThanATimeShadowPoint
        // --------------------------------------------------------
        private bool IsMoreThanATimeShadowPoint(Grid grid, int v, int h)
        {
            bool result = false;
            GridPoint[,] gridPoints = grid.GetGridPoints();
            int vCount = grid.GetVCount();
            int hCount = grid.GetHCount();
            // Bounds are checked before indexing, so negative or too large indices from
            // GetShadowPointPosition give false instead of an exception.
            if (v < 0 || v >= vCount)
            {
                return result;
            }
            if (h < 0 || h >= hCount)
            {
                return result;
            }
            // Only the MoreThanATimeShadow bit decides; the outline flags and InStructure are not
            // looked at.
            if ((gridPoints[v, h].shadowStatus & GridPointStatus.MoreThanATimeShadow) == GridPointStatus.MoreThanATimeShadow)
            {
                result = true;
            }
            return result;
        }

        // --------------------------------------------------------
        // GetFirstShadowPointOnOutlineIndex
        // --------------------------------------------------------
        private bool GetFirstShadowPointOnOutlineIndex(Grid grid, ref int v, ref int h)
        {
            GridPoint[,] gridPoints = grid.GetGridPoints();
            int vCount = grid.GetVCount();
            int hCount = grid.GetHCount();

            // Scans v-major then h, so the start is the unflagged shadow point with the smallest v
            // and, within that row, the smallest h. Points on or inside an earlier outline are
            // skipped, which is how the caller's loop makes progress. v and h stay unchanged when
            // nothing is found.
            for (int i = 0; i < vCount; i++)
            {
                for (int n = 0; n < hCount; n++)
                {
                    GridPointStatus flg = gridPoints[i, n].shadowStatus;
                    if ((flg & GridPointStatus.OnMoreThanATimeShadowAreaOutline) != GridPointStatus.OnMoreThanATimeShadowAreaOutline &&
                        (flg & GridPointStatus.InMoreThanATimeShadowAreaOutline) != GridPointStatus.InMoreThanATimeShadowAreaOutline &&
                        (flg & GridPointStatus.MoreThanATimeShadow) == GridPointStatus.MoreThanATimeShadow)
                    {
                        v = i;
                        h = n;
                        return true;
                    }
                }
            }
            // ない
            return false;
        }

        // --------------------------------------------------------
        // AddLinePointsList
        // --------------------------------------------------------
        private void AddLinePointsList(List<LinePoints> linePointsList, Grid grid, List<PointIndexVH> pointIndexVHList)
        {
            int vCount = grid.GetVCount();
            int hCount = grid.GetHCount();
            GridPoint[,] gridPoints = grid.GetGridPoints();

            // 要素1　最初のポイント
            Point2d point1 = new Point2d();
            Point2d point2 = new Point2d();
            GridPointStatus flg1;
            // The first list element overwrites flg2 before it is ever read.
            GridPointStatus flg2 = GridPointStatus.NonCheck;

            // ポイントが隣接する形でペアを作る。例外があるので、その処理もいれる。
            bool isFirstData = true;
            // Consecutive trace points become segments: a list P0, P1, P2 gives (P0, P1) and (P1,
            // P2). A list of zero or one point gives none, and no segment joins the last point
            // back to the first.
            int countVHIndex = pointIndexVHList.Count;
            for(int i = 0; i < countVHIndex; i++)
            {
                PointIndexVH vHIndex = pointIndexVHList[i];
                int v = vHIndex.v;
                int h = vHIndex.h;

                // The first point only seeds point2 and flg2.
                if (isFirstData == true)
                {
                    point2 = gridPoints[v, h].point;
                    isFirstData = false;
                    flg2 = gridPoints[v, h].shadowStatus;
                }
                else
                {
                    point1 = point2;
                    point2 = gridPoints[v, h].point;

                    flg1 = flg2;
                    flg2 = gridPoints[v, h].shadowStatus;

                    // 境界にくる線や、建物構造内を通る線はそもそもマーキングに不要なので、そういうのはリストに追加しない。
                    if (v != 0 && h != 0 && v != vCount - 1 && h != hCount - 1 &&
                        (flg1 & GridPointStatus.InStructure) != GridPointStatus.InStructure &&
                        (flg2 & GridPointStatus.InStructure) != GridPointStatus.InStructure)
                    {
                        LinePoints linePoints = new LinePoints(point1, point2);
                        linePointsList.Add(linePoints);
                    }
                    
                    point1 = point2;
                    flg1 = flg2;
                }
            }
        }

        // --------------------------------------------------------
        // AddLinePointsListToShadowShapes
        // --------------------------------------------------------
        private void AddLinePointsListToShadowShapes(List<LinePoints> linePointsList, List<Shape> shadowShapes, string shadowTimeText, Point2d basePoint)
        {
            Document doc = app.ActiveDocument;

            // aLines collects the current chain of connected lines for labelling. Each line is
            // also added to shadowShapes at once, so clearing aLines removes nothing from the
            // result.
            List<LineShape> aLines = new List<LineShape>();
            int lineCount = linePointsList.Count;
            // Each pair of neighbouring segments that share an endpoint gives one line from the
            // midpoint of the first to the midpoint of the second, so the drawn outline cuts
            // across each grid corner. Example: segments (A,B), (B,C), (D,E) give one line
            // mid(A,B)→mid(B,C). The break between (B,C) and (D,E) then flushes a one-line chain,
            // which gets no text. Fewer than two segments give no lines.
            for (int i = 0; i < lineCount - 1; i++)
            {
                LinePoints line1 = linePointsList[i];
                LinePoints nextLine = linePointsList[i + 1];
                // Segments of separate outlines are list neighbours too, and they are joined
                // whenever this endpoint test passes.
                if (IsPointEquals(line1.point2, nextLine.point1) == true)
                {
                    Point2d fromPoint = CenterPoint(line1.point1, line1.point2);
                    Point2d toPoint = CenterPoint(nextLine.point1, nextLine.point2);
                    LineShape aLine = app.ShapeFactory.CreateLine(fromPoint, toPoint);
                    shadowShapes.Add(aLine);
                    // Line style is copied from the document's basic shape settings.
                    doc.BasicShapeSettings.CopyToShape(aLine);

                    aLines.Add(aLine);
                }
                else
                {
                    // 線がつながっていなかった。一筆書きではないのですこし条件付けして線を
                    // 分けたり、時間を入れる。a線は一つのかたまりになっていて、一筆書きで途切れなく
                    // 記入できるようになっている。
                    AddShadowTimeTextOnShadowAreaLines(shadowShapes, basePoint, aLines, shadowTimeText);
                    aLines.Clear();
                }
            }
            // The last chain has no following break, so it is labelled here.
            if (aLines.Count > 0)
            {
                AddShadowTimeTextOnShadowAreaLines(shadowShapes, basePoint, aLines, shadowTimeText);
            }
        }

        // --------------------------------------------------------
        // AddShadowTimeTextOnShadowAreaLines
        // --------------------------------------------------------
        private void AddShadowTimeTextOnShadowAreaLines(List<Shape> shadowShapes, Point2d basePoint, List<LineShape> aLines, string shadowTimeText)
        {
            Document doc = app.ActiveDocument;

            // A chain needs at least four lines to get a label. Shorter chains, and chains for
            // which GetTimeTextPointAndAngle finds no place, are left without text.
            if (aLines.Count > 3)
            {
                // テキストを配置するポイントを決めて、線１～３と同じ角度で配置する。
                Point2d textPoint;
                double textAngle;
                if (GetTimeTextPointAndAngle(aLines, basePoint, out textPoint, out textAngle) == false)
                {
                    return;
                }

                TextShape textShape = app.ShapeFactory.CreateText(shadowTimeText, textPoint, textAngle);
                doc.TextSettings.CopyToShape(textShape);
                // Horizontal writing and the font height from GetTextFontHeight replace the values
                // copied from the document's text settings. MiddleLeft puts the given point at the
                // left middle of the text.
                textShape.DirectionVertical = false;
                textShape.FontHeight = GetTextFontHeight();
                textShape.Alignment = Alignment.MiddleLeft;
                shadowShapes.Add(textShape);

            }

        }

        // --------------------------------------------------------
        // SetInMoreThanATimeShadowAreaOutlineFlg
        // --------------------------------------------------------
        private void SetInMoreThanATimeShadowAreaOutlineFlg(Grid grid, List<PointIndexVH> pointIndexVHList)
        {
            int pointsCount = pointIndexVHList.Count;
            // Fewer than three points cannot enclose anything, so no interior point is flagged and
            // only this trace's On flags remain.
            if (pointsCount < 3)
            {
                return;
            }
            GridPoint[,] gridPoints = grid.GetGridPoints();

            // 影の境界線を作るポイントは、待受ける方向を何にしたかで順番が逆になったりする。
            // 本メソッドでは最初のポイント、最後のポイントが同じポイントなのかを判定し、
            // 最後のポイントを図形の点を構成する点リストに追加するか判断している。
            // 必要な条件はその判定を行っている。
            PointIndexVH firstVHIndex = pointIndexVHList.First();
            int firstV = firstVHIndex.v;
            int firstH = firstVHIndex.h;

            PointIndexVH lastVHIndex = pointIndexVHList.Last();
            int lastV = lastVHIndex.v;
            int lastH = lastVHIndex.h;

            Point2d firstShapePoint = gridPoints[firstV, firstH].point;
            Point2d lastShapePoint = gridPoints[lastV, lastH].point;

            bool isFirstLastSame = false;
            // The trace may stop on a point other than its start, for example on an earlier
            // outline; the polygon is then closed by appending the first point. Example: four
            // points with different ends give a five-point array whose last entry is the first
            // point.
            if (IsPointEquals(firstShapePoint, lastShapePoint))
            {
                isFirstLastSame = true;
            }

            int polygonPointCount = pointsCount;
            if (isFirstLastSame == false)
            {
                polygonPointCount = pointsCount + 1;
            }
            Point2d[] points = new Point2d[polygonPointCount];
            for (int i = 0; i < polygonPointCount; i++)
            {
                Point2d point;
                if (isFirstLastSame == false && i == polygonPointCount - 1)
                {
                    point = firstShapePoint;
                }
                else
                {
                    PointIndexVH vHIndex = pointIndexVHList[i];
                    int v = vHIndex.v;
                    int h = vHIndex.h;
                    point = gridPoints[v, h].point;
                }
                points[i] = point;
            }

            Point2d point1;
            int vcount = grid.GetVCount();
            int hcount = grid.GetHCount();
            // Every grid point is tested, not only those near this outline. Any shadow point not
            // on an outline that lies inside the polygon gets the In flag, and
            // GetFirstShadowPointOnOutlineIndex then never starts a trace from it.
            for (int v = 0; v < vcount; v++)
            {
                for (int h = 0; h < hcount; h++)
                {
                    GridPointStatus flg = gridPoints[v, h].shadowStatus;
                    if ((flg & GridPointStatus.MoreThanATimeShadow) == GridPointStatus.MoreThanATimeShadow &&
                        (flg & GridPointStatus.OnMoreThanATimeShadowAreaOutline) != GridPointStatus.OnMoreThanATimeShadowAreaOutline)
                    {
                        point1 = gridPoints[v, h].point;

                        // The polygon test works on the drawing coordinates in the point field,
                        // not on grid indices.
                        if (IsPointInPolygon(point1, points))
                        {
                            gridPoints[v, h].shadowStatus |= GridPointStatus.InMoreThanATimeShadowAreaOutline;
                        }
                    }
                }
            }

        }


        // --------------------------------------------------------
        // AddPolylineShape
        // --------------------------------------------------------
        private bool AddPolylineShape(List<Shape> shapeList, List<Point2d> pointList)
        {
            // At least two points are needed; with fewer, nothing is created and false is
            // returned. The polyline gets no document style here and is only added to shapeList.
            if (pointList.Count > 1)
            {
                Point2d[] points = new Point2d[pointList.Count];
                for(int i = 0; i < pointList.Count; i++)
                {
                    points[i] = pointList[i];
                }

                PolylineShape aPolyline = app.ShapeFactory.CreatePolyline(points);
                shapeList.Add(aPolyline);
                return true;
            }
            return false;
        }

        // --------------------------------------------------------
        // AddShadowAreaPointMarkerShape シャドウグリッド
        // --------------------------------------------------------
        private void AddShadowAreaPointMarkerShape(List<Shape> shadowShapes, Grid grid)
        {
             // One marker is made per grid point, whatever its state. InStructure is tested first,
             // so a point in a structure gets color 5 even when it is also flagged as shadow;
             // other shadow points get 7 and the rest 6. All markers use a medium cross of size
             // 50.
             int vcount = grid.GetVCount();
             int hcount =grid.GetHCount();
            GridPoint[,] gridPoints = grid.GetGridPoints();

            for (int v = 0; v < vcount; v++)
            {
                for (int h = 0; h < hcount; h++)
                {
                    if ((gridPoints[v, h].shadowStatus & GridPointStatus.InStructure) == GridPointStatus.InStructure)
                    {
                        PointMarkerShape markerShape = app.ShapeFactory.CreatePointMarker(gridPoints[v, h].point);
                        markerShape.ColorNumber = 5;
                        markerShape.MarkerType = PointMarkerType.MediumCross;
                        markerShape.Size = 50;
                        shadowShapes.Add(markerShape);
                    }
                    else if ((gridPoints[v, h].shadowStatus & GridPointStatus.MoreThanATimeShadow) == GridPointStatus.MoreThanATimeShadow)
                    {

                        PointMarkerShape markerShape = app.ShapeFactory.CreatePointMarker(gridPoints[v, h].point);
                        markerShape.ColorNumber = 7;
                        markerShape.MarkerType = PointMarkerType.MediumCross;
                        markerShape.Size = 50;
                        shadowShapes.Add(markerShape);
                    }
                    else
                    {
                        PointMarkerShape markerShape = app.ShapeFactory.CreatePointMarker(gridPoints[v, h].point);
                        markerShape.ColorNumber = 6;
                        markerShape.MarkerType = PointMarkerType.MediumCross;
                        markerShape.Size = 50;
                        shadowShapes.Add(markerShape);
                    }
                }
            }
        }

        //=================================================================
        // イベント
        //=================================================================

        // --------------------------------------------------------
        // ここから先は、図面タグ
        // --------------------------------------------------------

        // --------------------------------------------------------
        // CommandDrawRange_MouseMove
        // --------------------------------------------------------
        private void CommandDrawRange_MouseMove(object sender, CommandMouseMoveEventArgs e)
        {
            // Runs on each mouse move while the range command is active and only draws a rubber
            // band; nothing is added to the document.
            Command command = (Command)sender;
            PointParameterItem cornerPointAParameterItem = (PointParameterItem)command.GetParameterItemByID(cornerPointAParameterId);
            PointParameterItem cornerPointBParameterItem = (PointParameterItem)command.GetParameterItemByID(cornerPointBParameterId);

            // Neither corner has been committed yet, so there is no rectangle to preview.
            if (cornerPointAParameterItem.IsEmpty == true && cornerPointBParameterItem.IsEmpty == true)
            {
                return;
            }
            
            // The preview reads the temporary parameter items and is skipped while either of them
            // is still empty.
            cornerPointAParameterItem = (PointParameterItem)command.GetTemporaryParameterItemByID(cornerPointAParameterId);
            if (cornerPointAParameterItem.IsEmpty == true)
            {
                return;
            }

            cornerPointBParameterItem = (PointParameterItem)command.GetTemporaryParameterItemByID(cornerPointBParameterId);
            if (cornerPointBParameterItem.IsEmpty == true)
            {
                return;
            }

            Point2d locatePointA = cornerPointAParameterItem.Point;
            Point2d locatePointB = cornerPointBParameterItem.Point;
            Document doc = app.ActiveDocument;
            Drawing drawing = doc.CurrentDrawing;

            // The same north angle is used here and in ParameterChanged, so the preview matches
            // the range that is finally added.
            double dueNorthDeg = dueNorthDegForDrawRangeCommand;

            // 「範囲」作成
            PolylineShape calcRange = CreateShapesForDrawRangeCommand(command, drawing, locatePointA, locatePointB, dueNorthDeg);
            // null means a pair of corner lines had no single intersection; no rubber band is
            // drawn then.
            if (calcRange == null)
            {
                return;
            }

            // 描き替え
            ArrayList shapesArray = new ArrayList();
            // DrawShapeRubberBand takes a Shape array, so the one-element ArrayList is converted
            // with ToArray(typeof(Shape)).
            shapesArray.Add(calcRange);
            try
            {
                command.DrawShapeRubberBand((Shape[])shapesArray.ToArray(typeof(Shape)));
            }
            catch
            {
                throw;
            }
        }

        // --------------------------------------------------------
        // CommandDrawRange_ParameterChanged
        // --------------------------------------------------------
        private void CommandDrawRange_ParameterChanged(object sender, CommandParameterChangedEventArgs e)
        {
            // Runs when a range command parameter changes and adds the range once both corners are
            // committed.
            Command command = (Command)sender;
            PointParameterItem cornerPointAParameterItem = (PointParameterItem)command.GetParameterItemByID(cornerPointAParameterId);
            PointParameterItem cornerPointBParameterItem = (PointParameterItem)command.GetParameterItemByID(cornerPointBParameterId);

            if (cornerPointAParameterItem.IsEmpty || cornerPointBParameterItem.IsEmpty)
            {
                // CommandRunning keeps the command waiting for the missing corner.
                e.CommandState = CommandState.CommandRunning;
                return;
            }
            Point2d locatePointA = cornerPointAParameterItem.Point;
            Point2d locatePointB = cornerPointBParameterItem.Point;
            Document doc = app.ActiveDocument;
            Drawing drawing = doc.CurrentDrawing;

            double dueNorthDeg = dueNorthDegForDrawRangeCommand;

            // 「範囲」作成
            PolylineShape calcRange = CreateShapesForDrawRangeCommand(command, drawing, locatePointA, locatePointB, dueNorthDeg);
            if (calcRange == null)
            {
                e.CommandState = CommandState.CommandRunning;
                return;
            }
            // This attribute tags the polyline as the range; FindCalcRange recognises a range only
            // through this tag.
            calcRange.Attributes.Add(attributesName, attributesValueCalcRange);

            // Only one range is kept: an existing tagged range is looked up here and removed
            // below.
            PolylineShape existingCalcRange = FindCalcRange();
            Drawing removeDrawing = null;
            if (existingCalcRange != null)
            {
                removeDrawing = existingCalcRange.Drawing;

                // A range on a drawing that is neither current nor editable, or on a layer that is
                // neither current nor editable, cannot be replaced. The command then ends with a
                // message and leaves the document unchanged.
                if ((removeDrawing.IsCurrent == false && removeDrawing.Editable == false) ||
                    (existingCalcRange.Layer.IsCurrent == false && existingCalcRange.Layer.Editable == false))
                {

                    MessageBox.Show("編集できない部分図かレイヤに既に「範囲」があります。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    e.CommandState = CommandState.CommandFinished;
                    return;
                }
            }

            // レイヤに追加する
            // アンドゥ対象に含める

            // 編集分をアンドゥ対象にする
            doc.UndoManager.BeginUndoUnit();

            // Removing the old range and adding the new one sit in one undo unit, so a single undo
            // restores the old range.
            if (existingCalcRange != null)
            {
                removeDrawing.Shapes.Remove(existingCalcRange);
            }

            // The new range goes on the current layer of the current drawing, even when the old
            // one lay elsewhere.
            Layer layer = doc.LayerTable.CurrentLayer;
            calcRange.Layer = layer;
            drawing.Shapes.Add(calcRange);

            doc.UndoManager.EndUndoUnit();

            // CommandFinished ends the command after one range has been added.
            e.CommandState = CommandState.CommandFinished;
        }

        // --------------------------------------------------------
        // CreateShapesForDrawRangeCommand
        // --------------------------------------------------------
        private PolylineShape CreateShapesForDrawRangeCommand(Command command, Drawing drawing, Point2d locatePointA, Point2d locatePointB, double dueNorthDeg)
        {
            Document doc = app.ActiveDocument;

            // Five points: the fifth repeats A so the polyline closes.
            Point2d[] points = new Point2d[5];
            
            // Two lines pass through each corner, one at dueNorthDeg and one at right angles to
            // it, and the rectangle's sides follow these two directions.
            InfiniteLineShape northLineOfA = app.ShapeFactory.CreateInfiniteLine(locatePointA, dueNorthDeg);
            InfiniteLineShape crossLineOfA = app.ShapeFactory.CreateInfiniteLine(locatePointA, dueNorthDeg + 90.0);
            InfiniteLineShape northLineOfB = app.ShapeFactory.CreateInfiniteLine(locatePointB, dueNorthDeg);
            InfiniteLineShape crossLineOfB = app.ShapeFactory.CreateInfiniteLine(locatePointB, dueNorthDeg + 90.0);

            // points[1] is where A's north line meets B's cross line, and points[3] is where A's
            // cross line meets B's north line. Either pair without exactly one intersection
            // returns null.
            IntersectionPoint[] locateBIntersectionPoints = northLineOfA.GetIntersectionPoint(crossLineOfB);
            if (locateBIntersectionPoints.Length != 1)
            {
                // 交点が無い場合は「範囲」が作れないのでnullを返す。
                return null;
            }

            IntersectionPoint[] locateAIntersectionPoints = crossLineOfA.GetIntersectionPoint(northLineOfB);
            if (locateAIntersectionPoints.Length != 1)
            {
                // 交点が無い場合は「範囲」が作れないのでnullを返す。
                return null;
            }

            IntersectionPoint intersectionPointOfA = locateAIntersectionPoints[0];
            IntersectionPoint intersectionPointOfB = locateBIntersectionPoints[0];

            points[0] = locatePointA;            
            points[1] = intersectionPointOfB.PointOnShape1.Point;            
            points[2] = locatePointB;            
            points[3] = intersectionPointOfA.PointOnShape1.Point;            
            points[4] = locatePointA;

            // a1 is the side from A along the north direction, and a2 is the side across it to B.
            double a1 = Get2PointsDistance(points[0], points[1]);
            double a2 = Get2PointsDistance(points[1], points[2]);

            // 最小～最大の範囲でおさめるように調整する。
            double minSize = customSettings.miniCalcRangeSize;
            double maxSize = customSettings.maxCalcRangeSize;

            // A side counts as too short when it is less than minSize plus the
            // RcPrecisionConfusion tolerance, and too long at maxSize plus that tolerance or more.
            // A rectangle within range keeps the picked corners unchanged.
            if (a1 - minSize < RcPrecisionConfusion ||  a2 - minSize < RcPrecisionConfusion ||
                a1 - maxSize >= RcPrecisionConfusion || a2 - maxSize >= RcPrecisionConfusion)
            {
                // The rebuilt rectangle is laid out in an unrotated frame with A at its corner,
                // side a1 along +X and side a2 along -Y. Each point is then rotated by dueNorthDeg
                // about A, or about the point it was offset from. When both sides are too short,
                // the result is a minSize square.
                if (a1 - minSize < RcPrecisionConfusion && a2 - minSize < RcPrecisionConfusion)
                {
                    points[1] = new Point2d(locatePointA.X + minSize, locatePointA.Y);
                    points[1] = GetRotatePoint(points[1], points[0], ToRadian(dueNorthDeg));
                    points[2] = new Point2d(locatePointA.X + minSize, locatePointA.Y - minSize);
                    points[2] = GetRotatePoint(points[2], points[0], ToRadian(dueNorthDeg));
                    points[3] = new Point2d(locatePointA.X, locatePointA.Y - minSize);
                    points[3] = GetRotatePoint(points[3], points[0], ToRadian(dueNorthDeg));

                }
                else if (a1 - minSize < RcPrecisionConfusion)
                {
                    // Only the north side is too short: it becomes minSize, while the other side
                    // keeps a2, capped at maxSize when it exceeds maxSize plus the tolerance.
                    points[1] = new Point2d(points[0].X + minSize, points[0].Y);
                    points[1] = GetRotatePoint(points[1], points[0], ToRadian(dueNorthDeg));

                    double a2f = a2;
                    if (a2 - maxSize > RcPrecisionConfusion)
                    {
                        a2f = maxSize;
                    }
                    points[3] = new Point2d(points[0].X, points[0].Y - a2f);
                    points[3] = GetRotatePoint(points[3], points[0], ToRadian(dueNorthDeg));


                    // P2 is offset from P3 and rotated about P3, so P3→P2 stays parallel to A→P1.
                    points[2] = new Point2d(points[3].X + minSize, points[3].Y);
                    points[2] = GetRotatePoint(points[2], points[3], ToRadian(dueNorthDeg));
                }
                else if (a2 - minSize < RcPrecisionConfusion)
                {
                    // Only the cross side is too short: it becomes minSize, while the north side
                    // keeps a1, capped at maxSize.
                    double a1f = a1;
                    if (a1 - maxSize > RcPrecisionConfusion)
                    {
                        a1f = maxSize;
                    }
                    points[1] = new Point2d(points[0].X + a1f, points[0].Y);
                    points[1] = GetRotatePoint(points[1], points[0], ToRadian(dueNorthDeg));

                    points[2] = new Point2d(points[1].X, points[1].Y - minSize);
                    points[2] = GetRotatePoint(points[2], points[1], ToRadian(dueNorthDeg));

                    points[3] = new Point2d(points[0].X, points[0].Y - minSize);
                    points[3] = GetRotatePoint(points[3], points[0], ToRadian(dueNorthDeg));
                }
                else
                {
                    // A side over maxSize is capped; the other keeps its length.
                    points[1] = new Point2d(locatePointA.X + Math.Min(a1, maxSize), locatePointA.Y);
                    points[1] = GetRotatePoint(points[1], points[0], ToRadian(dueNorthDeg));
                    points[2] = new Point2d(locatePointA.X + Math.Min(a1, maxSize), locatePointA.Y - Math.Min(a2, maxSize));
                    points[2] = GetRotatePoint(points[2], points[0], ToRadian(dueNorthDeg));
                    points[3] = new Point2d(locatePointA.X, locatePointA.Y - Math.Min(a2, maxSize));
                    points[3] = GetRotatePoint(points[3], points[0], ToRadian(dueNorthDeg));
                }

                // Every rebuilt rectangle extends to +X, -Y in the unrotated frame. B is rotated
                // back by -dueNorthDeg, and its angle from A picks a quadrant; 180-degree turns
                // then move sides so the rectangle lies towards B. Example with dueNorthDeg 0,
                // minSize 10, A (0,0), B (3,5): a1 = 3 and a2 = 5 are both short, giving (10,0),
                // (10,-10), (0,-10). B's angle is about 59, so P2 turns about P1 and P3 about A,
                // giving the square (0,0), (10,0), (10,10), (0,10).
                Point2d unrotatedPointB = GetRotatePoint(locatePointB, locatePointA, ToRadian(-dueNorthDeg));
                double checkAngle = Get2PointsAngle(locatePointA, unrotatedPointB);
                checkAngle = app.Geometry.WrapAngleTo360(checkAngle);
                if (checkAngle <= 90)
                {
                    points[2] = GetRotatePoint(points[2], points[1], ToRadian(180));
                    points[3] = GetRotatePoint(points[3], points[0], ToRadian(180));
                }
                else if (checkAngle <= 180)
                {
                    // Between 90 and 180, all three points turn about A, mirroring the rectangle
                    // through A.
                    points[1] = GetRotatePoint(points[1], points[0], ToRadian(180));
                    points[2] = GetRotatePoint(points[2], points[0], ToRadian(180));
                    points[3] = GetRotatePoint(points[3], points[0], ToRadian(180));
                }
                else if (checkAngle <= 270)
                {
                    // Between 180 and 270, only the X side flips: P1 turns about A and P2 about
                    // P3. Above 270 nothing moves.
                    points[1] = GetRotatePoint(points[1], points[0], ToRadian(180));
                    points[2] = GetRotatePoint(points[2], points[3], ToRadian(180));
                }
            }

            PolylineShape polyline = app.ShapeFactory.CreatePolyline(points);
            // Style comes from the document's basic settings, and then the color is replaced from
            // customSettings; the polyline is not added to any drawing here.
            doc.BasicShapeSettings.CopyToShape(polyline);
            polyline.ColorNumber = customSettings.calcRangeColorNumber;
            return polyline;
        }

        // --------------------------------------------------------
        // FindCalcRange
        // 各レイヤ×線図のどれかのレイヤ上に「範囲」が存在するか
        // --------------------------------------------------------
        private PolylineShape FindCalcRange()
        {
            Document doc = app.ActiveDocument;
            // Only drawings whose ID is in the list from GetSearchDrawingIDList are searched, in
            // the order of doc.Drawings.
            List<int> searchDrawingIDList = GetSearchDrawingIDList(doc);
            DrawingCollection drawings = doc.Drawings;

            for (int i = 0; i < drawings.Count; i++)
            {
                Drawing drawing = drawings[i];
                if (searchDrawingIDList.Contains(drawing.ID))
                {
                    Shape aShape = null;
                    // GetNextShape with null starts the walk, which ends when it returns null.
                    while ((aShape = drawing.Shapes.GetNextShape(aShape)) != null)
                    {
                        // Shapes whose layer reports IsEmpty are skipped.
                        if (aShape.Layer.IsEmpty != true)
                        {
                            if (aShape is PolylineShape)
                            {
                                // The first tagged polyline found is returned; any further tagged
                                // ranges are not looked at.
                                if (AttributeSearch(aShape, attributesName, attributesValueCalcRange) == true)
                                {
                                    return (PolylineShape)aShape;
                                }
                            }
                        }
                    }
                }
            }
            //見つからなかった
            return null;
        }
    }
}
