/*
 * Wraps a driver's axis rate ranges in CrossCOM types. AxisRates copies each ASCOM rate range into
 * its own Rate array when it is built, so later reads of Count, the indexer or enumeration use
 * that copy and not the driver object. A second constructor gives an empty collection for a known
 * axis. Rate only stores a minimum and a maximum, and both can be written.
 */
using System.Collections.Generic;
using CrossCOM.Telescope;
using ASCOM.DeviceInterface;
using System.Collections;

namespace CrossCOM.ASCOMAccess
{
    // A range of rates for a telescope axis.
    public class Rate : CrossCOM.Telescope.IRate
    {
        double maximum;
        double minimum;

        /// <summary>
        /// Parameters come in the order minimum, then maximum. They are stored as given, with no
        /// check that minimum is not above maximum.
        /// </summary>
        internal Rate(double minimum, double maximum)
        {
            this.maximum = maximum;
            this.minimum = minimum;
        }

        #region IRate Members

        public void Dispose()
        {
        }
        public double Maximum
        {
            get
            {
                return maximum;
            }
            set
            {
                maximum = value;
            }
        }

        public double Minimum
        {
            get
            {
                return minimum;
            }
            set
            {
                minimum = value;
            }
        }
        #endregion
    }
    
    // The collection of rates for a telescope axis.
    public class AxisRates : CrossCOM.Telescope.IAxisRates, IEnumerable
    {
        Rate[] rates;
        CrossCOM.Telescope.TelescopeAxes axis;

        internal AxisRates(ASCOM.DeviceInterface.IAxisRates AR, CrossCOM.Telescope.TelescopeAxes axis)
        {
            this.axis = axis;
            // The copy is made only for the axes from primary to tertiary, a range that depends on
            // the order of the enum values.
            if (axis >= CrossCOM.Telescope.TelescopeAxes.axisPrimary && axis <= CrossCOM.Telescope.TelescopeAxes.axisTertiary)
            {
                int pos = 0;
                // The array is sized from AR.Count, and pos fills it in the order the driver
                // enumerates its rates.
                rates = new Rate[AR.Count];
                foreach (ASCOM.DeviceInterface.IRate rate in AR)
                {
                    rates[pos] = new Rate(rate.Minimum, rate.Maximum);
                    pos++;
                }
            }
        }

        /// <summary>
        /// Builds an empty collection (Count 0) for each of the three axes.
        /// </summary>
        internal AxisRates(CrossCOM.Telescope.TelescopeAxes axis)
        {
            this.axis = axis;
            switch (axis)
            {
                case CrossCOM.Telescope.TelescopeAxes.axisPrimary:
                    rates = new Rate[0];
                    break;
                case CrossCOM.Telescope.TelescopeAxes.axisSecondary:
                    rates = new Rate[0];
                    break;
                case CrossCOM.Telescope.TelescopeAxes.axisTertiary:
                    rates = new Rate[0];
                    break;
            }
        }
        #region IAxisRates Members

        public int Count
        {
            get
            {
                return rates.Length;
            }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Yields the Rate objects in the order they were copied.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return rates.GetEnumerator();
        }

        /// <summary>
        /// The index is 1-based: index 1 returns the first rate, and index 0 or Count + 1 throws
        /// IndexOutOfRangeException from the array.
        /// </summary>
        public CrossCOM.Telescope.IRate this[int index]
        {
            get
            {
                return rates[index - 1];
            }
        }

        #endregion
    }
}
