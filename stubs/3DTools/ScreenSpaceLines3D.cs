// Stands in for the 3DTools library: a ModelVisual3D that draws line pairs as thin unlit prisms.
using System;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace RC3DUserControl
{
    /// <summary>
    /// Draws Points taken two at a time (p0-p1, p2-p3, ...) as thin square prisms in Color, with
    /// no lights needed. Thickness counts roughly as pixels at the view UserControl1 starts with
    /// (WorldUnitsPerThickness world units each); the width is fixed in world units, so it grows and
    /// shrinks with zoom. The inherited Visual3D.Transform moves the lines.
    /// </summary>
    public class ScreenSpaceLines3D : ModelVisual3D
    {
        private const double WorldUnitsPerThickness = 0.004;

        private Point3DCollection points;
        private Color color = Colors.Black;
        private double thickness = 1.0;

        public ScreenSpaceLines3D()
        {
            Points = new Point3DCollection();
        }

        /// <summary>The line ends, two per line; a last odd point is left out.</summary>
        public Point3DCollection Points
        {
            get { return points; }
            set
            {
                if (points != null && !points.IsFrozen) points.Changed -= OnPointsChanged;
                points = value ?? new Point3DCollection();
                if (!points.IsFrozen) points.Changed += OnPointsChanged;
                Rebuild();
            }
        }

        public Color Color
        {
            get { return color; }
            set { color = value; Rebuild(); }
        }

        public double Thickness
        {
            get { return thickness; }
            set { thickness = value; Rebuild(); }
        }

        private void OnPointsChanged(object sender, EventArgs e)
        {
            Rebuild();
        }

        private void Rebuild()
        {
            MeshGeometry3D mesh = new MeshGeometry3D();
            double half = Math.Max(thickness, 0.0) * WorldUnitsPerThickness / 2.0;
            for (int i = 0; i + 1 < points.Count; i += 2)
            {
                AddSegment(mesh, points[i], points[i + 1], half);
            }

            // Black diffuse (no lights are needed) plus the colour as emission gives the plain colour.
            MaterialGroup material = new MaterialGroup();
            material.Children.Add(new DiffuseMaterial(Brushes.Black));
            material.Children.Add(new EmissiveMaterial(new SolidColorBrush(color)));
            Content = new GeometryModel3D(mesh, material) { BackMaterial = material };
        }

        // Four long faces around the segment, corners at +u, +v, -u, -v from each end.
        private static void AddSegment(MeshGeometry3D mesh, Point3D p1, Point3D p2, double half)
        {
            Vector3D direction = p2 - p1;
            if (direction.Length < 1e-12 || half <= 0.0) return;
            Vector3D u = Vector3D.CrossProduct(direction, new Vector3D(0, 0, 1));
            if (u.Length < 1e-9 * direction.Length) u = Vector3D.CrossProduct(direction, new Vector3D(1, 0, 0));
            u.Normalize();
            Vector3D v = Vector3D.CrossProduct(direction, u);
            v.Normalize();
            u *= half;
            v *= half;

            Vector3D[] corners = { u, v, -u, -v };
            int start = mesh.Positions.Count;
            foreach (Vector3D c in corners) mesh.Positions.Add(p1 + c);
            foreach (Vector3D c in corners) mesh.Positions.Add(p2 + c);
            for (int k = 0; k < 4; k++)
            {
                int a = start + k, b = start + (k + 1) % 4;
                int a2 = a + 4, b2 = b + 4;
                mesh.TriangleIndices.Add(a); mesh.TriangleIndices.Add(b); mesh.TriangleIndices.Add(b2);
                mesh.TriangleIndices.Add(a); mesh.TriangleIndices.Add(b2); mesh.TriangleIndices.Add(a2);
            }
        }
    }
}
