/*
 * Registers the add-in's CAD commands, keeps the dock panel's option controls enabled or disabled
 * to match their check boxes, and handles the panel's buttons. On load, the stored settings are
 * read (or defaults are used) and applied to the controls. Each named command is then registered
 * with its input parameters and shared Begin/End handlers. Most buttons start one of those
 * commands by the same unique name or draw directly. The `app`, `customSettings` and
 * `addInSettings` fields are shared state, and `addInSettings` must be loaded before
 * `AddParameters` runs because one command's default choice is read from it.
 */
using ZalmeRex;  // dll(FormガラKeep）のNameSpaceです
using RootPro.RootProCAD;
using RootPro.RootProCAD.Command;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace ZalmeRex // 過去の履歴があるのでデフォルトのNameSpaceとを変更しています
{
    public partial class DockingBarUserControl : UserControl
    {
        private void DockingBarUserControl_Load(object sender, EventArgs e)
        {
            // カスタム設定値の読込み
            if (!LoadCustomSettings(out customSettings)) customSettings = new CustomSettings();
            // アドイン設定値の読込み
            if (!LoadAddInSettings(out addInSettings)) addInSettings = new AddInSettings();
            // タブコントロールのコントロールをオーナードローに設定
            tabControl1.DrawMode = TabDrawMode.OwnerDrawFixed;

            // アドイン設定値をコントロールに反映
            SetAddInSettings(addInSettings);

            // Each of the fourteen registrations follows the same pattern: `AddCommand` with a
            // unique name and a display label, then `AddParameters` builds the inputs keyed on
            // that name, then the shared Begin/End handlers are attached. The same unique names
            // are used by the button handlers' `ExecuteCommand` calls and by `RemoveAppCommand`,
            // so a new command has to be added in all of these places.
            Command command = app.CommandManager.AddCommand(ShadowDrawingHeightSetCommandName, "高さ");
            AddParameters(command);
            command.Begin += Command_Begin;
            command.End += Command_End;
            command = app.CommandManager.AddCommand(ShadowDrawingDueNorthCommandName, "真北");
            AddParameters(command);
            command.Begin += Command_Begin;
            command.End += Command_End;
            command = app.CommandManager.AddCommand(ShadowDrawingSpecifyTimeCommandName, "時間指定");
            AddParameters(command);
            command.Begin += Command_Begin;
            command.End += Command_End;
            command = app.CommandManager.AddCommand(ShadowDrawingShadowMagnificationTableCommandName, "影倍率表");
            AddParameters(command);
            command.Begin += Command_Begin;
            command.End += Command_End;
            command = app.CommandManager.AddCommand(ShadowDrawingShadowLengthTableCommandName, "日影長さ表");
            AddParameters(command);
            command.Begin += Command_Begin;
            command.End += Command_End;
            command = app.CommandManager.AddCommand(ShadowDrawingAzimuthMagnificationDrawingCommandName, "方位角倍率図");
            AddParameters(command);
            command.Begin += Command_Begin;
            command.End += Command_End;
            command = app.CommandManager.AddCommand(ShadowDrawingSettingsOutputCommandName, "設定内容");
            AddParameters(command);
            command.Begin += Command_Begin;
            command.End += Command_End;
            command = app.CommandManager.AddCommand(ShadowDrawingDrawRangeCommandName, "範囲を指定");
            AddParameters(command);
            command.Begin += Command_Begin;
            command.End += Command_End;
            // This command uses the same `solarTimeId` parameter as the specify-time command. Its
            // valid range differs, as the description set in `AddParameters` shows.
            command = app.CommandManager.AddCommand(ShadowDrawingSpecifyTimeBCommandName, "指定時間(等時間日影図)");
            AddParameters(command);
            command.Begin += Command_Begin;
            command.End += Command_End;
            command = app.CommandManager.AddCommand(ShadowDrawingPitchCommandName, "ピッチ情報を配置");
            AddParameters(command);
            command.Begin += Command_Begin;
            command.End += Command_End;
            command = app.CommandManager.AddCommand(ShadowDrawingMarkDotCommandName, "点指定");
            AddParameters(command);
            command.Begin += Command_Begin;
            command.End += Command_End;
            command = app.CommandManager.AddCommand(ShadowDrawingLocateComputationCommandName, "計算して結果を配置");
            AddParameters(command);
            command.Begin += Command_Begin;
            command.End += Command_End;
            command = app.CommandManager.AddCommand(ShadowDrawingSkyMapCommandName, "天空図作成");
            AddParameters(command);
            command.Begin += Command_Begin;
            command.End += Command_End;
            command = app.CommandManager.AddCommand(ShadowDrawingSkyRateCompCalcCommandName, "天空率の比較");
            AddParameters(command);
            command.Begin += Command_Begin;
            command.End += Command_End;

            // This call comes last so the Enabled states are computed from the check box values
            // that `SetAddInSettings` has just put on the controls.
            UpdateControlState();
        }

        private void DockingBarUserControl_Disposed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Removes, by unique name, the same fourteen commands that the Load handler registered.
        /// </summary>
        private void RemoveAppCommand()     // コマンド削除
        {
            app.CommandManager.RemoveCommand(ShadowDrawingHeightSetCommandName);
            app.CommandManager.RemoveCommand(ShadowDrawingDueNorthCommandName);
            app.CommandManager.RemoveCommand(ShadowDrawingSpecifyTimeCommandName);
            app.CommandManager.RemoveCommand(ShadowDrawingShadowMagnificationTableCommandName);
            app.CommandManager.RemoveCommand(ShadowDrawingShadowLengthTableCommandName);
            app.CommandManager.RemoveCommand(ShadowDrawingAzimuthMagnificationDrawingCommandName);
            app.CommandManager.RemoveCommand(ShadowDrawingSettingsOutputCommandName);
            app.CommandManager.RemoveCommand(ShadowDrawingDrawRangeCommandName);
            app.CommandManager.RemoveCommand(ShadowDrawingSpecifyTimeBCommandName);
            app.CommandManager.RemoveCommand(ShadowDrawingPitchCommandName);
            app.CommandManager.RemoveCommand(ShadowDrawingMarkDotCommandName);
            app.CommandManager.RemoveCommand(ShadowDrawingLocateComputationCommandName);
            app.CommandManager.RemoveCommand(ShadowDrawingSkyMapCommandName);
            app.CommandManager.RemoveCommand(ShadowDrawingSkyRateCompCalcCommandName);
        }

        /// <summary>
        /// Changes only `Enabled`, never `Checked`, so a control keeps its tick while disabled.
        /// Calling this again later restores the nested states from those kept values. The
        /// sampling-point group is decided independently of the rest. The drawing options form a
        /// three-level hierarchy: the sky-rate-only box, then the triclinic-triangle box, then the
        /// solar-trajectory box.
        /// </summary>
        private void UpdateControlState()
        {
            // コントロールの状態更新
            if (samplingPointNumberCheckBox.Checked)
            {
                samplingPointNumberUpDown.Enabled = true;
                drawSamplingPointNumberCheckBox.Enabled = true;
            }
            else
            {
                samplingPointNumberUpDown.Enabled = false;
                drawSamplingPointNumberCheckBox.Enabled = false;
            }
            // When sky rate only is not selected, the drawing options are available, and the
            // nested boxes below decide which of them are enabled.
            if (!onlySkyRateCheckBox.Checked)
            {
                hatchComboBox.Enabled = true;
                scaleComboBox.Enabled = true;
                triclinicTriangleCheckBox.Enabled = true;
                // The triclinic-triangle options and the solar-trajectory options are never
                // enabled together. The triclinic box enables the angle, point-number and table
                // options, and it disables the whole solar-trajectory group.
                if (triclinicTriangleCheckBox.Checked)
                {
                    triclinicTriangleCheckBox.Enabled = true;
                    maxSeparateAngleComboBox.Enabled = true;
                    drawAllPointNumberCheckBox.Enabled = true;
                    quadratureTableCheckBox.Enabled = true;
                    positionTableCheckBox.Enabled = true;
                    solarTrajectoryCheckBox.Enabled = false;
                    solarTrajectoryInterval10MinutesCheckBox.Enabled = false;
                    seasonsCheckBox.Enabled = false;
                    directCorrectionCheckBox.Enabled = false;
                }
                else
                {
                    maxSeparateAngleComboBox.Enabled = false;
                    drawAllPointNumberCheckBox.Enabled = false;
                    quadratureTableCheckBox.Enabled = false;
                    positionTableCheckBox.Enabled = false;
                    solarTrajectoryCheckBox.Enabled = true;
                    // Example: sky-rate-only unticked, triclinic unticked and solar trajectory
                    // ticked enables the 10-minute interval, seasons and direct correction boxes.
                    // The angle, all-point-number and table controls stay disabled.
                    if (solarTrajectoryCheckBox.Checked)
                    {
                        solarTrajectoryInterval10MinutesCheckBox.Enabled = true;
                        seasonsCheckBox.Enabled = true;
                        directCorrectionCheckBox.Enabled = true;
                    }
                    else
                    {
                        solarTrajectoryInterval10MinutesCheckBox.Enabled = false;
                        seasonsCheckBox.Enabled = false;
                        directCorrectionCheckBox.Enabled = false;
                    }
                }
                circularProjectionAreaCheckBox.Enabled = true;
                skyRateCheckBox.Enabled = true;
            }
            else
            {
                // Sky rate only disables every drawing option, whatever the triclinic and
                // solar-trajectory boxes hold. The sampling-point controls are still governed by
                // the first branch.
                hatchComboBox.Enabled = false;
                scaleComboBox.Enabled = false;
                triclinicTriangleCheckBox.Enabled = false;
                maxSeparateAngleComboBox.Enabled = false;
                drawAllPointNumberCheckBox.Enabled = false;
                quadratureTableCheckBox.Enabled = false;
                positionTableCheckBox.Enabled = false;
                solarTrajectoryCheckBox.Enabled = false;
                solarTrajectoryInterval10MinutesCheckBox.Enabled = false;
                seasonsCheckBox.Enabled = false;
                directCorrectionCheckBox.Enabled = false;
                circularProjectionAreaCheckBox.Enabled = false;
                skyRateCheckBox.Enabled = false;
            }
        }

        #region 高さ

        /// <summary>
        /// Starts the registered height command by its unique name. Unlike several other handlers,
        /// it does not cancel the current command first.
        /// </summary>
        private void HeightSetButton_Click(object sender, EventArgs e)
        {
            app.CommandManager.ExecuteCommand(ShadowDrawingHeightSetCommandName);
        }

        #endregion



        #region 真北

        private void DueNorthButton_Click(object sender, EventArgs e)
        {
            app.CommandManager.ExecuteCommand(ShadowDrawingDueNorthCommandName);
        }

        #endregion



        #region ヘルプ

        /// <summary>
        /// Both help documents are opened on every click. Tab index 0 activates the shadow-drawing
        /// help, and any other tab activates the sky-map help.
        /// </summary>
        private void HelpButton_Click(object sender, EventArgs e)
        {
            // Any running command is cancelled before documents are opened, so the document switch
            // does not happen in the middle of a command.
            app.CommandManager.CancelCurrentCommand();

            // `Path.GetDirectoryName` returns the folder without a trailing separator, so a
            // backslash is appended before the help file names are concatenated.
            string folderPath = Path.GetDirectoryName(app.AddInFullPath) + @"\";

            string objectFileName = folderPath + shadowDrawingHelpFileName;
            string objectFileName2 = folderPath + skyMapHelpFileName;

            DocumentCollection dc = app.Documents;
            Document document = dc.Open(objectFileName, true);
            Document document2 = dc.Open(objectFileName2, true);
            if (tabControl1.SelectedIndex == 0)
            {
                document.Activate();
            }
            else
            {
                document2.Activate();
            }

        }

        #endregion



        #region 立体図を表示

        /// <summary>
        /// One handler serves two buttons and tells them apart by the sender's control name. Each
        /// button uses its own with-base-shape check box and height text box. If the name matches
        /// neither, an unattached empty `TextBox` and `withBaseShape = false` are used.
        /// </summary>
        private void SpaceViewButton_Click(object sender, EventArgs e)
        {
            app.CommandManager.CancelCurrentCommand();

            string thisName = ((Button)sender).Name;
            bool withBaseShape = false;
            TextBox thisHeightTextBox = new TextBox();

            if (thisName == nameof(spaceViewButton))
            {
                withBaseShape = withBaseShapeCheckBox.Checked;
                thisHeightTextBox = locationHeightTextBox;
            }
            else if (thisName == nameof(spaceViewButton2))
            {
                withBaseShape = withBaseShapeCheckBox2.Checked;
                thisHeightTextBox = locationHeightTextBox2;
            }

            // 図形データ
            List<System.Windows.Media.Media3D.Point3D[]> baseLines = new List<System.Windows.Media.Media3D.Point3D[]>();
            // `GetBase3DLines` fills `baseLines` with two-point segments using the chosen height
            // box. If it returns false, nothing is shown.
            if (!GetBase3DLines(baseLines, thisHeightTextBox)) return;

            // バウンディングボックスからスケーリング
            BndBox3D bndBox3D = null;

            // The first segment's start point seeds the box, and then both endpoints of every
            // segment are added. Each array is read as exactly two points, `p[0]` and `p[1]`.
            foreach (var p in baseLines)
            {
                if (bndBox3D == null) bndBox3D = new BndBox3D(p[0]);
                bndBox3D.Add(p[0]);
                bndBox3D.Add(p[1]);
            }

            double diagonalLength = bndBox3D.GetDiagonalLength();
            // A diagonal at or below the precision tolerance means the shapes have no usable
            // extent. Returning here avoids a near-zero divisor in `zoomScale`.
            if (diagonalLength <= RcPrecisionConfusion) return;

            // The scaled drawing's diagonal becomes 1.5 units, or 0.8 when the zero-height frame
            // is also drawn. Example: a diagonal of 50 gives a `zoomScale` of 0.03, or 0.016 with
            // the base shape.
            double objectScale = 1.5;
            if (withBaseShape) objectScale = 0.8;

            // 境界矩形に合わせて縮尺をかける値を求める
            double zoomScale = objectScale / diagonalLength;

            // 描画の中心座標を求める
            System.Windows.Media.Media3D.Point3D center = bndBox3D.GetBoundingBoxCenterPoint();

            // 図面中心を原点にして外側枠に収まるように図形を変形させる
            foreach (var p in baseLines)
            {
                // Only X and Y are shifted to the center, while Z is only scaled, so heights stay
                // measured from zero. `Point3D` is a struct, but array elements are variables, so
                // these compound assignments change the stored points in place. Example: (110, 60,
                // 10) with center (100, 50, 5) and zoom 0.03 becomes (0.3, 0.3, 0.3).
                for (int i = 0; i < 2; ++i)
                {
                    p[i].X -= center.X;
                    p[i].Y -= center.Y;
                    p[i].X *= zoomScale;
                    p[i].Y *= zoomScale;
                    p[i].Z *= zoomScale;
                }
            }

            // 下地図枠の線の設置
            List<RC3DForm.RcLine> lines = new List<RC3DForm.RcLine>();
            foreach (var bl in baseLines)
            {
                // Each transformed segment becomes a black line of thickness 1.0 for the 3D form.
                lines.Add(new RC3DForm.RcLine(bl[0], bl[1], System.Windows.Media.Colors.Black, 1.0));
            }

            // 0m高の図枠の設置
            if (withBaseShape)
            {
                // The same `center` and `zoomScale` are passed on so the zero-height frame lines
                // are transformed like the base lines and stay aligned with them.
                AddZeroHeightLines(lines, center, zoomScale);
            }

            // The form is shown modally and disposed only after the user closes it. The add-in
            // path and the line list must be set before `ShowDialog`.
            RC3DForm.RC3DForm rc3dForm = new RC3DForm.RC3DForm();
            // アドイン dllのDir を伝える
            rc3dForm.AddInFullPath = app.AddInFullPath;
            // 立体データをformに伝える
            rc3dForm.Lines = lines;

            rc3dForm.ShowDialog();
            rc3dForm.Dispose();
        }

        #endregion



        #region 1/2/3時間ごと

        /// <summary>
        /// Cancels any running command and then draws directly through `ShadowDrawing`, not through
        /// a registered command. The half-hour button below differs only in the drawing type it
        /// passes.
        /// </summary>
        private void OneHourIntervalButton_Click(object sender, EventArgs e)
        {
            app.CommandManager.CancelCurrentCommand();

            ShadowDrawing(ShadowDrawingType.OneHourInterval, 12.0);
        }

        private void ThirtyMinutesIntervalButton_Click(object sender, EventArgs e)
        {
            app.CommandManager.CancelCurrentCommand();

            ShadowDrawing(ShadowDrawingType.ThirtyMinutesInterval, 12.0);
        }

        #endregion



        #region 時間指定(指定時間)

        /// <summary>
        /// Cancels the current command first so the specify-time command starts from a fresh state.
        /// </summary>
        private void SpecifyTimeButton_Click(object sender, EventArgs e)
        {
            app.CommandManager.CancelCurrentCommand();

            app.CommandManager.ExecuteCommand(ShadowDrawingSpecifyTimeCommandName);
        }

        #endregion



        #region 影倍率表

        /// <summary>
        /// If `EditControlChk` returns false, the handler stops and the command is not started. The
        /// shadow-length, azimuth and settings-output buttons use the same gate.
        /// </summary>
        private void ShadowMagnificationTableButton_Click(object sender, EventArgs e)
        {
            if (!EditControlChk()) return;

            app.CommandManager.ExecuteCommand(ShadowDrawingShadowMagnificationTableCommandName);
        }

        #endregion



        #region 日影図長さ表

        private void ShadowLengthTableButton_Click(object sender, EventArgs e)
        {
            if (!EditControlChk()) return;

            app.CommandManager.ExecuteCommand(ShadowDrawingShadowLengthTableCommandName);
        }

        #endregion



        #region 方位角倍率図

        /// <summary>
        /// Before the azimuth command is started, the active document must contain exactly one
        /// due-north marker.
        /// </summary>
        private void AzimuthMagnificationDrawingButton_Click(object sender, EventArgs e)
        {
            if (!EditControlChk()) return;

            Document document = app.ActiveDocument;

            int dueNorthResult;
            double dueNorthAngle;

            // Result codes: 1 continues, 0 reports that due north is not set, and -1 reports
            // several due-north markers. Any other value returns without a message. Only the code
            // is used here, not the returned angle.
            dueNorthResult = DueNorthSearch(document, out dueNorthAngle);

            if (dueNorthResult != 1)
            {
                if (dueNorthResult == 0)
                {
                    MessageBox.Show("真北が設定されていません。", AddInProgramName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (dueNorthResult == -1)
                {
                    MessageBox.Show("真北が図面中に複数あります。", AddInProgramName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }

            app.CommandManager.ExecuteCommand(ShadowDrawingAzimuthMagnificationDrawingCommandName);
        }

        #endregion



        #region 設定内容

        private void SettingsOutputButton_Click(object sender, EventArgs e)
        {
            if (!EditControlChk()) return;

            app.CommandManager.ExecuteCommand(ShadowDrawingSettingsOutputCommandName);
        }

        #endregion



        /// <summary>
        /// Adds the input parameters for a command, chosen by its unique name. A name that matches
        /// no branch gets no parameters. Each group is added first, and its item is then fetched by
        /// id with `command.GetParameterItemByID`. Because the lookup is per command, id constants
        /// such as `locatePointParameterId` are reused across commands. Each cast must match the
        /// `ParameterItemType` used when the group was added, or it throws `InvalidCastException`.
        /// </summary>
        private void AddParameters(RootPro.RootProCAD.Command.Command command)
        {
            if (command.UniqueName == ShadowDrawingHeightSetCommandName)
            {
                // 選択図形
                CommandParameterGroup group = command.ParameterGroups.Add(ParameterItemType.ShapeItem,
                    selectShapeParameterId, "図形");
                ShapeParameterItem item1 = (ShapeParameterItem)
                command.GetParameterItemByID(selectShapeParameterId);
                // The height command accepts both open and closed lines, while the due-north
                // command below accepts open lines only.
                item1.ShapeTypeFilter = ShapeTypeFilters.OpenLine | ShapeTypeFilters.CloseLine;
                item1.Description = "指定した線の端点に高さを表す文字を作成します。" +
                "用紙での文字の大きさには部分図レイアウトの逆スケールがかかります。";
            }
            else if (command.UniqueName == ShadowDrawingDueNorthCommandName)
            {
                // 角度の表記
                CommandParameterGroup group = command.ParameterGroups.Add(ParameterItemType.ListItem,
                    angleTypeListParameterId, "角度表記タイプ");
                ListParameterItem item = (ListParameterItem)
                command.GetParameterItemByID(angleTypeListParameterId);
                // Index 0 selects the first notation by default. `LocalMemory` save mode is
                // applied to the chosen value.
                item.Items = new string[] { "度分秒", "度" };
                item.SelectedIndex = 0;
                item.ValueSaveMode = ParameterValueSaveMode.LocalMemory;
                item.Description = "角度の表記タイプを選んでください。";

                // 選択図形
                group = command.ParameterGroups.Add(ParameterItemType.ShapeItem,
                    selectShapeParameterId, "図形");
                ShapeParameterItem item1 = (ShapeParameterItem)
                command.GetParameterItemByID(selectShapeParameterId);
                item1.ShapeTypeFilter = ShapeTypeFilters.OpenLine;  //線分のみに対応する
                item1.Description = "指定した線の端に北方向を指す文字を作成します。" +
                    "用紙での文字の大きさには部分図レイアウトの逆スケールがかかります。";
            }
            else if (command.UniqueName == ShadowDrawingSpecifyTimeCommandName)
            {
                // 日影図の時間
                CommandParameterGroup group = command.ParameterGroups.Add(ParameterItemType.DoubleRangeItem,
                    solarTimeId, "指定時間");
                // The 8.0 to 16.0 range appears only in the description text; this code sets no
                // limits on the item. Minutes are given as fractions of an hour, so 15:15 is
                // entered as 15.25.
                DoubleParameterItem item = (DoubleParameterItem)
                command.GetParameterItemByID(solarTimeId);
                item.Description = "日影図を作成したい時間(8.0 ～ 16.0 の間)を指定してください。" +
                    "分は小数値で入力します。例：15 時 15 分の場合は、15.25 と入力します。";
            }
            else if (command.UniqueName == ShadowDrawingShadowMagnificationTableCommandName)
            {
                // 配置点
                CommandParameterGroup group = command.ParameterGroups.Add(ParameterItemType.ScreenPointItem,
                    locatePointParameterId, "配置点");
                PointParameterItem item = (PointParameterItem)
                command.GetParameterItemByID(locatePointParameterId);
                item.Description = "表の左上の座標を指定してください。大きさや色は、RootPro CAD の一般図形や文字の既定値に従います。用紙での文字の大きさには部分図レイアウトの逆スケールがかかります。";
                // 例：文字の大きさは用紙上の高さが 2.5mm、
                // 部分図のスケールが 1/100 の場合、実寸法では 250mm となります。
            }
            else if (command.UniqueName == ShadowDrawingShadowLengthTableCommandName)
            {
                // 日影長さ計算用の高さ
                CommandParameterGroup group = command.ParameterGroups.Add(ParameterItemType.LengthItem,
                    thisHeightParameterId, "日影長さ計算用の高さ(m)");
                // The height used for the length table is a length item, and its value uses
                // `LocalMemory` save mode.
                LengthParameterItem item = (LengthParameterItem)
                command.GetParameterItemByID(thisHeightParameterId);
                item.ValueSaveMode = ParameterValueSaveMode.LocalMemory;
                item.Description = "日影長さ計算用の高さを入力してください。";

                // 配置点
                group = command.ParameterGroups.Add(ParameterItemType.ScreenPointItem,
                    locatePointParameterId, "配置点");
                PointParameterItem item1 = (PointParameterItem)
                command.GetParameterItemByID(locatePointParameterId);
                item1.Description = "表の左上の座標を指定してください。" +
                "大きさや色は、RootPro CAD の一般図形や文字の既定値に従います。" +
                "用紙での文字の大きさには部分図レイアウトの逆スケールがかかります。";
                // 例：文字の大きさは用紙上の高さが 2.5mm、
                // 部分図のスケールが 1/100 の場合、実寸法では 250mm となります。
            }
            else if (command.UniqueName == ShadowDrawingAzimuthMagnificationDrawingCommandName)
            {
                // 線分の大きさ
                CommandParameterGroup group = command.ParameterGroups.Add(ParameterItemType.LengthItem,
                    azimuthLengthParameterId, "方位角線の長さ");
                // The description asks for the real-size length. At a scale of 1/100, a 50 mm line
                // on paper is entered as 5000.
                LengthParameterItem item = (LengthParameterItem)
                command.GetParameterItemByID(azimuthLengthParameterId);
                item.ValueSaveMode = ParameterValueSaveMode.LocalMemory;
                item.Description = "方位角線の長さを指定してください。スケールを考慮してください。" +
                "スケールが 1/100 なら 用紙上の長さの 100 倍の数値を入力します。";

                // 配置点
                group = command.ParameterGroups.Add(ParameterItemType.ScreenPointItem,
                    locatePointParameterId, "配置点");
                PointParameterItem item1 = (PointParameterItem)
                command.GetParameterItemByID(locatePointParameterId);
                item1.Description = "配置する座標を指定してください。" +
                "文字の大きさや色は、RootPro CAD の文字の既定値に従います。用紙での文字の大きさには部分図レイアウトの逆スケールがかかります。";
                // 例：文字の大きさは用紙上の高さが 2.5mm、
                // 部分図のスケールが 1/100 の場合、実寸法では 250mm となります。
            }
            else if (command.UniqueName == ShadowDrawingSettingsOutputCommandName)
            {
                // 配置点
                CommandParameterGroup group = command.ParameterGroups.Add(ParameterItemType.ScreenPointItem,
                    locatePointParameterId, "配置点");
                PointParameterItem item = (PointParameterItem)
                command.GetParameterItemByID(locatePointParameterId);
                item.Description = "左上の座標を指定してください。" +
                "大きさや色は、RootPro CAD の文字の既定値に従います。" +
                "用紙での文字の大きさには部分図レイアウトの逆スケールがかかります。";
                // 例：文字の大きさは用紙上の高さが 2.5mm、
                // 部分図のスケールが 1/100 の場合、実寸法では 250mm となります。
            }
            else if (command.UniqueName == ShadowDrawingDrawRangeCommandName)
            {
                // 配置点
                CommandParameterGroup group = command.ParameterGroups.Add(ParameterItemType.ScreenPointItem,
                    cornerPointAParameterId, "範囲の角の点");
                PointParameterItem item = (PointParameterItem)
                command.GetParameterItemByID(cornerPointAParameterId);
                item.Description = "範囲の角の 1 つの座標を指定してください。";

                // 配置点
                CommandParameterGroup group2 = command.ParameterGroups.Add(ParameterItemType.ScreenPointItem,
                    cornerPointBParameterId, "対角の点");
                PointParameterItem item2 = (PointParameterItem)
                command.GetParameterItemByID(cornerPointBParameterId);
                item2.Description = "範囲の角の対角の座標を指定してください。";

            }
            else if (command.UniqueName == ShadowDrawingSpecifyTimeBCommandName)
            {
                // 日影図の時間
                CommandParameterGroup group = command.ParameterGroups.Add(ParameterItemType.DoubleRangeItem,
                    solarTimeId, "指定時間");
                // This item shares `solarTimeId` with the specify-time command, but its
                // description gives a duration range of 1.0 to 8.0 hours. For example, 3 hours 15
                // minutes is entered as 3.25.
                DoubleParameterItem item = (DoubleParameterItem)
                command.GetParameterItemByID(solarTimeId);
                item.Description = "計算したい等時間日影図の時間(1.0 ～ 8.0 の間)を指定してください。" +
                "分は小数値で入力します。例：3 時間 15 分の場合は、3.25 と入力します。";
            }
            else if (command.UniqueName == ShadowDrawingPitchCommandName)
            {
                // 配置点
                CommandParameterGroup group = command.ParameterGroups.Add(ParameterItemType.ScreenPointItem,
                    locatePointParameterId, "配置点");
                PointParameterItem item = (PointParameterItem)
                command.GetParameterItemByID(locatePointParameterId);
                item.Description = "ピッチ情報を配置する座標を指定してください。" +
                "大きさや色は、RootPro CAD の一般図形や文字の既定値に従います。" +
                "用紙での文字の大きさには部分図レイアウトの逆スケールがかかります。";
                // 例：文字の大きさは用紙上の高さが 2.5mm、
                // 部分図のスケールが 1/100 の場合、実寸法では 250mm となります。
            }
            else if (command.UniqueName == ShadowDrawingMarkDotCommandName)
            {
                // 配置点
                CommandParameterGroup group = command.ParameterGroups.Add(ParameterItemType.ScreenPointItem,
                    locatePointParameterId, "配置点");
                PointParameterItem item = (PointParameterItem)
                command.GetParameterItemByID(locatePointParameterId);
                item.Description = "座標を指定してください。その場所に番号を付けた点を配置します。" +
                "文字の大きさは、RootPro CAD の文字の既定値に従います。" +
                "用紙での文字の大きさには部分図レイアウトの逆スケールがかかります。" +
                "点の大きさは文字の大きさによって変わります。";
            }
            else if (command.UniqueName == ShadowDrawingLocateComputationCommandName)
            {
                CommandParameterGroup group = command.ParameterGroups.Add(ParameterItemType.ListItem, graphModeId, "グラフ");
                ListParameterItem item = (ListParameterItem)command.GetParameterItemByID(graphModeId);
                item.Items = new string[] { "なし", "あり" };
                // The initial choice follows the loaded add-in setting: `true` selects index 1
                // ("あり"), and `false` selects index 0 ("なし").
                item.SelectedIndex = (addInSettings.locateComputationWithGraph == true) ? 1 : 0;
                item.ValueSaveMode = ParameterValueSaveMode.LocalMemory;
                item.Description = "計算結果にグラフを付加する場合は「あり」を選んでください。グラフの色はハッチングと一般図形の既定値に従います。ハッチングは塗りつぶしになります。";

                // 配置点
                group = command.ParameterGroups.Add(ParameterItemType.ScreenPointItem, locatePointParameterId, "配置点");
                PointParameterItem item1 = (PointParameterItem)command.GetParameterItemByID(locatePointParameterId);
                item1.Description = "計算結果を配置する左上の座標を指定してください。" +
                    "点指定コマンドで配置した番号の点の位置で影になる時間を計算して結果を配置します。" +
                    "文字の色は RootPro CAD の文字の既定値に従います。文字の大きさは RootPro CAD の文字の既定値により変わります。" +
                    "用紙での文字の大きさには部分図レイアウトの逆スケールがかかります。";
            }
            else if (command.UniqueName == ShadowDrawingSkyMapCommandName)
            {
                // 測定点
                CommandParameterGroup group = command.ParameterGroups.Add(ParameterItemType.ScreenPointItem, samplingPointParameterId, "測定点");
                PointParameterItem item = (PointParameterItem)command.GetParameterItemByID(samplingPointParameterId);
                item.Description = "測定する場所の座標を指定してください。";

                // 測定点連続
                PointListParameterItem itemList = (PointListParameterItem)group.Items.Add(ParameterItemType.ScreenPointListItem, samplingPointsParameterId, "測定点(連続)");
                itemList.Description = "測定する場所の座標を連続指定してください。";

                // 配置点
                group = command.ParameterGroups.Add(ParameterItemType.ScreenPointItem, locatePointParameterId, "天空図の配置点");
                // The `item` variable is reused to hold the sky map's placement point after the
                // sampling-point group is built.
                item = (PointParameterItem)command.GetParameterItemByID(locatePointParameterId);
                item.Description = "配置する天空図の円の中心座標を指定してください。";
            }
            else if (command.UniqueName == ShadowDrawingSkyRateCompCalcCommandName)
            {
                // 図形
                CommandParameterGroup group = command.ParameterGroups.Add(ParameterItemType.ShapeItem,
                    selectShapeAParameterId, "天空率a");
                // Values a and b each get their own text-only shape group, and a placement point
                // group follows them.
                ShapeParameterItem item = (ShapeParameterItem)command.GetParameterItemByID(selectShapeAParameterId);
                // Only text shapes can be chosen for value a and value b.
                item.ShapeTypeFilter = ShapeTypeFilters.Text;
                item.Description = "天空率aの文字を選択してください。作成される文字の色とサイズ、配置基準点以外の設定は RootPro CAD の文字の既定値に従います。";

                // Value b reuses the `group` and `item` variables and uses the same `Text` filter
                // as value a.
                group = command.ParameterGroups.Add(ParameterItemType.ShapeItem, selectShapeBParameterId, "天空率b");
                item = (ShapeParameterItem)command.GetParameterItemByID(selectShapeBParameterId);
                item.ShapeTypeFilter = ShapeTypeFilters.Text;
                item.Description = "天空率bの文字を選択してください";

                group = command.ParameterGroups.Add(ParameterItemType.ScreenPointItem, locatePointParameterId, "配置点");
                PointParameterItem item1 = (PointParameterItem)command.GetParameterItemByID(locatePointParameterId);
                item1.Description = "比較結果を配置する座標を指定してください。";
            }

        }
    }
}
