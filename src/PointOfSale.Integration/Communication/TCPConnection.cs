/*
 * Connects to the terminal over TCP using an SCS client created for the given IP address and port.
 * Outgoing commands, either raw bytes or a CommandModel formatted by Utility.RequestWriter and
 * encoded as ASCII, are wrapped in ScsRawDataMessage and sent through the client.
 * Client_MessageReceived passes incoming raw-data messages to OnPointOfSaleResponseReceived. A
 * ClientReConnecter attached in the constructor handles reconnecting the client after it drops.
 */
using Hik.Communication.Scs.Client;
using Hik.Communication.Scs.Communication.EndPoints.Tcp;
using Hik.Communication.Scs.Communication.Messages;
using Ideal.PointOfSale.Integration.Helpers;
using Ideal.PointOfSale.Integration.Models;
using System;
using System.Text;

namespace Ideal.PointOfSale.Integration.Communication
{
    public class TCPConnection : IConnection
    {
        private readonly IScsClient _client;
        public event PointOfSaleResponseReceived OnPointOfSaleResponseReceived;
        public event InternalDebugMessageReceived OnInternalDebugMessageReceived;
        public TCPConnection(string IpAddress, int Port)
        {
            _client = ScsClientFactory.CreateClient(new ScsTcpEndPoint(IpAddress, Port));
            _client.MessageReceived += Client_MessageReceived;
            // The reconnecter is created with the client and not stored in a field. Its check
            // period is 45000 ms, which is 45 seconds.
            new ClientReConnecter(_client) { ReConnectCheckPeriod = 45000 };
        }

        public int Connect()
        {
            OnInternalDebugMessageReceived?.Invoke("Connecting to Terminal...");
            try
            {
                // Any exception from the connect attempt, such as an unreachable host or refused
                // port, is reported and turned into ERROR_PORT_CONNECTION.
                _client.Connect();
            }
            catch (Exception ex)
            {
                OnInternalDebugMessageReceived?.Invoke("Failed to Connect.." + ex);
                return (int)ErrorCode.ERROR_PORT_CONNECTION;
            }
            OnInternalDebugMessageReceived?.Invoke("Connected");
            return (int)ErrorCode.OK;
        }

        public void Disconnect()
        {
            _client.Disconnect();
            OnInternalDebugMessageReceived?.Invoke("Disconnected");
        }

        public void SendCommand(byte[] commandBytes)
        {
            OnInternalDebugMessageReceived?.Invoke("Sending Command...");
            // The bytes are wrapped unchanged in a raw data message, so no framing is added here.
            _client.SendMessage(new ScsRawDataMessage(commandBytes));
            OnInternalDebugMessageReceived?.Invoke("Sent Command");
        }

        public void SendCommand(CommandModel commandModel)
        {
            OnInternalDebugMessageReceived?.Invoke("Sending Command...");
            // Defaults are filled in before RequestWriter formats the model into the request
            // string.
            commandModel = CommandModel.SetDefaultValues(commandModel);
            byte[] message = Encoding.ASCII.GetBytes(Utility.RequestWriter(commandModel));
            _client.SendMessage(new ScsRawDataMessage(message));
            OnInternalDebugMessageReceived?.Invoke("Sent Command");
        }

        public void SendCommand(int TransactionTypeId, string CurrencyCode, string MessageType, string Amount, string AuthorizationNumber, string ECRNumber, string CardNumber, string CardExpiryDate, string SpareField)
        {
            OnInternalDebugMessageReceived?.Invoke("Sending Command...");
            CommandModel commandModel = new CommandModel()
            {
                TransactionTypeId = TransactionTypeId,
                CurrencyCode = CurrencyCode,
                MessageType = MessageType,
                Amount = Amount,
                AuthorizationNumber = AuthorizationNumber,
                ECRNumber = ECRNumber,
                CardNumber = CardNumber,
                CardExpiryDate = CardExpiryDate,
                SpareField = SpareField
            };

            commandModel = CommandModel.SetDefaultValues(commandModel);
            byte[] message = Encoding.ASCII.GetBytes(Utility.RequestWriter(commandModel));
            _client.SendMessage(new ScsRawDataMessage(message));
            OnInternalDebugMessageReceived?.Invoke("Sent Command");
        }

        private void Client_MessageReceived(object sender, MessageEventArgs e)
        {
            // Only raw data messages are forwarded, with their MessageData passed on unchanged;
            // messages of any other type are dropped.
            if (e.Message is ScsRawDataMessage message)
            {
                OnPointOfSaleResponseReceived?.Invoke(message.MessageData);
            }
        }

    }
}
