using System;

namespace AltAzEngine
{    
    /// <summary>
    /// Degree and radian conversions that the angle formulas depend on.
    /// </summary>
    static class ExtensionMethods
    {
        internal static double ToRadians(this double value)
        {
            return value * Math.PI / 180;
        }

        internal static double ToDegrees(this double value)
        {
            return value * 180 / Math.PI;
        }
    }
}
