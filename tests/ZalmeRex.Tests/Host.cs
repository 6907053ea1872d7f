/*
 * Runs the host's main window in the test process: the constructor deletes saved settings, opens a
 * drawing from the test folder and takes the add-in's panel from its docking bar. The helpers find
 * panel controls by name, click buttons and feed points and text to the current command, failing
 * the test when an input is rejected. A timer answers any message box that opens and records its
 * text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Command;
using RootPro.RootProCAD.Geometry;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalmeRex.Tests
{
    /// <summary>
    /// Starts the host's main window on a drawing with the add-in loaded from the test folder, the way
    /// RootProCAD.exe does, and gives the panel's buttons and the command bar's inputs as a person would.
    /// Message boxes are answered (OK / the given answer) and their texts kept in Messages.
    /// </summary>
    public sealed class Host : IDisposable
    {
        public static readonly string Folder = Path.GetDirectoryName(typeof(Host).Assembly.Location);
        public readonly MainForm Form;
        public readonly UserControl Panel;
        public readonly List<string> Messages = new List<string>();
        public DialogResult Answer = DialogResult.OK;
        /// <summary>
        /// This is a Windows Forms timer, so it ticks on the UI thread, also inside a modal message
        /// box's own loop; that lets a box opened by a click be closed while the click is still
        /// running.
        /// </summary>
        readonly Timer closer = new Timer { Interval = 50 };

        public Host(string drawing = "example.rpcd", bool freshSettings = true)
        {
            // Pass false to start with whatever an earlier host saved.
            if (freshSettings)
                foreach (string f in Directory.GetFiles(Folder, "ZalmeRex*Settings.xml")) File.Delete(f);
            Form = new MainForm(drawing == null ? null : Path.Combine(Folder, drawing), Folder);
            Form.Show();
            Application.DoEvents();
            // This throws if the add-in added no bar with this name, because Find then returns
            // null.
            Panel = Form.DockingBars.Find("ZalmeRexDockingBar").UserCtrl;
            closer.Tick += CloseMessageBoxes;
            closer.Start();
        }

        public Document Doc => Form.Documents.ActiveDocument;
        public Command Command => Form.CommandManager.CurrentCommand;
        /// <summary>
        /// The search covers nested controls, and Single throws unless exactly one control has the
        /// name.
        /// </summary>
        public T Get<T>(string name) where T : Control => (T)Panel.Controls.Find(name, true).Single();
        public void Click(string button) { Get<Button>(button).PerformClick(); Application.DoEvents(); }
        public void Set(string textBox, string text) => Get<Control>(textBox).Text = text;
        /// <summary>
        /// InputPoint returns false when the command does not accept the point, and the assert then
        /// fails the test.
        /// </summary>
        public void Point(double x, double y) => Assert.True(Command.InputPoint(new Point2d(x, y)));
        public void Type(string text) => Assert.True(Command.InputText(text));

        /// <summary>The shapes of the current drawing, group members included.</summary>
        public List<Shape> Shapes()
        {
            var list = new List<Shape>();
            var shapes = Doc.CurrentDrawing.Shapes;
            // A null argument gives the first shape, and the loop ends when null comes back.
            for (Shape s = shapes.GetNextShape(null); s != null; s = shapes.GetNextShape(s)) list.Add(s);
            return list;
        }

        /// <summary>
        /// With no attribute, every text is returned; otherwise only texts whose "ShadowDrawing"
        /// attribute has that value.
        /// </summary>
        public List<TextShape> Texts(string attribute = null) => Shapes().OfType<TextShape>()
            .Where(t => attribute == null || Enumerable.Range(0, t.Attributes.Count)
                .Any(i => t.Attributes[i].Name == "ShadowDrawing" && t.Attributes[i].Value == attribute)).ToList();

        /// <summary>Puts height texts on the example's four building corners and sets true north to +Y.</summary>
        public void SetHeightsAndNorth(string height = "10.0")
        {
            Set("heightTextBox", height);
            foreach (var p in new[] { (0.0, 0.0), (10000.0, 0.0), (10000.0, 10000.0), (0.0, 10000.0) })
            {
                Click("heightSetButton");
                // x moves one unit toward the middle and y always goes up by one, so (10000, 0) is
                // picked at (9999, 1).
                Point(p.Item1 + (p.Item1 == 0 ? 1 : -1), p.Item2 + 1);
            }
            Click("DueNorthButton");
            Type("度分秒");
            Point(-5000, 4000);
            // Cancelling leaves no command running for the next step.
            Form.CommandManager.CancelCurrentCommand();
        }

        void CloseMessageBoxes(object sender, EventArgs e)
        {
            // OpenForms is copied first because closing a form changes it during the loop.
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (f.GetType().Name != "MessageBoxForm") continue;
                var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                // If the private field is not found, the window title is recorded instead.
                Messages.Add(text != null ? (string)text.GetValue(f) : f.Text);
                f.DialogResult = Answer;
                f.Close();
            }
        }

        public void Dispose()
        {
            // The timer is stopped before the window closes.
            closer.Stop();
            Form.Close();
            Form.Dispose();
        }
    }
}
