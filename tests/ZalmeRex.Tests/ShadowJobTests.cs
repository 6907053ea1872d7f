using System.Linq;
using RootPro.RootProCAD;
using Xunit;

namespace ZalmeRex.Tests
{
    public class ShadowJobTests
    {
        [Fact]
        public void HeightPutsAZTextAtTheNearestLineEnd()
        {
            using (var host = new Host())
            {
                host.Set("heightTextBox", "10.0");
                host.Click("heightSetButton");
                host.Point(9000, 1);
                var text = host.Texts("Z").Single();
                Assert.Equal("10.0", text.Text);
                Assert.Equal(10000, text.Point.X, 3);
                Assert.Equal(0, text.Point.Y, 3);
                Assert.Null(host.Command);
            }
        }

        [Fact]
        public void HeightRejectsTextThatIsNoNumber()
        {
            using (var host = new Host())
            {
                host.Set("heightTextBox", "abc");
                host.Click("heightSetButton");
                host.Point(9000, 1);
                Assert.Empty(host.Texts("Z"));
                Assert.Equal(new[] { "高さに適切な数値文字を指定してください。" }, host.Messages);
            }
        }
    }
}
