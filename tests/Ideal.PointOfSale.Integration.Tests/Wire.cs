/*
 * Gives the tests that play the terminal a shared timeout, a sample answer, a bounded read of one
 * request and a way to pick an unused port.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Ideal.PointOfSale.Integration.Tests
{
    /// <summary>What the tests that play the terminal share.</summary>
    internal static class Wire
    {
        internal static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);
        internal const String Answer = "\u0006\u0002PUR\u001C11\u001C634\u001C1000\u0003";

        /// <summary>Reads what reaches the terminal, up to ETX.</summary>
        internal static String ReadRequest(Stream stream)
        {
            // Reading on a task lets the Wait below fail the test after Timeout instead of
            // blocking forever on a silent stream.
            var reading = Task.Run(() =>
            {
                var request = new StringBuilder();
                Int32 next;
                while ((next = stream.ReadByte()) >= 0)
                {
                    request.Append((Char)next);
                    // 3 is ETX; stopping there returns one request and leaves any later bytes on
                    // the stream.
                    if (next == 3)
                    {
                        break;
                    }
                }
                return request.ToString();
            });
            Assert.True(reading.Wait(Timeout), "No request reached the terminal.");
            return reading.Result;
        }

        internal static Int32 FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener frees the port again, so callers get a port with nothing
            // listening on it.
            listener.Stop();
            return port;
        }
    }
}
