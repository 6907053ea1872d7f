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
            xMagnification = GetXMagnification(shadowMagnification, solarDirection);
            yMagnification = GetYMagnification(shadowMagnification, solarDirection);
        }

        public double GetSolarHeight(double latitudeRad, double solarDeclinationRad, double solarTime)
        {
            const double degToRad = Math.PI / 180.0;

            // Hour angle at 15 degrees per hour, zero at solar noon. For example, 15:00 gives 45
            // degrees, about 0.785 rad.
            double hour = (solarTime - 12) * 15;
            double hourRad = hour * degToRad;

            // Asin keeps the height within -pi/2 to pi/2. Negative values mean the sun is below
            // the horizon.
            return
                Math.Asin(
                    Math.Sin(latitudeRad) * Math.Sin(solarDeclinationRad) +
                    Math.Cos(latitudeRad) * Math.Cos(solarDeclinationRad) * Math.Cos(hourRad)
                );
        }

        public double GetSolarDirection(double latitudeRad, double solarDeclinationRad, double solarTime,
            double solarHeight)
        {
            double degToRad = Math.PI / 180.0;

            double hour = (solarTime - 12) * 15;
            double hourRad = hour * degToRad;

            // When the sun is at the zenith, cos(solarHeight) is zero and both terms divide by
            // zero.
            double a = Math.Cos(solarDeclinationRad) * Math.Sin(hourRad) / Math.Cos(solarHeight);
            double b =
                (Math.Sin(solarHeight) * Math.Sin(latitudeRad) - Math.Sin(solarDeclinationRad)) / (Math.Cos(
                    solarHeight) * Math.Cos(latitudeRad));

            // Atan2 gives the direction in (-pi, pi]. Its sign follows the hour angle, so
            // afternoon values are positive.
            return Math.Atan2(a, b);
        }

        protected double GetShadowMagnification(double solarHeight)
        {
            // Shadow length per unit of height. A 45 degree height gives 1 and 30 degrees gives
            // about 1.732. The value grows without bound near the horizon.
            return 1 / Math.Tan(solarHeight);
        }

        protected double GetXMagnification(double shadowMagnification, double solarDirection)
        {
            return shadowMagnification * Math.Sin(solarDirection);
        }

        protected double GetYMagnification(double shadowMagnification, double solarDirection)
        {
            return shadowMagnification * Math.Cos(solarDirection);
        }
    }
}
