/*
 * Tests the 天空図 tab by driving a `Host` as a user would: tick options, press a command button,
 * then type answers and pick points in the order the running command asks for them. Each test
 * records how many shapes the drawing had before the command and checks only the shapes after that
 * count. It also checks that `host.Command` is null once input is complete and checks the messages
 * shown. `SkyTab` and `SkyMap` set up the usual state and run. The 天空率の比較 tests reuse rate texts
 * written by a sky-map run or added by hand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Geometry;
using Xunit;

namespace ZalmeRex.Tests
{
    /// <summary>
    /// The 天空図 tab: 天空図作成 and 天空率の比較, on the example's 10 m building
    /// with 10.0 m corners, measured from S = (5000,-10000) and placed at L = (40000,0), drawing scale 50.
    /// </summary>
    public class SkyMapJobTests
    {
        /// <summary>The example with heights and true north, the 天空図 tab shown and the options set.</summary>
        static Host SkyTab(params string[] checkBoxes)
        {
            // Heights and true north go on the example first, as the sky-map tests rely on them.
            var host = new Host();
            host.SetHeightsAndNorth();
            // Index 1 is the 天空図 tab, which holds every control the tests below look up by name.
            host.Get<TabControl>("tabControl1").SelectedIndex = 1;
            foreach (string name in checkBoxes)
            {
                // The name decides the control type: a name ending in "RadioButton" is set through
                // `RadioButton`, and any other name is set through `CheckBox`.
                if (name.EndsWith("RadioButton")) host.Get<RadioButton>(name).Checked = true;
                else host.Get<CheckBox>(name).Checked = true;
            }
            return host;
        }

        /// <summary>Runs the sky map on S placed at L, with the inputs asked before S and between S and L.</summary>
        static List<Shape> SkyMap(Host host, string[] before = null, string[] between = null)
        {
            // The count taken before the click lets the return value hold only the shapes this run
            // added, as long as new shapes come after the old ones.
            int count = host.Shapes().Count;
            host.Click("skyMapCommandButton");
            // `before` answers inputs the command asks for ahead of the measuring point S; a null
            // array means there are none.
            foreach (string text in before ?? new string[0]) host.Type(text);
            host.Point(5000, -10000);
            // `between` answers inputs asked after S and before the placement point L, such as the
            // 三斜求積 table placement.
            foreach (string text in between ?? new string[0]) host.Type(text);
            host.Point(40000, 0);
            return host.Shapes().Skip(count).ToList();
        }

        /// <summary>
        /// Reads the label of the item currently chosen in each parameter group, so a test can
        /// compare the full list of inputs the command offers.
        /// </summary>
        static string[] Labels(Host host) => host.Command.ParameterGroups.Select(g => g.CurrentItem.Label).ToArray();

        /// <summary>
        /// `Single` fails the test unless exactly one text has this content, so a duplicate label
        /// also shows up as an error.
        /// </summary>
        static TextShape Text(List<Shape> shapes, string text) => shapes.OfType<TextShape>().Single(t => t.Text == text);

        static void AssertAt(double x, double y, Point2d p)
        {
            // The precision of 1 compares to one decimal place in drawing units, which absorbs
            // rounding in the projected coordinates.
            Assert.Equal(x, p.X, 1);
            Assert.Equal(y, p.Y, 1);
        }

        // 天空図作成, one point; 計画建物 truncates, 適合建物 rounds up.
        [Theory]
        [InlineData("planRadioButton", "水平円射影面積 31415.926 , 2239.584", "天空率 = 92.871 %")]
        [InlineData("fitRadioButton", "水平円射影面積 31415.927 , 2231.927", "天空率 = 92.896 %")]
        public void SkyMapOfOnePointProjectsTheBuildingAndGivesItsSkyRate(string mode, string areas, string rate)
        {
            // The radio button chooses how the building is projected; the two rows differ only in
            // the area and rate they expect.
            using (var host = SkyTab(mode))
            {
                var shapes = SkyMap(host);
                // A null command shows that one point pick plus one placement pick was all the
                // input the command needed.
                Assert.Null(host.Command);
                // The largest circle is the map's outline and the smaller ones are scale rings: R
                // = 100 at drawing scale 50 gives 100 × 50 = 5000.
                var circle = shapes.OfType<CircleShape>().OrderBy(c => c.Radius).Last();
                Assert.Equal(5000, circle.Radius, 3);
                AssertAt(40000, 0, circle.Center);
                Assert.True(shapes.OfType<CircleShape>().Count() > 5, "scale rings");
                // The top edges project north of the centre, between r = 70.7 and 90 of R = 100.
                var projected = shapes.OfType<PolylineShape>().SelectMany(p => p.Points).ToList();
                Assert.Equal(4, shapes.OfType<PolylineShape>().Count());
                // The expected radii 70.7 × 50 ≈ 3535 and 90 × 50 = 4500 are widened slightly to
                // 3530 and 4510 to allow for segmenting the projected curves.
                Assert.All(projected, p => Assert.InRange(Math.Sqrt((p.X - 40000) * (p.X - 40000) + p.Y * p.Y), 3530, 4510));
                Assert.All(projected, p => Assert.True(p.Y > 0));
                // The texts are checked as a full ordered list. For the plan row the rate follows
                // from the areas: (31415.926 − 2239.584) / 31415.926 × 100 = 92.871.
                Assert.Equal(new[] { "目盛間隔 10°", "正射影 測定面高さ = 0.000 m", areas, rate },
                    shapes.OfType<TextShape>().Select(t => t.Text));
                // The scale label sits 550 below the bottom of the 5000 radius circle centred on
                // L.
                AssertAt(40000, -5550, Text(shapes, "目盛間隔 10°").Point);
                Assert.Equal(275, Text(shapes, rate).FontHeight, 3);
                Assert.Empty(host.Messages);
            }
        }

        // 天空図作成: a line with a height text at one end only is projected, with height 0 at its other end.
        [Fact]
        public void LineWithAHeightAtOneEndIsProjected()
        {
            using (var host = SkyTab())
            {
                // Removes the "Z" height text at the corner (0,0), which leaves the edges there
                // with a height at one end only.
                host.Doc.CurrentDrawing.Shapes.Remove(host.Texts("Z").Single(t => t.Point.Equals(new Point2d(0, 0))));
                var shapes = SkyMap(host);
                Assert.Equal(4, shapes.OfType<PolylineShape>().Count());
                // With that height gone the obstruction is smaller, so the rate rises from 92.871
                // to 93.363.
                Assert.Equal("天空率 = 93.363 %", shapes.OfType<TextShape>().Last().Text);
                Assert.Empty(host.Messages);
            }
        }

        // 天空図作成 三斜求積: triangles, both tables in each placement, the numbered plan.
        [Theory]
        [InlineData("下・下", 38556.25, -7887.5, 38556.25, -16137.5)]
        [InlineData("右・下", 46375, 4125, 38556.25, -7887.5)]
        [InlineData("任意", 60275, 1650, 80275, 1650)]
        public void TriclinicTablesGoWhereTheirPlacementSays(string placement, double qx, double qy, double px, double py)
        {
            using (var host = SkyTab("triclinicTriangleCheckBox", "quadratureTableCheckBox", "positionTableCheckBox"))
            {
                int count = host.Shapes().Count;
                host.Click("skyMapCommandButton");
                // "する" answers the first input, 配置図に番号を作図, so that the plan is numbered.
                host.Type("する");
                host.Point(5000, -10000);
                // The placement is typed between S and L, where the command asks for it.
                host.Type(placement);
                host.Point(40000, 0);
                if (placement == "任意")
                {
                    // Only 任意 adds picks after L. The first places the quadrature table and the
                    // second places the position table, and each table's text lands at its pick
                    // plus (275, 1650).
                    Assert.Equal("三斜求積表の配置点", host.Command.CurrentParameterItem.Label);
                    host.Point(60000, 0);
                    host.Point(80000, 0);
                }
                Assert.Null(host.Command);
                var shapes = host.Shapes().Skip(count).ToList();
                var texts = shapes.OfType<TextShape>().ToList();
                // Six triangles are numbered <1>…<6>. `Distinct` is needed because each number is
                // written in more than one place.
                Assert.Equal(Enumerable.Range(1, 6).Select(i => "<" + i + ">"), texts.Where(t => t.Text.StartsWith("<")).Select(t => t.Text).Distinct());
                AssertAt(qx, qy, texts.Single(t => t.Text.Contains("三斜計算    最大分割角 = 10°")).Point);
                AssertAt(px, py, texts.Single(t => t.Text.Contains("建物位置確認表")).Point);
                Assert.Contains(texts, t => t.Text == "(31415.926 - 2239.584) / 31415.926 * 100.0 = 92.871");
                // Both near corners are listed: in the table, on the map and on the plan.
                Assert.Equal(new[] { "116.565", "63.435" }, texts.Where(t => t.Text == "116.565" || t.Text == "63.435").Select(t => t.Text));
                // "(1)" appears three times: in the table, on the map and on the plan. The last
                // one is on the plan at the building corner.
                Assert.Equal(3, texts.Count(t => t.Text == "(1)"));
                AssertAt(0, 0, texts.Last(t => t.Text == "(1)").Point);
                AssertAt(10000, 0, texts.Last(t => t.Text == "(2)").Point);
            }
        }

        // 天空図作成 太陽軌跡 with its options.
        [Theory]
        [InlineData(false, false, false, 45500, 1, 10)]
        [InlineData(true, true, true, 34500, 3, 148)]
        public void SolarPathDrawsTheSunsTrackAndTheCompass(bool tenMinutes, bool seasons, bool direct, double eastX, int tracks, int markers)
        {
            using (var host = SkyTab("solarTrajectoryCheckBox"))
            {
                // Each option is set both ways explicitly. With all three on, E moves from 45500
                // to 34500, there are three tracks instead of one, and there are 148 markers
                // instead of 10.
                host.Get<CheckBox>("solarTrajectoryInterval10MinutesCheckBox").Checked = tenMinutes;
                host.Get<CheckBox>("seasonsCheckBox").Checked = seasons;
                host.Get<CheckBox>("directCorrectionCheckBox").Checked = direct;
                var shapes = SkyMap(host);
                // N is written 5500 above L, which is 500 outside the 5000 radius.
                AssertAt(40000, 5500, Text(shapes, "N").Point);
                AssertAt(eastX, 0, Text(shapes, "E").Point);
                Assert.Equal(tracks, shapes.OfType<TextShape>().Count(t => t.Text.EndsWith(" 太陽軌跡")));
                Assert.Equal(markers, shapes.OfType<PointMarkerShape>().Count());
                Assert.Contains(shapes.OfType<TextShape>(), t => t.Text == "緯度 = 35.70°");
            }
        }

        // 天空図作成 測定点(連続): one map a point, per-point heights, spacing, frame and numbers.
        [Fact]
        public void PointListDrawsAMapForEachPointInItsFrame()
        {
            using (var host = SkyTab("samplingPointNumberCheckBox", "drawSamplingPointNumberCheckBox"))
            {
                int count = host.Shapes().Count;
                host.Click("skyMapCommandButton");
                // Item 1 of the first group switches from 測定点 to 測定点(連続).
                host.Command.SelectGroupItem(1);
                host.Point(5000, -10000);
                host.Point(15000, -10000);
                // The empty entry ends the list of measuring points after two picks.
                host.Type("");
                // Gives one height per point, so the second map is measured at 1.5 m and its rate
                // rises to 96.714.
                host.Type("0.0, 1.5");
                // The placement spacing scale, followed by the frame choice on the next line.
                host.Type("0.25");
                host.Type("1段");
                host.Point(40000, 0);
                Assert.Null(host.Command);
                var shapes = host.Shapes().Skip(count).ToList();
                var maps = shapes.OfType<CircleShape>().Where(c => Math.Abs(c.Radius - 5000) < 1e-6).ToList();
                Assert.Equal(2, maps.Count);
                // The maps are 11250 apart and the first sits 5625 right of L; the frame line from
                // L ends at 62500, i.e. 22500 wide.
                AssertAt(45625, -7000, maps[0].Center);
                AssertAt(56875, -7000, maps[1].Center);
                Assert.Contains(shapes.OfType<LineShape>(), l => l.StartPoint.Equals(new Point2d(40000, 0)) && Math.Abs(l.EndPoint.X - 62500) < 1e-6);
                var texts = shapes.OfType<TextShape>().Select(t => t.Text).ToList();
                Assert.Equal(new[] { "測定点 No.1", "測定点 No.2" }, texts.Where(t => t.StartsWith("測定点 No.")));
                Assert.Equal(new[] { "天空率 = 92.871 %", "天空率 = 96.714 %" }, texts.Where(t => t.StartsWith("天空率")));
                Assert.Contains("正射影 測定面高さ = 1.500 m", texts);
                AssertAt(5000, -10000, Text(shapes, "No.1").Point);
                // The numbers used were No.1 and No.2, and the up-down now holds the next number,
                // 3.
                Assert.Equal(3, host.Get<NumericUpDown>("samplingPointNumberUpDown").Value);
            }
        }

        // 天空図作成 天空率のみ, with one point and with a point list.
        [Theory]
        [InlineData(false, new[] { "天空率 = 92.871 %" })]
        [InlineData(true, new[] { "天空率 = 92.871 %", "天空率 = 96.714 %" })]
        public void SkyRateOnlyWritesJustTheRateOfEachPoint(bool list, string[] rates)
        {
            using (var host = SkyTab("onlySkyRateCheckBox"))
            {
                int count = host.Shapes().Count;
                host.Click("skyMapCommandButton");
                if (list)
                {
                    host.Command.SelectGroupItem(1);
                    host.Point(5000, -10000);
                    host.Point(15000, -10000);
                    host.Type("");
                    // Heights may be written as "0" without decimals. The empty entry after them
                    // takes the default spacing.
                    host.Type("0, 1.5");
                    host.Type("");
                }
                else host.Point(5000, -10000);
                host.Point(40000, 0);
                Assert.Null(host.Command);
                var shapes = host.Shapes().Skip(count).ToList();
                // The cast fails if anything other than a text was drawn, so this also checks that
                // the map itself is skipped.
                Assert.Equal(rates, shapes.Select(s => ((TextShape)s).Text));
                // The first rate is written at L itself.
                AssertAt(40000, 0, ((TextShape)shapes[0]).Point);
            }
        }

        // 天空図作成: switching 測定点 / 測定点(連続) while the command runs.
        [Theory]
        [InlineData(false, new[] { "測定点(連続)", "測定面の高さ(連続)", "配置間隔スケール", "枠", "天空図の配置点" },
            new[] { "測定点", "天空図の配置点" })]
        [InlineData(true, new[] { "配置図に番号を作図", "測定点(連続)", "測定面の高さ(連続)", "配置間隔スケール", "天空図の配置点" },
            new[] { "配置図に番号を作図", "測定点", "表の配置位置", "天空図の配置点" })]
        public void SwitchingToThePointListAddsItsInputsAndBackRemovesThem(bool triclinic, string[] listInputs, string[] pointInputs)
        {
            using (var host = triclinic ? SkyTab("triclinicTriangleCheckBox", "quadratureTableCheckBox") : SkyTab())
            {
                host.Click("skyMapCommandButton");
                // With the triclinic options ticked, 配置図に番号を作図 comes first, so the point switch is
                // group 1 instead of 0.
                host.Command.SelectParameterGroup(triclinic ? 1 : 0);
                host.Command.SelectGroupItem(1);
                // 測定点(連続) brings in its height, spacing and frame inputs. When triclinic is on, 枠
                // is left out.
                Assert.Equal(listInputs, Labels(host));
                // Switching back removes those inputs again and restores 表の配置位置 when triclinic is
                // on.
                host.Command.SelectGroupItem(0);
                Assert.Equal(pointInputs, Labels(host));
            }
        }

        /// <summary>
        /// The scale must lie above 0 and at most 1000; a value that is not a number is rejected
        /// the same way.
        /// </summary>
        [Theory]
        [InlineData("0")]
        [InlineData("1000.5")]
        [InlineData("abc")]
        public void DrawingScaleOutsideZeroToThousandCancelsWithAMessage(string scale)
        {
            using (var host = SkyTab())
            {
                int count = host.Shapes().Count;
                host.Set("drawScaleComboBox", scale);
                host.Click("skyMapCommandButton");
                host.Point(5000, -10000);
                // The check runs on the first pick: the command ends, shows one message and draws
                // nothing.
                Assert.Null(host.Command);
                Assert.Equal(new[] { "作図倍率が適正な値ではありません。" }, host.Messages);
                Assert.Equal(count, host.Shapes().Count);
            }
        }

        /// <summary>
        /// A radius outside the up-down's range, or one that is not a whole number, is rejected.
        /// </summary>
        [Theory]
        [InlineData("9")]
        [InlineData("1001")]
        [InlineData("12.5")]
        public void RadiusOutsideTheUpDownOrNotWholeCancelsWithAMessage(string typed)
        {
            using (var host = SkyTab())
            {
                int count = host.Shapes().Count;
                // Writes the up-down's inner text box directly, as typing would, instead of
                // setting `Value`.
                host.Get<NumericUpDown>("hemisphereRadiusUpDown").Controls.OfType<TextBox>().Single().Text = typed;
                SkyMap(host);
                Assert.Null(host.Command);
                Assert.Equal(new[] { "天空図の半径値が正しく入力されていません。" }, host.Messages);
                Assert.Equal(count, host.Shapes().Count);
            }
        }

        // The point-list checks: too many points cancel; bad heights ask for them again.
        [Theory]
        [InlineData(25, null, "点列数が多すぎます。")]
        [InlineData(2, "0.1", "測定点の数と測定面の高さの数が一致していません。")]
        [InlineData(2, "0.1, 0.2, 0.3", "測定面の高さ(連続)の入力が正しくありません。")]
        [InlineData(2, "0.1, x", "測定面の高さ(連続)の入力が正しくありません。")]
        public void PointListChecksItsPointsAndHeights(int points, string heights, string message)
        {
            using (var host = SkyTab())
            {
                int count = host.Shapes().Count;
                host.Click("skyMapCommandButton");
                host.Command.SelectGroupItem(1);
                // The points are 100 apart so each pick is distinct. With 25 points, the limit
                // cancels the command during the picks.
                for (int i = 0; i < points; i++) host.Point(5000 + 100 * i, -10000);
                if (heights != null)
                {
                    host.Type("");
                    host.Type(heights);
                    // A height count that differs from the point count, or text that is not a
                    // number, keeps the command on the height input so it can be typed again.
                    Assert.Equal("測定面の高さ(連続)", host.Command.CurrentParameterItem.Label);
                }
                else Assert.Null(host.Command);
                Assert.Equal(new[] { message }, host.Messages);
                Assert.Equal(count, host.Shapes().Count);
            }
        }

        // 天空率の比較: the 天空図作成 rate against a hand-made one.
        [Fact]
        public void CompareWritesTheDifferenceOfTwoSkyRatesWithItsSign()
        {
            using (var host = SkyTab())
            {
                // The rate from a real sky-map run is compared with a hand-made rate.
                var rate = Text(SkyMap(host), "天空率 = 92.871 %");
                host.Doc.CurrentDrawing.Shapes.AddText("天空率 = 90.000 %", new Point2d(40000, -20000), 0);
                int count = host.Shapes().Count;
                host.Click("skyRateCompCalcButton");
                // Picks the first text, then the second, then the point where the result goes; the
                // result is first minus second.
                host.Point(rate.Point.X, rate.Point.Y);
                host.Point(40000, -20000);
                host.Point(60000, -10000);
                Assert.Null(host.Command);
                var result = host.Shapes().Skip(count).Cast<TextShape>().ToList();
                // 92.871 − 90.000 = 2.871 clears the 0.02 margin, so it has no × mark and keeps
                // colour 1.
                Assert.Equal(new[] { "2.871 ", "＜" }, result.Select(t => t.Text));
                Assert.Equal(1, result[0].ColorNumber);
                AssertAt(60000, -10000, result[0].Point);
                // The sign is written at 90°.
                Assert.Equal(90, result[1].Angle, 3);
                Assert.Empty(host.Messages);
            }
        }

        // 天空率の比較's rules: the "天空率 = … %" text, the 0.02 margin with its × mark, ＝ for equal rates.
        [Theory]
        [InlineData("天空率 = 90.000 %", "天空率 = 92.871 %", "-2.871 ×", 2, "＜")]
        [InlineData("天空率 = 90.010 %", "天空率 = 90.000 %", "0.010 ×", 2, "＜")]
        [InlineData("天空率 = 90.000 %", "天空率 = 90.000 %  ", "0.000 ×", 2, "＝")]
        [InlineData("天空率 = 90.000", "天空率 = 80.000 %", null, 0, null)]
        [InlineData("天空率 = 90.000 %", "90.000 %", null, 0, null)]
        [InlineData("天空率 = 90.000 %", "天空率 = abc %", null, 0, null)]
        public void CompareReadsOnlySkyRateTexts(string a, string b, string difference, int colour, string sign)
        {
            // A bare `Host` is enough here, because only texts are picked.
            using (var host = new Host())
            {
                host.Doc.CurrentDrawing.Shapes.AddText(a, new Point2d(0, -20000), 0);
                host.Doc.CurrentDrawing.Shapes.AddText(b, new Point2d(0, -30000), 0);
                int count = host.Shapes().Count;
                host.Get<TabControl>("tabControl1").SelectedIndex = 1;
                host.Click("skyRateCompCalcButton");
                foreach (var p in new[] { new Point2d(0, -20000), new Point2d(0, -30000), new Point2d(20000, -25000) })
                    if (host.Command != null) host.Point(p.X, p.Y);
                Assert.Null(host.Command);
                // Rejected texts end the command silently, with no message and no shapes.
                Assert.Empty(host.Messages);
                var result = host.Shapes().Skip(count).Cast<TextShape>().ToList();
                if (difference == null)
                {
                    Assert.Empty(result);
                    return;
                }
                // The × mark and colour 2 appear whenever the difference falls below 0.02,
                // including negative differences and zero. Equal rates get ＝ and the others get ＜,
                // and the trailing spaces in the second text are still read.
                Assert.Equal(new[] { difference, sign }, result.Select(t => t.Text));
                Assert.Equal(colour, result[0].ColorNumber);
            }
        }
    }
}
