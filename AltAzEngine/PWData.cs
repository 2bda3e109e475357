/*
 * Holds one mount field-angle reading and its rate, stamped with local time when built, and
 * extrapolates it linearly to now.
 */
using System;

namespace AltAzEngine
{
    internal class PWData
    {
        internal DateTime DataTime { get; private set; }
        internal double FieldAngle { get; private set; }
        internal double Rate { get; private set; }
        internal double OffsetFA
        {
            get
            {
                // For example, field angle 10 with rate 0.01 deg/s, read 30 s ago, gives 10.3.
                return FieldAngle + Rate * (DateTime.Now - DataTime).TotalSeconds;
            }
        }
        internal PWData(double fieldAngle, double rate)
        {
            FieldAngle = fieldAngle;
            Rate = rate;
            DataTime = DateTime.Now;
        }

        /// <summary>
        /// Leaves every value at zero, so OffsetFA returns 0.
        /// </summary>
        internal PWData()
        {
        }
    }
}
