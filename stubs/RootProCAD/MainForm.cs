// Stands in for the host CAD: the plain main window that loads the add-ins and lets a person use them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using RootPro.RootProCAD.Geometry;

namespace RootPro.RootProCAD
{
    /// <summary>
    /// The main window: menus, the view of the active drawing, the docking bars and the command bar.
    /// A test creates it with a drawing path (null for a new default document) and the folder to load
    /// add-ins from, then works through CommandManager, Documents, DockingBars and AddIns.
    /// </summary>
    public class MainForm : Form
    {
        private const double PickTolerancePixels = 8.0;

        private readonly Host host;
        private readonly MenuStrip menu;
        private readonly ToolStripMenuItem macroMenu;
        private readonly Canvas view;
        private readonly Panel commandBar;
        private readonly Label promptLabel;
        private readonly Label coordinateLabel;
        private readonly ComboBox groupComboBox;
        private readonly ComboBox itemComboBox;
        private readonly TextBox inputTextBox;
        private string[] commandBarSignature = new string[0];
        private bool updatingCommandBar;
        private bool shutDown;
        private Document watchedDocument;
        private Drawing shownDrawing;
        private double centerX;
        private double centerY;
        private double pixelsPerUnit = 1.0;

        public MainForm(string drawingPath)
            : this(drawingPath, null)
        {
        }

        /// <summary>Opens the drawing (null: a new default document) and loads the add-ins of the folder (null: the exe's folder).</summary>
        public MainForm(string drawingPath, string addInFolder)
        {
            host = new Host();

            Text = "RootProCAD";
            Size = new Size(1400, 900);
            KeyPreview = true;

            menu = new MenuStrip();
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("File");
            fileMenu.DropDownItems.Add("Open...", null, (sender, e) => OpenDrawing());
            fileMenu.DropDownItems.Add("Save", null, (sender, e) => SaveDrawing(false));
            fileMenu.DropDownItems.Add("Save As...", null, (sender, e) => SaveDrawing(true));
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            fileMenu.DropDownItems.Add("Exit", null, (sender, e) => Close());
            ToolStripMenuItem viewMenu = new ToolStripMenuItem("View");
            viewMenu.DropDownItems.Add("Fit", null, (sender, e) => { Fit(); view.Invalidate(); });
            macroMenu = new ToolStripMenuItem("Macro");
            menu.Items.Add(fileMenu);
            menu.Items.Add(viewMenu);
            menu.Items.Add(macroMenu);
            MainMenuStrip = menu;

            view = new Canvas();
            view.Dock = DockStyle.Fill;
            view.BackColor = Color.White;
            view.Paint += View_Paint;
            view.MouseMove += View_MouseMove;
            view.MouseDown += View_MouseDown;
            view.MouseWheel += View_MouseWheel;
            view.Resize += (sender, e) => Fit();

            promptLabel = new Label();
            promptLabel.Dock = DockStyle.Top;
            promptLabel.Height = 34;
            promptLabel.AutoEllipsis = true;
            coordinateLabel = new Label();
            coordinateLabel.Dock = DockStyle.Right;
            coordinateLabel.Width = 220;
            coordinateLabel.TextAlign = ContentAlignment.MiddleRight;
            groupComboBox = new ComboBox();
            groupComboBox.Dock = DockStyle.Left;
            groupComboBox.Width = 280;
            groupComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            groupComboBox.SelectedIndexChanged += GroupComboBox_SelectedIndexChanged;
            itemComboBox = new ComboBox();
            itemComboBox.Dock = DockStyle.Left;
            itemComboBox.Width = 180;
            itemComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            itemComboBox.SelectedIndexChanged += ItemComboBox_SelectedIndexChanged;
            inputTextBox = new TextBox();
            inputTextBox.Dock = DockStyle.Fill;
            inputTextBox.KeyDown += InputTextBox_KeyDown;
            Panel inputRow = new Panel();
            inputRow.Dock = DockStyle.Fill;
            inputRow.Controls.Add(inputTextBox);
            inputRow.Controls.Add(coordinateLabel);
            inputRow.Controls.Add(itemComboBox);
            inputRow.Controls.Add(groupComboBox);
            commandBar = new Panel();
            commandBar.Dock = DockStyle.Bottom;
            commandBar.Height = 62;
            commandBar.Padding = new Padding(4);
            commandBar.Controls.Add(inputRow);
            commandBar.Controls.Add(promptLabel);

            Controls.Add(view);
            Controls.Add(commandBar);
            Controls.Add(menu);
            ArrangeDocking();

            host.Documents.ActiveDocumentChanged += (sender, e) => RefreshWindow();
            host.DockingBars.Added += DockingBars_Added;
            host.CommandManager.Changed += (sender, e) => RefreshWindow();
            host.CommandManager.MacroCommandsChanged += (sender, e) => BuildMacroMenu();

            if (drawingPath == null)
                host.Documents.Add();
            else
                host.Documents.Open(Path.GetFullPath(drawingPath), false);

            host.LoadAddIns(addInFolder ?? Path.GetDirectoryName(Path.GetFullPath(typeof(MainForm).Assembly.Location)));
            RefreshWindow();
        }

        public IList<ApplicationEntryPoint> AddIns
        {
            get { return host.AddIns; }
        }

        public UI.CustomDockingBarCollection DockingBars
        {
            get { return host.DockingBars; }
        }

        public Command.CommandManager CommandManager
        {
            get { return host.CommandManager; }
        }

        public DocumentCollection Documents
        {
            get { return host.Documents; }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape)
            {
                RunInput(() => { host.CommandManager.CancelCurrentCommand(); return true; });
                e.Handled = true;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            ShutDown();
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                ShutDown();
            base.Dispose(disposing);
        }

        /// <summary>Runs each add-in's OnShutdown and disposes the docking bars' user controls, once.</summary>
        private void ShutDown()
        {
            if (shutDown)
                return;
            shutDown = true;
            host.Shutdown();
            foreach (UI.CustomDockingBar bar in host.DockingBars)
            {
                if (bar.UserCtrl != null)
                    bar.UserCtrl.Dispose();
            }
        }

        private void DockingBars_Added(object sender, UI.CustomDockingBar bar)
        {
            Controls.Add(bar);
            ArrangeDocking();
        }

        /// <summary>Docking order: the menu at the top, the command bar at the bottom, the bars at the right, the view in the rest.</summary>
        private void ArrangeDocking()
        {
            foreach (UI.CustomDockingBar bar in host.DockingBars)
                bar.BringToFront();
            view.BringToFront();
            commandBar.SendToBack();
            menu.SendToBack();
        }

        private void BuildMacroMenu()
        {
            macroMenu.DropDownItems.Clear();
            foreach (IGrouping<string, Command.MacroCommand> group in host.CommandManager.MacroCommands.GroupBy(m => m.Group))
            {
                ToolStripMenuItem groupItem = new ToolStripMenuItem(group.Key);
                foreach (Command.MacroCommand macroCommand in group)
                {
                    string name = macroCommand.Name;
                    groupItem.DropDownItems.Add(name, null, (sender, e) => RunInput(() => host.CommandManager.ExecuteMacroCommand(name)));
                }
                macroMenu.DropDownItems.Add(groupItem);
            }
        }

        private void OpenDrawing()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Drawing (*.rpcd)|*.rpcd|All files (*.*)|*.*";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;
                RunInput(() =>
                {
                    host.CommandManager.CancelCurrentCommand();
                    host.Documents.Open(dialog.FileName, false);
                    return true;
                });
            }
        }

        private void SaveDrawing(bool askPath)
        {
            Document document = host.Documents.ActiveDocument;
            if (document == null)
                return;
            string path = document.FileName;
            if (askPath || string.IsNullOrEmpty(path))
            {
                using (SaveFileDialog dialog = new SaveFileDialog())
                {
                    dialog.Filter = "Drawing (*.rpcd)|*.rpcd|All files (*.*)|*.*";
                    if (dialog.ShowDialog(this) != DialogResult.OK)
                        return;
                    path = dialog.FileName;
                }
            }
            RunInput(() => { document.Save(path); return true; });
        }

        /// <summary>Runs a person's input; an add-in's exception is shown, not thrown into the message loop.</summary>
        private bool RunInput(Func<bool> input)
        {
            bool accepted = false;
            try
            {
                accepted = input();
            }
            catch (Exception e)
            {
                MessageBox.Show(this, e.ToString(), "RootProCAD", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            RefreshWindow();
            return accepted;
        }

        /// <summary>Follows the active document (repainting when its shapes change) and its drawing (fitting a newly shown one), the title, the command bar and the view.</summary>
        private void RefreshWindow()
        {
            Document document = host.Documents.ActiveDocument;
            if (document != watchedDocument)
            {
                if (watchedDocument != null)
                    watchedDocument.Changed -= Document_Changed;
                watchedDocument = document;
                if (watchedDocument != null)
                    watchedDocument.Changed += Document_Changed;
            }
            Drawing drawing = document == null ? null : document.CurrentDrawing;
            if (drawing != shownDrawing)
            {
                shownDrawing = drawing;
                Fit();
            }
            string fileName = document == null ? null : document.FileName;
            string title = "RootProCAD - " + (string.IsNullOrEmpty(fileName) ? "(new)" : Path.GetFileName(fileName));
            if (Text != title)
                Text = title;
            UpdateCommandBar();
            view.Invalidate();
        }

        private void Document_Changed(object sender, EventArgs e)
        {
            view.Invalidate();
        }

        private void UpdateCommandBar()
        {
            Command.Command command = host.CommandManager.CurrentCommand;
            Command.ParameterItem current = command == null ? null : command.CurrentParameterItem;
            List<string> signature = new List<string>();
            string prompt = "No command";
            if (current != null)
            {
                prompt = command.Caption + " - " + current.Label + ": " + current.Description;
                Command.ListParameterItem listItem = current as Command.ListParameterItem;
                if (listItem != null)
                    prompt += "  [" + string.Join("  ", listItem.Items.Select((text, index) => index + ": " + text)) + "]";
                foreach (Command.CommandParameterGroup group in command.ParameterGroups)
                    signature.Add(group.CurrentItem.Label + " = " + ValueText(group.CurrentItem));
                signature.Add("|" + current.Index);
                foreach (Command.ParameterItem item in current.Group.Items)
                    signature.Add(item.Label);
                signature.Add("|" + current.Group.CurrentIndex);
            }
            if (promptLabel.Text != prompt)
                promptLabel.Text = prompt;
            if (signature.SequenceEqual(commandBarSignature))
                return;
            commandBarSignature = signature.ToArray();

            updatingCommandBar = true;
            groupComboBox.Items.Clear();
            itemComboBox.Items.Clear();
            if (current != null)
            {
                foreach (Command.CommandParameterGroup group in command.ParameterGroups)
                    groupComboBox.Items.Add(group.CurrentItem.Label + " = " + ValueText(group.CurrentItem));
                groupComboBox.SelectedIndex = current.Index;
                foreach (Command.ParameterItem item in current.Group.Items)
                    itemComboBox.Items.Add(item.Label);
                itemComboBox.SelectedIndex = current.Group.CurrentIndex;
            }
            groupComboBox.Enabled = current != null;
            itemComboBox.Enabled = current != null && current.Group.Items.Count > 1;
            inputTextBox.Enabled = current != null;
            updatingCommandBar = false;
        }

        private static string ValueText(Command.ParameterItem item)
        {
            if (item.IsEmpty)
                return "(none)";
            if (item is Command.PointParameterItem)
                return PointText(((Command.PointParameterItem)item).Point);
            if (item is Command.PointListParameterItem)
            {
                Command.PointListParameterItem listItem = (Command.PointListParameterItem)item;
                return listItem.Points.Length + " points" + (listItem.Complete ? "" : " ...");
            }
            if (item is Command.ListParameterItem)
            {
                Command.ListParameterItem listItem = (Command.ListParameterItem)item;
                return listItem.Items[listItem.SelectedIndex];
            }
            if (item is Command.TextParameterItem)
                return "\"" + ((Command.TextParameterItem)item).Text + "\"";
            if (item is Command.LengthParameterItem)
                return ((Command.LengthParameterItem)item).Length.ToString(CultureInfo.InvariantCulture);
            if (item is Command.DoubleParameterItem)
                return ((Command.DoubleParameterItem)item).Value.ToString(CultureInfo.InvariantCulture);
            if (item is Command.ShapeParameterItem)
                return ((Command.ShapeParameterItem)item).Shape.Shape.GetType().Name;
            return "";
        }

        private static string PointText(Point2d point)
        {
            return point.X.ToString("0.###", CultureInfo.InvariantCulture) + "," + point.Y.ToString("0.###", CultureInfo.InvariantCulture);
        }

        private void GroupComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Command.Command command = host.CommandManager.CurrentCommand;
            if (updatingCommandBar || command == null)
                return;
            int index = groupComboBox.SelectedIndex;
            RunInput(() => command.SelectParameterGroup(index));
            inputTextBox.Focus();
        }

        private void ItemComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Command.Command command = host.CommandManager.CurrentCommand;
            if (updatingCommandBar || command == null)
                return;
            int index = itemComboBox.SelectedIndex;
            RunInput(() => command.SelectGroupItem(index));
            inputTextBox.Focus();
        }

        private void InputTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Enter)
                return;
            e.SuppressKeyPress = true;
            Command.Command command = host.CommandManager.CurrentCommand;
            if (command == null)
                return;
            string typed = inputTextBox.Text;
            if (RunInput(() => command.InputText(typed)))
                inputTextBox.Clear();
            else
                System.Media.SystemSounds.Beep.Play();
        }

        private void View_MouseMove(object sender, MouseEventArgs e)
        {
            Point2d point = ToDrawing(e.Location);
            coordinateLabel.Text = PointText(point);
            Command.Command command = host.CommandManager.CurrentCommand;
            if (command != null)
                RunInput(() => { command.MoveMouse(point, PickTolerancePixels / pixelsPerUnit); return true; });
        }

        private void View_MouseDown(object sender, MouseEventArgs e)
        {
            Command.Command command = host.CommandManager.CurrentCommand;
            if (e.Button != MouseButtons.Left || command == null)
                return;
            Point2d point = ToDrawing(e.Location);
            RunInput(() => command.InputPoint(point, PickTolerancePixels / pixelsPerUnit));
            inputTextBox.Focus();
        }

        /// <summary>The wheel zooms about the cursor.</summary>
        private void View_MouseWheel(object sender, MouseEventArgs e)
        {
            Point2d before = ToDrawing(e.Location);
            pixelsPerUnit *= e.Delta > 0 ? 1.25 : 0.8;
            Point2d after = ToDrawing(e.Location);
            centerX += before.X - after.X;
            centerY += before.Y - after.Y;
            view.Invalidate();
        }

        /// <summary>Fits the active drawing into the view.</summary>
        private void Fit()
        {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            Action<double, double> add = (x, y) =>
            {
                minX = Math.Min(minX, x);
                minY = Math.Min(minY, y);
                maxX = Math.Max(maxX, x);
                maxY = Math.Max(maxY, y);
            };
            if (shownDrawing != null)
            {
                Shape shape = null;
                while ((shape = shownDrawing.Shapes.GetNextShape(shape)) != null)
                    AddExtent(shape, add);
            }
            if (minX > maxX)
            {
                minX = -10000.0;
                minY = -10000.0;
                maxX = 10000.0;
                maxY = 10000.0;
            }
            double width = Math.Max(maxX - minX, 1.0);
            double height = Math.Max(maxY - minY, 1.0);
            centerX = (minX + maxX) / 2.0;
            centerY = (minY + maxY) / 2.0;
            pixelsPerUnit = Math.Min(Math.Max(view.ClientSize.Width, 1) / (width * 1.1), Math.Max(view.ClientSize.Height, 1) / (height * 1.1));
        }

        /// <summary>Adds a shape's bounding box; an infinite or half-infinite line adds its base point.</summary>
        private static void AddExtent(Shape shape, Action<double, double> add)
        {
            if (shape is StraightLineShape)
            {
                Point2d basePoint = ((StraightLineShape)shape).BasePoint;
                add(basePoint.X, basePoint.Y);
                return;
            }
            foreach (Point2d point in shape.GetBoundingBox())
                add(point.X, point.Y);
        }

        private PointF ToScreen(Point2d point)
        {
            return new PointF(
                (float)(view.ClientSize.Width / 2.0 + (point.X - centerX) * pixelsPerUnit),
                (float)(view.ClientSize.Height / 2.0 - (point.Y - centerY) * pixelsPerUnit));
        }

        private Point2d ToDrawing(Point location)
        {
            return new Point2d(
                centerX + (location.X - view.ClientSize.Width / 2.0) / pixelsPerUnit,
                centerY - (location.Y - view.ClientSize.Height / 2.0) / pixelsPerUnit);
        }

        private void View_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            if (shownDrawing != null)
            {
                Shape shape = null;
                while ((shape = shownDrawing.Shapes.GetNextShape(shape)) != null)
                    DrawShape(g, shape, null);
            }
            Command.Command command = host.CommandManager.CurrentCommand;
            if (command != null)
            {
                foreach (Shape shape in command.RubberBandShapes)
                    DrawShape(g, shape, Color.Magenta);
            }
        }

        /// <summary>Paints a shape in its colour, or in the given colour (rubber bands).</summary>
        private void DrawShape(Graphics g, Shape shape, Color? forcedColor)
        {
            Color color = forcedColor ?? ShapeColor(shape);
            using (Pen pen = new Pen(color))
            {
                // Line type 1 is solid; the others are drawn dashed.
                if (shape is BasicShape && ((BasicShape)shape).LinetypeNumber > 1)
                    pen.DashStyle = DashStyle.Dash;
                if (shape is LineShape)
                {
                    LineShape line = (LineShape)shape;
                    g.DrawLine(pen, ToScreen(line.StartPoint), ToScreen(line.EndPoint));
                }
                else if (shape is PolylineShape)
                {
                    Point2d[] points = ((PolylineShape)shape).Points;
                    if (points.Length >= 2)
                        g.DrawLines(pen, points.Select(ToScreen).ToArray());
                }
                else if (shape is CircleShape)
                {
                    CircleShape circle = (CircleShape)shape;
                    PointF center = ToScreen(circle.Center);
                    float radius = Math.Max((float)(circle.Radius * pixelsPerUnit), 0.5f);
                    g.DrawEllipse(pen, center.X - radius, center.Y - radius, radius * 2, radius * 2);
                }
                else if (shape is StraightLineShape)
                {
                    StraightLineShape line = (StraightLineShape)shape;
                    DrawRay(g, pen, line.BasePoint, line.Angle, shape is InfiniteLineShape);
                }
                else if (shape is TextShape)
                {
                    DrawText(g, (TextShape)shape, color);
                }
                else if (shape is PointMarkerShape)
                {
                    DrawMarker(g, pen, (PointMarkerShape)shape);
                }
                else if (shape is HatchShape)
                {
                    foreach (Shape boundary in ((HatchShape)shape).Shapes)
                        DrawShape(g, boundary, color);
                }
                else if (shape is GroupShape)
                {
                    foreach (Shape member in ((GroupShape)shape).Shapes)
                        DrawShape(g, member, forcedColor);
                }
            }
        }

        private void DrawRay(Graphics g, Pen pen, Point2d basePoint, double angle, bool bothWays)
        {
            double length = (view.ClientSize.Width + view.ClientSize.Height) / pixelsPerUnit
                + Math.Abs(basePoint.X - centerX) + Math.Abs(basePoint.Y - centerY);
            double radians = angle * Math.PI / 180.0;
            Point2d end = new Point2d(basePoint.X + Math.Cos(radians) * length, basePoint.Y + Math.Sin(radians) * length);
            Point2d start = bothWays ? new Point2d(basePoint.X - Math.Cos(radians) * length, basePoint.Y - Math.Sin(radians) * length) : basePoint;
            g.DrawLine(pen, ToScreen(start), ToScreen(end));
        }

        private void DrawText(Graphics g, TextShape text, Color color)
        {
            float size = (float)(text.FontHeight * pixelsPerUnit);
            if (string.IsNullOrEmpty(text.Text) || size < 1.0f || size > 5000.0f)
                return;
            string alignment = text.Alignment.ToString();
            float horizontal = alignment.EndsWith("Left") ? 0.0f : alignment.EndsWith("Right") ? 1.0f : 0.5f;
            float vertical = alignment.StartsWith("Top") ? 0.0f : alignment.StartsWith("Middle") ? 0.5f : 1.0f;
            PointF point = ToScreen(text.Point);
            using (Font font = new Font(FontFamily.GenericSansSerif, size, GraphicsUnit.Pixel))
            using (Brush brush = new SolidBrush(color))
            {
                SizeF extent = g.MeasureString(text.Text, font, PointF.Empty, StringFormat.GenericTypographic);
                GraphicsState state = g.Save();
                g.TranslateTransform(point.X, point.Y);
                g.RotateTransform(-(float)text.Angle);
                g.DrawString(text.Text, font, brush, -horizontal * extent.Width, -vertical * extent.Height, StringFormat.GenericTypographic);
                g.Restore(state);
            }
        }

        private void DrawMarker(Graphics g, Pen pen, PointMarkerShape marker)
        {
            PointF center = ToScreen(marker.Point);
            float radius = Math.Max((float)(marker.Size * pixelsPerUnit / 2.0), 2.0f);
            string type = marker.MarkerType.ToString();
            if (type.Contains("Cross"))
            {
                g.DrawLine(pen, center.X - radius, center.Y, center.X + radius, center.Y);
                g.DrawLine(pen, center.X, center.Y - radius, center.X, center.Y + radius);
            }
            else if (type == "Point")
            {
                using (Brush brush = new SolidBrush(pen.Color))
                    g.FillEllipse(brush, center.X - radius, center.Y - radius, radius * 2, radius * 2);
            }
            else
            {
                g.DrawEllipse(pen, center.X - radius, center.Y - radius, radius * 2, radius * 2);
                if (type.StartsWith("Double"))
                    g.DrawEllipse(pen, center.X - radius / 2, center.Y - radius / 2, radius, radius);
            }
        }

        private static Color ShapeColor(Shape shape)
        {
            int number;
            if (shape is TextShape)
                number = ((TextShape)shape).ColorNumber;
            else if (shape is PointMarkerShape)
                number = ((PointMarkerShape)shape).ColorNumber;
            else if (shape is HatchShape)
                number = ((HatchShape)shape).ColorNumber;
            else if (shape is BasicShape)
                number = ((BasicShape)shape).ColorNumber;
            else
                return Color.Black;
            ColorItem item = ColorItem.FromNumber(number);
            return Color.FromArgb(item.R, item.G, item.B);
        }

        /// <summary>The view: a double-buffered surface painted by the window.</summary>
        private sealed class Canvas : Control
        {
            public Canvas()
            {
                DoubleBuffered = true;
                ResizeRedraw = true;
            }
        }
    }
}
