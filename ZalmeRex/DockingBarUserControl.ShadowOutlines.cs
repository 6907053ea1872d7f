/*
 * Turns base lines and their height texts into shadow outlines, and draws command shapes on a
 * RootProCAD drawing. GetBaseLinesPolygonList chains base lines into polygons, and
 * FindFirstSingleConnectLine lets an open chain start at a free end. GetShadowOutlinesList turns
 * each polygon's quadrilaterals into wire-frame lines and passes them through cutting, hidden-line
 * removal, overlap removal and optional trimming, in that order. The quadrilaterals of every
 * polygon are gathered before any cutting, so each outline is cut and hidden against all shadows,
 * not only its own. Other helpers build and place time labels, and two command event handlers show
 * a rubber band on mouse move and add the shapes once the locate point is set.
 */
#pragma warning disable CSE0003
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Command;
using RootPro.RootProCAD.Geometry;

namespace ZalmeRex
{
	public partial class DockingBarUserControl : UserControl
	{
		/// <summary>
		/// Returns one outline list for each polygon that still has lines after every stage;
		/// polygons whose shadow vanishes are skipped, so result indexes need not match
		/// baseLinesPolygonList indexes. shadowQuads is also an output: the caller's list, or a new
		/// one when null, receives every polygon's quadrilaterals.
		/// </summary>
		private List<List<LineShape>> GetShadowOutlinesList(
			Document doc,
			List<BaseLinePolygon> baseLinesPolygonList,
			List<TextShape> heightTextShapeList,
			double solarTime,
			double xMagnification,
			double yMagnification,
			double locationHeight,
			double dueNorthDeg,
			List<Quadrilateral> shadowQuads,
			bool trimFlg
		)
		{
			if (shadowQuads == null)
			{
				shadowQuads = new List<Quadrilateral>();
			}
			List<List<LineShape>> shadowOutlinesList = new List<List<LineShape>>();
			// This pass only collects. All quads must exist before the second pass, because
			// cutting and hiding test each polygon's lines against every polygon's quads.
			foreach (BaseLinePolygon polygon in baseLinesPolygonList)
			{
				List<Quadrilateral> quads = GetQuadrilateralList(doc, polygon, heightTextShapeList, solarTime,
					xMagnification, yMagnification, locationHeight, dueNorthDeg);
				shadowQuads.AddRange(quads);
				List<LineShape> shadowOutlines = GetShadowWireFrameLines(quads);
				shadowOutlinesList.Add(shadowOutlines);
			}
			List<List<LineShape>> retList = new List<List<LineShape>>();
			foreach (List<LineShape> lines in shadowOutlinesList)
			{
				//線の切断
				List<LineShape> lines1 = CutShadowWireFrameLines(lines, shadowQuads);
				if (lines1.Count == 0)
				{
					//影が消えた
					continue;
				}
				//線の消去
				List<LineShape> lines2 = EraseHiddenLines(lines1, shadowQuads, baseLinesPolygonList);
				if (lines2.Count == 0)
				{
					//影が消えた
					continue;
				}
				//重なった線の除去
				List<LineShape> outlines = EraseOverlappingLines(lines2);
				if (outlines.Count == 0)
				{
					//影が消えた
					continue;
				}
				// With trimFlg set, ends that meet polygon vertices are shortened by
				// TrimFrameLines; otherwise the outlines are kept at full length.
				if (trimFlg)
				{
					//線のトリム
					List<LineShape> lines3 = TrimFrameLines(outlines, baseLinesPolygonList);
					if (lines3.Count == 0)
					{
						//影が消えた
						continue;
					}
					if (lines3.Count > 0)
					{
						retList.Add(lines3);
					}
				}
				else if (outlines.Count > 0)
				{
					retList.Add(outlines);
				}
			}
			return retList;
		}

		//Quadから影分を抽出して線を作成
		private List<LineShape> GetShadowWireFrameLines(List<Quadrilateral> quads)
		{
			Document doc = app.ActiveDocument;
			List<LineShape> shadowWireFrameLines = new List<LineShape>();
			for (int i = 0; i < quads.Count; i++)
			{
				Quadrilateral quad = quads[i];
				// Sides 0 to 2 of each quad are taken, and side 3 only for overhang quads;
				// GetQuadrilateralLine decides which edge each index is.
				int borderSideCount = 3;
				if (quad.isOverhang)
				{
					borderSideCount = 4;
				}
				for (int j = 0; j < borderSideCount; j++)
				{
					LineShape quadLine = GetQuadrilateralLine(quad, j);
					Point2d ptStart = quadLine.StartPoint;
					Point2d ptEnd = quadLine.EndPoint;
					bool bAlreadyExists = false;
					// A side shared by two quads is added only once: it counts as the same line
					// when its ends match an existing line in either direction, e.g. A→B and B→A.
					for (int k = 0; k < shadowWireFrameLines.Count; k++)
					{
						LineShape line = shadowWireFrameLines[k];
						Point2d lnStart = line.StartPoint;
						Point2d lnEnd = line.EndPoint;
						if ((IsPointEquals(ptStart, lnStart) && IsPointEquals(ptEnd, lnEnd)) ||
						    (IsPointEquals(ptStart, lnEnd) && IsPointEquals(ptEnd, lnStart)))
						{
							//処理済の線
							bAlreadyExists = true;
							break;
						}
					}
					if (bAlreadyExists)
					{
						continue;
					}
					((ShapeSettings) doc.BasicShapeSettings).CopyToShape(quadLine);
					// Each kept line carries the document's basic shape settings.
					shadowWireFrameLines.Add(quadLine);
				}
			}

			return shadowWireFrameLines;
		}

		/// <summary>
		/// Splits every line at each point where it meets any side of any quad, including the quads
		/// it came from. A line that meets no side is kept as it is; otherwise it is replaced by
		/// the pieces between consecutive distinct points.
		/// </summary>
		private List<LineShape> CutShadowWireFrameLines(List<LineShape> shadowWireFrameLines, List<Quadrilateral> quads)
		{
			List<LineShape> cutLines = new List<LineShape>();
			//線分の切断
			for (int i = 0; i < shadowWireFrameLines.Count; i++)
			{
				LineShape line = shadowWireFrameLines[i];
				List<double> crossPointsParameters = new List<double>();
				for (int k = 0; k < quads.Count; k++)
				{
					Quadrilateral quad = quads[k];
					//切断用の線分取得
					for (int j = 0; j < 4; j++)
					{
						LineShape quadLine = GetQuadrilateralLine(quad, j);
						IntersectionPoint[] ipts = line.GetIntersectionPoint(quadLine);
						int len = ipts.Length;
						for (int m = 0; m < len; m++)
						{
							//線との交点
							double parPos = ipts[m].PointOnShape1.Parameter;
							crossPointsParameters.Add(parPos);
						}
					}
				}
				if (crossPointsParameters.Count == 0)
				{
					cutLines.Add(line);
					continue;
				}

				List<Point2d> crossPoints = GetPointListAtParameters(line, crossPointsParameters);
				// Example: meeting points at the start, at one inner point and at the end give the
				// points start, inner, end, and so two pieces; n distinct points give n-1 pieces.
				for (int l = 0; l < crossPoints.Count - 1; l++)
				{
					Point2d sPt = crossPoints[l];
					Point2d ePt = crossPoints[l + 1];
					// The clone keeps the original line's settings; only its end points change.
					LineShape cutLine = (LineShape) line.Clone();
					cutLine.SetPoint(sPt, ePt);
					cutLines.Add(cutLine);
				}
			}
			return cutLines;
		}

		//与えられた位置にある点を取得する
		private List<Point2d> GetPointListAtParameters(LineShape line, List<double> crossPointsParameters)
		{
			// Sorts the caller's list in place, so points come out in ascending parameter order
			// and equal neighbours sit next to each other for the duplicate check.
			crossPointsParameters.Sort();
			List<Point2d> points = new List<Point2d>();
			Point2d spt = line.GetPointAtParameter(line.StartParameter);
			Point2d ept = line.GetPointAtParameter(line.EndParameter);
			Point2d pt;
			pt = spt;
			points.Add(pt);
			Point2d beforePt = pt;
			for (int i = 0; i < crossPointsParameters.Count; i++)
			{
				double par = crossPointsParameters[i];
				pt = line.GetPointAtParameter(par);
				// Comparing only with the last kept point is enough once the list is sorted.
				// Intersections that land on the start point are dropped here, since the start is
				// already in the list.
				if (IsPointEquals(beforePt, pt))
				{
					continue;
				}
				points.Add(pt);
				beforePt = pt;
			}
			// The end point is added unless the last intersection already sits there. The result
			// starts at the line's start, ends at its end, and for a line of non-zero length has
			// at least two points.
			if (!IsPointEquals(beforePt, ept))
			{
				points.Add(ept);
			}
			return points;
		}

		//奥となっている線の削除
		//線の中点が影のquad及び底面のポリゴンに含まれるかを調査
		//端点が底面のポリゴンの線分上にあるかも調査
		private List<LineShape> EraseHiddenLines(List<LineShape> lines, List<Quadrilateral> quads,
			List<BaseLinePolygon> baseLinesPolygonList)
		{
			// A line is kept only if no test below marks it hidden. Every test uses the line's
			// midpoint except the base-edge test, which uses both ends.
			List<LineShape> notHiddenLines = new List<LineShape>();
			//隠線消去
			for (int i = 0; i < lines.Count; i++)
			{
				LineShape line = lines[i];
				Point2d middlePt = CenterPoint(line.StartPoint, line.EndPoint);
				int foundIndex = -1;
				bool isHiddenLine = false;
				// Quads come from every polygon, including the one this line came from.
				for (int j = 0; j < quads.Count; j++)
				{
					Quadrilateral quad = quads[j];
					Point2d[] pts = quad.GetPoints();
					int inPro = app.Geometry.ContainsPointInPolygon(middlePt, pts);
					// A result of absolute value 2 hides the line at once.
					if (Math.Abs(inPro) == 2)
					{
						//多角形の内部か線分上の場合
						if (isHiddenLine == false)
						{
							isHiddenLine = true;
							break;
						}
					}
					else if (Math.Abs(inPro) == 1)
					{
						//多角形の内部にある
						//1回目
						if (foundIndex < 0)
						{
							// Index of the first quad with result 1. A later quad with result 1
							// hides the line only if IsOverlap finds no crossing between the two.
							foundIndex = j;
						}
						else
						{
							//対象と前回に発見されたquadが重なっていなければ非表示
							if (!IsOverlap(quads[foundIndex], quad))
							{
								isHiddenLine = true;
								break;
							}
						}
					}
				}
				//ベースラインポリゴンとの線消去判定（座標を含むor線上かを判定）
				foreach (BaseLinePolygon baseLinePolygon in baseLinesPolygonList)
				{
					// Overhang polygons are skipped, so an overhang's base never hides a line.
					if (baseLinePolygon.isOverhang)
					{
						continue;
					}
					List<Point2d> polyPoints = baseLinePolygon.polygonPoints;
					Point2d[] polyPointsArray = polyPoints.ToArray();
					//含まれている
					int inPro = app.Geometry.ContainsPointInPolygon(middlePt, polyPointsArray);
					if (Math.Abs(inPro) == 2)
					{
						isHiddenLine = true;
						break;
					}
					//線上にある
					int ptCnt = polyPoints.Count;
					// Edges join consecutive points. A closed polygon from GetBaseLinesPolygonList
					// repeats its first point at the end, so its closing edge is tested too.
					for (int j = 0; j < ptCnt - 1; j++)
					{
						Point2d sPt = polyPoints[j];
						Point2d ePt = polyPoints[j + 1];
						LineShape polyLine = app.ShapeFactory.CreateLine(sPt, ePt);
						// Both ends must lie on the same straight edge, so a shadow line running
						// along a base edge is dropped, while one that only touches it stays.
						if (polyLine.IsPointOnShape(line.StartPoint) && polyLine.IsPointOnShape(line.EndPoint))
						{
							isHiddenLine = true;
							break;
						}
					}
					if (isHiddenLine)
					{
						break;
					}
				}

				if (isHiddenLine == false)
				{
					notHiddenLines.Add(line);
				}
			}

			return notHiddenLines;
		}

		//重なった線の除去
		private List<LineShape> EraseOverlappingLines(List<LineShape> lines)
		{
			List<LineShape> outLines = new List<LineShape>();
			int len = lines.Count;
			// A line is dropped when some later line holds both its ends. Of two equal lines only
			// the later one survives, and a short line lying on a later longer one is dropped. A
			// longer line is never dropped because of a shorter later one.
			for (int i = 0; i < len; i++)
			{
				LineShape line = lines[i];
				bool isOverlapLine = false;
				for (int j = i + 1; j < len; j++)
				{
					LineShape tmpLine = lines[j];
					if ((tmpLine.IsPointOnShape(line.StartPoint) && (tmpLine.IsPointOnShape(line.EndPoint))))
					{
						isOverlapLine = true;
						break;
					}
				}
				if (!isOverlapLine)
				{
					outLines.Add(line);
				}
			}
			return outLines;
		}

		//1本だけのつながりがない線を見つける
		//見つからない場合はindex<0になる
		#pragma warning disable S107, S1059
		#pragma warning disable CS0169
		private int FindFirstSingleConnectLine(List<BaseLine> lines, out Point2d singlePoint, out Point2d connectPoint)
		{
			int index = -1;
			singlePoint = new Point2d(0, 0);
			connectPoint = new Point2d(0, 0);

			int count = lines.Count;
			bool directFlg = false;
			int line_i = 0;

			Point2d checkPoint = new Point2d(0, 0);
			//1本だけつながる線を見つける
			for (int i = 0; i < count; i++)
			{
				LineShape line = lines[i].line;
				line_i = i;
				directFlg = false;
				#pragma warning disable S127
				// Both ends are checked against every other line in the list.
				for (int k = 0; k < 2; k++)
				{
					checkPoint = line.StartPoint;
					if (k == 1)
					{
						checkPoint = line.EndPoint;
					}

					for (int j = 0; j < count; j++)
					{
						if (j == i)
						{
							continue;
						}
						LineShape tmpLine = lines[j].line;
						Point2d tmpSPoint = tmpLine.StartPoint;
						Point2d tmpEPoint = tmpLine.EndPoint;
						if ((IsPointEquals(checkPoint, tmpSPoint) || IsPointEquals(checkPoint, tmpEPoint)))
						{
							// A start-point match only ends the search for that end. Matched or
							// not, the check moves on to the end point, and only the end point
							// decides: a match there marks the line connected, and no match
							// selects it.
							if (k != 1)
							{
								break;
							}

							directFlg = true;
							break;
						}
					}

					if (directFlg)
					{
						break;
					}
				}

				// The selected line's free point is its end point, and connectPoint becomes its
				// start. Example: for lines A-B and B-C, A-B's end B meets B-C, while B-C's end C
				// meets nothing, giving index 1, singlePoint C, connectPoint B.
				if (!directFlg)
				{
					index = line_i;
					singlePoint = checkPoint;
					LineShape l = lines[index].line;
					if (IsPointEquals(singlePoint, l.StartPoint))
					{
						connectPoint = l.EndPoint;
					}
					else
					{
						connectPoint = l.StartPoint;
					}
					break;
				}
			}
			// Returns -1, with both out points at the origin, when every line's end point touches
			// an end point of another line.
			return index;
		}
		#pragma warning restore S107

		/// <summary>
		/// Reports the whole base-line set as overhang as soon as one line's start-side or end-side
		/// height text parses through GetHeightValue with an under-height above
		/// RcPrecisionConfusion. The line's layer and parent layer names are passed along with the
		/// text. An exception inside either try ends the scan with false, even if later lines would
		/// qualify.
		/// </summary>
		private bool IsOverhangBaseLines(Document doc, double locationHeight, List<BaseLine> baseLineList)
		{
			LayerTable layerTable = doc.LayerTable;
			foreach (BaseLine baseLine in baseLineList)
			{
				//高さ指示線があれば、オーバーハング
				if ((object) baseLine.startPointSideHeightText != null || (object) baseLine.endPointSideHeightText != null)
				{
					int layerId = baseLine.line.LayerID;
					Layer layer = layerTable.GetLayerByID(layerId);
					Layer parentLayer = layer.ParentLayer;
					string layerName = layer.Name;
					string parLayerName = parentLayer.Name;
					if ((object) baseLine.startPointSideHeightText != null)
					{
						double aboveHeight = 0;
						double underHeight = 0;
						try
						{
							bool b = GetHeightValue(baseLine.startPointSideHeightText.Text, parLayerName, layerName,
								locationHeight, out aboveHeight, out underHeight);
							if (b && underHeight > RcPrecisionConfusion)
							{
								return true;
							}
						}
						catch
						{
							return false;
						}
					}

					if ((object) baseLine.endPointSideHeightText != null)
					{
						double aboveHeight = 0;
						double underHeight = 0;
						try
						{
							if (GetHeightValue(baseLine.endPointSideHeightText.Text, parLayerName, layerName,
									locationHeight, out aboveHeight, out underHeight) && underHeight > RcPrecisionConfusion)
							{
								return true;
							}
						}
						catch
						{
							return false;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Chains base lines into polygons by matching end points. It works on a copy, so the
		/// caller's list is untouched, and gives every polygon the same overhang flag, computed
		/// once for the whole set.
		/// </summary>
		private List<BaseLinePolygon> GetBaseLinesPolygonList(Document doc, double locationHeight,
			List<BaseLine> baseLineList)
		{
			List<BaseLinePolygon> baseLinesPolygonList = new List<BaseLinePolygon>();

			List<BaseLine> usableBaseLineList = new List<BaseLine>(baseLineList);

			bool isOverhang = IsOverhangBaseLines(doc, locationHeight, usableBaseLineList);
			int baseLineCount = usableBaseLineList.Count;

			BaseLinePolygon bPolygon = null;


			//ポリゴン
			Point2d pt1 = new Point2d(0, 0);
			Point2d pt4 = new Point2d(0, 0);
			bool isFirst = true;
			// Each pass either starts a new polygon or adds one line to the current one; the loop
			// ends when no lines remain.
			while (baseLineCount > 0)
			{
				if (isFirst)
				{
					// By default a polygon starts from the first remaining line, start to end. If
					// some line has a free end, the chain starts there instead, because the walk
					// below only extends the chain at pt4 and would miss lines on the other side
					// of a middle start.
					int firstIndex = 0;
					LineShape firstLine = usableBaseLineList[firstIndex].line;
					Point2d sPt = firstLine.StartPoint;
					Point2d ePt = firstLine.EndPoint;
					bPolygon = new BaseLinePolygon(firstLine.Drawing.ID, firstLine.LayerID, isOverhang);
					//孤立した線を先に処理
					int isolInx;
					Point2d isolSingle;
					Point2d isolConnect;
					isolInx = FindFirstSingleConnectLine(usableBaseLineList, out isolSingle, out isolConnect);
					if (isolInx >= 0)
					{
						firstLine = usableBaseLineList[isolInx].line;
						sPt = isolSingle;
						ePt = isolConnect;
						firstIndex = isolInx;
					}
					pt1 = sPt;
					pt4 = ePt;
					bPolygon.polygonPoints.Add(sPt);
					bPolygon.polygonPoints.Add(ePt);
					usableBaseLineList.RemoveAt(firstIndex);
					isFirst = false;
				}

				bool isNotSpotConnectLineFindFlag = false;
				baseLineCount = usableBaseLineList.Count;
				// Searches from the back for a line touching the chain's current end pt4 and
				// appends that line's far end point. The flag is set only when i reaches 0 without
				// a match, since a match at index 0 breaks first.
				for (int i = baseLineCount - 1; i >= 0; i--)
				{
					LineShape line = usableBaseLineList[i].line;
					Point2d sPt = line.StartPoint;
					Point2d ePt = line.EndPoint;
					if (IsPointEquals(pt4, sPt) || IsPointEquals(pt4, ePt))
					{
						if (IsPointEquals(pt4, sPt))
						{
							bPolygon.polygonPoints.Add(ePt);
							pt4 = ePt;
						}
						else
						{
							bPolygon.polygonPoints.Add(sPt);
							pt4 = sPt;
						}
						usableBaseLineList.RemoveAt(i);
						break;
					}

					if (i == 0)
					{
						isNotSpotConnectLineFindFlag = true;
					}
				}
				baseLineCount = usableBaseLineList.Count;
				// The polygon closes when its end returns to pt1, when no line extends it, or when
				// no lines are left. Example: lines A-B, B-C, C-D, D-A have no free end, so the
				// walk gives A, B, C, D, A and closes on A. Lines left over start a new polygon.
				if (IsPointEquals(pt1, pt4) || isNotSpotConnectLineFindFlag || baseLineCount == 0)
				{
					if (bPolygon.polygonPoints.Count > 0)
					{
						baseLinesPolygonList.Add(bPolygon);
					}
					//次のポリゴンのための設定
					isFirst = true;
				}
			}
			return baseLinesPolygonList;
		}

		/// <summary>
		/// Reports overlap when a side of one quad is crossed away from its ends. GetPoints is read
		/// at indexes 0 to 4, with side i running from point i to point i+1. Quads whose sides meet
		/// only at side ends, or where one lies inside the other with no side crossing, give false.
		/// </summary>
		private bool IsOverlap(Quadrilateral quad1, Quadrilateral quad2)
		{
			Point2d[] quad1Pts = quad1.GetPoints();
			Point2d[] quad2Pts = quad2.GetPoints();
			for (int i = 0; i < 4; i++)
			{
				Point2d startPoint1 = quad1Pts[i];
				Point2d endPoint1 = quad1Pts[i + 1];

				LineShape line1 = app.ShapeFactory.CreateLine(startPoint1, endPoint1);
				double startParam1 = line1.StartParameter;
				double endParam1 = line1.EndParameter;

				for (int j = 0; j < 4; j++)
				{
					Point2d startPoint2 = quad2Pts[j];
					Point2d endPoint2 = quad2Pts[j + 1];

					LineShape line2 = app.ShapeFactory.CreateLine(startPoint2, endPoint2);
					double startParam2 = line2.StartParameter;
					double endParam2 = line2.EndParameter;

					var ipts = line1.GetIntersectionPoint(line2);
					if (ipts.Length == 1)
					{
						double param1 = ipts[0].PointOnShape1.Parameter;
						if ((!app.Geometry.IsParameterEquals(startParam1, param1)) &&
						    (!app.Geometry.IsParameterEquals(endParam1, param1)))
						{
							//端点ではない交差位置なので重複している
							return true;
						}
					}
					else if (ipts.Length == 2)
					{
						// With two intersection points, the first is measured on quad1's side and
						// the second on quad2's side. Either one lying away from its side's ends
						// counts as overlap.
						double param1 = ipts[0].PointOnShape1.Parameter;
						double param2 = ipts[1].PointOnShape2.Parameter;
						if (
							((!app.Geometry.IsParameterEquals(startParam1, param1)) &&
							(!app.Geometry.IsParameterEquals(endParam1, param1))) ||
							((!app.Geometry.IsParameterEquals(startParam2, param2)) &&
							(!app.Geometry.IsParameterEquals(endParam2, param2)))
						)
						{
							//端点ではない交差位置なので重複している
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// For each frame line, the first polygon vertex found at either end decides the trim, and
		/// only that end is shortened, by customSettings.shadowLineTrimLength. Lines with no end on
		/// a vertex are kept unchanged.
		/// </summary>
		private List<LineShape> TrimFrameLines(List<LineShape> shadowOutlines,
			List<BaseLinePolygon> baseLinesPolygonList)
		{
			List<LineShape> trimFrameLines = new List<LineShape>();
			int frameCount = shadowOutlines.Count;
			for (int i = 0; i < frameCount; i++)
			{
				LineShape frameLine = shadowOutlines[i];
				Point2d frameSPt = frameLine.StartPoint;
				Point2d frameEPt = frameLine.EndPoint;
				bool connectSingle = false;
				bool connectMulti = false;
				foreach (BaseLinePolygon baseLinePolygon in baseLinesPolygonList)
				{
					List<Point2d> polyPoints = baseLinePolygon.polygonPoints;
					int cnt = polyPoints.Count;
					for (int j = 0; j < cnt; j++)
					{
						Point2d p = polyPoints[j];
						if (IsPointEquals(p, frameSPt) || IsPointEquals(p, frameEPt))
						{
							//線を短くする
							double length = frameLine.Length;
							double shortLength = customSettings.shadowLineTrimLength;
							//残りの長さが0またはマイナスの場合は線を追加しない
							double trimLength = length - shortLength;
							if (trimLength > 0)
							{
								bool firstIsEditPoint = false;
								if (IsPointEquals(p, frameSPt))
								{
									firstIsEditPoint = true;
								}
								Point2d editPoint = frameLine.StartPoint;
								double par = frameLine.StartParameter;
								if (firstIsEditPoint)
								{
									editPoint = frameLine.EndPoint;
									par = frameLine.EndParameter;
									//終点から始点に長さを比較を行う時は負の長さ
									trimLength *= -1;
								}
								Point2d newEditPoint = frameLine.GetPointAtLength(par, trimLength).Point;
								// If the new point coincides with the kept end, the line is
								// dropped instead of added.
								if (!IsPointEquals(editPoint, newEditPoint))
								{
									LineShape newLine = (LineShape) frameLine.Clone();
									if (firstIsEditPoint)
									{
										newLine.SetPoint(newEditPoint, editPoint);
									}
									else
									{
										newLine.SetPoint(editPoint, newEditPoint);
									}
									trimFrameLines.Add(newLine);
									connectSingle = true;
									break;
								}
								connectMulti = true;
								break;
							}
							connectMulti = true;
							break;
						}
					}
					if (connectSingle || connectMulti)
					{
						break;
					}
				}
				if (connectSingle == false && connectMulti == false)
				{
					trimFrameLines.Add(frameLine);
				}
			}
			return trimFrameLines;
		}

		//時刻の文字情報作成
		private TextShape CreateTimeText(double timeValue)
		{
			Document doc = app.ActiveDocument;

			// "F" uses the current culture's default number of decimals. With two decimals and a
			// period separator, 12.50 becomes 12.5 and 12.00 becomes 12.0, while 12.25 is
			// unchanged; a different separator skips this trimming.
			string text = timeValue.ToString("F");
			if (text.LastIndexOf(".", StringComparison.Ordinal) == text.Length - 3 && text.Substring(text.Length - 1) ==
			    "0")
			{
				text = text.Substring(0, text.Length - 1);
			}
			Point2d pt = new Point2d(0, 0);
			double angle = 0.0;
			// Position and angle stay at the origin and 0. Text settings are copied first so that
			// the direction and height set afterwards are not overwritten.
			TextShape retShape = app.ShapeFactory.CreateText(text, pt, angle);
			((ShapeSettings) doc.TextSettings).CopyToShape(retShape);
			//横文字
			retShape.DirectionVertical = false;
			//文字の高さ
			retShape.FontHeight = GetTextFontHeight() * customSettings.shadowTimeTextHightRatio;
			return retShape;
		}

		//時刻の文字入力位置と角度を取得する。
		//文字の位置は基点から中点が最も遠い線の中点とする。
		//文字の角度は線の角度とし、線の下側の方が基点から遠い場合は(線の角度+180)とする
		private bool GetTimeTextPointAndAngle(List<LineShape> lines, Point2d basePoint,
			out Point2d locatePoint, out double locateAngle)
		{
			#pragma warning disable IDE0059
			locatePoint = default(Point2d);
			#pragma warning restore IDE0059
			locateAngle = 0;
			// Only a strictly larger distance replaces maxDis, so the first line wins ties. If
			// every midpoint sits on basePoint, the outputs keep their defaults and true is still
			// returned.
			double maxDis = 0.0;
			int len = lines.Count;
			if (len == 0)
			{
				return false;
			}
			for (int i = 0; i < lines.Count; i++)
			{
				LineShape line = lines[i];
				Point2d middlePoint = CenterPoint(line.StartPoint, line.EndPoint);
				double dis = app.Geometry.GetDistance(basePoint, middlePoint);
				if (dis > maxDis)
				{
					locatePoint = middlePoint;
					locateAngle = Get2PointsAngle(line.StartPoint, line.EndPoint);
					maxDis = dis;
				}
			}

			//最大距離の5%だけ線の上下に離れた位置
			double shortDis = maxDis * 0.05;
			// Both test points sit shortDis above the midpoint and are turned by the line angle
			// and by the angle plus 180, giving one point on each side of the line; maxDis 100
			// gives an offset of 5. The text turns 180 when the second point is farther from
			// basePoint, and WrapAngleTo360 then normalises the angle.
			Point2d pt1 = new Point2d(locatePoint.X, locatePoint.Y + shortDis);
			pt1 = app.Geometry.RotatePoint(pt1, locatePoint, locateAngle);
			Point2d pt2 = new Point2d(locatePoint.X, locatePoint.Y + shortDis);
			pt2 = app.Geometry.RotatePoint(pt2, locatePoint, locateAngle + 180);
			double dis1 = app.Geometry.GetDistance(basePoint, pt1);
			double dis2 = app.Geometry.GetDistance(basePoint, pt2);

			if (dis2 > dis1)
			{
				locateAngle = locateAngle + 180;
			}
			locateAngle = app.Geometry.WrapAngleTo360(locateAngle);
			return true;
		}

		//指定した枠線が後続の枠線とつながっていないかを判定する
		private bool IsLastSingleFrameLines(int targetIndex, List<List<LineShape>> shadowOutlinesList)
		{
			// True when no end point of the target list's lines equals an end point of any line in
			// a later list. Earlier lists are not checked, the last list gives true, and an index
			// at or past the count gives false.
			int count = shadowOutlinesList.Count;
			if (targetIndex >= count)
			{
				return false;
			}
			List<LineShape> target = shadowOutlinesList[targetIndex];
			for (int i = targetIndex + 1; i < count; i++)
			{
				List<LineShape> frameLines = shadowOutlinesList[i];
				int len = frameLines.Count;
				for (int k = 0; k < len; k++)
				{
					LineShape frameLine = frameLines[k];
					Point2d frameS = frameLine.StartPoint;
					Point2d frameE = frameLine.EndPoint;
					for (int j = 0; j < target.Count; j++)
					{
						LineShape targetLine = target[j];
						Point2d targetS = targetLine.StartPoint;
						Point2d targetE = targetLine.EndPoint;
						if (IsPointEquals(frameS, targetS) || IsPointEquals(frameS, targetE) ||
						    IsPointEquals(frameE, targetS) || IsPointEquals(frameE, targetE))
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// 作図する図形をマウス位置にラバーバンド表示
		/// </summary>
		private void CommandShadowTable_MouseMove(object sender, CommandMouseMoveEventArgs e)
		{
			// Rubber-band shapes are built once at the origin and cached in rubberBandShapes. Each
			// move draws clones shifted from the origin to the cursor with scale 1 and angle 0, so
			// the cached shapes never move. If building returns null, nothing is cached and the
			// next move tries again.
			Command cmd = (Command) sender;
			// Nothing is drawn until the temporary locate point holds a value.
			PointParameterItem locatePointItem = (PointParameterItem) cmd.GetTemporaryParameterItemByID(locatePointParameterId);
			if ((object) locatePointItem == null)
			{
				return;
			}

			if (locatePointItem.IsEmpty)
			{
				return;
			}

			Point2d movePoint = locatePointItem.Point;
			Drawing dra = app.ActiveDocument.CurrentDrawing;
			Point2d headPoint = new Point2d(0, 0);
			if (rubberBandShapes == null)
			{
				Shape[] shapes = CreateShapesForCommandShadowTable(cmd, dra, headPoint);
				if (shapes == null)
				{
					return;
				}
				rubberBandShapes = new List<Shape>();
				rubberBandShapes.AddRange(shapes);
			}

			//表示用の複製
			List<Shape> showShapes = new List<Shape>();
			foreach (Shape shape in rubberBandShapes)
			{
				Shape tmpShape = shape.Clone();
				//移動変形を行う
				tmpShape.Transform(headPoint, 1, 1, 0, movePoint);
				showShapes.Add(tmpShape);
			}
			#pragma warning disable S108
			try
			{
				cmd.DrawShapeRubberBand(showShapes.ToArray());
			}
			catch
			{
				//描画対象消滅などでエラーが出る可能性がある
				throw;
			}
			#pragma warning restore S108
		}

		//配置点が指定されたら図形を作図する
		private void CommandShadowTable_ParameterChanged(object sender, CommandParameterChangedEventArgs e)
		{
			//描画していた対象を消去する
			ClearRubberBand();
			Command cmd = (Command) sender;
			Document doc = app.ActiveDocument;
			Drawing dra = doc.CurrentDrawing;

			// Only this command needs exactly one due-north mark. A DueNorthSearch result of 1
			// continues, 0 and -1 show a message, and any other value returns silently; the
			// returned angle is not used here.
			if (cmd.UniqueName == ShadowDrawingAzimuthMagnificationDrawingCommandName)
			{
				//真北チェック
				double dueNorthDeg;
				int dueNorthSearchRet = DueNorthSearch(doc, out dueNorthDeg);
				if (dueNorthSearchRet != 1)
				{
					if (dueNorthSearchRet == 0)
					{
						MessageBox.Show("真北が設定されていません。", AddInProgramName, MessageBoxButtons.OK,
							MessageBoxIcon.Hand);
					}
					else if (dueNorthSearchRet == -1)
					{
						MessageBox.Show("真北が図面中に複数あります。", AddInProgramName, MessageBoxButtons.OK,
							MessageBoxIcon.Hand);
					}
					return;
				}
			}

			Point2d headPoint = new Point2d(0, 0);
			PointParameterItem locatePointItem =
				(PointParameterItem) cmd.GetParameterItemByID(locatePointParameterId);
			// An empty point returns without setting CommandState, while a null shape array
			// cancels the command.
			if (locatePointItem.IsEmpty)
			{
				return;
			}
			headPoint = locatePointItem.Point;
			// Unlike the rubber band, these shapes are built directly at the chosen point.
			Shape[] shapes = CreateShapesForCommandShadowTable(cmd, dra, headPoint);
			if (shapes == null)
			{
				e.CommandState = CommandState.Cancel;
				return;
			}

			//元図形としてコピーをして作図
			doc.UndoManager.BeginUndoUnit();
			#pragma warning disable IDE0007
			ArrayList dropShapes = new ArrayList();
			#pragma warning restore IDE0007
			dropShapes.AddRange(shapes);
			int count = dropShapes.Count;
			ArrayList dropGroup = new ArrayList();
			// Each shape goes on the current layer and is added to the drawing. The shapes Add
			// returns, not the originals, are grouped, and the adds and the group share one undo
			// unit.
			for (int i = 0; i < count; i++)
			{
				#pragma warning disable IDE0007
				Shape shp = (Shape) dropShapes[i];
				#pragma warning restore IDE0007
				Layer layer = doc.LayerTable.CurrentLayer;
				shp.Layer = layer;
				Shape dropShape = dra.Shapes.Add(shp);

				dropGroup.Add(dropShape);
			}
			dra.Shapes.AddDrawGroup((Shape[])dropGroup.ToArray(typeof (Shape)), false);
			doc.UndoManager.EndUndoUnit();

			e.CommandState = CommandState.CommandFinished;
		}
	}
}
