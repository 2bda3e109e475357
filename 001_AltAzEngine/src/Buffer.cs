using System;

namespace AltAzEngine
{
    /// <summary>
    /// Fixed-size ring of (time, value) samples. Once Index wraps to 0 the oldest slot is
    /// overwritten, so readers must start at Index to get samples in time order.
    /// </summary>
    public class Buffer
    {     
        public Tuple<float, float>[] BufferedData { get; private set; }
        public int Index { get; private set; }

        public Buffer(int size)
        {
            BufferedData = new Tuple<float, float>[size];            
        }

        /// <summary>
        /// Replaces the array rather than blanking it, so empty slots read as null after a clear.
        /// </summary>
        public void Clear()
        {
            Index = 0;
            BufferedData = new Tuple<float, float>[Size];
        }
        
        public int Size
        {
            get{
                return BufferedData.Length;
            }
        }

        public void AddValue(float x, float y)
        {                                                  
            // With a size of 0, this line throws before the modulo below could divide by zero.
            BufferedData[Index] = new Tuple<float, float>(x, y);
            Index = (Index + 1) % Size;            
        }
    }
}
