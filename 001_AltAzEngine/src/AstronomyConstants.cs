namespace AltAzEngine
{
    /// <summary>
    /// Sidereal day length in seconds; the rotation rate derived from it is about 0.0041781 deg/s.
    /// </summary>
    static class AstronomyConstants
    {
        public const double SiderealDayInSeconds = 86164.0989;

        public const double EarthRotationRateDegreesPerSecond = (360 / SiderealDayInSeconds);
    }
}
