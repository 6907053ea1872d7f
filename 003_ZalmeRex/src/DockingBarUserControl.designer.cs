namespace ZalmeRex {
    public partial class DockingBarUserControl : System.Windows.Forms.UserControl {
        private void tabControl1_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e) {
            System.Windows.Forms.TabControl tabControl = (System.Windows.Forms.TabControl)sender;
            string tp1 = tabControl.TabPages[e.Index].Text;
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
            }
            System.Drawing.StringFormat sf = new System.Drawing.StringFormat();
            sf.Alignment = System.Drawing.StringAlignment.Center;
            sf.LineAlignment = System.Drawing.StringAlignment.Center;
            System.Drawing.Rectangle recf = e.Bounds;
            e.Graphics.DrawString(tp1, e.Font, textBrush, recf, sf);
            // 最後のタブならば、余白を消す。
            if (e.Index == tabControl.TabCount - 1) {
                System.Drawing.Brush backBrush = new System.Drawing.SolidBrush(BackColor);
                System.Drawing.Rectangle recR = tabControl.GetTabRect(e.Index);
                e.Graphics.FillRectangle(backBrush, recR.Right, 0, tabControl.Width - recR.Right, recR.Height + recR.Top);
            }
            e.Graphics.Dispose();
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
    }
}
