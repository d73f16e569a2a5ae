/*
 * Reads fields out of a byte sequence in order: each read method removes bytes from the front of a
 * private list and turns them into text, hex, binary, byte arrays or big-endian integers. Because
 * every read removes what it returns, callers must read fields in the same order they appear in
 * the data. Reading past the end yields zero bytes rather than failing. GetOccuranceOrder only
 * looks at bytes and removes none. A separate extension class fills arrays from a serial port by
 * repeating reads until the requested count has arrived.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;

namespace Ideal.PointOfSale.Integration.Helpers
{
    public class IdealBuffer
    {
        public int Count { get { return _data.Count; } }
        /// <summary>
        /// Holds the bytes not yet read; its first element is always the next byte to be returned.
        /// </summary>
        private readonly List<byte> _data;

        public IdealBuffer(IEnumerable<byte> data)
        {
            _data = data.ToList();
        }

        public int GetCurrentLength()
        {
            return _data.Count;
        }

        /// <summary>
        /// Reads the first numberOfBytes entries of the given array as a big-endian integer and
        /// leaves the buffer untouched; for {0x01, 0x02} the reversed list is {0x02, 0x01}, giving
        /// 2 + 1*256 = 258. An array shorter than numberOfBytes throws.
        /// </summary>
        public static int ToDecimal(byte[] bytes, int numberOfBytes)
        {
            var bytesList = new List<byte>();
            int decimalValue = 0;
            for (int i = 0; i < numberOfBytes; i++)
            {
                bytesList.Add(bytes[i]);
            }

            bytesList.Reverse();

            for (int i = 0; i < bytesList.Count; i++)
            {
                decimalValue += bytesList[i] * (1 << (i * 8));
            }
            return decimalValue;
        }

        /// <summary>
        /// Removing by value drops the first matching element, which is the front element just
        /// read, so the order of the rest is kept. On an empty list it returns 0, so reads past the
        /// end pad with zeros.
        /// </summary>
        private byte GetNextByte()
        {
            if (_data.Count > 0)
            {
                var nextByte = _data.First();
                _data.Remove(nextByte);
                return nextByte;
            }
            return 0;
        }

        public byte[] SubBuffer(int numberOfBytes)
        {
            var subBuffer = new byte[numberOfBytes];
            for (int i = 0; i < numberOfBytes; i++)
            {
                subBuffer[i] = GetNextByte();
            }
            return subBuffer;
        }

        /// <summary>
        /// The long overloads here and below cast to int before delegating.
        /// </summary>
        public void SkipBytes(long numberOfBytes)
        {
            SkipBytes((int)numberOfBytes);
        }

        public void SkipBytes(int numberOfBytes)
        {
            for (int i = 0; i < numberOfBytes; i++)
            {
                GetNextByte();
            }
        }
        public String ToASCII(long numberOfBytes)
        {
            return ToASCII((int)numberOfBytes);
        }
        public String ToASCII(int numberOfBytes)
        {
            var bytes = new byte[numberOfBytes];
            for (int i = 0; i < numberOfBytes; i++)
            {
                bytes[i] = GetNextByte();
            }

            //ASCII encoding can only encode US-ASCII, and renders anything above 0x7F not defined Char value.
            return System.Text.Encoding.ASCII.GetString(bytes);
        }

        /// <summary>
        /// BitConverter.ToString gives uppercase pairs joined by dashes, such as "0A-FF".
        /// </summary>
        public String ToHex(int numberOfBytes)
        {
            var bytes = new byte[numberOfBytes];
            for (int i = 0; i < numberOfBytes; i++)
            {
                bytes[i] = GetNextByte();
            }
            return BitConverter.ToString(bytes);
        }

        public long ToDecimal(long numberOfBytes)
        {
            return ToDecimal((int)numberOfBytes);
        }

        /// <summary>
        /// Uses the same big-endian rule as the static overload, but it consumes bytes from the
        /// buffer and adds them up in a long.
        /// </summary>
        public long ToDecimal(int numberOfBytes)
        {
            var bytesList = new List<byte>();
            long decimalValue = 0;
            for (int i = 0; i < numberOfBytes; i++)
            {
                bytesList.Add(GetNextByte());
            }

            bytesList.Reverse();

            for (int i = 0; i < bytesList.Count; i++)
            {
                decimalValue += (long)bytesList[i] << (i * 8);
            }
            return decimalValue;
        }

        public byte[] ToBytes(int numberOfBytes)
        {
            var bytes = new byte[numberOfBytes];
            for (int i = 0; i < numberOfBytes; i++)
            {
                bytes[i] = GetNextByte();
            }

            return bytes;
        }

        /// <summary>
        /// Scans the first length bytes without consuming them, decoding each as a one-character
        /// ASCII string, and returns the index of the occuranceNumber-th match; a multi-character
        /// ascii never matches. It returns 0 both when no match is found and when the match is at
        /// index 0, and a length above Count throws.
        /// </summary>
        public int GetOccuranceOrder(int length, String ascii, int occuranceNumber)
        {
            byte[] byteData = new byte[1];
            int count = 0;
            if (_data.Count > 0)
            {
                for (int i = 0; i < length; i++)
                {
                    byteData[0] = _data[i];
                    var asciiData = System.Text.Encoding.ASCII.GetString(byteData);
                    if (asciiData == ascii)
                    {
                        count++;

                        if (occuranceNumber == count)
                            return i;
                    }
                }
            }

            return 0;
        }

        public String ToBinary(int numberOfBytes)
        {
            var bytes = new byte[numberOfBytes];
            for (int i = 0; i < numberOfBytes; i++)
            {
                bytes[i] = GetNextByte();
            }

            // Each byte becomes eight digits, so 5 gives "00000101".
            return String.Concat(bytes.Select(b => Convert.ToString(b, 2).PadLeft(8, '0')));
        }
        /// <summary>
        /// Consumes numberOfBytes bytes but returns the bits of only the first one; a count of zero
        /// throws.
        /// </summary>
        public String ToBinary2(int numberOfBytes)
        {
            var bytes = new byte[numberOfBytes];
            for (int i = 0; i < numberOfBytes; i++)
            {
                bytes[i] = GetNextByte();
            }
            return Convert.ToString(bytes[0], 2).PadLeft(8, '0');
        }
    }

    public static class SerialPortExtension
    {
        /// <summary>
        /// Each pass reads at most the remaining count into temp, then copies that chunk to offset
        /// plus the bytes already received; with count 10 and a first read of 4, the second chunk
        /// lands at offset + 4.
        /// </summary>
        public static async System.Threading.Tasks.Task ReadAsync(this SerialPort serialPort, Byte[] buffer, int offset, int count)
        {
            int bytesToRead = count;
            Byte[] temp = new Byte[count];
            while (bytesToRead > 0)
            {
                var readBytes = await serialPort.BaseStream.ReadAsync(temp, 0, bytesToRead);
                Array.Copy(temp, 0, buffer, offset + count - bytesToRead, readBytes);
                bytesToRead -= readBytes;
            }
        }

        /// <summary>
        /// Allocates the array and fills it completely through the overload above.
        /// </summary>
        public static async System.Threading.Tasks.Task<byte[]> ReadAsync(this SerialPort serialPort, int count)
        {
            var buffer = new byte[count];
            await serialPort.ReadAsync(buffer, 0, count);
            return buffer;
        }
    }
}
