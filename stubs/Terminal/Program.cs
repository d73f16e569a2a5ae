// Stand-in for the card-payment terminal, a device this machine lacks.
// It reads each request up to ETX and answers with ACK and the initial response
// (STX, the request's transaction code, FS "11", the request's fields after its message type, ETX),
// or with NAK when the request does not start with STX or has no message type.
//   tcp PORT        listens on 127.0.0.1:PORT and answers on the same connection;
//   serial PATH     opens the terminal's end of a serial line (a pty) and answers on it;
//   bluetooth PORT  listens on 127.0.0.1:PORT as the device's serial-port service and answers on the same link.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Ideal.PointOfSale.Integration.Helpers;

namespace Terminal
{
    public static class Program
    {
        private static readonly String StartOfText = Enumerations.CommunicationControl.StartOfText.Value;
        private static readonly String EndOfText = Enumerations.CommunicationControl.EndOfText.Value;
        private static readonly String FieldSeparator = Enumerations.CommunicationControl.FieldSeparator.Value;

        public static Int32 Main(String[] args)
        {
            if (args.Length == 2 && (args[0] == "tcp" || args[0] == "bluetooth"))
            {
                Listen(Int32.Parse(args[1]), stream => Serve(stream, answer => stream.Write(answer, 0, answer.Length)));
            }
            else if (args.Length == 2 && args[0] == "serial")
            {
                using (var line = new FileStream(args[1], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 0))
                {
                    Console.WriteLine("Terminal on " + args[1]);
                    Serve(line, answer => line.Write(answer, 0, answer.Length));
                }
            }
            else
            {
                Console.Error.WriteLine("usage: Terminal tcp PORT | serial PATH | bluetooth PORT");
                return 2;
            }
            return 0;
        }

        private static void Listen(Int32 port, Action<Stream> serve)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Terminal listening on 127.0.0.1:" + port);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() =>
                {
                    using (client)
                    {
                        serve(client.GetStream());
                    }
                }) { IsBackground = true }.Start();
            }
        }

        private static void Serve(Stream input, Action<Byte[]> reply)
        {
            var request = new StringBuilder();
            Int32 next;
            while ((next = input.ReadByte()) >= 0)
            {
                request.Append((Char)next);
                if (next == EndOfText[0])
                {
                    var text = request.ToString();
                    var answer = Answer(text);
                    Console.WriteLine("Request: " + Named(text));
                    Console.WriteLine("Answer:  " + Named(answer));
                    reply(Encoding.ASCII.GetBytes(answer));
                    request.Clear();
                }
            }
        }

        private static String Answer(String request)
        {
            var fields = request.Substring(0, request.Length - EndOfText.Length).Split(FieldSeparator[0]);
            if (!request.StartsWith(StartOfText, StringComparison.Ordinal) || fields.Length < 2)
            {
                return Enumerations.CommunicationControl.NegativeAcknowledgement.Value;
            }
            return Enumerations.CommunicationControl.PositiveAcknowledgement.Value + fields[0] + FieldSeparator + "11"
                + String.Concat(fields.Skip(2).Select(field => FieldSeparator + field)) + EndOfText;
        }

        private static String Named(String text)
        {
            return Enumerations.CommunicationControl.GetAll().Aggregate(text, (named, control) => named.Replace(control.Value, control.Name));
        }
    }
}
