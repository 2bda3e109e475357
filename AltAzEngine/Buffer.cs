using System;

namespace AltAzEngine
{
    /// <summary>
    /// Simple buffer for the purpose of plotting data over time
    /// </summary>
    public class Buffer
    {
        /// <summary>
        /// The buffered data as Tuple pairs ready for plotting
        /// </summary>
        public Tuple<float, float>[] BufferedData { get; private set; }

        /// <summary>
        /// Index of the buffer
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Create a buffer of data of size
        /// </summary>
        /// <param name="size">The size of the timeseries buffer</param>
        public Buffer(int size)
        {
            // A size of zero makes AddValue fail, because the modulo by Size divides by zero.
            BufferedData = new Tuple<float, float>[size];
        }

        /// <summary>
        /// Clear the buffer of all data
        /// </summary>
        public void Clear()
        {
            Index = 0;
            // Allocates a new array instead of clearing in place, so a caller still holding the
            // old BufferedData keeps its old contents.
            BufferedData = new Tuple<float, float>[Size];
        }

        /// <summary>
        /// Return the fized length of the buffer
        /// </summary>
        public int Size
        {
            get
            {
                return BufferedData.Length;
            }
        }

        /// <summary>
        /// Add a value (time, error) to the ring buffer
        /// </summary>
        /// <param name="x">Time</param>
        /// <param name="y">Error</param>
        public void AddValue(float x, float y)
        {
            // Unwritten slots stay null until the buffer has wrapped once, so consumers must skip
            // null entries.
            BufferedData[Index] = new Tuple<float, float>(x, y);
            // Wraps to the start after the last slot, overwriting the oldest entry; with size 400
            // the 401st value lands in slot 0.
            Index = (Index + 1) % Size;
        }
    }
}
