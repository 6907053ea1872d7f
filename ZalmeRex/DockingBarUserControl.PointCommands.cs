/*
 * Builds the CAD shapes behind four interactive commands of this docking bar: a measurement-pitch
 * label, numbered point markers, a per-point shadow-time report, and a sky-rate comparison
 * preview. The MouseMove handlers draw a rubber-band preview. For most commands the preview shapes
 * are built once at the origin, cached in rubberBandShapes, and moved to the cursor on each move.
 * The ParameterChanged handlers rebuild the shapes at the committed point, add them to the current
 * drawing inside one undo unit, and set the command state. The local-computation command only
 * reads pinpointShadowAreaInfoList, which UpdatePinpointShadowAreaInfo must fill before the
 * command is issued.
 */
using RootPro.RootProCAD;
using RootPro.RootProCAD.Geometry;
using RootPro.RootProCAD.Command;
using System;
using System.Collections.Generic;

namespace ZalmeRex {

	/// <summary>ドッキングバー用ユーザーコントロール クラス。</summary>
	public partial class DockingBarUserControl : System.Windows.Forms.UserControl {

		/// <summary>コマンド実行中のマウスインプット処理。</summary>
		/// <param name="sender">コマンド</param>
		/// <param name="e">情報</param>
		private void CommandPitch_MouseMove(object sender, CommandMouseMoveEventArgs e) {
			// The sender is always the running command, so its parameter items supply the cursor
			// point.
			Command command = (Command)sender;

			PointParameterItem locatePointParameterItem = (PointParameterItem)command.GetTemporaryParameterItemByID(locatePointParameterId);
			if (locatePointParameterItem.IsEmpty) return;

			Point2d locatePoint = locatePointParameterItem.Point;

			Drawing drawing = app.ActiveDocument.CurrentDrawing;
			Point2d baseLocatePoint = new Point2d(0, 0);

			// The preview is built only when the cache is empty. It is built at (0,0) so it can be
			// reused for every later cursor position without re-reading the pitch text box.
			if (rubberBandShapes == null) {
				Shape[] shapes = CreateShapesForCommandPitch(command, drawing, baseLocatePoint);
				if (shapes == null) return;
				rubberBandShapes = new System.Collections.Generic.List<Shape>();
				rubberBandShapes.AddRange(shapes);
			}

			System.Collections.Generic.List<Shape> transformedShapes = new System.Collections.Generic.List<Shape>();
			foreach (Shape rubberBandShape in rubberBandShapes) {
				// Each cached shape is cloned before it is moved, so the cache stays at the origin
				// and the next move starts from the same base.
				Shape transformedShape = rubberBandShape.Clone();
				// Moves the copy so that the origin lands on the cursor point, with unit scale in
				// X and Y and zero rotation.
				transformedShape.Transform(baseLocatePoint, 1, 1, 0, locatePoint);
				transformedShapes.Add(transformedShape);
			}
			try {
				command.DrawShapeRubberBand(transformedShapes.ToArray());
			}
			catch {
				throw;
			}
		}

		/// <summary>コマンドのパラメータが変化した場合の処理。</summary>
		/// <param name="sender">コマンド</param>
		/// <param name="e">情報</param>
		private void CommandPitch_ParameterChanged(object sender, CommandParameterChangedEventArgs e) {
			// The preview is cleared first, so it never stays on screen after a commit or a
			// cancel.
			ClearRubberBand();

			Command command = (Command)sender;

			Document document = app.ActiveDocument;
			Drawing drawing = document.CurrentDrawing;
			Point2d baseLocatePoint = new Point2d(0, 0);

			// Unlike MouseMove, this reads the committed parameter, not the temporary one, so the
			// label is placed where the user clicked.
			PointParameterItem locatePointParameterItem = (PointParameterItem)command.GetParameterItemByID(locatePointParameterId);
			if (locatePointParameterItem == null) return;
			if (locatePointParameterItem.IsEmpty) return;

			baseLocatePoint = locatePointParameterItem.Point;
			Shape[] shapes = CreateShapesForCommandPitch(command, drawing, baseLocatePoint);
			// A null result means the pitch text box is empty, and the command is then cancelled
			// instead of adding nothing.
			if (shapes == null) {
				e.CommandState = CommandState.Cancel;
				return;
			}

			// Wrapping the adds in one undo unit lets a single undo remove the whole label.
			document.UndoManager.BeginUndoUnit();
			// Add
			for (int i = 0; i < shapes.Length; i++) {
				Shape shape = shapes[i];
				Layer currentLayer = document.LayerTable.CurrentLayer;
				shape.Layer = currentLayer;
				_ = drawing.Shapes.Add(shape);
			}

			document.UndoManager.EndUndoUnit();

			// Clearing the text means a second run of the command without new input reaches the
			// null branch above and cancels.
			pitchTextBox.Text = "";							// 測定ピッチテキストをクリアする。

			// Unlike the point-marker command, this ends the command after a single placement.
			e.CommandState = CommandState.CommandFinished;
		}

		/// <summary>現在の入力状態から測定ピッチ線作成で使用する図形群を生成する。</summary>
		/// <param name="command">コマンド</param>
		/// <param name="drawing">図面</param>
		/// <param name="locatePoint">配置位置</param>
		/// <returns>生成された図形群</returns>
		private Shape[] CreateShapesForCommandPitch(Command command, Drawing drawing, Point2d locatePoint) {
			// Check
			string pitchValue = pitchTextBox.Text;
			// An empty pitch value yields null. Both callers treat that as "nothing to draw": the
			// preview is skipped, or the command is cancelled.
			if (pitchValue == "") return null;

			Document document = drawing.Document;
			System.Collections.ArrayList shapes = new System.Collections.ArrayList();

			// The label is the pitch value wrapped in brackets with a fixed prefix and an "m" unit
			// suffix.
			string text = "[ 測定ピッチ：" + pitchValue + "m ]";
			// TextShape
			TextShape textShape = app.ShapeFactory.CreateText(text, locatePoint, 0);
			document.TextSettings.CopyToShape(textShape);
			textShape.DirectionVertical = false;
			// The document's text settings are copied first, and then direction and height are
			// overridden, so only style properties such as font come from the document.
			textShape.FontHeight = GetTextFontHeight();
			shapes.Add(textShape);

			return (Shape[])shapes.ToArray(typeof(Shape));
		}

		/// <summary>
		/// 測定ピッチ線の文字番号UpDownのValueChanged処理
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">情報</param>
		private void numberingNumericUpDown_ValueChanged(object sender, System.EventArgs e) {
			// A new number changes the marker text, so the cached preview is dropped and rebuilt
			// on the next mouse move.
			ClearRubberBand();
		}

		/// <summary>ナンバリングボタンクリック実行処理</summary>
		/// <param name="sender">sender</param>
		/// <param name="e">情報</param>
		private void markDotButton_Click(object sender, System.EventArgs e) {
			// 現在のコマンドを破棄
			app.CommandManager.CancelCurrentCommand();
			// 点位置コマンド発行
			app.CommandManager.ExecuteCommand(ShadowDrawingMarkDotCommandName);
		}

		/// <summary>局所算定ボタンクリック実行処理</summary>
		/// <param name="sender">sender</param>
		/// <param name="e">情報</param>
		private void locateComputationButton_Click(object sender, System.EventArgs e) {
			// The order matters here. The shadow information must be built before the command
			// starts, because CreateShapesForCommandLocateComputation reads only
			// pinpointShadowAreaInfoList. If the build fails, the command is not issued at all.
			if (EditControlChk() == false) return;
			// 現在のコマンドを破棄
			app.CommandManager.CancelCurrentCommand();

			// 指定地点影情報作成
			if (UpdatePinpointShadowAreaInfo() == false) return;

			// コマンド発行
			app.CommandManager.ExecuteCommand(ShadowDrawingLocateComputationCommandName);
		}

		/// <summary>点位置コマンド実行中のマウスインプット処理</summary>
		/// <param name="sender">sender</param>
		/// <param name="e">情報</param>
		private void CommandMarkDot_MouseMove(object sender, CommandMouseMoveEventArgs e) {
			Command command = (Command)sender;

			// This has the same caching and move pattern as the pitch preview, but it builds the
			// marker text and dot.
			PointParameterItem locatePointParameterItem = (PointParameterItem)command.GetTemporaryParameterItemByID(locatePointParameterId);
			if (locatePointParameterItem == null) return;
			if (locatePointParameterItem.IsEmpty) return;

			Point2d locatePoint = locatePointParameterItem.Point;

			Drawing drawing = app.ActiveDocument.CurrentDrawing;
			Point2d baseLocatePoint = new Point2d(0, 0);

			if (rubberBandShapes == null) {
				Shape[] shapes = CreateShapesForCommandMarkDot(command, drawing, baseLocatePoint);
				if (shapes == null) return;
				rubberBandShapes = new System.Collections.Generic.List<Shape>();
				rubberBandShapes.AddRange(shapes);
			}

			System.Collections.Generic.List<Shape> transformedShapes = new System.Collections.Generic.List<Shape>();
			foreach (Shape rubberBandShape in rubberBandShapes) {
				Shape transformedShape = rubberBandShape.Clone();
				transformedShape.Transform(baseLocatePoint, 1, 1, 0, locatePoint);
				transformedShapes.Add(transformedShape);
			}
			try {
				command.DrawShapeRubberBand(transformedShapes.ToArray());
			}
			catch {
				throw;
			}
		}

		/// <summary>点位置コマンド コマンドのパラメータが変化した場合の処理。</summary>
		/// <param name="sender">sender</param>
		/// <param name="e">情報</param>
		private void CommandMarkDot_ParameterChanged(object sender, CommandParameterChangedEventArgs e) {
			// A commit adds a text and a dot as one grouped drawing object, and then keeps the
			// command running for the next point.
			ClearRubberBand();

			Command command = (Command)sender;

			Document document = app.ActiveDocument;
			Drawing drawing = document.CurrentDrawing;
			Point2d baseLocatePoint = new Point2d(0, 0);

			PointParameterItem locatePointParameterItem = (PointParameterItem)command.GetParameterItemByID(locatePointParameterId);
			if (locatePointParameterItem == null) return;
			if (locatePointParameterItem.IsEmpty) return;

			baseLocatePoint = locatePointParameterItem.Point;
			Shape[] shapes = CreateShapesForCommandMarkDot(command, drawing, baseLocatePoint);
			if (shapes == null) {
				e.CommandState = CommandState.Cancel;
				return;
			}

			document.UndoManager.BeginUndoUnit();
			// Add
			System.Collections.ArrayList addedShapes = new System.Collections.ArrayList();
			for (int i = 0; i < shapes.Length; i++) {
				Shape shape = shapes[i];
				Layer currentLayer = document.LayerTable.CurrentLayer;
				shape.Layer = currentLayer;
				Shape addedShape = drawing.Shapes.Add(shape);
				addedShapes.Add(addedShape);
			}
			if (addedShapes.Count > 0) {
				// Groups the text and marker so they move and delete together. This happens inside
				// the same undo unit as the adds.
				_ = drawing.Shapes.AddDrawGroup((Shape[])addedShapes.ToArray(typeof(Shape)), false);
			}

			document.UndoManager.EndUndoUnit();

			// TemporaryParameter keeps the command active for placing further points. The number is advanced
			// and the cache cleared so the next preview shows the new number.
			e.CommandState = CommandState.TemporaryParameter;
			numberingNumericUpDown.UpButton();	// 文字番号を１つ進める。
			ClearRubberBand();
		}

		/// <summary>現在の入力状態から点位置コマンドで使用する図形群を生成する。</summary>
		/// <param name="command">コマンド</param>
		/// <param name="drawing">図面</param>
		/// <param name="locatePoint">配置位置</param>
		/// <returns>生成された図形群</returns>
		private Shape[] CreateShapesForCommandMarkDot(Command command, Drawing drawing, Point2d locatePoint) {
			// Check
			string numberText = numberingNumericUpDown.Text;
			if (numberText == "") return null;

			Document document = drawing.Document;
			System.Collections.ArrayList shapes = new System.Collections.ArrayList();

			// The marker text is the configured head text followed by the current number, for
			// example a head "No." and a number 12 give "No.12". UpdatePinpointShadowAreaInfo
			// later strips the same head text to read the number back.
			string text = customSettings.markDotNumberHeadText + numberText;
			// TextShape
			TextShape textShape = app.ShapeFactory.CreateText(text, locatePoint, 0);
			document.TextSettings.CopyToShape(textShape);
			// This attribute is how UpdatePinpointShadowAreaInfo finds the marker texts in the
			// drawing, through GetWithAttributesTextShapeList with attributesValueMarkDot.
			textShape.Attributes.Add(attributesName, attributesValueMarkDot);	// 作成した地点文字線のattributesにShadowDrawingの点位置マーカー用属性設定。
			textShape.DirectionVertical = false;
			textShape.FontHeight = GetTextFontHeight();
			// With top-left alignment the text hangs below and to the right of the clicked point,
			// so it does not cover the dot.
			textShape.Alignment = Alignment.TopLeft; // 左上
			shapes.Add(textShape);
			// PointMarkerShape
			PointMarkerShape pointMarkerShape = app.ShapeFactory.CreatePointMarker(locatePoint);
			document.PointMarkerSettings.CopyToShape(pointMarkerShape);
			pointMarkerShape.MarkerType = PointMarkerType.Point;	// Point
			// The dot is scaled to the text, for example a font height of 2.5 gives a marker size
			// of 0.5.
			pointMarkerShape.Size = textShape.FontHeight * 0.2;
			shapes.Add(pointMarkerShape);

			return (Shape[])shapes.ToArray(typeof(Shape));
		}

		/// <summary>局所算定コマンド実行中のマウスインプット処理</summary>
		/// <param name="sender">sender</param>
		/// <param name="e">情報</param>
		private void CommandLocateComputation_MouseMove(object sender, CommandMouseMoveEventArgs e) {
			Command command = (Command)sender;

			// The graph-mode list choice is needed before anything else, because the cached
			// preview differs with and without the graph.
			ListParameterItem graphModeParameterItem = (ListParameterItem)command.GetTemporaryParameterItemByID(graphModeId);
			if (graphModeParameterItem == null) return;
			if (graphModeParameterItem.IsEmpty) return;

			bool withGraph = false;
			// Only list index 1 turns graph mode on. Any other index draws the text lines only.
			if (graphModeParameterItem.SelectedIndex == 1) withGraph = true;


			PointParameterItem locatePointParameterItem = (PointParameterItem)command.GetTemporaryParameterItemByID(locatePointParameterId);
			if (locatePointParameterItem == null) return;
			if (locatePointParameterItem.IsEmpty) return;

			Point2d locatePoint = locatePointParameterItem.Point;

			Drawing drawing = app.ActiveDocument.CurrentDrawing;
			Point2d baseLocatePoint = new Point2d(0, 0);

			if (rubberBandShapes == null) {
				// The preview is cached once with the graph mode that is current at that moment.
				// ParameterChanged clears the cache, so a later change of mode shows on the next
				// move.
				Shape[] shapes = CreateShapesForCommandLocateComputation(baseLocatePoint, withGraph);
				if (shapes == null) return;
				rubberBandShapes = new System.Collections.Generic.List<Shape>();
				rubberBandShapes.AddRange(shapes);
			}

			System.Collections.Generic.List<Shape> transformedShapes = new System.Collections.Generic.List<Shape>();
			foreach (Shape rubberBandShape in rubberBandShapes) {
				Shape transformedShape = rubberBandShape.Clone();
				transformedShape.Transform(baseLocatePoint, 1, 1, 0, locatePoint);
				transformedShapes.Add(transformedShape);
			}
			try {
				command.DrawShapeRubberBand(transformedShapes.ToArray());
			}
			catch {
				throw;
			}
		}

		/// <summary>局所算定コマンド実行中のパラメータが変化した場合の処理。</summary>
		/// <param name="sender">sender</param>
		/// <param name="e">情報</param>
		private void CommandLocateComputation_ParameterChanged(object sender, CommandParameterChangedEventArgs e) {
			// On commit the report is rebuilt at the clicked point, added as one group, and the
			// computed data is then discarded.
			Command command = (Command)sender;

			ClearRubberBand();

			Document document = app.ActiveDocument;
			Drawing drawing = document.CurrentDrawing;

			// The graph mode is read from the committed parameters, so the stored setting below
			// matches what was drawn.
			ListParameterItem graphModeParameterItem = (ListParameterItem)command.GetParameterItemByID(graphModeId);
			if (graphModeParameterItem == null) return;
			if (graphModeParameterItem.IsEmpty) return;

			bool withGraph = false;
			if (graphModeParameterItem.SelectedIndex == 1) withGraph = true;


			Point2d baseLocatePoint = new Point2d(0, 0);

			PointParameterItem locatePointParameterItem = (PointParameterItem)command.GetParameterItemByID(locatePointParameterId);
			if (locatePointParameterItem == null) return;
			if (locatePointParameterItem.IsEmpty) return;

			baseLocatePoint = locatePointParameterItem.Point;
			// A null result means pinpointShadowAreaInfoList is empty, and the command is
			// cancelled.
			Shape[] shapes = CreateShapesForCommandLocateComputation(baseLocatePoint, withGraph);
			if (shapes == null) {
				e.CommandState = CommandState.Cancel;
				return;
			}

			document.UndoManager.BeginUndoUnit();
			// Add
			System.Collections.ArrayList addedShapes = new System.Collections.ArrayList();
			for (int i = 0; i < shapes.Length; i++) {
				Shape shape = shapes[i];
				Layer currentLayer = document.LayerTable.CurrentLayer;
				shape.Layer = currentLayer;
				Shape addedShape = drawing.Shapes.Add(shape);
				addedShapes.Add(addedShape);
			}
			if (addedShapes.Count > 0) {
				_ = drawing.Shapes.AddDrawGroup((Shape[])addedShapes.ToArray(typeof(Shape)), false);
			}

			document.UndoManager.EndUndoUnit();

			// Remembers the chosen mode in the add-in settings for later runs.
			addInSettings.locateComputationWithGraph = withGraph;

			e.CommandState = CommandState.CommandFinished;
			// The computed list is emptied after use, so each new report requires the button
			// again, which recomputes it from the current drawing.
			pinpointShadowAreaInfoList.Clear();
			ClearRubberBand();
		}

		/// <summary>現在の入力状態から指定地点影情報を作成する。</summary>
		/// <returns>成功の可否</returns>
		private bool UpdatePinpointShadowAreaInfo() {
			// Sets the wait cursor because the loops below compute shadows for every time step
			// against every polygon.
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			Document document = app.ActiveDocument;

			if (CheckDocument(document, true) == false) return false;

			// 基礎情報を取得する。
			// 方位角・緯度・基準高さ
			double latitudeDeg = 0;
			double declinationDeg = 0;
			double baseHeight = 0;
			// 真北
			double dueNorth;
			// The result is 1 when exactly one due-north object is found, 0 when none is found,
			// and -1 when there are several. Any other value fails without a message.
			switch (DueNorthSearch(document, out dueNorth)) {
				case 1:
					break;
				case 0:
					System.Windows.Forms.MessageBox.Show("真北が設定されていません。", AddInProgramName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
					return false;
				case -1:
					System.Windows.Forms.MessageBox.Show("真北が図面中に複数あります。", AddInProgramName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
					return false;
				default:
					return false;
			}
			// 影情報作成基礎データ取得
			if (GetShadowBaseData(out latitudeDeg, out declinationDeg, out baseHeight) == false) {
				return false;
			}
			// 測定面高さデータを持つ文字一覧取得
			System.Collections.Generic.List<TextShape> textShapeList = new System.Collections.Generic.List<TextShape>();
			// The texts that carry the height attribute define the measurement-surface heights,
			// and at least one is required.
			if (GetWithAttributesTextShapeList(document, attributesValueZ, textShapeList) == 0) {
				System.Windows.Forms.MessageBox.Show("高さの設定された線がありません。", AddInProgramName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				return false;
			}
			// 測定面高さをチェック
			double maxZ = 0;
			// maxZ is only an out value here and is not used later in this method.
			if (ChkHeightTextShapeList(textShapeList, out maxZ) == false) {
				System.Windows.Forms.MessageBox.Show("高さのデータまたは測定面の高さが正しくありません。", AddInProgramName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				return false;
			}
			// レイアウトをチェックする。
			if (CheckLayout(document, textShapeList) == false) {
				return false;
			}
			// The height texts are turned into lists of base lines. An empty result fails without
			// a message, which is left to the helpers.
			System.Collections.Generic.List<System.Collections.Generic.List<BaseLine>> allBaseLineShapeList = GetHeightBaseLineShapeList(document, textShapeList);
			if (allBaseLineShapeList.Count == 0) {
				return false;
			}
			System.Collections.Generic.List<BaseLinePolygon> allBaseLinePolygonList = new System.Collections.Generic.List<BaseLinePolygon>();
			System.Collections.Generic.List<BaseLinePolygon> baseLinePolygonList = null;
			// Every group of base lines becomes polygons at the base height. All the polygons are
			// pooled into one list, and empty results are skipped.
			foreach (System.Collections.Generic.List<BaseLine> baseLineList in allBaseLineShapeList) {
				baseLinePolygonList = GetBaseLinesPolygonList(document, baseHeight, baseLineList);
				if (baseLinePolygonList.Count > 0) allBaseLinePolygonList.AddRange(baseLinePolygonList);
			}

			// 影情報リストを取得する。
			// 計算範囲による時刻設定
			double lowerLimit = 8;
			double upperLimit = 16;

			// The default window is 8 to 16 hours. Combo index 1 narrows it to 9 to 15.
			if (timeRangeComboBox.SelectedIndex == 1) {
				lowerLimit = 9;
				upperLimit = 15;
			}

			double declinationRad = declinationDeg * DtoR;
			double latitudeRad = latitudeDeg * DtoR;

			// 影情報リストの作成
			int calcSpanInSeconds = 60;
			// The step is 60 seconds unless the short radio button is checked, which gives 10
			// seconds. Over an 8-hour window that is roughly 480 versus 2880 time samples.
			if (calculationSpanLongRadioButtonB.Checked == true) {
				calcSpanInSeconds = 60;
			}
			else if (calculationSpanShortRadioButtonB.Checked == true) {
				calcSpanInSeconds = 10;
			}
			// Each ShadowData item carries a solar time and the X and Y magnifications for that
			// instant.
			System.Collections.Generic.List<ShadowData> shadowDataList = GetShadowDataList(latitudeRad, declinationRad, calcSpanInSeconds, lowerLimit, upperLimit);
			// 影エリア一覧を取得する。
			System.Collections.Generic.List<System.Collections.Generic.List<Quadrilateral>> shadowQuadrilateralListList = new System.Collections.Generic.List<System.Collections.Generic.List<Quadrilateral>>(shadowDataList.Count);
			for (int i = 0; i < shadowDataList.Count; i++) {
				ShadowData shadowData = shadowDataList[i];
				double solarTime = shadowData.solarTime;
				double xMagnification = shadowData.xMagnification;
				double yMagnification = shadowData.yMagnification;
				System.Collections.Generic.List<Quadrilateral> quadrilateralList = new System.Collections.Generic.List<Quadrilateral>(allBaseLinePolygonList.Count);
				foreach (BaseLinePolygon baseLinePolygon in allBaseLinePolygonList) {
					// The due-north angle is passed so that the shadow directions can be rotated
					// into drawing coordinates.
					System.Collections.Generic.List<Quadrilateral> shadowQuadrilateralList = GetQuadrilateralList(document, baseLinePolygon, textShapeList, solarTime, xMagnification, yMagnification, baseHeight, dueNorth);
					quadrilateralList.AddRange(shadowQuadrilateralList);
				}
				shadowQuadrilateralListList.Add(quadrilateralList);
			}

			// 指定地点文字一覧取得
			System.Collections.Generic.List<TextShape> markDotTextShapeList = new System.Collections.Generic.List<TextShape>();
			// The marker texts are found by the attribute that CreateShapesForCommandMarkDot
			// attaches.
			int markDotCount = GetWithAttributesTextShapeList(document, attributesValueMarkDot, markDotTextShapeList);

			// 指定地点文字がない場合は終了する。
			if (markDotCount == 0) {
				System.Windows.Forms.MessageBox.Show("点指定した文字がありません。", AddInProgramName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				return false;
			}

			// 指定地点毎に指定地点影情報を作成して格納する。
			bool already = false;
			// The list is cleared before the loop, so a failure partway leaves only the points
			// handled so far.
			pinpointShadowAreaInfoList.Clear();
			for (int i = 0; i < markDotCount; i++) {
				TextShape markDotTextShape = markDotTextShapeList[i];
				Point2d markDotPoint = markDotTextShape.Point;
				string markDotText = markDotTextShape.Text;
				// The marker number is whatever follows the head text. Changing the head text in
				// settings after markers exist makes older markers fail to parse here, or be too
				// short to hold it.
				if (markDotText.Length < customSettings.markDotNumberHeadText.Length || int.TryParse(markDotText.Remove(0, customSettings.markDotNumberHeadText.Length), out int number) == false) {
					System.Windows.Forms.MessageBox.Show("指定点の番号が正しくないものがあります。", AddInProgramName, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
					return false;
				}
				// The number is the key, so two markers with the same number cannot both be kept.
				if (pinpointShadowAreaInfoList.ContainsKey(number) == true) {
					if (already == false) {
						if (System.Windows.Forms.MessageBox.Show(customSettings.markDotNumberHeadText + number.ToString() + " が複数見つかりました。同じ番号のものは最後に見つかった場所のものを用います。よろしいですか?", AddInProgramName, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation) != System.Windows.Forms.DialogResult.OK) {
							return false;
						}
					}
					already = true;
					// The user is asked only on the first duplicate, and already stops later
					// prompts. The earlier entry is removed so that the later marker in the search
					// order wins.
					_ = pinpointShadowAreaInfoList.Remove(number);
				}
				// Every marker point is tested against the full set of per-time shadow lists.
				PinpointShadowAreaInfo pinpointShadowAreaInfo = CreatePinpointShadowAreaInfo(shadowQuadrilateralListList, markDotText, markDotPoint);

				pinpointShadowAreaInfoList.Add(number, pinpointShadowAreaInfo);
			}

			return true;
		}

		/// <summary>現在の入力状態から局所算定コマンドで使用する図形群を生成する。</summary>
		/// <param name="locatePoint">配置位置</param>
		/// <param name="withGraph">図解モードで表示するかどうか。</param>
		/// <returns>生成された図形群</returns>
		private Shape[] CreateShapesForCommandLocateComputation(Point2d locatePoint, bool withGraph) {
			// Check
			if (pinpointShadowAreaInfoList.Count <= 0) return null;

			Document document = app.ActiveDocument;
			System.Collections.ArrayList shapes = new System.Collections.ArrayList();

			// The report text is scaled from the usual font height by a configured ratio.
			// Everything below is sized from textHeight.
			double textHeight = GetTextFontHeight() * customSettings.locateComputationTextHightRatio;
			// count is the zero-based row index, one per marker entry, and it sets each row's
			// vertical offset.
			int count = 0;

            foreach (System.Collections.Generic.KeyValuePair<int, PinpointShadowAreaInfo> keyValue in pinpointShadowAreaInfoList) {
                PinpointShadowAreaInfo pinpointShadowAreaInfo = keyValue.Value;
                int totalShadowTimesSeconds = pinpointShadowAreaInfo.GetTotalShadowTimesSeconds();
                string totalShadowTimesSecondsStr = ConvertTimeValueToHMSText(totalShadowTimesSeconds);

				string infoText = pinpointShadowAreaInfo.numberText;
				string spaces = "";
				// Numbers shorter than 5 characters get three spaces and those of 5 characters get
				// two, so shorter numbers are padded before the bracket. Longer ones get none.
				if (pinpointShadowAreaInfo.numberText.Length < 5) {
					spaces = "   ";
				}
				else if (pinpointShadowAreaInfo.numberText.Length < 6) {
					spaces = "  ";
				}
				infoText = infoText + spaces + "[ " + totalShadowTimesSecondsStr + " ]";
				// The total is followed by a "( start )-( end )" segment for each shadow interval,
				// skipping intervals that format to zero length.
				int count1 = pinpointShadowAreaInfo.shadowTimesList.Count;

				for (int j = 0; j < count1; j++) {
					ShadowTimes shadowTimes = pinpointShadowAreaInfo.shadowTimesList[j];
					string infoTextNext = GetStartEndShadowTimesValueToHMSText(shadowTimes);
					if (infoTextNext != "") {
						infoText = infoText + infoTextNext;
					}
				}

				// TextShape 情報
				double pitch = textHeight * 1.5;
				double graphBottomSpace = 0;
				double graphLowerSpace = 0;
				if (withGraph == true) {
					graphBottomSpace = textHeight * 0.1;
					graphLowerSpace = textHeight;
				}
				// Rows stack downward from the clicked point. For example, with textHeight 2 and
				// the graph on, the row pitch is 5.2, so the third entry (count 2) sits 10.4
				// below.
				Point2d baseLocatePoint = new Point2d(locatePoint.X, locatePoint.Y - (pitch + graphBottomSpace + graphLowerSpace) * count);
				TextShape textShape = app.ShapeFactory.CreateText(infoText, baseLocatePoint, 0);
				document.TextSettings.CopyToShape(textShape);
				textShape.DirectionVertical = false;
				textShape.FontHeight = textHeight;
				textShape.Alignment = Alignment.BottomLeft; // 左下
				shapes.Add(textShape);
				if (withGraph == true) {
					// The graph axis is fixed at 8 to 16 hours, whatever the calculation window
					// chosen in the combo box.
					int leftTimeH = 8;
					int rightTimeH = 16;
					// Each of the 8 hour columns is textHeight times the configured ratio wide, so
					// graphWidth is 8 column widths.
					double colWidth = graphLowerSpace * customSettings.locateComputationGraphColWidthRatio;
					double graphWidth = colWidth * (rightTimeH - leftTimeH); 
					double graphMargin = graphLowerSpace * 0.1;
					// The bottom-left aligned text sits above baseLocatePoint. The graph top is
					// placed 1.2 text heights below that point, and the graph is 0.9 text heights
					// tall.
					Point2d graphLeftTop = new Point2d(baseLocatePoint.X, baseLocatePoint.Y - (textHeight + graphBottomSpace + graphMargin));
					Point2d graphRightTop = new Point2d(graphLeftTop.X + graphWidth, graphLeftTop.Y);
					Point2d graphLeftBottom = new Point2d(graphLeftTop.X, graphLeftTop.Y - (graphLowerSpace - graphMargin));
					Point2d graphRightBottom = new Point2d(graphLeftBottom.X + graphWidth, graphLeftBottom.Y);
					// This is the span of the axis in seconds: 8 hours is 28800.
					int range = (rightTimeH - leftTimeH) * 3600;

					for (int j = 0; j < count1; j++) {
						ShadowTimes shadowTimes = pinpointShadowAreaInfo.shadowTimesList[j];
						int startShadowTimeSeconds = shadowTimes.GetStartShadowTimeSeconds();
						int endShadowTimeSeconds = shadowTimes.GetEndShadowTimeSeconds();
						// Seconds map linearly onto the axis. For example, a start at 10:00 (36000
						// s) is 7200 s past 8:00, which is a quarter of 28800, so it sits a
						// quarter of graphWidth from the left.
						double startTimeX = graphLeftTop.X + (graphWidth / range) * (startShadowTimeSeconds - leftTimeH * 3600);
						double endTimeX = graphLeftTop.X + (graphWidth / range) * (endShadowTimeSeconds - leftTimeH * 3600);
						
						// Intervals narrower than the precision tolerance are not hatched, which
						// avoids degenerate hatch regions.
						if ((endTimeX - startTimeX) > RcPrecisionConfusion) {
							// アミハッチ
							Point2d[] points = new Point2d[5];
							points[0] = new Point2d(startTimeX, graphLeftTop.Y);
							points[1] = new Point2d(endTimeX, graphLeftTop.Y);
							points[2] = new Point2d(endTimeX, graphRightBottom.Y);
							points[3] = new Point2d(startTimeX, graphRightBottom.Y);
							// Repeating the first point closes the rectangle, so it can serve as a
							// hatch boundary.
							points[4] = points[0];
							PolylineShape polylineShape = app.ShapeFactory.CreatePolyline(points);
							Shape[] polyShapes = new Shape[1];
							polyShapes[0] = polylineShape;
							HatchShape hatchShape = app.ShapeFactory.CreateHatch(polyShapes);
							shapes.Add(hatchShape);
							document.HatchSettings.CopyToShape(hatchShape);
							hatchShape.HatchType = HatchType.LINE;
							hatchShape.ShowRegion = false;
							hatchShape.ReverseColor = true;

						}
					}

					LineShape lineShape1 = app.ShapeFactory.CreateLine(graphLeftTop, graphRightTop);
					LineShape lineShape2 = app.ShapeFactory.CreateLine(graphLeftBottom, graphRightBottom);
					shapes.Add(lineShape1);
					document.BasicShapeSettings.CopyToShape(lineShape1);
					shapes.Add(lineShape2);
					document.BasicShapeSettings.CopyToShape(lineShape2);
					// Nine tick lines, at j from 0 to 8, mark each hour from 8 to 16. Each runs
					// from one margin above the top line to one margin below the bottom line.
					for (int j = 0; j < rightTimeH - leftTimeH + 1; j++) {
						Point2d startPoint = new Point2d(graphLeftTop.X + colWidth * j, graphLeftTop.Y + graphMargin);
						Point2d endPoint = new Point2d(startPoint.X, startPoint.Y - graphLowerSpace - graphMargin);
						LineShape lineShape = app.ShapeFactory.CreateLine(startPoint, endPoint);
						shapes.Add(lineShape);
						document.BasicShapeSettings.CopyToShape(lineShape);
					}
				}
				// count advances once per entry, so rows are spaced in the order the list is
				// enumerated.
				count++;
			}

			return (Shape[])shapes.ToArray(typeof(Shape));
		}

		/// <summary>現在の入力状態から日影情報文字列を作成する。</summary>
		/// <param name="timeValueS">秒の値</param>
		/// <returns>日影情報文字列</returns>
		private string ConvertTimeValueToHMSText(int timeValueS) {
			// This splits seconds into hours and a remainder, and then splits the remainder into
			// minutes and seconds. For example, 3725 gives 1 hour, 2 minutes and 5 seconds,
			// written as 1:02'05".
			int hourToValueS = Math.DivRem(timeValueS, 3600, out int minuteValueS);
			int minuteToValueS = Math.DivRem(minuteValueS, 60, out int secondToValueS);
			string hTimeValue = hourToValueS.ToString();
			string mTimeValue = string.Format("{0:00}", minuteToValueS);
			string sTimeValue = string.Format("{0:00}", secondToValueS);
			// Hours are not padded, so times before 10 o'clock are 8 characters long and later
			// ones are 9.
			return hTimeValue + ":" + mTimeValue + "'" + sTimeValue + "\"";
		}

		/// <summary>
		/// 影情報を作成する。
		/// </summary>
		/// <param name="shadowTimes">影時刻</param>
		/// <returns>日影情報文字列</returns>
		public string GetStartEndShadowTimesValueToHMSText(ShadowTimes shadowTimes) {
			string strInfoText = "";
			int startTimeValueAll = shadowTimes.GetStartShadowTimeSeconds();
			string startTime = ConvertTimeValueToHMSText(startTimeValueAll);
			int endTimeValueAll = shadowTimes.GetEndShadowTimeSeconds();
			string endTime = ConvertTimeValueToHMSText(endTimeValueAll);
			// An interval whose start and end format to the same text adds nothing, and the caller
			// skips empty strings.
			if (startTime == endTime) return strInfoText;
			string startTimeSpace = "";
			// Times shorter than 9 characters, meaning single-digit hours, get a leading space, so
			// 8:20'00" lines up with 10:00'00".
			if (startTime.Length < 9) {
				startTimeSpace = " ";
			}
			string endTimeSpace = "";
			if (endTime.Length < 9) {
				endTimeSpace = " ";
			}
			strInfoText = " ( " + startTimeSpace + startTime + " )-( " + endTimeSpace + endTime + " )";

			return strInfoText;
		}

		#region 空反射率計算
		/// <summary>空反射率比較計算ボタンクリック実行処理</summary>
		/// <param name="sender">sender</param>
		/// <param name="e">情報</param>
		private void skyRateCompCalcButton_Click(object sender, System.EventArgs e) {
			// 現在のコマンドを破棄
			app.CommandManager.CancelCurrentCommand();
			// 空反射率比較計算コマンド発行
			app.CommandManager.ExecuteCommand(ShadowDrawingSkyRateCompCalcCommandName);
		}
		/// <summary>空反射率比較計算コマンドのマウスインプット処理</summary>
		/// <param name="sender">sender</param>
		/// <param name="e">情報</param>
		private void CommandSkyRateCompCalc_MouseMove(object sender, CommandMouseMoveEventArgs e) {
			Command command = (Command)sender;

			// Both selected shapes are read as committed parameters, and only the placement point
			// below comes from the temporary parameters.
			ShapeParameterItem selectShape1ParameterItem = (ShapeParameterItem)command.GetParameterItemByID(selectShapeAParameterId);
			if (selectShape1ParameterItem == null) return;
			if (selectShape1ParameterItem.IsEmpty) return;

			Shape shape1 = selectShape1ParameterItem.Shape.Shape;
			if ((shape1 is TextShape) == false) return;
			// The preview is drawn only when both selections are text shapes whose text yields a
			// sky rate. Otherwise nothing is drawn on this move.
			if (GetSkyRateFromText(((TextShape)shape1).Text, out double skyRate1) == false) return;

			ShapeParameterItem selectShape2ParameterItem = (ShapeParameterItem)command.GetParameterItemByID(selectShapeBParameterId);
			if (selectShape2ParameterItem == null) return;
			if (selectShape2ParameterItem.IsEmpty) return;

			Shape shape2 = selectShape2ParameterItem.Shape.Shape;
			if ((shape2 is TextShape) == false) return;
			if (GetSkyRateFromText(((TextShape)shape2).Text, out double skyRate2) == false) return;

			// The cursor point is read from the temporary parameter, so the preview follows the
			// mouse before a click.
			PointParameterItem locatePointParameterItem = (PointParameterItem)command.GetTemporaryParameterItemByID(locatePointParameterId);
			if (locatePointParameterItem == null) return;
			if (locatePointParameterItem.IsEmpty) return;

			Point2d locatePoint = locatePointParameterItem.Point;

			Drawing drawing = app.ActiveDocument.CurrentDrawing;

			// Unlike the other previews, these shapes are not cached. They are rebuilt at the
			// cursor point on every move, because they depend on the two selected texts.
			List<Shape> transformedShapes = CreateSkyRateCompValueShapes(drawing, (TextShape)shape1, (TextShape)shape2, skyRate1, skyRate2, locatePoint);
			
			// ラバーバンド表示
			try {
				command.DrawShapeRubberBand(transformedShapes.ToArray());
			}
			catch {
				throw;
			}
		}
		#endregion  空反射率計算
	}
}
