using System;

namespace AltAzEngine
{
    /// <summary>
    /// Spherical-astronomy helpers for an alt-azimuth mount; every input and output is in degrees
    /// and converted to radians only internally.
    /// </summary>
    static internal class AltitudeAzimuthLibrary
    {
        /// <summary>
        /// Convert from altitude, azimuth, to rotational velocity
        /// </summary>
        /// <param name="latitudeInDegrees">Latitude at the time of observation in degrees (-90 to 90)</param>
        /// <param name="azimuthInDegrees">Azimuth of the object in degrees (0 to 360)</param>
        /// <param name="altitudeInDegrees">Altitude of the object in degrees (-90 to 90)</param>
        /// <returns>The rotational velocity in degrees/second</returns>
        static internal double RotationRate(double latitudeInDegrees, double azimuthInDegrees, double altitudeInDegrees)
        {
            // Sidereal rate, about 0.004178 deg/s, so at latitude 45, azimuth 0 and altitude 45
            // the result is 0.004178 * 0.707 / 0.707 = 0.004178 deg/s.
            double latitude = latitudeInDegrees.ToRadians();
            double azimuth = azimuthInDegrees.ToRadians();
            double altitude = altitudeInDegrees.ToRadians();

            //Angular velocity of the image in deg/s
            return AstronomyConstants.EarthRotationRateDegreesPerSecond * Math.Cos(latitude) * Math.Cos(azimuth) / Math.Cos(altitude);
        }

        /// <summary>
        /// Calculate the declination in degrees
        /// </summary>
        /// <param name="latitudeInDegrees">Latitude at the time of observation in degrees (-90 to 90)</param>
        /// <param name="azimuthInDegrees">Azimuth of the object in degrees (0 to 360)</param>
        /// <param name="altitudeInDegrees">Altitude of the object in degrees (-90 to 90)</param>
        /// <returns>The declination angle in degrees</returns>
        static internal double Declination(double latitudeInDegrees, double azimuthInDegrees, double altitudeInDegrees)
        {
            double latitude = latitudeInDegrees.ToRadians();
            double azimuth = azimuthInDegrees.ToRadians();
            double altitude = altitudeInDegrees.ToRadians();

            // Asin needs its argument in -1..1; rounding near the poles can push it slightly
            // outside and yield NaN.
            return Math.Asin(Math.Sin(altitude) * Math.Sin(latitude) + Math.Cos(altitude) * Math.Cos(azimuth) * Math.Cos(latitude)).ToDegrees();
        }

        /// <summary>
        /// Calculate the hour angle in degrees
        /// </summary>
        /// <param name="latitudeInDegrees">Latitude at the time of observation in degrees (-90 to 90)</param>
        /// <param name="azimuthInDegrees">Azimuth of the object in degrees (0 to 360)</param>
        /// <param name="altitudeInDegrees">Altitude of the object in degrees (-90 to 90)</param>
        /// <returns>Hour angle in degrees</returns>
        static internal double HourAngle(double latitudeInDegrees, double azimuthInDegrees, double altitudeInDegrees)
        {
            double latitude = latitudeInDegrees.ToRadians();
            double azimuth = azimuthInDegrees.ToRadians();
            double altitude = altitudeInDegrees.ToRadians();

            // Atan2 keeps the quadrant, so the result covers -180 to 180 rather than the -90 to 90
            // an Atan of the ratio would give.
            double y = -1 * Math.Cos(altitude) * Math.Sin(azimuth);
            double x = Math.Sin(altitude) * Math.Cos(latitude) - Math.Cos(altitude) * Math.Cos(azimuth) * Math.Sin(latitude);
            return Math.Atan2(y, x).ToDegrees();
        }

        /// <summary>
        /// Calculation the parallactic angle
        /// </summary>
        /// <param name="latitudeInDegrees">Latitude at the time of observation in degrees (-90 to 90)</param>
        /// <param name="azimuthInDegrees">Azimuth of the object in degrees (0 to 360)</param>
        /// <param name="altitudeInDegrees">Altitude of the object in degrees (-90 to 90)</param>
        /// <returns>Parallactic angle in degrees</returns>
        static internal double FindParallacticAngle(double latitudeInDegrees, double azimuthInDegrees, double altitudeInDegrees)
        {
            // Goes through declination and hour angle instead of working from altitude and azimuth
            // directly, so every call does two extra trigonometric solves.
            double declination = Declination(latitudeInDegrees, azimuthInDegrees, altitudeInDegrees).ToRadians();
            double hourAngle = HourAngle(latitudeInDegrees, azimuthInDegrees, altitudeInDegrees).ToRadians();
            double latitude = latitudeInDegrees.ToRadians();
            double y = -1 * Math.Cos(latitude) * Math.Sin(hourAngle);
            double x = Math.Sin(latitude) * Math.Cos(declination) - Math.Cos(latitude) * Math.Cos(hourAngle) * Math.Sin(declination);
            // Result is in -180 to 180; callers that compare it with rotator positions wrap it
            // with +720 and modulo 360.
            return Math.Atan2(y, x).ToDegrees();
        }
    }
}
