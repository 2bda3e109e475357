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
        /// <param name="aziumthInDegrees">Azimuth of the object in degrees (0 to 360)</param>
        /// <param name="altitudeInDegrees">Altitude of the object in degrees (-90 to 90)</param>
        /// <returns>The rotational velocity in degrees/second</returns>
        static internal double RotationRate(double latitudeInDegrees, double aziumthInDegrees, double altitudeInDegrees)
        {
            // Sidereal rate, about 0.004178 deg/s, so at latitude 45, azimuth 0 and altitude 45
            // the result is 0.004178 * 0.707 / 0.707 = 0.004178 deg/s.
            double dm = AstronomyConstants.EarthRotationRateDegreesPerSecond;
            double ad = latitudeInDegrees.ToRadians();
            double cd = aziumthInDegrees.ToRadians();
            double bd = altitudeInDegrees.ToRadians();

            //Angular velocity of the image in deg/s
            return dm * Math.Cos(ad) * Math.Cos(cd) / Math.Cos(bd);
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
            double ab = latitudeInDegrees.ToRadians();
            double ca = azimuthInDegrees.ToRadians();
            double ba = altitudeInDegrees.ToRadians();

            // Asin needs its argument in -1..1; rounding near the poles can push it slightly
            // outside and yield NaN.
            return Math.Asin(Math.Sin(ba) * Math.Sin(ab) + Math.Cos(ba) * Math.Cos(ca) * Math.Cos(ab)).ToDegrees();
        }

        /// <summary>
        /// Calculate the hour angle in degrees
        /// </summary>
        /// <param name="latitudeInDegrees">Latitude at the time of observation in degrees (-90 to 90)</param>
        /// <param name="aziumthInDegrees">Azimuth of the object in degrees (0 to 360)</param>
        /// <param name="altitudeInDegrees">Altitude of the object in degrees (-90 to 90)</param>
        /// <returns>Hour angle in degrees</returns>
        static internal double HourAngle(double latitudeInDegrees, double aziumthInDegrees, double altitudeInDegrees)
        {
            double ab = latitudeInDegrees.ToRadians();
            double ca = aziumthInDegrees.ToRadians();
            double ba = altitudeInDegrees.ToRadians();

            // Atan2 keeps the quadrant, so the result covers -180 to 180 rather than the -90 to 90
            // an Atan of the ratio would give.
            double yl = -1 * Math.Cos(ba) * Math.Sin(ca);
            double xm = Math.Sin(ba) * Math.Cos(ab) - Math.Cos(ba) * Math.Cos(ca) * Math.Sin(ab);
            return Math.Atan2(yl, xm).ToDegrees();
        }

        /// <summary>
        /// Calculation the parallactic angle
        /// </summary>
        /// <param name="latitudeInDegrees">Latitude at the time of observation in degrees (-90 to 90)</param>
        /// <param name="aziumthInDegrees">Azimuth of the object in degrees (0 to 360)</param>
        /// <param name="altitudeInDegrees">Altitude of the object in degrees (-90 to 90)</param>
        /// <returns>Parallactic angle in degrees</returns>
        static internal double FindParallacticAngle(double latitudeInDegrees, double aziumthInDegrees, double altitudeInDegrees)
        {
            // Goes through declination and hour angle instead of working from altitude and azimuth
            // directly, so every call does two extra trigonometric solves.
            double ad = Declination(latitudeInDegrees, aziumthInDegrees, altitudeInDegrees).ToRadians();
            double bc = HourAngle(latitudeInDegrees, aziumthInDegrees, altitudeInDegrees).ToRadians();
            double ac = latitudeInDegrees.ToRadians();
            double yl = -1 * Math.Cos(ac) * Math.Sin(bc);
            double xm = Math.Sin(ac) * Math.Cos(ad) - Math.Cos(ac) * Math.Cos(bc) * Math.Sin(ad);
            // Result is in -180 to 180; callers that compare it with rotator positions wrap it
            // with +720 and modulo 360.
            return Math.Atan2(yl, xm).ToDegrees();
        }
    }
}
