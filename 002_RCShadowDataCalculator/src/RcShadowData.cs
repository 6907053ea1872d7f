using System;

namespace RCShadowDataCalculator
{
    public class RcShadowData
    {
        public void GetShadowData(
            double latitudeRad, double solarDeclinationRad, double solarTime,
            out double solarHeight, out double solarDirection,
            out double shadowMagnification, out double xMagnification, out double yMagnification
        )
        {
            solarHeight = GetSolarHeight(latitudeRad, solarDeclinationRad, solarTime);
            // Direction needs the height, so the height must be computed first.
            solarDirection = GetSolarDirection(latitudeRad, solarDeclinationRad, solarTime, solarHeight);
            shadowMagnification = GetShadowMagnification(solarHeight);
            // The direction is passed here as the angle parameter.
            xMagnification = GetXMagnification(shadowMagnification, solarDirection);
            yMagnification = GetYMagnification(shadowMagnification, solarDirection);
        }

        public double GetSolarHeight(double latitudeRad, double solarDeclinationRad, double solarTime)
        {
            const double radToDeg = Math.PI / 180.0;

            // Hour angle at 15 degrees per hour, zero at solar noon. For example, 15:00 gives 45
            // degrees, about 0.785 rad.
            double hour = (solarTime - 12) * 15;
            double hourRad = hour * radToDeg;

            // Asin keeps the height within -pi/2 to pi/2. Negative values mean the sun is below
            // the horizon.
            double result =
                Math.Asin(
                    Math.Sin(latitudeRad) * Math.Sin(solarDeclinationRad) +
                    Math.Cos(latitudeRad) * Math.Cos(solarDeclinationRad) * Math.Cos(hourRad)
                );

            return result;
        }

        public double GetSolarDirection(double latitudeRad, double solarDeclinationRad, double solarTime,
            double solarHeight)
        {
            double radToDeg = Math.PI / 180.0;

            double hour = (solarTime - 12) * 15;
            double hourRad = hour * radToDeg;

            // When the sun is at the zenith, cos(solarHeight) is zero and both terms divide by
            // zero.
            double a = Math.Cos(solarDeclinationRad) * Math.Sin(hourRad) / Math.Cos(solarHeight);
            double b =
                (Math.Sin(solarHeight) * Math.Sin(latitudeRad) - Math.Sin(solarDeclinationRad)) / (Math.Cos(
                    solarHeight) * Math.Cos(latitudeRad));

            // Atan2 gives the direction in (-pi, pi]. Its sign follows the hour angle, so
            // afternoon values are positive.
            double result = Math.Atan2(a, b);

            return result;
        }

        protected double GetShadowMagnification(double solarHeight)
        {
            // Shadow length per unit of height. A 45 degree height gives 1 and 30 degrees gives
            // about 1.732. The value grows without bound near the horizon.
            double result = 1 / Math.Tan(solarHeight);

            return result;
        }

        protected double GetXMagnification(double shadowMagnification, double solarDeclinationRad)
        {
            double result = shadowMagnification * Math.Sin(solarDeclinationRad);

            return result;
        }

        protected double GetYMagnification(double shadowMagnification, double solarDeclinationRad)
        {
            double result = shadowMagnification * Math.Cos(solarDeclinationRad);

            return result;
        }
    }
}
