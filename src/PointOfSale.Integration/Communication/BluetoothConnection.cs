/*
 * Talks to a payment terminal over a Bluetooth serial-port link. Connect finds the device by
 * discovery, pairs using the PIN, opens the connection and then starts background receive tasks.
 * Incoming data arrives two ways: a reader on the outgoing connection's stream, and a listener
 * that accepts connections the terminal opens back. Both raise OnPointOfSaleResponseReceived with
 * the bytes. Commands are written to the connected stream either as raw bytes or as a CommandModel
 * formatted by Utility.RequestWriter and encoded as ASCII. The client, stream, device and service
 * id are static, so all instances share them, and sending needs a Connect that returned OK.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;
using Ideal.PointOfSale.Integration.Models;
using Ideal.PointOfSale.Integration.Helpers;

namespace Ideal.PointOfSale.Integration.Communication
{
    public class BluetoothConnection : IConnection
    {
        /// <summary>
        /// Static, so constructing another instance replaces this client, and Connect on any
        /// instance overwrites the shared stream and device.
        /// </summary>
        static BluetoothClient bluetoothClient;
        static BluetoothAddress bluetoothAddress;
        static Stream bluetoothStream;
        static BluetoothDeviceInfo device;
        /// <summary>
        /// Set to the serial-port service class id and used both for the outgoing connection and
        /// for the incoming listener.
        /// </summary>
        static Guid bluetoothServiceGUID;
        /// <summary>
        /// Compared with each discovered device's name and also parsed as a Bluetooth address, so
        /// either a friendly name or an address string selects the device.
        /// </summary>
        public string DeviceName;
        public string PinCode;
        public event PointOfSaleResponseReceived OnPointOfSaleResponseReceived;
        public event InternalDebugMessageReceived OnInternalDebugMessageReceived;
        public BluetoothConnection(string deviceName, string pinCode)
        {
            bluetoothServiceGUID = BluetoothService.SerialPort;
            bluetoothClient = new BluetoothClient();
            DeviceName = deviceName;
            PinCode = pinCode;
        }

        public int Connect()
        {
            OnInternalDebugMessageReceived?.Invoke("Connecting to Terminal...");            
            device = null;
            // Discovery blocks until the inquiry finishes. The loop never breaks, so if several
            // devices match, the last one in the list is used.
            var devices = bluetoothClient.DiscoverDevices().ToList();
            foreach (var item in devices)
            {
                BluetoothAddress.TryParse(DeviceName, out bluetoothAddress);
                if(item.DeviceName == DeviceName || item.DeviceAddress == bluetoothAddress)
                {
                    device = item;
                }
            }

            if(device != null)
            {
                // Pairing uses PinCode, and the code only goes on to connect if the device then
                // reports itself authenticated. Otherwise the result is ERROR_PORT_CONNECTION, as
                // it is when no device matched.
                BluetoothSecurity.PairRequest(device.DeviceAddress, PinCode);

                if (device.Authenticated)
                {
                    bluetoothClient.SetPin(PinCode);
                    try
                    {
                        // Connecting is called at once with the IAsyncResult, and its EndConnect
                        // waits for the connection to finish. A connect failure is therefore
                        // thrown on this thread and caught below.
                        Connecting(bluetoothClient.BeginConnect(device.DeviceAddress, bluetoothServiceGUID, null, device));
                    }
                    catch (Exception ex)
                    {
                        OnInternalDebugMessageReceived?.Invoke("Failed to Connect.." + ex);
                        return (int)ErrorCode.ERROR_PORT_CONNECTION;
                    }
                }
                else
                    return (int)ErrorCode.ERROR_PORT_CONNECTION;
            }            
            else
                return (int)ErrorCode.ERROR_PORT_CONNECTION;

            return (int)ErrorCode.OK;
        }

        private void Connecting(IAsyncResult result)
        {
            bluetoothClient.EndConnect(result);
            if (result.IsCompleted)
            {
                // Stored in the static field for SendCommand and handed to the reader that
                // Receiver starts.
                bluetoothStream = bluetoothClient.GetStream();
                OnInternalDebugMessageReceived?.Invoke("Connected");
                Receiver();
            }
        }

        private void Receiver()
        {
            // Captured in a local so the reader task keeps this connection's stream even if the
            // static field is later replaced.
            var stream = bluetoothStream;
            Task.Run(() => Reader(stream));
            // Besides reading the outgoing stream, this accepts connections the terminal opens
            // towards this machine on the same service, advertised under the name POS.
            BluetoothListener listener = new BluetoothListener(bluetoothServiceGUID);
            listener.ServiceName = "POS";
            listener.Start();
            var cancelSource = new CancellationTokenSource();

            Task.Run(() => Listener(cancelSource, listener));
        }

        private void Listener(CancellationTokenSource cancelSource, BluetoothListener listener)
        {
            try
            {
                var responseMessage = string.Empty;
                while (true)
                {
                    // Each accepted connection gets a single read of up to 4096 bytes. The client
                    // and its stream are then disposed, and the loop waits for the next
                    // connection.
                    using (BluetoothClient client = listener.AcceptBluetoothClient())
                    {
                        // The token is checked only after a connection has been accepted, so
                        // cancellation takes effect on the next incoming connection.
                        if (cancelSource.IsCancellationRequested)
                        {
                            return;
                        }

                        using (var stream = client.GetStream())
                        {
                            try
                            {
                                byte[] buffer = new byte[4096];
                                int length = stream.Read(buffer, 0, buffer.Length);
                                // The ASCII round trip turns any byte above 127 into '?' before
                                // handlers see it. A zero-length read gives an empty string and
                                // raises no event.
                                responseMessage = ASCIIEncoding.ASCII.GetString(buffer, 0, length);

                                if (!string.IsNullOrEmpty(responseMessage))
                                    OnPointOfSaleResponseReceived?.Invoke(ASCIIEncoding.ASCII.GetBytes(responseMessage));
                            }
                            catch (IOException)
                            {
                                // An I/O error on one incoming connection ends the whole listener
                                // loop, not just that client. Other exceptions are reported
                                // through OnInternalDebugMessageReceived.
                                client.Close();
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OnInternalDebugMessageReceived?.Invoke(ex.Message);
            }
        }       

        private void Reader(Stream stream)
        {
            try
            {
                byte[] buffer = new byte[4096];
                int length;
                // Loops until Read returns 0 at end of stream. Each chunk is copied with Take, so
                // handlers get an array of exactly the bytes read (a 12-byte read gives a 12-byte
                // array) rather than the buffer the next Read reuses. Any exception ends the
                // reader and is reported as a debug message.
                while ((length = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    OnPointOfSaleResponseReceived?.Invoke(buffer.Take(length).ToArray());
                }
            }
            catch (Exception ex)
            {
                OnInternalDebugMessageReceived?.Invoke(ex.Message);
            }
        }

        public void Disconnect()
        {
            bluetoothClient.Close();
            OnInternalDebugMessageReceived?.Invoke("Disconnected");
        }

        public void SendCommand(byte[] commandBytes)
        {
            OnInternalDebugMessageReceived?.Invoke("Sending Command...");
            // Writes the bytes unchanged to the stream set in Connecting; bluetoothStream stays
            // null until a connection has completed.
            bluetoothStream.Write(commandBytes, 0, commandBytes.Length);
            OnInternalDebugMessageReceived?.Invoke("Sent Command");
        }

        public void SendCommand(CommandModel commandModel)
        {
            OnInternalDebugMessageReceived?.Invoke("Sending Command...");
            // Defaults are filled in before RequestWriter formats the model, and the resulting
            // string is sent as ASCII bytes.
            commandModel = CommandModel.SetDefaultValues(commandModel);
            byte[] message = ASCIIEncoding.ASCII.GetBytes(Utility.RequestWriter(commandModel));
            bluetoothStream.Write(message, 0, message.Length);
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

            // This overload fetches the stream from the shared client at send time instead of
            // using the stored field; both come from the same connected client.
            var stream = bluetoothClient.GetStream();
            commandModel = CommandModel.SetDefaultValues(commandModel);
            byte[] message = ASCIIEncoding.ASCII.GetBytes(Utility.RequestWriter(commandModel));
            stream.Write(message, 0, message.Length);
            OnInternalDebugMessageReceived?.Invoke("Sent Command");
        }
    }
}
