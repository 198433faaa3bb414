using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CyvaRia;
using InTheHand.Net.Sockets;

namespace Board.Tests
{
    /// <summary>
    /// The desktop's end of both links, held by a test, and the board that the start opens
    /// against it, shown at 256 x 256 so that its scaling is exact.
    /// </summary>
    sealed class Desk : IDisposable
    {
        public readonly MarkerFrm Board;
        readonly BluetoothListener listener = new BluetoothListener(CyvaRia.Program.BoardService);
        readonly BluetoothClient commands, replies;

        /// <summary>
        /// Opens the board and answers it with reply, then ends the reply link, so that Load, which
        /// waits for the reply, cannot wait for ever.
        /// </summary>
        public Desk(string mode, Action<Stream> reply)
        {
            listener.Start();
            Board = CyvaRia.Program.Open("00:11:22:33:44:55", mode);
            commands = listener.AcceptBluetoothClient();
            replies = listener.AcceptBluetoothClient();
            commands.GetStream().ReadTimeout = 5000;
            new Thread(() =>
            {
                reply(replies.GetStream());
                replies.Close();
            }).Start();
            bool activated = false;
            Board.Activated += (sender, e) => activated = true;
            Board.Size = new Size(256, 256);
            Board.Show();
            for (int i = 0; i < 500 && !activated; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public static Action<Stream> Ints(params int[] values)
        {
            return stream =>
            {
                foreach (int value in values)
                {
                    stream.Write(BitConverter.GetBytes(value), 0, 4);
                }
            };
        }

        /// <summary>
        /// A snapshot, mostly lime, with noise along its top row so that its PNG is long.
        /// </summary>
        public static byte[] Snapshot()
        {
            Random random = new Random(1);
            using (Bitmap image = new Bitmap(200, 150))
            using (MemoryStream png = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.Clear(Color.Lime);
                }
                for (int x = 0; x < image.Width; x++)
                {
                    image.SetPixel(x, 0, Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
                }
                image.Save(png, ImageFormat.Png);
                return png.ToArray();
            }
        }

        public int Read()
        {
            byte[] bytes = new byte[4];
            for (int got = 0; got < 4; )
            {
                int n = commands.GetStream().Read(bytes, got, 4 - got);
                if (n <= 0)
                {
                    throw new EndOfStreamException("The board closed its command link.");
                }
                got += n;
            }
            return BitConverter.ToInt32(bytes, 0);
        }

        public int[] Read(int count)
        {
            int[] values = new int[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = Read();
            }
            return values;
        }

        /// <summary>
        /// Raises the board's MouseDown, MouseMove or MouseUp at a point of its client area.
        /// </summary>
        public void Mouse(string what, int x, int y)
        {
            typeof(Control).GetMethod("On" + what, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Board, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
            Application.DoEvents();
        }

        /// <summary>
        /// What the screen shows at a point of the board's client area.
        /// </summary>
        public Color Pixel(int x, int y)
        {
            Application.DoEvents();
            using (Bitmap pixel = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(pixel))
            {
                g.CopyFromScreen(Board.PointToScreen(new Point(x, y)), Point.Empty, new Size(1, 1));
                return Color.FromArgb(pixel.GetPixel(0, 0).ToArgb());
            }
        }

        public void Dispose()
        {
            Board.Dispose();
            commands.Close();
            listener.Stop();
        }
    }
}
