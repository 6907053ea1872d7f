using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Media.Media3D;

// The 立体図 dialog of the add-in. Namespace and class share the name RC3DForm: DockingBarUserControl.ShadowDrawing.cs
// needs `using RC3DForm;` for RcLine, and DockingBarUserControl.Buttons.cs creates `new RC3DForm.RC3DForm()`.
namespace RC3DForm
{
    /// <summary>One 3D line of the view: two ends, a colour and a thickness, as UserControl1.AddLines3D takes them.</summary>
    public class RcLine
    {
        public RcLine(Point3D p1, Point3D p2, System.Windows.Media.Color color, double thickness)
        {
            P1 = p1;
            P2 = p2;
            Color = color;
            Thickness = thickness;
        }

        public Point3D P1 { get; set; }
        public Point3D P2 { get; set; }
        public System.Windows.Media.Color Color { get; set; }
        public double Thickness { get; set; }
    }

    /// <summary>
    /// A dialog that shows Lines in the WPF control RC3DUserControl.UserControl1, hosted in an
    /// ElementHost that fills the form. Set AddInFullPath and Lines, then ShowDialog.
    /// </summary>
    public class RC3DForm : Form
    {
        private ElementHost elementHost;
        private RC3DUserControl.UserControl1 userControl;

        public RC3DForm()
        {
            Text = "立体図";
            ClientSize = new System.Drawing.Size(800, 600);
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            Load += RC3DForm_Load;
        }

        /// <summary>The add-in DLL's full path, handed on to UserControl1.</summary>
        public string AddInFullPath { get; set; }

        /// <summary>The lines to show; each is added with UserControl1.AddLines3D on Load.</summary>
        public List<RcLine> Lines { get; set; } = new List<RcLine>();

        private void RC3DForm_Load(object sender, EventArgs e)
        {
            userControl = new RC3DUserControl.UserControl1(AddInFullPath);
            elementHost = new ElementHost { Dock = DockStyle.Fill, Child = userControl };
            Controls.Add(elementHost);

            if (Lines == null) return;
            foreach (RcLine line in Lines)
            {
                userControl.AddLines3D(line.P1, line.P2, line.Color, line.Thickness);
            }
        }
    }
}
