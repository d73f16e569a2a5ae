// Replacement for the SCS library's TCP client (Hik.Communication.Scs), which no package source here serves.
// Only the members that TCPConnection uses, working on System.Net.Sockets: raw bytes go out as they are,
// and the bytes that come in are handed on as they arrive.
using System;
using System.Net.Sockets;
using System.Threading;
using Hik.Communication.Scs.Communication.EndPoints.Tcp;
using Hik.Communication.Scs.Communication.Messages;

namespace Hik.Communication.Scs.Communication.EndPoints.Tcp
{
    public class ScsTcpEndPoint
    {
        public String IpAddress { get; private set; }
        public Int32 TcpPort { get; private set; }

        public ScsTcpEndPoint(String ipAddress, Int32 port)
        {
            IpAddress = ipAddress;
            TcpPort = port;
        }
    }
}

namespace Hik.Communication.Scs.Communication.Messages
{
    public class ScsRawDataMessage
    {
        public Byte[] MessageData { get; private set; }

        public ScsRawDataMessage(Byte[] messageData)
        {
            MessageData = messageData;
        }
    }

    public class MessageEventArgs : EventArgs
    {
        public Object Message { get; private set; }

        public MessageEventArgs(Object message)
        {
            Message = message;
        }
    }
}

namespace Hik.Communication.Scs.Client
{
    public interface IScsClient
    {
        event EventHandler<MessageEventArgs> MessageReceived;
        void Connect();
        void Disconnect();
        void SendMessage(ScsRawDataMessage message);
    }

    public static class ScsClientFactory
    {
        public static IScsClient CreateClient(ScsTcpEndPoint endPoint)
        {
            return new ScsTcpClient(endPoint);
        }
    }

    internal class ScsTcpClient : IScsClient
    {
        private readonly ScsTcpEndPoint _endPoint;
        private TcpClient _tcpClient;
        public event EventHandler<MessageEventArgs> MessageReceived;
        /// <summary>Raised when the other side closed the connection, not after Disconnect.</summary>
        internal event EventHandler Dropped;

        public ScsTcpClient(ScsTcpEndPoint endPoint)
        {
            _endPoint = endPoint;
        }

        public void Connect()
        {
            var tcpClient = new TcpClient();
            try
            {
                tcpClient.Connect(_endPoint.IpAddress, _endPoint.TcpPort);
            }
            catch
            {
                tcpClient.Dispose();
                throw;
            }
            _tcpClient = tcpClient;
            new Thread(() => ReadLoop(tcpClient)) { IsBackground = true }.Start();
        }

        public void Disconnect()
        {
            var tcpClient = _tcpClient;
            _tcpClient = null;
            tcpClient?.Close();
        }

        public void SendMessage(ScsRawDataMessage message)
        {
            var tcpClient = _tcpClient;
            if (tcpClient == null)
            {
                throw new InvalidOperationException("Client is not connected to the server.");
            }
            tcpClient.GetStream().Write(message.MessageData, 0, message.MessageData.Length);
        }

        private void ReadLoop(TcpClient tcpClient)
        {
            var buffer = new Byte[4096];
            try
            {
                var stream = tcpClient.GetStream();
                Int32 length;
                while ((length = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    var data = new Byte[length];
                    Array.Copy(buffer, data, length);
                    // Each Read result becomes its own message, so one terminal reply can come
                    // over several MessageReceived events, or two replies in one. The SCS client
                    // instead passes on whole messages decoded by its wire protocol.
                    MessageReceived?.Invoke(this, new MessageEventArgs(new ScsRawDataMessage(data)));
                }
            }
            catch (Exception)
            {
            }
            if (_tcpClient == tcpClient)
            {
                _tcpClient = null;
                tcpClient.Close();
                Dropped?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Connects a client again, every ReConnectCheckPeriod milliseconds, after the other side dropped its connection.
    /// </summary>
    public class ClientReConnecter
    {
        private readonly IScsClient _client;
        private readonly Timer _timer;
        public Int32 ReConnectCheckPeriod { get; set; }

        public ClientReConnecter(IScsClient client)
        {
            _client = client;
            ReConnectCheckPeriod = 20000;
            _timer = new Timer(TryConnect);
            var tcpClient = client as ScsTcpClient;
            if (tcpClient != null)
            {
                // Reconnection here starts only from Dropped, which only ScsTcpClient raises, so
                // any other IScsClient is never reconnected. The SCS class watches the client's
                // Disconnected event instead.
                tcpClient.Dropped += (sender, e) => _timer.Change(ReConnectCheckPeriod, Timeout.Infinite);
            }
        }

        private void TryConnect(Object state)
        {
            try
            {
                _client.Connect();
            }
            catch (Exception)
            {
                _timer.Change(ReConnectCheckPeriod, Timeout.Infinite);
            }
        }
    }
}
