/*
 * Provides the logic behind a RootPro CAD docking panel for sky-map and shadow drawing: rounding
 * helpers, handlers that react to option changes, and code that rebuilds the input list of the
 * running sky-map command. Most option controls call ClearRubberBand when changed. Some also call
 * UpdateControlState. The sky-map options and the command's sampling-point mode decide which
 * parameter groups exist. UpdateCommandParameterWithSamplingPointsParameter and
 * UpdateTableLocateCommandParameter add or remove those groups, either from a checkbox handler or
 * when the command's sampling-point choice switches. List selections are copied into addInSettings
 * before a group is removed and are restored when it is added again.
 */
using RootPro.RootProCAD;
using RootPro.RootProCAD.Command;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ZalmeRex
{
    public partial class DockingBarUserControl : UserControl
    {
        private const bool RC_BaseTriangleCheck = false;

        private double dueNorthDegForDrawRangeCommand;
        /// <summary>
        /// Host add-in; its CommandManager is used here to read the current command, cancel it and
        /// start the sky-map command.
        /// </summary>
        private AppAddIn app;
        /// <summary>
        /// Declared dynamic, so member calls on it are bound at run time rather than checked when
        /// compiled.
        /// </summary>
        private dynamic RCShadowDataCalculator;
        private CustomSettings customSettings;
        /// <summary>
        /// Holds the remembered list selections (spacing scale, frame, table position) so a group
        /// that is removed and later re-added comes back with its last choice.
        /// </summary>
        private AddInSettings addInSettings;

        /// <summary>
        /// Four separate shape lists, each initialised empty so they are never null before first
        /// use.
        /// </summary>
        private List<Shape> rubberBandShapes = new List<Shape>();
        private List<Shape> rubberBandTable1Shapes = new List<Shape>();
        private List<Shape> rubberBandTable2Shapes = new List<Shape>();
        private List<Shape> rubberBandOptionShapes = new List<Shape>();

        private System.ComponentModel.IContainer components = null;
        private Button azimuthMagnificationDrawingButton;
        private Button shadowLengthTableButton;
        private Button shadowMagnificationTableButton;
        private Button specifyTimeButton;
        private Button thirtyMinutesIntervalButton;
        private Button oneHourIntervalButton;
        private Label label4;
        private TextBox anySeasonTextBox;
        private ComboBox seasonComboBox;
        private Label label3;
        private TextBox heightTextBox;
        private Button heightSetButton;
        private Label label7;
        private ComboBox timeRangeComboBox;
        private Button settingsOutputButton;
        private Label label8;
        private Label label11;
        private Button helpButton;
        private ToolTip toolTip1;
        private Label label5;
        private Button shadowDrawing20Button;
        private Button shadowDrawing25Button;
        private Button shadowDrawing30Button;
        private Button shadowDrawing40Button;
        private Button shadowDrawing50Button;
        private Button shadowDrawingSpecifiedTimeButton;
        private Button drawRangeButton;
        private Button deleteRangeButton;
        private RadioButton calculationSpanLongRadioButtonA;
        private RadioButton calculationSpanShortRadioButtonA;
        private Label label1;
        private Button markDotButton;
        private Label label12;
        private GroupBox calculationSpanGroupBoxA;
        private GroupBox calculationSpanGroupBoxB;
        private RadioButton calculationSpanShortRadioButtonB;
        private RadioButton calculationSpanLongRadioButtonB;
        private Button locateComputationButton;
        private CheckBox rangeCalculationCheckBox;
        private Button pitchButton;
        private TextBox pitchTextBox;
        private Label label13;
        private Label label14;
        private Label label15;
        private NumericUpDown numberingNumericUpDown;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private GroupBox groupBox1;
        private RadioButton planRadioButton;
        private RadioButton fitRadioButton;
        private NumericUpDown samplingPointNumberUpDown;
        private Button skyMapCommandButton;
        private CheckBox directCorrectionCheckBox;
        private CheckBox triclinicTriangleCheckBox;
        private NumericUpDown hemisphereRadiusUpDown;
        private Label label17;
        private CheckBox positionTableCheckBox;
        private CheckBox quadratureTableCheckBox;
        private Label label18;
        private ComboBox scaleComboBox;
        private Label label21;
        private ComboBox hatchComboBox;
        private CheckBox circularProjectionAreaCheckBox;
        private CheckBox skyRateCheckBox;
        private Label label19;
        private CheckBox seasonsCheckBox;
        private CheckBox solarTrajectoryCheckBox;
        private CheckBox topRoofCheckBox;
        private Label label22;
        private CheckBox drawAllPointNumberCheckBox;
        private Label label2;
        private TextBox latitudeTextBox;
        private Button DueNorthButton;
        private Label label9;
        private Label label20;
        private ComboBox maxSeparateAngleComboBox;
        private Label label26;
        private Label label25;
        private ComboBox drawScaleComboBox;
        private Label label23;
        private Label label30;
        private Label label29;
        private Label label28;
        private Label label27;
        private TrackBar textSizeTrackBar;
        private Label label24;
        private CheckBox samplingPointNumberCheckBox;
        private Button skyRateCompCalcButton;
        private CheckBox solarTrajectoryInterval10MinutesCheckBox;
        private CheckBox onlySkyRateCheckBox;
        private Button resetButton;
        private CheckBox withBaseShapeCheckBox;
        private Button spaceViewButton;
        private Label label10;
        private TextBox locationHeightTextBox;
        private Label label6;
        private CheckBox withBaseShapeCheckBox2;
        private Button spaceViewButton2;
        private Label label16;
        private TextBox locationHeightTextBox2;
        private Label locationHeightTextBox2Label;
        private CheckBox drawSamplingPointNumberCheckBox;
        private Button OptionButton;

        #region 丸め処理

        /// <summary> 三斜求積モードに応じて値を切り捨てまたは切り上げる </summary>
        /// <param name="value"></param>
        /// <param name="triclinicMode"> 三斜求積モード</param>
        /// <param name="decimals"></param>
        private static double GetSkymapRoundValue(double value, TriclinicMode triclinicMode, int decimals)
        {
            // Any mode other than plan or standard leaves the result at 0.
            double ret = 0;
            // Plan mode rounds toward zero and standard (適合建物) mode rounds away from zero. With
            // decimals 2, 1.237 becomes 1.23 in plan mode and 1.24 in standard mode.
            if(TriclinicMode.TriclinicMode_Plan == triclinicMode)
            {
                ret = Truncate(value, decimals);
            }
            else if(TriclinicMode.TriclinicMode_Standard == triclinicMode)
            {
                ret = RoundUp(value, decimals);
            }
            return ret;
        }

        /// <summary>
        /// 切り捨ての値を返す
        /// </summary>
        /// <param name="value">対象数値</param>
        /// <param name="decimals">何桁目で切り捨て？</param>
        /// <returns></returns>
        public static double Truncate(double value, int decimals)
        {
            // Scales by 10^decimals and applies Floor for values of zero or more, Ceiling for
            // negatives, so the result always moves toward zero. For -1.237 with decimals 2:
            // -123.7 ceils to -123, giving -1.23. Negative decimals work on tens, hundreds and so
            // on.
            double digit;
            digit = System.Math.Pow(10, decimals);

            // Zero takes this branch and stays 0.
            if (0 <= value)
            {// 数値が０以上なら切り捨て
                return System.Math.Floor(value * digit) / digit;
            }
            else
            {// 数値が０以下なら切り上げ
                return System.Math.Ceiling(value * digit) / digit;
            }
        }

        /// <summary>
        /// 切り上げの値を返す
        /// </summary>
        /// <param name="value">対象数値</param>
        /// <param name="decimals">何桁目で切り上げ？</param>
        /// <returns></returns>
        public static double RoundUp(double value, int decimals)
        {
            // Mirror of Truncate that always moves away from zero. For -1.237 with decimals 2:
            // Floor(-123.7) is -124, giving -1.24. For 1.231 it gives 1.24.
            double digit;
            digit = System.Math.Pow(10, decimals);

            if (0 <= value)
            {// 数値が０以上なら切り上げ
                return System.Math.Ceiling(value * digit) / digit;
            }
            else
            {// 数値が０以下なら切り捨て
                return System.Math.Floor(value * digit) / digit;
            }
        }
        #endregion

        #region 再描画が必要となるコントロールの変更イベント
        /// <summary>
        /// Every handler in this region calls ClearRubberBand after its control changes. A few also
        /// call UpdateControlState first, or rebuild the running command's parameters.
        /// </summary>
        private void planRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void fitRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void topRoofCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void samplingPointNumberCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Control states are refreshed before the rubber band is cleared, because this
            // checkbox changes which other inputs apply.
            UpdateControlState();
            ClearRubberBand();
        }

        private void samplingPointNumberUpDown_ValueChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void drawSamplingPointNumberCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void locationHeightTextBox2_TextChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        /// <summary>
        /// TextChanged fires while the user types, and ValueChanged fires once the value is
        /// committed. Both clear the rubber band, so either kind of edit takes effect.
        /// </summary>
        private void hemisphereRadiusUpDown_TextChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void hemisphereRadiusUpDown_ValueChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void drawScaleComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void maxSeparateAngleComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void onlySkyRateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // If the sky-map command is already running, its point-list and table inputs are
            // rebuilt at once so they match the new checkbox state. Passing -1 makes the
            // sampling-point mode be read from the command itself.
            Command command = app.CommandManager.CurrentCommand;
            if(null != command)
            {
                if(command.UniqueName == ShadowDrawingSkyMapCommandName)
                {
                    UpdateCommandParameterWithSamplingPointsParameter(command, -1);
                    UpdateTableLocateCommandParameter(command, -1);
                }
            }
            UpdateControlState();
            ClearRubberBand();
        }

        private void hatchComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void scaleComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        /// <summary>
        /// Same sequence as the sky-rate-only handler: the triclinic option also decides which
        /// frame, numbering and table-position groups the sky-map command shows.
        /// </summary>
        private void triclinicTriangleCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            Command command = app.CommandManager.CurrentCommand;
            if (null != command)
            {
                if (command.UniqueName == ShadowDrawingSkyMapCommandName)
                {
                    UpdateCommandParameterWithSamplingPointsParameter(command, -1);
                    UpdateTableLocateCommandParameter(command, -1);
                }
            }
            UpdateControlState();
            ClearRubberBand();
        }

        private void drawAllPointNumberCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void quadratureTableCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void positionTableCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        /// <summary>
        /// Refreshes control states, since the trajectory option governs whether related inputs are
        /// usable.
        /// </summary>
        private void solarTrajectoryCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateControlState();
            ClearRubberBand();
        }

        private void solarTrajectoryInterval10MinutesCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void seasonsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void directCorrectionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void circularProjectionAreaCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void skyRateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }

        private void textSizeTrackBar_ValueChanged(object sender, EventArgs e)
        {
            ClearRubberBand();
        }
        #endregion

        #region 天空図作成関連
        private void skyMapCommandButton_Click(object sender, EventArgs e)
        {
            // Any running command is cancelled first, so the sky-map command always starts fresh,
            // even when it was already active.
            app.CommandManager.CancelCurrentCommand();
            app.CommandManager.ExecuteCommand(ShadowDrawingSkyMapCommandName);
        }

        private void CommandSkyMap_ParameterCurrentIndexChanged(object sender, CommandParameterGroupCurrentIndexChangedEventArgs e)
        {
            // The event comes from the sky-map command, so the sender is cast to Command to edit
            // its parameter groups.
            Command command = (Command)sender;
            CommandParameterGroup parameterGroup = e.ParameterGroup;

            int parameterID = parameterGroup.CurrentItem.ID;
            // Only the group whose current item is one of the two sampling-point inputs matters.
            // Other groups changing their current item are ignored.
            if (parameterID == samplingPointParameterId || parameterID == samplingPointsParameterId)
            {
                // 「測定点」、「測定点(連続)」パラメーターの値が変更された時の処理

                ParameterItemCollection parameterItems = parameterGroup.Items;

                int oldIndex = e.OldIndex;
                int newIndex = e.NewIndex;

                // If the index did not move, nothing is rebuilt.
                if (oldIndex != newIndex)
                {
                    ParameterItem oldParameterItem = parameterItems[oldIndex];
                    ParameterItem newParameterItem = parameterItems[newIndex];

                    int oldID = oldParameterItem.ID;
                    int newID = newParameterItem.ID;
                    // Stays -1 unless the switch is exactly between the single and multiple
                    // sampling-point items. With -1, both update methods fall back to reading the
                    // mode from the command.
                    int changedSamplingPointParameterID = -1;

                    if (oldID == samplingPointParameterId && newID == samplingPointsParameterId)
                    {
                        changedSamplingPointParameterID = samplingPointsParameterId;
                    }
                    else if (oldID == samplingPointsParameterId && newID == samplingPointParameterId)
                    {
                        changedSamplingPointParameterID = samplingPointParameterId;
                    }

                    // The new mode is passed explicitly. For example, a switch from single to
                    // multiple points passes samplingPointsParameterId, so the heights and spacing
                    // groups are added.
                    UpdateCommandParameterWithSamplingPointsParameter(command, changedSamplingPointParameterID);
                    UpdateTableLocateCommandParameter(command, changedSamplingPointParameterID);
                }
            }
        }

        private int GetSamplingPointParameterItemID(Command command)
        {
            // Returns -1 when no group currently has either sampling-point item selected.
            int samplingPointParameterItemID = -1;
            CommandParameterGroupCollection parameterGroups = command.ParameterGroups;
            // Groups are scanned in order and the first match wins. Only each group's current item
            // counts, not items merely present in it.
            foreach(CommandParameterGroup parameterGroup in parameterGroups)
            {
                int currentItemID = parameterGroup.CurrentItem.ID;
                if(currentItemID == samplingPointParameterId || currentItemID == samplingPointsParameterId)
                {
                    samplingPointParameterItemID = currentItemID;
                    break;
                }
            }
            return samplingPointParameterItemID;
        }

        /// <summary>
        /// With the default -1, the mode is read from the command itself. Multiple-point mode adds
        /// the per-point heights and spacing groups, and the frame group when it applies.
        /// Single-point mode removes them and re-enables the single height box, which
        /// multiple-point mode disables.
        /// </summary>
        private void UpdateCommandParameterWithSamplingPointsParameter(Command command, int changedSamplingPointParameterID=-1)
        {
            int samplingPointParameterItemID = changedSamplingPointParameterID;
            bool usesSamplingPoints = false;

            // 変更がない場合、コマンドパラメーターから取得する
            if (samplingPointParameterItemID < 0)
            {
                // Still -1 here means neither sampling-point item is selected, which is treated as
                // single-point mode.
                samplingPointParameterItemID = GetSamplingPointParameterItemID(command);
            }

            // 「測定点(連続)」が選択されているか
            if (samplingPointParameterItemID == samplingPointsParameterId)
            {
                usesSamplingPoints = true;
            }

            // The per-point heights and spacing inputs exist whenever several points are used.
            if (usesSamplingPoints)
            {
                // 「測定点(連続)」パラメーターが入力されている場合
                locationHeightTextBox2.Enabled = false;

                // コマンドパラメーターの「測定面の高さ（連続）」の存在チェック
                if ((TextParameterItem)command.GetParameterItemByID(samplingPointHeightsParameterId) == null)
                {
                    // なければ追加する
                    int insertIndex = command.GetParameterItemByID(locatePointParameterId).Index;
                    // New groups go just before the locate-point group. Its index is looked up
                    // again before each insert because an earlier insert can shift it. That group
                    // must exist, or reading Index fails with a null reference.
                    command.ParameterGroups.Insert(insertIndex, ParameterItemType.ParameterItemText, samplingPointHeightsParameterId, "測定面の高さ(連続)");
                    // The item is fetched again after the insert so its save mode and help text
                    // can be set on the instance the command now holds.
                    TextParameterItem parameterItem = (TextParameterItem)command.GetParameterItemByID(samplingPointHeightsParameterId);
                    ((ParameterItem)parameterItem).ValueSaveMode = ParameterValueSaveMode.DontSave;
                    ((ParameterItem)parameterItem).Description = "各測定点の高さをカンマ(,)で区切って指定します。測定点の数と同じ数指定する必要があります。例:測定点(連続)パラメーターで4点指定した場合、0.2, 0.1, 0.3, 0.2";
                }

                // コマンドパラメーターの「配置間隔モード」の存在チェック
                ListParameterItem listParameterItem = (ListParameterItem)command.GetParameterItemByID(spaceXParameterId);
                // Each group is only created when absent, so repeated calls do not add duplicates.
                if (listParameterItem == null)
                {
                    // なければ追加する
                    int insertIndex = command.GetParameterItemByID(locatePointParameterId).Index;
                    command.ParameterGroups.Insert(insertIndex, ParameterItemType.ListItem, spaceXParameterId, "配置間隔スケール");
                    listParameterItem = (ListParameterItem)command.GetParameterItemByID(spaceXParameterId);
                    listParameterItem.Items = spaceXModeListParameterItems;
                    // Restores the spacing choice from the last time this group was removed.
                    listParameterItem.SelectedIndex = addInSettings.oldSelectedSpaceXModeListCommandParameterItemIndex;
                    ((ParameterItem)listParameterItem).ValueSaveMode = ParameterValueSaveMode.FullySave;
                    ((ParameterItem)listParameterItem).Description = "次の天空図との間隔を天空図の円の半径に対してどのぐらいの倍率で離すかを指定します。";
                }
                // The current choice is recorded on every pass, so it survives if single-point
                // mode later removes the group.
                addInSettings.oldSelectedSpaceXModeListCommandParameterItemIndex = listParameterItem.SelectedIndex;

                // The frame group applies unless triclinic mode is on with at least one table
                // enabled. For example, triclinic on with only the position table checked takes
                // the else branch and removes the frame group.
                if (!triclinicTriangleCheckBox.Checked || (!quadratureTableCheckBox.Checked && !positionTableCheckBox.Checked))
                {
                    // 「枠」モードの存在チェック
                    if (!onlySkyRateCheckBox.Checked)
                    {
                        listParameterItem = (ListParameterItem)command.GetParameterItemByID(withFrameParameterId);
                        if (listParameterItem == null)
                        {
                            int insertIndex = command.GetParameterItemByID(locatePointParameterId).Index;
                            command.ParameterGroups.Insert(insertIndex, ParameterItemType.ListItem, withFrameParameterId, "枠");
                            listParameterItem = (ListParameterItem)command.GetParameterItemByID(withFrameParameterId);
                            // The saved selection is an index into this array, so its order must
                            // stay stable.
                            string[] items = { "なし", "1段", "左[]付1段", "2段", "左[]付2段" };
                            listParameterItem.Items = items;
                            listParameterItem.SelectedIndex = addInSettings.oldSelectedWithFrameModeListCommandParameterItemIndex;
                            ((ParameterItem)listParameterItem).ValueSaveMode = ParameterValueSaveMode.FullySave;
                            ((ParameterItem)listParameterItem).Description = "天空図を囲む枠を同時に作成します。2段を選択した場合は上にコメント行が付きます。";
                        }
                        addInSettings.oldSelectedWithFrameModeListCommandParameterItemIndex = listParameterItem.SelectedIndex;
                    }
                }
                else
                {
                    // そうでないなら削除する
                    listParameterItem = (ListParameterItem)command.GetParameterItemByID(withFrameParameterId);
                    if (listParameterItem != null)
                    {
                        // The selection is saved before removal so the frame choice can be
                        // restored when the group returns.
                        addInSettings.oldSelectedWithFrameModeListCommandParameterItemIndex = listParameterItem.SelectedIndex;
                        CommandParameterGroup parameterGroup = ((ParameterItem)listParameterItem).Group;
                        // Removal works on the item's whole group, not the item alone.
                        command.ParameterGroups.Remove(parameterGroup);
                    }
                }
            }
            else
            {
                // 「測定点」がセレクトされている場合

                // コマンドパラメーターの「測定面の高さ（連続）」が入力されていたら削除する
                TextParameterItem textParameterItem;
                // Single-point mode: the multi-point heights, spacing and frame groups are removed
                // if present, and the spacing and frame selections are saved first.
                textParameterItem = (TextParameterItem)command.GetParameterItemByID(samplingPointHeightsParameterId);
                if(null != textParameterItem)
                {
                    CommandParameterGroup parameterGroup = ((ParameterItem)textParameterItem).Group;
                    command.ParameterGroups.Remove(parameterGroup);
                }

                // コマンドパラメーターの「配置間隔モード」が入力されていたら削除する
                ListParameterItem listParameterItem;
                listParameterItem = (ListParameterItem)command.GetParameterItemByID(spaceXParameterId);
                if (null != listParameterItem)
                {
                    addInSettings.oldSelectedSpaceXModeListCommandParameterItemIndex = listParameterItem.SelectedIndex;
                    CommandParameterGroup parameterGroup = ((ParameterItem)listParameterItem).Group;
                    command.ParameterGroups.Remove(parameterGroup);
                }

                // コマンドパラメーターの「枠」が入力されていたら削除する
                ListParameterItem listParameterItem2;
                listParameterItem2 = (ListParameterItem)command.GetParameterItemByID(withFrameParameterId);
                if (null != listParameterItem2)
                {
                    addInSettings.oldSelectedWithFrameModeListCommandParameterItemIndex = listParameterItem2.SelectedIndex;
                    CommandParameterGroup parameterGroup = ((ParameterItem)listParameterItem2).Group;
                    command.ParameterGroups.Remove(parameterGroup);
                }

                // 高さ入力を有効にする
                locationHeightTextBox2.Enabled = true;
            }
        }

        /// <summary>
        /// Sets up two things: the number-on-plan group, which depends only on the checkboxes, and
        /// the table-position group, which also depends on the sampling-point mode. The
        /// table-position group in turn decides whether the two free-placement point inputs exist.
        /// </summary>
        private void UpdateTableLocateCommandParameter(Command command, int changedSamplingPointParameterID=-1)
        {
            // 三斜求積モードの時は、「配置図に番号を作図」パラメーターを追加する
            // コマンドパラメーターの「配置図に番号を作図」の存在チェック
            if (triclinicTriangleCheckBox.Checked && !onlySkyRateCheckBox.Checked)
            {
                // 三斜求積モードの時

                // 「配置図に番号を作図」モード、の存在チェック
                ListParameterItem listParameterItem = (ListParameterItem)command.GetParameterItemByID(withNumberModeParameterId);
                if (listParameterItem == null)
                {
                    // Inserted at index 0 so it comes first. Unlike the other lists it starts at
                    // the first choice, "しない", each time it is added, instead of restoring a saved
                    // index.
                    command.ParameterGroups.Insert(0, ParameterItemType.ListItem, withNumberModeParameterId, "配置図に番号を作図");
                    listParameterItem = (ListParameterItem)command.GetParameterItemByID(withNumberModeParameterId);
                    string[] items = { "しない", "する" };
                    listParameterItem.Items = items;
                    listParameterItem.SelectedIndex = 0;
                    ((ParameterItem)listParameterItem).ValueSaveMode = ParameterValueSaveMode.DontSave;
                    ((ParameterItem)listParameterItem).Description = "三斜求積図を作成する場合、建物の位置を確認するために図面上の高さを指定した建物の頂点に番号を作図することができます。作図する場合は「する」を選んでください。";
                }
            }
            else
            {
                // Outside triclinic mode, or when only the sky rate is wanted, the numbering group
                // is removed.
                ListParameterItem withNumberModeListParameterItem;
                withNumberModeListParameterItem = (ListParameterItem)command.GetParameterItemByID(withNumberModeParameterId);
                if (null != withNumberModeListParameterItem)
                {
                    CommandParameterGroup parameterGroup = ((ParameterItem)withNumberModeListParameterItem).Group;
                    command.ParameterGroups.Remove(parameterGroup);
                }
            }

            // Same mode lookup as in UpdateCommandParameterWithSamplingPointsParameter: -1 means
            // the mode is read from the command.
            int samplingPointParameterItemID = changedSamplingPointParameterID;
            bool usesSamplingPoints = false;

            // 変更がない場合、コマンドパラメーターから取得する
            if (samplingPointParameterItemID < 0)
            {
                samplingPointParameterItemID = GetSamplingPointParameterItemID(command);
            }

            // 「測定点(連続)」が選択されているか
            if (samplingPointParameterItemID == samplingPointsParameterId)
            {
                usesSamplingPoints = true;
            }

            // 「配置位置」モード、の存在チェック
            ListParameterItem listParameterItem2 = null;

            // The table-position group is kept only when all of these hold: single-point mode,
            // triclinic on, at least one table enabled, and sky-rate-only off.
            if (!usesSamplingPoints)
            {
                if (triclinicTriangleCheckBox.Checked)
                {
                    if (quadratureTableCheckBox.Checked || positionTableCheckBox.Checked)
                    {
                        if (!onlySkyRateCheckBox.Checked)
                        {
                            // 「測定点」がセレクトされている場合は「配置位置」モードの設定を残す
                            int insertIndex = command.GetParameterItemByID(locatePointParameterId).Index;
                            // Looked up after the locate-point index is read, so a new group is
                            // inserted ahead of the locate-point group.
                            listParameterItem2 = (ListParameterItem)command.GetParameterItemByID(tableLocateModeParameterId);
                            if (listParameterItem2 == null)
                            {
                                command.ParameterGroups.Insert(insertIndex, ParameterItemType.ListItem, tableLocateModeParameterId, "表の配置位置");
                                listParameterItem2 = (ListParameterItem)command.GetParameterItemByID(tableLocateModeParameterId);
                                string[] items = { "下・下", "右・下", "任意" };
                                listParameterItem2.Items = items;
                                // Restores the last table-position choice saved in addInSettings.
                                listParameterItem2.SelectedIndex = addInSettings.oldSelectedTableLocateModeListCommandParameterItemIndex;
                                ((ParameterItem)listParameterItem2).ValueSaveMode = ParameterValueSaveMode.FullySave;
                                ((ParameterItem)listParameterItem2).Description = "三斜求積図を作成する場合、三斜求積表と建物位置表を天空図に対してどこに配置するかを選びます。";
                            }
                            // Kept in step with the live selection, because the checks below read
                            // this saved index rather than the item.
                            addInSettings.oldSelectedTableLocateModeListCommandParameterItemIndex = listParameterItem2.SelectedIndex;
                        }
                    }
                }
            }

            // Still null means the group should not exist, so any existing copy is removed.
            if (listParameterItem2 == null)
            {
                // 他の場合には削除処理を実施する
                listParameterItem2 = (ListParameterItem)command.GetParameterItemByID(tableLocateModeParameterId);
                if (listParameterItem2 != null)
                {
                    CommandParameterGroup parameterGroup = ((ParameterItem)listParameterItem2).Group;
                    command.ParameterGroups.Remove(parameterGroup);
                }
                listParameterItem2 = null;
            }

            // 「配置位置」モードで「任意の場所」を選んだ場合は配置位置の座標を求めるパラメーターを読み込む
            if (null != listParameterItem2 && quadratureTableCheckBox.Checked && addInSettings.oldSelectedTableLocateModeListCommandParameterItemIndex == 2)
            {
                // Index 2 is the third choice, "任意". For example, with both tables checked and
                // "任意" chosen, both placement-point groups are added; choosing "右・下" (index 1)
                // removes them.
                PointParameterItem pointParameterItem1 = (PointParameterItem)command.GetParameterItemByID(table1LocatePointParameterId);
                if (pointParameterItem1 == null)
                {
                    // Add places the point input at the end of the list, after the inputs placed
                    // with Insert.
                    command.ParameterGroups.Add(ParameterItemType.ScreenPointItem, table1LocatePointParameterId, "三斜求積表の配置点");
                    ((ParameterItem)command.GetParameterItemByID(table1LocatePointParameterId)).Description = "配置する三斜求積表の座標を指定してください。";
                }
            }
            else
            {
                // Removed whenever free placement does not apply to the triclinic table, or the
                // table-position group is absent.
                PointParameterItem pointParameterItem = (PointParameterItem)command.GetParameterItemByID(table1LocatePointParameterId);
                if (null != pointParameterItem)
                {
                    CommandParameterGroup parameterGroup = ((ParameterItem)pointParameterItem).Group;
                    command.ParameterGroups.Remove(parameterGroup);
                }
            }

            // 「配置位置」モードで「任意の場所」を選んだ場合は配置位置の座標を求めるパラメーターを読み込む
            if (null != listParameterItem2 && positionTableCheckBox.Checked && addInSettings.oldSelectedTableLocateModeListCommandParameterItemIndex == 2)
            {
                // Same rule as the triclinic table, but driven by the position-table checkbox.
                PointParameterItem pointParameterItem2 = (PointParameterItem)command.GetParameterItemByID(table2LocatePointParameterId);
                if (pointParameterItem2 == null)
                {
                    command.ParameterGroups.Add(ParameterItemType.ScreenPointItem, table2LocatePointParameterId, "建物位置表の配置点");
                    ((ParameterItem)command.GetParameterItemByID(table2LocatePointParameterId)).Description = "配置する建物位置表の座標を指定してください。";
                }
            }
            else
            {
                // Removed under the same conditions as the triclinic table's point input.
                PointParameterItem pointParameterItem = (PointParameterItem)command.GetParameterItemByID(table2LocatePointParameterId);
                if (null != pointParameterItem)
                {
                    CommandParameterGroup parameterGroup = ((ParameterItem)pointParameterItem).Group;
                    command.ParameterGroups.Remove(parameterGroup);
                }
            }
        }
        #endregion
    }
}
