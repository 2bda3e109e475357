/*
 * Holds a copy of a driver's supported tracking rates and acts as its own enumerator. The position
 * used by MoveNext and Current is kept per thread and starts at -1. GetEnumerator resets it for
 * the calling thread, so each foreach starts again from the first rate.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using CrossCOM.Telescope;
using ASCOM.DeviceInterface;
using System.Threading;

namespace CrossCOM.ASCOMAccess
{
    /// <summary>
    /// An enumerator type for a set of the drive rates present on this telescope.
    /// </summary>
    public class TrackingRates : CrossCOM.Telescope.ITrackingRates, IEnumerable, IEnumerator
    {
        readonly CrossCOM.Telescope.DriveRates[] trackingRates;
        readonly ThreadLocal<int> pos = new ThreadLocal<int>(() => -1);
        /// <summary>
        /// The field is static, so every instance shares this one lock.
        /// </summary>
        static readonly object lockObj = new object();

        internal TrackingRates()
        {
            // Holds a single element with the enum's default value.
            trackingRates = new CrossCOM.Telescope.DriveRates[1];
        }

        internal TrackingRates(ASCOM.DeviceInterface.ITrackingRates TR)
        {
            pos = new ThreadLocal<int>(() => -1);
            trackingRates = new CrossCOM.Telescope.DriveRates[TR.Count];
            int j = 0;
            foreach (ASCOM.DeviceInterface.DriveRates tr in TR)
            {
                // Each ASCOM drive rate is converted by its numeric value.
                trackingRates[j] = (CrossCOM.Telescope.DriveRates)tr;
                j++;
            }
        }

        #region ITrackingRates Members

        public int Count
        {
            get
            {
                return trackingRates.Length;
            }
        }

        public IEnumerator GetEnumerator()
        {
            // Because it returns this, two enumerations on the same thread share one position.
            pos.Value = -1;
            return this;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// The index is 1-based, as in AxisRates: index 1 is the first rate.
        /// </summary>
        public CrossCOM.Telescope.DriveRates this[int index]
        {
            get { return trackingRates[index - 1]; }
        }

        #endregion

        #region IEnumerator Members

        public object Current
        {
            get
            {
                lock (lockObj)
                {
                    // Current is valid only after a MoveNext that returned true. Before that, or
                    // past the end, it throws.
                    if ((pos.Value < 0) || (pos.Value >= trackingRates.Length))
                    {
                        throw new InvalidOperationException();
                    }

                    return trackingRates[pos.Value];
                }

            }
        }

        public bool MoveNext()
        {
            lock (lockObj)
            {
                // With Count 2, successive calls move the position from -1 to 0 and then to 1,
                // returning true each time, and then to 2, returning false.
                if (++pos.Value >= trackingRates.Length)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        public void Reset()
        {
            pos.Value = -1;
        }

        #endregion
    }
}
