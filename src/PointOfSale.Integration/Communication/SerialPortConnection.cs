/*
 * Connects to the terminal through a serial port set up in the constructor: by default COM1 at
 * 9600 baud, even parity, 7 data bits and one stop bit, with no handshake and RTS and DTR raised.
 * Connect opens the port and sets isConnected. Every SendCommand overload writes only when the
 * port is open and isConnected is true, and Disconnect disposes the port and clears the flag.
 * Incoming data is handled by the port's DataReceived event, which reads up to the end-of-text
 * marker and raises OnPointOfSaleResponseReceived with that text as ASCII bytes.
 */
using System;
using System.Text;
using System.IO.Ports;
using Ideal.PointOfSale.Integration.Models;
using Ideal.PointOfSale.Integration.Helpers;

namespace Ideal.PointOfSale.Integration.Communication
{
    public class SerialPortConnection : IConnection
    {
        SerialPort serialPort;
        public event PointOfSaleResponseReceived OnPointOfSaleResponseReceived;
        public event InternalDebugMessageReceived OnInternalDebugMessageReceived;

        /// <summary>
        /// True after a successful Connect until Disconnect or a refused send clears it. Sending
        /// and received-data handling both need this flag and IsOpen.
        /// </summary>
        bool isConnected = false;
        public SerialPortConnection(string portName = "COM1", int baudRate = 9600,
                                    Parity parity = Parity.Even, int databits = 7, StopBits stopBits = StopBits.One)
        {
            try
            {
                serialPort = new SerialPort(portName, baudRate, parity, databits, stopBits);
                serialPort.Handshake = Handshake.None;
                serialPort.RtsEnable = true;
                serialPort.DtrEnable = true;
                // Subscribed once for the object's lifetime; SerialPort raises DataReceived on a
                // secondary thread, not the caller's.
                serialPort.DataReceived += new SerialDataReceivedEventHandler(DataReceivedHandler);
            }
            catch (Exception ex)
            {
                OnInternalDebugMessageReceived?.Invoke(ex.Message);
            }
        }

        public int Connect()
        {
            OnInternalDebugMessageReceived?.Invoke("Connecting to Terminal...");
            try
            {
                // Opening an already open port would throw, so an open port is reported as already
                // connected and still returns OK. Any exception from Open, such as a missing or
                // busy port, gives ERROR_PORT_CONNECTION.
                if (!serialPort.IsOpen)
                {
                    serialPort.Open();
                    isConnected = true;
                    OnInternalDebugMessageReceived?.Invoke("Connected");
                    return (int)ErrorCode.OK;
                }
                else
                {
                    OnInternalDebugMessageReceived?.Invoke("Already Connected");
                    isConnected = true;
                    return (int)ErrorCode.OK;
                }
            }
            catch (Exception ex)
            {
                OnInternalDebugMessageReceived?.Invoke(ex.Message);
                return (int)ErrorCode.ERROR_PORT_CONNECTION;
            }
        }

        public void Disconnect()
        {
            try
            {
                // Nothing happens when the port is already closed; in that case isConnected keeps
                // its current value.
                if (serialPort.IsOpen)
                {
                    if (serialPort.Container != null)
                    {
                        serialPort.Container.Dispose();
                    }
                    serialPort.Dispose();
                    serialPort.Close();
                    GC.SuppressFinalize(serialPort);
                    isConnected = false;
                    OnInternalDebugMessageReceived?.Invoke("Disconnected");
                }
            }
            catch (Exception ex)
            {
                // An exception during teardown still clears isConnected and reports Disconnected,
                // followed by the error text.
                isConnected = false;
                OnInternalDebugMessageReceived?.Invoke("Disconnected");
                OnInternalDebugMessageReceived?.Invoke(ex.Message);
            }
        }

        public void SendCommand(byte[] commandBytes)
        {
            OnInternalDebugMessageReceived?.Invoke("Sending Command...");
            // If the port was closed by other means, this also clears isConnected, so later sends
            // and received data are refused until Connect runs again.
            if ((!serialPort.IsOpen) || (!isConnected))
            {
                isConnected = false;
                OnInternalDebugMessageReceived?.Invoke("Please connect to send your command..");
            }
            else
                serialPort.Write(commandBytes, 0, commandBytes.Length);

            OnInternalDebugMessageReceived?.Invoke("Sent Command");
        }

        public void SendCommand(CommandModel commandModel)
        {
            OnInternalDebugMessageReceived?.Invoke("Sending Command...");
            if ((!serialPort.IsOpen) || (!isConnected))
            {
                isConnected = false;
                OnInternalDebugMessageReceived?.Invoke("Please connect to send your command..");
            }
            else
            {
                commandModel = CommandModel.SetDefaultValues(commandModel);
                byte[] message = ASCIIEncoding.ASCII.GetBytes(Utility.RequestWriter(commandModel));
                // Logs the outgoing bytes as hyphen-separated hex pairs; for example, bytes 0x41
                // and 0x42 appear as 41-42.
                OnInternalDebugMessageReceived?.Invoke(BitConverter.ToString(message));
                serialPort.Write(message, 0, message.Length);
                OnInternalDebugMessageReceived?.Invoke("Sent Command");
            }
        }

        /// <summary>
        /// Performs the same check and formatting as the CommandModel overload, but builds the
        /// model from the arguments and raises no debug messages when the send goes through.
        /// </summary>
        public void SendCommand(int TransactionTypeId, string CurrencyCode, string MessageType, string Amount, string AuthorizationNumber, string ECRNumber, string CardNumber, string CardExpiryDate, string SpareField)
        {
            if ((!serialPort.IsOpen) || (!isConnected))
            {
                isConnected = false;
                OnInternalDebugMessageReceived?.Invoke("Please connect to send your command..");
            }
            else
            {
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
                byte[] message = ASCIIEncoding.ASCII.GetBytes(Utility.RequestWriter(commandModel));
                serialPort.Write(message, 0, message.Length);
            }
        }

        private void DataReceivedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                if ((serialPort.IsOpen) && (isConnected))
                {
                    // NewLine is set to the end-of-text value before each read, so ReadLine blocks
                    // until that marker arrives and returns the text before it, without the
                    // marker. An event raised for part of a message therefore waits here for the
                    // rest. Any exception from the read is reported as a debug message.
                    serialPort.NewLine = Enumerations.CommunicationControl.EndOfText.Value;
                    string line = serialPort.ReadLine();
                    OnPointOfSaleResponseReceived?.Invoke(ASCIIEncoding.ASCII.GetBytes(line));
                }
            }
            catch (Exception ex)
            {
                OnInternalDebugMessageReceived?.Invoke(ex.Message);
            }
        }
    }
}
