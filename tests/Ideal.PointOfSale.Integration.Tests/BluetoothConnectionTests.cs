using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ideal.PointOfSale.Integration.Communication;
using Ideal.PointOfSale.Integration.Helpers;
using Ideal.PointOfSale.Integration.Models;
using Xunit;

namespace Ideal.PointOfSale.Integration.Tests
{
    public class BluetoothConnectionTests
    {
        [Fact]
        public void ConnectsToTheDeviceInRangeAndRaisesItsAnswer()
        {
            var device = new TcpListener(IPAddress.Loopback, 0);
            device.Start();
            var listenerPort = Wire.FreePort();
            Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", "Terminal,00:11:22:33:44:55,1234,127.0.0.1:" + ((IPEndPoint)device.LocalEndpoint).Port);
            Environment.SetEnvironmentVariable("BLUETOOTH_LISTENER_PORT", listenerPort.ToString());

            // First: the class keeps the device it found in a static field.
            Assert.Equal(0, new BluetoothConnection("Elsewhere", "1234").Connect());

            var connection = new BluetoothConnection("Terminal", "1234");
            var connected = new ManualResetEventSlim();
            var answers = new BlockingCollection<Byte[]>();
            connection.OnInternalDebugMessageReceived += message => { if (message == "Connected") connected.Set(); };
            connection.OnPointOfSaleResponseReceived += answers.Add;

            Assert.Equal(1, connection.Connect());
            Assert.True(connected.Wait(Wire.Timeout));
            using (var link = device.AcceptTcpClient())
            {
                var command = new CommandModel { TransactionTypeId = 1, Amount = "1000" };
                connection.SendCommand(command);
                Assert.Equal(Utility.RequestWriter(command), Wire.ReadRequest(link.GetStream()));
            }
            using (var answerLink = new TcpClient("127.0.0.1", listenerPort))
            {
                answerLink.GetStream().Write(Encoding.ASCII.GetBytes(Wire.Answer));
            }
            Assert.True(answers.TryTake(out var answer, Wire.Timeout));
            Assert.Equal(Wire.Answer, Encoding.ASCII.GetString(answer));
            connection.Disconnect();
            device.Stop();
        }
    }
}
