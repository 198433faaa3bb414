using System;
using System.Windows.Forms;
using InTheHand.Net;
using InTheHand.Net.Sockets;

namespace CyvaRia
{
    /// <summary>
    /// The start: Board.exe ADDRESS MODE, where ADDRESS is the desktop's Bluetooth address and
    /// MODE is MarkerFrm's formType (Trans, Point or White).
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The desktop's board service. Both links connect to it.
        /// </summary>
        public static readonly Guid BoardService = new Guid("76b87d95-8a09-46b0-8483-7d2090bcfaed");

        [STAThread]
        static void Main(string[] args)
        {
            Console.WriteLine("Device ID: " + deviceID.GetDeviceID());
            Application.Run(Open(args[0], args[1]));
        }

        /// <summary>
        /// Connects bc1, which carries every command, and then bci, on which the desktop answers.
        /// </summary>
        public static MarkerFrm Open(string address, string mode)
        {
            BluetoothAddress desktop = BluetoothAddress.Parse(address);
            BluetoothEndPoint bd = new BluetoothEndPoint(desktop, BoardService);
            BluetoothEndPoint bd2 = new BluetoothEndPoint(desktop, BoardService);
            BluetoothClient bc1 = new BluetoothClient();
            bc1.Connect(bd);
            BluetoothClient bci = new BluetoothClient();
            bci.Connect(bd2);
            return new MarkerFrm(bc1, bd, bd2, bci, mode);
        }
    }
}
