namespace ZalmeRex 
{
    using System;
    using RootPro.RootProCAD;
    using System.ComponentModel;
    using System.Diagnostics;

    public sealed partial class AppAddIn : ApplicationEntryPoint
    {
        // Events
        public event EventHandler Startup;
        public event EventHandler Shutdown;

        // Methods
        [DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never)]
        private void OnStartup()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Never), DebuggerNonUserCode]
        protected override void FinishInitialization()
        {
            // Base initialization runs first so the handlers can use DockingBars and
            // CommandManager.
            base.FinishInitialization();
            this.OnStartup();
            // Handlers must be attached before the check below, otherwise Startup would fire with
            // no subscribers.
            this.InternalStartup();
            if (this.Startup != null)
            {
                this.Startup(this, EventArgs.Empty);
            }
        }

        [DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            // Shutdown handlers run before the base shutdown, so the macro command is removed
            // while the host is still up.
            if (this.Shutdown != null)
            {
                this.Shutdown(this, EventArgs.Empty);
            }
            base.OnShutdown();
        }

        // Properties
        [DebuggerNonUserCode, EditorBrowsable(EditorBrowsableState.Never)]
        protected override string PrimaryCookie
        {
            get
            {
                return "AppAddIn";
            }
        }
    }
}
