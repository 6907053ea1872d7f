/*
 * Shows 3D line segments in a Viewport3D wrapped in a TrackballDecorator, with fixed origin axes
 * that a checkbox toggles. Callers add segments through AddLines3D, and all of them share one
 * Transform3DGroup. The rotate, zoom and pan buttons, and the matching public methods, pass each
 * step through functionMode. In mode 0 the step goes to the trackball decorator, so the whole view
 * moves, axes included. In mode 1 the step edits the shared group, so only the added segments
 * move, and Reset rebuilds that group and calls the decorator's InitTransform.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace RC3DUserControl
{
    /// <summary>
    /// Interaction logic for UserControl1.xaml
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        TrackballDecorator trackballDecorator;
        Viewport3D mainViewport;

        private string        addInFullPath;

        private ScreenSpaceLines3D lineX;
        private ScreenSpaceLines3D lineY;
        private ScreenSpaceLines3D lineZ;

        /// <summary>
        /// Holds segments added through AddLines3D. The axis lines are kept out of this list, so
        /// model-mode steps never move them.
        /// </summary>
        private List<ScreenSpaceLines3D> modelLines = new List<ScreenSpaceLines3D>();

        /// <summary>
        /// 0 means camera mode and 1 means model mode; the field starts at 0.
        /// </summary>
        private int functionMode;

        private PerspectiveCamera myPCamera;

        /// <summary>
        /// Shared by every model line. Its children run in order: scale, then translate, then one
        /// RotateTransform3D per model rotation step. A point p therefore ends at R(s·p + t).
        /// </summary>
        private Transform3DGroup linesTransformGroup;
        private ScaleTransform3D linesTransformScale;
        private TranslateTransform3D linesTransformTranslate;

        //axes
        private static readonly Dictionary<string, Vector3D> Axes = new Dictionary<string, Vector3D>
        {
            { "-x", Vector3D.Parse("-1,0,0") },
            { "+x", Vector3D.Parse("1,0,0") },
            { "-y", Vector3D.Parse("0,-1,0") }, 
            { "+y", Vector3D.Parse("0,1,0") },
            { "-z", Vector3D.Parse("0,0,-1") },
            { "+z", Vector3D.Parse("0,0,1") },
        };

        public UserControl1(string addInFullPath)
        {
            this.addInFullPath = addInFullPath;
            InitializeComponent();
            
            Grid MainGrid = this.Content as Grid;
            
            // The viewport has to exist before the camera and the axis lines are attached to it,
            // and it sits inside the decorator so the trackball can act on it.
            mainViewport = new Viewport3D();
            trackballDecorator = new TrackballDecorator();
            MainGrid.Children.Add(trackballDecorator);
            trackballDecorator.Content = mainViewport;
            
            // Pushes the default mode 0 into the label and menu checks.
            SetFunctionMode(functionMode);
            
            InitializeCamera();
            InitializeLinesTransform();

            // If Axis_CheckBox_Checked is attached to this box, checking it draws the axes, which
            // needs mainViewport built above.
            AxisCheckBox.IsChecked = true;
        }
        
        //add-inのcsファイルから、dllを探索させる
        private System.Reflection.Assembly ResolveAssembly(object sender, ResolveEventArgs args)
        {
            // Looks for 3DTools.dll in the folder of addInFullPath and loads it from there,
            // whatever assembly args names.
            var libLoc = System.IO.Path.GetDirectoryName(addInFullPath) + @"\3DTools.dll";
            return System.Reflection.Assembly.LoadFrom(libLoc);
        }

        //camera
        void InitializeCamera()
        {
            // The world is z-up. The camera sits 2.5 units back on -y and 1 unit up, looking along
            // +y and tilted slightly down toward the origin.
            Point3D position = new Point3D(0, -2.5, 1);
            Vector3D lookDirection = new Vector3D(0, 1, -0.2);
            Vector3D upDirection = new Vector3D(0, 0, 1);
            double fov = 50.0;
            myPCamera = new PerspectiveCamera(position, lookDirection, upDirection, fov);

            // Anything more than 10 units from the camera is clipped.
            myPCamera.FarPlaneDistance = 10.0;
            mainViewport.Camera = myPCamera;
        }

        //linesTransform
        void InitializeLinesTransform()
        {
            // Creates a new group rather than clearing the old one, so lines still holding the old
            // group keep it until they are reassigned.
            linesTransformGroup = new Transform3DGroup();
            
            linesTransformScale = new ScaleTransform3D();
            linesTransformGroup.Children.Add(linesTransformScale);

            linesTransformTranslate = new TranslateTransform3D();
            linesTransformGroup.Children.Add(linesTransformTranslate);
        }
        //---------------------------------------------------------------------
        //axis settings
        private void Axis_CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SetOriginAxisLines();
        }
        private void Axis_CheckBox_UnChecked(object sender, RoutedEventArgs e)
        {
            RemoveOriginAxisLines();
        }

        //管理側からも使われます
        public void SetOriginAxisLines()
        {
            // Axes already shown are taken away first, so they are never doubled.
            RemoveOriginAxisLines();
            // Axis length in world units. These lines get no Transform, so they stay at the origin
            // in model mode.
            double length = 0.2;

            //X
            lineX = new ScreenSpaceLines3D();
            lineX.Points.Add(new Point3D(0, 0, 0));
            lineX.Points.Add(new Point3D(length, 0, 0));
            lineX.Color = Colors.Orange;
            lineX.Thickness = 1;
            mainViewport.Children.Add(lineX);

            //Y
            lineY = new ScreenSpaceLines3D();
            lineY.Points.Add(new Point3D(0, 0, 0));
            lineY.Points.Add(new Point3D(0, length, 0));
            lineY.Color = Colors.Green;
            lineY.Thickness = 1;
            mainViewport.Children.Add(lineY);

            //Z
            lineZ = new ScreenSpaceLines3D();
            lineZ.Points.Add(new Point3D(0, 0, 0));
            lineZ.Points.Add(new Point3D(0, 0, length));
            lineZ.Color = Colors.Blue;
            lineZ.Thickness = 1;
            mainViewport.Children.Add(lineZ);
        }

        //管理側からも使われます
        public void RemoveOriginAxisLines()
        {
            // Each axis is removed only if present, so calling this with no axes shown does
            // nothing.
            if (lineX != null) { mainViewport.Children.Remove(lineX); lineX = null; }
            if (lineY != null) { mainViewport.Children.Remove(lineY); lineY = null; }
            if (lineZ != null) { mainViewport.Children.Remove(lineZ); lineZ = null; }
        }
        //---------------------------------------------------------------------

        //管理側からも使われます
        public void AddLines3D(Point3D p1, Point3D p2, Color color, double thickness)
        {
            ScreenSpaceLines3D lines = new ScreenSpaceLines3D();
            lines.Points.Add(p1);
            lines.Points.Add(p2);
            lines.Color = color;
            lines.Thickness = thickness;

            // The line takes the model's current transform, so it lines up with the others.
            lines.Transform = linesTransformGroup;
            modelLines.Add(lines);
            mainViewport.Children.Add(lines);
        }

        //---------------------------------------------------------------------
        //functions
        private void modeCxmOpened(object sender, RoutedEventArgs e)
        {

        }

        private void Mode_Click(object sender, RoutedEventArgs e)
        {
            string parameter = (string)((MenuItem)sender).CommandParameter;
            // Any other CommandParameter leaves the mode unchanged.
            if (parameter == "Camera"){ SetFunctionMode(0); }
            else if (parameter == "Model"){ SetFunctionMode(1); }
        }

        public void SetFunctionMode(int mode)
        {
            // A mode other than 0 or 1 changes neither the field nor the UI.
            if (mode == 0)
            {
                functionMode = 0;
                modeTextBlock.Text = "Mode:Camera";
                cxmItemCamera.IsChecked = true;
                cxmItemModel.IsChecked = false;
            }
            else if (mode == 1)
            {
                functionMode = 1;
                modeTextBlock.Text = "Mode:Model";
                cxmItemCamera.IsChecked = false;
                cxmItemModel.IsChecked = true;
            }
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            InitTransform();
        }

        private void InitTransform()
        {
            trackballDecorator.InitTransform();

            // Rotations pile up as extra group children, one per step, so a reset needs a fresh
            // group. Every line must then be pointed at it.
            InitializeLinesTransform();
            foreach (ScreenSpaceLines3D lines in modelLines)
            {
                lines.Transform = linesTransformGroup;
            }
        }  


        //rotation
        private void Rotate_Click(object sender, RoutedEventArgs e)
        {
            // The sender must be a RepeatButton, or the cast throws. Holding the button repeats
            // the step.
            string parameter = (string)((System.Windows.Controls.Primitives.RepeatButton)sender).CommandParameter;
            RotationFunction(parameter);
        }

        //Zoom
        private void Zoom_Click(object sender, RoutedEventArgs e)
        {
            string parameter = (string)((System.Windows.Controls.Primitives.RepeatButton)sender).CommandParameter;
            ZoomFunction(parameter);
        }
        //Pan
        private void Pan_Click(object sender, RoutedEventArgs e)
        {
            string parameter = (string)((System.Windows.Controls.Primitives.RepeatButton)sender).CommandParameter;
            PanFunction(parameter);
        }
        //--------------------------------------------------------------
        //functions

        public void RotationFunction(string parameter)
        {
            // functionMode only ever holds 0 or 1, so exactly one branch runs.
            if (functionMode == 0){ RotationCamera(parameter); }
            else if (functionMode == 1){ RotationModel(parameter); }
        }

        public void ZoomFunction(string parameter)
        {
            if (functionMode == 0){ ZoomCamera(parameter); }
            else if (functionMode == 1){ ZoomModel(parameter); }
        }

        public void PanFunction(string parameter)
        {
            if (functionMode == 0){ PanCamera(parameter); }
            else if (functionMode == 1){ PanModel(parameter); }
        }

        public void RotationCamera(string parameter)
        {
            // Throws KeyNotFoundException for any parameter other than the six Axes keys.
            Vector3D axis = Axes[parameter];
            double change = 5;


            trackballDecorator.SetRotation(axis, change);
        }

        public void ZoomCamera(string parameter)
        {
            double rangeOfChange = 1.0;

            // The mapping here is the reverse of ZoomModel: "-" passes 1.1 and "+" passes 0.9. Any
            // other parameter passes 1.0.
            if (parameter == "-"){ rangeOfChange = 1.1; }
            else if (parameter == "+"){ rangeOfChange = 0.9; }

            // The limit is checked before scaling, so the scale can overshoot it by one step. For
            // example, 4.9 grows to 5.39 before growth is blocked.
            if (rangeOfChange < 1.0 && trackballDecorator.ScaleTransform.ScaleX < 0.05){ return; }
            if (rangeOfChange > 1.0 && trackballDecorator.ScaleTransform.ScaleX > 5.0){ return; }

            trackballDecorator.SetScale(rangeOfChange);
        }

        public void PanCamera(string parameter)
        {
            double change = 0.1;

            double x = 0.0;
            double y = 0.0;
            double z = 0.0;

            // One axis moves by ±0.1 per click. An unknown parameter calls Move(0, 0, 0).
            if (parameter == "-x"){ x = -1.0 * change; }
            else if (parameter == "+x"){ x = change; }
            else if (parameter == "-y"){ y = -1.0 * change; }
            else if (parameter == "+y"){ y = change; }
            else if (parameter == "-z"){ z = -1.0 * change; }
            else if (parameter == "+z"){ z = change; }

            trackballDecorator.Move(x, y, z);
        }

        public void RotationModel(string parameter)
        {            
            Vector3D axis = Axes[parameter];
            double change = 5;

            // AxisAngleRotation3D takes degrees, so each step adds 5° about a world axis through
            // the origin. Because it comes after the translate, a panned model swings around the
            // origin instead of around itself.
            AxisAngleRotation3D rotateValue = new AxisAngleRotation3D(axis, change);
            linesTransformGroup.Children.Add(new RotateTransform3D(rotateValue));

            foreach (ScreenSpaceLines3D lines in modelLines)
            {
                lines.Transform = linesTransformGroup;
            }
        }

        public void ZoomModel(string parameter)
        {
            double rangeOfChange = 1.0;

            // Starting from 1.0, 29 shrink steps reach about 0.047 (0.9^29) before the guard stops
            // them. 17 growth steps reach about 5.05 (1.1^17).
            if (parameter == "-"){ rangeOfChange = 0.9; }
            else if (parameter == "+"){ rangeOfChange = 1.1; }

            // Only ScaleX is tested, because all three axes always scale by the same factor.
            if (rangeOfChange < 1.0 && linesTransformScale.ScaleX < 0.05){ return; }
            if (rangeOfChange > 1.0 && linesTransformScale.ScaleX > 5.0){ return; }
            
            // The scale is the group's first child, so zooming leaves the pan offset untouched and
            // scales about the model's own origin.
            linesTransformScale.ScaleX *= rangeOfChange;
            linesTransformScale.ScaleY *= rangeOfChange;
            linesTransformScale.ScaleZ *= rangeOfChange;

            foreach (ScreenSpaceLines3D lines in modelLines)
            {
                lines.Transform = linesTransformGroup;
            }
        }

        public void PanModel(string parameter)
        {
            double change = 0.1;

            double x = 0.0;
            double y = 0.0;
            double z = 0.0;

            if (parameter == "-x"){ x = -1.0 * change; }
            else if (parameter == "+x"){ x = change; }
            else if (parameter == "-y"){ y = -1.0 * change; }
            else if (parameter == "+y"){ y = change; }
            else if (parameter == "-z"){ z = -1.0 * change; }
            else if (parameter == "+z"){ z = change; }

            // The offset sits before the rotations, so a change Δt moves the lines by R·Δt, along
            // the model's rotated axes. Three "+x" clicks give OffsetX = 0.3.
            linesTransformTranslate.OffsetX += x;
            linesTransformTranslate.OffsetY += y;
            linesTransformTranslate.OffsetZ += z;

            foreach (ScreenSpaceLines3D lines in modelLines)
            {
                lines.Transform = linesTransformGroup;
            }
        }
        //--------------------------------------------------------------
    }
}
