using System.Linq;
using RootPro.RootProCAD;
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
    }
}
