/*
 * Checks that IdealBuffer reads fixed-width fields one after another from a moving position and
 * yields zero once that position is past the end.
 */
using System;
using Ideal.PointOfSale.Integration.Helpers;
using Xunit;

namespace Ideal.PointOfSale.Integration.Tests
{
    public class IdealBufferTests
    {
        [Fact]
        public void ReadsFieldsInSequenceAndZeroPastTheEnd()
        {
            var buffer = new IdealBuffer(new Byte[] { 0x50, 0x55, 0x52, 0x1C, 0xAB, 0xCD, 0x01, 0x00, 0x46, 0x31, 0x46, 0x32, 0x05, 0x05 });

            Assert.Equal("PUR", buffer.ToASCII(3));
            buffer.SkipBytes(1);
            Assert.Equal("AB-CD", buffer.ToHex(2));
            // Reads 0x01 0x00 with the most significant byte first, giving 256.
            Assert.Equal(256, buffer.ToDecimal(2));
            // Doesn't move the position: the SubBuffer call that follows still starts at 0x46.
            Assert.Equal(2, buffer.GetOccuranceOrder(4, "F", 2));
            Assert.Equal(0, buffer.GetOccuranceOrder(4, "X", 1));
            Assert.Equal(new Byte[] { 0x46, 0x31 }, buffer.SubBuffer(2));
            buffer.SkipBytes(2);
            Assert.Equal("00000101", buffer.ToBinary(1));
            Assert.Equal("00000101", buffer.ToBinary2(1));
            // The buffer holds 14 bytes and the position is now 14, so this read past the end
            // gives 0.
            Assert.Equal(0, buffer.ToDecimal(2));
            Assert.Equal(0x0102, IdealBuffer.ToDecimal(new Byte[] { 0x01, 0x02, 0x03 }, 2));
        }

        [Fact]
        public void ReadsFieldsWiderThanFourBytes()
        {
            var buffer = new IdealBuffer(new Byte[] { 0x01, 0x80, 0x00, 0x00, 0x01, 0x01, 0x00, 0x00, 0x00, 0x05 });

            // The five bytes make 0x0180000001, which is more than an Int32 holds.
            Assert.Equal(0x0180000001L, buffer.ToDecimal(5));
            Assert.Equal("00000001" + new String('0', 24) + "00000101", buffer.ToBinary(5));
        }
    }
}
