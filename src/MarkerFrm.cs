/*
 * Runs a drawing board that turns the user's pen input into messages for a remote peer over
 * Bluetooth: every write goes through bc, and bc2 is read only in MarkerFrm_Load. Each message
 * starts with a four-byte integer code from BitConverter; pen-down (3) and pen-move (1) add two
 * integers holding the point scaled to the remote size, while other actions send the code alone.
 * Load runs first: it creates formGraphics, announces the form type, and reads scrx, scry and, for
 * "Trans" and "Point", a snapshot image. Activated records the form size the mouse handlers divide
 * by, and every send sits in an empty catch.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using InTheHand.Net;
using InTheHand.Net.Sockets;
using System.Text;
using System.IO;

namespace CyvaRia
{
	/// <summary>
	/// Board form that draws pen strokes and sends them over Bluetooth.
	/// </summary>
	public class MarkerFrm : System.Windows.Forms.Form
	{
        private System.Windows.Forms.MainMenu mainMenu1;
        /// <summary>
        /// menuPen groups Color, Line Thickness, Clear and End Board Mode; MarkerFrm_Load disables
        /// the thickness and clear entries for the "Point" form type.
        /// </summary>
        private System.Windows.Forms.MenuItem menuPen;
        private System.Windows.Forms.MenuItem menuColor;
        private System.Windows.Forms.MenuItem menuRed;
        private System.Windows.Forms.MenuItem menuWhite;
        private System.Windows.Forms.MenuItem menuBlack;
        private System.Windows.Forms.MenuItem menuBlue;
        private System.Windows.Forms.MenuItem menuYellow;
        private System.Windows.Forms.MenuItem menuThickness;
        private System.Windows.Forms.MenuItem menuEnd;
        private System.Windows.Forms.MenuItem menuBack;
        private System.Windows.Forms.MenuItem menuLine1;
        private System.Windows.Forms.MenuItem menuLine2;
        private System.Windows.Forms.MenuItem menuLine3;
        private System.Windows.Forms.MenuItem menuLine4;
        private System.Windows.Forms.MenuItem menuLine5;
        private System.Windows.Forms.MenuItem menuLine6;
        private System.Windows.Forms.MenuItem menuLine7;
        private System.Windows.Forms.MenuItem menuLine8;
        private System.Windows.Forms.MenuItem menuClear;
        /// <summary>
        /// oldx and oldy hold the last sampled mouse position in form pixels; MouseDown seeds them
        /// and each successful MouseMove advances them, so DrawLine joins consecutive samples into
        /// one stroke.
        /// </summary>
        private int x, y, oldx, oldy;
        private Boolean click=false;
        /// <summary>
        /// bc carries every outgoing message through its stream; bc2 is only read, once, in
        /// MarkerFrm_Load for the remote size and snapshot.
        /// </summary>
        private BluetoothClient bc, bc2;
        /// <summary>
        /// mclick is true from MouseDown until MouseUp; MouseMove sends and draws only while it is
        /// set, so moving without a pressed button produces no traffic.
        /// </summary>
        private Boolean mclick =false;
        /// <summary>
        /// thmb is the snapshot decoded in MarkerFrm_Load; it stays null when no image arrived or
        /// decoding failed.
        /// </summary>
        private Bitmap thmb;
        /// <summary>
        /// shimg is set only after a snapshot decodes; Paint and Clear check it before drawing
        /// thmb.
        /// </summary>
        private Boolean shimg = false;
        /// <summary>
        /// formGraphics is created by CreateGraphics in Load and disposed in Dispose; what is drawn
        /// through it is not stored, and Paint restores only the snapshot.
        /// </summary>
        private Graphics formGraphics;
        Guid service;
        Object blueAddress;
        BluetoothEndPoint BlDev, BlDev2;
        /// <summary>
        /// scrx and scry are the remote size read from bc2 in Load; ppcx and ppcy are the form
        /// height and width set in Activated. The mouse handlers scale by scrx/ppcx and scry/ppcy,
        /// so both pairs must be set before the sent coordinates make sense.
        /// </summary>
        int scrx, scry, ppcx, ppcy;
        double xfactor, yfactor;
        /// <summary>
        /// fType selects the behaviour: "Trans", "Point" and "White" are matched by exact,
        /// case-sensitive equality, and any other value follows the "White" receive path without
        /// sending a load code.
        /// </summary>
        String fType;
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// Starts red at width 4 to match menuRed and menuLine4, which InitializeComponent marks as
        /// checked.
        /// </summary>
        private Pen myPen = new Pen(Color.Red, 4);

        /// <summary>
        /// Only stores the connections, end points and form type; nothing is sent or read until the
        /// Load event.
        /// </summary>
        public MarkerFrm(BluetoothClient bc1, BluetoothEndPoint bd, BluetoothEndPoint bd2, BluetoothClient bci, String formType)
		{
			//
			// Required for designer support
			//
			InitializeComponent();
            bc = bc1;
            bc2 = bci;
            BlDev = bd;
            BlDev2 = bd2;
            fType = formType;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                // formGraphics belongs to this form because Load created it with CreateGraphics,
                // so it is released together with the designer components.
                if (formGraphics != null)
                    formGraphics.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarkerFrm));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuPen = new System.Windows.Forms.MenuItem();
            this.menuColor = new System.Windows.Forms.MenuItem();
            this.menuRed = new System.Windows.Forms.MenuItem();
            this.menuWhite = new System.Windows.Forms.MenuItem();
            this.menuBlack = new System.Windows.Forms.MenuItem();
            this.menuBlue = new System.Windows.Forms.MenuItem();
            this.menuYellow = new System.Windows.Forms.MenuItem();
            this.menuThickness = new System.Windows.Forms.MenuItem();
            this.menuLine1 = new System.Windows.Forms.MenuItem();
            this.menuLine2 = new System.Windows.Forms.MenuItem();
            this.menuLine3 = new System.Windows.Forms.MenuItem();
            this.menuLine4 = new System.Windows.Forms.MenuItem();
            this.menuLine5 = new System.Windows.Forms.MenuItem();
            this.menuLine6 = new System.Windows.Forms.MenuItem();
            this.menuLine7 = new System.Windows.Forms.MenuItem();
            this.menuLine8 = new System.Windows.Forms.MenuItem();
            this.menuClear = new System.Windows.Forms.MenuItem();
            this.menuEnd = new System.Windows.Forms.MenuItem();
            this.menuBack = new System.Windows.Forms.MenuItem();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuPen);
            this.mainMenu1.MenuItems.Add(this.menuBack);
            // 
            // menuPen
            // 
            this.menuPen.MenuItems.Add(this.menuColor);
            this.menuPen.MenuItems.Add(this.menuThickness);
            this.menuPen.MenuItems.Add(this.menuClear);
            this.menuPen.MenuItems.Add(this.menuEnd);
            this.menuPen.Text = "Select Pen";
            // 
            // menuColor
            // 
            this.menuColor.MenuItems.Add(this.menuRed);
            this.menuColor.MenuItems.Add(this.menuWhite);
            this.menuColor.MenuItems.Add(this.menuBlack);
            this.menuColor.MenuItems.Add(this.menuBlue);
            this.menuColor.MenuItems.Add(this.menuYellow);
            this.menuColor.Text = "Color";
            // 
            // menuRed
            // 
            this.menuRed.Checked = true;
            this.menuRed.Text = "Red";
            this.menuRed.Click += new System.EventHandler(this.menuRed_Click);
            // 
            // menuWhite
            // 
            this.menuWhite.Text = "White";
            this.menuWhite.Click += new System.EventHandler(this.menuWhite_Click);
            // 
            // menuBlack
            // 
            this.menuBlack.Text = "Black";
            this.menuBlack.Click += new System.EventHandler(this.menuBlack_Click);
            // 
            // menuBlue
            // 
            this.menuBlue.Text = "Blue";
            this.menuBlue.Click += new System.EventHandler(this.menuBlue_Click);
            // 
            // menuYellow
            // 
            this.menuYellow.Text = "Yellow";
            this.menuYellow.Click += new System.EventHandler(this.menuYellow_Click);
            // 
            // menuThickness
            // 
            this.menuThickness.MenuItems.Add(this.menuLine1);
            this.menuThickness.MenuItems.Add(this.menuLine2);
            this.menuThickness.MenuItems.Add(this.menuLine3);
            this.menuThickness.MenuItems.Add(this.menuLine4);
            this.menuThickness.MenuItems.Add(this.menuLine5);
            this.menuThickness.MenuItems.Add(this.menuLine6);
            this.menuThickness.MenuItems.Add(this.menuLine7);
            this.menuThickness.MenuItems.Add(this.menuLine8);
            this.menuThickness.Text = "Line Thickness";
            // 
            // menuLine1
            // 
            this.menuLine1.Text = "1";
            this.menuLine1.Click += new System.EventHandler(this.menuLine1_Click);
            // 
            // menuLine2
            // 
            this.menuLine2.Text = "2";
            this.menuLine2.Click += new System.EventHandler(this.menuLine2_Click);
            // 
            // menuLine3
            // 
            this.menuLine3.Text = "3";
            this.menuLine3.Click += new System.EventHandler(this.menuLine3_Click);
            // 
            // menuLine4
            // 
            this.menuLine4.Checked = true;
            this.menuLine4.Text = "4";
            this.menuLine4.Click += new System.EventHandler(this.menuLine4_Click);
            // 
            // menuLine5
            // 
            this.menuLine5.Text = "5";
            this.menuLine5.Click += new System.EventHandler(this.menuLine5_Click);
            // 
            // menuLine6
            // 
            this.menuLine6.Text = "6";
            this.menuLine6.Click += new System.EventHandler(this.menuLine6_Click);
            // 
            // menuLine7
            // 
            this.menuLine7.Text = "7";
            this.menuLine7.Click += new System.EventHandler(this.menuLine7_Click);
            // 
            // menuLine8
            // 
            this.menuLine8.Text = "8";
            this.menuLine8.Click += new System.EventHandler(this.menuLine8_Click);
            // 
            // menuClear
            // 
            this.menuClear.Text = "Clear";
            this.menuClear.Click += new System.EventHandler(this.menuClear_Click);
            // 
            // menuEnd
            // 
            this.menuEnd.Text = "End Board Mode";
            this.menuEnd.Click += new System.EventHandler(this.menuEnd_Click);
            // 
            // menuBack
            // 
            this.menuBack.Text = "Back";
            this.menuBack.Click += new System.EventHandler(this.menuBack_Click);
            // 
            // MarkerFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(238, 293);
            this.ControlBox = false;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "MarkerFrm";
            this.Text = "Board";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MarkerFrm_Paint);
            this.Activated += new System.EventHandler(this.MarkerFrm_Activated);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MarkerFrm_MouseUp);
            this.Closing += new CancelEventHandler(this.MarkerFrm_Closing);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MarkerFrm_MouseMove);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MarkerFrm_MouseDown);
            this.Load += new System.EventHandler(this.MarkerFrm_Load);
            this.ResumeLayout(false);

        }
		#endregion

        /// <summary>
        /// While the button is held, sends code 1 followed by the scaled point, then draws locally:
        /// in "Point" mode a single dot over the restored snapshot, otherwise a segment from the
        /// previous sample. Any exception, including a null snapshot in "Point" mode, ends the
        /// handler in the catch with oldx and oldy unchanged.
        /// </summary>
        private void MarkerFrm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (mclick)
            {
                try
                {
                    // The stream is fetched again on each event rather than cached; a closed or
                    // broken client throws here and nothing is sent.
                    Stream stream = bc.GetStream();


                    int datatype = 1;
                    stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                    stream.Flush();
                    
                    int scrxx;
                    // The form's vertical axis becomes the remote x, flipped so the bottom edge
                    // maps to 0: with Size.Height and ppcx 320, e.Y 80 and scrx 1024, (320 − 80) /
                    // 320 × 1024 = 768. If Activated has not yet set ppcx, dividing by zero gives
                    // an infinity or NaN that the Decimal cast rejects, so the catch is taken
                    // after the code was already written.
                    double scaledx = (double)(this.Size.Height - e.Y) / ppcx * scrx;
                    // Decimal.Round to zero places rounds halves to even, so 767.5 becomes 768 and
                    // 766.5 becomes 766.
                    scrxx = Decimal.ToInt32(Decimal.Round((Decimal)scaledx,0));

                    byte[] bytz;
                    bytz = BitConverter.GetBytes(scrxx);
                    stream.Write(bytz, 0, bytz.Length);
                    stream.Flush();

                    int scryy;
                    // The horizontal axis becomes the remote y without flipping: with Size.Width
                    // and ppcy 240, e.X 60 and scry 768, 60 / 240 × 768 = 192.
                    double scaledy = (double)e.X / ppcy * scry;
                    scryy = Decimal.ToInt32(Decimal.Round((Decimal)scaledy,0));

                    byte[] bytz2;
                    bytz2 = BitConverter.GetBytes(scryy);
                    stream.Write(bytz2, 0, bytz2.Length);
                    stream.Flush();

                    if (fType.Equals("Point"))
                    {
                        
                        // Repainting the whole snapshot erases the previous dot, so "Point" mode
                        // shows only the current position instead of a trail.
                        this.formGraphics.DrawImage(thmb, this.ClientRectangle, new Rectangle(1, 1, thmb.Width, thmb.Height), GraphicsUnit.Pixel);
                        // The dot is always drawn at width 4 regardless of the chosen thickness,
                        // whose menu Load disables in this mode.
                        myPen.Width = 4;
                        this.formGraphics.DrawEllipse(myPen, e.X, e.Y, 2, 2);
                    }
                    else
                    {
                        // Other modes draw a segment from the previous sample with the current pen
                        // colour and width.
                        this.formGraphics.DrawLine(myPen, oldx, oldy, e.X, e.Y);
                    }

                    // Updated only after the send and draw succeed, so the next segment starts
                    // from the last point that was drawn.
                    oldx = e.X;
                    oldy = e.Y;
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Runs on every close, including End Board Mode and Back, and sends code 2 alone; a failed
        /// send is ignored and the form still closes because e.Cancel is never set.
        /// </summary>
        private void MarkerFrm_Closing(object sender, CancelEventArgs e)
        {
            int datatype = 2;
            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();
            }
            catch
            {
            }
        }

        private void MarkerFrm_Click(object sender, System.EventArgs e)
        {
         
        }

        /// <summary>
        /// Starts a stroke: sends code 3 with the point scaled as in MouseMove, records the point
        /// in oldx and oldy so the first segment starts here, and in "Point" mode draws the first
        /// dot. It does not redraw the snapshot, so that dot is erased by the next move or by
        /// MouseUp.
        /// </summary>
        private void MarkerFrm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
			// Set before the try, so later moves are still sent even when this pen-down message
			// fails.
			mclick=true;
            int datatype=3;
            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();

                int scrxx;
                double scaledx = (double)(this.Size.Height - e.Y) / ppcx * scrx;
                scrxx = Decimal.ToInt32(Decimal.Round((Decimal)scaledx,0));
                this.oldy = e.Y;

                Byte[] bytz;
                bytz = BitConverter.GetBytes(scrxx);
                stream.Write(bytz, 0, bytz.Length);
                stream.Flush();

                int scryy;
                double scaledy = (double)e.X / ppcy * scry;
                scryy = Decimal.ToInt32(Decimal.Round((Decimal)scaledy,0));
                this.oldx = e.X;

                Byte[] bytz2;
                bytz2 = BitConverter.GetBytes(scryy);
                stream.Write(bytz2, 0, bytz2.Length);
                stream.Flush();

                if (fType.Equals("Point"))
                {
                    myPen.Width = 4;
                    this.formGraphics.DrawEllipse(myPen, e.X, e.Y, 2, 2);
                }

                
            }
            catch
            {

            }
        }

        /// <summary>
        /// Announces the form type on bc (4 for "Trans", 50 for "Point", 10 for "White", nothing
        /// otherwise), then reads bc2 until the remote size and, for "Trans" and "Point", the
        /// snapshot arrive. The reads are synchronous on the UI thread, so the form waits for them
        /// before it can respond.
        /// </summary>
        private void MarkerFrm_Load(object sender, System.EventArgs e)
        {

            int datatype = 4;
            this.formGraphics = this.CreateGraphics();
            if (fType.Equals("Trans"))
            {
                try
                {
                    Stream stream = bc.GetStream();
                    stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                    stream.Flush();
                }
                catch
                {
                }
            }

            if (fType.Equals("Point"))
            {
                datatype = 50;
                try
                {
                    Stream stream = bc.GetStream();
                    stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                    stream.Flush();
                    // The menus are disabled after the write, so if the send throws they stay
                    // enabled.
                    menuThickness.Enabled = false;
                    menuClear.Enabled = false;
                }
                catch
                {
                }
            }
            if (fType.Equals("White"))
            {
                datatype = 10;

                try
                {
                    Stream stream1 = bc.GetStream();
                    stream1.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                    stream1.Flush();
                }
                catch
                {
                }

            } 


            // Receive format for snapshot modes: a four-byte length, that many image bytes, then
            // scrx and scry as four-byte integers. The image comes first, so both sizes stay zero
            // if the length read returns nothing or the length is negative.
            if (fType.Equals("Trans") || fType.Equals("Point"))
            {
                try
                {
                    Stream stream = bc2.GetStream();

                    Int32 leng;
                    byte[] bytes = new byte[4];
                    int byt;
                    byt = stream.Read(bytes, 0, bytes.Length);
                    if (byt > 0)
                    {
                        leng = BitConverter.ToInt32(bytes, 0);
                        if (leng < 0)
                        {
                            throw new IOException("Invalid image length");
                        }

                        byte[] data;
                        using (MemoryStream received = new MemoryStream())
                        {
                            // Reads at most 500 bytes at a time and never more than remaining, so
                            // the size integers that follow the image are not consumed: a length
                            // of 1200 is read as 500, 500 and 200 when each read fills its
                            // request. A read of zero ends the loop early with a shorter image.
                            byte[] chunk = new byte[500];
                            int remaining = leng;
                            while (remaining > 0)
                            {
                                byt = stream.Read(chunk, 0, Math.Min(chunk.Length, remaining));
                                if (byt <= 0)
                                {
                                    break;
                                }

                                received.Write(chunk, 0, byt);
                                remaining = remaining - byt;
                            }
                            data = received.ToArray();
                        }

                        byt = stream.Read(bytes, 0, bytes.Length);

                        // An empty read leaves scrx or scry at its previous value.
                        if (byt > 0)
                            scrx = BitConverter.ToInt32(bytes, 0);

                        byt = stream.Read(bytes, 0, bytes.Length);

                        if (byt > 0)
                            scry = BitConverter.ToInt32(bytes, 0);
                        
                        // If the Bitmap constructor throws on empty or incomplete data, the catch
                        // skips the line that sets shimg. The Bitmap reads ms for as long as it
                        // lives, so ms is rewound and left open.
                        MemoryStream ms = new MemoryStream(data, 0, data.Length);
                        ms.Write(data, 0, data.Length);
                        ms.Position = 0;
                        thmb = new Bitmap(ms);

                        // shimg is set only when the snapshot was decoded.
                        shimg = true;
                    }
                }
                catch
                {
                }
            }
            else
            {
                // Other form types receive only scrx and scry and never show a snapshot, so Paint
                // draws nothing and Clear fills with white.
                try
                {
                    Stream stream = bc2.GetStream();
                    byte[] bytes = new byte[4];
                    int byt;

                    byt = stream.Read(bytes, 0, bytes.Length);

                    if (byt > 0)
                        scrx = BitConverter.ToInt32(bytes, 0);

                    byt = stream.Read(bytes, 0, bytes.Length);

                    if (byt > 0)
                        scry = BitConverter.ToInt32(bytes, 0);

                    shimg = false;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Ends a stroke: clears mclick before the try so moves stop even if the send fails, sends
        /// code 5 alone, and in "Point" mode repaints the snapshot to remove the last dot.
        /// </summary>
        private void MarkerFrm_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            int datatype = 5;
            mclick = false;

            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();

                if (fType.Equals("Point"))
                {
                    this.formGraphics.DrawImage(thmb, this.ClientRectangle, new Rectangle(1, 1, thmb.Width, thmb.Height), GraphicsUnit.Pixel);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Redraws only the snapshot, stretched over the client area; strokes drawn through
        /// formGraphics are not redrawn here.
        /// </summary>
        private void MarkerFrm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (shimg)
            {
                e.Graphics.DrawImage(thmb, this.ClientRectangle, new Rectangle(1, 1, thmb.Width, thmb.Height), GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// Runs on every activation, so ppcx and ppcy follow the current outer Size, not
        /// ClientSize, which the mouse handlers divide by. ppcx takes the height and ppcy the width
        /// because the handlers map the form's vertical axis to the remote x.
        /// </summary>
        private void MarkerFrm_Activated(object sender, System.EventArgs e)
        {
            ppcx = this.Size.Height;
            ppcy = this.Size.Width;
            xfactor = scrx / ppcx;
            yfactor = scry / ppcy;

        }

        /// <summary>
        /// Closing the form raises MarkerFrm_Closing, which sends code 2; menuBack_Click does the
        /// same.
        /// </summary>
        private void menuEnd_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void menuBack_Click(object sender, System.EventArgs e)
        {

            this.Close();
        }

        /// <summary>
        /// Each colour item sets the pen colour, moves the check mark so exactly one colour is
        /// checked, and sends its code alone: 11 to 15 for Red, White, Black, Blue and Yellow in
        /// menu order. The local colour changes even if the send fails.
        /// </summary>
        private void menuRed_Click(object sender, System.EventArgs e)
        {
            myPen.Color = Color.Red;
            menuRed.Checked = true;
            menuWhite.Checked = false;
            menuBlack.Checked = false;
            menuBlue.Checked = false;
            menuYellow.Checked = false;
            int datatype = 11;
            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();
            }
            catch
            {
            }
        }

        private void menuWhite_Click(object sender, System.EventArgs e)
        {
            myPen.Color = Color.White;
            menuRed.Checked = false;
            menuWhite.Checked = true;
            menuBlack.Checked = false;
            menuBlue.Checked = false;
            menuYellow.Checked = false;
            int datatype = 12;
            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();
            }
            catch
            {
            }
        }

        private void menuBlack_Click(object sender, System.EventArgs e)
        {
            myPen.Color = Color.Black;
            menuRed.Checked = false;
            menuWhite.Checked = false;
            menuBlack.Checked = true;
            menuBlue.Checked = false;
            menuYellow.Checked = false;
            int datatype = 13;
            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();
            }
            catch
            {
            }
        }

        private void menuBlue_Click(object sender, System.EventArgs e)
        {
            myPen.Color = Color.Blue;
            menuRed.Checked = false;
            menuWhite.Checked = false;
            menuBlack.Checked = false;
            menuBlue.Checked = true;
            menuYellow.Checked = false;
            int datatype = 14;
            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();
            }
            catch
            {
            }
        }

        private void menuYellow_Click(object sender, System.EventArgs e)
        {
            myPen.Color = Color.Yellow;
            menuRed.Checked = false;
            menuWhite.Checked = false;
            menuBlack.Checked = false;
            menuBlue.Checked = false;
            menuYellow.Checked = true;
            int datatype = 15;
            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Each thickness item sets the pen width, checks only itself and sends 20 plus the width,
        /// from 21 for 1 up to 28 for 8. The width applies to later strokes only, and "Point" mode
        /// resets it to 4 when drawing dots.
        /// </summary>
        private void menuLine1_Click(object sender, System.EventArgs e)
        {
            myPen.Width = 1;
            menuLine1.Checked = true;
            menuLine2.Checked = false;
            menuLine3.Checked = false;
            menuLine4.Checked = false;
            menuLine5.Checked = false;
            menuLine6.Checked = false;
            menuLine7.Checked = false;
            menuLine8.Checked = false;


            int datatype = 21;
            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();
            }
            catch
            {
            }
        }

        private void menuLine2_Click(object sender, System.EventArgs e)
        {
            myPen.Width = 2;
            menuLine1.Checked = false;
            menuLine2.Checked = true;
            menuLine3.Checked = false;
            menuLine4.Checked = false;
            menuLine5.Checked = false;
            menuLine6.Checked = false;
            menuLine7.Checked = false;
            menuLine8.Checked = false;
            int datatype = 22;
            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();
            }
            catch
            {
            }

        }

        private void menuLine3_Click(object sender, System.EventArgs e)
        {
            myPen.Width = 3;
            menuLine1.Checked = false;
            menuLine2.Checked = false;
            menuLine3.Checked = true;
            menuLine4.Checked = false;
            menuLine5.Checked = false;
            menuLine6.Checked = false;
            menuLine7.Checked = false;
            menuLine8.Checked = false;

            int datatype = 23;
            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();
            }
            catch
            {
            }
        }

        private void menuLine4_Click(object sender, System.EventArgs e)
        {
            myPen.Width = 4;
            menuLine1.Checked = false;
            menuLine2.Checked = false;
            menuLine3.Checked = false;
            menuLine4.Checked = true;
            menuLine5.Checked = false;
            menuLine6.Checked = false;
            menuLine7.Checked = false;
            menuLine8.Checked = false;
            int datatype = 24;
            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();
            }
            catch
            {
            }
        }

        private void menuLine5_Click(object sender, System.EventArgs e)
        {
            myPen.Width = 5;
            menuLine1.Checked = false;
            menuLine2.Checked = false;
            menuLine3.Checked = false;
            menuLine4.Checked = false;
            menuLine5.Checked = true;
            menuLine6.Checked = false;
            menuLine7.Checked = false;
            menuLine8.Checked = false;
            int datatype = 25;
            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();
            }
            catch
            {
            }
        }

        private void menuLine6_Click(object sender, System.EventArgs e)
        {
            myPen.Width = 6;
            menuLine1.Checked = false;
            menuLine2.Checked = false;
            menuLine3.Checked = false;
            menuLine4.Checked = false;
            menuLine5.Checked = false;
            menuLine6.Checked = true;
            menuLine7.Checked = false;
            menuLine8.Checked = false;
            int datatype = 26;
            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();
            }
            catch
            {
            }
        }

        private void menuLine7_Click(object sender, System.EventArgs e)
        {
            myPen.Width = 7;
            menuLine1.Checked = false;
            menuLine2.Checked = false;
            menuLine3.Checked = false;
            menuLine4.Checked = false;
            menuLine5.Checked = false;
            menuLine6.Checked = false;
            menuLine7.Checked = true;
            menuLine8.Checked = false;
            int datatype = 27;
            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();
            }
            catch
            {
            }
        }

        private void menuLine8_Click(object sender, System.EventArgs e)
        {
            myPen.Width = 8;
            menuLine1.Checked = false;
            menuLine2.Checked = false;
            menuLine3.Checked = false;
            menuLine4.Checked = false;
            menuLine5.Checked = false;
            menuLine6.Checked = false;
            menuLine7.Checked = false;
            menuLine8.Checked = true;
            int datatype = 28;
            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clear sends code 51 and then clears locally even if the send failed. Trans and Point
        /// restore the snapshot where there is one, and otherwise the board fills with white.
        /// </summary>
        private void menuClear_Click(object sender, EventArgs e)
        {

            int datatype = 51;
            try
            {
                Stream stream = bc.GetStream();
                stream.Write(BitConverter.GetBytes(datatype), 0, BitConverter.GetBytes(datatype).Length);
                stream.Flush();
            }
            catch
            {
            }
            if ((fType.Equals("Trans") || fType.Equals("Point")) && shimg)
            {
                formGraphics.DrawImage(thmb, this.ClientRectangle, new Rectangle(1, 1, thmb.Width, thmb.Height), GraphicsUnit.Pixel);
            }
            else
            {
                formGraphics.Clear(Color.White);
            }
        }
    }
}
