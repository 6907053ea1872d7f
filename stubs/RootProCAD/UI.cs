// Stands in for the host CAD: docking bars and the drawing view an add-in sees.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace RootPro.RootProCAD.UI
{
    /// <summary>A docked panel: a caption bar with a close button above the add-in's user control.</summary>
    public class CustomDockingBar : Panel
    {
        private readonly Label captionLabel;
        private UserControl userCtrl;

        internal CustomDockingBar(string uniqueName, string caption, int width)
        {
            UniqueName = uniqueName;
            Width = width;
            Dock = DockStyle.Right;

            Button closeButton = new Button();
            closeButton.Text = "×";
            closeButton.Dock = DockStyle.Right;
            closeButton.Width = 24;
            closeButton.FlatStyle = FlatStyle.Flat;
            closeButton.Click += (sender, e) => Visible = false;

            captionLabel = new Label();
            captionLabel.Dock = DockStyle.Fill;
            captionLabel.TextAlign = ContentAlignment.MiddleLeft;

            Panel captionBar = new Panel();
            captionBar.Dock = DockStyle.Top;
            captionBar.Height = 24;
            captionBar.BackColor = SystemColors.ActiveCaption;
            captionBar.Controls.Add(captionLabel);
            captionBar.Controls.Add(closeButton);
            Controls.Add(captionBar);

            Text = caption;
        }

        public string UniqueName { get; }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                captionLabel.Text = value;
            }
        }

        /// <summary>The add-in's control shown in the bar.</summary>
        public UserControl UserCtrl
        {
            get { return userCtrl; }
            set
            {
                if (userCtrl != null)
                    Controls.Remove(userCtrl);
                userCtrl = value;
                if (userCtrl != null)
                {
                    userCtrl.Dock = DockStyle.Fill;
                    Controls.Add(userCtrl);
                    userCtrl.BringToFront();
                }
            }
        }

        /// <summary>Shows the bar and gives its control the focus.</summary>
        public void Activate()
        {
            Visible = true;
            if (userCtrl != null)
                userCtrl.Focus();
        }
    }

    public class CustomDockingBarCollection : IEnumerable<CustomDockingBar>
    {
        private readonly List<CustomDockingBar> bars = new List<CustomDockingBar>();

        internal CustomDockingBarCollection()
        {
        }

        /// <summary>Raised when a bar is added, so that the window docks it.</summary>
        internal event EventHandler<CustomDockingBar> Added;

        public int Count
        {
            get { return bars.Count; }
        }

        public CustomDockingBar this[int index]
        {
            get { return bars[index]; }
        }

        /// <summary>Adds a bar, or returns the one with the same unique name. The height is not used: bars dock at full height.</summary>
        public CustomDockingBar Add(string uniqueName, string caption, int width, int height)
        {
            CustomDockingBar bar = Find(uniqueName);
            if (bar != null)
                return bar;
            bar = new CustomDockingBar(uniqueName, caption, width);
            bars.Add(bar);
            Added?.Invoke(this, bar);
            return bar;
        }

        /// <summary>The bar with the unique name, or null.</summary>
        public CustomDockingBar Find(string uniqueName)
        {
            return bars.Find(b => b.UniqueName == uniqueName);
        }

        public IEnumerator<CustomDockingBar> GetEnumerator()
        {
            return bars.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The active tab's view: it shows one drawing.</summary>
    public class DrawingView
    {
        internal DrawingView(Drawing drawing)
        {
            Drawing = drawing;
        }

        public Drawing Drawing { get; }
    }
}
