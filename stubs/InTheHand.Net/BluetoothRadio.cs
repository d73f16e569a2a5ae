// Stand-in for 32feet.NET (InTheHand.Net) and for the Bluetooth radio that this machine lacks.
// Only the members that BluetoothConnection uses. The radio's surroundings come from two settings:
//   BLUETOOTH_DEVICES        the devices in range, entries "name,address,pin,host:port" separated by ';'
//                            (an RFCOMM link to a device is a TCP connection to its host:port);
//   BLUETOOTH_LISTENER_PORT  the loopback port on which a BluetoothListener takes incoming links
//                            (any free port when it is not set).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using InTheHand.Net;
using InTheHand.Net.Bluetooth;
using InTheHand.Net.Sockets;

namespace InTheHand.Net
{
    public sealed class BluetoothAddress
    {
        private readonly UInt64 value;

        private BluetoothAddress(UInt64 value)
        {
            this.value = value;
        }

        /// <summary>Takes 12 hex digits, with or without colons.</summary>
        public static Boolean TryParse(String text, out BluetoothAddress address)
        {
            address = null;
            var digits = text?.Replace(":", String.Empty);
            UInt64 value;
            if (digits == null || digits.Length != 12
                || !UInt64.TryParse(digits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
            {
                return false;
            }
            address = new BluetoothAddress(value);
            return true;
        }

        public static Boolean operator ==(BluetoothAddress left, BluetoothAddress right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static Boolean operator !=(BluetoothAddress left, BluetoothAddress right)
        {
            return !(left == right);
        }

        public override Boolean Equals(Object obj)
        {
            var other = obj as BluetoothAddress;
            return !ReferenceEquals(other, null) && other.value == value;
        }

        public override Int32 GetHashCode()
        {
            return value.GetHashCode();
        }

        public override String ToString()
        {
            return value.ToString("X12");
        }
    }
}

namespace InTheHand.Net.Bluetooth
{
    public static class BluetoothService
    {
        /// <summary>The Serial Port Profile.</summary>
        public static readonly Guid SerialPort = new Guid("00001101-0000-1000-8000-00805F9B34FB");
    }

    public static class BluetoothSecurity
    {
        /// <summary>Pairs with a device in range whose pin is the one given.</summary>
        public static Boolean PairRequest(BluetoothAddress device, String pin)
        {
            var info = BluetoothRadio.Find(device);
            if (info == null || info.Pin != pin)
            {
                return false;
            }
            BluetoothRadio.Pair(device);
            return true;
        }
    }

    internal static class BluetoothRadio
    {
        /// <summary>
        /// Pairings live only in this process's memory in this stub, so they are gone when it ends,
        /// whereas a real pairing is kept by the operating system.
        /// </summary>
        private static readonly HashSet<BluetoothAddress> paired = new HashSet<BluetoothAddress>();

        internal static BluetoothDeviceInfo[] DevicesInRange()
        {
            var setting = Environment.GetEnvironmentVariable("BLUETOOTH_DEVICES") ?? String.Empty;
            return setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(entry =>
            {
                var fields = entry.Split(',');
                BluetoothAddress address;
                var hostPort = fields.Length == 4 ? fields[3].Split(':') : new String[0];
                if (hostPort.Length != 2 || !BluetoothAddress.TryParse(fields[1], out address))
                {
                    throw new FormatException("BLUETOOTH_DEVICES: expected name,address,pin,host:port in '" + entry + "'");
                }
                return new BluetoothDeviceInfo(fields[0], address, fields[2], hostPort[0], Int32.Parse(hostPort[1]));
            }).ToArray();
        }

        internal static BluetoothDeviceInfo Find(BluetoothAddress address)
        {
            return DevicesInRange().FirstOrDefault(device => device.DeviceAddress == address);
        }

        internal static Boolean IsPaired(BluetoothAddress address)
        {
            lock (paired)
            {
                return paired.Contains(address);
            }
        }

        internal static void Pair(BluetoothAddress address)
        {
            lock (paired)
            {
                paired.Add(address);
            }
        }

        internal static Int32 ListenerPort()
        {
            var setting = Environment.GetEnvironmentVariable("BLUETOOTH_LISTENER_PORT");
            return String.IsNullOrEmpty(setting) ? 0 : Int32.Parse(setting);
        }
    }
}

namespace InTheHand.Net.Sockets
{
    public class BluetoothDeviceInfo
    {
        public String DeviceName { get; private set; }
        public BluetoothAddress DeviceAddress { get; private set; }
        internal String Pin { get; private set; }
        internal String Host { get; private set; }
        internal Int32 Port { get; private set; }

        internal BluetoothDeviceInfo(String name, BluetoothAddress address, String pin, String host, Int32 port)
        {
            DeviceName = name;
            DeviceAddress = address;
            Pin = pin;
            Host = host;
            Port = port;
        }

        /// <summary>Whether the device is paired.</summary>
        public Boolean Authenticated
        {
            get { return BluetoothRadio.IsPaired(DeviceAddress); }
        }
    }

    public class BluetoothClient : IDisposable
    {
        private readonly TcpClient link;
        private String pin;

        public BluetoothClient() : this(new TcpClient())
        {
        }

        internal BluetoothClient(TcpClient link)
        {
            this.link = link;
        }

        /// <summary>
        /// Reads the devices from BLUETOOTH_DEVICES again on every call instead of making a radio
        /// inquiry, so a changed setting takes effect at once.
        /// </summary>
        public BluetoothDeviceInfo[] DiscoverDevices()
        {
            return BluetoothRadio.DevicesInRange();
        }

        /// <summary>The pin to pair with when BeginConnect finds the device not paired.</summary>
        public void SetPin(String pin)
        {
            this.pin = pin;
        }

        /// <summary>Links to the device in the background, then calls the callback.</summary>
        public IAsyncResult BeginConnect(BluetoothAddress address, Guid service, AsyncCallback callback, Object state)
        {
            // The service Guid is ignored here, and the link is a TCP connection to the host:port
            // listed for the device, unlike 32feet.NET, which connects to that service on the
            // device over RFCOMM.
            var task = Task.Factory.StartNew(_ => Link(address), state);
            task.ContinueWith(done => callback?.Invoke(done));
            return task;
        }

        private void Link(BluetoothAddress address)
        {
            var device = BluetoothRadio.Find(address);
            if (device == null || !(device.Authenticated || BluetoothSecurity.PairRequest(address, pin)))
            {
                throw new IOException("Device " + address + " is not in range or not paired.");
            }
            link.Connect(device.Host, device.Port);
        }

        /// <summary>Waits for the link that BeginConnect started, and throws what stopped it.</summary>
        public void EndConnect(IAsyncResult result)
        {
            ((Task)result).GetAwaiter().GetResult();
        }

        /// <summary>Throws InvalidOperationException while the client is not connected.</summary>
        public Stream GetStream()
        {
            return link.GetStream();
        }

        public void Close()
        {
            link.Close();
        }

        public void Dispose()
        {
            link.Dispose();
        }
    }

    public class BluetoothListener
    {
        private readonly TcpListener listener;
        public String ServiceName { get; set; }

        public BluetoothListener(Guid service)
        {
            // The service Guid is ignored, and the listener takes TCP links on loopback, unlike
            // 32feet.NET, which offers that service on the Bluetooth radio.
            listener = new TcpListener(IPAddress.Loopback, BluetoothRadio.ListenerPort());
        }

        public void Start()
        {
            listener.Start();
        }

        /// <summary>Waits for an incoming link and hands it over as a connected client.</summary>
        public BluetoothClient AcceptBluetoothClient()
        {
            return new BluetoothClient(listener.AcceptTcpClient());
        }
    }
}
