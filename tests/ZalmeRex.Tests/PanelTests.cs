/*
 * Tests the add-in panel's settings, reset, option dialog and control dependencies by driving
 * controls through a Host, finding them by their designer names, and asserting on what they show
 * afterwards. The settings tests run two hosts one after the other, disposing the first before the
 * second starts, so what they check is persistence across a restart. The Option helper answers the
 * option dialog from a timer tick. SkyRateText runs a full sky map command to get its result text.
 * Renaming a control or changing a default breaks these tests.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZalmeRex.Tests
{
    /// <summary>The panel's own jobs: settings, reset, the option dialog and its reactions.</summary>
    public class PanelTests
    {
        /// <summary>Presses オプション on tab 天空図; in the dialog sets the up-down and presses OK or キャンセル. Returns the value the dialog showed.</summary>
        static decimal Option(Host host, string upDown, decimal value, bool ok)
        {
            // Stays -1 if no OptionForm was ever found, so a caller's assertion on the returned
            // value also catches a dialog that never opened.
            decimal shown = -1;
            // The timer is started before the click so that a tick can find and answer the dialog
            // once it is open; the timer is disposed when the using block ends.
            using (var timer = new Timer { Interval = 20 })
            {
                timer.Tick += (s, e) =>
                {
                    // The tick does nothing until an OptionForm is among the open forms.
                    var form = Application.OpenForms.OfType<OptionForm>().FirstOrDefault();
                    if (form == null) return;
                    // The timer is stopped before anything else, so a later tick cannot act on the
                    // same form again while it is closing.
                    timer.Stop();
                    // The search includes nested children, and Single fails the test if the name
                    // is missing or appears twice.
                    var box = (NumericUpDown)form.Controls.Find(upDown, true).Single();
                    // The value is read before it is overwritten, which lets callers check what
                    // the dialog held, such as the default of 3 decimals.
                    shown = box.Value;
                    box.Value = value;
                    ((Button)form.Controls.Find(ok ? "okButton" : "cancelButton", true).Single()).PerformClick();
                };
                timer.Start();
                // The option button is pressed on the second tab, so that tab is selected before
                // the click.
                host.Get<TabControl>("tabControl1").SelectedIndex = 1;
                host.Click("OptionButton");
            }
            return shown;
        }

        static string SkyRateText(Host host)
        {
            // The heights and north are set up first so that the sky map command has data to work
            // on.
            host.SetHeightsAndNorth();
            host.Get<TabControl>("tabControl1").SelectedIndex = 1;
            host.Click("skyMapCommandButton");
            // The command takes two picked points; the result is read from the drawing's texts,
            // and Single demands exactly one text with this prefix.
            host.Point(5000, -10000);
            host.Point(40000, 0);
            return host.Texts().Single(t => t.Text.StartsWith("天空率 = ")).Text;
        }

        [Fact]
        public void SettingsAreSavedWhenThePanelClosesAndComeBackAtTheNextStart()
        {
            // Disposing this host closes the panel, and that is when the test expects the setting
            // to be saved.
            using (var host = new Host())
                host.Set("latitudeTextBox", "40.5");
            // Unlike the first host, this one is built with freshSettings: false, so the assertion
            // sees the value the first host left behind.
            using (var host = new Host(freshSettings: false))
                Assert.Equal("40.5", host.Get<TextBox>("latitudeTextBox").Text);
        }

        [Fact]
        public void EveryKindOfSettingComesBack()
        {
            using (var host = new Host())
            {
                host.Get<TabControl>("tabControl1").SelectedIndex = 1;
                host.Get<ComboBox>("seasonComboBox").SelectedIndex = 3;
                host.Set("anySeasonTextBox", "5");
                host.Get<ComboBox>("timeRangeComboBox").SelectedIndex = 1;
                host.Get<CheckBox>("rangeCalculationCheckBox").Checked = true;
                host.Get<RadioButton>("calculationSpanShortRadioButtonB").Checked = true;
                host.Get<RadioButton>("fitRadioButton").Checked = true;
                host.Get<NumericUpDown>("hemisphereRadiusUpDown").Value = 150;
                host.Set("drawScaleComboBox", "100");
                host.Get<ComboBox>("hatchComboBox").SelectedIndex = 0;
                host.Get<CheckBox>("triclinicTriangleCheckBox").Checked = true;
                host.Get<TrackBar>("textSizeTrackBar").Value = 50;
                // The decimals option can only be reached through the dialog, so it is set with OK
                // here.
                Option(host, "skyRateValueDecimalsUpDown", 5, true);
            }
            using (var host = new Host(freshSettings: false))
            {
                Assert.Equal(1, host.Get<TabControl>("tabControl1").SelectedIndex);
                Assert.Equal(3, host.Get<ComboBox>("seasonComboBox").SelectedIndex);
                Assert.Equal("5", host.Get<TextBox>("anySeasonTextBox").Text);
                Assert.Equal(1, host.Get<ComboBox>("timeRangeComboBox").SelectedIndex);
                Assert.True(host.Get<CheckBox>("rangeCalculationCheckBox").Checked);
                Assert.True(host.Get<RadioButton>("calculationSpanShortRadioButtonB").Checked);
                Assert.True(host.Get<RadioButton>("fitRadioButton").Checked);
                Assert.Equal(150, host.Get<NumericUpDown>("hemisphereRadiusUpDown").Value);
                Assert.Equal("100", host.Get<ComboBox>("drawScaleComboBox").Text);
                Assert.Equal(0, host.Get<ComboBox>("hatchComboBox").SelectedIndex);
                Assert.True(host.Get<CheckBox>("triclinicTriangleCheckBox").Checked);
                Assert.Equal(50, host.Get<TrackBar>("textSizeTrackBar").Value);
                // Here the option is read back with Cancel, so reading it does not change the
                // value; the returned number is what the dialog showed.
                Assert.Equal(5, Option(host, "skyRateValueDecimalsUpDown", 5, false));
            }
        }

        [Theory]
        [InlineData(null)]
        [InlineData("not xml")]
        public void NoReadableSettingsFileGivesTheDefaults(string file)
        {
            // Every matching settings file is removed first, so the null case starts with no file
            // at all.
            foreach (string f in Directory.GetFiles(Host.Folder, "ZalmeRex*Settings.xml")) File.Delete(f);
            // In the second case the settings file exists but is not XML; both cases expect the
            // same defaults.
            if (file != null) File.WriteAllText(Path.Combine(Host.Folder, "ZalmeRexAddInSettings.xml"), file);
            using (var host = new Host(freshSettings: false))
            {
                Assert.Equal("35.7", host.Get<TextBox>("latitudeTextBox").Text);
                Assert.Equal("3.0", host.Get<TextBox>("heightTextBox").Text);
                Assert.Equal(0, host.Get<ComboBox>("seasonComboBox").SelectedIndex);
                Assert.Equal("-23.45", host.Get<TextBox>("anySeasonTextBox").Text);
                Assert.Equal(100, host.Get<NumericUpDown>("hemisphereRadiusUpDown").Value);
                Assert.Equal("50", host.Get<ComboBox>("drawScaleComboBox").Text);
                Assert.Equal(0, host.Get<TabControl>("tabControl1").SelectedIndex);
            }
        }

        [Theory]
        [InlineData(DialogResult.Yes, "35.7", 3)]
        [InlineData(DialogResult.No, "40.5", 5)]
        public void ResetAsksAndOnYesPutsTheDefaultsBack(DialogResult answer, string latitude, int decimals)
        {
            using (var host = new Host())
            {
                host.Set("latitudeTextBox", "40.5");
                Option(host, "skyRateValueDecimalsUpDown", 5, true);
                // The host gives this answer to the confirmation message that the reset button
                // raises.
                host.Answer = answer;
                host.Click("resetButton");
                // Exactly one message is expected, and it must be the confirmation prompt.
                Assert.Equal(new[] { "日影・天空図の設定を初期値に戻します。よろしいですか?" }, host.Messages);
                Assert.Equal(latitude, host.Get<TextBox>("latitudeTextBox").Text);
                // The check uses Cancel, so the 0 passed in is never applied; Yes expects the
                // default of 3, and No keeps 5.
                Assert.Equal(decimals, Option(host, "skyRateValueDecimalsUpDown", 0, false));
            }
        }

        [Theory]
        [InlineData(true, "天空率 = 92.87118 %")]
        [InlineData(false, "天空率 = 92.871 %")]
        public void AnOptionReachesTheNextSkyMapOnOkAndNotOnCancel(bool ok, string skyRate)
        {
            using (var host = new Host())
            {
                // The dialog starts at 3 decimals. With OK, 5 is applied and the rate prints as
                // 92.87118; with Cancel it stays at 92.871.
                Assert.Equal(3, Option(host, "skyRateValueDecimalsUpDown", 5, ok));
                Assert.Equal(skyRate, SkyRateText(host));
            }
        }

        [Theory]
        [InlineData(0, "-23.45", false)]
        [InlineData(1, "0", false)]
        [InlineData(2, "23.45", false)]
        [InlineData(3, "5", true)]
        public void TheSeasonSetsTheDeclinationAndOnlyAnySeasonLetsItBeTyped(int season, string declination, bool typed)
        {
            using (var host = new Host())
            {
                var seasons = host.Get<ComboBox>("seasonComboBox");
                var box = host.Get<TextBox>("anySeasonTextBox");
                // The combo box first goes to the last entry and 5 is typed, so that the later
                // selection has a typed value to replace or keep.
                seasons.SelectedIndex = 3;
                box.Text = "5";
                seasons.SelectedIndex = season;
                // Indexes 0 to 2 each write a fixed declination over the typed 5; index 3 keeps
                // the 5 and leaves the box editable.
                Assert.Equal(declination, box.Text);
                Assert.Equal(typed, box.Enabled);
            }
        }

        [Fact]
        public void TheRangeCheckBoxRelabelsTheSpanRadiosAAndPicksTheLongOne()
        {
            using (var host = new Host())
            {
                var range = host.Get<CheckBox>("rangeCalculationCheckBox");
                var longA = host.Get<RadioButton>("calculationSpanLongRadioButtonA");
                var shortA = host.Get<RadioButton>("calculationSpanShortRadioButtonA");
                // Short A is checked first, so the test can show that checking the range box moves
                // the choice to long A.
                shortA.Checked = true;
                range.Checked = true;
                Assert.Equal(new[] { "10秒間隔", "4秒間隔" }, new[] { longA.Text, shortA.Text });
                Assert.True(longA.Checked);
                range.Checked = false;
                // Unchecking restores the labels; which radio stays checked afterwards is not
                // asserted.
                Assert.Equal(new[] { "1分間隔", "10秒間隔" }, new[] { longA.Text, shortA.Text });
            }
        }

        [Fact]
        public void ARunningCommandLocksTheBaseDataAndATabChangeEndsIt()
        {
            using (var host = new Host())
            {
                string[] boxes = { "latitudeTextBox", "seasonComboBox", "timeRangeComboBox", "locationHeightTextBox" };
                // Pressing the height set button starts a command, which the host exposes as
                // Command.
                host.Click("heightSetButton");
                Assert.NotNull(host.Command);
                Assert.All(boxes, b => Assert.False(host.Get<Control>(b).Enabled));
                // Switching tabs is expected both to end the command and to enable the base data
                // controls again.
                host.Get<TabControl>("tabControl1").SelectedIndex = 1;
                Assert.Null(host.Command);
                Assert.All(boxes, b => Assert.True(host.Get<Control>(b).Enabled));
            }
        }

        [Theory]
        [InlineData("samplingPointNumberCheckBox", "samplingPointNumberUpDown drawSamplingPointNumberCheckBox", "")]
        [InlineData("triclinicTriangleCheckBox", "maxSeparateAngleComboBox drawAllPointNumberCheckBox quadratureTableCheckBox positionTableCheckBox", "solarTrajectoryCheckBox")]
        [InlineData("solarTrajectoryCheckBox", "solarTrajectoryInterval10MinutesCheckBox seasonsCheckBox directCorrectionCheckBox", "")]
        [InlineData("onlySkyRateCheckBox", "", "hatchComboBox scaleComboBox triclinicTriangleCheckBox solarTrajectoryCheckBox circularProjectionAreaCheckBox skyRateCheckBox")]
        public void ACheckBoxEnablesAndDisablesItsDependants(string checkBox, string enabled, string disabled)
        {
            using (var host = new Host())
            {
                var box = host.Get<CheckBox>(checkBox);
                void Expect(bool on)
                {
                    // RemoveEmptyEntries turns an empty list into no names, so a case with no
                    // dependants on one side checks nothing there.
                    foreach (string name in enabled.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                        Assert.True(host.Get<Control>(name).Enabled == on, name);
                    foreach (string name in disabled.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))
                        Assert.True(host.Get<Control>(name).Enabled == !on, name);
                }
                // Every case expects the check box to start unchecked, with its dependants in the
                // off state.
                Expect(false);
                box.Checked = true;
                Expect(true);
                // Unchecking again must undo the change, and not just leave the dependants in
                // their checked state.
                box.Checked = false;
                Expect(false);
            }
        }
    }
}
