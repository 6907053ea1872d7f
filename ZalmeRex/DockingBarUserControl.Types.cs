/*
 * Nested data types for the docking bar control: base lines with heights and position numbers,
 * triangles, sky rate figures, a rotated point grid, shadow intervals, bounding boxes, enums and
 * two classes of default settings. Most types only store what their constructors receive. A few
 * derive values. BaseLine3D hands out position numbers, and SetPositionNumber returns the next
 * free number so calls can be chained line after line. TriclinicTriangle and
 * TriclinicSkyRateAttribute read decimal counts from an AddInSettings instance and round each
 * intermediate value through GetSkymapRoundValue, so later figures are built from already rounded
 * ones. Grid builds a lattice of GridPoint objects whose shadowStatus flags start as NonCheck and
 * can be changed through the array GetGridPoints exposes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Media.Media3D;

using RootPro.RootProCAD;
using RootPro.RootProCAD.Geometry;

namespace ZalmeRex {
    public partial class DockingBarUserControl : UserControl {

        /// <summary>
        /// Basic Line Information
        /// </summary>
        public class BaseLine3D {

            /// <summary>Construct </summary>
            public BaseLine3D( int baseLineID, LineShape line, double startPointHeight, double endPointHeight) {
                // The constructor stores the line and the heights of its two ends. It starts with
                // no connected lines and with both ends unnumbered.
                this.baseLineID = baseLineID;
                this.line = line;
                this.startPointHeight = startPointHeight;
                this.endPointHeight = endPointHeight;
                // Each instance gets its own empty list. The property has no setter, but the list
                // it returns can still be edited directly as well as through AddConnectID.
                connectLineIDList = new List<int>();
                // -1 marks an end that SetPositionNumber has not numbered yet; IsPositionNumber
                // treats it as unset because it only counts values above zero.
                startPointSidePositionNumber = -1;
                endPointSidePositionNumber = -1;
                // Both sky map draw flags start false. They are the only properties here with
                // public setters, so callers toggle them freely after construction.
                isDrawStartPointSidePositionNumberAtSkymap = false;
                isDrawEndPointSidePositionNumberAtSkymap = false;
            }

            /// <summary>BaseLine Shape ID</summary>
            public int baseLineID { get; private set; }

            /// <summary>BaseLine</summary>
            public LineShape line { get; private set; }

            /// <summary>Height of 1st Point</summary>
            public double startPointHeight { get; private set; }

            /// <summary>Height of 2nd Point</summary>
            public double endPointHeight { get; private set; }

            /// <summary>Shape ID Of BaseLine at Connecting to My</summary>
            public List<int> connectLineIDList { get; }

            /// <summary>1st Point Position Number</summary>
            public int startPointSidePositionNumber { get; private set; }

            /// <summary>2md Point Position Number</summary>
            public int endPointSidePositionNumber { get; private set; }

            /// <summary>1st Point Position Number At Skymap Draw Flag</summary>
            public bool isDrawStartPointSidePositionNumberAtSkymap { get; set; }

            /// <summary>2nd Point Position Number At Skymap Draw Flag</summary>
            public bool isDrawEndPointSidePositionNumberAtSkymap { get; set; }

            /// <summary>
            /// Add Shape ID Of BaseLine
            /// </summary>
            /// <param name="baseLineID">Shape ID Of BaseLine</param>
            public void AddConnectID( int baseLineID) {
                // The ID is added only if it is absent, so recording the same connection twice
                // leaves one entry. The check is a linear scan of the list.
                if (!connectLineIDList.Contains( baseLineID)) {
                    connectLineIDList.Add( baseLineID);
                }
            }

            /// <summary>
            /// Is Included Shape ID Of BaseLine
            /// </summary>
            /// <param name="baseLineID">Shape ID Of BaseLine</param>
            /// <returns>True:Included, False:Not Included</returns>
            public bool IsConnectID( int baseLineID) {
                // True exactly when this ID is in the connection list, whether it got there
                // through AddConnectID or by a direct edit of the list.
                if (connectLineIDList.Contains( baseLineID)) {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Set Position Number Of Line
            /// </summary>
            /// <param name="number">Position Number (*Start Point*)</param>
            /// <returns>Number (*End Point*)</returns>
            public int SetPositionNumber( int number) {
                // The start end always takes the given number. If the end heights differ by more
                // than Precision.Confusion, the end side gets the next number; otherwise both ends
                // share one. Example: number 5 with heights 3.0 and 7.0 gives start 5, end 6 and
                // returns 7. With heights 3.0 and 3.0 it gives start 5, end 5 and returns 6.
                startPointSidePositionNumber = number;
                // Math.Abs makes the test the same whichever end is higher, and the tolerance
                // keeps nearly equal heights from taking two numbers.
                if (Math.Abs( startPointHeight - endPointHeight) > Precision.Confusion) {
                    endPointSidePositionNumber = number + 1;
                    // The return value is the next unused number, so a caller numbering several
                    // lines can pass it straight into the next call without gaps or repeats.
                    return number + 2;
                } else {
                    // With equal heights only one number is used, so the counter advances by one
                    // instead of two.
                    endPointSidePositionNumber = number;
                    return number + 1;
                }
            }

            /// <summary>
            /// Is Set Position Number
            /// </summary>
            /// <returns>True:Nuber is Set, false:Number is not Set</returns>
            public bool IsPositionNumber() {
                // A line counts as numbered when either end holds a value above zero. The initial
                // -1, and a number of 0, both read as unset.
                if (startPointSidePositionNumber > 0 || endPointSidePositionNumber > 0) {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Get Distance From Start Point
            /// </summary>
            /// <param name="point">Point</param>
            /// <returns>Distance</returns>
            public double GetDistanceFromStartPoint( Point2d point) {
                // Measures from the line's plan start point with Get2PointsDistance. Like
                // GetDistanceFromEndPoint, it works only on 2D points and ignores the stored
                // heights.
                return Get2PointsDistance( point, this.line.StartPoint);
            }

            /// <summary>
            /// Get Distance From End Point
            /// </summary>
            /// <param name="point">Point</param>
            /// <returns>Distance</returns>
            public double GetDistanceFromEndPoint( Point2d point) {
                // Same as GetDistanceFromStartPoint but measured to the end point. Comparing the
                // two results shows which end of this line is nearer a given point.
                return Get2PointsDistance( point, this.line.EndPoint);
            }
        }

        /// <summary>
        /// Position Number Shape Class
        /// </summary>
        public class PositionNumberShape {

            /// <summary>
            ///  Position Number
            /// </summary>
            public int Number;

            /// <summary>
            /// Shape List
            /// </summary>
            public List<Shape> Shapes;

            /// <summary>
            /// Constructor
            /// </summary>
            public PositionNumberShape() {
                // Number starts at -1 as the unset value and Shapes starts empty. Both are public
                // fields that callers fill after construction.
                Number = -1;
                Shapes = new List<Shape>();
            }
        }

        /// <summary>
        /// Create Triclinic Triangle Triangle Line Info Struct
        /// </summary>
        public class TriangleLine {

            /// <summary>Construct </summary>
            /// <param name="baseLineID">BaseLine Shape ID</param>
            /// <param name="orgPoint">Origin Point</param>
            /// <param name="vertexPoint">Vertex Point</param>
            public TriangleLine( int baseLineID, Point2d orgPoint, Point2d vertexPoint) {
                // Only the direction from orgPoint to vertexPoint is kept, as lineAngleDeg;
                // orgPoint itself is not stored.
                this.baseLineID = baseLineID;
                this.vertexPoint = vertexPoint;
                double angleRad = Math.Atan2( vertexPoint.Y - orgPoint.Y, vertexPoint.X - orgPoint.X);
                // Math.Atan2 gives radians in (-π, π]. Converting to degrees and adding 360
                // whenever the angle is not positive maps the result into (0, 360]. Example: a
                // vertex straight below the origin gives -90 + 360 = 270, and a vertex at (1,1)
                // from it gives 45. A vertex exactly along +X gives 0 + 360 = 360, not 0.
                lineAngleDeg = angleRad * 180.0 / Math.PI + (angleRad > 0.0 ? 0.0 : 360.0);
            }

            /// <summary>Line Angle</summary>
            public double lineAngleDeg { get; private set; }

            /// <summary>BaseLine Shape ID</summary>
            public int baseLineID { get; private set; }

            /// <summary>Triangle Vertex point</summary>
            public Point2d vertexPoint { get; private set; }
        }

        /// <summary>
        /// Base Triangle Info Struct
        /// </summary>
        public class BaseTriangleInfo {

            /// <summary>Center Point</summary>
            public Point2d centerPoint { get; private set; }

            /// <summary>Triangle Vertex point</summary>
            public Point2d vertexPoint1 { get; private set; }

            /// <summary>Triangle Vertex point</summary>
            public Point2d vertexPoint2 { get; private set; }

            /// <summary>BaseLine Shape ID</summary>
            public int baseLineID { get; private set; }

            /// <summary>Constructor</summary>
            /// <param name="centerPoint">Triangle Center Point</param>
            /// <param name="vertexPoint1">TriangleVertex Point1</param>
            /// <param name="vertexPoint2">TriangleVertex Point2</param>
            /// <param name="baseLineID">BaseLine Shape ID</param>
            public BaseTriangleInfo( Point2d centerPoint, Point2d vertexPoint1, Point2d vertexPoint2, int baseLineID) {
                // Plain record set once in the constructor; nothing is derived.
                this.centerPoint = centerPoint;
                this.vertexPoint1 = vertexPoint1;
                this.vertexPoint2 = vertexPoint2;
                this.baseLineID = baseLineID;
            }
        }

        /// <summary>
        /// Triclinic Triangle
        /// </summary>
        public class TriclinicTriangle {

            /// <summary>Skymap Mode</summary>
            public TriclinicMode triclinicMode { get; private set; }

            /// <summary>Triangle Number</summary>
            public int triangleNumber { get; private set; }

            /// <summary>Center Point</summary>
            public Point2d centerPoint { get; private set; }

            /// <summary>Base Line Length</summary>
            public double baselineLength { get; private set; }

            /// <summary>Base Line Base Point(*nearly other line point*)</summary>
            public Point2d baselinePoint { get; private set; }

            /// <summary>Base Line Angle Degree</summary>
            public double baselineAngleDeg { get; private set; }

            /// <summary>Height Line Length</summary>
            public double height { get; private set; }

            /// <summary>Height Line Top Point</summary>
            public Point2d heightLineTopPoint { get; private set; }

            /// <summary>Other Line Angle Degree</summary>
            public double otherlineAngleDeg { get; private set; }

            /// <summary>Height Line Point On BaseLine</summary>
            public Point2d heightLinePointOnBaseline { get; private set; }

            /// <summary>Triangle Area</summary>
            public double triangleArea { get; private set; }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="triangleNumber">Triangle Number</param>
            /// <param name="line1">1st Line</param>
            /// <param name="line2">2nd Line</param>
            /// <param name="triclinicMode">Triclinic Triangle Rounding Mode Enum</param>
            /// <param name="addInSettings">AddIn Settings</param>
            public TriclinicTriangle( int triangleNumber, LineShape line1, LineShape line2, TriclinicMode triclinicMode, AddInSettings addInSettings) {
                // The triangle has its apex region at line1's start point, which becomes
                // centerPoint. Only the end points of both lines are read, and line2's start point
                // is never read, so the figure matches the drawing only when line2 starts where
                // line1 does.
                this.triclinicMode = triclinicMode;
                this.triangleNumber = triangleNumber;
                Point2d ssp1 = line1.StartPoint;
                Point2d sep1 = line1.EndPoint;
                Point2d sep2 = line2.EndPoint;
                // centerPoint is the shared corner of the two lines and is kept unrounded, like
                // the other stored points.
                centerPoint = ssp1;

                PointOnShape heightFootPoint;
                double line1Length = line1.Length;
                double line2Length = line2.Length;
                // The longer line becomes the baseline and the other line's end becomes the top of
                // the height line; on equal lengths line1 wins. Example: line1 of length 10 and
                // line2 of length 6 give baselineLength 10, baselinePoint at line1's end and
                // heightLineTopPoint at line2's end.
                if (line1Length >= line2Length) {
                    this.baselinePoint = sep1;
                    this.heightLineTopPoint = sep2;
                    this.baselineLength = line1Length;
                    this.baselineAngleDeg = line1.Angle;
                    this.otherlineAngleDeg = line2.Angle;
                    // The height foot is the point on the baseline shape closest to the top point,
                    // found with the shape's own GetClosestPoint.
                    heightFootPoint = line1.GetClosestPoint( heightLineTopPoint);
                } else {
                    this.baselinePoint = sep2;
                    this.heightLineTopPoint = sep1;
                    // Mirror of the branch above with the roles swapped. The angles of both lines
                    // are kept as the shapes report them.
                    this.baselineLength = line2Length;
                    this.baselineAngleDeg = line2.Angle;
                    this.otherlineAngleDeg = line1.Angle;
                    heightFootPoint = line2.GetClosestPoint( heightLineTopPoint);
                }
                // The baseline length is rounded before the area is computed, using the mode and
                // skymapTriangleLengthValueDecimals, so the area comes from rounded values rather
                // than raw ones.
                this.baselineLength = DockingBarUserControl.GetSkymapRoundValue( this.baselineLength, triclinicMode, addInSettings.skymapTriangleLengthValueDecimals);
                // Only the foot point is kept from the PointOnShape result.
                this.heightLinePointOnBaseline = heightFootPoint.Point;
                // Height is the distance from the top point to its foot on the baseline, then
                // rounded the same way as the baseline.
                this.height = DockingBarUserControl.Get2PointsDistance( this.heightLineTopPoint, this.heightLinePointOnBaseline);
                this.height = DockingBarUserControl.GetSkymapRoundValue( this.height, triclinicMode, addInSettings.skymapTriangleLengthValueDecimals);
                // Area is half of base times height, computed from the two rounded values and then
                // rounded again with skymapAreaValueDecimals. Example: base 10 and height 4 give
                // 20.
                this.triangleArea = this.baselineLength * this.height * 0.5;
                this.triangleArea = DockingBarUserControl.GetSkymapRoundValue( this.triangleArea, triclinicMode, addInSettings.skymapAreaValueDecimals);
            }
        }

        /// <summary>
        /// Iorthographic projection shape
        /// </summary>
        public class OrthographicProjectionShape {

            /// <summary>BaseLine Shape ID</summary>
            public int baseLineID { get; private set; }

            /// <summary>PolylineShape</summary>
            public PolylineShape polylineShape { get; private set; }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="baseLineID">BaseLine Shape ID</param>
            /// <param name="polylineShape">PolylineShape</param>
            public OrthographicProjectionShape( int baseLineID, PolylineShape polylineShape) {
                // Pairs a polyline with the ID of the base line it belongs to; nothing is derived.
                this.baseLineID = baseLineID;
                this.polylineShape = polylineShape;
            }
        }

        /// <summary>
        /// Intersection Point Info
        /// </summary>
        public class IntersectionPointInfo {

            /// <summary>Paramater</summary>
            public double parameter { get; private set; }

            /// <summary>
            /// Point
            /// </summary>
            public Point2d point { get; private set; }

            /// <summary>
            /// BaseLine Shape ID
            /// </summary>
            public int baseLineID { get; private set; }

            /// <summary>
            /// Cross Line Type
            /// </summary>
            public int crossLineType { get; private set; }

            /// <summary>
            /// Contsructor
            /// </summary>
            /// <param name="parameter">Paramater</param>
            /// <param name="point">Point</param>
            /// <param name="baseLineID">BaseLine Shape ID</param>
            /// <param name="crossLineType">Cross Line Type</param>
            public IntersectionPointInfo( double parameter, Point2d point, int baseLineID, int crossLineType) {
                // Stores the four values as given. parameter and crossLineType are not interpreted
                // or checked here.
                this.parameter = parameter;
                this.point = point;
                this.baseLineID = baseLineID;
                this.crossLineType = crossLineType;
            }
        }

        /// <summary>
        /// Intersection Point Info List Set
        /// </summary>
        public class IntersectionPointInfoListSet {

            /// <summary>
            /// Line Shape
            /// </summary>
            public LineShape lineShape { get; private set; }

            /// <summary>
            /// Intersection Point Info List
            /// </summary>
            public List<IntersectionPointInfo> intersectionPointInfoList { get; private set; }

            /// <summary>
            /// Contsructor
            /// </summary>
            /// <param name="lineShape">Line Shape</param>
            /// <param name="intersectionPointInfoList">Intersection Point Info List</param>
            public IntersectionPointInfoListSet( LineShape lineShape, List<IntersectionPointInfo> intersectionPointInfoList) {
                // Keeps the given list reference, so later changes the caller makes to that list
                // are seen through this object too.
                this.lineShape = lineShape;
                this.intersectionPointInfoList = intersectionPointInfoList;
            }
        }

        /// <summary>
        /// Intersection Point Info Class
        /// </summary>
        public class IntersectionPointInfo2 {

            /// <summary>
            /// Paramater
            /// </summary>
            public double parameter { get; private set; }

            /// <summary>
            /// Index
            /// </summary>
            public int index { get; private set; }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="parameter">Paramater</param>
            /// <param name="index">Index</param>
            public IntersectionPointInfo2(double parameter,  int index) {
                // IntersectionPointInfo2 and IntersectionPointInfo3 hold the same parameter and
                // index pair; the latter also carries a base line ID.
                this.parameter = parameter;
                this.index = index;
            }
        }

        /// <summary>
        /// Intersection Point Info Class
        /// </summary>
        public class IntersectionPointInfo3 {

            /// <summary>
            /// Paramater
            /// </summary>
            public double parameter { get; private set; }

            /// <summary>
            /// Index
            /// </summary>
            public int index { get; private set; }

            /// <summary>
            /// BaseLine Shape ID
            /// </summary>
            public int baseLineID { get; private set; }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="parameter">Paramater</param>
            /// <param name="index">Index</param>
            /// <param name="baseLineID">BaseLine Shape ID</param>
            public IntersectionPointInfo3(double parameter, int index, int baseLineID) {
                // Values are stored as given, with no range checks on index or ID.
                this.parameter = parameter;
                this.index = index;
                this.baseLineID = baseLineID;
            }
        }

        /// <summary>
        /// Triclinic Sky Rate Attribute
        /// </summary>
        public class TriclinicSkyRateAttribute {

            /// <summary>Skymap Mode</summary>
            public TriclinicMode triclinicMode { get; private set; }

            /// <summary>Skymap Radius</summary>
            public double skyMapRadius { get; private set; }

            /// <summary>Sector Angle(*Aziaimath *Rise Angle*)</summary>
            public double sectorAngleDeg { get; private set; }

            /// <summary>Skymap Circle Area</summary>
            public double skyMapCircleArea { get; private set; }

            /// <summary>Total Triangle Area</summary>
            public double totalTriclinicTriangleArea { get; private set; }


            /// <summary>Sector Area</summary>
            public double sectorArea { get; private set; }

            /// <summary>Circle Projection Area</summary>
            public double circularProjectionArea { get; private set; }

            /// <summary>Sky Rate</summary>
            public double skyRate { get; private set; }

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="triclinicMode">Skymap Mode</param>
            /// <param name="skyMapRadius">Skymap Radius</param>
            /// <param name="sectorAngleDeg">Sector Angle</param>
            /// <param name="totalTriclinicTriangleArea">Total Triangle Area</param>
            /// <param name="addInSettings">AddIn Settings</param>
            public TriclinicSkyRateAttribute( TriclinicMode triclinicMode, double skyMapRadius, double sectorAngleDeg, double totalTriclinicTriangleArea, AddInSettings addInSettings) {
                // Every area is rounded with skymapAreaValueDecimals before the next step uses it,
                // so each later figure comes from rounded inputs. Only the sky rate uses
                // skyRateValueDecimals.
                this.triclinicMode = triclinicMode;
                this.skyMapRadius = skyMapRadius;
                this.sectorAngleDeg = sectorAngleDeg;
                // The caller's triangle total is rounded on arrival, so the subtraction below uses
                // the rounded total.
                this.totalTriclinicTriangleArea = DockingBarUserControl.GetSkymapRoundValue( totalTriclinicTriangleArea, triclinicMode, addInSettings.skymapAreaValueDecimals);

                // The full circle area is π r²; for radius 10 it is about 314.159.
                double skymapCircleArea = this.skyMapRadius * this.skyMapRadius * Math.PI;
                this.skyMapCircleArea = DockingBarUserControl.GetSkymapRoundValue( skymapCircleArea, triclinicMode, addInSettings.skymapAreaValueDecimals);

                // The sector is the share of the rounded circle that sectorAngleDeg covers out of
                // 360. For 90 degrees and the circle above, it is about 78.540.
                double sectorArea = this.skyMapCircleArea * this.sectorAngleDeg / 360.0;
                this.sectorArea = DockingBarUserControl.GetSkymapRoundValue( sectorArea, triclinicMode, addInSettings.skymapAreaValueDecimals);

                // The projection area is the part of the sector the triangles leave uncovered.
                // With a triangle total of 70 it is about 8.540, and it turns negative if the
                // triangles exceed the sector.
                this.circularProjectionArea = this.sectorArea - this.totalTriclinicTriangleArea;
                // Sky rate is the percentage of the full circle outside the projection area:
                // (314.159 - 8.540) / 314.159 * 100 is about 97.282. This is floating-point
                // division, so a zero circle area gives NaN or infinity rather than an exception.
                double skyRate =(this.skyMapCircleArea - this.circularProjectionArea) / this.skyMapCircleArea * 100.0;
                // The rate is rounded last, with its own decimal count, after all the area
                // rounding above.
                this.skyRate = DockingBarUserControl.GetSkymapRoundValue( skyRate, triclinicMode, addInSettings.skyRateValueDecimals);
            }
        }

        /// <summary>
        /// Position Data Item Class
        /// </summary>
        public class PositionDataItem {

            /// <summary>Position Number</summary>
            public int Number { get; private set; }

            /// <summary>Distance(*Plan View*)</summary>
            public double Distance { get; private set; }

            /// <summary>Height</summary>
            public double Height { get; private set; }

            /// <summary>Angle</summary>
            public double AngleDeg { get; private set; }

            /// <summary>Horizontal View Angle Degree</summary>
            public double AngleDegH { get; private set; }

            /// <summary>Horizontal View Distance</summary>
            public double DistanceH { get; private set; }

            /// <summary>Construct </summary>
            /// <param name="number">Position Number</param>
            /// <param name="distance">Distance(*Plan View*)</param>
            /// <param name="height">Height</param>
            /// <param name="angleDeg">Angle</param>
            /// <param name="angleDegH">Horizontal View Angle Degree</param>
            /// <param name="distanceH">Horizontal View Distance</param>
            public PositionDataItem( int number, double distance, double height, double angleDeg, double angleDegH, double distanceH) {
                // One row of values for a position number, stored as given; nothing is derived
                // here.
                this.Number = number;
                this.Distance = distance;
                this.Height = height;
                this.AngleDeg = angleDeg;
                this.AngleDegH = angleDegH;
                this.DistanceH = distanceH;
            }
        }

        /// <summary>
        /// Grid Point Class
        /// </summary>
        public class GridPoint {
            /// <summary>
            /// Pairs a point with its shadow flags. Both are public fields, so the status can be
            /// updated in place after the grid is built.
            /// </summary>
            public Point2d point;
            public GridPointStatus shadowStatus;
            /// <summary>
            /// A new point starts as NonCheck unless another status is passed.
            /// </summary>
            public GridPoint( Point2d p, GridPointStatus stat = GridPointStatus.NonCheck) {
                point = p;
                shadowStatus = stat;
            }
        }

        /// <summary>
        /// Grid Class
        /// </summary>
        public class Grid {
            /// <summary>
            /// Points are stored by [v, h]: before rotation, the first index steps along Y and the
            /// second along X.
            /// </summary>
            private GridPoint[,] gridPoints;
            private double pitch;
            private Point2d originPoint;
            private double rotateAngle;

            public Grid( AppAddIn app, Point2d gridOriginPoint, int vCount, int hCount, double gridPitch, double rotateAngleDeg) {
                this.pitch = gridPitch;
                this.gridPoints = new GridPoint[vCount, hCount];
                this.originPoint = gridOriginPoint;
                this.rotateAngle = rotateAngleDeg;
                // The rotation angle is kept in degrees as given; ToRadian converts it once here
                // for every point in the loop.
                double angleRad = ToRadian( this.rotateAngle);

                // Each point is first laid out on an axis-aligned lattice from the origin and then
                // rotated about that same origin, so point [0,0] stays at the origin. Example:
                // with pitch 100, point [2,3] sits at origin + (300, 200) before rotation.
                for (int v = 0; v < vCount; v++) {
                    double y = gridOriginPoint.Y + gridPitch * v;
                    for (int h = 0; h < hCount; h++) {
                        double x = gridOriginPoint.X + gridPitch * h;
                        Point2d p = new Point2d( x, y);
                        p = GetRotatePoint( p, this.originPoint, angleRad);
                        // Every slot is filled, so after construction no element of the array is
                        // null, and each starts as NonCheck.
                        this.gridPoints[v, h] = new GridPoint( p);
                    }
                }
            }

            /// <summary>
            /// Returns the stored array itself, not a copy, so shadowStatus changes made through it
            /// persist in this grid.
            /// </summary>
            public GridPoint[,] GetGridPoints() {
                return this.gridPoints;
            }

            /// <summary>
            /// Dimension 0 is the vCount given to the constructor.
            /// </summary>
            public int GetVCount() {
                return this.gridPoints.GetLength( 0);
            }

            /// <summary>
            /// Dimension 1 is the hCount given to the constructor.
            /// </summary>
            public int GetHCount() {
                return this.gridPoints.GetLength( 1);
            }

            /// <summary>
            /// Spacing between neighbouring points, the same along both axes.
            /// </summary>
            public double GetPitch() {
                return this.pitch;
            }

            /// <summary>
            /// The origin is the rotation centre and also the position of point [0,0].
            /// </summary>
            public Point2d GetOriginPoint() {
                return this.originPoint;
            }

            /// <summary>
            /// Returns the angle in degrees as passed in, not the radian value used while building.
            /// </summary>
            public double GetRotateAngle() {
                return this.rotateAngle;
            }
        }

        /// <summary>
        /// Point Index vh Class
        /// </summary>
        public class PointIndexVH {
            /// <summary>
            /// A v and h index pair matching the two dimensions of Grid's point array.
            /// </summary>
            public int v;
            public int h;
            public PointIndexVH( int v, int h) {
                this.v = v;
                this.h = h;
            }
        }

        /// <summary>
        /// Line Points Class
        /// </summary>
        private class LinePoints {
            public Point2d point1;
            public Point2d point2;
            public LinePoints( Point2d p1, Point2d p2) {
                // New Point2d values are built from the coordinates rather than storing the
                // arguments.
                point1 = new Point2d( p1.X, p1.Y);
                point2 = new Point2d( p2.X, p2.Y);
            }
        }

        /// <summary>
        /// Shadow Times Class
        /// </summary>
        public class ShadowTimes {

            /// <summary>
            /// Start Shadow Time
            /// </summary>
            private double startShadowTime;

            /// <summary>
            /// End Shadow Time
            /// </summary>
            private double endShadowTime;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="startTime">Start Shadow Time</param>
            /// <param name="endTime">End Shadow Time</param>
            public ShadowTimes( double startTime, double endTime) {
                // Start and end are stored unrounded; the seconds methods round them each time
                // they are read.
                startShadowTime = startTime;
                endShadowTime = endTime;
            }

            /// <summary>
            /// Get Start Shadow Time
            /// </summary>
            /// <returns>Start Shadow Time</returns>
            public double GetStartShadowTime() {
                // Raw start value, before any rounding to seconds.
                return startShadowTime;
            }

            /// <summary>
            /// Get End Shadow Time
            /// </summary>
            /// <returns>End Shadow Time</returns>
            public double GetEndShadowTime() {
                // Raw end value, before any rounding to seconds.
                return endShadowTime;
            }

            /// <summary>
            /// Get Shadow Time Seconds
            /// </summary>
            /// <returns>Seconds</returns>
            public int GetShadowTimeSeconds() {
                // Each end is rounded to whole seconds before subtracting, so the duration always
                // equals the end seconds minus the start seconds. Example: 8.5 and 9.25 give 30600
                // and 33300, so the duration is 2700.
                return (RoundShadowTimeToSeconds( endShadowTime) - RoundShadowTimeToSeconds( startShadowTime));
            }

            /// <summary>
            /// Get Start Shadow Time Seconds
            /// </summary>
            /// <returns>Seconds</returns>
            public int GetStartShadowTimeSeconds() {
                // Same rounding as RoundShadowTimeToSeconds, applied to the start.
                return RoundShadowTimeToSeconds( startShadowTime);
            }

            /// <summary>
            /// Get End Shadow Time Seconds
            /// </summary>
            /// <returns>Seconds</returns>
            public int GetEndShadowTimeSeconds() {
                // Same rounding, applied to the end.
                return RoundShadowTimeToSeconds( endShadowTime);
            }

            /// <summary>
            /// Round Shadow Time To Seconds
            /// </summary>
            /// <param name="shadowTime">Shadow Time</param>
            /// <returns>Seconds</returns>
            public static int RoundShadowTimeToSeconds( double shadowTime) {
                // Multiplies by 3600, treating the value as hours, and rounds half away from zero.
                // So 0.5 seconds becomes 1 and -0.5 becomes -1, where Math.Round's default to-even
                // mode would give 0.
                return (int)(Math.Round( shadowTime * 3600.0, MidpointRounding.AwayFromZero));
            }
        }

        /// <summary>
        /// Pinpoint Shadow Time Info Class
        /// </summary>
        public class PinpointShadowAreaInfo {
            /// <summary>
            /// numberText labels the point, and shadowTimesList keeps its shadow intervals in the
            /// order they are added.
            /// </summary>
            public string numberText;
            public List<ShadowTimes> shadowTimesList;

            public PinpointShadowAreaInfo( string numberText) {
                // Starts with an empty interval list, so the total below is 0 until intervals are
                // added.
                this.numberText = numberText;
                this.shadowTimesList = new List<ShadowTimes>();
            }
            public void AddShadowTimes( ShadowTimes shadowTimes) {
                // Intervals are appended as given; duplicates and overlaps are kept.
                this.shadowTimesList.Add( shadowTimes);
            }
            /// <summary>
            /// Sums the rounded duration of each interval as is. Overlapping intervals are not
            /// merged, so each one adds its full length.
            /// </summary>
            public int GetTotalShadowTimesSeconds() {
                int totalShadowTimesSeconds = 0;
                foreach (ShadowTimes shadowTimes in this.shadowTimesList) {
                    totalShadowTimesSeconds += shadowTimes.GetShadowTimeSeconds();
                }
                return totalShadowTimesSeconds;
            }

        }

        /// <summary>
        /// Custom Settings Class
        /// </summary>
        public class CustomSettings {

            /// <summary>
            /// Class Name 
            /// </summary>
            public string addinClassName = "RootPro CAD AddInProgram ZalmeRexDockingBar CustomSettings";

            /// <summary>
            /// 真北文字色
            /// </summary>
            public int dueNorthTextColorNo = 9;

            /// <summary>
            /// 実線影線色1
            /// </summary>
            public int shadowLineColor1No = 4;

            /// <summary>
            /// 実線影線色2
            /// </summary>
            public int shadowLineColor2No = 1;

            /// <summary>
            /// 実線影線タイプ1
            /// </summary>
            public int shadowLineType1No = 1;

            /// <summary>
            /// 実線影線タイプ2
            /// </summary>
            public int shadowLineType2No = 2;

            /// <summary>
            /// 実線影線タイプ3
            /// </summary>
            public int shadowLineType3No = 10;

            /// <summary>
            /// 影時間文字高さ係数
            /// </summary>
            public double shadowTimeTextHightRatio = 0.5;

            /// <summary>
            /// 位置算定文字高さ係数
            /// </summary>
            public double locateComputationTextHightRatio = 0.75;

            /// <summary>
            /// 位置算定グラフ列幅係数
            /// </summary>
            public double locateComputationGraphColWidthRatio = 7.5;

            /// <summary>
            /// 影線トリム長さ
            /// </summary>
            public double shadowLineTrimLength = 25.0;

            /// <summary>
            /// 計算範囲色
            /// </summary>
            public int calcRangeColorNumber = 2;

            /// <summary>
            /// 計算範囲ミニマムサイズ
            /// </summary>
            public double miniCalcRangeSize = 10000.0;

            /// <summary>
            /// 計算範囲マキシマムサイズ
            /// </summary>
            public double maxCalcRangeSize = 100000.0;

            /// <summary>
            /// 計算範囲グリッドピッチミニマムサイズ
            /// </summary>
             public double minGridPitch = 50.0;

            /// <summary>
            /// 計算範囲グリッドピッチマキシマムサイズ
            /// </summary>
            public double maxGridPitch = 2000.0;

            /// <summary>
            /// 採取点番号見出しテキスト
            /// </summary>
            public string markDotNumberHeadText = "No.";

           /// <summary>
            /// 正射投影図分違う角度
            /// </summary>
           public double orthographicProjectionSeparateAngleDeg = 5.0;

            /// <summary>
            /// テキスト横幅オフセット
            /// </summary>
            public double tableWidthTextScale = 30.0;

            /// <summary>
            /// 最大サンプリングポイントサイズ
            /// </summary>
            public int maxSamplingPointSize = 24;

            /// <summary>
            /// 天空図デフォルト密度
            /// </summary>
            public double skymapSpaceRatioDefault = 0.75;

            /// <summary>
            /// 正射影図線色番号
            /// </summary>
            public int orthographicProjection_LineColorNumber = -1;

            /// <summary>
            /// 正射影図線幅番号
            /// </summary>
            public int orthographicProjection_LinewidthNumber = 1;

            /// <summary>
            /// 天空図円図形線色番号
            /// </summary>
            public int skymap_CircleShapeLineColorNumber = -1;

            /// <summary>
            /// 天空図円図形線幅番号
            /// </summary>
            public int skymap_CircleShapeLinewidthNumber = 1;

            /// <summary>
            /// 天空図三角図形線色番号
            /// </summary>
            public int triangleColorNumber = 7;

            /// <summary>
            /// 天空図三角図形高線色番号
            /// </summary>
            public int triangleHightColorNumber = 13;
            
            /// <summary>
            /// 天空図三角図形線幅番号
            /// </summary>
            public int triangleLinewidthNumber = 1;

            /// <summary>
            /// 天空図三角図形高線幅番号
            /// </summary>
            public int triangleHightLinewidthNumber = 1;

            /// <summary>
            /// 天空図斜線色番号
            /// </summary>
            public int hatchColorNumber = 12;

            /// <summary>
            /// 天空図斜線線幅番号
            /// </summary>
            public int hatchLinewidthNumber = 1;

            /// <summary>
            /// 天空図デフォルト文字サイズ
            /// </summary>
            public double skymapDefaultTextSizeRatio = 0.055;

            /// <summary>
            /// Text and marker drawing defaults. Both marker types start as PointMarkerType.Ballon,
            /// and colours are kept as plain integer numbers.
            /// </summary>
            public int triclinicTextColorNumber = -1;
            public int positionPointMarkerColorNumber = -1;
            public PointMarkerType positionPointMarkerType = PointMarkerType.Ballon;
            public int samplingPointMarkerColorNumber = -1;
            public PointMarkerType samplingPointMarkerType = PointMarkerType.Ballon;
            /// <summary>
            /// The sun line and the large sun marker share one colour number; the small sun marker
            /// takes another.
            /// </summary>
            public int sunLineColorNumber = 6;
            public int sunPointMarkerLColorNumber = 6;
            public int sunPointMarkerSColorNumber = 7;

            /// <summary>
            /// Measure line settings: one colour number, one width number and two line type
            /// numbers.
            /// </summary>
            public int memeasureColorNumber = 16;
            public int memeasureLineTypeNumber1 = 1;
            public int memeasureLineTypeNumber2 = 7;
            public int memeasureLinewidthNumber = 1;

            public int tableLineColorNumber = -1;
            public int tableLinewidthNumber = 1;

            /// <summary>
            /// Standard and plan modes get different titles and bracket pairs, so numbers drawn for
            /// the two TriclinicMode values can be told apart. Standard uses braces for position
            /// numbers and square brackets for triangle numbers; plan uses parentheses and angle
            /// brackets.
            /// </summary>
            public string standard_TriclinicTitle = @"【適合建物用】";
            public string plan_TriclinicTitle_Standard = @"《計画建物用》";
            public string standard_PositionNumberKakkoStart = "{";
            public string standard_PositionNumberKakkoEnd = "}";
            public string plan_PositionNumberKakkoStart = "(";
            public string plan_PositionNumberKakkoEnd =")";
            public string standard_TriangleNumberKakkoStart = "[";
            public string standard_TriangleNumberKakkoEnd = "]";
            public string plan_TriangleNumberKakkoStart = "<";
            public string plan_TriangleNumberKakkoEnd = ">";
            /// <summary>
            /// Text placed before sampling point numbers.
            /// </summary>
            public string samplingNumberHeadText = "No.";
            public double directionLineRatio = 0.1;
            /// <summary>
            /// Text placed before the sky rate value.
            /// </summary>
            public string skyRateHeadText = @"天空率 = ";
            public int frameLineColorNumber = -1;
            public int frameLinewidthNumber = -1;
            /// <summary>
            /// The OK and NG colour numbers and marks belong with skyRateCompOKValueRange, stored
            /// here as 0.02.
            /// </summary>
            public double skyRateCompOKValueRange = 0.02;
            public int skyRateCompOKValueColorNumber = 1;
            public int skyRateCompNGValueColorNumber = 2;
            public string skyRateCompOKMark = "";
            public string skyRateCompNGMark = @"×";

        }

        /// <summary>
        /// Add In Settings Class
        /// </summary>
        public class AddInSettings {
            /// <summary>
            /// Holds the docking bar's control states. Numbers the user types are kept as text box
            /// strings, such as "35.7", and are not parsed here.
            /// </summary>
            public string addinClassName = "RootPro CAD AddInProgram ZalmeRexDockingBar AddInSettings";
            public int tabControl1SelectedIndex = 0;
            public string latitudeTextBoxText = "35.7";
            public string heightTextBoxText = "3.0";
            public bool withBaseShapeCheckBoxChecked = false;
            public string locationHeightTextBoxText = "0.0";
            public int seasonComboBoxSelectedIndex = 0;
            public string anySeasonTextBoxText = "-23.45";
            public int timeRangeComboBoxSelectedIndex = 0;
            public bool rangeCalculationCheckBoxChecked = false;
            /// <summary>
            /// Both radio button fields start true; nothing in this class keeps them exclusive.
            /// </summary>
            public bool calculationSpanLongRadioButtonAChecked = true;
            public bool calculationSpanLongRadioButtonBChecked = true;
            public bool locateComputationWithGraph = true;
            /// <summary>
            /// The marker sizes are ratios, not absolute sizes.
            /// </summary>
            public double positionPointMarkerSizeRatio = 0.25;
            public double samplingPointMarkerSizeRatio = 0.25;
            
            /// <summary>
            /// Fields ending in 2 keep their own values, separate from the similarly named fields
            /// above.
            /// </summary>
            public bool withBaseShapeCheckBoxChecked2 = false;
            public string locationHeightTextBoxText2 = "0.0";
            public bool planRadioButtonChecked = true;
            public bool topRoofCheckBoxChecked = true;
            public bool samplingPointNumberCheckBoxChecked = false;
            public int samplingPointNumberUpDownValue = 1;
            public bool drawSamplingPointNumberCheckBoxChecked = true;
            /// <summary>
            /// The hemisphere radius is stored as an up-down control value, while the draw scale
            /// stays as combo box text.
            /// </summary>
            public int hemisphereRadiusUpDownValue = 100;
            public string drawScaleComboBoxText = "50";
            public bool onlySkyRateCheckBoxChecked = false;
            public int hatchComboBoxSelectedIndex = 2;
            public int scaleComboBoxSelectedIndex = 0;
            public bool triclinicTriangleCheckBoxChecked = false;
            public int maxSeparateAngleComboBoxSelectedIndex = 1;
            public bool drawAllPointNumberCheckBoxChecked = false;
            public bool quadratureTableCheckBoxChecked = false;
            public bool positionTableCheckBoxChecked = false;
            public bool solarTrajectoryCheckBoxChecked = false;
            public bool solarTrajectoryInterval10MinutesCheckBoxChecked = false;
            public bool seasonsCheckBoxChecked = false;
            public bool directCorrectionCheckBoxChecked = false;
            public bool circularProjectionAreaCheckBoxChecked = true;
            public bool skyRateCheckBoxChecked = true;
            public int textSizeTrackBarValue = 100;
            /// <summary>
            /// These three remember the last selected item index of list command parameters, each
            /// starting at 0.
            /// </summary>
            public int oldSelectedSpaceXModeListCommandParameterItemIndex = 0;
            public int oldSelectedWithFrameModeListCommandParameterItemIndex = 0;
            public int oldSelectedTableLocateModeListCommandParameterItemIndex = 0;
            /// <summary>
            /// Decimal counts used for rounding. TriclinicTriangle rounds its lengths with
            /// skymapTriangleLengthValueDecimals (5) and its area with skymapAreaValueDecimals (3).
            /// TriclinicSkyRateAttribute uses the area decimals and skyRateValueDecimals.
            /// </summary>
            public int skymapLengthValueDecimals = 3;
            public int skymapTriangleLengthValueDecimals = 5;
            public int skymapAreaValueDecimals = 3;
            public int skymapAngleValueDecimals = 3;
            public int skyRateValueDecimals = 3;
            public int hemisphereRadiusDecimals = 3;
        }

        /// <summary>
        /// A mutable holder for one solar position and its shadow scale factors. Every field is
        /// public.
        /// </summary>
        public class ShadowData {
            public double solarTime;
            public double solarHeight;
            public double solarDirection;
            public double shadowMagnification;
            public double xMagnification;
            public double yMagnification;

            /// <summary>
            /// Sets defaults for every field; all three magnifications start at 1.0.
            /// </summary>
            public ShadowData() {
                solarTime = 12.0;
                solarHeight = 45.0;
                solarDirection = 0.0;
                shadowMagnification = 1.0;
                xMagnification = 1.0;
                yMagnification = 1.0;
            }
        }

        /// <summary>
        /// Four corners stored with the first repeated at the end, so the array always holds five
        /// points forming a closed ring.
        /// </summary>
        public class Quadrilateral {
            private Point2d[] points = new Point2d[5];
            public bool isOverhang;
            public double solarTime;

            /// <summary>
            /// solarTime and isOverhang are stored as given, and isOverhang defaults to false.
            /// </summary>
            public Quadrilateral( AppAddIn app, double solarTime, Point2d p0, Point2d p1, Point2d p2, Point2d p3, bool isOverhang = false) {
                points[0] = p0;
                points[1] = p1;
                points[2] = p2;
                points[3] = p3;
                // Repeating p0 closes the outline, so code that walks consecutive pairs also
                // visits the last edge, from p3 back to p0.
                points[4] = p0;
                this.isOverhang = isOverhang;
                this.solarTime = solarTime;
            }

            /// <summary>
            /// Returns the internal array, not a copy, so a caller's edits change this
            /// quadrilateral.
            /// </summary>
            public Point2d[] GetPoints() {
                return points;
            }
        }

        /// <summary>
        /// Axis-aligned 2D bounds that start from two corner points given in any order and only
        /// grow afterwards.
        /// </summary>
        public class BndBox {
            private double minX;
            private double maxX;
            private double minY;
            private double maxY;

            public BndBox( Point2d p0, Point2d p1) {
                // Each axis is ordered on its own, so p0 and p1 may be any pair of opposite
                // corners. Example: (5,1) and (2,4) give X from 2 to 5 and Y from 1 to 4.
                if (p0.X > p1.X) {
                    maxX = p0.X;
                    minX = p1.X;
                } else {
                    maxX = p1.X;
                    minX = p0.X;
                }
                if (p0.Y > p1.Y) {
                    maxY = p0.Y;
                    minY = p1.Y;
                } else {
                    maxY = p1.Y;
                    minY = p0.Y;
                }
            }


            /// <summary>
            /// Widens the box only on the sides where the point lies outside it; a point inside
            /// leaves the box unchanged.
            /// </summary>
            public void Add( Point2d p) {
                if (p.X > maxX) {
                    maxX = p.X;
                }
                if (p.X < minX) {
                    minX = p.X;
                }
                if (p.Y > maxY) {
                    maxY = p.Y;
                }
                if (p.Y < minY) {
                    minY = p.Y;
                }
            }

            /// <summary>
            /// Returns a new two-element array holding the minimum corner first and then the
            /// maximum.
            /// </summary>
            public Point2d[] GetBoundingBox() {
                return new Point2d[] {
                    new Point2d( minX, minY),
                    new Point2d( maxX, maxY)
                };
            }

            /// <summary>
            /// Width and height are never negative, because the constructor orders each axis and
            /// Add only widens it.
            /// </summary>
            public double GetWidth() {
                return maxX - minX;
            }

            public double GetHeight() {
                return maxY - minY;
            }
        }

        /// <summary>
        /// 3D bounds over System.Windows.Media.Media3D points, kept as six separate extremes.
        /// </summary>
        public class BndBox3D {
            private double minX;
            private double maxX;
            private double minY;
            private double maxY;
            private double minZ;
            private double maxZ;

            /// <summary>
            /// Starts as a zero-size box at its first point, so creating it needs at least one
            /// point; Add then grows it.
            /// </summary>
            public BndBox3D( Point3D p) {
                minX = p.X;
                maxX = p.X;
                minY = p.Y;
                maxY = p.Y;
                minZ = p.Z;
                maxZ = p.Z;
            }

            /// <summary>
            /// Each axis is widened independently, the same way as in the 2D box.
            /// </summary>
            public void Add( Point3D p) {
                if (p.X > maxX) {
                    maxX = p.X;
                }
                if (p.X < minX) {
                    minX = p.X;
                }
                if (p.Y > maxY) {
                    maxY = p.Y;
                }
                if (p.Y < minY) {
                    minY = p.Y;
                }
                if (p.Z > maxZ) {
                    maxZ = p.Z;
                }
                if (p.Z < minZ) {
                    minZ = p.Z;
                }
            }

            /// <summary>
            /// The center is the midpoint of each axis range.
            /// </summary>
            public Point3D GetBoundingBoxCenterPoint() {
                return new Point3D() {
                    X = (minX + maxX) * 0.5,
                    Y = (minY + maxY) * 0.5,
                    Z = (minZ + maxZ) * 0.5
                };
            }

            /// <summary>
            /// Get Diagonal Length
            /// </summary>
            /// <returns>Diagonal Length</returns>
            public double GetDiagonalLength() {
                // The diagonal is the straight-line length from the minimum corner to the maximum.
                // Example: extents 3, 4 and 12 give 13.
                return Math.Sqrt( Math.Pow( maxX - minX, 2.0) + Math.Pow( maxY - minY, 2.0) + Math.Pow( maxZ - minZ, 2.0));
            }
        }

        /// <summary>
        /// Groups a line with the text shapes for its two end heights; all three start null until a
        /// caller assigns them.
        /// </summary>
        public class BaseLine {
            public LineShape line = null;
            public TextShape startPointSideHeightText = null;
            public TextShape endPointSideHeightText = null;
        };

        /// <summary>
        /// Identifies a polygon by drawing ID and layer ID and collects its points in a list that
        /// starts empty for callers to append to.
        /// </summary>
        public class BaseLinePolygon {
            public int drawingID;
            public int layerID;
            public bool isOverhang;
            public List<Point2d> polygonPoints = new List<Point2d>();

            public BaseLinePolygon(int drawingID, int layerID, bool isOverhang) {
                this.drawingID = drawingID;
                this.layerID = layerID;
                this.isOverhang = isOverhang;
            }
        };

        /// <summary> 三斜求積モード: 適合建物 (Standard) / 計画建物 (Plan) </summary>
        public enum TriclinicMode {
            /// <summary>
            /// Standard is declared first, so it is the value 0 and the default for an unset
            /// TriclinicMode field.
            /// </summary>
            TriclinicMode_Standard,
            TriclinicMode_Plan,
        }

        /// <summary> 表の配置位置: 下・下 / 右・下 / 任意 (list index order) </summary>
        public enum SkyMapTableLocateMode {
            SkyMapTableLocateMode_LowerLower = 0,
            SkyMapTableLocateMode_RightLower = 1,
            SkyMapTableLocateMode_Free = 2,
        }

        /// <summary> グリッド点の状態 </summary>
        [Flags]
        public enum GridPointStatus {
            /// <summary>
            /// The values are distinct powers of two, so statuses can be combined with bitwise OR.
            /// NonCheck is 0, meaning no flag is set; test for it by equality, since HasFlag with a
            /// zero value is always true.
            /// </summary>
            NonCheck = 0,
            InStructure = 1,
            MoreThanATimeShadow = 2,
            OnMoreThanATimeShadowAreaOutline = 4,
            InMoreThanATimeShadowAreaOutline = 8,
        }

        /// <summary> 隣の点へ向かう方向 (1:右 … 8:右上) </summary>
        public enum JointToThisPointVector {
            /// <summary>
            /// Numbering starts at 1, and the later members take 2 through 8 in declared order, so
            /// 0 is not a named value.
            /// </summary>
            ToR = 1, ToRB, ToB, ToLB, ToL, ToLT, ToT, ToRT,
        }

        /// <summary> 時刻日影図の作図種類 </summary>
        public enum ShadowDrawingType {
            /// <summary>
            /// No explicit values are given, so OneHourInterval is 0, ThirtyMinutesInterval is 1
            /// and SpecifyTime is 2.
            /// </summary>
            OneHourInterval,
            ThirtyMinutesInterval,
            SpecifyTime,
        }
    }
}
