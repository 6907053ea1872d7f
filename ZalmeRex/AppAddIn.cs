using System;
using System.AddIn;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Command;
using System.Windows.Forms;
using RootPro.RootProCAD.UI;

namespace ZalmeRex
{
    /// <summary>
    /// RootPro CAD AddIn Program
    /// </summary>
    [AddIn("AppAddIn", Version = "1.0", Publisher = "Example Software Co.,Ltd.", Description = "RootPro CAD AddInProgram")]
    public sealed partial class AppAddIn : ApplicationEntryPoint
    {
        /// <summary>
        /// Key shared by DockingBars.Add and DockingBars.Find; both must use the same string or the
        /// macro cannot locate the panel.
        /// </summary>
        public string myAddInUniqueName = "ZalmeRexDockingBar";

        private void AppAddIn_Startup(object sender, EventArgs e)
        {
                string captionText = "日影・天空率";

                CustomDockingBar myCustomDockingBar = DockingBars.Add(myAddInUniqueName, captionText, 600, 800);

                // The bar returned by Add may carry an older title, so the caption is reapplied
                // only when it differs.
                if (myCustomDockingBar.Text != captionText)
                {
                    myCustomDockingBar.Text = captionText;
                }

                // Sets the user control to display this control.
                myCustomDockingBar.UserCtrl = new DockingBarUserControl(this);

                // Registers macro command for the docking bar.
                // The caption doubles as the command name and group label; shutdown removes the
                // command by a callback built on the same method.
                CommandManager.AddMacroCommand(captionText, captionText, new MacroCommandCallback(MacroCommand));
        }

        private void AppAddIn_Shutdown(object sender, EventArgs e)
        {
            // Remove the macro command.
            CommandManager.RemoveMacroCommand(new MacroCommandCallback(MacroCommand));
        }
    

        private void MacroCommand()
        {
            // Activates the docking bar when this macro is executed
            ActivateMyAddInDockingBar();
        }

        /// <summary>
        /// Does nothing when no bar with the unique name exists.
        /// </summary>
        public void ActivateMyAddInDockingBar()
        {
            // ﾄﾞｯｷﾝｸﾞﾊﾞｰ取得
            CustomDockingBar myCustomDockingBar = DockingBars.Find(myAddInUniqueName);

            // Activates the docking bar containing the user control.
            if (myCustomDockingBar != null)
                myCustomDockingBar.Activate();
        }

        private void InternalStartup()
        {
            // Handlers are attached here, not in a constructor, because FinishInitialization calls
            // this before raising Startup.
            Startup += new EventHandler(AppAddIn_Startup);
            Shutdown += new EventHandler(AppAddIn_Shutdown);
        }
    }
}
