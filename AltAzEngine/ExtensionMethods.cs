using System;

namespace AltAzEngine
{
    /// <summary>
    /// Angle unit conversions used by the solver; no range wrapping is applied.
    /// </summary>
    static internal class ExtensionMethods
    {
        /// <summary>
        /// Converts a double value from degrees to radians
        /// </summary>
        /// <param name="value">An angle in degrees</param>
        /// <returns>The angle in radians</returns>
        static internal double ToRadians(this double value)
        {
            // 180 degrees gives exactly Math.PI, and negative or out-of-range angles pass through
            // unchanged.
            return (value * Math.PI) / 180.0;
        }

        /// <summary>
        /// Converts a double value from radians to degrees
        /// </summary>
        /// <param name="value">An angle in radians</param>
        /// <returns>The angle in degrees</returns>
        static internal double ToDegrees(this double value)
        {
            return (value * 180.0) / Math.PI;
        }
    }
}
