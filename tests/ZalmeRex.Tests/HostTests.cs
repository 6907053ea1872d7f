/*
 * Starts the add-in inside a test Host and checks two things: what startup registers with the CAD
 * (a docking bar with its caption, the panel control and a macro command), and which help drawing
 * the help button opens for each tab.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ZalmeRex.Tests
{
    public class HostTests
    {
        [Fact]
        public void StartupRegistersTheBarThePanelAndTheMacro()
        {
            using (var host = new Host())
            {
                var bar = host.Form.DockingBars.Find("ZalmeRexDockingBar");
                Assert.Equal("日影・天空率", bar.Text);
                Assert.Equal("DockingBarUserControl", host.Panel.GetType().Name);
                Assert.True(host.Form.CommandManager.ExecuteMacroCommand("日影・天空率"));
            }
        }

        /// <summary>
        /// Each tab index expects its own help file name as the active document, and that drawing
        /// must hold at least one text.
        /// </summary>
        [Theory]
        [InlineData(0, "使い方(日影図).rpcd")]
        [InlineData(1, "使い方(天空図).rpcd")]
        public void HelpOpensTheHelpDrawingsAndShowsTheOneOfTheTab(int tab, string shown)
        {
            using (var host = new Host())
            {
                host.Get<TabControl>("tabControl1").SelectedIndex = tab;
                host.Click("helpButton");
                Assert.Equal(shown, Path.GetFileName(host.Doc.FileName));
                Assert.NotEmpty(host.Texts());
            }
        }
    }
}
