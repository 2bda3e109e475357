using System;

namespace AltAzEngine
{    
    /// <summary>
    /// Angle helpers for an alt-azimuth mount; every input and output is in degrees, and conversion
    /// to radians happens inside each method.
    /// </summary>
    static class AltitudeAzimuthLibrary
    {
        /// <summary>
        /// Field rotation rate in degrees per second: sidereal rate times cos(latitude) times
        /// cos(azimuth) over cos(altitude). It grows without bound near the zenith, where
        /// cos(altitude) goes to 0. At latitude 0, azimuth 0, altitude 0 it equals the sidereal
        /// rate, about 0.004178 deg/s.
        /// </summary>
        internal static double RotationRate(double latitudeInDegrees, double aziumthInDegrees, double altitudeInDegrees)
        {
            return (AstronomyConstants.EarthRotationRateDegreesPerSecond) * Math.Cos(latitudeInDegrees.ToRadians()) * Math.Cos(aziumthInDegrees.ToRadians()) / Math.Cos(altitudeInDegrees.ToRadians());
        }
                
        /// <summary>
        /// Converts the pointing to declination and hour angle first, then applies the parallactic
        /// angle formula to them. Atan2 keeps the result in (-180, 180].
        /// </summary>
        internal static double FindParallacticAngle(double latitudeInDegrees, double aziumthInDegrees, double altitudeInDegrees)
        {
            double latitude = latitudeInDegrees.ToRadians();
            double declination = Declination(latitudeInDegrees, aziumthInDegrees, altitudeInDegrees).ToRadians();
            double hourAngle = HourAngle(latitudeInDegrees, aziumthInDegrees, altitudeInDegrees).ToRadians();

            double x = -1 * Math.Cos(latitude) * Math.Sin(hourAngle);
            double y = Math.Sin(latitude) * Math.Cos(declination) - Math.Cos(latitude) * Math.Cos(hourAngle) * Math.Sin(declination);

            return Math.Atan2(x, y).ToDegrees();
        }

        /// <summary>
        /// Declination from altitude, azimuth and latitude. Asin limits the result to [-90, 90];
        /// rounding that pushes the sum past 1 gives NaN.
        /// </summary>
        internal static double Declination(double latitudeInDegrees, double aziumthInDegrees, double altitudeInDegrees)
        {
            double latitude = latitudeInDegrees.ToRadians();
            double azimuth = aziumthInDegrees.ToRadians();
            double altitude = altitudeInDegrees.ToRadians();

            return Math.Asin(Math.Sin(altitude) * Math.Sin(latitude) + ((Math.Cos(altitude) * Math.Cos(azimuth)) * Math.Cos(latitude))).ToDegrees();
        }

        /// <summary>
        /// Hour angle from the same inputs. Atan2 keeps the sign, so the result stays in (-180,
        /// 180] and never needs a quadrant fix.
        /// </summary>
        internal static double HourAngle(double latitudeInDegrees, double aziumthInDegrees, double altitudeInDegrees)
        {
            double latitude = latitudeInDegrees.ToRadians();
            double azimuth = aziumthInDegrees.ToRadians();
            double altitude = altitudeInDegrees.ToRadians();

            double x = -1 * Math.Cos(altitude) * Math.Sin(azimuth);
            double y = Math.Sin(altitude) * Math.Cos(latitude) - Math.Cos(altitude) * Math.Cos(azimuth) * Math.Sin(latitude);

            return Math.Atan2(x, y).ToDegrees();
        }


    }
}
