// An ECR that sends one request to the terminal and prints what comes back.
//   dotnet run --project examples/Ecr -- tcp HOST PORT | serial PORTNAME | bluetooth DEVICE PIN
//                                         [TRANSACTION_TYPE_ID [AMOUNT]]
using System;
using System.Linq;
using System.Text;
using System.Threading;
using Ideal.PointOfSale.Integration.Communication;
using Ideal.PointOfSale.Integration.Helpers;
using Ideal.PointOfSale.Integration.Models;

namespace Ecr
{
    /// <summary>
    /// Picks a connection from the first argument, waits for that connection to report "Connected",
    /// sends one command, then waits for one response event before disconnecting. The exit code is
    /// 0 when an answer came, 1 on either timeout and 2 on unusable arguments.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Used for both waits, so each step gets five seconds on top of the time Connect and
        /// SendCommand themselves take.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);

        public static Int32 Main(String[] args)
        {
            IConnection connection;
            // Index of the first optional argument. With "tcp HOST PORT 3 100" it is 3, so args[3]
            // is read as the transaction type id and args[4] as the amount.
            Int32 rest;
            if (args.Length >= 3 && args[0] == "tcp")
            {
                connection = new TCPConnection(args[1], Int32.Parse(args[2]));
                rest = 3;
            }
            else if (args.Length >= 2 && args[0] == "serial")
            {
                connection = new SerialPortConnection(args[1]);
                rest = 2;
            }
            else if (args.Length >= 3 && args[0] == "bluetooth")
            {
                connection = new BluetoothConnection(args[1], args[2]);
                rest = 3;
            }
            else
            {
                Console.Error.WriteLine("usage: Ecr (tcp HOST PORT | serial PORTNAME | bluetooth DEVICE PIN) [TRANSACTION_TYPE_ID [AMOUNT]]");
                return 2;
            }

            var connected = new ManualResetEventSlim();
            var answered = new ManualResetEventSlim();
            // A successful connection is seen only through this debug text: a connection that
            // never reports exactly "Connected" makes the wait below time out.
            connection.OnInternalDebugMessageReceived += message =>
            {
                Console.WriteLine("debug: " + message);
                if (message == "Connected")
                {
                    connected.Set();
                }
            };
            connection.OnPointOfSaleResponseReceived += answer =>
            {
                var text = Encoding.ASCII.GetString(answer);
                // Replaces each communication control value with its name, so the start, end and
                // separator characters show as readable text.
                Console.WriteLine("answer: " + Enumerations.CommunicationControl.GetAll().Aggregate(text, (named, control) => named.Replace(control.Value, control.Name)));
                var transactionTypeId = Enumerations.TransactionType.CheckInitialResponse(text);
                if (Enumerations.CommunicationControl.CheckForNegativeAcknowledgement(text))
                {
                    Console.WriteLine("negative acknowledgement");
                }
                else if (transactionTypeId != 0)
                {
                    // First throws when no type in GetAll has this id, and answered would then not
                    // be set.
                    Console.WriteLine("initial response of " + Enumerations.TransactionType.GetAll().First(type => type.Id == transactionTypeId).Name);
                }
                // Any response ends the wait, even a negative acknowledgement, and only the first
                // response event is awaited.
                answered.Set();
            };

            // The handlers are attached before Connect so that an early "Connected" message or
            // answer is not missed.
            Console.WriteLine("Connect returned " + connection.Connect());
            if (!connected.Wait(Timeout))
            {
                Console.WriteLine("Not connected to the terminal.");
                return 1;
            }
            // Without a type argument a Logon is sent, and Int32.Parse throws on an id that is not
            // a number. Amount stays null when it is not given.
            connection.SendCommand(new CommandModel
            {
                TransactionTypeId = args.Length > rest ? Int32.Parse(args[rest]) : Enumerations.TransactionType.Logon.Id,
                Amount = args.Length > rest + 1 ? args[rest + 1] : null
            });
            var gotAnswer = answered.Wait(Timeout);
            // Disconnect runs whether or not an answer arrived.
            connection.Disconnect();
            if (!gotAnswer)
            {
                Console.WriteLine("No answer from the terminal.");
                return 1;
            }
            return 0;
        }
    }
}
