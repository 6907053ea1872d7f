/*
 * Checks RcShadowData's sun and shadow results at latitude 35.7° and declination -23.45°, with
 * angles in radians and the time in clock hours.
 */
using System;
using RCShadowDataCalculator;
using Xunit;

namespace ZalmeRex.Tests
{
    public class ShadowDataTests
    {
        const double DtoR = Math.PI / 180.0;
        readonly RcShadowData calc = new RcShadowData();

        [Fact]
        public void WinterSolsticeNoonGivesHeightDirectionAndFactor()
        {
            calc.GetShadowData(35.7 * DtoR, -23.45 * DtoR, 12.0,
                out double height, out double direction, out double factor, out double x, out double y);
            // Noon height is 90 - 35.7 - 23.45 = 30.85°, the factor 1.674 is 1 / tan(30.85°), and
            // a direction of 0 puts the whole offset in y.
            Assert.Equal(30.85, height / DtoR, 2);
            Assert.Equal(0.0, direction, 6);
            Assert.Equal(1.674, factor, 3);
            Assert.Equal(0.0, x, 6);
            Assert.Equal(factor, y, 6);
        }

        [Fact]
        public void DirectionIsNegativeBeforeNoonAndMirrorsAfter()
        {
            double lat = 35.7 * DtoR, decl = -23.45 * DtoR;
            double h8 = calc.GetSolarHeight(lat, decl, 8.0);
            double h16 = calc.GetSolarHeight(lat, decl, 16.0);
            double a8 = calc.GetSolarDirection(lat, decl, 8.0, h8);
            double a16 = calc.GetSolarDirection(lat, decl, 16.0, h16);
            Assert.True(a8 < 0);
            Assert.Equal(h8, h16, 9);
            // 8 h and 16 h lie four hours either side of noon, so the heights match and the
            // directions differ only in sign.
            Assert.Equal(-a8, a16, 9);
            Assert.Equal(-53.4, a8 / DtoR, 1);
        }
    }
}
