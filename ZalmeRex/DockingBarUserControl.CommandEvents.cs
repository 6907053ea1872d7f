/*
 * Connects the docking panel to the CAD host's command lifecycle. Command_Begin disables the
 * panel's inputs, attaches parameter, mouse-move and parameter-group handlers picked by the
 * command's unique name, and subscribes to application shape, drawing and layer events.
 * Command_End detaches the same handlers and clears the cached rubber-band shapes. Every
 * application event handler here only discards that cache. The height and true-north commands
 * preview a label while the mouse moves, and on a parameter change they replace older labels
 * inside one undo unit. DueNorthSearch looks for a single true-north text, and the time commands
 * check a time range before handing off to drawing routines.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;

using RootPro.RootProCAD;
using Geo = RootPro.RootProCAD.Geometry;
using Command = RootPro.RootProCAD.Command;
using UI = RootPro.RootProCAD.UI;

namespace ZalmeRex
{
	public partial class DockingBarUserControl: System.Windows.Forms.UserControl
	{
		// コマンド
		private void Command_Begin(object sender, Command.CommandBeginEventArgs e)
		{
			// The sender is the command that is starting; its UniqueName decides which handler
			// pair is attached below.
			Command.Command command = (Command.Command) sender;
		
			// Locks the shared input fields while any command runs so its parameters cannot change
			// mid-command; Command_End unlocks them.
			ControlsEnabled(false, command);
	
			// The height and true-north commands share one pair of handlers, which branch on
			// UniqueName again inside.
			if (command.UniqueName == this.ShadowDrawingHeightSetCommandName
				|| command.UniqueName == this.ShadowDrawingDueNorthCommandName)
			{				
				command.ParameterChanged += new Command.CommandParameterChangedEventHandler(this.CommandHeightSetDueNorth_ParameterChanged);
				command.MouseMove += new Command.CommandMouseMoveEventHandler(this.CommandHeightSetDueNorth_MouseMove);
			}
			else if (command.UniqueName == this.ShadowDrawingSpecifyTimeCommandName
				|| command.UniqueName == this.ShadowDrawingSpecifyTimeBCommandName)
			{
				// The time commands get no MouseMove handler, so they show no preview.
				command.ParameterChanged += new Command.CommandParameterChangedEventHandler(this.CommandShadowDrawing_ParameterChanged);
			}
			else if (command.UniqueName == this.ShadowDrawingShadowMagnificationTableCommandName
				|| command.UniqueName == this.ShadowDrawingShadowLengthTableCommandName
				|| command.UniqueName == this.ShadowDrawingAzimuthMagnificationDrawingCommandName
				|| command.UniqueName == this.ShadowDrawingSettingsOutputCommandName)
			{
				// Four table and output commands share one handler pair.
				command.ParameterChanged += new Command.CommandParameterChangedEventHandler(this.CommandShadowTable_ParameterChanged);
				command.MouseMove += new Command.CommandMouseMoveEventHandler(this.CommandShadowTable_MouseMove);
			}
			else if (command.UniqueName == this.ShadowDrawingDrawRangeCommandName)
			{
				command.ParameterChanged += new Command.CommandParameterChangedEventHandler(this.CommandDrawRange_ParameterChanged);
				command.MouseMove += new Command.CommandMouseMoveEventHandler(this.CommandDrawRange_MouseMove);
			}
			else if (command.UniqueName == this.ShadowDrawingPitchCommandName)
			{
				command.ParameterChanged += new Command.CommandParameterChangedEventHandler(this.CommandPitch_ParameterChanged);
				command.MouseMove += new Command.CommandMouseMoveEventHandler(this.CommandPitch_MouseMove);
			}
			else if (command.UniqueName == this.ShadowDrawingMarkDotCommandName)
			{
				command.ParameterChanged += new Command.CommandParameterChangedEventHandler(this.CommandMarkDot_ParameterChanged);
				command.MouseMove += new Command.CommandMouseMoveEventHandler(this.CommandMarkDot_MouseMove);
			}
			else if (command.UniqueName == this.ShadowDrawingLocateComputationCommandName)
			{
				command.ParameterChanged += new Command.CommandParameterChangedEventHandler(this.CommandLocateComputation_ParameterChanged);
				command.MouseMove += new Command.CommandMouseMoveEventHandler(this.CommandLocateComputation_MouseMove);
			}
			else if (command.UniqueName == this.ShadowDrawingSkyMapCommandName)
			{
				// The sky map is the only command here that also listens for changes to the
				// current parameter group.
				command.ParameterGroupCurrentIndexChanged += new Command.CommandParameterGroupCurrentIndexChangedEventHandler(this.CommandSkyMap_ParameterCurrentIndexChanged);
				command.ParameterChanged += new Command.CommandParameterChangedEventHandler(this.CommandSkyMap_ParameterChanged);
				command.MouseMove += new Command.CommandMouseMoveEventHandler(this.CommandSkyMap_MouseMove);

				// Both parameter refreshes run with -1 before the user acts, so the sky map starts
				// from rebuilt parameters rather than values left from an earlier run.
				this.UpdateCommandParameterWithSamplingPointsParameter(command, -1);
				this.UpdateTableLocateCommandParameter(command, -1);

				// The list item is looked up by ID and may be absent; when present, its selection
				// goes back to the first entry.
				Command.ListParameterItem withNumberpar = (Command.ListParameterItem) command.GetParameterItemByID(this.withNumberModeParameterId);
				if (withNumberpar != null)
				{
					withNumberpar.SelectedIndex = 0;
				}
			}
			else if (command.UniqueName == this.ShadowDrawingSkyRateCompCalcCommandName)
			{
				command.ParameterChanged += new Command.CommandParameterChangedEventHandler(this.CommandSkyRateCompCalc_ParameterChanged);
				command.MouseMove += new Command.CommandMouseMoveEventHandler(this.CommandSkyRateCompCalc_MouseMove);
			}


			// アプリケーションイベントのハンドラを追加
			this.app.ShapeSettingsChanged += new ShapeSettingsEventHandler(this.App_ShapeSettingsChanged);
			// These subscriptions are added on every command start and removed in Command_End, so
			// each Begin must be matched by an End or the handlers stack up.
			this.app.CurrentDrawingChanged += new CurrentDrawingChangedEventHandler(this.App_CurrentDrawingChanged);
			this.app.CurrentLayerChanged += new CurrentLayerChangedEventHandler(this.App_CurrentLayerChanged);
			this.app.LayerAdded += new LayerEventHandler(this.App_LayerAdded);
			this.app.LayerChanged += new LayerChangedEventHandler(this.App_LayerChanged);
			this.app.LayerDeleting += new LayerDeletingEventHandler(this.App_LayerDeleting);
		}

		/// <summary>
		/// Mirrors Command_Begin: each += there needs the matching -= here, picked by the same
		/// UniqueName tests.
		/// </summary>
		private void Command_End(object sender, EventArgs e)
		{
			Command.Command command = (Command.Command) sender;

			// Re-enables the inputs through the same rule as Command_Begin, so the free season box
			// comes back only when the season list is on index 3.
			ControlsEnabled(true, command);

			if (command.UniqueName == this.ShadowDrawingHeightSetCommandName
				|| command.UniqueName == this.ShadowDrawingDueNorthCommandName)
			{
				// Removing works with a new delegate instance because delegate removal matches on
				// target and method.
				command.ParameterChanged -= new Command.CommandParameterChangedEventHandler(this.CommandHeightSetDueNorth_ParameterChanged);
				command.MouseMove -= new Command.CommandMouseMoveEventHandler(this.CommandHeightSetDueNorth_MouseMove);
			}
			else if (command.UniqueName == this.ShadowDrawingSpecifyTimeCommandName
				|| command.UniqueName == this.ShadowDrawingSpecifyTimeBCommandName)
			{
				command.ParameterChanged -= new Command.CommandParameterChangedEventHandler(this.CommandShadowDrawing_ParameterChanged);
			}
			else if (command.UniqueName == this.ShadowDrawingShadowMagnificationTableCommandName
				|| command.UniqueName == this.ShadowDrawingShadowLengthTableCommandName
				|| command.UniqueName == this.ShadowDrawingAzimuthMagnificationDrawingCommandName
				|| command.UniqueName == this.ShadowDrawingSettingsOutputCommandName)
			{
				command.ParameterChanged -= new Command.CommandParameterChangedEventHandler(this.CommandShadowTable_ParameterChanged);
				command.MouseMove -= new Command.CommandMouseMoveEventHandler(this.CommandShadowTable_MouseMove);
			}
			else if (command.UniqueName == this.ShadowDrawingDrawRangeCommandName)
			{
				command.ParameterChanged -= new Command.CommandParameterChangedEventHandler(this.CommandDrawRange_ParameterChanged);
				command.MouseMove -= new Command.CommandMouseMoveEventHandler(this.CommandDrawRange_MouseMove);
			}
			else if (command.UniqueName == this.ShadowDrawingPitchCommandName)
			{
				command.ParameterChanged -= new Command.CommandParameterChangedEventHandler(this.CommandPitch_ParameterChanged);
				command.MouseMove -= new Command.CommandMouseMoveEventHandler(this.CommandPitch_MouseMove);
			}
			else if (command.UniqueName == this.ShadowDrawingMarkDotCommandName)
			{
				command.ParameterChanged -= new Command.CommandParameterChangedEventHandler(this.CommandMarkDot_ParameterChanged);
				command.MouseMove -= new Command.CommandMouseMoveEventHandler(this.CommandMarkDot_MouseMove);
			}
			else if (command.UniqueName == this.ShadowDrawingLocateComputationCommandName)
			{
				command.ParameterChanged -= new Command.CommandParameterChangedEventHandler(this.CommandLocateComputation_ParameterChanged);
				command.MouseMove -= new Command.CommandMouseMoveEventHandler(this.CommandLocateComputation_MouseMove);
			}
			else if (command.UniqueName == this.ShadowDrawingSkyMapCommandName)
			{
				command.ParameterGroupCurrentIndexChanged -= new Command.CommandParameterGroupCurrentIndexChangedEventHandler(this.CommandSkyMap_ParameterCurrentIndexChanged);
				command.ParameterChanged -= new Command.CommandParameterChangedEventHandler(this.CommandSkyMap_ParameterChanged);
				command.MouseMove -= new Command.CommandMouseMoveEventHandler(this.CommandSkyMap_MouseMove);
			}
			else if (command.UniqueName == this.ShadowDrawingSkyRateCompCalcCommandName)
			{
				command.ParameterChanged -= new Command.CommandParameterChangedEventHandler(this.CommandSkyRateCompCalc_ParameterChanged);
				command.MouseMove -= new Command.CommandMouseMoveEventHandler(this.CommandSkyRateCompCalc_MouseMove);
			}

			// アプリケーションイベントのハンドラを削除
			this.app.ShapeSettingsChanged -= new ShapeSettingsEventHandler(this.App_ShapeSettingsChanged);
			this.app.CurrentDrawingChanged -= new CurrentDrawingChangedEventHandler(this.App_CurrentDrawingChanged);
			this.app.CurrentLayerChanged -= new CurrentLayerChangedEventHandler(this.App_CurrentLayerChanged);
			this.app.LayerAdded -= new LayerEventHandler(this.App_LayerAdded);
			this.app.LayerChanged -= new LayerChangedEventHandler(this.App_LayerChanged);
			this.app.LayerDeleting -= new LayerDeletingEventHandler(this.App_LayerDeleting);

			// Drops any rubber-band shapes left by this command so the next command does not start
			// from them.
			this.ClearRubberBand();
		}

		/// <summary>
		/// Any change to shape settings, drawings or layers makes the cached rubber-band shapes
		/// stale, so each of these handlers only clears them.
		/// </summary>
		private void App_ShapeSettingsChanged(object sender, ShapeSettingsEventArgs e)
		{
			this.ClearRubberBand();
		}

		private void App_CurrentLayerChanged(object sender, CurrentLayerChangedEventArgs e)
		{
			this.ClearRubberBand();
		}

		private void App_CurrentDrawingChanged(object sender, CurrentDrawingChangedEventArgs e)
		{
			this.ClearRubberBand();
		}

		private void App_LayerAdded(object sender, LayerEventArgs e)
		{
			this.ClearRubberBand();
		}

		private void App_LayerChanged(object sender, LayerChangedEventArgs e)
		{
			ClearRubberBand();
		}

		private void App_LayerDeleting(object sender, LayerDeletingEventArgs e)
		{
			ClearRubberBand();
		}

		/// <summary>
		/// Each shape list is cleared and then set to null. Its count list is cleared only inside
		/// the same branch, so a shape list and its counts are reset together. The option list has
		/// no count list.
		/// </summary>
		private void ClearRubberBand()
		{
			if(this.rubberBandShapes != null)
			{
				this.rubberBandShapes.Clear();
				this.rubberBandShapes = null;
				this.rubberBandShapesCountList.Clear();
			}
			if(this.rubberBandOptionShapes != null)
			{
				this.rubberBandOptionShapes.Clear();
				this.rubberBandOptionShapes = null;
			}
			if(this.rubberBandTable1Shapes != null)
			{
				this.rubberBandTable1Shapes.Clear();
				this.rubberBandTable1Shapes = null;
				this.rubberBandTable1ShapesCountList.Clear();
			}
			if(this.rubberBandTable2Shapes != null)
			{
				this.rubberBandTable2Shapes.Clear();
				this.rubberBandTable2Shapes = null;
				this.rubberBandTable2ShapesCountList.Clear();
			}
		}

		/// <summary>
		/// flg is applied to every input except locationHeightTextBox2, which is always enabled.
		/// </summary>
		private void ControlsEnabled(bool flg, Command.Command command)
		{
			locationHeightTextBox.Enabled = flg;
			latitudeTextBox.Enabled = flg;
			seasonComboBox.Enabled = flg;
			// The free season text box is usable only while the season list is on index 3, and
			// never while a command runs.
			if (seasonComboBox.SelectedIndex == 3)
				anySeasonTextBox.Enabled = flg;
			else
				anySeasonTextBox.Enabled = false;

			timeRangeComboBox.Enabled = flg;

			locationHeightTextBox2.Enabled = true;
		}

		private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Switching tabs cancels whatever command is running.
			this.app.CommandManager.CancelCurrentCommand();
		}

		/// <summary>
		/// Only the success flag of GetShadowBaseData matters here; the parsed values are thrown
		/// away.
		/// </summary>
		private bool EditControlChk()
		{
			double latitude;
			double solarDeclination;
			double locationHeight;

			return GetShadowBaseData(out latitude, out solarDeclination, out locationHeight);
		}

		/// <summary>
		/// Index 3 lets the user type a value. Other indexes write a fixed value and lock the box:
		/// 0 gives -23.45, 2 gives 23.45, and any other index, such as 1, gives 0.
		/// </summary>
		private void SeasonComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (seasonComboBox.SelectedIndex == 3)
			{
				anySeasonTextBox.Enabled = true;
				return;
			}
			string text = "0";
			if (seasonComboBox.SelectedIndex == 0)
			{ //冬至
				text = "-23.45";
			}
			else if (seasonComboBox.SelectedIndex == 2)
			{ //夏至
				text = "23.45";
			}
			anySeasonTextBox.Text = text;
			anySeasonTextBox.Enabled = false;
		}

		// 描画情報を探索するための図面IDを取得する
		private List<int> GetSearchDrawingIDList(Document doc)
		{
			// The IDs come from the active tab view, not from doc. A non-drawing view gives an
			// empty list.
			List<int> drawingIDList = new List<int>();
			// アクティブなタブのビューを取得
			UI.DrawingView dv = this.app.ActiveTabView as UI.DrawingView;
			if (dv != null)
			{
				// アクティブな図面を取得
				Drawing drawing = dv.Drawing;
				// A Part view searches only itself.
				if (drawing is Part)
				{
					drawingIDList.Add(drawing.ID);
				}
				else if (drawing is Paper)
				{
					// A Paper view searches each drawing placed by its layouts that is current or
					// visible. Each ID is added once, even when several layouts show the same
					// drawing.
					LayoutCollection layouts = drawing.Layouts;
					for (int i = 0; i < layouts.Count; i++)
					{
						Drawing ds = layouts[i].Drawing;
						int id = ds.ID;
						if (ds.IsCurrent || ds.Visible)
						{
							if (!drawingIDList.Contains(id))
							{
								drawingIDList.Add(id);
							}
						}
					}
				}
			}
			return drawingIDList;
		}

		// 真北方向の角度取得（線上に文字が一つのみ存在するものが対象）
		private int DueNorthSearch(Document doc, out double dueNorthDeg)
		{
			// Returns 1 when exactly one true-north text parses, -1 as soon as a second one
			// parses, and 0 when none does. On 1, dueNorthDeg holds the parsed angle; on 0 it
			// stays 0.
			dueNorthDeg = 0;

			int count = 0;

			List<int> drawingIDList = GetSearchDrawingIDList(doc);

			// 図面：すべて
			DrawingCollection ds = doc.Drawings;
			// 図面
			for (int i = 0; i < ds.Count; i++)
			{
				Drawing d = ds[i];
				if (drawingIDList.Contains(d.ID))
				{
					// 文字
					Shape shape = null;
					// GetNextShape(null) starts the walk, and each call advances from the shape it
					// was given until it returns null.
					while ((shape = d.Shapes.GetNextShape(shape)) != null)
					{
						// 図形が存在しないレイヤの場合は対象外
						if (shape.Layer.IsEmpty)
							continue;

						// A text counts only if one of its attributes matches the configured name
						// and the true-north value.
						if (shape is TextShape && AttributeSearch(shape, this.attributesName, this.attributesValueDueNorth))
						{
							string text = ((TextShape) shape).Text;

							// 角度取得
							try
							{
								// If the text cannot be read as degrees-minutes-seconds, the
								// exception is swallowed and the text is not counted.
								dueNorthDeg = this.app.NumericTextConverter.DmsTextToDegree(text);
							}
							catch (System.Exception)
							{
								continue;
							}

							count++;
							// Stops at the second hit, so with two candidates the result is -1 and
							// dueNorthDeg holds the second angle parsed.
							if (count > 1)
							{
								return -1;
							}
						}												
					}
				}
			}
			if (count == 1)
			{ 
				return 1;
			}

			return 0;
		}

		// 属性確認
		private bool AttributeSearch(Shape shape, string searchName, string searchValue)
		{
			// A linear scan; true needs one attribute whose name and value both match exactly. A
			// shape with no attributes gives false.
			for(int i=0; i<shape.Attributes.Count; i++)
			{
				if (shape.Attributes[i].Name == searchName && shape.Attributes[i].Value == searchValue)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Preview for the height and true-north commands. It builds the same label shapes that
		/// CommandHeightSetDueNorth_ParameterChanged adds, but only as rubber-band shapes. An invalid line, layer
		/// or height text shows no preview and no message.
		/// </summary>
		private void CommandHeightSetDueNorth_MouseMove(object sender, Command.CommandMouseMoveEventArgs e)
		{
			// Uses temporary parameter items, which hold the in-progress pick during mouse
			// movement. The committed handler below reads GetParameterItemByID for the same shape
			// instead.
			Command.Command command = (Command.Command) sender;
			// 線選択 取得
			Command.ShapeParameterItem separam = (Command.ShapeParameterItem) command.GetTemporaryParameterItemByID(this.selectShapeParameterId);
			// Every invalid state just returns, so the preview simply disappears instead of
			// showing a message.
			if (separam == null)
				return;
			if (separam.IsEmpty)
				return;
			// 図形
			Shape shape = separam.Shape.Shape;
			// 型 確認
			if (!(shape is LineShape))
				return;

			// レイヤ確認
			if (!shape.Layer.IsCurrent)
				return;

			// ドキュメント
			Document doc = this.app.ActiveDocument;
			// レイアウト
			Layout layout = doc.CurrentLayout;

			// 線始点
			Geo.Point2d lineStartPoint = ((LineShape) shape).StartPoint;
			// 線終点
			Geo.Point2d lineEndPoint = ((LineShape) shape).EndPoint;

			// ピック点
			Geo.Point2d pickPoint = separam.PickPoint;
			// The pick point is in world coordinates while the line's endpoints are compared as
			// local, so it is converted before measuring distances.
			Geo.Point2d pickPointLocal = layout.TransformPointWorldToLocal(pickPoint);

			// 線始点、線終点のピック点からの距離を取得
			double StartPointToPickPointDistance = this.app.Geometry.GetDistance(lineStartPoint, pickPointLocal);
			double EndPointToPickPointDistance = this.app.Geometry.GetDistance(lineEndPoint, pickPointLocal);

			Geo.Point2d drawTextPoint = lineStartPoint;
			Geo.Point2d angleDirectionPoint = lineEndPoint;

			// ピック点に近い方の座標を描画開始点、遠い方を描き文字角度決定用方向点に設定
			if (StartPointToPickPointDistance < EndPointToPickPointDistance)
			{
				drawTextPoint = lineStartPoint;
				angleDirectionPoint = lineEndPoint;
			}
			else
			{
				drawTextPoint = lineEndPoint;
				angleDirectionPoint = lineStartPoint;
			}

			// 2点からの角度を取得
			double angle = this.Get2PointsAngle(drawTextPoint, angleDirectionPoint);

			string text = "";

			if (command.UniqueName == this.ShadowDrawingHeightSetCommandName)
			{
				angle = this.Get2PointsAngle(drawTextPoint, angleDirectionPoint);
				text = heightTextBox.Text.ToString();

				if (this.CheckHeightText(text) == false)
				{
					return;
				}
			}
			else if (command.UniqueName == this.ShadowDrawingDueNorthCommandName)
			{
				// The angle is measured from the far end back to the anchor and turned by -90 to
				// give the true-north value. The two checks fold a result that is at most one turn
				// out of range into (-180, 180]: for example -100 becomes -190 and then 170, while
				// 60 becomes -30 and stays.
				var dueNorthAngle = this.Get2PointsAngle(angleDirectionPoint, drawTextPoint);
				dueNorthAngle -= 90.00;
				if (dueNorthAngle <= -180.00)
				{
					dueNorthAngle += 360.00;
				}
				else if (dueNorthAngle > 180.00)
				{
					dueNorthAngle -= 360.00;
				}

				// For true north, a missing or empty angle-type list ends the preview. Index 0
				// formats the angle as degrees-minutes-seconds; any other index formats it as
				// decimal degrees.
				Command.ListParameterItem angleTypePar = (Command.ListParameterItem) command.GetTemporaryParameterItemByID(this.angleTypeListParameterId);
				if (angleTypePar == null)
					return;
				if (angleTypePar.IsEmpty)
					return;

				if (angleTypePar.SelectedIndex == 0)
				{
					// 度分秒
					text = this.DegreeToDmsString(dueNorthAngle, 4);
				}
				else
				{
					// 度
					text = this.DegreeToString(dueNorthAngle, 6, true);
				}
			}

			// Shapes are only collected here, never added to the drawing; DrawShapeRubberBand
			// shows them as a transient preview.
			ArrayList aryShapes = new ArrayList();

			// 文字
			double fontHeight = this.GetTextFontHeight();

			TextShape textShape = app.ShapeFactory.CreateText(text, drawTextPoint, angle);
			// The document's text settings are copied first, so the orientation, height, alignment
			// and color set after them take precedence.
			doc.TextSettings.CopyToShape(textShape);
			textShape.DirectionVertical = false; // 縦書き → 横書き
			textShape.FontHeight = fontHeight;
			textShape.Alignment = Alignment.MiddleLeft;
			textShape.ColorNumber = customSettings.dueNorthTextColorNo;
			aryShapes.Add(textShape);

			if (command.UniqueName == this.ShadowDrawingDueNorthCommandName)
			{
				// The second label's anchor is moved half a font height along -X and then rotated
				// with the line angle, so it sits just behind the anchor along the line. It is
				// drawn at angle + 90, across the line.
				Geo.Point2d point1 = drawTextPoint;
				point1.X = point1.X - textShape.FontHeight * 0.5;
				point1 = this.app.Geometry.RotatePoint(point1, drawTextPoint, angle);
				TextShape textShape2 = app.ShapeFactory.CreateText("真北", point1, angle + 90);
				textShape2.DirectionVertical = false; // 縦書き → 横書き
				textShape2.FontHeight = fontHeight;
				textShape2.Alignment = Alignment.BottomLeft;
				textShape2.ColorNumber = customSettings.dueNorthTextColorNo;
				aryShapes.Add(textShape2);
			}

			try
			{
				command.DrawShapeRubberBand((Shape[]) aryShapes.ToArray(typeof(Shape)));
			}
			catch
			{
				throw;
			}
		}
		/// <summary>
		/// Commits the label that the preview showed. A wrong shape type or a non-current layer
		/// shows a message and sets CommandRunning. A bad height sets TemporaryParameter. A missing
		/// angle-type list returns without setting a state.
		/// </summary>
		private void CommandHeightSetDueNorth_ParameterChanged(object sender, Command.CommandParameterChangedEventArgs e)
		{
			Command.Command command = (Command.Command) sender;
			// 線選択 取得
			Command.ShapeParameterItem separam = (Command.ShapeParameterItem) command.GetParameterItemByID(this.selectShapeParameterId);
			if (separam == null)
				return;
			if (separam.IsEmpty)
				return;
			// 図形
			Shape shape = separam.Shape.Shape;
			// 型 確認
			if (!(shape is LineShape))
			{
				MessageBox.Show("線図形を選んでください。連続線の場合は線に分解してください。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				e.CommandState = Command.CommandState.CommandRunning;
				return;
			}

			// レイヤ確認
			if (!shape.Layer.IsCurrent)
			{
				MessageBox.Show("カレントレイヤの線図形を選んでください。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				e.CommandState = Command.CommandState.CommandRunning;

				return;
			}

			// ドキュメント
			Document doc = this.app.ActiveDocument;
			// レイアウト
			Layout layout = doc.CurrentLayout;

			// 線始点
			Geo.Point2d lineStartPoint = ((LineShape) shape).StartPoint;
			// 線終点
			Geo.Point2d lineEndPoint = ((LineShape) shape).EndPoint;

			// ピック点
			Geo.Point2d pickPoint = separam.PickPoint;
			Geo.Point2d pickPointLocal = layout.TransformPointWorldToLocal(pickPoint);

			// 線始点、線終点のピック点からの距離を取得
			double StartPointToPickPointDistance = this.app.Geometry.GetDistance(lineStartPoint, pickPointLocal);
			double EndPointToPickPointDistance = this.app.Geometry.GetDistance(lineEndPoint, pickPointLocal);

			Geo.Point2d drawTextPoint = lineStartPoint;
			Geo.Point2d angleDirectionPoint = lineEndPoint;

			// ピック点に近い方の座標を描画開始点、遠い方を描き文字角度決定用方向点に設定
			if (StartPointToPickPointDistance < EndPointToPickPointDistance)
			{
				drawTextPoint = lineStartPoint;
				angleDirectionPoint = lineEndPoint;
			}
			else
			{
				drawTextPoint = lineEndPoint;
				angleDirectionPoint = lineStartPoint;
			}

			// 2点からの角度を取得
			double angle = this.Get2PointsAngle(drawTextPoint, angleDirectionPoint);

			string text = "";
			string attributeValue = "";

			if (command.UniqueName == this.ShadowDrawingHeightSetCommandName)
			{
				angle = this.Get2PointsAngle(drawTextPoint, angleDirectionPoint);
				text = heightTextBox.Text.ToString();

				if (this.CheckHeightText(text) == false)
				{
					MessageBox.Show("高さに適切な数値文字を指定してください。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					e.CommandState = Command.CommandState.TemporaryParameter;
					return;
				}
				// The attribute value tags the new text by kind, so a later run of the same
				// command can find and delete it.
				attributeValue = this.attributesValueZ;
			}
			else if (command.UniqueName == this.ShadowDrawingDueNorthCommandName)
			{
				var dueNorthAngle = this.Get2PointsAngle(angleDirectionPoint, drawTextPoint);
				dueNorthAngle -= 90.00;
				if (dueNorthAngle <= -180.00)
				{
					dueNorthAngle += 360.00;
				}
				else if (dueNorthAngle > 180.00)
				{
					dueNorthAngle -= 360.00;
				}

				Command.ListParameterItem angleTypePar = (Command.ListParameterItem) command.GetTemporaryParameterItemByID(this.angleTypeListParameterId);
				if (angleTypePar == null)
					return;
				if (angleTypePar.IsEmpty)
					return;

				if (angleTypePar.SelectedIndex == 0)
				{
					// 度分秒
					text = this.DegreeToDmsString(dueNorthAngle, 4);
				}
				else
				{
					// 度
					text = this.DegreeToString(dueNorthAngle, 6, true);
				}

				attributeValue = this.attributesValueDueNorth;
			}

			// 処理開始 ________________________ アンドゥ単位 設定
			doc.UndoManager.BeginUndoUnit();
			
			// 既存の描き文字削除
			DrawingCollection drawings = doc.Drawings;
			for (int i = 0; i < drawings.Count; i++)
			{
				// 操作対象とする図面のみ処理する
				Drawing drawing = drawings[i];
				// Only drawings that are current or editable are searched for old labels.
				if (drawing.IsCurrent || drawing.Editable)
				{
					Shape s = null;
					ArrayList deleteList = new ArrayList();
					while ((s = drawing.Shapes.GetNextShape(s)) != null)
					{
						// 図形が存在しないレイヤの場合は対象外
						if (s.Layer.IsEmpty)
							continue;

						// 文字
						if (s is TextShape)
						{
							if (command.UniqueName == this.ShadowDrawingDueNorthCommandName)
							{
								// 真北方向を描くとき、カレントレイヤ上、追加先レイヤ上チェック
								if (!s.Layer.IsCurrent && !s.Layer.Editable)
									continue;
							}
							else
							{
								// カレントレイヤチェック
								if (!s.Layer.IsCurrent)
									continue;
							}

							// 文字オブジェクト + 属性あり？ + バリュー一致
							if (AttributeSearch(s, this.attributesName, attributeValue))
							{
								// 真北の場合はそのまま削除リストへ追加
								if (command.UniqueName == this.ShadowDrawingDueNorthCommandName)
								{
									// Every matching true-north text goes, which removes both the
									// value label and its second label.
									deleteList.Add(s);
								}
								else
								{
									// 高さ設定の場合は座標チェックも合わせて行う
									TextShape textShape = (TextShape) s;

									// A height label is replaced only when it sits at the new
									// anchor point, and the scan of that drawing stops after the
									// first such match.
									if (this.IsPointEquals(textShape.Point, drawTextPoint))
									{
										deleteList.Add(s);
										break;
									}
								}
							}
						}
					}

					// 削除開始
					foreach (Shape ds in deleteList)
					{
						drawing.Shapes.Remove(ds);
					}
				}
			}

			// カレント図面
			Drawing currentDrawing = doc.CurrentDrawing;

			// 文字
			double fontHeight = this.GetTextFontHeight();

			// New labels always go into the current drawing, even when old ones were removed from
			// other editable drawings.
			TextShape drawTextShape = currentDrawing.Shapes.AddText(text, drawTextPoint, angle);
			drawTextShape.Alignment = Alignment.MiddleLeft;
			drawTextShape.FontHeight = fontHeight;
			drawTextShape.ColorNumber = this.customSettings.dueNorthTextColorNo;
			// Both labels carry the same attribute, which the delete pass above and DueNorthSearch
			// look for.
			drawTextShape.Attributes.Add(this.attributesName, attributeValue);

			if (command.UniqueName == this.ShadowDrawingDueNorthCommandName)
			{
				Geo.Point2d point1 = drawTextPoint;
				point1.X = point1.X - drawTextShape.FontHeight * 0.5;
				point1 = this.app.Geometry.RotatePoint(point1, drawTextPoint, angle);

				// 文字
				TextShape drawTextShape2 = currentDrawing.Shapes.AddText("真北", point1, angle + 90);
				drawTextShape2.FontHeight = fontHeight;
				drawTextShape2.Alignment = Alignment.BottomLeft;
				drawTextShape2.ColorNumber = customSettings.dueNorthTextColorNo;
				drawTextShape2.Attributes.Add(this.attributesName, attributeValue);
			}

			// 処理終了 ________________________ アンドゥ単位 終了
			doc.UndoManager.EndUndoUnit();

			// Height setting finishes the command after one placement; true north returns to
			// TemporaryParameter.
			if (command.UniqueName == this.ShadowDrawingHeightSetCommandName)
			{
				e.CommandState = Command.CommandState.CommandFinished;
			}
			else
			{
				e.CommandState = Command.CommandState.TemporaryParameter;
			}
		}
		/// <summary>
		/// Accepts one number or two numbers separated by a comma, each parsed with
		/// double.TryParse. For example, "3.5" and "3,4" pass; "3,4,5" and "3,a" fail.
		/// </summary>
		private bool CheckHeightText(string heightText)
		{
			// カンマで分けれるかまず試す
			const char comma = ',';
			string[] heightTextParts = heightText.Split(comma);

			if (heightTextParts.Length > 2)
			{
				return false;
			}

			for (int ii = 0; ii < heightTextParts.Length; ii++)
			{
				// パースできなければダメ
				double test;
				// TrimStart with an empty character array removes leading white space.
				if (double.TryParse(heightTextParts[ii].TrimStart(new char[] { }), out test) == false)
				{
					return false;
				}
			}

			return true;
		}
		private void CommandShadowDrawing_ParameterChanged(object sender, Command.CommandParameterChangedEventArgs e)
		{
			Command.Command command = (Command.Command) sender;
			// 実時刻 取得
			Command.DoubleParameterItem solarTimeParam = (Command.DoubleParameterItem) command.GetParameterItemByID(this.solarTimeId);
			if (solarTimeParam == null)
				return;
			if (solarTimeParam.IsEmpty)
				return;
			// The allowed range depends on the command: 8.0 to 16.0 for one time command and 1.0
			// to 8.0 for the other. An out-of-range value shows a message and returns without
			// changing the command state.
			double solarTime = solarTimeParam.Value;
			if (command.UniqueName == this.ShadowDrawingSpecifyTimeCommandName)
			{
				if (solarTime < 8.0 || solarTime > 16.0)
				{
					MessageBox.Show("8.0～16.0の間で指定してください。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
			}
			else if (command.UniqueName == this.ShadowDrawingSpecifyTimeBCommandName)
			{
				if (solarTime < 1.0 || solarTime > 8.0)
				{
					MessageBox.Show("1.0～8.0の間で指定してください。", AddInProgramName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
			}
			else
			{
				return;
			}
			if (command.UniqueName == this.ShadowDrawingSpecifyTimeCommandName)
			{
				// The first command passes the value through unchanged. The second multiplies it
				// by 60 and passes a float, so 2.5 becomes 150.
				this.ShadowDrawing(ShadowDrawingType.SpecifyTime, solarTime);
			}
			else if (command.UniqueName == this.ShadowDrawingSpecifyTimeBCommandName)
			{
				// 描画へ
				this.DrawShadowDrawing((float) (solarTime * 60.0));
			}

			// After drawing, the command stays running and waits for another time value.
			e.CommandState = Command.CommandState.TemporaryParameter;
		}
	}
}
