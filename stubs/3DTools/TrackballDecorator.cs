// Stands in for the 3DTools library: a Decorator that turns, scales and moves the camera of its Viewport3D.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace RC3DUserControl
{
    /// <summary>
    /// Holds a Viewport3D (Content) and keeps one transform, scale then rotation then translation,
    /// that it sets on the viewport's camera, also on a camera set later. The buttons of
    /// UserControl1 call SetRotation, SetScale, Move and InitTransform; a mouse drag does the same:
    /// left turns (trackball), right scales (drag up = nearer), middle moves.
    /// Turning and scaling act about the world origin, moving along the world axes.
    /// </summary>
    public class TrackballDecorator : Decorator
    {
        private readonly ScaleTransform3D scale = new ScaleTransform3D();
        private readonly QuaternionRotation3D rotation = new QuaternionRotation3D();
        private readonly TranslateTransform3D translate = new TranslateTransform3D();
        private readonly Transform3DGroup transform = new Transform3DGroup();

        private static readonly DependencyPropertyDescriptor CameraDescriptor =
            DependencyPropertyDescriptor.FromProperty(Viewport3D.CameraProperty, typeof(Viewport3D));

        private Point lastPoint;
        private MouseButton? dragButton;

        public TrackballDecorator()
        {
            transform.Children.Add(scale);
            transform.Children.Add(new RotateTransform3D(rotation));
            transform.Children.Add(translate);
        }

        /// <summary>The decorated element, a Viewport3D whose camera gets Transform.</summary>
        public UIElement Content
        {
            get { return Child; }
            set
            {
                if (Child is Viewport3D oldViewport) CameraDescriptor.RemoveValueChanged(oldViewport, OnCameraChanged);
                Child = value;
                if (value is Viewport3D viewport) CameraDescriptor.AddValueChanged(viewport, OnCameraChanged);
                AttachCamera();
            }
        }

        /// <summary>The kept scale; its ScaleX is the current zoom factor of the camera.</summary>
        public ScaleTransform3D ScaleTransform { get { return scale; } }

        /// <summary>Back to no scale, no rotation and no move.</summary>
        public void InitTransform()
        {
            scale.ScaleX = scale.ScaleY = scale.ScaleZ = 1.0;
            rotation.Quaternion = Quaternion.Identity;
            translate.OffsetX = translate.OffsetY = translate.OffsetZ = 0.0;
            AttachCamera();
        }

        /// <summary>Turns the camera further by angle degrees about a world axis.</summary>
        public void SetRotation(Vector3D axis, double angle)
        {
            if (axis.Length < 1e-12 || angle == 0.0) return;
            rotation.Quaternion = new Quaternion(axis, angle) * rotation.Quaternion;
            AttachCamera();
        }

        /// <summary>Multiplies the scale by factor (above 1 moves the camera away from the origin).</summary>
        public void SetScale(double factor)
        {
            if (factor <= 0.0 || double.IsNaN(factor) || double.IsInfinity(factor)) return;
            scale.ScaleX *= factor;
            scale.ScaleY *= factor;
            scale.ScaleZ *= factor;
            AttachCamera();
        }

        /// <summary>Moves the camera by (x, y, z) world units.</summary>
        public void Move(double x, double y, double z)
        {
            translate.OffsetX += x;
            translate.OffsetY += y;
            translate.OffsetZ += z;
            AttachCamera();
        }

        private void OnCameraChanged(object sender, EventArgs e)
        {
            AttachCamera();
        }

        // Puts the kept transform on the viewport's camera (a frozen camera is replaced by a copy).
        private void AttachCamera()
        {
            Viewport3D viewport = Child as Viewport3D;
            Camera camera = viewport?.Camera;
            if (camera == null || camera.Transform == transform) return;
            if (camera.IsFrozen)
            {
                camera = camera.Clone();
                camera.Transform = transform;
                viewport.Camera = camera;   // raises OnCameraChanged, which then finds it joined
                return;
            }
            camera.Transform = transform;
        }

        // Paints a transparent background so that drags over empty parts of the view arrive too.
        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Brushes.Transparent, null, new Rect(RenderSize));
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            base.OnMouseDown(e);
            if (dragButton != null) return;
            dragButton = e.ChangedButton;
            lastPoint = e.GetPosition(this);
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            if (dragButton != e.ChangedButton) return;
            dragButton = null;
            ReleaseMouseCapture();
            e.Handled = true;
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            dragButton = null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragButton == null || ActualWidth <= 0 || ActualHeight <= 0) return;
            Point point = e.GetPosition(this);
            if (dragButton == MouseButton.Left) DragRotate(lastPoint, point);
            else if (dragButton == MouseButton.Right) SetScale(Math.Exp((point.Y - lastPoint.Y) / ActualHeight));
            else if (dragButton == MouseButton.Middle) DragMove(lastPoint, point);
            lastPoint = point;
        }

        // Trackball: both points go onto a sphere over the view; the scene turns from one to the
        // other, so the camera turns the other way about the same axis, taken into world space.
        private void DragRotate(Point from, Point to)
        {
            Vector3D v1 = ToSphere(from);
            Vector3D v2 = ToSphere(to);
            Vector3D axis = Vector3D.CrossProduct(v1, v2);
            double angle = Vector3D.AngleBetween(v1, v2);
            if (axis.Length < 1e-9 || angle < 1e-9) return;
            GetCameraBasis(out Vector3D right, out Vector3D up, out Vector3D back);
            Vector3D worldAxis = axis.X * right + axis.Y * up + axis.Z * back;
            SetRotation(worldAxis, -angle);
        }

        // Moves the camera against the drag in the view plane, about one view width per drag across.
        private void DragMove(Point from, Point to)
        {
            GetCameraBasis(out Vector3D right, out Vector3D up, out Vector3D back);
            double size = 2.0 * scale.ScaleX;
            Vector3D move = -(to.X - from.X) / ActualWidth * size * right + (to.Y - from.Y) / ActualHeight * size * up;
            Move(move.X, move.Y, move.Z);
        }

        private Vector3D ToSphere(Point p)
        {
            double x = p.X / (ActualWidth / 2.0) - 1.0;
            double y = 1.0 - p.Y / (ActualHeight / 2.0);
            double z2 = 1.0 - x * x - y * y;
            Vector3D v = new Vector3D(x, y, z2 > 0.0 ? Math.Sqrt(z2) : 0.0);
            v.Normalize();
            return v;
        }

        // The camera's right, up and backward directions in world space, after the kept rotation.
        private void GetCameraBasis(out Vector3D right, out Vector3D up, out Vector3D back)
        {
            Vector3D look = new Vector3D(0, 0, -1);
            Vector3D upDirection = new Vector3D(0, 1, 0);
            if ((Child as Viewport3D)?.Camera is ProjectionCamera camera)
            {
                look = camera.LookDirection;
                upDirection = camera.UpDirection;
            }
            Matrix3D turn = Matrix3D.Identity;
            turn.Rotate(rotation.Quaternion);
            look = turn.Transform(look);
            upDirection = turn.Transform(upDirection);
            right = Vector3D.CrossProduct(look, upDirection);
            if (right.Length < 1e-12) right = turn.Transform(new Vector3D(1, 0, 0));
            right.Normalize();
            up = Vector3D.CrossProduct(right, look);
            up.Normalize();
            back = -look;
            back.Normalize();
        }
    }
}
