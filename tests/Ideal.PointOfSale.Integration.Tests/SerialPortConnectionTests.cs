/*
 * Tests SerialPortConnection and a ReadAsync(count) call on SerialPort over a virtual serial cable
 * that socat builds from two ptys, so a socat executable must be on the path. The connection, or
 * the SerialPort, opens the ECR end, and the test plays the terminal by reading and writing the
 * other end directly.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Ideal.PointOfSale.Integration.Communication;
using Ideal.PointOfSale.Integration.Helpers;
using Ideal.PointOfSale.Integration.Models;
using Xunit;

namespace Ideal.PointOfSale.Integration.Tests
{
    public class SerialPortConnectionTests
    {
        /// <summary>A serial cable: a pty pair joined by socat, the ECR's end and the terminal's.</summary>
        private sealed class SerialLine : IDisposable
        {
            /// <summary>
            /// Each line gets its own temporary folder, so the ecr and terminal links of tests
            /// running at the same time can't clash.
            /// </summary>
            private readonly String folder = Directory.CreateTempSubdirectory().FullName;
            private readonly Process socat;
            public String EcrEnd { get { return Path.Combine(folder, "ecr"); } }
            public String TerminalEnd { get { return Path.Combine(folder, "terminal"); } }

            public SerialLine()
            {
                // socat creates both ptys and links them at EcrEnd and TerminalEnd. Raw with
                // echo=0 passes bytes through unchanged and sends nothing back to the writer.
                socat = Process.Start("socat", "pty,raw,echo=0,link=" + EcrEnd + " pty,raw,echo=0,link=" + TerminalEnd);
                var waited = Stopwatch.StartNew();
                // The links appear shortly after socat starts, so this waits for them in 20 ms
                // steps, for at most Wire.Timeout, before anything opens them.
                while (!(File.Exists(EcrEnd) && File.Exists(TerminalEnd)) && waited.Elapsed < Wire.Timeout)
                {
                    Thread.Sleep(20);
                }
            }

            public FileStream OpenTerminalEnd()
            {
                // A buffer size of 0 turns off FileStream buffering, so each write reaches the pty
                // at once.
                return new FileStream(TerminalEnd, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 0);
            }

            public void Dispose()
            {
                socat.Kill();
                socat.WaitForExit();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SendsOnlyWhenConnectedAndRaisesTheTerminalsAnswer()
        {
            using (var line = new SerialLine())
            using (var terminal = line.OpenTerminalEnd())
            {
                var connection = new SerialPortConnection(line.EcrEnd);
                var messages = new List<String>();
                var answers = new BlockingCollection<Byte[]>();
                connection.OnInternalDebugMessageReceived += messages.Add;
                connection.OnPointOfSaleResponseReceived += answers.Add;

                connection.SendCommand(new CommandModel());
                // Before Connect, SendCommand only reports this debug message.
                Assert.Contains("Please connect to send your command..", messages);

                Assert.Equal(0, connection.Connect());
                var command = new CommandModel { TransactionTypeId = 1, Amount = "1000" };
                connection.SendCommand(command);
                Assert.Equal(Utility.RequestWriter(command), Wire.ReadRequest(terminal));

                terminal.Write(Encoding.ASCII.GetBytes(Wire.Answer));
                Assert.True(answers.TryTake(out var answer, Wire.Timeout));
                // Unlike the TCP and Bluetooth tests, this connection is expected to raise the
                // answer with its ETX trimmed.
                Assert.Equal(Wire.Answer.TrimEnd('\u0003'), Encoding.ASCII.GetString(answer));
                connection.Disconnect();
            }
        }

        [Fact]
        public void ConnectReturnsSixForAPortThatDoesNotExist()
        {
            Assert.Equal(6, new SerialPortConnection("/dev/no-such-port").Connect());
        }

        [Fact]
        public async Task ReadAsyncReturnsAllBytesWhenTheyArriveInTwoParts()
        {
            using (var line = new SerialLine())
            using (var terminal = line.OpenTerminalEnd())
            using (var port = new SerialPort(line.EcrEnd))
            {
                port.Open();
                // The read starts before any bytes arrive, and the two writes are 200 ms apart, so
                // ReadAsync must keep reading until all six bytes are in rather than return the
                // first part.
                var reading = port.ReadAsync(6);
                terminal.Write(new Byte[] { 1, 2, 3 });
                await Task.Delay(200);
                terminal.Write(new Byte[] { 4, 5, 6 });
                Assert.Equal(new Byte[] { 1, 2, 3, 4, 5, 6 }, await reading.WaitAsync(Wire.Timeout));
            }
        }
    }
}
