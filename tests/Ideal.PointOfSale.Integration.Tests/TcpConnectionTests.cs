/*
 * Tests TCPConnection against a loopback TcpListener that plays the terminal. The request it sends
 * must equal Utility.RequestWriter's output up to ETX, and the terminal's answer must be raised
 * whole, ACK and ETX included. Connect must return ERROR_PORT_CONNECTION when nothing listens.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Ideal.PointOfSale.Integration.Communication;
using Ideal.PointOfSale.Integration.Helpers;
using Ideal.PointOfSale.Integration.Models;
using Xunit;

namespace Ideal.PointOfSale.Integration.Tests
{
    public class TcpConnectionTests
    {
        [Fact]
        public void SendsTheRequestFramedAndRaisesTheTerminalsAnswer()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint
            // below.
            var terminal = new TcpListener(IPAddress.Loopback, 0);
            terminal.Start();
            var connection = new TCPConnection("127.0.0.1", ((IPEndPoint)terminal.LocalEndpoint).Port);
            var answers = new BlockingCollection<Byte[]>();
            connection.OnPointOfSaleResponseReceived += answers.Add;

            Assert.Equal((Int32)ErrorCode.OK, connection.Connect());
            // Accepting only after Connect has returned works because the pending link waits in
            // the listener's backlog.
            using (var link = terminal.AcceptTcpClient())
            {
                var command = new CommandModel { TransactionTypeId = 1, Amount = "1000" };
                connection.SendCommand(command);
                Assert.Equal(Utility.RequestWriter(command), Wire.ReadRequest(link.GetStream()));

                link.GetStream().Write(Encoding.ASCII.GetBytes(Wire.Answer));
                Assert.True(answers.TryTake(out var answer, Wire.Timeout));
                Assert.Equal(Wire.Answer, Encoding.ASCII.GetString(answer));
            }
            connection.Disconnect();
            terminal.Stop();
        }

        [Fact]
        public void ConnectReturnsThePortConnectionErrorWhenNothingListens()
        {
            // FreePort has already closed its listener, so nothing accepts on that port.
            Assert.Equal((Int32)ErrorCode.ERROR_PORT_CONNECTION, new TCPConnection("127.0.0.1", Wire.FreePort()).Connect());
        }
    }
}
