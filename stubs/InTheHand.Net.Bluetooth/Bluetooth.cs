// Stand-in for the Bluetooth radio and its RFCOMM sockets, for machines that have neither.
// It has the assembly name and namespaces of the Bluetooth library that the board uses on
// Windows, and only the members that the board, its start, its tests and the desktop stand-in
// call. Each RFCOMM link is carried over a loopback TCP connection, on a port that both ends
// derive from the service Guid, as SDP gives each service its own channel.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;

namespace InTheHand.Net
{
    public class BluetoothAddress
    {
        /// <summary>
        /// Takes twelve hex digits, with or without ':' or '-' between the bytes.
        /// </summary>
        public static BluetoothAddress Parse(string bluetoothString)
        {
            string digits = bluetoothString.Replace(":", "").Replace("-", "");
            long address;
            if (digits.Length != 12 || !long.TryParse(digits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out address))
            {
                throw new FormatException("Not a Bluetooth address: " + bluetoothString);
            }
            return new BluetoothAddress();
        }
    }

    public class BluetoothEndPoint
    {
        public BluetoothEndPoint(BluetoothAddress address, Guid service)
        {
            Service = service;
        }

        internal Guid Service { get; private set; }

        /// <summary>
        /// The loopback port that stands for the service's RFCOMM channel.
        /// </summary>
        internal static int PortOf(Guid service)
        {
            return 20000 + BitConverter.ToUInt16(service.ToByteArray(), 0) % 10000;
        }
    }
}

namespace InTheHand.Net.Sockets
{
    public class BluetoothClient
    {
        private TcpClient tcp;

        public BluetoothClient()
            : this(new TcpClient())
        {
        }

        internal BluetoothClient(TcpClient tcp)
        {
            this.tcp = tcp;
            tcp.NoDelay = true;
        }

        public void Connect(BluetoothEndPoint remoteEP)
        {
            tcp.Connect(IPAddress.Loopback, BluetoothEndPoint.PortOf(remoteEP.Service));
        }

        public NetworkStream GetStream()
        {
            return tcp.GetStream();
        }

        public void Close()
        {
            tcp.Close();
        }
    }

    public class BluetoothListener
    {
        private readonly TcpListener tcp;

        public BluetoothListener(Guid service)
        {
            tcp = new TcpListener(IPAddress.Loopback, BluetoothEndPoint.PortOf(service));
            tcp.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        }

        public void Start()
        {
            tcp.Start();
        }

        public void Stop()
        {
            tcp.Stop();
        }

        public BluetoothClient AcceptBluetoothClient()
        {
            return new BluetoothClient(tcp.AcceptTcpClient());
        }
    }
}
