// Stand-in for the desktop program at the other end of the board's two Bluetooth links, written
// from what MarkerFrm sends and reads. It listens on the board service, keeps a board the size of
// its own screen, draws on it what the board sends, prints each command it decodes, one a line,
// and saves its board as a PNG when the board ends: Desktop.exe BOARD.png
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using InTheHand.Net.Sockets;

namespace Desktop
{
    /// <summary>
    /// Reads each command as a four-byte integer from the first link and dispatches on it in one
    /// loop, which shares the pen, the last point and the latest snapshot across iterations. Codes
    /// 4 and 50 reply on the second link with the PNG's length, its bytes, then the screen width
    /// and height; code 10 replies with only the width and height, and no other code sends anything
    /// back. A link closed partway through an integer ends the loop with EndOfStreamException, and
    /// code 2 is the only normal exit.
    /// </summary>
    static class Desktop
    {
        static readonly Color[] colours = { Color.Red, Color.White, Color.Black, Color.Blue, Color.Yellow };

        static int Main(string[] args)
        {
            BluetoothListener listener = new BluetoothListener(CyvaRia.Program.BoardService);
            listener.Start();
            Console.WriteLine("listening");
            // The first link carries the board's commands, the second its replies.
            Stream commands = listener.AcceptBluetoothClient().GetStream();
            Stream replies = listener.AcceptBluetoothClient().GetStream();
            listener.Stop();

            Rectangle screen = Screen.PrimaryScreen.Bounds;
            Bitmap snapshot = null;
            Bitmap board = new Bitmap(screen.Width, screen.Height);
            Graphics drawing = Graphics.FromImage(board);
            // The board starts with a red pen of width 4.
            Pen pen = new Pen(Color.Red, 4);
            bool point = false;
            Point last = Point.Empty;
            while (true)
            {
                int code = ReadInt(commands);
                if (code == 4 || code == 50)
                {
                    point = code == 50;
                    snapshot = new Bitmap(screen.Width, screen.Height);
                    using (Graphics g = Graphics.FromImage(snapshot))
                    {
                        g.CopyFromScreen(screen.Location, Point.Empty, screen.Size);
                    }
                    drawing.DrawImageUnscaled(snapshot, 0, 0);
                    MemoryStream png = new MemoryStream();
                    snapshot.Save(png, ImageFormat.Png);
                    WriteInt(replies, (int)png.Length);
                    png.WriteTo(replies);
                    WriteInt(replies, screen.Width);
                    WriteInt(replies, screen.Height);
                    Console.WriteLine("{0} {1}: sent a snapshot of {2} bytes and the size {3}x{4}", code, point ? "Point" : "Trans", png.Length, screen.Width, screen.Height);
                }
                else if (code == 10)
                {
                    drawing.Clear(Color.White);
                    WriteInt(replies, screen.Width);
                    WriteInt(replies, screen.Height);
                    Console.WriteLine("10 White: sent the size {0}x{1}", screen.Width, screen.Height);
                }
                else if (code == 3)
                {
                    last = ReadPoint(commands);
                    Console.WriteLine("3 pen down at {0} {1}", last.X, last.Y);
                }
                else if (code == 1)
                {
                    Point next = ReadPoint(commands);
                    if (point)
                    {
                        Console.WriteLine("1 pointer at {0} {1}", next.X, next.Y);
                    }
                    else
                    {
                        drawing.DrawLine(pen, last, next);
                        Console.WriteLine("1 line to {0} {1}", next.X, next.Y);
                    }
                    last = next;
                }
                else if (code == 5)
                {
                    Console.WriteLine("5 pen up");
                }
                else if (code >= 11 && code <= 15)
                {
                    pen.Color = colours[code - 11];
                    Console.WriteLine("{0} colour {1}", code, pen.Color.Name);
                }
                else if (code >= 21 && code <= 28)
                {
                    pen.Width = code - 20;
                    Console.WriteLine("{0} width {1}", code, code - 20);
                }
                else if (code == 51)
                {
                    if (snapshot != null)
                    {
                        drawing.DrawImageUnscaled(snapshot, 0, 0);
                    }
                    else
                    {
                        drawing.Clear(Color.White);
                    }
                    Console.WriteLine("51 clear");
                }
                else if (code == 2)
                {
                    board.Save(args[0], ImageFormat.Png);
                    Console.WriteLine("2 the board has ended: saved it to {0}", args[0]);
                    return 0;
                }
                else
                {
                    Console.WriteLine("{0} unknown", code);
                }
            }
        }

        static Point ReadPoint(Stream stream)
        {
            int x = ReadInt(stream);
            return new Point(x, ReadInt(stream));
        }

        static int ReadInt(Stream stream)
        {
            byte[] bytes = new byte[4];
            for (int got = 0; got < 4; )
            {
                int n = stream.Read(bytes, got, 4 - got);
                if (n <= 0)
                {
                    throw new EndOfStreamException("The board closed its link.");
                }
                got += n;
            }
            return BitConverter.ToInt32(bytes, 0);
        }

        static void WriteInt(Stream stream, int value)
        {
            stream.Write(BitConverter.GetBytes(value), 0, 4);
        }
    }
}
