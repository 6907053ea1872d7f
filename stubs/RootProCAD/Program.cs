// Stands in for the host CAD: the program that opens the main window.
using System;
using System.IO;
using System.Windows.Forms;

namespace RootPro.RootProCAD
{
    internal static class Program
    {
        /// <summary>mono RootProCAD.exe [drawing file]</summary>
        [STAThread]
        private static int Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // An add-in's exception in the message loop is reported and the window stays up.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += (sender, e) => Console.Error.WriteLine(e.Exception);
            string drawingPath = args.Length > 0 ? args[0] : null;
            if (drawingPath != null && !File.Exists(drawingPath))
            {
                MessageBox.Show("No such drawing file: " + drawingPath, "RootProCAD", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 1;
            }
            MainForm form;
            try
            {
                form = new MainForm(drawingPath);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString(), "RootProCAD", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 1;
            }
            Application.Run(form);
            return 0;
        }
    }
}
