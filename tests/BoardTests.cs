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
        [Fact]
        public void WhiteBoardAnnouncesItsModeAndTakesOnlyTheSize()
        {
            using (Desk desk = new Desk("White", Desk.Ints(1024, 768)))
            {
                Assert.Equal(10, desk.Read());
                desk.Mouse("MouseDown", 128, 64);
                Assert.Equal(new[] { 3, 768, 384 }, desk.Read(3));
            }
        }
    }
}
