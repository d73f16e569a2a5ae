/*
 * Runs BluetoothConnection against the stub radio: a loopback TcpListener plays the device, and
 * the BLUETOOTH_DEVICES and BLUETOOTH_LISTENER_PORT settings tell the stub where that device and
 * the incoming-link listener are. The first test sends a purchase and expects answers from both
 * the outgoing and an incoming link to be raised. The second expects ERROR_PORT_CONNECTION when
 * pairing or linking fails.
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
    public class BluetoothConnectionTests
    {
        [Fact]
        public void ConnectsToTheDeviceInRangeAndRaisesItsAnswers()
        {
            var device = new TcpListener(IPAddress.Loopback, 0);
            device.Start();
            var listenerPort = Wire.FreePort();
            // The pin 1234 in this entry matches the one given to the connection below, and the
            // port is the listener above, so the device can be found, paired and linked.
            Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", "Terminal,00:11:22:33:44:55,1234,127.0.0.1:" + ((IPEndPoint)device.LocalEndpoint).Port);
            Environment.SetEnvironmentVariable("BLUETOOTH_LISTENER_PORT", listenerPort.ToString());

            var connection = new BluetoothConnection("Terminal", "1234");
            var answers = new BlockingCollection<Byte[]>();
            connection.OnPointOfSaleResponseReceived += answers.Add;

            Assert.Equal((Int32)ErrorCode.OK, connection.Connect());
            var command = new CommandModel { TransactionTypeId = 1, Amount = "1000" };
            connection.SendCommand(command);
            // Accepting after SendCommand works because the link made by Connect is already
            // waiting in the listener's backlog.
            using (var link = device.AcceptTcpClient())
            {
                Assert.Equal(Utility.RequestWriter(command), Wire.ReadRequest(link.GetStream()));
                link.GetStream().Write(Encoding.ASCII.GetBytes(Wire.Answer));
                Assert.True(answers.TryTake(out var answer, Wire.Timeout));
                Assert.Equal(Wire.Answer, Encoding.ASCII.GetString(answer));
            }
            // A second link to the listener port stands for the device calling in, and its answer
            // must be raised through the same event.
            using (var answerLink = new TcpClient("127.0.0.1", listenerPort))
            {
                answerLink.GetStream().Write(Encoding.ASCII.GetBytes(Wire.Answer));
            }
            Assert.True(answers.TryTake(out var incoming, Wire.Timeout));
            Assert.Equal(Wire.Answer, Encoding.ASCII.GetString(incoming));
            connection.Disconnect();

            // Not discovered, after a device was found before.
            Environment.SetEnvironmentVariable("BLUETOOTH_LISTENER_PORT", null);
            Assert.Equal((Int32)ErrorCode.ERROR_PORT_CONNECTION, new BluetoothConnection("Elsewhere", "1234").Connect());
            device.Stop();
        }

        [Fact]
        public void ConnectReturnsThePortConnectionErrorWhenNoLinkIsMade()
        {
            // Locked lists a pin other than the 1234 the connection gives, so pairing fails; Away
            // pairs, but nothing listens on its port, so the TCP connect fails.
            Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", "Locked,00:11:22:33:44:66,9999,127.0.0.1:" + Wire.FreePort()
                + ";Away,00:11:22:33:44:77,1234,127.0.0.1:" + Wire.FreePort());
            var notLinked = (Int32)ErrorCode.ERROR_PORT_CONNECTION;

            Assert.Equal(notLinked, new BluetoothConnection("Locked", "1234").Connect());
            Assert.Equal(notLinked, new BluetoothConnection("Away", "1234").Connect());
        }
    }
}
