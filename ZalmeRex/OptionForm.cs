/*
 * Shows eight AddInSettings values in up-down controls and writes them back, with no copy of the
 * settings kept in between. The up-downs are the only state shared by the two calls. Call
 * SetOption before ShowDialog, or the designer's default values are shown instead. Call GetOption
 * only after OK: both buttons set DialogResult, so closing needs no handler, and Cancel leaves the
 * settings object untouched.
 */
namespace ZalmeRex {
    /// <summary>
    /// オプション: edits the AddInSettings values that no panel control holds and that
    /// SetAddInSettings/GetAddInSettings carry by hand: the two marker size ratios (a marker is
    /// the text height times the ratio) and the decimal counts of the sky-map texts.
    /// The panel's OptionButton_Click calls SetOption, ShowDialog and, on OK, GetOption.
    /// </summary>
    public class OptionForm : System.Windows.Forms.Form {
        /// <summary>
        /// Stays null because InitializeComponent adds nothing to a container; Dispose checks for
        /// null before using it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox markerGroupBox;
        private System.Windows.Forms.Label positionPointMarkerSizeRatioLabel;
        private System.Windows.Forms.NumericUpDown positionPointMarkerSizeRatioUpDown;
        private System.Windows.Forms.Label positionPointMarkerSizeRatioUnitLabel;
        private System.Windows.Forms.Label samplingPointMarkerSizeRatioLabel;
        private System.Windows.Forms.NumericUpDown samplingPointMarkerSizeRatioUpDown;
        private System.Windows.Forms.Label samplingPointMarkerSizeRatioUnitLabel;
        private System.Windows.Forms.GroupBox decimalsGroupBox;
        private System.Windows.Forms.Label skymapLengthValueDecimalsLabel;
        private System.Windows.Forms.NumericUpDown skymapLengthValueDecimalsUpDown;
        private System.Windows.Forms.Label skymapTriangleLengthValueDecimalsLabel;
        private System.Windows.Forms.NumericUpDown skymapTriangleLengthValueDecimalsUpDown;
        private System.Windows.Forms.Label skymapAreaValueDecimalsLabel;
        private System.Windows.Forms.NumericUpDown skymapAreaValueDecimalsUpDown;
        private System.Windows.Forms.Label skymapAngleValueDecimalsLabel;
        private System.Windows.Forms.NumericUpDown skymapAngleValueDecimalsUpDown;
        private System.Windows.Forms.Label skyRateValueDecimalsLabel;
        private System.Windows.Forms.NumericUpDown skyRateValueDecimalsUpDown;
        private System.Windows.Forms.Label hemisphereRadiusDecimalsLabel;
        private System.Windows.Forms.NumericUpDown hemisphereRadiusDecimalsUpDown;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;

        /// <summary>
        /// All controls exist only after this call, so SetOption and GetOption must not run before
        /// construction ends.
        /// </summary>
        public OptionForm() {
            InitializeComponent();
        }

        /// <summary>
        /// 現在の設定をダイアログに表示します。A value outside an up-down's range (a hand-edited
        /// settings file) is shown as the nearest limit instead of throwing.
        /// </summary>
        public void SetOption(DockingBarUserControl.AddInSettings s) {
            // Keeps Value inside the control's limits, which would otherwise throw when set. NaN
            // fails every comparison, so it is tested first. With Minimum 0.01 and Maximum 5, 7.3
            // becomes 5, NaN and negative infinity become 0.01, and 0.255 becomes 0.26.
            decimal Fit(System.Windows.Forms.NumericUpDown upDown, double value) {
                if (double.IsNaN(value) || value < (double)upDown.Minimum) return upDown.Minimum;
                if (value > (double)upDown.Maximum) return upDown.Maximum;
                // The range checks above keep the decimal cast in range. Rounding to DecimalPlaces
                // matches what the box can show; the decimals boxes have zero places, so 2.5
                // becomes 3.
                return System.Math.Round((decimal)value, upDown.DecimalPlaces, System.MidpointRounding.AwayFromZero);
            }

            // マーカの大きさ
            this.positionPointMarkerSizeRatioUpDown.Value = Fit(this.positionPointMarkerSizeRatioUpDown, s.positionPointMarkerSizeRatio);
            this.samplingPointMarkerSizeRatioUpDown.Value = Fit(this.samplingPointMarkerSizeRatioUpDown, s.samplingPointMarkerSizeRatio);

            // 小数点以下の桁数
            this.skymapLengthValueDecimalsUpDown.Value = Fit(this.skymapLengthValueDecimalsUpDown, s.skymapLengthValueDecimals);
            this.skymapTriangleLengthValueDecimalsUpDown.Value = Fit(this.skymapTriangleLengthValueDecimalsUpDown, s.skymapTriangleLengthValueDecimals);
            this.skymapAreaValueDecimalsUpDown.Value = Fit(this.skymapAreaValueDecimalsUpDown, s.skymapAreaValueDecimals);
            this.skymapAngleValueDecimalsUpDown.Value = Fit(this.skymapAngleValueDecimalsUpDown, s.skymapAngleValueDecimals);
            this.skyRateValueDecimalsUpDown.Value = Fit(this.skyRateValueDecimalsUpDown, s.skyRateValueDecimals);
            this.hemisphereRadiusDecimalsUpDown.Value = Fit(this.hemisphereRadiusDecimalsUpDown, s.hemisphereRadiusDecimals);
        }

        /// <summary>
        /// ダイアログの値を設定に取り込みます。
        /// </summary>
        public void GetOption(DockingBarUserControl.AddInSettings s) {
            // マーカの大きさ
            s.positionPointMarkerSizeRatio = (double)this.positionPointMarkerSizeRatioUpDown.Value;
            // A two-place value such as 0.35 becomes the nearest double, and Fit rounds it back to
            // 0.35 on the next SetOption.
            s.samplingPointMarkerSizeRatio = (double)this.samplingPointMarkerSizeRatioUpDown.Value;

            // 小数点以下の桁数
            s.skymapLengthValueDecimals = (int)this.skymapLengthValueDecimalsUpDown.Value;
            // These boxes set no DecimalPlaces or Minimum, so with Fit's rounding their Value is a
            // whole number from 0 to 10 and the int cast loses nothing.
            s.skymapTriangleLengthValueDecimals = (int)this.skymapTriangleLengthValueDecimalsUpDown.Value;
            s.skymapAreaValueDecimals = (int)this.skymapAreaValueDecimalsUpDown.Value;
            s.skymapAngleValueDecimals = (int)this.skymapAngleValueDecimalsUpDown.Value;
            s.skyRateValueDecimals = (int)this.skyRateValueDecimalsUpDown.Value;
            s.hemisphereRadiusDecimals = (int)this.hemisphereRadiusDecimalsUpDown.Value;
        }

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing) {
            // When disposing is false, the call comes from the finalizer, and other managed
            // objects must not be touched.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            this.markerGroupBox = new System.Windows.Forms.GroupBox();
            this.positionPointMarkerSizeRatioLabel = new System.Windows.Forms.Label();
            this.positionPointMarkerSizeRatioUpDown = new System.Windows.Forms.NumericUpDown();
            this.positionPointMarkerSizeRatioUnitLabel = new System.Windows.Forms.Label();
            this.samplingPointMarkerSizeRatioLabel = new System.Windows.Forms.Label();
            this.samplingPointMarkerSizeRatioUpDown = new System.Windows.Forms.NumericUpDown();
            this.samplingPointMarkerSizeRatioUnitLabel = new System.Windows.Forms.Label();
            this.decimalsGroupBox = new System.Windows.Forms.GroupBox();
            this.skymapLengthValueDecimalsLabel = new System.Windows.Forms.Label();
            this.skymapLengthValueDecimalsUpDown = new System.Windows.Forms.NumericUpDown();
            this.skymapTriangleLengthValueDecimalsLabel = new System.Windows.Forms.Label();
            this.skymapTriangleLengthValueDecimalsUpDown = new System.Windows.Forms.NumericUpDown();
            this.skymapAreaValueDecimalsLabel = new System.Windows.Forms.Label();
            this.skymapAreaValueDecimalsUpDown = new System.Windows.Forms.NumericUpDown();
            this.skymapAngleValueDecimalsLabel = new System.Windows.Forms.Label();
            this.skymapAngleValueDecimalsUpDown = new System.Windows.Forms.NumericUpDown();
            this.skyRateValueDecimalsLabel = new System.Windows.Forms.Label();
            this.skyRateValueDecimalsUpDown = new System.Windows.Forms.NumericUpDown();
            this.hemisphereRadiusDecimalsLabel = new System.Windows.Forms.Label();
            this.hemisphereRadiusDecimalsUpDown = new System.Windows.Forms.NumericUpDown();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.markerGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.positionPointMarkerSizeRatioUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.samplingPointMarkerSizeRatioUpDown)).BeginInit();
            this.decimalsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.skymapLengthValueDecimalsUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.skymapTriangleLengthValueDecimalsUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.skymapAreaValueDecimalsUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.skymapAngleValueDecimalsUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.skyRateValueDecimalsUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hemisphereRadiusDecimalsUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // markerGroupBox
            // 
            this.markerGroupBox.Controls.Add(this.positionPointMarkerSizeRatioLabel);
            this.markerGroupBox.Controls.Add(this.positionPointMarkerSizeRatioUpDown);
            this.markerGroupBox.Controls.Add(this.positionPointMarkerSizeRatioUnitLabel);
            this.markerGroupBox.Controls.Add(this.samplingPointMarkerSizeRatioLabel);
            this.markerGroupBox.Controls.Add(this.samplingPointMarkerSizeRatioUpDown);
            this.markerGroupBox.Controls.Add(this.samplingPointMarkerSizeRatioUnitLabel);
            this.markerGroupBox.Location = new System.Drawing.Point(12, 12);
            this.markerGroupBox.Name = "markerGroupBox";
            this.markerGroupBox.Size = new System.Drawing.Size(416, 80);
            this.markerGroupBox.TabIndex = 0;
            this.markerGroupBox.TabStop = false;
            this.markerGroupBox.Text = "マーカーの大きさ";
            // 
            // positionPointMarkerSizeRatioLabel
            // 
            this.positionPointMarkerSizeRatioLabel.AutoSize = true;
            this.positionPointMarkerSizeRatioLabel.Location = new System.Drawing.Point(12, 24);
            this.positionPointMarkerSizeRatioLabel.Name = "positionPointMarkerSizeRatioLabel";
            this.positionPointMarkerSizeRatioLabel.Size = new System.Drawing.Size(209, 12);
            this.positionPointMarkerSizeRatioLabel.TabIndex = 0;
            this.positionPointMarkerSizeRatioLabel.Text = "位置マーカーの大きさ (天空図の中心)";
            // 
            // positionPointMarkerSizeRatioUpDown
            // 
            this.positionPointMarkerSizeRatioUpDown.DecimalPlaces = 2;
            this.positionPointMarkerSizeRatioUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            this.positionPointMarkerSizeRatioUpDown.Location = new System.Drawing.Point(250, 21);
            this.positionPointMarkerSizeRatioUpDown.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.positionPointMarkerSizeRatioUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.positionPointMarkerSizeRatioUpDown.Name = "positionPointMarkerSizeRatioUpDown";
            this.positionPointMarkerSizeRatioUpDown.Size = new System.Drawing.Size(60, 19);
            this.positionPointMarkerSizeRatioUpDown.TabIndex = 1;
            this.positionPointMarkerSizeRatioUpDown.Value = new decimal(new int[] {
            25,
            0,
            0,
            131072});
            // 
            // positionPointMarkerSizeRatioUnitLabel
            // 
            this.positionPointMarkerSizeRatioUnitLabel.AutoSize = true;
            this.positionPointMarkerSizeRatioUnitLabel.Location = new System.Drawing.Point(316, 24);
            this.positionPointMarkerSizeRatioUnitLabel.Name = "positionPointMarkerSizeRatioUnitLabel";
            this.positionPointMarkerSizeRatioUnitLabel.Size = new System.Drawing.Size(71, 12);
            this.positionPointMarkerSizeRatioUnitLabel.TabIndex = 2;
            this.positionPointMarkerSizeRatioUnitLabel.Text = "× 文字の高さ";
            // 
            // samplingPointMarkerSizeRatioLabel
            // 
            this.samplingPointMarkerSizeRatioLabel.AutoSize = true;
            this.samplingPointMarkerSizeRatioLabel.Location = new System.Drawing.Point(12, 51);
            this.samplingPointMarkerSizeRatioLabel.Name = "samplingPointMarkerSizeRatioLabel";
            this.samplingPointMarkerSizeRatioLabel.Size = new System.Drawing.Size(215, 12);
            this.samplingPointMarkerSizeRatioLabel.TabIndex = 3;
            this.samplingPointMarkerSizeRatioLabel.Text = "測定点マーカーの大きさ (測定点番号)";
            // 
            // samplingPointMarkerSizeRatioUpDown
            // 
            this.samplingPointMarkerSizeRatioUpDown.DecimalPlaces = 2;
            this.samplingPointMarkerSizeRatioUpDown.Increment = new decimal(new int[] {
            5,
            0,
            0,
            131072});
            this.samplingPointMarkerSizeRatioUpDown.Location = new System.Drawing.Point(250, 48);
            this.samplingPointMarkerSizeRatioUpDown.Maximum = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.samplingPointMarkerSizeRatioUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            this.samplingPointMarkerSizeRatioUpDown.Name = "samplingPointMarkerSizeRatioUpDown";
            this.samplingPointMarkerSizeRatioUpDown.Size = new System.Drawing.Size(60, 19);
            this.samplingPointMarkerSizeRatioUpDown.TabIndex = 4;
            this.samplingPointMarkerSizeRatioUpDown.Value = new decimal(new int[] {
            25,
            0,
            0,
            131072});
            // 
            // samplingPointMarkerSizeRatioUnitLabel
            // 
            this.samplingPointMarkerSizeRatioUnitLabel.AutoSize = true;
            this.samplingPointMarkerSizeRatioUnitLabel.Location = new System.Drawing.Point(316, 51);
            this.samplingPointMarkerSizeRatioUnitLabel.Name = "samplingPointMarkerSizeRatioUnitLabel";
            this.samplingPointMarkerSizeRatioUnitLabel.Size = new System.Drawing.Size(71, 12);
            this.samplingPointMarkerSizeRatioUnitLabel.TabIndex = 5;
            this.samplingPointMarkerSizeRatioUnitLabel.Text = "× 文字の高さ";
            // 
            // decimalsGroupBox
            // 
            this.decimalsGroupBox.Controls.Add(this.skymapLengthValueDecimalsLabel);
            this.decimalsGroupBox.Controls.Add(this.skymapLengthValueDecimalsUpDown);
            this.decimalsGroupBox.Controls.Add(this.skymapTriangleLengthValueDecimalsLabel);
            this.decimalsGroupBox.Controls.Add(this.skymapTriangleLengthValueDecimalsUpDown);
            this.decimalsGroupBox.Controls.Add(this.skymapAreaValueDecimalsLabel);
            this.decimalsGroupBox.Controls.Add(this.skymapAreaValueDecimalsUpDown);
            this.decimalsGroupBox.Controls.Add(this.skymapAngleValueDecimalsLabel);
            this.decimalsGroupBox.Controls.Add(this.skymapAngleValueDecimalsUpDown);
            this.decimalsGroupBox.Controls.Add(this.skyRateValueDecimalsLabel);
            this.decimalsGroupBox.Controls.Add(this.skyRateValueDecimalsUpDown);
            this.decimalsGroupBox.Controls.Add(this.hemisphereRadiusDecimalsLabel);
            this.decimalsGroupBox.Controls.Add(this.hemisphereRadiusDecimalsUpDown);
            this.decimalsGroupBox.Location = new System.Drawing.Point(12, 100);
            this.decimalsGroupBox.Name = "decimalsGroupBox";
            this.decimalsGroupBox.Size = new System.Drawing.Size(416, 184);
            this.decimalsGroupBox.TabIndex = 1;
            this.decimalsGroupBox.TabStop = false;
            this.decimalsGroupBox.Text = "天空図の数値の小数点以下の桁数";
            // 
            // skymapLengthValueDecimalsLabel
            // 
            this.skymapLengthValueDecimalsLabel.AutoSize = true;
            this.skymapLengthValueDecimalsLabel.Location = new System.Drawing.Point(12, 24);
            this.skymapLengthValueDecimalsLabel.Name = "skymapLengthValueDecimalsLabel";
            this.skymapLengthValueDecimalsLabel.Size = new System.Drawing.Size(179, 12);
            this.skymapLengthValueDecimalsLabel.TabIndex = 0;
            this.skymapLengthValueDecimalsLabel.Text = "長さ (測定面高さ・建物位置表)";
            // 
            // skymapLengthValueDecimalsUpDown
            // 
            this.skymapLengthValueDecimalsUpDown.Location = new System.Drawing.Point(250, 21);
            this.skymapLengthValueDecimalsUpDown.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.skymapLengthValueDecimalsUpDown.Name = "skymapLengthValueDecimalsUpDown";
            this.skymapLengthValueDecimalsUpDown.Size = new System.Drawing.Size(60, 19);
            this.skymapLengthValueDecimalsUpDown.TabIndex = 1;
            this.skymapLengthValueDecimalsUpDown.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // skymapTriangleLengthValueDecimalsLabel
            // 
            this.skymapTriangleLengthValueDecimalsLabel.AutoSize = true;
            this.skymapTriangleLengthValueDecimalsLabel.Location = new System.Drawing.Point(12, 50);
            this.skymapTriangleLengthValueDecimalsLabel.Name = "skymapTriangleLengthValueDecimalsLabel";
            this.skymapTriangleLengthValueDecimalsLabel.Size = new System.Drawing.Size(149, 12);
            this.skymapTriangleLengthValueDecimalsLabel.TabIndex = 2;
            this.skymapTriangleLengthValueDecimalsLabel.Text = "三斜の底辺・高さ (mm)";
            // 
            // skymapTriangleLengthValueDecimalsUpDown
            // 
            this.skymapTriangleLengthValueDecimalsUpDown.Location = new System.Drawing.Point(250, 47);
            this.skymapTriangleLengthValueDecimalsUpDown.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.skymapTriangleLengthValueDecimalsUpDown.Name = "skymapTriangleLengthValueDecimalsUpDown";
            this.skymapTriangleLengthValueDecimalsUpDown.Size = new System.Drawing.Size(60, 19);
            this.skymapTriangleLengthValueDecimalsUpDown.TabIndex = 3;
            this.skymapTriangleLengthValueDecimalsUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            // 
            // skymapAreaValueDecimalsLabel
            // 
            this.skymapAreaValueDecimalsLabel.AutoSize = true;
            this.skymapAreaValueDecimalsLabel.Location = new System.Drawing.Point(12, 76);
            this.skymapAreaValueDecimalsLabel.Name = "skymapAreaValueDecimalsLabel";
            this.skymapAreaValueDecimalsLabel.Size = new System.Drawing.Size(65, 12);
            this.skymapAreaValueDecimalsLabel.TabIndex = 4;
            this.skymapAreaValueDecimalsLabel.Text = "面積 (mm2)";
            // 
            // skymapAreaValueDecimalsUpDown
            // 
            this.skymapAreaValueDecimalsUpDown.Location = new System.Drawing.Point(250, 73);
            this.skymapAreaValueDecimalsUpDown.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.skymapAreaValueDecimalsUpDown.Name = "skymapAreaValueDecimalsUpDown";
            this.skymapAreaValueDecimalsUpDown.Size = new System.Drawing.Size(60, 19);
            this.skymapAreaValueDecimalsUpDown.TabIndex = 5;
            this.skymapAreaValueDecimalsUpDown.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // skymapAngleValueDecimalsLabel
            // 
            this.skymapAngleValueDecimalsLabel.AutoSize = true;
            this.skymapAngleValueDecimalsLabel.Location = new System.Drawing.Point(12, 102);
            this.skymapAngleValueDecimalsLabel.Name = "skymapAngleValueDecimalsLabel";
            this.skymapAngleValueDecimalsLabel.Size = new System.Drawing.Size(173, 12);
            this.skymapAngleValueDecimalsLabel.TabIndex = 6;
            this.skymapAngleValueDecimalsLabel.Text = "方位角・仰角・扇形中心角 (°)";
            // 
            // skymapAngleValueDecimalsUpDown
            // 
            this.skymapAngleValueDecimalsUpDown.Location = new System.Drawing.Point(250, 99);
            this.skymapAngleValueDecimalsUpDown.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.skymapAngleValueDecimalsUpDown.Name = "skymapAngleValueDecimalsUpDown";
            this.skymapAngleValueDecimalsUpDown.Size = new System.Drawing.Size(60, 19);
            this.skymapAngleValueDecimalsUpDown.TabIndex = 7;
            this.skymapAngleValueDecimalsUpDown.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // skyRateValueDecimalsLabel
            // 
            this.skyRateValueDecimalsLabel.AutoSize = true;
            this.skyRateValueDecimalsLabel.Location = new System.Drawing.Point(12, 128);
            this.skyRateValueDecimalsLabel.Name = "skyRateValueDecimalsLabel";
            this.skyRateValueDecimalsLabel.Size = new System.Drawing.Size(65, 12);
            this.skyRateValueDecimalsLabel.TabIndex = 8;
            this.skyRateValueDecimalsLabel.Text = "天空率 (%)";
            // 
            // skyRateValueDecimalsUpDown
            // 
            this.skyRateValueDecimalsUpDown.Location = new System.Drawing.Point(250, 125);
            this.skyRateValueDecimalsUpDown.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.skyRateValueDecimalsUpDown.Name = "skyRateValueDecimalsUpDown";
            this.skyRateValueDecimalsUpDown.Size = new System.Drawing.Size(60, 19);
            this.skyRateValueDecimalsUpDown.TabIndex = 9;
            this.skyRateValueDecimalsUpDown.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // hemisphereRadiusDecimalsLabel
            // 
            this.hemisphereRadiusDecimalsLabel.AutoSize = true;
            this.hemisphereRadiusDecimalsLabel.Location = new System.Drawing.Point(12, 154);
            this.hemisphereRadiusDecimalsLabel.Name = "hemisphereRadiusDecimalsLabel";
            this.hemisphereRadiusDecimalsLabel.Size = new System.Drawing.Size(137, 12);
            this.hemisphereRadiusDecimalsLabel.TabIndex = 10;
            this.hemisphereRadiusDecimalsLabel.Text = "天空図半径(R) (実寸mm)";
            // 
            // hemisphereRadiusDecimalsUpDown
            // 
            this.hemisphereRadiusDecimalsUpDown.Location = new System.Drawing.Point(250, 151);
            this.hemisphereRadiusDecimalsUpDown.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.hemisphereRadiusDecimalsUpDown.Name = "hemisphereRadiusDecimalsUpDown";
            this.hemisphereRadiusDecimalsUpDown.Size = new System.Drawing.Size(60, 19);
            this.hemisphereRadiusDecimalsUpDown.TabIndex = 11;
            this.hemisphereRadiusDecimalsUpDown.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(272, 296);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(353, 296);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "キャンセル";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // OptionForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(440, 331);
            this.Controls.Add(this.markerGroupBox);
            this.Controls.Add(this.decimalsGroupBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "オプション";
            this.markerGroupBox.ResumeLayout(false);
            this.markerGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.positionPointMarkerSizeRatioUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.samplingPointMarkerSizeRatioUpDown)).EndInit();
            this.decimalsGroupBox.ResumeLayout(false);
            this.decimalsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.skymapLengthValueDecimalsUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.skymapTriangleLengthValueDecimalsUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.skymapAreaValueDecimalsUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.skymapAngleValueDecimalsUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.skyRateValueDecimalsUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hemisphereRadiusDecimalsUpDown)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
