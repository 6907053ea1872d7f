/*
 * Drives each job of the shadow add-in through a Host, which sets form fields, clicks buttons,
 * types into the command bar and picks points. Each test records the shape count first and then
 * inspects only the shapes added after it, together with the messages shown and the Command left
 * running. Most tests use the default drawing, and the rest use a drawing file that Drawing writes
 * with chosen groups, layers, heights and true-north texts. Groups, HasLine, Near and Crossings
 * compare the results within small tolerances, so the expected coordinates are rounded
 * millimetres.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Geometry;
using Xunit;

namespace ZalmeRex.Tests
{
    /// <summary>
    /// The jobs of the 日影図 tab, each run from its button with the inputs the
    /// command bar gives, on the example building (10 m x 10 m, 35.7°, winter solstice, 8-16 h), and
    /// the rules they rest on. Offsets of a 10 m height at 12:00 are (0, 16742) mm.
    /// </summary>
    public class ShadowJobTests
    {
        /// <summary>
        /// Expected message for a latitude above 60, below 0 or not a number; both the table theory
        /// and the mistake theory use it.
        /// </summary>
        const string LatitudeMessage = "緯度の数値が正しくありません。0～60°で指定してください。";
        /// <summary>
        /// Zero turn in degrees, minutes and seconds; the true-north job writes this text in
        /// TrueNorthPutsTheAngleAndItsLabelAtThePickedEnd, and the written drawings use it as their
        /// default angle.
        /// </summary>
        const string North0 = "0°00'00.0000\"";

        // ---- 高さ

        [Fact]
        public void HeightPutsAZTextAtTheNearestLineEnd()
        {
            using (var host = new Host())
            {
                host.Set("heightTextBox", "10.0");
                host.Click("heightSetButton");
                // The pick is 1000 mm from (10000, 0), and the text must land exactly on that end
                // rather than on the picked point.
                host.Point(9000, 1);
                var text = host.Texts("Z").Single();
                Assert.Equal("10.0", text.Text);
                Assert.Equal(10000, text.Point.X, 3);
                Assert.Equal(0, text.Point.Y, 3);
                // No command remains after the single pick.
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
                // The text abc gives no Z text and exactly one message.
                Assert.Empty(host.Texts("Z"));
                Assert.Equal(new[] { "高さに適切な数値文字を指定してください。" }, host.Messages);
            }
        }

        // ---- 真北

        [Fact]
        public void TrueNorthPutsTheAngleAndItsLabelAtThePickedEnd()
        {
            using (var host = new Host())
            {
                host.Click("DueNorthButton");
                // The angle format is typed before the two picks are made.
                host.Type("度分秒");
                host.Point(-5000, 4000);
                host.Point(-5000, 4500);
                var texts = host.Texts("DueNorth");
                // The angle text comes first and the label second; the angle sits at (-5000,
                // 5000), which is 500 mm past the second pick.
                Assert.Equal(new[] { North0, "真北" }, texts.Select(t => t.Text));
                Assert.True(Near(texts[0].Point, -5000, 5000, 0.001));
                // The command stays active after the first line, unlike the height job.
                Assert.NotNull(host.Command);
                Assert.Empty(host.Messages);
            }
        }

        // ---- 時刻日影図

        [Fact]
        public void HourlyShadowDrawsNineTimesAndTheNoonOutline()
        {
            using (var host = new Host())
            {
                host.SetHeightsAndNorth();
                int before = host.Shapes().Count;
                host.Click("oneHourIntervalButton");
                // Counts only this job's shapes and splits them by draw group, which gives one
                // group per time in time order.
                var groups = Groups(host.Shapes().Skip(before));
                Assert.Equal(new[] { "8.0", "9.0", "10.0", "11.0", "12.0", "13.0", "14.0", "15.0", "16.0" },
                    groups.Select(g => g.OfType<TextShape>().Single().Text));
                // Every hourly line uses colour 4 and linetype 1, and every label has a font
                // height of 125.
                Assert.All(groups.SelectMany(g => g).OfType<LineShape>(), l => Assert.Equal((4, 1), (l.ColorNumber, l.LinetypeNumber)));
                Assert.All(groups.SelectMany(g => g).OfType<TextShape>(), t => Assert.Equal(125, t.FontHeight, 3));
                // The 8.0 line fits the edge from (0, 10000) to (10000, 10000) moved by (-56634,
                // 42117); atan(56634 / 42117) is the 53.4° west of north from ShadowDataTests.
                Assert.True(HasLine(groups[0], -46634, 52117, -56634, 52117));
                var noon = groups[4];
                // The noon offset is (0, 16742), so five lines run up each side from y 10025 and
                // cross the top at 10000 + 16742 = 26742, with the label centred there.
                Assert.Equal(5, noon.OfType<LineShape>().Count());
                Assert.True(HasLine(noon, 0, 10025, 0, 16742));
                Assert.True(HasLine(noon, 0, 16742, 0, 26742));
                Assert.True(HasLine(noon, 0, 26742, 10000, 26742));
                Assert.True(HasLine(noon, 10000, 26742, 10000, 16742));
                Assert.True(HasLine(noon, 10000, 16742, 10000, 10025));
                Assert.True(Near(noon.OfType<TextShape>().Single().Point, 5000, 26742, 2));
            }
        }

        // A wall chain whose first line in the drawing is a middle one is walked from its open end.
        [Fact]
        public void OpenWallChainDrawsEachOutlineOnce()
        {
            using (var host = new Host())
            {
                host.SetHeightsAndNorth();
                // Removing the wall that starts at (10000, 10000) leaves the walls as an open
                // chain.
                host.Doc.CurrentDrawing.Shapes.Remove(host.Shapes().OfType<LineShape>().Single(l => l.StartPoint.Equals(new Point2d(10000, 10000))));
                int before = host.Shapes().Count;
                host.Click("oneHourIntervalButton");
                // Each line becomes a rounded start-end key, so the Distinct comparison fails if
                // any line is drawn twice with the same ends.
                var lines = host.Shapes().Skip(before).OfType<LineShape>()
                    .Select(l => Math.Round(l.StartPoint.X) + "," + Math.Round(l.StartPoint.Y) + " " + Math.Round(l.EndPoint.X) + "," + Math.Round(l.EndPoint.Y)).ToList();
                Assert.Equal(lines.Distinct(), lines);
            }
        }

        [Fact]
        public void HalfHourlyShadowDrawsSeventeenTimesWithTheHalfHoursDashed()
        {
            using (var host = new Host())
            {
                host.SetHeightsAndNorth();
                int before = host.Shapes().Count;
                host.Click("thirtyMinutesIntervalButton");
                var groups = Groups(host.Shapes().Skip(before));
                // Seventeen labels run from 8.0 to 16.0 in steps of 0.5, each with one decimal.
                Assert.Equal(Enumerable.Range(0, 17).Select(i => (8 + i * 0.5).ToString("F1")),
                    groups.Select(g => g.OfType<TextShape>().Single().Text));
                // Odd group indexes are the half hours (8.5, 9.5 and so on) and use linetype 2,
                // while whole hours use linetype 1.
                for (int i = 0; i < groups.Count; i++)
                    Assert.All(groups[i].OfType<LineShape>(), l => Assert.Equal(i % 2 == 1 ? 2 : 1, l.LinetypeNumber));
            }
        }

        [Fact]
        public void SpecifiedTimeDrawsOneOutlineATimeWhileTheCommandRuns()
        {
            using (var host = new Host())
            {
                host.SetHeightsAndNorth();
                int before = host.Shapes().Count;
                host.Click("specifyTimeButton");
                // Each typed time draws its own group at once, without a pick.
                host.Type("10.5");
                host.Type("10.25");
                var groups = Groups(host.Shapes().Skip(before));
                Assert.Equal(new[] { "10.5", "10.25" }, groups.Select(g => g.OfType<TextShape>().Single().Text));
                Assert.All(groups[0].OfType<LineShape>(), l => Assert.Equal((1, 2), (l.ColorNumber, l.LinetypeNumber)));
                // 10.5 is drawn in colour 1 with linetype 2, while 10.25, which is off the
                // half-hour grid, uses linetype 10.
                Assert.All(groups[1].OfType<LineShape>(), l => Assert.Equal((1, 10), (l.ColorNumber, l.LinetypeNumber)));
                // At 10.5 the x = 0 wall moves by (-7698, 17930), so its span from y 0 to 10000
                // becomes 17930 to 27930.
                Assert.True(HasLine(groups[0], -7698, 27930, -7698, 17930));
                Assert.True(HasLine(groups[1], -9307, 28426, -9307, 18426));
                // The command stays open so that more times can be typed.
                Assert.NotNull(host.Command);
            }
        }

        // ---- 影倍率表, with the base data checks (latitude 0-60, season → declination, plane height)

        [Theory]
        [InlineData("35.7", 0, "", "0.0", null, "冬至", "30°51'00.0\"")]
        [InlineData("35.7", 1, "", "0.0", null, "春秋分", "54°18'00.0\"")]
        [InlineData("35.7", 2, "", "0.0", null, "夏至", "77°45'00.0\"")]
        [InlineData("35.7", 3, "10", "0.0", null, "日赤緯 = 10.00°", "64°18'00.0\"")]
        [InlineData("60", 0, "", "0.0", null, "冬至", "6°33'00.0\"")]
        [InlineData("70", 0, "", "0.0", LatitudeMessage, null, null)]
        [InlineData("-1", 0, "", "0.0", LatitudeMessage, null, null)]
        [InlineData("abc", 0, "", "0.0", LatitudeMessage, null, null)]
        [InlineData("35.7", 3, "x", "0.0", "任意時期の数値が正しくありません。", null, null)]
        [InlineData("35.7", 0, "", "abc", "測定面の高さの数値が正しくありません。", null, null)]
        public void ShadowFactorTableFollowsLatitudeAndSeason(string latitude, int season, string anySeason, string plane,
            string message, string seasonTitle, string noonAltitude)
        {
            using (var host = new Host())
            {
                host.Set("latitudeTextBox", latitude);
                // Indexes 0 to 2 are the fixed seasons, and index 3 takes its declination in
                // degrees from anySeasonTextBox.
                host.Get<ComboBox>("seasonComboBox").SelectedIndex = season;
                if (season == 3) host.Set("anySeasonTextBox", anySeason);
                host.Set("locationHeightTextBox", plane);
                int before = host.Shapes().Count;
                host.Click("shadowMagnificationTableButton");
                // A bad input stops the job before any pick, leaving one message and no command.
                if (message != null)
                {
                    Assert.Equal(new[] { message }, host.Messages);
                    Assert.Null(host.Command);
                    return;
                }
                host.Point(30000, 0);
                var texts = host.Shapes().Skip(before).OfType<TextShape>().Select(t => t.Text).ToList();
                // The title repeats the latitude with two decimals, followed by the season name
                // or, for index 3, the typed declination.
                Assert.Equal("影倍率表  [緯度 = " + double.Parse(latitude).ToString("F2") + "°][ " + seasonTitle + " ]", texts[0]);
                // Seventeen time rows run from 8:00 to 16:00 every 30 minutes.
                Assert.Equal(17, texts.Count(t => t.EndsWith(":00") || t.EndsWith(":30")));
                int noon = texts.IndexOf("12:00");
                // The cell after 12:00 is the noon altitude, 90 - latitude + declination: 90 -
                // 35.7 - 23.45 = 30.85° = 30°51', 90 - 35.7 + 10 = 64.3° = 64°18', and at 60° it
                // is 6.55° = 6°33'.
                Assert.Equal(noonAltitude, texts[noon + 1]);
                // The whole table forms one draw group.
                Assert.Single(Groups(host.Shapes().Skip(before)));
                Assert.Empty(host.Messages);
            }
        }

        // ---- 日影長さ表

        [Fact]
        public void ShadowLengthTableUsesTheHeightAboveThePlane()
        {
            using (var host = new Host())
            {
                // With the plane at 4 m and a typed height of 10 m, the computed height is 6 m.
                host.Set("locationHeightTextBox", "4.0");
                int before = host.Shapes().Count;
                host.Click("shadowLengthTableButton");
                host.Type("10");
                host.Point(30000, 0);
                var texts = host.Shapes().Skip(before).OfType<TextShape>().Select(t => t.Text).ToList();
                Assert.Equal("日影長さ表  [緯度 = 35.70°][ 冬至 ]\r\n高さ = 10.000(m)測定面の高さ = 4.000(m)\r\n計算高さ = 6.000(m)", texts[0]);
                int noon = texts.IndexOf("12:00");
                // At noon the table gives the factor 1.674 and the length 6 × 1.674 = 10.044 m.
                Assert.Equal(new[] { "1.674", "10.044" }, texts.Skip(noon + 1).Take(2));
                Assert.Equal(17, texts.Count(t => t.EndsWith(":00") || t.EndsWith(":30")));
            }
        }

        // ---- 方位角倍率図

        [Fact]
        public void AzimuthDiagramDrawsARayATimeAlongTheShadow()
        {
            using (var host = new Host())
            {
                host.SetHeightsAndNorth();
                int before = host.Shapes().Count;
                host.Click("azimuthMagnificationDrawingButton");
                // The typed 5000 sets every ray's length, and the pick sets their common start.
                host.Type("5000");
                host.Point(30000, 0);
                var added = host.Shapes().Skip(before).ToList();
                var rays = added.OfType<LineShape>().ToList();
                // There are 17 rays, one for each half hour from 8:00 to 16:00.
                Assert.Equal(17, rays.Count);
                Assert.All(rays, r => Assert.Equal(5000, r.Length, 3));
                // The 8:00 ray goes 4012 left and 2984 up, and atan(4012 / 2984) is the 53.4° of
                // the 8 h direction; the noon ray points straight up.
                Assert.True(HasLine(rays, 30000, 0, 25988, 2984));
                Assert.True(HasLine(rays, 30000, 0, 30000, 5000));
                var noonLabel = added.OfType<TextShape>().Single(t => t.Text == "12:00");
                // The noon label sits just past the tip of its ray.
                Assert.True(Near(noonLabel.Point, 30000, 5001.25, 0.01));
            }
        }

        // ---- 設定内容

        [Fact]
        public void SettingsOutputWritesOneLine()
        {
            using (var host = new Host())
            {
                int before = host.Shapes().Count;
                host.Click("settingsOutputButton");
                host.Point(30000, 0);
                var text = host.Shapes().Skip(before).OfType<TextShape>().Single();
                // This is the default settings line: plane 0 m, latitude 35.70°, winter solstice,
                // 8 h to 16 h.
                Assert.Equal("測定面の高さ = 0(m) 緯度 = 35.70°[ 冬至 ] 測定時間:8時～16時", text.Text);
                Assert.True(Near(text.Point, 30000, 0, 0.001));
            }
        }

        // ---- 範囲を指定: a rectangle along true north, each side 10 m to 100 m, replacing the range there was

        [Theory]
        [InlineData(-10000, 30000, 20000, -2000, new double[] { -10000, 30000, 20000, 30000, 20000, -2000, -10000, -2000 })]
        [InlineData(0, 0, 5000, -5000, new double[] { 0, 0, 10000, 0, 10000, -10000, 0, -10000 })]
        [InlineData(0, 0, -5000, 5000, new double[] { 0, 0, -10000, 0, -10000, 10000, 0, 10000 })]
        [InlineData(0, 0, 5000, -20000, new double[] { 0, 0, 10000, 0, 10000, -20000, 0, -20000 })]
        [InlineData(0, 0, 150000, -150000, new double[] { 0, 0, 100000, 0, 100000, -100000, 0, -100000 })]
        [InlineData(0, 0, 50000, -150000, new double[] { 0, 0, 50000, 0, 50000, -100000, 0, -100000 })]
        public void DrawRangeMakesARectangleAlongNorth(double ax, double ay, double bx, double by, double[] corners)
        {
            using (var host = new Host())
            {
                host.SetHeightsAndNorth();
                // A range is added beforehand, and the Single below shows that the job replaces it
                // rather than adding a second one.
                AddRange(host, new Point2d(0, 0), new Point2d(30000, 0), new Point2d(30000, 30000), new Point2d(0, 30000));
                host.Click("drawRangeButton");
                host.Point(ax, ay);
                host.Point(bx, by);
                var range = Ranges(host).Single();
                Assert.Equal(2, range.ColorNumber);
                Assert.Equal(5, range.Points.Length);
                // Point i is compared with corner i % 4, so the fifth point must close the
                // rectangle on the first. A side under 10 m grows to 10 m and one over 100 m
                // shrinks to 100 m, measured from the first pick toward the second; for example,
                // (5000, -5000) gives (10000, -10000), and (150000, -150000) gives (100000,
                // -100000).
                for (int i = 0; i < 5; i++)
                    Assert.True(Near(range.Points[i], corners[i % 4 * 2], corners[i % 4 * 2 + 1], 0.01), "corner " + i);
                // The job ends after the second pick.
                Assert.Null(host.Command);
            }
        }

        // ---- 範囲を削除

        [Theory]
        [InlineData("editable", null)]
        [InlineData("", "編集できない部分図かレイヤに既に「範囲」があります。")]
        public void DeleteRangeRemovesTheRangeOfAnEditableLayer(string editable, string message)
        {
            // This is a closed polyline tagged CalcRange on layer 3, and that layer is editable
            // only when the theory passes editable.
            string range = "polyline\t3\t-10000,-2000\t20000,-2000\t20000,30000\t-10000,30000\t-10000,-2000\tcolor=2\t@ShadowDrawing=CalcRange\n";
            using (var host = new Host(Drawing("j17.rpcd", "建物", "1F", "10.0", North0, "layer\t3\t外構\tparent=1\t" + editable + "\n" + range)))
            {
                host.Click("deleteRangeButton");
                // On an editable layer the range is removed with no message; otherwise it stays
                // and one message is shown.
                Assert.Equal(message == null ? 0 : 1, Ranges(host).Count);
                Assert.Equal(message == null ? new string[0] : new[] { message }, host.Messages);
            }
        }

        // ---- 等時間日影図 (no range: 33 m x 44 m from (-11.5 m, 0), 60 s steps)

        [Fact]
        public void EqualTimeShadowDrawsTheTwoHourLineAndShowsThePitch()
        {
            using (var host = new Host())
            {
                host.SetHeightsAndNorth();
                int before = host.Shapes().Count;
                host.Click("shadowDrawing20Button");
                // The job writes its pitch of 0.24 m into pitchTextBox.
                Assert.Equal("0.24", host.Get<TextBox>("pitchTextBox").Text);
                var added = host.Shapes().Skip(before).ToList();
                Assert.Single(Groups(added));
                // The single group is labelled with the 2.0 hours it traces.
                Assert.Equal("2.0", added.OfType<TextShape>().Single().Text);
                // Exact 2 h line of a 10 m cube here: tip at y 26.75 m on x = 5 m, -7.05 m to 17.05 m at y = 12 m.
                var lines = added.OfType<LineShape>().ToList();
                // Each bound allows one pitch of 240 mm either way around the exact crossing.
                Assert.InRange(Crossings(lines, 5000, true).Max(), 26750 - 240, 26750 + 240);
                Assert.InRange(Crossings(lines, 12000, false).Min(), -7050 - 240, -7050 + 240);
                Assert.InRange(Crossings(lines, 12000, false).Max(), 17050 - 240, 17050 + 240);
                Assert.Empty(host.Messages);
            }
        }

        // ---- 等時間日影図 with true north turned by -90°: the same line turned about the building's centre.

        [Fact]
        public void EqualTimeShadowTurnsWithTrueNorth()
        {
            using (var host = new Host(Drawing("north90.rpcd", "建物", "1F", "10.0", "-90.000000°")))
            {
                int before = host.Shapes().Count;
                host.Click("shadowDrawing20Button");
                var lines = host.Shapes().Skip(before).OfType<LineShape>().ToList();
                // With true north at -90°, the exact points turn clockwise about (5000, 5000):
                // (5000, 26750) becomes (26750, 5000) and (-7050, 12000) becomes (12000, 17050),
                // so the cut axes swap.
                Assert.InRange(Crossings(lines, 5000, false).Max(), 26750 - 120, 26750 + 120);
                Assert.InRange(Crossings(lines, 12000, true).Min(), -7050 - 120, -7050 + 120);
                Assert.InRange(Crossings(lines, 12000, true).Max(), 17050 - 120, 17050 + 120);
            }
        }

        // ---- 等時間日影図 with a range: the range checks

        [Theory]
        [InlineData(null, "範囲が見つかりません。")]
        [InlineData(new double[] { 0, 0, 29544, 5209, 23988, 36724, -5557, 31515 }, "範囲の傾きが真北の方向と一致していません。作成しなおしてください。")]
        [InlineData(new double[] { 0, 0, 5000, 0, 5000, 5000, 0, 5000 }, "範囲の四角形が不正です。作成しなおしてください。")]
        [InlineData(new double[] { 0, 0, 120000, 0, 120000, 20000, 0, 20000 }, "範囲の四角形が不正です。作成しなおしてください。")]
        [InlineData(new double[] { 0, 0, 30000, 0, 25000, 20000, 5000, 20000 }, "範囲の四角形が不正です。作成しなおしてください。")]
        public void EqualTimeShadowInARangeChecksTheRange(double[] corners, string message)
        {
            using (var host = new Host())
            {
                host.SetHeightsAndNorth();
                if (corners != null)
                    AddRange(host, Enumerable.Range(0, 4).Select(i => new Point2d(corners[2 * i], corners[2 * i + 1])).ToArray());
                // With the check box on, the job needs one valid range. The theory cases are no
                // range, a range turned about 10° from north, sides of 5 m or 120 m, and a
                // trapezoid, and each of them stops the job.
                host.Get<CheckBox>("rangeCalculationCheckBox").Checked = true;
                int before = host.Shapes().Count;
                host.Click("shadowDrawing20Button");
                Assert.Equal(new[] { message }, host.Messages);
                Assert.Equal(before, host.Shapes().Count);
                // A refused range draws nothing and leaves the pitch text empty.
                Assert.Equal("", host.Get<TextBox>("pitchTextBox").Text);
            }
        }

        // ---- 指定時間(等時間日影図)

        [Fact]
        public void EqualTimeShadowOfATypedTimeIsLabelledWithIt()
        {
            using (var host = new Host())
            {
                host.SetHeightsAndNorth();
                int before = host.Shapes().Count;
                host.Click("shadowDrawingSpecifiedTimeButton");
                // 3.3 lies within the 1.0 to 8.0 hours this job accepts, and the label keeps the
                // text as typed.
                host.Type("3.3");
                var added = host.Shapes().Skip(before).ToList();
                Assert.Single(Groups(added));
                Assert.Equal("3.3", added.OfType<TextShape>().Single().Text);
                Assert.Equal("0.24", host.Get<TextBox>("pitchTextBox").Text);
                Assert.NotNull(host.Command);
            }
        }

        // ---- ピッチ情報を配置

        [Fact]
        public void PitchLabelNeedsAnEqualTimeShadowFirst()
        {
            using (var host = new Host())
            {
                // With pitchTextBox empty, the job refuses to start and shows one message.
                host.Click("pitchButton");
                Assert.Equal(new[] { "等時間日影図を作成した後に実行できます。" }, host.Messages);
                Assert.Null(host.Command);

                host.Set("pitchTextBox", "0.24"); // as an equal-time shadow leaves it
                int before = host.Shapes().Count;
                host.Click("pitchButton");
                host.Point(30000, 0);
                var text = host.Shapes().Skip(before).OfType<TextShape>().Single();
                Assert.Equal("[ 測定ピッチ：0.24m ]", text.Text);
                Assert.Equal(250, text.FontHeight, 3);
                // Placing the label empties pitchTextBox, so a second placement needs another
                // equal-time shadow.
                Assert.Equal("", host.Get<TextBox>("pitchTextBox").Text);
                Assert.Null(host.Command);
            }
        }

        // ---- 点指定

        [Fact]
        public void MarkDotPlacesNumberedGroupedPointsAndCountsUp()
        {
            using (var host = new Host())
            {
                int before = host.Shapes().Count;
                host.Click("markDotButton");
                host.Point(5000, 15000);
                host.Point(5000, 25000);
                var groups = Groups(host.Shapes().Skip(before));
                // Each pick makes one group of two shapes: a numbered text and a point marker.
                Assert.Equal(2, groups.Count);
                Assert.Equal(new[] { "No.1", "No.2" }, host.Texts("MarkDot").Select(t => t.Text));
                Assert.All(groups, g => Assert.Equal(2, g.Count));
                var marker = groups[1].OfType<PointMarkerShape>().Single();
                Assert.True(Near(marker.Point, 5000, 25000, 0.001));
                // The counter starts at 1 and goes up by one per mark, so after two marks it reads
                // 3.
                Assert.Equal(3, host.Get<NumericUpDown>("numberingNumericUpDown").Value);
            }
        }

        // ---- 計算して結果を配置

        [Fact]
        public void LocateComputationWritesTheShadeTimesOfEachMark()
        {
            using (var host = new Host())
            {
                host.SetHeightsAndNorth();
                AddMark(host, "No.1", 5000, 15000);
                AddMark(host, "No.2", 5000, 25000);
                AddMark(host, "No.3", 15000, 12000);
                int before = host.Shapes().Count;
                host.Click("locateComputationButton");
                host.Type("あり");
                host.Point(30000, 0);
                var added = host.Shapes().Skip(before).ToList();
                // Each row gives the total shade time, then the first and last shaded times; for
                // No.1, 15:11 - 8:49 = 6:22, and No.3 stays shaded until the 16:00 end.
                Assert.Equal(new[]
                {
                    "No.1   [ 6:22'00\" ] (  8:49'00\" )-( 15:11'00\" )",
                    "No.2   [ 2:20'00\" ] ( 10:50'00\" )-( 13:10'00\" )",
                    "No.3   [ 2:32'00\" ] ( 13:28'00\" )-( 16:00'00\" )",
                }, added.OfType<TextShape>().Select(t => t.Text));
                // There is one hatch per mark, and together with the texts they form a single
                // group.
                Assert.Equal(3, added.OfType<HatchShape>().Count());
                Assert.Single(Groups(added));
                Assert.Null(host.Command);
            }
        }

        // ---- Height texts ("10.0", "3.0,6.0" either way round, "-5") and levels (#lv + one character +
        // number, in the layer and in its group; a level that is no number casts no shadow), relative to
        // the plane: the noon outline's reach in y.

        [Theory]
        [InlineData("建物", "1F", "10.0", "0.0", 26742, 10025)]
        [InlineData("建物", "1F", "3.0,6.0", "0.0", 20045, 5023)]
        [InlineData("建物", "1F", "6.0, 3.0", "0.0", 20045, 5023)]
        [InlineData("建物", "1F", "-5", "0.0", double.NaN, double.NaN)]
        [InlineData("建物", "2F#lv_3.5", "10.0", "0.0", 32602, 10025)]
        [InlineData("棟A#lv=10", "1F", "10.0", "0.0", 43484, 10025)]
        [InlineData("棟A#lv=10", "2F#lv_3.5", "10.0", "0.0", 49343, 10025)]
        [InlineData("建物", "2F#lv_3_5", "10.0", "0.0", double.NaN, double.NaN)]
        [InlineData("建物", "1F", "10.0", "4.0", 20045, 10025)]
        [InlineData("建物", "1F", "3.0,6.0", "2.0", 16697, 1674)]
        public void HeightTextsAndLevelsSetTheReachOfTheShadow(string group, string layer, string height, string plane,
            double top, double bottom)
        {
            using (var host = new Host(Drawing("heights.rpcd", group, layer, height, North0)))
            {
                host.Set("locationHeightTextBox", plane);
                int before = host.Shapes().Count;
                host.Click("specifyTimeButton");
                host.Type("12");
                // Only the noon outline's y reach is checked. The top is 10000 + (top height -
                // plane) × 1674.2, and for a height pair the bottom is (lower height - plane) ×
                // 1674.2. For example, 3.0,6.0 gives 5023 and 20045; #lv_3.5 makes 13.5 m, giving
                // 32602; #lv=10 on the group makes 20 m, giving 43484; both together make 23.5 m,
                // giving 49343.
                var ys = host.Shapes().Skip(before).OfType<LineShape>().SelectMany(l => new[] { l.StartPoint.Y, l.EndPoint.Y }).ToList();
                Assert.Empty(host.Messages);
                if (double.IsNaN(top))
                {
                    // A negative height, or a level that is not a number, draws no line and shows
                    // no message.
                    Assert.Empty(ys);
                    return;
                }
                Assert.InRange(ys.Max(), top - 2, top + 2);
                Assert.InRange(ys.Min(), bottom - 2, bottom + 2);
            }
        }

        // ---- True north: one angle text (the 真北 label does not count) turns the shadow; none or two stop the job.

        [Theory]
        [InlineData(new[] { North0, "真北" }, null, 5000, 26742)]
        [InlineData(new[] { "-90.000000°", "真北" }, null, 26742, 5000)]
        [InlineData(new[] { "30°00'00.0000\"" }, null, -3371, 24499)]
        [InlineData(new[] { "真北" }, "真北が設定されていません。", 0, 0)]
        [InlineData(new[] { North0, "10°00'00.0000\"" }, "真北が図面中に複数あります。", 0, 0)]
        public void TrueNorthTurnsTheShadowAndMustBeThereOnce(string[] northTexts, string message, double labelX, double labelY)
        {
            using (var host = new Host(Drawing("north.rpcd", "建物", "1F", "10.0", northTexts)))
            {
                int before = host.Shapes().Count;
                // The true-north texts are written 200 mm apart going up from (-5000, 5000).
                host.Click("specifyTimeButton");
                host.Type("12");
                var added = host.Shapes().Skip(before).ToList();
                if (message != null)
                {
                    Assert.Equal(new[] { message }, host.Messages);
                    Assert.Empty(added);
                    return;
                }
                // With no turn, the label sits at the top centre of the noon outline, (5000,
                // 26742); a turn of -90° about (5000, 5000) moves it to (26742, 5000).
                Assert.True(Near(added.OfType<TextShape>().Single().Point, labelX, labelY, 2));
                Assert.Empty(host.Messages);
            }
        }

        // ---- Each job stops with its message on one harmless mistake and draws nothing.

        [Theory]
        [InlineData("DueNorthButton", "polyline", "線図形を選んでください。連続線の場合は線に分解してください。")]
        [InlineData("oneHourIntervalButton", "latitude", LatitudeMessage)]
        [InlineData("thirtyMinutesIntervalButton", "latitude", LatitudeMessage)]
        [InlineData("specifyTimeButton", "20", "8.0～16.0の間で指定してください。")]
        [InlineData("shadowLengthTableButton", "anySeason", "任意時期の数値が正しくありません。")]
        [InlineData("azimuthMagnificationDrawingButton", "twoNorths", "真北が図面中に複数あります。")]
        [InlineData("settingsOutputButton", "latitude", LatitudeMessage)]
        [InlineData("drawRangeButton", "twoNorths", "真北が図面中に複数あります。")]
        [InlineData("shadowDrawing20Button", "latitude", LatitudeMessage)]
        [InlineData("shadowDrawingSpecifiedTimeButton", "9", "1.0～8.0の間で指定してください。")]
        [InlineData("locateComputationButton", "noMarks", "点指定した文字がありません。")]
        [InlineData("locateComputationButton", "shortMark", "指定点の番号が正しくないものがあります。")]
        public void EachJobStopsWithItsMessageOnAHarmlessMistake(string button, string mistake, string message)
        {
            using (var host = new Host())
            {
                host.SetHeightsAndNorth();
                var factory = ((ApplicationEntryPoint)host.Form.AddIns[0]).ShapeFactory;
                if (mistake == "latitude") host.Set("latitudeTextBox", "70");
                if (mistake == "shortMark") AddMark(host, "No", 5000, 15000);
                if (mistake == "anySeason")
                {
                    host.Get<ComboBox>("seasonComboBox").SelectedIndex = 3;
                    host.Set("anySeasonTextBox", "x");
                }
                if (mistake == "polyline")
                    host.Doc.CurrentDrawing.Shapes.Add(factory.CreatePolyline(new[] { new Point2d(-8000, 0), new Point2d(-8000, 5000), new Point2d(-9000, 5000) }));
                if (mistake == "twoNorths")
                {
                    // A second angle text tagged DueNorth gives the drawing two true norths.
                    var second = factory.CreateText("10°00'00.0000\"", new Point2d(-8000, 5000), 0);
                    second.Attributes.Add("ShadowDrawing", "DueNorth");
                    host.Doc.CurrentDrawing.Shapes.Add(second);
                }
                int before = host.Shapes().Count;
                host.Click(button);
                if (mistake == "polyline")
                {
                    host.Type("度分秒");
                    host.Point(-8000, 2000);
                }
                // 20 is outside the 8.0 to 16.0 range of the time job, and 9 is outside the 1.0 to
                // 8.0 range of the equal-time job.
                if (mistake == "20" || mistake == "9") host.Type(mistake);
                Assert.Equal(new[] { message }, host.Messages);
                // Every stopped job leaves the drawing's shape count unchanged.
                Assert.Equal(before, host.Shapes().Count);
            }
        }

        // ---- helpers

        static readonly FieldInfo GroupField = typeof(Shape).GetField("group", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>The draw groups the shapes belong to, in the order they were added.</summary>
        static List<List<Shape>> Groups(IEnumerable<Shape> shapes) => shapes.Where(s => GroupField.GetValue(s) != null)
            .GroupBy(s => GroupField.GetValue(s)).Select(g => g.ToList()).ToList();

        /// <summary>
        /// This is a square tolerance, with each axis checked on its own rather than by distance.
        /// </summary>
        static bool Near(Point2d p, double x, double y, double tolerance) =>
            Math.Abs(p.X - x) <= tolerance && Math.Abs(p.Y - y) <= tolerance;

        /// <summary>
        /// This matches a line in either direction, with a fixed tolerance of 2 mm.
        /// </summary>
        static bool HasLine(IEnumerable<Shape> shapes, double x1, double y1, double x2, double y2) =>
            shapes.OfType<LineShape>().Any(l =>
                (Near(l.StartPoint, x1, y1, 2) && Near(l.EndPoint, x2, y2, 2)) ||
                (Near(l.StartPoint, x2, y2, 2) && Near(l.EndPoint, x1, y1, 2)));

        /// <summary>Where the lines cross x = at (the y values), or y = at (the x values).</summary>
        static List<double> Crossings(IEnumerable<LineShape> lines, double at, bool onX)
        {
            var list = new List<double>();
            foreach (var l in lines)
            {
                double a1 = onX ? l.StartPoint.X : l.StartPoint.Y, a2 = onX ? l.EndPoint.X : l.EndPoint.Y;
                double b1 = onX ? l.StartPoint.Y : l.StartPoint.X, b2 = onX ? l.EndPoint.Y : l.EndPoint.X;
                // A line lying along the cut (a1 == a2) is skipped, which avoids dividing by zero;
                // the others are interpolated, so a line from (0, 0) to (10, 20) cut at x = 5
                // gives y = 10.
                if (a1 != a2 && Math.Min(a1, a2) <= at && at <= Math.Max(a1, a2))
                    list.Add(b1 + (at - a1) * (b2 - b1) / (a2 - a1));
            }
            return list;
        }

        /// <summary>
        /// This keeps any polyline with an attribute whose value is CalcRange, whatever the
        /// attribute's key.
        /// </summary>
        static List<PolylineShape> Ranges(Host host) => host.Shapes().OfType<PolylineShape>()
            .Where(p => Enumerable.Range(0, p.Attributes.Count).Any(i => p.Attributes[i].Value == "CalcRange")).ToList();

        static void AddRange(Host host, params Point2d[] corners)
        {
            var factory = ((ApplicationEntryPoint)host.Form.AddIns[0]).ShapeFactory;
            // Repeating the first corner closes the polyline, so four corners give five points.
            var range = factory.CreatePolyline(corners.Concat(new[] { corners[0] }).ToArray());
            range.ColorNumber = 2;
            range.Attributes.Add("ShadowDrawing", "CalcRange");
            host.Doc.CurrentDrawing.Shapes.Add(range);
        }

        static void AddMark(Host host, string text, double x, double y)
        {
            // The text is tagged MarkDot so that the computation job finds it as a mark.
            var mark = ((ApplicationEntryPoint)host.Form.AddIns[0]).ShapeFactory.CreateText(text, new Point2d(x, y), 0);
            mark.Attributes.Add("ShadowDrawing", "MarkDot");
            host.Doc.CurrentDrawing.Shapes.Add(mark);
        }

        /// <summary>
        /// Writes a drawing beside the tests: the example building on layer <paramref name="layer"/> of group
        /// <paramref name="group"/>, the height text at its four corners, the true-north texts at (-5000, 5000)
        /// and any further records; returns its file name.
        /// </summary>
        static string Drawing(string name, string group, string layer, string height, string north, string more = "")
            => Drawing(name, group, layer, height, new[] { north, "真北" }, more);

        static string Drawing(string name, string group, string layer, string height, string[] northTexts, string more = "")
        {
            var corners = new[] { "0,0", "10000,0", "10000,10000", "0,10000" };
            // This writes one layer group, layer 2 under it as current and editable, and one
            // drawing with a layout at scale 0.01.
            var text = "layergroup\t1\t" + group + "\nlayer\t2\t" + layer + "\tparent=1\tcurrent\teditable\n" +
                "drawing\t1\tPart\t部分図1\tcurrent\tvisible\teditable\nlayout\t1\tdrawing=1\torigin=0,0\tangle=0\tscale=0.01,0.01\tcurrent\n";
            // The modulo closes the fourth wall back onto corner 0.
            for (int i = 0; i < 4; i++)
                text += "line\t2\t" + corners[i] + "\t" + corners[(i + 1) % 4] + "\n";
            // Every corner gets the same height text, tagged Z.
            foreach (var c in corners)
                text += "text\t2\t" + c + "\ttext=" + height + "\t@ShadowDrawing=Z\n";
            // The first north text sits at (-5000, 5000), and any further ones are placed 200 mm
            // higher each.
            for (int i = 0; i < northTexts.Length; i++)
                text += "text\t2\t-5000," + (5000 + 200 * i) + "\ttext=" + northTexts[i] + "\t@ShadowDrawing=DueNorth\n";
            text += more;
            // The file goes into Host.Folder, and its bare name is what the Host constructor
            // receives.
            File.WriteAllText(Path.Combine(Host.Folder, name), text);
            return name;
        }
    }
}
