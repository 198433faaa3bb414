/*
 * Each test builds a Desk from a mode name and a writer for the desktop's reply, then reads the
 * ints the board sends, drives the mouse or clicks menu items, and checks both the codes and the
 * pixels drawn. The mode's first code comes before anything else (10 for White, 4 for Trans, 50
 * for Point), so most tests read it first. The pixel checks expect the snapshot to show Lime where
 * they sample.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Board.Tests
{
    public class BoardTests
    {
        /// <summary>
        /// Compared as ARGB ints because System.Drawing's Color equality also weighs whether a
        /// colour is named, not only its value.
        /// </summary>
        static readonly int Lime = Color.Lime.ToArgb(), Red = Color.Red.ToArgb(), White = Color.White.ToArgb();

        /// <summary>
        /// The reply is laid out in the order the board reads it: the PNG's length, its bytes, then
        /// a 1024x768 size.
        /// </summary>
        static Action<Stream> TransReply(byte[] png)
        {
            return stream =>
            {
                Desk.Ints(png.Length)(stream);
                stream.Write(png, 0, png.Length);
                Desk.Ints(1024, 768)(stream);
            };
        }

        [Fact]
        public void WhiteBoardAnnouncesItsModeAndTakesOnlyTheSize()
        {
            using (Desk desk = new Desk("White", Desk.Ints(1024, 768)))
            {
                Assert.Equal(10, desk.Read());
                desk.Mouse("MouseDown", 128, 64);
                // The expected values fit a mapping of mouse (x, y) to (width − y·width/256,
                // x·height/256); with 1024x768, (128, 64) gives (1024 − 256, 384) = (768, 384).
                Assert.Equal(new[] { 3, 768, 384 }, desk.Read(3));
            }
        }

        [Fact]
        public void TransBoardShowsTheSnapshot()
        {
            using (Desk desk = new Desk("Trans", TransReply(Desk.Snapshot())))
            {
                Assert.Equal(4, desk.Read());
                Assert.Equal(Lime, desk.Pixel(128, 128).ToArgb());
                desk.Mouse("MouseDown", 128, 64);
                Assert.Equal(new[] { 3, 768, 384 }, desk.Read(3));
            }
        }

        [Fact]
        public void DrawingSendsScaledStrokesAndDrawsThem()
        {
            using (Desk desk = new Desk("White", Desk.Ints(1024, 768)))
            {
                desk.Read();
                desk.Mouse("MouseDown", 128, 64);
                desk.Mouse("MouseMove", 128, 192);
                desk.Mouse("MouseUp", 128, 192);
                // The move to (128, 192) gives (1024 − 768, 384) = (256, 384). The stroke is also
                // drawn on the board, so its middle is red and a point off the line is not.
                Assert.Equal(new[] { 3, 768, 384, 1, 256, 384, 5 }, desk.Read(7));
                Assert.Equal(Red, desk.Pixel(128, 128).ToArgb());
                Assert.NotEqual(Red, desk.Pixel(100, 128).ToArgb());
            }
        }

        [Fact]
        public void PointBoardShowsOnlyTheCurrentPosition()
        {
            using (Desk desk = new Desk("Point", TransReply(Desk.Snapshot())))
            {
                Assert.Equal(50, desk.Read());
                // In Point mode the width menu and the Clear item are disabled.
                Assert.False(desk.Board.Menu.MenuItems[0].MenuItems[1].Enabled);
                Assert.False(desk.Board.Menu.MenuItems[0].MenuItems[2].Enabled);
                desk.Mouse("MouseDown", 100, 100);
                // Only the current position is marked: the red mark follows the mouse, the spot it
                // leaves shows the Lime snapshot again, and mouse up removes it.
                Assert.Equal(Red, desk.Pixel(101, 101).ToArgb());
                desk.Mouse("MouseMove", 150, 150);
                Assert.Equal(Lime, desk.Pixel(101, 101).ToArgb());
                Assert.Equal(Red, desk.Pixel(151, 151).ToArgb());
                desk.Mouse("MouseUp", 150, 150);
                Assert.Equal(Lime, desk.Pixel(151, 151).ToArgb());
                Assert.Equal(new[] { 3, 624, 300, 1, 424, 450, 5 }, desk.Read(7));
            }
        }

        [Theory]
        [InlineData(0, 11)]
        [InlineData(1, 21)]
        public void PenMenusSendTheirCodesAndCheckOnlyTheChosenItem(int menu, int firstCode)
        {
            using (Desk desk = new Desk("White", Desk.Ints(1024, 768)))
            {
                desk.Read();
                Menu.MenuItemCollection items = desk.Board.Menu.MenuItems[0].MenuItems[menu].MenuItems;
                // Clicking from the last item back to the first moves the check away from the item
                // clicked before, and the inner loop asserts that only the clicked item stays
                // checked.
                for (int chosen = items.Count - 1; chosen >= 0; chosen--)
                {
                    items[chosen].PerformClick();
                    Assert.Equal(firstCode + chosen, desk.Read());
                    for (int i = 0; i < items.Count; i++)
                    {
                        Assert.Equal(i == chosen, items[i].Checked);
                    }
                }
            }
        }

        [Theory]
        [InlineData("Trans")]
        [InlineData("White")]
        public void ClearRestoresTheSnapshotOrFillsWhite(string mode)
        {
            using (Desk desk = new Desk(mode, mode == "Trans" ? TransReply(Desk.Snapshot()) : Desk.Ints(1024, 768)))
            {
                desk.Read();
                desk.Mouse("MouseDown", 128, 64);
                desk.Mouse("MouseMove", 128, 192);
                desk.Mouse("MouseUp", 128, 192);
                // The seven ints of the stroke are dropped so that the next read is the clear's
                // 51.
                desk.Read(7);
                desk.Board.Menu.MenuItems[0].MenuItems[2].PerformClick();
                Assert.Equal(51, desk.Read());
                Assert.Equal(mode == "Trans" ? Lime : White, desk.Pixel(128, 128).ToArgb());
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EndBoardModeAndBackCloseTheBoard(bool endBoardMode)
        {
            using (Desk desk = new Desk("White", Desk.Ints(1024, 768)))
            {
                desk.Read();
                (endBoardMode ? desk.Board.Menu.MenuItems[0].MenuItems[3] : desk.Board.Menu.MenuItems[1]).PerformClick();
                Assert.Equal(2, desk.Read());
                Assert.False(desk.Board.Visible);
            }
        }

        [Fact]
        public void CoordinatesRoundHalfToEven()
        {
            using (Desk desk = new Desk("White", Desk.Ints(128, 128)))
            {
                desk.Read();
                // With a 128x128 size the scale is 0.5: (5, 251) gives (128 − 125.5, 2.5) and (7,
                // 249) gives (128 − 124.5, 3.5), so 2.5 must become 2 and 3.5 become 4.
                desk.Mouse("MouseDown", 5, 251);
                desk.Mouse("MouseMove", 7, 249);
                Assert.Equal(new[] { 3, 2, 2, 1, 4, 4 }, desk.Read(6));
            }
        }

        [Fact]
        public void SnapshotArrivingInPiecesIsReadWhole()
        {
            byte[] png = Desk.Snapshot();
            // The PNG goes out in 333-byte pieces 50 ms apart, so the board gets partial reads and
            // must keep reading up to the announced length.
            Action<Stream> slowly = stream =>
            {
                Desk.Ints(png.Length)(stream);
                for (int sent = 0; sent < png.Length; sent += 333)
                {
                    stream.Write(png, sent, Math.Min(333, png.Length - sent));
                    Thread.Sleep(50);
                }
                Desk.Ints(1024, 768)(stream);
            };
            using (Desk desk = new Desk("Trans", slowly))
            {
                desk.Read();
                Assert.Equal(Lime, desk.Pixel(128, 128).ToArgb());
                desk.Mouse("MouseDown", 128, 64);
                Assert.Equal(new[] { 3, 768, 384 }, desk.Read(3));
            }
        }

        /// <summary>
        /// InlineData() yields an empty reply that ends before any int; -1 is an impossible PNG
        /// length followed by a size.
        /// </summary>
        [Theory]
        [InlineData(-1, 1024, 768)]
        [InlineData()]
        public void BadOrMissingReplyLeavesTheBoardWithoutSnapshotOrSize(params int[] reply)
        {
            using (Desk desk = new Desk("Trans", Desk.Ints(reply)))
            {
                desk.Read();
                Assert.NotEqual(Lime, desk.Pixel(128, 128).ToArgb());
                desk.Board.Menu.MenuItems[0].MenuItems[2].PerformClick();
                Assert.Equal(51, desk.Read());
                desk.Mouse("MouseDown", 128, 64);
                // With no size taken, (128, 64) comes out as (0, 0), as if width and height were
                // zero.
                Assert.Equal(new[] { 3, 0, 0 }, desk.Read(3));
            }
        }
    }
}
