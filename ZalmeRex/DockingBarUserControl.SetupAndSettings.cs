/*
 * Partial class of a docking-panel UserControl for a CAD add-in. It holds the command names,
 * parameter IDs and tolerances shared by the shadow-diagram and sky-map commands, plus small 2D
 * geometry helpers. It handles the command that reads two sky-rate labels, takes their difference
 * and places the result text, and it reads and writes two settings objects as XML files in the
 * add-in's folder. The constructor stores the app, hooks control events and loads the calculator
 * library by reflection. Destroying the handle saves both settings files and removes the commands.
 * The customSettings field supplies label text, marks and colours; the addInSettings field
 * supplies decimal places and values that have no control.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using RootPro.RootProCAD.Command;
using RootPro.RootProCAD.Geometry;
using RootPro.RootProCAD;
using System.Reflection;
using System.IO;
using System.Text;

namespace ZalmeRex
{
	public partial class DockingBarUserControl : UserControl
	{
		// 規格値 文字列配列
		string[] spaceXModeListParameterItems =
		{
			"自動",
			"0.25",
			"0.5",
			"0.75",
			"1.0",
			"1.5",
			"1.75",
			"2.0",
		};

		/// <summary>
		/// Entries are kept in ascending order of their int key by SortedList, whatever order they
		/// are added in.
		/// </summary>
		SortedList<int, PinpointShadowAreaInfo> pinpointShadowAreaInfoList = new SortedList<int, PinpointShadowAreaInfo>();

		/// <summary>
		/// Both names are bare file names; the load and save methods join them to the directory of
		/// app.AddInFullPath, so the XML files sit beside the add-in assembly.
		/// </summary>
		public string RC_CustomSettingsXmlFileName = "ZalmeRexCustomSettings.xml";
		public string RC_AddInSettingsXmlFileName = "ZalmeRexAddInSettings.xml";

		string AddInProgramName = "ObleTia CAD";
		string shadowDrawingHelpFileName = "使い方(日影図).rpcd";
		string skyMapHelpFileName = "使い方(天空図).rpcd";

		//=====================================================
		//  コマンド
		//=====================================================
		string ShadowDrawingHeightSetCommandName = "ObleTia.AddIn.ShadowDrawingHeightSetCommand";					// 高さ指定
		/// <summary>
		/// All command names share one dotted prefix and must stay distinct from each other, since
		/// each string names one separate command.
		/// </summary>
		string ShadowDrawingDueNorthCommandName = "ObleTia.AddIn.ShadowDrawingDueNorthCommand";						// 真北
		string ShadowDrawingSpecifyTimeCommandName = "ObleTia.AddIn.ShadowDrawingSpecifyTimeCommand";				// 指定時刻
		string ShadowDrawingShadowMagnificationTableCommandName = "ObleTia.AddIn.ShadowDrawingShadowMagnificationTableCommand";		// 影倍率表の作成
		string ShadowDrawingShadowLengthTableCommandName = "ObleTia.AddIn.ShadowDrawingShadowLengthTableCommand";					// 影高さ表の作成
		string ShadowDrawingAzimuthMagnificationDrawingCommandName = "ObleTia.AddIn.ShadowDrawingAzimuthMagnificationDrawingCommand";	// 方位倍率図の作成
		string ShadowDrawingSettingsOutputCommandName = "ObleTia.AddIn.ShadowDrawingSettingsOutptCommand";			// 設定出力
		string ShadowDrawingDrawRangeCommandName = "ObleTia.AddIn.ShadowDrawingDrawRangeCommand";					// 描画範囲
		string ShadowDrawingSpecifyTimeBCommandName = "ObleTia.AddIn.ShadowDrawingSpecifyTimeBCommand";				// 指定時刻(choice=2)
		string ShadowDrawingPitchCommandName = "ObleTia.AddIn.ShadowDrawingPitchCommand";							// ピッチ
		string ShadowDrawingMarkDotCommandName = "ObleTia.AddIn.ShadowDrawingMarkDotCommand";						// 位置のマーカ
		string ShadowDrawingLocateComputationCommandName = "ObleTia.AddIn.ShadowDrawingLocateComputationCommand";	// 位置の指示
		string ShadowDrawingSkyMapCommandName = "ObleTia.AddIn.ShadowDrawingSkyMapCommand";							// 天空図の作成
		string ShadowDrawingSkyRateCompCalcCommandName = "ObleTia.AddIn.ShadowDrawingSkyRateCompCalcCommand";		// 天空率差の算出


		List<int> rubberBandShapesCountList = new List<int>();			// レザーバンド作成したShape数
		List<int> rubberBandTable1ShapesCountList = new List<int>();		// レザーバンド作成したShape数
		List<int> rubberBandTable2ShapesCountList = new List<int>();		// レザーバンド作成したShape数

		double RcPrecisionConfusion = Precision.Confusion;		// 座標点の比較をする閾値（±0.001未満は同一位置）	（※この値を変える場合、RCShadowDataCalculatorの中にある値も変更する必要がある）
		double RcPrecisionAngular = Precision.RadianAngular;	// 角度の比較をする閾値（0.001rad≒0.06度未満は同一角度）	（※この値を変える場合、RCShadowDataCalculatorの中にある値も変更する必要がある）
		const double DtoR = Math.PI / 180.0;	// 度→ラジアン
		const double RtoD = 180.0 / Math.PI;	// ラジアン→度
		double RcPrecisionScale = 1e-10;	// スケールの比較をする閾値（10億倍未満は同一スケール）

		// 図形属性情報名
		string attributesName = "ShadowDrawing";
		// 図形属性情報値
		string attributesValueZ = "Z";
		/// <summary>
		/// Each value is a role tag stored under the attribute name attributesName, so shapes
		/// created for different purposes can be told apart.
		/// </summary>
		string attributesValueDueNorth = "DueNorth";
		string attributesValueCalcRange = "CalcRange";
		string attributesValueMarkDot = "MarkDot";

		// コマンドパラメータを特定するのに、ParakeyのPropertyNameを使っているが、
		// 他のアドインとPropertyNameが重複しないとは限らないので、
		// コマンド別にIDで特定するように対処が必要
		int selectShapeParameterId = 7;
		/// <summary>
		/// The sky-rate difference handler below looks up its items with selectShapeAParameterId,
		/// selectShapeBParameterId and locatePointParameterId, so these numbers must match the IDs
		/// its command parameters were given.
		/// </summary>
		int angleTypeListParameterId = 8;	// 角度タイプ
		int locatePointParameterId = 10;
		int thisHeightParameterId = 11;		// 地面の高さ
		int azimuthLengthParameterId = 12;	// 方位倍率を表示
		int solarTimeId = 13;				// 時刻設定
		int cornerPointAParameterId = 14;	// 描画範囲A
		int cornerPointBParameterId = 15;	// 描画範囲B
		int graphModeId = 16;				// モード
		int samplingPointParameterId = 17;	// サンプリング点
		int samplingPointsParameterId = 18;	// サンプリング点
		int spaceXParameterId = 19;			// X方向の間隔
		int withNumberModeParameterId = 20;	// 点番号を付加
		int tableLocateModeParameterId = 21;	// 配置方法
		int table1LocatePointParameterId = 22;
		int table2LocatePointParameterId = 23;
		int selectShapeAParameterId = 24;    // 図形を選択Ａ
		int selectShapeBParameterId = 25;    // 図形を選択Ｂ
		int withFrameParameterId = 26;    // 枠線も作図
		int samplingPointHeightsParameterId = 27;	// サンプリング点

		/// <summary>
		/// Throws if the calculator library cannot be loaded, because LoadRcLibrary runs inside the
		/// constructor with no exception handling.
		/// </summary>
		public DockingBarUserControl(AppAddIn app)
		{
			// Must be assigned before LoadRcLibrary, which builds the library path from
			// app.AddInFullPath.
			this.app = app;
			InitializeComponent();

			// Load, Disposed and TextChanged are only subscribed here; their handlers run later,
			// when the control is shown, disposed or edited.
			Load += new EventHandler(DockingBarUserControl_Load);

			// Disposedイベント追加
			this.Disposed += new
				EventHandler(DockingBarUserControl_Disposed);

			hemisphereRadiusUpDown.TextChanged += new System.EventHandler(hemisphereRadiusUpDown_TextChanged);

			LoadRcLibrary();
		}

		/// <summary>
		/// Loads RCShadowDataCalculator.dll from the add-in's own folder and creates an
		/// RcShadowData object through its parameterless constructor.
		/// </summary>
		void LoadRcLibrary()
		{
			// アドイン本体があるフォルダから読み込みたいライブラリのあるフォルダを指定
			Type assemblyType = Assembly.LoadFrom(Path.GetDirectoryName(app.AddInFullPath) + "\\RCShadowDataCalculator.dll").GetType(name: "RCShadowDataCalculator.RcShadowData");
			// If the type name is not found, GetType returns null and Activator.CreateInstance
			// throws ArgumentNullException; a missing DLL makes LoadFrom throw instead.
			RCShadowDataCalculator = Activator.CreateInstance(assemblyType);
		}


		/// <summary>
		/// Runs while the handle is being torn down but before the base call, so the child controls
		/// still hold the user's values when they are copied into addInSettings.
		/// </summary>
		protected override void OnHandleDestroyed(EventArgs e)
		{
			SaveCustomSettings(customSettings);			// ユーザ設定の保存
			// Copies the current control values into the addInSettings field itself, so the save
			// on the next line writes what is on screen.
			GetAddInSettings(addInSettings);				// 設定データ取得
			SaveAddInSettings(addInSettings);			// アドイン設定の保存

			// Commands are removed only after both settings files have been written.
			RemoveAppCommand();					// 全コマンドをアプリケーションから削除

			base.OnHandleDestroyed(e);
		}

		/// <summary>
		/// Delegates to the CAD geometry service; the sky-rate code treats its result as degrees by
		/// comparing it with bounds from 45 to 315.
		/// </summary>
		public double Get2PointsAngle(Point2d point1, Point2d point2)
		{
			return app.Geometry.GetAngle(point1, point2);
		}

		/// <summary>
		/// Returns radians in the range −π to π from Math.Atan2; for example, (0,0) to (0,1) gives
		/// π/2.
		/// </summary>
		public static double Get2PointsAngle2Rad(Point2d point1, Point2d point2)
		{
			return Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
		}

		/// <summary>
		/// Plain Euclidean distance; for example, (0,0) to (3,4) gives 5.
		/// </summary>
		public static double Get2PointsDistance(Point2d point1, Point2d point2)
		{
			return Math.Sqrt((point2.X - point1.X) * (point2.X - point1.X) +
					  (point2.Y - point1.Y) * (point2.Y - point1.Y));
		}


		// 座標変換（回転）
		static Point2d GetRotatePoint(Point2d point, Point2d origin, double angleRad)
		{
			// Rotates counterclockwise about origin by angleRad; for example, (1,0) about (0,0) by
			// π/2 gives (0,1), up to floating-point error.
			double dx = point.X - origin.X;
			double dy = point.Y - origin.Y;
			double nx = origin.X + dx * Math.Cos(angleRad) - dy * Math.Sin(angleRad);
			double ny = origin.Y + dx * Math.Sin(angleRad) + dy * Math.Cos(angleRad);
			return new Point2d(nx, ny);
		}

		// 角度の単位「度」を「ラジアン」に変換
		public static double ToRadian(double angle)
		{
			// For example, 180 gives π.
			return angle * Math.PI / 180;
		}

		// 角度の比較
		public bool IsEqualAngleDeg(double angleDeg1, double angleDeg2)
		{
			// The angular tolerance is in radians, so multiplying it by RtoD turns it into degrees
			// before comparing; a difference exactly equal to the tolerance still counts as equal.
			if (Math.Abs(angleDeg1 - angleDeg2) <= RcPrecisionAngular * RtoD)
				return true;
			else
				return false;
		}

		// 点の比較
		public bool IsPointEquals(Point2d point1, Point2d point2)
		{
			return app.Geometry.IsPointEquals(point1, point2);
		}

		// 点の中点
		public Point2d CenterPoint(Point2d point1, Point2d point2)
		{
			return app.Geometry.GetMiddlePoint(point1, point2);
		}

		/// <summary>
		/// An index outside 0 to 3 returns null, so callers must check for null. Otherwise the line
		/// runs from the quad's point at index to the point after it.
		/// </summary>
		public LineShape GetQuadrilateralLine(Quadrilateral quad, int index)
		{
			if (index < 0 || index > 3)
				return null;
			var points = quad.GetPoints();
			// The quad's points are read fresh on each call with GetPoints.
			return app.ShapeFactory.CreateLine(points[index + 0], points[index + 1]);
		}

		/////////////////////////////////////////////////////////////////////////
		/// 天空率差の算出
		/// 

		#region SkyRateCompCalc

		/// <summary>
		/// 天空率差の算出
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CommandSkyRateCompCalc_ParameterChanged(object sender, CommandParameterChangedEventArgs e)
		{
			// The sender is the running command, and every parameter below is read from it by
			// numeric ID.
			Command command = (Command)sender;
			var document = app.ActiveDocument;
			var drawing = document.CurrentDrawing;

			ShapeParameterItem shapeAItem = (ShapeParameterItem)command.GetParameterItemByID(selectShapeAParameterId);
			// While a parameter is missing, empty or not text, the handler returns without setting
			// CommandState. Cancel is set only when a selected label cannot be parsed.
			if (shapeAItem == null) {
				return; }
			if (shapeAItem.IsEmpty) {
				return; }
			// The parameter item wraps a selection object, and its Shape property is the actual
			// drawing shape that gets type-checked.
			Shape shapeA = shapeAItem.Shape.Shape;
			if ((shapeA is TextShape) == false) {
				return; }

			double skyRateA;
			// The label has been selected but is not in the expected sky-rate format, so the
			// command is cancelled instead of waiting for more input.
			if (GetSkyRateFromText(((TextShape)shapeA).Text, out skyRateA) == false) {
				e.CommandState = CommandState.Cancel;
				return; }

			ShapeParameterItem shapeBItem = (ShapeParameterItem)command.GetParameterItemByID(selectShapeBParameterId);
			if (shapeBItem == null) {
				return; }
			if (shapeBItem.IsEmpty) {
				return; }
			Shape shapeB = shapeBItem.Shape.Shape;
			if ((shapeB is TextShape) == false) {
				return; }

			double skyRateB;
			if (GetSkyRateFromText(((TextShape)shapeB).Text, out skyRateB) == false) {
				e.CommandState = CommandState.Cancel;
				return; }
			
			// 注記文字の挿入点
			PointParameterItem locatePointItem = (PointParameterItem)command.GetParameterItemByID(locatePointParameterId);
			if (locatePointItem == null) {
				return; }
			if (locatePointItem.IsEmpty) {
				return; }
			// Placement only starts once both labels and this point are all present, so the
			// handler can run several times before it finishes.
			Point2d basePoint = locatePointItem.Point;

			// Shapeを作成する
			List<Shape> resultShapes = CreateSkyRateCompValueShapes(drawing, (TextShape)shapeA, (TextShape)shapeB, skyRateA, skyRateB, basePoint);

			// Both result shapes go into one undo unit, so a single undo removes the value text
			// and the comparison sign together.
			document.UndoManager.BeginUndoUnit();
			foreach (var shape in resultShapes) {
				drawing.Shapes.Add(shape);
			}
			document.UndoManager.EndUndoUnit();

			// 正常終了
			e.CommandState = CommandState.CommandFinished;
		}

		// 天空率文字列からDoubleデータを取得する
		private bool GetSkyRateFromText(string text, out double skyRate)
		{
			// Set to 0 first because an out parameter must be assigned on every return path,
			// including the failures.
			skyRate = 0;

			// Trailing whitespace is removed first so that a space after the percent sign does not
			// fail the check below.
			text = text.TrimEnd();
			int textLength = text.Length;

			// 天空率文字列位置取得
			int headTextPos = text.IndexOf(customSettings.skyRateHeadText);
			if (headTextPos < 0) {
				return false; }

			// 天空率値文字列取得
			int headTextLength = customSettings.skyRateHeadText.Length;
			// Everything after the first occurrence of the head text is taken as the value part.
			// For example, with a head text H and the label "H 55.5 %", the part is " 55.5 %".
			int startPos = headTextPos + headTextLength;
			int textSize = textLength - startPos;
			if (textSize <= 0) {
				return false; }
			var skyRateText = text.Substring(startPos, textSize);
			// The part must end with a percent sign. Without one, LastIndexOf returns −1, which
			// never equals Length−1 here because the part is not empty.
			if (skyRateText.LastIndexOf("%") != skyRateText.Length - 1) {
				return false;
			}
			// Strips the trailing percent sign and spaces and then the leading spaces, so " 55.5
			// %" becomes "55.5".
			skyRateText = skyRateText.TrimEnd(new char[] { '%', ' ' });
			skyRateText = skyRateText.TrimStart();

			// 天空率文字数値をdoubleに変換
			double value;
			// Parsing uses the current culture, so the decimal separator must match it.
			if (double.TryParse(skyRateText, out value) == false) {
				return false; }
			skyRate = value;

			return true;
		}

		//----------------------------------------------------------
		//天空率差値出力図形作成
		//----------------------------------------------------------
		private List<Shape> CreateSkyRateCompValueShapes(Drawing drawing, TextShape textShapeA, TextShape textShapeB, double valueA, double valueB, Point2d locatePoint)
		{
			// New shapes go on the document's current layer, not on the layer of either source
			// label.
			Document doc = drawing.Document;
			var layer = doc.LayerTable.CurrentLayer;
			List<Shape> resultShapes = new List<Shape>();

			// The difference is rounded away from zero to the configured decimal places. For
			// example, A = 62.5, B = 60.125 and 2 decimals give 2.375, which rounds to 2.38.
			double skyRateValue = System.Math.Round(valueA - valueB, addInSettings.skyRateValueDecimals, System.MidpointRounding.AwayFromZero);
			// The inner Format builds a pattern such as "{0:f2}", and the outer one applies it, so
			// 2.38 prints as "2.38" with exactly that many decimal places.
			string text1 = string.Format(string.Format("{{0:f{0}}}", addInSettings.skyRateValueDecimals), skyRateValue);

			// The centre of each label is the midpoint of the two corners of its bounding box.
			Point2d[] bounding_box1 = textShapeA.GetBoundingBox();
			Point2d center1 = CenterPoint(bounding_box1[0], bounding_box1[1]);
			Point2d[] bounding_box2 = textShapeB.GetBoundingBox();
			Point2d center2 = CenterPoint(bounding_box2[0], bounding_box2[1]);
			// Stays at 270 when the two centres coincide, because no direction can be measured;
			// 270 falls in the 225–315 band, so dirInd becomes 4.
			double angleCenter1ToCenter2 = 270;
			if (IsPointEquals(center1, center2) == false)
			{
				angleCenter1ToCenter2 = Get2PointsAngle(center1, center2);
			}
			int dirInd; // 1=下, 2=左, 3=上, 4=右
			// Splits the A-to-B angle into four 90° sectors. Angles below 45 or at 315 and above
			// fall to the else branch, dirInd 1.
			if (angleCenter1ToCenter2 >= 45 && angleCenter1ToCenter2 < 135)
				dirInd = 2;
			else if (angleCenter1ToCenter2 >= 135 && angleCenter1ToCenter2 < 225)
				dirInd = 3;
			else if (angleCenter1ToCenter2 >= 225 && angleCenter1ToCenter2 < 315)
				dirInd = 4;
			else
				dirInd = 1;
			// The value text is turned 90° when dirInd is 1 or 3 and stays horizontal for 2 and 4.
			double target_angle = 0;
			if (dirInd == 1 || dirInd == 3)
				target_angle = 90;

			int colorNumber = customSettings.skyRateCompOKValueColorNumber;
			string okNgMark = customSettings.skyRateCompOKMark;
			// The result is OK only when A exceeds B plus the allowed range by more than
			// RcPrecisionConfusion. For example, with a range of 0.2, A = 55.3 and B = 55.0 give
			// 0.1, which is OK; A = 55.1 gives −0.1, which is NG.
			if ((valueA - (valueB + customSettings.skyRateCompOKValueRange)) <= RcPrecisionConfusion)
			{
				colorNumber = customSettings.skyRateCompNGValueColorNumber;
				okNgMark = customSettings.skyRateCompNGMark;
			}
			text1 = text1 + " " + okNgMark;

			TextShape textShape1;
			// Created with the document's text settings and then overridden field by field. The
			// point is assigned again after the alignment changes to MiddleLeft.
			textShape1 = app.ShapeFactory.CreateText(text1, locatePoint, target_angle);
			doc.TextSettings.CopyToShape(textShape1);
			textShape1.DirectionVertical = false;
			// The height follows label A's font height scaled by the sky-map text ratio, so the
			// result matches the size of the labels it compares.
			textShape1.FontHeight = textShapeA.FontHeight * GetSkymapTextSizeRatio();
			textShape1.ColorNumber = colorNumber;
			textShape1.Layer = layer;
			textShape1.Alignment = Alignment.MiddleLeft;
			textShape1.Point = locatePoint;
			resultShapes.Add(textShape1);

			// "=", "<"
			Point2d text2_point = new Point2d(locatePoint.X, locatePoint.Y);
			double text2_angle = 0;
			// The sign is offset by two font heights of the value text: along −Y for dirInd 1 and
			// 3, along −X for 2 and 4.
			double text2_length = textShape1.FontHeight * 2;
			string text2 = "＝";
			// "＝" is used only when the two parsed values are exactly equal; any difference draws
			// "＜", and the angle below sets which way it faces.
			if (valueA != valueB) { text2 = "＜"; }
			// In each sector the sign's rotation depends on which value is larger. For example,
			// dirInd 1 with A > B turns "＜" by 180°.
			if (dirInd == 1) // 下
			{
				if (valueA > valueB)
					text2_angle = 180;
				else
					text2_angle = 0;
				text2_point.Y -= text2_length;
			}
			else if (dirInd == 2) // 左
			{
				if (valueA > valueB)
					text2_angle = 270;
				else
					text2_angle = 90;
				text2_point.X -= text2_length;
			}
			else if (dirInd == 3) // 上
			{
				if (valueB > valueA)
					text2_angle = 180;
				else
					text2_angle = 0;
				text2_point.Y -= text2_length;
			}
			else if (dirInd == 4) // 右
			{
				if (valueB > valueA)
					text2_angle = 270;
				else
					text2_angle = 90;
				text2_point.X -= text2_length;
			}
			// The clone keeps the value text's font height, colour, layer and vertical flag, so
			// the sign uses the same OK or NG colour. Only its text, angle, alignment and point
			// are changed.
			var textShape2 = (TextShape)textShape1.Clone();
			textShape2.Text = text2;
			textShape2.Angle = text2_angle;
			textShape2.Alignment = Alignment.MiddleCenter;
			textShape2.Point = text2_point;
			resultShapes.Add(textShape2);

			return resultShapes;
		}

		#endregion

		/// <summary>
		/// Resets only the controls and the addInSettings field. Nothing is written to disk until
		/// the handle is destroyed.
		/// </summary>
		private void resetButton_Click(object sender, EventArgs e)
		{
			// 確認
			var result = MessageBox.Show("日影・天空図の設定を初期値に戻します。よろしいですか?",
						AddInProgramName,
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button2);
			// The default button is No, so pressing Enter cancels. When Yes is chosen, a fresh
			// AddInSettings supplies the defaults, and SetAddInSettings copies its control-less
			// values into the field.
			if (result != DialogResult.Yes) {
				return; }

			// 初期値設定取得
			var addInSettings = new AddInSettings();
			// 画面へ設定
			SetAddInSettings(addInSettings);

			// 再描画
			this.Update();
		}



		//==============================================================================================
		//  ユーザ設定の保存、読込
		//==============================================================================================

		public void SaveCustomSettings(CustomSettings customSettings)
		{
			// ユーザ設定ファイル名
			string fileName = RC_CustomSettingsXmlFileName;
			// The file path is built from app.AddInFullPath, the same way in all four load and
			// save methods.
			string path = Path.GetDirectoryName(app.AddInFullPath) + "\\" + fileName;

			// The file is overwritten, not appended to, and written as UTF-8 without a byte order
			// mark.
			StreamWriter writer = null;
			try
			{
				writer = new StreamWriter(path, false, new UTF8Encoding(false)); // BOMなしのUTF-8
				var serializer = new XmlSerializer(typeof(CustomSettings));
				serializer.Serialize(writer, customSettings);
				writer.Close();
			}
			catch (System.Exception)
			{
				// Every exception is swallowed, so a failed save gives the caller no signal.
				return;
			}
			finally
			{
				if (writer != null)
					writer.Close();
			}
		}

		/// <summary>
		/// Returns false on any exception, such as a missing file or bad XML, and leaves
		/// customSettings null, so callers must check the result before using it.
		/// </summary>
		public bool LoadCustomSettings(out CustomSettings customSettings)
		{
			customSettings = null;

			// ユーザ設定ファイル名
			string fileName = RC_CustomSettingsXmlFileName;
			string path = Path.GetDirectoryName(app.AddInFullPath) + "\\" + fileName;

			StreamReader reader = null;
			try
			{
				reader = new StreamReader(path, new UTF8Encoding(false)); // UTF-8読み込み
				var serializer = new XmlSerializer(typeof(CustomSettings));
				// The root XML element must match the CustomSettings type, or Deserialize throws
				// and the method returns false.
				customSettings = (CustomSettings)serializer.Deserialize(reader);
				reader.Close();

				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}

		// アドイン設定の保存
		public void SaveAddInSettings(AddInSettings addInSettings)
		{
			// アドイン設定ファイル名
			string fileName = RC_AddInSettingsXmlFileName;
			string path = Path.GetDirectoryName(app.AddInFullPath) + "\\" + fileName;

			StreamWriter writer = null;
			try
			{
				writer = new StreamWriter(path, false, new UTF8Encoding(false)); // BOMなしのUTF-8
				var serializer = new XmlSerializer(typeof(AddInSettings));
				serializer.Serialize(writer, addInSettings);
				writer.Close();
			}
			catch (System.Exception)
			{
				return;
			}
			finally
			{
				if (writer != null)
					writer.Close();
			}
		}

		// アドイン設定の読込
		public bool LoadAddInSettings(out AddInSettings addInSettings)
		{
			addInSettings = null;

			// アドイン設定ファイル名
			string fileName = RC_AddInSettingsXmlFileName;
			string path = Path.GetDirectoryName(app.AddInFullPath) + "\\" + fileName;

			StreamReader reader = null;
			try
			{
				reader = new StreamReader(path, new UTF8Encoding(false)); // UTF-8読み込み
				var serializer = new XmlSerializer(typeof(AddInSettings));
				addInSettings = (AddInSettings)serializer.Deserialize(reader);
				reader.Close();

				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
			finally
			{
				if (reader != null)
					reader.Close();
			}
		}

		// 設定の復元
		private void SetAddInSettings(AddInSettings settings)
		{
			// タブ位置 
			tabControl1.SelectedIndex = settings.tabControl1SelectedIndex;

			// 日影図
			latitudeTextBox.Text = settings.latitudeTextBoxText;
			// Stored indexes and values must fit the controls: a SelectedIndex out of range, or a
			// NumericUpDown or TrackBar value outside its minimum and maximum, throws
			// ArgumentOutOfRangeException.
			heightTextBox.Text = settings.heightTextBoxText;
			withBaseShapeCheckBox.Checked = settings.withBaseShapeCheckBoxChecked;
			locationHeightTextBox.Text = settings.locationHeightTextBoxText;
			seasonComboBox.SelectedIndex = settings.seasonComboBoxSelectedIndex;
			anySeasonTextBox.Text = settings.anySeasonTextBoxText;
			timeRangeComboBox.SelectedIndex = settings.timeRangeComboBoxSelectedIndex;
			rangeCalculationCheckBox.Checked = settings.rangeCalculationCheckBoxChecked;
			// 計算範囲2
			UpdateCalculationSpanButton();
			// Only the "long" choice of each pair is stored, so a false flag turns on the "short"
			// button. UpdateCalculationSpanButton runs after the range checkbox is restored and
			// before these pairs are set.
			if (settings.calculationSpanLongRadioButtonAChecked)
				calculationSpanLongRadioButtonA.Checked = true;
			else
				calculationSpanShortRadioButtonA.Checked = true;
			if (settings.calculationSpanLongRadioButtonBChecked)
				calculationSpanLongRadioButtonB.Checked = true;
			else
				calculationSpanShortRadioButtonB.Checked = true;

			// マーカの大きさ
			addInSettings.positionPointMarkerSizeRatio = settings.positionPointMarkerSizeRatio;
			addInSettings.samplingPointMarkerSizeRatio = settings.samplingPointMarkerSizeRatio;

			// 天空図
			withBaseShapeCheckBox2.Checked = settings.withBaseShapeCheckBoxChecked2;
			locationHeightTextBox2.Text = settings.locationHeightTextBoxText2;
			if (settings.planRadioButtonChecked)
				planRadioButton.Checked = true;
			else
				fitRadioButton.Checked = true;
			topRoofCheckBox.Checked = settings.topRoofCheckBoxChecked;
			samplingPointNumberCheckBox.Checked = settings.samplingPointNumberCheckBoxChecked;
			// The int stored in the file is widened to decimal for the NumericUpDown.
			samplingPointNumberUpDown.Value = settings.samplingPointNumberUpDownValue;
			drawSamplingPointNumberCheckBox.Checked = settings.drawSamplingPointNumberCheckBoxChecked;
			hemisphereRadiusUpDown.Value = settings.hemisphereRadiusUpDownValue;
			drawScaleComboBox.Text = settings.drawScaleComboBoxText;
			onlySkyRateCheckBox.Checked = settings.onlySkyRateCheckBoxChecked;
			hatchComboBox.SelectedIndex = settings.hatchComboBoxSelectedIndex;
			scaleComboBox.SelectedIndex = settings.scaleComboBoxSelectedIndex;
			triclinicTriangleCheckBox.Checked = settings.triclinicTriangleCheckBoxChecked;
			maxSeparateAngleComboBox.SelectedIndex = settings.maxSeparateAngleComboBoxSelectedIndex;
			drawAllPointNumberCheckBox.Checked = settings.drawAllPointNumberCheckBoxChecked;
			quadratureTableCheckBox.Checked = settings.quadratureTableCheckBoxChecked;
			positionTableCheckBox.Checked = settings.positionTableCheckBoxChecked;
			solarTrajectoryCheckBox.Checked = settings.solarTrajectoryCheckBoxChecked;
			solarTrajectoryInterval10MinutesCheckBox.Checked = settings.solarTrajectoryInterval10MinutesCheckBoxChecked;
			seasonsCheckBox.Checked = settings.seasonsCheckBoxChecked;
			directCorrectionCheckBox.Checked = settings.directCorrectionCheckBoxChecked;
			circularProjectionAreaCheckBox.Checked = settings.circularProjectionAreaCheckBoxChecked;
			skyRateCheckBox.Checked = settings.skyRateCheckBoxChecked;
			textSizeTrackBar.Value = settings.textSizeTrackBarValue;
			// The decimal-place counts are read later by CreateSkyRateCompValueShapes through the
			// addInSettings field.
			addInSettings.skymapLengthValueDecimals = settings.skymapLengthValueDecimals;
			addInSettings.skymapTriangleLengthValueDecimals = settings.skymapTriangleLengthValueDecimals;
			addInSettings.skymapAreaValueDecimals = settings.skymapAreaValueDecimals;
			addInSettings.skymapAngleValueDecimals = settings.skymapAngleValueDecimals;
			addInSettings.skyRateValueDecimals = settings.skyRateValueDecimals;
			addInSettings.hemisphereRadiusDecimals = settings.hemisphereRadiusDecimals;
		}

		// 設定の保存
		private void GetAddInSettings(AddInSettings settings)
		{
			// タブ位置 
			settings.tabControl1SelectedIndex = tabControl1.SelectedIndex;

			// 日影図
			settings.latitudeTextBoxText = latitudeTextBox.Text;
			settings.heightTextBoxText = heightTextBox.Text;
			settings.withBaseShapeCheckBoxChecked = withBaseShapeCheckBox.Checked;
			settings.locationHeightTextBoxText = locationHeightTextBox.Text;
			settings.seasonComboBoxSelectedIndex = seasonComboBox.SelectedIndex;
			settings.anySeasonTextBoxText = anySeasonTextBox.Text;
			settings.timeRangeComboBoxSelectedIndex = timeRangeComboBox.SelectedIndex;
			settings.rangeCalculationCheckBoxChecked = rangeCalculationCheckBox.Checked;
			settings.calculationSpanLongRadioButtonAChecked = calculationSpanLongRadioButtonA.Checked;
			settings.calculationSpanLongRadioButtonBChecked = calculationSpanLongRadioButtonB.Checked;

			// マーカの大きさ
			settings.positionPointMarkerSizeRatio = addInSettings.positionPointMarkerSizeRatio;
			// Non-control values come from the addInSettings field, not from the UI, so they pass
			// through unchanged between a load and a save.
			settings.samplingPointMarkerSizeRatio = addInSettings.samplingPointMarkerSizeRatio;

			// 天空図
			settings.withBaseShapeCheckBoxChecked2 = withBaseShapeCheckBox2.Checked;
			settings.locationHeightTextBoxText2 = locationHeightTextBox2.Text;
			settings.planRadioButtonChecked = planRadioButton.Checked;
			settings.topRoofCheckBoxChecked = topRoofCheckBox.Checked;
			settings.samplingPointNumberCheckBoxChecked = samplingPointNumberCheckBox.Checked;
			// The cast truncates the control's decimal value, so 12.7 would be stored as 12.
			settings.samplingPointNumberUpDownValue = (int)samplingPointNumberUpDown.Value;
			settings.drawSamplingPointNumberCheckBoxChecked = drawSamplingPointNumberCheckBox.Checked;
			settings.hemisphereRadiusUpDownValue = (int)hemisphereRadiusUpDown.Value;
			settings.drawScaleComboBoxText = drawScaleComboBox.Text;
			settings.onlySkyRateCheckBoxChecked = onlySkyRateCheckBox.Checked;
			settings.hatchComboBoxSelectedIndex = hatchComboBox.SelectedIndex;
			settings.scaleComboBoxSelectedIndex = scaleComboBox.SelectedIndex;
			settings.triclinicTriangleCheckBoxChecked = triclinicTriangleCheckBox.Checked;
			settings.maxSeparateAngleComboBoxSelectedIndex = maxSeparateAngleComboBox.SelectedIndex;
			settings.drawAllPointNumberCheckBoxChecked = drawAllPointNumberCheckBox.Checked;
			settings.quadratureTableCheckBoxChecked = quadratureTableCheckBox.Checked;
			settings.positionTableCheckBoxChecked = positionTableCheckBox.Checked;
			settings.solarTrajectoryCheckBoxChecked = solarTrajectoryCheckBox.Checked;
			settings.solarTrajectoryInterval10MinutesCheckBoxChecked = solarTrajectoryInterval10MinutesCheckBox.Checked;
			settings.seasonsCheckBoxChecked = seasonsCheckBox.Checked;
			settings.directCorrectionCheckBoxChecked = directCorrectionCheckBox.Checked;
			settings.circularProjectionAreaCheckBoxChecked = circularProjectionAreaCheckBox.Checked;
			settings.skyRateCheckBoxChecked = skyRateCheckBox.Checked;
			settings.textSizeTrackBarValue = textSizeTrackBar.Value;
			// When settings is the field itself, as in OnHandleDestroyed, these assignments are
			// no-ops.
			settings.skymapLengthValueDecimals = addInSettings.skymapLengthValueDecimals;
			settings.skymapTriangleLengthValueDecimals = addInSettings.skymapTriangleLengthValueDecimals;
			settings.skymapAreaValueDecimals = addInSettings.skymapAreaValueDecimals;
			settings.skymapAngleValueDecimals = addInSettings.skymapAngleValueDecimals;
			settings.skyRateValueDecimals = addInSettings.skyRateValueDecimals;
			settings.hemisphereRadiusDecimals = addInSettings.hemisphereRadiusDecimals;
		}
	}
}
