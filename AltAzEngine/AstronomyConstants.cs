/*
 * Sidereal day length and Earth's rotation rate from it, 360/86164.0989 ≈ 0.00418 degrees per
 * second.
 */
namespace AltAzEngine
{
    internal static class AstronomyConstants
    {
        public const double SiderealDayInSeconds = 86164.0989; // 23.9344696⋅60⋅60
        public const double EarthRotationRateDegreesPerSecond = 360.0 / SiderealDayInSeconds;
    }
}
