/*
 * Checks the fixed-size ring buffer: a fourth value wraps to slot 0 and moves the index to 1, and
 * Clear nulls every slot but keeps the size.
 */
using Xunit;

namespace AltAzEngine.Tests
{
    public class BufferTests
    {
        [Fact]
        public void WrapsToTheFirstSlotAfterSizeValuesAndClearEmptiesIt()
        {
            var buffer = new Buffer(3);
            for (int i = 1; i <= 4; i++)
            {
                buffer.AddValue(i, 10 * i);
            }

            // Slot 0 now holds the pair from i = 4, while slot 1 still holds the pair from i = 2.
            Assert.Equal(4f, buffer.BufferedData[0].Item1);
            Assert.Equal(40f, buffer.BufferedData[0].Item2);
            Assert.Equal(2f, buffer.BufferedData[1].Item1);
            Assert.Equal(1, buffer.Index);

            buffer.Clear();
            Assert.Equal(0, buffer.Index);
            Assert.All(buffer.BufferedData, Assert.Null);
            Assert.Equal(3, buffer.Size);
        }
    }
}
