namespace ZalmeRex {
    public partial class DockingBarUserControl : System.Windows.Forms.UserControl {
        private void tabControl1_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e) {
            System.Windows.Forms.TabControl tabControl = (System.Windows.Forms.TabControl)sender;
            string tabText = tabControl.TabPages[e.Index].Text;
            System.Drawing.SolidBrush FillBrush = null;
            System.Drawing.Brush textBrush = null;
            if ((e.State & System.Windows.Forms.DrawItemState.Selected) == System.Windows.Forms.DrawItemState.Selected) {
                textBrush = new System.Drawing.SolidBrush(tabControl.TabPages[e.Index].ForeColor);
            } else {
                textBrush = System.Drawing.Brushes.Black;
            }
            if ((e.State & System.Windows.Forms.DrawItemState.Selected) == System.Windows.Forms.DrawItemState.Selected) {
                FillBrush = new System.Drawing.SolidBrush(tabControl.TabPages[e.Index].BackColor);
                System.Drawing.Rectangle rec = e.Bounds;
                System.Drawing.Rectangle rec2 = tabControl.GetTabRect(e.Index);
                int wd = 2;
                rec.X = rec2.X + wd;
                rec.Width = rec2.Width - (int)(wd * 1.5);
                rec.Y = rec2.Y + 1;
                e.Graphics.FillRectangle(FillBrush, rec);
                FillBrush.Dispose();
            }
            System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
            sf.Alignment = System.Drawing.StringAlignment.Center;
            sf.LineAlignment = System.Drawing.StringAlignment.Center;
            e.Graphics.DrawString(tabText, e.Font, textBrush, e.Bounds, sf);
            sf.Dispose();
            if (textBrush != System.Drawing.Brushes.Black) {
                textBrush.Dispose();
            }
            // 最後のタブならば、余白を消す。
            if (e.Index == tabControl.TabCount - 1) {
                System.Drawing.Brush backBrush = new System.Drawing.SolidBrush(BackColor);
                System.Drawing.Rectangle recR = tabControl.GetTabRect(e.Index);
                e.Graphics.FillRectangle(backBrush, recR.Right, 0, tabControl.Width - recR.Right, recR.Height + recR.Top);
                backBrush.Dispose();
            }
        }

        private void OptionButton_Click(object sender, System.EventArgs e) {
            using (OptionForm opForm = new OptionForm()) {
                // 現在の設定をダイアログに渡します
                opForm.SetOption(addInSettings);
                // ダイアログ表示
                if (opForm.ShowDialog(this) == System.Windows.Forms.DialogResult.OK) {
                    // OKが押されたら、設定を取り込みます
                    opForm.GetOption(addInSettings);
                }
            }
        }
        /// <summary>
        /// 使用されているリソースに後処理を実行します。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region コンポーネント デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.azimuthMagnificationDrawingButton = new System.Windows.Forms.Button();
            this.shadowLengthTableButton = new System.Windows.Forms.Button();
            this.shadowMagnificationTableButton = new System.Windows.Forms.Button();
            this.specifyTimeButton = new System.Windows.Forms.Button();
            this.thirtyMinutesIntervalButton = new System.Windows.Forms.Button();
            this.oneHourIntervalButton = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.anySeasonTextBox = new System.Windows.Forms.TextBox();
            this.seasonComboBox = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.heightTextBox = new System.Windows.Forms.TextBox();
            this.heightSetButton = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.timeRangeComboBox = new System.Windows.Forms.ComboBox();
            this.settingsOutputButton = new System.Windows.Forms.Button();
            this.label8 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.helpButton = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.label5 = new System.Windows.Forms.Label();
            this.shadowDrawing20Button = new System.Windows.Forms.Button();
            this.shadowDrawing25Button = new System.Windows.Forms.Button();
            this.shadowDrawing30Button = new System.Windows.Forms.Button();
            this.shadowDrawing40Button = new System.Windows.Forms.Button();
            this.shadowDrawing50Button = new System.Windows.Forms.Button();
            this.shadowDrawingSpecifiedTimeButton = new System.Windows.Forms.Button();
            this.drawRangeButton = new System.Windows.Forms.Button();
            this.deleteRangeButton = new System.Windows.Forms.Button();
            this.calculationSpanLongRadioButtonA = new System.Windows.Forms.RadioButton();
            this.calculationSpanShortRadioButtonA = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.markDotButton = new System.Windows.Forms.Button();
            this.label12 = new System.Windows.Forms.Label();
            this.calculationSpanGroupBoxA = new System.Windows.Forms.GroupBox();
            this.calculationSpanGroupBoxB = new System.Windows.Forms.GroupBox();
            this.calculationSpanShortRadioButtonB = new System.Windows.Forms.RadioButton();
            this.calculationSpanLongRadioButtonB = new System.Windows.Forms.RadioButton();
            this.locateComputationButton = new System.Windows.Forms.Button();
            this.rangeCalculationCheckBox = new System.Windows.Forms.CheckBox();
            this.pitchButton = new System.Windows.Forms.Button();
            this.pitchTextBox = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.numberingNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.planRadioButton = new System.Windows.Forms.RadioButton();
            this.fitRadioButton = new System.Windows.Forms.RadioButton();
            this.samplingPointNumberUpDown = new System.Windows.Forms.NumericUpDown();
            this.skyMapCommandButton = new System.Windows.Forms.Button();
            this.directCorrectionCheckBox = new System.Windows.Forms.CheckBox();
            this.triclinicTriangleCheckBox = new System.Windows.Forms.CheckBox();
            this.hemisphereRadiusUpDown = new System.Windows.Forms.NumericUpDown();
            this.label17 = new System.Windows.Forms.Label();
            this.positionTableCheckBox = new System.Windows.Forms.CheckBox();
            this.quadratureTableCheckBox = new System.Windows.Forms.CheckBox();
            this.label18 = new System.Windows.Forms.Label();
            this.scaleComboBox = new System.Windows.Forms.ComboBox();
            this.label21 = new System.Windows.Forms.Label();
            this.hatchComboBox = new System.Windows.Forms.ComboBox();
            this.circularProjectionAreaCheckBox = new System.Windows.Forms.CheckBox();
            this.skyRateCheckBox = new System.Windows.Forms.CheckBox();
            this.label19 = new System.Windows.Forms.Label();
            this.seasonsCheckBox = new System.Windows.Forms.CheckBox();
            this.solarTrajectoryCheckBox = new System.Windows.Forms.CheckBox();
            this.topRoofCheckBox = new System.Windows.Forms.CheckBox();
            this.label22 = new System.Windows.Forms.Label();
            this.drawAllPointNumberCheckBox = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.latitudeTextBox = new System.Windows.Forms.TextBox();
            this.DueNorthButton = new System.Windows.Forms.Button();
            this.label9 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.maxSeparateAngleComboBox = new System.Windows.Forms.ComboBox();
            this.label26 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.drawScaleComboBox = new System.Windows.Forms.ComboBox();
            this.label23 = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.textSizeTrackBar = new System.Windows.Forms.TrackBar();
            this.label24 = new System.Windows.Forms.Label();
            this.samplingPointNumberCheckBox = new System.Windows.Forms.CheckBox();
            this.skyRateCompCalcButton = new System.Windows.Forms.Button();
            this.solarTrajectoryInterval10MinutesCheckBox = new System.Windows.Forms.CheckBox();
            this.onlySkyRateCheckBox = new System.Windows.Forms.CheckBox();
            this.resetButton = new System.Windows.Forms.Button();
            this.withBaseShapeCheckBox = new System.Windows.Forms.CheckBox();
            this.spaceViewButton = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.locationHeightTextBox = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.withBaseShapeCheckBox2 = new System.Windows.Forms.CheckBox();
            this.spaceViewButton2 = new System.Windows.Forms.Button();
            this.label16 = new System.Windows.Forms.Label();
            this.locationHeightTextBox2 = new System.Windows.Forms.TextBox();
            this.locationHeightTextBox2Label = new System.Windows.Forms.Label();
            this.drawSamplingPointNumberCheckBox = new System.Windows.Forms.CheckBox();
            this.OptionButton = new System.Windows.Forms.Button();
            this.calculationSpanGroupBoxA.SuspendLayout();
            this.calculationSpanGroupBoxB.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numberingNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.samplingPointNumberUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hemisphereRadiusUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.textSizeTrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // azimuthMagnificationDrawingButton
            // 
            this.azimuthMagnificationDrawingButton.Location = new System.Drawing.Point(302, 118);
            this.azimuthMagnificationDrawingButton.Name = "azimuthMagnificationDrawingButton";
            this.azimuthMagnificationDrawingButton.Size = new System.Drawing.Size(100, 25);
            this.azimuthMagnificationDrawingButton.TabIndex = 17;
            this.azimuthMagnificationDrawingButton.Text = "方位角倍率図";
            this.azimuthMagnificationDrawingButton.UseVisualStyleBackColor = true;
            this.azimuthMagnificationDrawingButton.Click += new System.EventHandler(this.AzimuthMagnificationDrawingButton_Click);
            // 
            // shadowLengthTableButton
            // 
            this.shadowLengthTableButton.Location = new System.Drawing.Point(206, 118);
            this.shadowLengthTableButton.Name = "shadowLengthTableButton";
            this.shadowLengthTableButton.Size = new System.Drawing.Size(90, 25);
            this.shadowLengthTableButton.TabIndex = 16;
            this.shadowLengthTableButton.Text = "日影長さ表";
            this.shadowLengthTableButton.UseVisualStyleBackColor = true;
            this.shadowLengthTableButton.Click += new System.EventHandler(this.ShadowLengthTableButton_Click);
            // 
            // shadowMagnificationTableButton
            // 
            this.shadowMagnificationTableButton.Location = new System.Drawing.Point(110, 118);
            this.shadowMagnificationTableButton.Name = "shadowMagnificationTableButton";
            this.shadowMagnificationTableButton.Size = new System.Drawing.Size(90, 25);
            this.shadowMagnificationTableButton.TabIndex = 15;
            this.shadowMagnificationTableButton.Text = "影倍率表";
            this.shadowMagnificationTableButton.UseVisualStyleBackColor = true;
            this.shadowMagnificationTableButton.Click += new System.EventHandler(this.ShadowMagnificationTableButton_Click);
            // 
            // specifyTimeButton
            // 
            this.specifyTimeButton.Location = new System.Drawing.Point(302, 84);
            this.specifyTimeButton.Name = "specifyTimeButton";
            this.specifyTimeButton.Size = new System.Drawing.Size(90, 25);
            this.specifyTimeButton.TabIndex = 13;
            this.specifyTimeButton.Text = "時間指定";
            this.specifyTimeButton.UseVisualStyleBackColor = true;
            this.specifyTimeButton.Click += new System.EventHandler(this.SpecifyTimeButton_Click);
            // 
            // thirtyMinutesIntervalButton
            // 
            this.thirtyMinutesIntervalButton.Location = new System.Drawing.Point(206, 84);
            this.thirtyMinutesIntervalButton.Name = "thirtyMinutesIntervalButton";
            this.thirtyMinutesIntervalButton.Size = new System.Drawing.Size(90, 25);
            this.thirtyMinutesIntervalButton.TabIndex = 12;
            this.thirtyMinutesIntervalButton.Text = "30分ごと";
            this.thirtyMinutesIntervalButton.UseVisualStyleBackColor = true;
            this.thirtyMinutesIntervalButton.Click += new System.EventHandler(this.ThirtyMinutesIntervalButton_Click);
            // 
            // oneHourIntervalButton
            // 
            this.oneHourIntervalButton.Location = new System.Drawing.Point(110, 84);
            this.oneHourIntervalButton.Name = "oneHourIntervalButton";
            this.oneHourIntervalButton.Size = new System.Drawing.Size(90, 25);
            this.oneHourIntervalButton.TabIndex = 11;
            this.oneHourIntervalButton.Text = "1時間ごと";
            this.oneHourIntervalButton.UseVisualStyleBackColor = true;
            this.oneHourIntervalButton.Click += new System.EventHandler(this.OneHourIntervalButton_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(8, 15);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(29, 12);
            this.label4.TabIndex = 0;
            this.label4.Text = "時期";
            // 
            // anySeasonTextBox
            // 
            this.anySeasonTextBox.Enabled = false;
            this.anySeasonTextBox.Location = new System.Drawing.Point(166, 12);
            this.anySeasonTextBox.Name = "anySeasonTextBox";
            this.anySeasonTextBox.Size = new System.Drawing.Size(60, 19);
            this.anySeasonTextBox.TabIndex = 2;
            this.anySeasonTextBox.Text = "-23.45";
            // 
            // seasonComboBox
            // 
            this.seasonComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.seasonComboBox.FormattingEnabled = true;
            this.seasonComboBox.Items.AddRange(new object[] {
            "冬至",
            "春秋分",
            "夏至",
            "任意時期"});
            this.seasonComboBox.Location = new System.Drawing.Point(60, 12);
            this.seasonComboBox.Name = "seasonComboBox";
            this.seasonComboBox.Size = new System.Drawing.Size(100, 20);
            this.seasonComboBox.TabIndex = 1;
            this.seasonComboBox.SelectedIndexChanged += new System.EventHandler(this.SeasonComboBox_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(184, 12);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(47, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "高さ(m)";
            // 
            // heightTextBox
            // 
            this.heightTextBox.Location = new System.Drawing.Point(234, 8);
            this.heightTextBox.Name = "heightTextBox";
            this.heightTextBox.Size = new System.Drawing.Size(50, 19);
            this.heightTextBox.TabIndex = 5;
            this.heightTextBox.Text = "3.0";
            // 
            // heightSetButton
            // 
            this.heightSetButton.Location = new System.Drawing.Point(288, 6);
            this.heightSetButton.Name = "heightSetButton";
            this.heightSetButton.Size = new System.Drawing.Size(60, 23);
            this.heightSetButton.TabIndex = 6;
            this.heightSetButton.Text = "高さ";
            this.heightSetButton.UseVisualStyleBackColor = true;
            this.heightSetButton.Click += new System.EventHandler(this.HeightSetButton_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(250, 15);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(53, 12);
            this.label7.TabIndex = 3;
            this.label7.Text = "測定時間";
            // 
            // timeRangeComboBox
            // 
            this.timeRangeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.timeRangeComboBox.FormattingEnabled = true;
            this.timeRangeComboBox.Items.AddRange(new object[] {
            "8時～16時",
            "9時～15時"});
            this.timeRangeComboBox.Location = new System.Drawing.Point(310, 12);
            this.timeRangeComboBox.Name = "timeRangeComboBox";
            this.timeRangeComboBox.Size = new System.Drawing.Size(110, 20);
            this.timeRangeComboBox.TabIndex = 4;
            // 
            // settingsOutputButton
            // 
            this.settingsOutputButton.Location = new System.Drawing.Point(408, 118);
            this.settingsOutputButton.Name = "settingsOutputButton";
            this.settingsOutputButton.Size = new System.Drawing.Size(90, 25);
            this.settingsOutputButton.TabIndex = 18;
            this.settingsOutputButton.Text = "設定内容";
            this.settingsOutputButton.UseVisualStyleBackColor = true;
            this.settingsOutputButton.Click += new System.EventHandler(this.SettingsOutputButton_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(8, 89);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(65, 12);
            this.label8.TabIndex = 10;
            this.label8.Text = "時刻日影図";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(8, 123);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(41, 12);
            this.label11.TabIndex = 14;
            this.label11.Text = "表・図";
            // 
            // helpButton
            // 
            this.helpButton.Location = new System.Drawing.Point(400, 6);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new System.Drawing.Size(75, 23);
            this.helpButton.TabIndex = 7;
            this.helpButton.Text = "ヘルプ";
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Click += new System.EventHandler(this.HelpButton_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(8, 165);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(77, 12);
            this.label5.TabIndex = 19;
            this.label5.Text = "等時間日影図";
            // 
            // shadowDrawing20Button
            // 
            this.shadowDrawing20Button.Location = new System.Drawing.Point(110, 160);
            this.shadowDrawing20Button.Name = "shadowDrawing20Button";
            this.shadowDrawing20Button.Size = new System.Drawing.Size(64, 25);
            this.shadowDrawing20Button.TabIndex = 20;
            this.shadowDrawing20Button.Text = "2時間";
            this.shadowDrawing20Button.UseVisualStyleBackColor = true;
            this.shadowDrawing20Button.Click += new System.EventHandler(this.ShadowDrawing20Button_Click);
            // 
            // shadowDrawing25Button
            // 
            this.shadowDrawing25Button.Location = new System.Drawing.Point(178, 160);
            this.shadowDrawing25Button.Name = "shadowDrawing25Button";
            this.shadowDrawing25Button.Size = new System.Drawing.Size(64, 25);
            this.shadowDrawing25Button.TabIndex = 21;
            this.shadowDrawing25Button.Text = "2.5時間";
            this.shadowDrawing25Button.UseVisualStyleBackColor = true;
            this.shadowDrawing25Button.Click += new System.EventHandler(this.ShadowDrawing25Button_Click);
            // 
            // shadowDrawing30Button
            // 
            this.shadowDrawing30Button.Location = new System.Drawing.Point(246, 160);
            this.shadowDrawing30Button.Name = "shadowDrawing30Button";
            this.shadowDrawing30Button.Size = new System.Drawing.Size(64, 25);
            this.shadowDrawing30Button.TabIndex = 22;
            this.shadowDrawing30Button.Text = "3時間";
            this.shadowDrawing30Button.UseVisualStyleBackColor = true;
            this.shadowDrawing30Button.Click += new System.EventHandler(this.ShadowDrawing30Button_Click);
            // 
            // shadowDrawing40Button
            // 
            this.shadowDrawing40Button.Location = new System.Drawing.Point(314, 160);
            this.shadowDrawing40Button.Name = "shadowDrawing40Button";
            this.shadowDrawing40Button.Size = new System.Drawing.Size(64, 25);
            this.shadowDrawing40Button.TabIndex = 23;
            this.shadowDrawing40Button.Text = "4時間";
            this.shadowDrawing40Button.UseVisualStyleBackColor = true;
            this.shadowDrawing40Button.Click += new System.EventHandler(this.ShadowDrawing40Button_Click);
            // 
            // shadowDrawing50Button
            // 
            this.shadowDrawing50Button.Location = new System.Drawing.Point(382, 160);
            this.shadowDrawing50Button.Name = "shadowDrawing50Button";
            this.shadowDrawing50Button.Size = new System.Drawing.Size(64, 25);
            this.shadowDrawing50Button.TabIndex = 24;
            this.shadowDrawing50Button.Text = "5時間";
            this.shadowDrawing50Button.UseVisualStyleBackColor = true;
            this.shadowDrawing50Button.Click += new System.EventHandler(this.ShadowDrawing50Button_Click);
            // 
            // shadowDrawingSpecifiedTimeButton
            // 
            this.shadowDrawingSpecifiedTimeButton.Location = new System.Drawing.Point(450, 160);
            this.shadowDrawingSpecifiedTimeButton.Name = "shadowDrawingSpecifiedTimeButton";
            this.shadowDrawingSpecifiedTimeButton.Size = new System.Drawing.Size(90, 25);
            this.shadowDrawingSpecifiedTimeButton.TabIndex = 25;
            this.shadowDrawingSpecifiedTimeButton.Text = "指定時間";
            this.shadowDrawingSpecifiedTimeButton.UseVisualStyleBackColor = true;
            this.shadowDrawingSpecifiedTimeButton.Click += new System.EventHandler(this.shadowDrawingSpecifiedTimeButton_Click);
            // 
            // drawRangeButton
            // 
            this.drawRangeButton.Location = new System.Drawing.Point(246, 194);
            this.drawRangeButton.Name = "drawRangeButton";
            this.drawRangeButton.Size = new System.Drawing.Size(90, 25);
            this.drawRangeButton.TabIndex = 28;
            this.drawRangeButton.Text = "範囲を指定";
            this.drawRangeButton.UseVisualStyleBackColor = true;
            this.drawRangeButton.Click += new System.EventHandler(this.DrawRangeButton_Click);
            // 
            // deleteRangeButton
            // 
            this.deleteRangeButton.Location = new System.Drawing.Point(342, 194);
            this.deleteRangeButton.Name = "deleteRangeButton";
            this.deleteRangeButton.Size = new System.Drawing.Size(90, 25);
            this.deleteRangeButton.TabIndex = 29;
            this.deleteRangeButton.Text = "範囲を削除";
            this.deleteRangeButton.UseVisualStyleBackColor = true;
            this.deleteRangeButton.Click += new System.EventHandler(this.DeleteRangeButton_Click);
            // 
            // calculationSpanLongRadioButtonA
            // 
            this.calculationSpanLongRadioButtonA.AutoSize = true;
            this.calculationSpanLongRadioButtonA.Checked = true;
            this.calculationSpanLongRadioButtonA.Location = new System.Drawing.Point(12, 18);
            this.calculationSpanLongRadioButtonA.Name = "calculationSpanLongRadioButtonA";
            this.calculationSpanLongRadioButtonA.Size = new System.Drawing.Size(67, 16);
            this.calculationSpanLongRadioButtonA.TabIndex = 0;
            this.calculationSpanLongRadioButtonA.TabStop = true;
            this.calculationSpanLongRadioButtonA.Text = "1分間隔";
            this.calculationSpanLongRadioButtonA.UseVisualStyleBackColor = true;
            // 
            // calculationSpanShortRadioButtonA
            // 
            this.calculationSpanShortRadioButtonA.AutoSize = true;
            this.calculationSpanShortRadioButtonA.Location = new System.Drawing.Point(120, 18);
            this.calculationSpanShortRadioButtonA.Name = "calculationSpanShortRadioButtonA";
            this.calculationSpanShortRadioButtonA.Size = new System.Drawing.Size(73, 16);
            this.calculationSpanShortRadioButtonA.TabIndex = 1;
            this.calculationSpanShortRadioButtonA.Text = "10秒間隔";
            this.calculationSpanShortRadioButtonA.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 199);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 26;
            this.label1.Text = "計算範囲";
            // 
            // markDotButton
            // 
            this.markDotButton.Location = new System.Drawing.Point(110, 324);
            this.markDotButton.Name = "markDotButton";
            this.markDotButton.Size = new System.Drawing.Size(90, 25);
            this.markDotButton.TabIndex = 36;
            this.markDotButton.Text = "点指定";
            this.markDotButton.UseVisualStyleBackColor = true;
            this.markDotButton.Click += new System.EventHandler(this.markDotButton_Click);
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(8, 329);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(65, 12);
            this.label12.TabIndex = 35;
            this.label12.Text = "位置の算定";
            // 
            // calculationSpanGroupBoxA
            // 
            this.calculationSpanGroupBoxA.Controls.Add(this.calculationSpanLongRadioButtonA);
            this.calculationSpanGroupBoxA.Controls.Add(this.calculationSpanShortRadioButtonA);
            this.calculationSpanGroupBoxA.Location = new System.Drawing.Point(110, 226);
            this.calculationSpanGroupBoxA.Name = "calculationSpanGroupBoxA";
            this.calculationSpanGroupBoxA.Size = new System.Drawing.Size(240, 44);
            this.calculationSpanGroupBoxA.TabIndex = 30;
            this.calculationSpanGroupBoxA.TabStop = false;
            this.calculationSpanGroupBoxA.Text = "計算間隔";
            // 
            // calculationSpanGroupBoxB
            // 
            this.calculationSpanGroupBoxB.Controls.Add(this.calculationSpanLongRadioButtonB);
            this.calculationSpanGroupBoxB.Controls.Add(this.calculationSpanShortRadioButtonB);
            this.calculationSpanGroupBoxB.Location = new System.Drawing.Point(110, 358);
            this.calculationSpanGroupBoxB.Name = "calculationSpanGroupBoxB";
            this.calculationSpanGroupBoxB.Size = new System.Drawing.Size(240, 44);
            this.calculationSpanGroupBoxB.TabIndex = 39;
            this.calculationSpanGroupBoxB.TabStop = false;
            this.calculationSpanGroupBoxB.Text = "計算間隔";
            // 
            // calculationSpanShortRadioButtonB
            // 
            this.calculationSpanShortRadioButtonB.AutoSize = true;
            this.calculationSpanShortRadioButtonB.Location = new System.Drawing.Point(120, 18);
            this.calculationSpanShortRadioButtonB.Name = "calculationSpanShortRadioButtonB";
            this.calculationSpanShortRadioButtonB.Size = new System.Drawing.Size(73, 16);
            this.calculationSpanShortRadioButtonB.TabIndex = 1;
            this.calculationSpanShortRadioButtonB.Text = "10秒間隔";
            this.calculationSpanShortRadioButtonB.UseVisualStyleBackColor = true;
            // 
            // calculationSpanLongRadioButtonB
            // 
            this.calculationSpanLongRadioButtonB.AutoSize = true;
            this.calculationSpanLongRadioButtonB.Checked = true;
            this.calculationSpanLongRadioButtonB.Location = new System.Drawing.Point(12, 18);
            this.calculationSpanLongRadioButtonB.Name = "calculationSpanLongRadioButtonB";
            this.calculationSpanLongRadioButtonB.Size = new System.Drawing.Size(67, 16);
            this.calculationSpanLongRadioButtonB.TabIndex = 0;
            this.calculationSpanLongRadioButtonB.TabStop = true;
            this.calculationSpanLongRadioButtonB.Text = "1分間隔";
            this.calculationSpanLongRadioButtonB.UseVisualStyleBackColor = true;
            // 
            // locateComputationButton
            // 
            this.locateComputationButton.Location = new System.Drawing.Point(360, 368);
            this.locateComputationButton.Name = "locateComputationButton";
            this.locateComputationButton.Size = new System.Drawing.Size(140, 25);
            this.locateComputationButton.TabIndex = 40;
            this.locateComputationButton.Text = "計算して結果を配置";
            this.locateComputationButton.UseVisualStyleBackColor = true;
            this.locateComputationButton.Click += new System.EventHandler(this.locateComputationButton_Click);
            // 
            // rangeCalculationCheckBox
            // 
            this.rangeCalculationCheckBox.AutoSize = true;
            this.rangeCalculationCheckBox.Location = new System.Drawing.Point(110, 198);
            this.rangeCalculationCheckBox.Name = "rangeCalculationCheckBox";
            this.rangeCalculationCheckBox.Size = new System.Drawing.Size(124, 16);
            this.rangeCalculationCheckBox.TabIndex = 27;
            this.rangeCalculationCheckBox.Text = "範囲を指定して計算";
            this.rangeCalculationCheckBox.UseVisualStyleBackColor = true;
            this.rangeCalculationCheckBox.CheckedChanged += new System.EventHandler(this.RangeCalculationCheckBox_CheckedChanged);
            // 
            // pitchButton
            // 
            this.pitchButton.Location = new System.Drawing.Point(246, 281);
            this.pitchButton.Name = "pitchButton";
            this.pitchButton.Size = new System.Drawing.Size(130, 25);
            this.pitchButton.TabIndex = 34;
            this.pitchButton.Text = "ピッチ情報を配置";
            this.pitchButton.UseVisualStyleBackColor = true;
            this.pitchButton.Click += new System.EventHandler(this.pitchButton_Click);
            // 
            // pitchTextBox
            // 
            this.pitchTextBox.Location = new System.Drawing.Point(110, 283);
            this.pitchTextBox.Name = "pitchTextBox";
            this.pitchTextBox.ReadOnly = true;
            this.pitchTextBox.Size = new System.Drawing.Size(80, 19);
            this.pitchTextBox.TabIndex = 32;
            this.pitchTextBox.Text = "";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(8, 287);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(65, 12);
            this.label13.TabIndex = 31;
            this.label13.Text = "測定ピッチ";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(194, 287);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(11, 12);
            this.label14.TabIndex = 33;
            this.label14.Text = "m";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(210, 329);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(29, 12);
            this.label15.TabIndex = 37;
            this.label15.Text = "番号";
            // 
            // numberingNumericUpDown
            // 
            this.numberingNumericUpDown.Location = new System.Drawing.Point(246, 326);
            this.numberingNumericUpDown.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.numberingNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numberingNumericUpDown.Name = "numberingNumericUpDown";
            this.numberingNumericUpDown.Size = new System.Drawing.Size(70, 19);
            this.numberingNumericUpDown.TabIndex = 38;
            this.numberingNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numberingNumericUpDown.ValueChanged += new System.EventHandler(this.numberingNumericUpDown_ValueChanged);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Location = new System.Drawing.Point(4, 36);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.Size = new System.Drawing.Size(572, 720);
            this.tabControl1.TabIndex = 9;
            this.tabControl1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.tabControl1_DrawItem);
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.label4);
            this.tabPage1.Controls.Add(this.seasonComboBox);
            this.tabPage1.Controls.Add(this.anySeasonTextBox);
            this.tabPage1.Controls.Add(this.label7);
            this.tabPage1.Controls.Add(this.timeRangeComboBox);
            this.tabPage1.Controls.Add(this.label6);
            this.tabPage1.Controls.Add(this.locationHeightTextBox);
            this.tabPage1.Controls.Add(this.label10);
            this.tabPage1.Controls.Add(this.spaceViewButton);
            this.tabPage1.Controls.Add(this.withBaseShapeCheckBox);
            this.tabPage1.Controls.Add(this.label8);
            this.tabPage1.Controls.Add(this.oneHourIntervalButton);
            this.tabPage1.Controls.Add(this.thirtyMinutesIntervalButton);
            this.tabPage1.Controls.Add(this.specifyTimeButton);
            this.tabPage1.Controls.Add(this.label11);
            this.tabPage1.Controls.Add(this.shadowMagnificationTableButton);
            this.tabPage1.Controls.Add(this.shadowLengthTableButton);
            this.tabPage1.Controls.Add(this.azimuthMagnificationDrawingButton);
            this.tabPage1.Controls.Add(this.settingsOutputButton);
            this.tabPage1.Controls.Add(this.label5);
            this.tabPage1.Controls.Add(this.shadowDrawing20Button);
            this.tabPage1.Controls.Add(this.shadowDrawing25Button);
            this.tabPage1.Controls.Add(this.shadowDrawing30Button);
            this.tabPage1.Controls.Add(this.shadowDrawing40Button);
            this.tabPage1.Controls.Add(this.shadowDrawing50Button);
            this.tabPage1.Controls.Add(this.shadowDrawingSpecifiedTimeButton);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.rangeCalculationCheckBox);
            this.tabPage1.Controls.Add(this.drawRangeButton);
            this.tabPage1.Controls.Add(this.deleteRangeButton);
            this.tabPage1.Controls.Add(this.calculationSpanGroupBoxA);
            this.tabPage1.Controls.Add(this.label13);
            this.tabPage1.Controls.Add(this.pitchTextBox);
            this.tabPage1.Controls.Add(this.label14);
            this.tabPage1.Controls.Add(this.pitchButton);
            this.tabPage1.Controls.Add(this.label12);
            this.tabPage1.Controls.Add(this.markDotButton);
            this.tabPage1.Controls.Add(this.label15);
            this.tabPage1.Controls.Add(this.numberingNumericUpDown);
            this.tabPage1.Controls.Add(this.calculationSpanGroupBoxB);
            this.tabPage1.Controls.Add(this.locateComputationButton);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(564, 694);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "日影図";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.locationHeightTextBox2Label);
            this.tabPage2.Controls.Add(this.locationHeightTextBox2);
            this.tabPage2.Controls.Add(this.label16);
            this.tabPage2.Controls.Add(this.spaceViewButton2);
            this.tabPage2.Controls.Add(this.withBaseShapeCheckBox2);
            this.tabPage2.Controls.Add(this.groupBox1);
            this.tabPage2.Controls.Add(this.topRoofCheckBox);
            this.tabPage2.Controls.Add(this.samplingPointNumberCheckBox);
            this.tabPage2.Controls.Add(this.samplingPointNumberUpDown);
            this.tabPage2.Controls.Add(this.drawSamplingPointNumberCheckBox);
            this.tabPage2.Controls.Add(this.label17);
            this.tabPage2.Controls.Add(this.hemisphereRadiusUpDown);
            this.tabPage2.Controls.Add(this.label26);
            this.tabPage2.Controls.Add(this.drawScaleComboBox);
            this.tabPage2.Controls.Add(this.label25);
            this.tabPage2.Controls.Add(this.label23);
            this.tabPage2.Controls.Add(this.textSizeTrackBar);
            this.tabPage2.Controls.Add(this.label27);
            this.tabPage2.Controls.Add(this.label28);
            this.tabPage2.Controls.Add(this.label29);
            this.tabPage2.Controls.Add(this.label30);
            this.tabPage2.Controls.Add(this.label24);
            this.tabPage2.Controls.Add(this.onlySkyRateCheckBox);
            this.tabPage2.Controls.Add(this.label21);
            this.tabPage2.Controls.Add(this.hatchComboBox);
            this.tabPage2.Controls.Add(this.label18);
            this.tabPage2.Controls.Add(this.scaleComboBox);
            this.tabPage2.Controls.Add(this.circularProjectionAreaCheckBox);
            this.tabPage2.Controls.Add(this.skyRateCheckBox);
            this.tabPage2.Controls.Add(this.label22);
            this.tabPage2.Controls.Add(this.triclinicTriangleCheckBox);
            this.tabPage2.Controls.Add(this.label20);
            this.tabPage2.Controls.Add(this.maxSeparateAngleComboBox);
            this.tabPage2.Controls.Add(this.drawAllPointNumberCheckBox);
            this.tabPage2.Controls.Add(this.quadratureTableCheckBox);
            this.tabPage2.Controls.Add(this.positionTableCheckBox);
            this.tabPage2.Controls.Add(this.label19);
            this.tabPage2.Controls.Add(this.solarTrajectoryCheckBox);
            this.tabPage2.Controls.Add(this.solarTrajectoryInterval10MinutesCheckBox);
            this.tabPage2.Controls.Add(this.seasonsCheckBox);
            this.tabPage2.Controls.Add(this.directCorrectionCheckBox);
            this.tabPage2.Controls.Add(this.skyMapCommandButton);
            this.tabPage2.Controls.Add(this.skyRateCompCalcButton);
            this.tabPage2.Controls.Add(this.OptionButton);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(564, 694);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "天空図";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.planRadioButton);
            this.groupBox1.Controls.Add(this.fitRadioButton);
            this.groupBox1.Location = new System.Drawing.Point(8, 44);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(240, 44);
            this.groupBox1.TabIndex = 5;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "対象建物";
            // 
            // planRadioButton
            // 
            this.planRadioButton.AutoSize = true;
            this.planRadioButton.Checked = true;
            this.planRadioButton.Location = new System.Drawing.Point(12, 18);
            this.planRadioButton.Name = "planRadioButton";
            this.planRadioButton.Size = new System.Drawing.Size(73, 16);
            this.planRadioButton.TabIndex = 0;
            this.planRadioButton.TabStop = true;
            this.planRadioButton.Text = "計画建物";
            this.planRadioButton.UseVisualStyleBackColor = true;
            this.planRadioButton.CheckedChanged += new System.EventHandler(this.planRadioButton_CheckedChanged);
            // 
            // fitRadioButton
            // 
            this.fitRadioButton.AutoSize = true;
            this.fitRadioButton.Location = new System.Drawing.Point(120, 18);
            this.fitRadioButton.Name = "fitRadioButton";
            this.fitRadioButton.Size = new System.Drawing.Size(73, 16);
            this.fitRadioButton.TabIndex = 1;
            this.fitRadioButton.Text = "適合建物";
            this.fitRadioButton.UseVisualStyleBackColor = true;
            this.fitRadioButton.CheckedChanged += new System.EventHandler(this.fitRadioButton_CheckedChanged);
            // 
            // samplingPointNumberUpDown
            // 
            this.samplingPointNumberUpDown.Enabled = false;
            this.samplingPointNumberUpDown.Location = new System.Drawing.Point(120, 100);
            this.samplingPointNumberUpDown.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.samplingPointNumberUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.samplingPointNumberUpDown.Name = "samplingPointNumberUpDown";
            this.samplingPointNumberUpDown.Size = new System.Drawing.Size(70, 19);
            this.samplingPointNumberUpDown.TabIndex = 8;
            this.samplingPointNumberUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.samplingPointNumberUpDown.ValueChanged += new System.EventHandler(this.samplingPointNumberUpDown_ValueChanged);
            // 
            // skyMapCommandButton
            // 
            this.skyMapCommandButton.Location = new System.Drawing.Point(8, 456);
            this.skyMapCommandButton.Name = "skyMapCommandButton";
            this.skyMapCommandButton.Size = new System.Drawing.Size(120, 30);
            this.skyMapCommandButton.TabIndex = 41;
            this.skyMapCommandButton.Text = "天空図作成";
            this.skyMapCommandButton.UseVisualStyleBackColor = true;
            this.skyMapCommandButton.Click += new System.EventHandler(this.skyMapCommandButton_Click);
            // 
            // directCorrectionCheckBox
            // 
            this.directCorrectionCheckBox.AutoSize = true;
            this.directCorrectionCheckBox.Enabled = false;
            this.directCorrectionCheckBox.Location = new System.Drawing.Point(310, 418);
            this.directCorrectionCheckBox.Name = "directCorrectionCheckBox";
            this.directCorrectionCheckBox.Size = new System.Drawing.Size(64, 16);
            this.directCorrectionCheckBox.TabIndex = 40;
            this.directCorrectionCheckBox.Text = "直接法";
            this.directCorrectionCheckBox.UseVisualStyleBackColor = true;
            this.directCorrectionCheckBox.CheckedChanged += new System.EventHandler(this.directCorrectionCheckBox_CheckedChanged);
            // 
            // triclinicTriangleCheckBox
            // 
            this.triclinicTriangleCheckBox.AutoSize = true;
            this.triclinicTriangleCheckBox.Location = new System.Drawing.Point(20, 334);
            this.triclinicTriangleCheckBox.Name = "triclinicTriangleCheckBox";
            this.triclinicTriangleCheckBox.Size = new System.Drawing.Size(76, 16);
            this.triclinicTriangleCheckBox.TabIndex = 30;
            this.triclinicTriangleCheckBox.Text = "三斜求積";
            this.triclinicTriangleCheckBox.UseVisualStyleBackColor = true;
            this.triclinicTriangleCheckBox.CheckedChanged += new System.EventHandler(this.triclinicTriangleCheckBox_CheckedChanged);
            // 
            // hemisphereRadiusUpDown
            // 
            this.hemisphereRadiusUpDown.Location = new System.Drawing.Point(120, 130);
            this.hemisphereRadiusUpDown.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.hemisphereRadiusUpDown.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.hemisphereRadiusUpDown.Name = "hemisphereRadiusUpDown";
            this.hemisphereRadiusUpDown.Size = new System.Drawing.Size(70, 19);
            this.hemisphereRadiusUpDown.TabIndex = 11;
            this.hemisphereRadiusUpDown.Value = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.hemisphereRadiusUpDown.ValueChanged += new System.EventHandler(this.hemisphereRadiusUpDown_ValueChanged);
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(8, 133);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(97, 12);
            this.label17.TabIndex = 10;
            this.label17.Text = "天空図の半径(mm)";
            // 
            // positionTableCheckBox
            // 
            this.positionTableCheckBox.AutoSize = true;
            this.positionTableCheckBox.Enabled = false;
            this.positionTableCheckBox.Location = new System.Drawing.Point(260, 362);
            this.positionTableCheckBox.Name = "positionTableCheckBox";
            this.positionTableCheckBox.Size = new System.Drawing.Size(88, 16);
            this.positionTableCheckBox.TabIndex = 35;
            this.positionTableCheckBox.Text = "建物位置表";
            this.positionTableCheckBox.UseVisualStyleBackColor = true;
            this.positionTableCheckBox.CheckedChanged += new System.EventHandler(this.positionTableCheckBox_CheckedChanged);
            // 
            // quadratureTableCheckBox
            // 
            this.quadratureTableCheckBox.AutoSize = true;
            this.quadratureTableCheckBox.Enabled = false;
            this.quadratureTableCheckBox.Location = new System.Drawing.Point(150, 362);
            this.quadratureTableCheckBox.Name = "quadratureTableCheckBox";
            this.quadratureTableCheckBox.Size = new System.Drawing.Size(88, 16);
            this.quadratureTableCheckBox.TabIndex = 34;
            this.quadratureTableCheckBox.Text = "三斜求積表";
            this.quadratureTableCheckBox.UseVisualStyleBackColor = true;
            this.quadratureTableCheckBox.CheckedChanged += new System.EventHandler(this.quadratureTableCheckBox_CheckedChanged);
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(220, 251);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(53, 12);
            this.label18.TabIndex = 25;
            this.label18.Text = "目盛間隔";
            // 
            // scaleComboBox
            // 
            this.scaleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.scaleComboBox.FormattingEnabled = true;
            this.scaleComboBox.Items.AddRange(new object[] {
            "10°",
            "15°",
            "30°",
            ""});
            this.scaleComboBox.Location = new System.Drawing.Point(280, 248);
            this.scaleComboBox.Name = "scaleComboBox";
            this.scaleComboBox.Size = new System.Drawing.Size(70, 20);
            this.scaleComboBox.TabIndex = 26;
            this.scaleComboBox.SelectedIndexChanged += new System.EventHandler(this.scaleComboBox_SelectedIndexChanged);
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(8, 251);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(65, 12);
            this.label21.TabIndex = 23;
            this.label21.Text = "ハッチング";
            // 
            // hatchComboBox
            // 
            this.hatchComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.hatchComboBox.FormattingEnabled = true;
            this.hatchComboBox.Items.AddRange(new object[] {
            "",
            "1°",
            "2°",
            "3°",
            "5°",
            "10°"});
            this.hatchComboBox.Location = new System.Drawing.Point(120, 248);
            this.hatchComboBox.Name = "hatchComboBox";
            this.hatchComboBox.Size = new System.Drawing.Size(70, 20);
            this.hatchComboBox.TabIndex = 24;
            this.hatchComboBox.SelectedIndexChanged += new System.EventHandler(this.hatchComboBox_SelectedIndexChanged);
            // 
            // circularProjectionAreaCheckBox
            // 
            this.circularProjectionAreaCheckBox.AutoSize = true;
            this.circularProjectionAreaCheckBox.Checked = true;
            this.circularProjectionAreaCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.circularProjectionAreaCheckBox.Location = new System.Drawing.Point(8, 280);
            this.circularProjectionAreaCheckBox.Name = "circularProjectionAreaCheckBox";
            this.circularProjectionAreaCheckBox.Size = new System.Drawing.Size(100, 16);
            this.circularProjectionAreaCheckBox.TabIndex = 27;
            this.circularProjectionAreaCheckBox.Text = "水平円射影面積";
            this.circularProjectionAreaCheckBox.UseVisualStyleBackColor = true;
            this.circularProjectionAreaCheckBox.CheckedChanged += new System.EventHandler(this.circularProjectionAreaCheckBox_CheckedChanged);
            // 
            // skyRateCheckBox
            // 
            this.skyRateCheckBox.AutoSize = true;
            this.skyRateCheckBox.Checked = true;
            this.skyRateCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.skyRateCheckBox.Location = new System.Drawing.Point(150, 280);
            this.skyRateCheckBox.Name = "skyRateCheckBox";
            this.skyRateCheckBox.Size = new System.Drawing.Size(64, 16);
            this.skyRateCheckBox.TabIndex = 28;
            this.skyRateCheckBox.Text = "天空率";
            this.skyRateCheckBox.UseVisualStyleBackColor = true;
            this.skyRateCheckBox.CheckedChanged += new System.EventHandler(this.skyRateCheckBox_CheckedChanged);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(8, 396);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(89, 12);
            this.label19.TabIndex = 36;
            this.label19.Text = "太陽軌跡の作図";
            // 
            // seasonsCheckBox
            // 
            this.seasonsCheckBox.AutoSize = true;
            this.seasonsCheckBox.Enabled = false;
            this.seasonsCheckBox.Location = new System.Drawing.Point(200, 418);
            this.seasonsCheckBox.Name = "seasonsCheckBox";
            this.seasonsCheckBox.Size = new System.Drawing.Size(88, 16);
            this.seasonsCheckBox.TabIndex = 39;
            this.seasonsCheckBox.Text = "春秋分・夏至";
            this.seasonsCheckBox.UseVisualStyleBackColor = true;
            this.seasonsCheckBox.CheckedChanged += new System.EventHandler(this.seasonsCheckBox_CheckedChanged);
            // 
            // solarTrajectoryCheckBox
            // 
            this.solarTrajectoryCheckBox.AutoSize = true;
            this.solarTrajectoryCheckBox.Location = new System.Drawing.Point(20, 418);
            this.solarTrajectoryCheckBox.Name = "solarTrajectoryCheckBox";
            this.solarTrajectoryCheckBox.Size = new System.Drawing.Size(76, 16);
            this.solarTrajectoryCheckBox.TabIndex = 37;
            this.solarTrajectoryCheckBox.Text = "太陽軌跡";
            this.solarTrajectoryCheckBox.UseVisualStyleBackColor = true;
            this.solarTrajectoryCheckBox.CheckedChanged += new System.EventHandler(this.solarTrajectoryCheckBox_CheckedChanged);
            // 
            // topRoofCheckBox
            // 
            this.topRoofCheckBox.AutoSize = true;
            this.topRoofCheckBox.Checked = true;
            this.topRoofCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.topRoofCheckBox.Location = new System.Drawing.Point(262, 62);
            this.topRoofCheckBox.Name = "topRoofCheckBox";
            this.topRoofCheckBox.Size = new System.Drawing.Size(124, 16);
            this.topRoofCheckBox.TabIndex = 6;
            this.topRoofCheckBox.Text = "建物内部で上が屋根";
            this.topRoofCheckBox.UseVisualStyleBackColor = true;
            this.topRoofCheckBox.CheckedChanged += new System.EventHandler(this.topRoofCheckBox_CheckedChanged);
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(8, 312);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(101, 12);
            this.label22.TabIndex = 29;
            this.label22.Text = "三斜求積図の作成";
            // 
            // drawAllPointNumberCheckBox
            // 
            this.drawAllPointNumberCheckBox.AutoSize = true;
            this.drawAllPointNumberCheckBox.Enabled = false;
            this.drawAllPointNumberCheckBox.Location = new System.Drawing.Point(20, 362);
            this.drawAllPointNumberCheckBox.Name = "drawAllPointNumberCheckBox";
            this.drawAllPointNumberCheckBox.Size = new System.Drawing.Size(112, 16);
            this.drawAllPointNumberCheckBox.TabIndex = 33;
            this.drawAllPointNumberCheckBox.Text = "全頂点に方位番号";
            this.drawAllPointNumberCheckBox.UseVisualStyleBackColor = true;
            this.drawAllPointNumberCheckBox.CheckedChanged += new System.EventHandler(this.drawAllPointNumberCheckBox_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 12);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(29, 12);
            this.label2.TabIndex = 0;
            this.label2.Text = "緯度";
            // 
            // latitudeTextBox
            // 
            this.latitudeTextBox.Location = new System.Drawing.Point(40, 8);
            this.latitudeTextBox.Name = "latitudeTextBox";
            this.latitudeTextBox.Size = new System.Drawing.Size(50, 19);
            this.latitudeTextBox.TabIndex = 1;
            this.latitudeTextBox.Text = "35.7";
            // 
            // DueNorthButton
            // 
            this.DueNorthButton.Location = new System.Drawing.Point(108, 6);
            this.DueNorthButton.Name = "DueNorthButton";
            this.DueNorthButton.Size = new System.Drawing.Size(60, 23);
            this.DueNorthButton.TabIndex = 3;
            this.DueNorthButton.Text = "真北";
            this.DueNorthButton.UseVisualStyleBackColor = true;
            this.DueNorthButton.Click += new System.EventHandler(this.DueNorthButton_Click);
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(92, 12);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(11, 12);
            this.label9.TabIndex = 2;
            this.label9.Text = "°";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(150, 335);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(65, 12);
            this.label20.TabIndex = 31;
            this.label20.Text = "最大分割角";
            // 
            // maxSeparateAngleComboBox
            // 
            this.maxSeparateAngleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.maxSeparateAngleComboBox.Enabled = false;
            this.maxSeparateAngleComboBox.FormattingEnabled = true;
            this.maxSeparateAngleComboBox.Items.AddRange(new object[] {
            "5°",
            "10°"});
            this.maxSeparateAngleComboBox.Location = new System.Drawing.Point(220, 332);
            this.maxSeparateAngleComboBox.Name = "maxSeparateAngleComboBox";
            this.maxSeparateAngleComboBox.Size = new System.Drawing.Size(70, 20);
            this.maxSeparateAngleComboBox.TabIndex = 32;
            this.maxSeparateAngleComboBox.SelectedIndexChanged += new System.EventHandler(this.maxSeparateAngleComboBox_SelectedIndexChanged);
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(220, 133);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(53, 12);
            this.label26.TabIndex = 12;
            this.label26.Text = "作図倍率";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(354, 133);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(17, 12);
            this.label25.TabIndex = 14;
            this.label25.Text = "倍";
            // 
            // drawScaleComboBox
            // 
            this.drawScaleComboBox.FormattingEnabled = true;
            this.drawScaleComboBox.Items.AddRange(new object[] {
            "1",
            "10",
            "20",
            "30",
            "50",
            "100",
            "200",
            "300",
            "500",
            "1000"});
            this.drawScaleComboBox.Location = new System.Drawing.Point(280, 130);
            this.drawScaleComboBox.Name = "drawScaleComboBox";
            this.drawScaleComboBox.Size = new System.Drawing.Size(70, 20);
            this.drawScaleComboBox.TabIndex = 13;
            this.drawScaleComboBox.Text = "50";
            this.drawScaleComboBox.SelectedIndexChanged += new System.EventHandler(this.drawScaleComboBox_SelectedIndexChanged);
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(8, 165);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(77, 12);
            this.label23.TabIndex = 15;
            this.label23.Text = "文字の大きさ";
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(302, 204);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(17, 12);
            this.label30.TabIndex = 20;
            this.label30.Text = "3.0";
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(241, 204);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(17, 12);
            this.label29.TabIndex = 19;
            this.label29.Text = "2.0";
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(179, 204);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(17, 12);
            this.label28.TabIndex = 18;
            this.label28.Text = "1.0";
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(118, 204);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(17, 12);
            this.label27.TabIndex = 17;
            this.label27.Text = "0.5";
            // 
            // textSizeTrackBar
            // 
            this.textSizeTrackBar.LargeChange = 10;
            this.textSizeTrackBar.Location = new System.Drawing.Point(114, 158);
            this.textSizeTrackBar.Maximum = 300;
            this.textSizeTrackBar.Name = "textSizeTrackBar";
            this.textSizeTrackBar.Size = new System.Drawing.Size(210, 45);
            this.textSizeTrackBar.TabIndex = 16;
            this.textSizeTrackBar.TickFrequency = 100;
            this.textSizeTrackBar.Value = 100;
            this.textSizeTrackBar.ValueChanged += new System.EventHandler(this.textSizeTrackBar_ValueChanged);
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(328, 204);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(17, 12);
            this.label24.TabIndex = 21;
            this.label24.Text = "倍";
            // 
            // samplingPointNumberCheckBox
            // 
            this.samplingPointNumberCheckBox.AutoSize = true;
            this.samplingPointNumberCheckBox.Location = new System.Drawing.Point(8, 102);
            this.samplingPointNumberCheckBox.Name = "samplingPointNumberCheckBox";
            this.samplingPointNumberCheckBox.Size = new System.Drawing.Size(76, 16);
            this.samplingPointNumberCheckBox.TabIndex = 7;
            this.samplingPointNumberCheckBox.Text = "測定点番号";
            this.samplingPointNumberCheckBox.UseVisualStyleBackColor = true;
            this.samplingPointNumberCheckBox.CheckedChanged += new System.EventHandler(this.samplingPointNumberCheckBox_CheckedChanged);
            // 
            // skyRateCompCalcButton
            // 
            this.skyRateCompCalcButton.Location = new System.Drawing.Point(136, 456);
            this.skyRateCompCalcButton.Name = "skyRateCompCalcButton";
            this.skyRateCompCalcButton.Size = new System.Drawing.Size(120, 30);
            this.skyRateCompCalcButton.TabIndex = 42;
            this.skyRateCompCalcButton.Text = "天空率の比較";
            this.skyRateCompCalcButton.UseVisualStyleBackColor = true;
            this.skyRateCompCalcButton.Click += new System.EventHandler(this.skyRateCompCalcButton_Click);
            // 
            // solarTrajectoryInterval10MinutesCheckBox
            // 
            this.solarTrajectoryInterval10MinutesCheckBox.AutoSize = true;
            this.solarTrajectoryInterval10MinutesCheckBox.Enabled = false;
            this.solarTrajectoryInterval10MinutesCheckBox.Location = new System.Drawing.Point(110, 418);
            this.solarTrajectoryInterval10MinutesCheckBox.Name = "solarTrajectoryInterval10MinutesCheckBox";
            this.solarTrajectoryInterval10MinutesCheckBox.Size = new System.Drawing.Size(70, 16);
            this.solarTrajectoryInterval10MinutesCheckBox.TabIndex = 38;
            this.solarTrajectoryInterval10MinutesCheckBox.Text = "10分間隔";
            this.solarTrajectoryInterval10MinutesCheckBox.UseVisualStyleBackColor = true;
            this.solarTrajectoryInterval10MinutesCheckBox.CheckedChanged += new System.EventHandler(this.solarTrajectoryInterval10MinutesCheckBox_CheckedChanged);
            // 
            // onlySkyRateCheckBox
            // 
            this.onlySkyRateCheckBox.AutoSize = true;
            this.onlySkyRateCheckBox.Location = new System.Drawing.Point(8, 226);
            this.onlySkyRateCheckBox.Name = "onlySkyRateCheckBox";
            this.onlySkyRateCheckBox.Size = new System.Drawing.Size(76, 16);
            this.onlySkyRateCheckBox.TabIndex = 22;
            this.onlySkyRateCheckBox.Text = "天空率のみ";
            this.onlySkyRateCheckBox.UseVisualStyleBackColor = true;
            this.onlySkyRateCheckBox.CheckedChanged += new System.EventHandler(this.onlySkyRateCheckBox_CheckedChanged);
            // 
            // resetButton
            // 
            this.resetButton.Location = new System.Drawing.Point(481, 6);
            this.resetButton.Name = "resetButton";
            this.resetButton.Size = new System.Drawing.Size(90, 23);
            this.resetButton.TabIndex = 8;
            this.resetButton.Text = "初期値に戻す";
            this.resetButton.UseVisualStyleBackColor = true;
            this.resetButton.Click += new System.EventHandler(this.resetButton_Click);
            // 
            // withBaseShapeCheckBox
            // 
            this.withBaseShapeCheckBox.AutoSize = true;
            this.withBaseShapeCheckBox.Location = new System.Drawing.Point(360, 45);
            this.withBaseShapeCheckBox.Name = "withBaseShapeCheckBox";
            this.withBaseShapeCheckBox.Size = new System.Drawing.Size(118, 16);
            this.withBaseShapeCheckBox.TabIndex = 9;
            this.withBaseShapeCheckBox.Text = "0m高の図形も表示";
            this.withBaseShapeCheckBox.UseVisualStyleBackColor = true;
            // 
            // spaceViewButton
            // 
            this.spaceViewButton.Location = new System.Drawing.Point(250, 42);
            this.spaceViewButton.Name = "spaceViewButton";
            this.spaceViewButton.Size = new System.Drawing.Size(100, 23);
            this.spaceViewButton.TabIndex = 8;
            this.spaceViewButton.Text = "立体図を表示";
            this.spaceViewButton.UseVisualStyleBackColor = true;
            this.spaceViewButton.Click += new System.EventHandler(this.SpaceViewButton_Click);
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(154, 47);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(11, 12);
            this.label10.TabIndex = 7;
            this.label10.Text = "m";
            // 
            // locationHeightTextBox
            // 
            this.locationHeightTextBox.Location = new System.Drawing.Point(90, 44);
            this.locationHeightTextBox.Name = "locationHeightTextBox";
            this.locationHeightTextBox.Size = new System.Drawing.Size(60, 19);
            this.locationHeightTextBox.TabIndex = 6;
            this.locationHeightTextBox.Text = "0.0";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(8, 47);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(77, 12);
            this.label6.TabIndex = 5;
            this.label6.Text = "測定面の高さ";
            // 
            // withBaseShapeCheckBox2
            // 
            this.withBaseShapeCheckBox2.AutoSize = true;
            this.withBaseShapeCheckBox2.Location = new System.Drawing.Point(360, 13);
            this.withBaseShapeCheckBox2.Name = "withBaseShapeCheckBox2";
            this.withBaseShapeCheckBox2.Size = new System.Drawing.Size(118, 16);
            this.withBaseShapeCheckBox2.TabIndex = 4;
            this.withBaseShapeCheckBox2.Text = "0m高の図形も表示";
            this.withBaseShapeCheckBox2.UseVisualStyleBackColor = true;
            // 
            // spaceViewButton2
            // 
            this.spaceViewButton2.Location = new System.Drawing.Point(250, 10);
            this.spaceViewButton2.Name = "spaceViewButton2";
            this.spaceViewButton2.Size = new System.Drawing.Size(100, 23);
            this.spaceViewButton2.TabIndex = 3;
            this.spaceViewButton2.Text = "立体図を表示";
            this.spaceViewButton2.UseVisualStyleBackColor = true;
            this.spaceViewButton2.Click += new System.EventHandler(this.SpaceViewButton_Click);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(154, 15);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(11, 12);
            this.label16.TabIndex = 2;
            this.label16.Text = "m";
            // 
            // locationHeightTextBox2
            // 
            this.locationHeightTextBox2.Location = new System.Drawing.Point(90, 12);
            this.locationHeightTextBox2.Name = "locationHeightTextBox2";
            this.locationHeightTextBox2.Size = new System.Drawing.Size(60, 19);
            this.locationHeightTextBox2.TabIndex = 1;
            this.locationHeightTextBox2.Text = "0.0";
            this.locationHeightTextBox2.TextChanged += new System.EventHandler(this.locationHeightTextBox2_TextChanged);
            // 
            // locationHeightTextBox2Label
            // 
            this.locationHeightTextBox2Label.AutoSize = true;
            this.locationHeightTextBox2Label.Location = new System.Drawing.Point(8, 15);
            this.locationHeightTextBox2Label.Name = "locationHeightTextBox2Label";
            this.locationHeightTextBox2Label.Size = new System.Drawing.Size(77, 12);
            this.locationHeightTextBox2Label.TabIndex = 0;
            this.locationHeightTextBox2Label.Text = "測定面の高さ";
            // 
            // drawSamplingPointNumberCheckBox
            // 
            this.drawSamplingPointNumberCheckBox.AutoSize = true;
            this.drawSamplingPointNumberCheckBox.Checked = true;
            this.drawSamplingPointNumberCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.drawSamplingPointNumberCheckBox.Enabled = false;
            this.drawSamplingPointNumberCheckBox.Location = new System.Drawing.Point(200, 102);
            this.drawSamplingPointNumberCheckBox.Name = "drawSamplingPointNumberCheckBox";
            this.drawSamplingPointNumberCheckBox.Size = new System.Drawing.Size(112, 16);
            this.drawSamplingPointNumberCheckBox.TabIndex = 9;
            this.drawSamplingPointNumberCheckBox.Text = "測定点番号を作図";
            this.drawSamplingPointNumberCheckBox.UseVisualStyleBackColor = true;
            this.drawSamplingPointNumberCheckBox.CheckedChanged += new System.EventHandler(this.drawSamplingPointNumberCheckBox_CheckedChanged);
            // 
            // OptionButton
            // 
            this.OptionButton.Location = new System.Drawing.Point(264, 456);
            this.OptionButton.Name = "OptionButton";
            this.OptionButton.Size = new System.Drawing.Size(100, 30);
            this.OptionButton.TabIndex = 43;
            this.OptionButton.Text = "オプション";
            this.OptionButton.UseVisualStyleBackColor = true;
            this.OptionButton.Click += new System.EventHandler(this.OptionButton_Click);
            // 
            // DockingBarUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.label2);
            this.Controls.Add(this.latitudeTextBox);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.DueNorthButton);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.heightTextBox);
            this.Controls.Add(this.heightSetButton);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.resetButton);
            this.Controls.Add(this.tabControl1);
            this.Name = "DockingBarUserControl";
            this.Size = new System.Drawing.Size(580, 760);
            ((System.ComponentModel.ISupportInitialize)(this.numberingNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.samplingPointNumberUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hemisphereRadiusUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.textSizeTrackBar)).EndInit();
            this.calculationSpanGroupBoxA.ResumeLayout(false);
            this.calculationSpanGroupBoxA.PerformLayout();
            this.calculationSpanGroupBoxB.ResumeLayout(false);
            this.calculationSpanGroupBoxB.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
