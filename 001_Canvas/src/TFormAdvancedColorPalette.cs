/*
 * A borderless, topmost WinForms dialog that lets the user pick a colour from a gradient image and
 * edit eight palette swatches. Clicking or dragging on picColor, or dragging its marker, moves the
 * marker and samples the image pixel under the marker's centre into picColorCandidate. SetColorBar
 * copies the image column under the marker into picColorBar, and dragging on that bar moves the
 * same marker up and down. Clicking a swatch copies the candidate into it, and picOk hands the
 * swatches and candidate to frmMain before hiding. FitScreenResolution rescales the layout and
 * creates the bar's bitmap and Graphics, which SetColorBar needs before it can draw.
 */
using System;

using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using CanvasTool;

namespace Canvas
{
	public class TFormAdvancedColorPalette : Form
	{
        private PictureBox picAdvancedColorPalette;

        private PictureBox picColor1;

        private PictureBox picColor2;

        private PictureBox picColor3;

        private PictureBox picColor4;

        private PictureBox picColor5;

        private PictureBox picColor6;

        private PictureBox picColor7;

        private PictureBox picColor8;

        private PictureBox picOk;

        private PictureBox picColor;

        private PictureBox picColorCandidate;

        private PictureBox picColorBar;

        private PictureBox picColorPoint;

        private PictureBox picColorBarPoint;

        private TFormMain frmMain;

        private PictureBox picWhite;

        private PictureBox picBlack;

        private Container components;

        /// <summary>
        /// Read by picOk_Click: 1 starts a new page with the candidate colour, 0 stores it as
        /// TFormMain.s_CurColor, and any other value only saves the palette.
        /// </summary>
        public int ColorChooser;

        /// <summary>
        /// Gates MoveColorPoint; set on mouse-down over the marker or over picColor and cleared on
        /// mouse-up, so mouse moves with no button pressed do nothing.
        /// </summary>
        private bool IsDragColorPoint;

        /// <summary>
        /// Where the cursor was inside the marker at mouse-down, so a drag keeps that grab point
        /// under the cursor.
        /// </summary>
        private int ColorPointMouseDownX;

        private int ColorPointMouseDownY;

        private bool IsDragColorBarPoint;

        private int ColorBarPointMouseDownY;

        /// <summary>
        /// Off-screen strip that SetColorBar redraws and shows in picColorBar; replaced with a new
        /// one whenever FitScreenResolution runs past its early return.
        /// </summary>
        private Bitmap ColorBarBitmap;

        private Graphics ColorBarGraphics;

        /// <summary>
        /// Reused list that GetColorPalette clears and refills on every call.
        /// </summary>
        private ArrayList ColorPalette;

        /// <summary>
        /// Gives picColor's marker picColor as its parent, so its Left and Top are picColor client
        /// coordinates, the same coordinates later used to read image pixels. If any step throws,
        /// the finally block disposes the half-built form.
        /// </summary>
        public TFormAdvancedColorPalette(TFormMain MainThis)
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                this.frmMain = MainThis;
                this.picColorPoint.Parent = this.picColor;
                this.picColorPoint.Top = 20;
                this.picColorPoint.Left = 20;
                this.picColorBarPoint.Parent = this.picColorBar;
                this.picColorBarPoint.Top = 25;
                this.picColorBarPoint.Left = 2;
                this.ColorPalette = new ArrayList();
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Only runs the designer setup, and leaves frmMain, ColorPalette and the marker parenting
        /// unset.
        /// </summary>
        public TFormAdvancedColorPalette()
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                initialized = true;
            }
            finally
            {
                if (!initialized)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Called only from Dispose(true).
        /// </summary>
        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        /// <summary>
        /// Base layout for a 433x600 client area. The swatches form two rows of four, with
        /// odd-numbered ones at y=352 and even-numbered ones at y=430. FitScreenResolution rescales
        /// these same numbers.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TFormAdvancedColorPalette));
            this.picAdvancedColorPalette = new PictureBox();
            this.picColor1 = new PictureBox();
            this.picColor2 = new PictureBox();
            this.picColor3 = new PictureBox();
            this.picColor4 = new PictureBox();
            this.picColor5 = new PictureBox();
            this.picColor6 = new PictureBox();
            this.picColor7 = new PictureBox();
            this.picColor8 = new PictureBox();
            this.picOk = new PictureBox();
            this.picColor = new PictureBox();
            this.picColorCandidate = new PictureBox();
            this.picColorBar = new PictureBox();
            this.picColorPoint = new PictureBox();
            this.picColorBarPoint = new PictureBox();
            this.picWhite = new PictureBox();
            this.picBlack = new PictureBox();
            ((ISupportInitialize)this.picAdvancedColorPalette).BeginInit();
            ((ISupportInitialize)this.picColor1).BeginInit();
            ((ISupportInitialize)this.picColor2).BeginInit();
            ((ISupportInitialize)this.picColor3).BeginInit();
            ((ISupportInitialize)this.picColor4).BeginInit();
            ((ISupportInitialize)this.picColor5).BeginInit();
            ((ISupportInitialize)this.picColor6).BeginInit();
            ((ISupportInitialize)this.picColor7).BeginInit();
            ((ISupportInitialize)this.picColor8).BeginInit();
            ((ISupportInitialize)this.picOk).BeginInit();
            ((ISupportInitialize)this.picColor).BeginInit();
            ((ISupportInitialize)this.picColorCandidate).BeginInit();
            ((ISupportInitialize)this.picColorBar).BeginInit();
            ((ISupportInitialize)this.picColorPoint).BeginInit();
            ((ISupportInitialize)this.picColorBarPoint).BeginInit();
            ((ISupportInitialize)this.picWhite).BeginInit();
            ((ISupportInitialize)this.picBlack).BeginInit();
            base.SuspendLayout();
            this.picAdvancedColorPalette.ErrorImage = ((Image)resources.GetObject("picAdvancedColorPalette.ErrorImage"));
            this.picAdvancedColorPalette.Image = ((Image)resources.GetObject("picAdvancedColorPalette.Image"));
            this.picAdvancedColorPalette.Location = new Point(0, 0);
            this.picAdvancedColorPalette.Name = "picAdvancedColorPalette";
            this.picAdvancedColorPalette.Size = new Size(433, 600);
            this.picAdvancedColorPalette.TabIndex = 0;
            this.picAdvancedColorPalette.TabStop = false;
            this.picColor1.BackColor = Color.Red;
            this.picColor1.Location = new Point(74, 352);
            this.picColor1.Name = "picColor1";
            this.picColor1.Size = new Size(50, 50);
            this.picColor1.TabIndex = 1;
            this.picColor1.TabStop = false;
            this.picColor1.Click += new EventHandler(this.picColor1_Click);
            this.picColor2.BackColor = Color.FromArgb(128, 64, 0);
            this.picColor2.Location = new Point(74, 430);
            this.picColor2.Name = "picColor2";
            this.picColor2.Size = new Size(50, 50);
            this.picColor2.TabIndex = 2;
            this.picColor2.TabStop = false;
            this.picColor2.Click += new EventHandler(this.picColor2_Click);
            this.picColor3.BackColor = Color.Yellow;
            this.picColor3.Location = new Point(153, 352);
            this.picColor3.Name = "picColor3";
            this.picColor3.Size = new Size(50, 50);
            this.picColor3.TabIndex = 3;
            this.picColor3.TabStop = false;
            this.picColor3.Click += new EventHandler(this.picColor3_Click);
            this.picColor4.BackColor = Color.Green;
            this.picColor4.Location = new Point(153, 430);
            this.picColor4.Name = "picColor4";
            this.picColor4.Size = new Size(50, 50);
            this.picColor4.TabIndex = 4;
            this.picColor4.TabStop = false;
            this.picColor4.Click += new EventHandler(this.picColor4_Click);
            this.picColor5.BackColor = Color.FromArgb(0, 128, 255);
            this.picColor5.Location = new Point(230, 352);
            this.picColor5.Name = "picColor5";
            this.picColor5.Size = new Size(50, 50);
            this.picColor5.TabIndex = 5;
            this.picColor5.TabStop = false;
            this.picColor5.Click += new EventHandler(this.picColor5_Click);
            this.picColor6.BackColor = Color.Olive;
            this.picColor6.Location = new Point(230, 430);
            this.picColor6.Name = "picColor6";
            this.picColor6.Size = new Size(50, 50);
            this.picColor6.TabIndex = 6;
            this.picColor6.TabStop = false;
            this.picColor6.Click += new EventHandler(this.picColor6_Click);
            this.picColor7.BackColor = Color.FromArgb(128, 128, 255);
            this.picColor7.Location = new Point(308, 352);
            this.picColor7.Name = "picColor7";
            this.picColor7.Size = new Size(50, 50);
            this.picColor7.TabIndex = 7;
            this.picColor7.TabStop = false;
            this.picColor7.Click += new EventHandler(this.picColor7_Click);
            this.picColor8.BackColor = Color.White;
            this.picColor8.Location = new Point(308, 430);
            this.picColor8.Name = "picColor8";
            this.picColor8.Size = new Size(50, 50);
            this.picColor8.TabIndex = 8;
            this.picColor8.TabStop = false;
            this.picColor8.Click += new EventHandler(this.picColor8_Click);
            this.picOk.ErrorImage = ((Image)resources.GetObject("picOk.ErrorImage"));
            this.picOk.Image = ((Image)resources.GetObject("picOk.Image"));
            this.picOk.Location = new Point(170, 505);
            this.picOk.Name = "picOk";
            this.picOk.Size = new Size(93, 61);
            this.picOk.TabIndex = 9;
            this.picOk.TabStop = false;
            this.picOk.Click += new EventHandler(this.picOk_Click);
            this.picColor.ErrorImage = ((Image)resources.GetObject("picColor.ErrorImage"));
            this.picColor.Image = ((Image)resources.GetObject("picColor.Image"));
            this.picColor.Location = new Point(69, 113);
            this.picColor.Name = "picColor";
            this.picColor.Size = new Size(252, 201);
            this.picColor.TabIndex = 10;
            this.picColor.TabStop = false;
            this.picColor.MouseMove += new MouseEventHandler(this.picColor_MouseMove);
            this.picColor.MouseDown += new MouseEventHandler(this.picColor_MouseDown);
            this.picColor.MouseUp += new MouseEventHandler(this.picColor_MouseUp);
            this.picColorCandidate.Location = new Point(171, 48);
            this.picColorCandidate.Name = "picColorCandidate";
            this.picColorCandidate.Size = new Size(91, 37);
            this.picColorCandidate.TabIndex = 11;
            this.picColorCandidate.TabStop = false;
            this.picColorBar.Location = new Point(340, 113);
            this.picColorBar.Name = "picColorBar";
            this.picColorBar.Size = new Size(19, 201);
            this.picColorBar.TabIndex = 12;
            this.picColorBar.TabStop = false;
            this.picColorBar.MouseMove += new MouseEventHandler(this.picColorBar_MouseMove);
            this.picColorBar.MouseDown += new MouseEventHandler(this.picColorBar_MouseDown);
            this.picColorBar.MouseUp += new MouseEventHandler(this.picColorBar_MouseUp);
            this.picColorPoint.BackColor = Color.Transparent;
            this.picColorPoint.ErrorImage = ((Image)resources.GetObject("picColorPoint.ErrorImage"));
            this.picColorPoint.Image = ((Image)resources.GetObject("picColorPoint.Image"));
            this.picColorPoint.Location = new Point(98, 151);
            this.picColorPoint.Name = "picColorPoint";
            this.picColorPoint.Size = new Size(26, 27);
            this.picColorPoint.TabIndex = 13;
            this.picColorPoint.TabStop = false;
            this.picColorPoint.MouseMove += new MouseEventHandler(this.picColorPoint_MouseMove);
            this.picColorPoint.MouseDown += new MouseEventHandler(this.picColorPoint_MouseDown);
            this.picColorPoint.MouseUp += new MouseEventHandler(this.picColorPoint_MouseUp);
            this.picColorBarPoint.BackColor = Color.Transparent;
            this.picColorBarPoint.ErrorImage = ((Image)resources.GetObject("picColorBarPoint.ErrorImage"));
            this.picColorBarPoint.Image = ((Image)resources.GetObject("picColorBarPoint.Image"));
            this.picColorBarPoint.Location = new Point(342, 130);
            this.picColorBarPoint.Name = "picColorBarPoint";
            this.picColorBarPoint.Size = new Size(16, 16);
            this.picColorBarPoint.TabIndex = 14;
            this.picColorBarPoint.TabStop = false;
            this.picColorBarPoint.MouseMove += new MouseEventHandler(this.picColorBarPoint_MouseMove);
            this.picColorBarPoint.MouseDown += new MouseEventHandler(this.picColorBarPoint_MouseDown);
            this.picColorBarPoint.MouseUp += new MouseEventHandler(this.picColorBarPoint_MouseUp);
            this.picWhite.BackColor = Color.White;
            this.picWhite.Location = new Point(72, 48);
            this.picWhite.Name = "picWhite";
            this.picWhite.Size = new Size(91, 37);
            this.picWhite.TabIndex = 15;
            this.picWhite.TabStop = false;
            this.picWhite.Click += new EventHandler(this.picWhite_Click);
            this.picBlack.BackColor = Color.Black;
            this.picBlack.Location = new Point(269, 48);
            this.picBlack.Name = "picBlack";
            this.picBlack.Size = new Size(91, 37);
            this.picBlack.TabIndex = 16;
            this.picBlack.TabStop = false;
            this.picBlack.Click += new EventHandler(this.picBlack_Click);
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(433, 600);
            base.Controls.Add(this.picBlack);
            base.Controls.Add(this.picWhite);
            base.Controls.Add(this.picColorBarPoint);
            base.Controls.Add(this.picColorPoint);
            base.Controls.Add(this.picColorBar);
            base.Controls.Add(this.picColorCandidate);
            base.Controls.Add(this.picColor);
            base.Controls.Add(this.picOk);
            base.Controls.Add(this.picColor8);
            base.Controls.Add(this.picColor7);
            base.Controls.Add(this.picColor6);
            base.Controls.Add(this.picColor5);
            base.Controls.Add(this.picColor4);
            base.Controls.Add(this.picColor3);
            base.Controls.Add(this.picColor2);
            base.Controls.Add(this.picColor1);
            base.Controls.Add(this.picAdvancedColorPalette);
            base.FormBorderStyle = FormBorderStyle.None;
            base.Name = "TFormAdvancedColorPalette";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "TFormAdvancedColorPalette";
            base.TopMost = true;
            base.Load += new EventHandler(this.TFormAdvancedColorPalette_Load);
            base.VisibleChanged += new EventHandler(this.TFormAdvancedColorPalette_VisibleChanged);
            base.FormClosing += new FormClosingEventHandler(this.TFormAdvancedColorPalette_FormClosing);
            ((ISupportInitialize)this.picAdvancedColorPalette).EndInit();
            ((ISupportInitialize)this.picColor1).EndInit();
            ((ISupportInitialize)this.picColor2).EndInit();
            ((ISupportInitialize)this.picColor3).EndInit();
            ((ISupportInitialize)this.picColor4).EndInit();
            ((ISupportInitialize)this.picColor5).EndInit();
            ((ISupportInitialize)this.picColor6).EndInit();
            ((ISupportInitialize)this.picColor7).EndInit();
            ((ISupportInitialize)this.picColor8).EndInit();
            ((ISupportInitialize)this.picOk).EndInit();
            ((ISupportInitialize)this.picColor).EndInit();
            ((ISupportInitialize)this.picColorCandidate).EndInit();
            ((ISupportInitialize)this.picColorBar).EndInit();
            ((ISupportInitialize)this.picColorPoint).EndInit();
            ((ISupportInitialize)this.picColorBarPoint).EndInit();
            ((ISupportInitialize)this.picWhite).EndInit();
            ((ISupportInitialize)this.picBlack).EndInit();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Scales the base layout against a 1280x800 reference and truncates each result to int.
        /// For example, with a 1920x1080 screen, xScale is 1.5 and yScale is 1.35, so picColor's
        /// 252x201 becomes 378x271. It returns early when Module1.bl and Module1.bk already equal
        /// frmMain's ScreenWidth and ScreenHeight, so nothing is rebuilt when the size is
        /// unchanged.
        /// </summary>
        public void FitScreenResolution()
        {
            if (Module1.bl == this.frmMain.ScreenWidth && Module1.bk == this.frmMain.ScreenHeight)
            {
                return;
            }
            Module1.bl = this.frmMain.ScreenWidth;
            Module1.bk = this.frmMain.ScreenHeight;
            double xScale = Module1.bl / 1280.0;
            double yScale = Module1.bk / 800.0;
            this.frmMain.ChangePicSize(this.picAdvancedColorPalette, (int)(433.0 * xScale), (int)(600.0 * yScale));
            this.frmMain.ChangePicSize(this.picColor, (int)(252.0 * xScale), (int)(201.0 * yScale));
            this.frmMain.ChangePicSize(this.picOk, (int)(93.0 * xScale), (int)(61.0 * yScale));
            this.frmMain.ChangePicSize(this.picColorPoint, (int)(26.0 * xScale), (int)(27.0 * yScale));
            this.frmMain.ChangePicSize(this.picColorBarPoint, (int)(16.0 * xScale), (int)(16.0 * yScale));
            this.picWhite.Width = (int)(91.0 * xScale);
            this.picColorCandidate.Width = (int)(91.0 * xScale);
            this.picBlack.Width = (int)(91.0 * xScale);
            this.picColorBar.Width = (int)(19.0 * xScale);
            this.picWhite.Height = (int)(37.0 * yScale);
            this.picColorCandidate.Height = (int)(37.0 * yScale);
            this.picBlack.Height = (int)(37.0 * yScale);
            // The bar gets picColor's height and, below, its Top. This keeps each row of the bar
            // level with the same row of the image, which SetColorBar and the marker syncing
            // depend on.
            this.picColorBar.Height = this.picColor.Height;
            int swatchWidth = (int)(50.0 * xScale);
            int swatchHeight = (int)(50.0 * yScale);
            this.picColor1.Width = swatchWidth;
            this.picColor2.Width = swatchWidth;
            this.picColor3.Width = swatchWidth;
            this.picColor4.Width = swatchWidth;
            this.picColor5.Width = swatchWidth;
            this.picColor6.Width = swatchWidth;
            this.picColor7.Width = swatchWidth;
            this.picColor8.Width = swatchWidth;
            this.picColor1.Height = swatchHeight;
            this.picColor2.Height = swatchHeight;
            this.picColor3.Height = swatchHeight;
            this.picColor4.Height = swatchHeight;
            this.picColor5.Height = swatchHeight;
            this.picColor6.Height = swatchHeight;
            this.picColor7.Height = swatchHeight;
            this.picColor8.Height = swatchHeight;
            this.picWhite.Left = (int)(72.0 * xScale);
            this.picColorCandidate.Left = (int)(171.0 * xScale);
            this.picBlack.Left = (int)(269.0 * xScale);
            this.picColor.Left = (int)(69.0 * xScale);
            this.picColorBar.Left = (int)(340.0 * xScale);
            this.picOk.Left = (int)(170.0 * xScale);
            this.picColor1.Left = (int)(74.0 * xScale);
            this.picColor2.Left = (int)(74.0 * xScale);
            this.picColor3.Left = (int)(153.0 * xScale);
            this.picColor4.Left = (int)(153.0 * xScale);
            this.picColor5.Left = (int)(230.0 * xScale);
            this.picColor6.Left = (int)(230.0 * xScale);
            this.picColor7.Left = (int)(308.0 * xScale);
            this.picColor8.Left = (int)(308.0 * xScale);
            this.picWhite.Top = (int)(48.0 * yScale);
            this.picColorCandidate.Top = (int)(48.0 * yScale);
            this.picBlack.Top = (int)(48.0 * yScale);
            this.picColor.Top = (int)(113.0 * yScale);
            this.picColorBar.Top = this.picColor.Top;
            this.picOk.Top = (int)(505.0 * yScale);
            this.picColor1.Top = (int)(352.0 * yScale);
            this.picColor2.Top = (int)(430.0 * yScale);
            this.picColor3.Top = (int)(352.0 * yScale);
            this.picColor4.Top = (int)(430.0 * yScale);
            this.picColor5.Top = (int)(352.0 * yScale);
            this.picColor6.Top = (int)(430.0 * yScale);
            this.picColor7.Top = (int)(352.0 * yScale);
            this.picColor8.Top = (int)(430.0 * yScale);
            // The form is sized to the background picture's extent and not to the scaled
            // ClientSize.
            this.Width = this.picAdvancedColorPalette.Right - 1;
            this.Height = this.picAdvancedColorPalette.Bottom;
            // Centres the form vertically in the band from y = frmMain.Height down to y =
            // Module1.bk, and centres it horizontally across Module1.bl.
            this.Top = this.frmMain.Height + (Module1.bk - this.frmMain.Height) / 2 - this.Height / 2;
            this.Left = Module1.bl / 2 - this.Width / 2;
            // The old Graphics is disposed before a new one is built for the resized bitmap.
            if (this.ColorBarGraphics != null)
            {
                this.ColorBarGraphics.Dispose();
            }
            this.ColorBarBitmap = new Bitmap(this.picColorBar.Width, this.picColorBar.Height);
            this.ColorBarGraphics = Graphics.FromImage(this.ColorBarBitmap);
            this.SetColorBar();
            // Refreshes the candidate from the pixel under the marker's centre, using picColor
            // client coordinates as image pixel coordinates.
            Color pixel = ((Bitmap)this.picColor.Image).GetPixel(this.picColorPoint.Left + this.picColorPoint.Width / 2, this.picColorPoint.Top + this.picColorPoint.Height / 2);
            this.picColorCandidate.BackColor = pixel;
        }

        /// <summary>
        /// Colours come out in control order picColor1 to picColor8, alternating top row and bottom
        /// row by column. The same list instance is returned each time, so the next call clears and
        /// refills it for any caller still holding it.
        /// </summary>
        private ArrayList GetColorPalette()
        {
            this.ColorPalette.Clear();
            this.ColorPalette.Add(this.picColor1.BackColor);
            this.ColorPalette.Add(this.picColor2.BackColor);
            this.ColorPalette.Add(this.picColor3.BackColor);
            this.ColorPalette.Add(this.picColor4.BackColor);
            this.ColorPalette.Add(this.picColor5.BackColor);
            this.ColorPalette.Add(this.picColor6.BackColor);
            this.ColorPalette.Add(this.picColor7.BackColor);
            this.ColorPalette.Add(this.picColor8.BackColor);
            return this.ColorPalette;
        }

        /// <summary>
        /// Clamps the marker inside picColor on each axis. For example, with picColor 252 wide and
        /// the marker 26 wide, Left stays in 0..226, so a PosX of 240 becomes 226 and -5 becomes 0.
        /// It then redraws the bar for the new column, aligns the bar marker and resamples the
        /// candidate.
        /// </summary>
        private void MoveColorPoint(int PosX, int PosY)
        {
            if (this.IsDragColorPoint)
            {
                if (PosX > this.picColor.Width - this.picColorPoint.Width)
                {
                    this.picColorPoint.Left = this.picColor.Width - this.picColorPoint.Width;
                }
                else
                {
                    if (PosX < 0)
                    {
                        this.picColorPoint.Left = 0;
                    }
                    else
                    {
                        this.picColorPoint.Left = PosX;
                    }
                }
                if (PosY > this.picColor.Height - this.picColorPoint.Height)
                {
                    this.picColorPoint.Top = this.picColor.Height - this.picColorPoint.Height;
                }
                else
                {
                    if (PosY < 0)
                    {
                        this.picColorPoint.Top = 0;
                    }
                    else
                    {
                        this.picColorPoint.Top = PosY;
                    }
                }
                this.SetColorBar();
                // Puts the bar marker's centre level with the colour marker's centre; with heights
                // 27 and 16 that is Top + 13 - 8, i.e. Top + 5.
                this.picColorBarPoint.Top = this.picColorPoint.Top + this.picColorPoint.Height / 2 - this.picColorBarPoint.Height / 2;
                Color pixel = ((Bitmap)this.picColor.Image).GetPixel(this.picColorPoint.Left + this.picColorPoint.Width / 2, this.picColorPoint.Top + this.picColorPoint.Height / 2);
                this.picColorCandidate.BackColor = pixel;
            }
        }

        /// <summary>
        /// Moves the colour marker only vertically, using the same clamp as MoveColorPoint. The
        /// column does not change, so the bar image is not redrawn.
        /// </summary>
        private void MoveColorBarPoint(int PosY)
        {
            if (this.IsDragColorBarPoint)
            {
                if (PosY > this.picColor.Height - this.picColorPoint.Height)
                {
                    this.picColorPoint.Top = this.picColor.Height - this.picColorPoint.Height;
                }
                else
                {
                    if (PosY < 0)
                    {
                        this.picColorPoint.Top = 0;
                    }
                    else
                    {
                        this.picColorPoint.Top = PosY;
                    }
                }
                this.picColorBarPoint.Top = this.picColorPoint.Top + this.picColorPoint.Height / 2 - this.picColorBarPoint.Height / 2;
                Color pixel = ((Bitmap)this.picColor.Image).GetPixel(this.picColorPoint.Left + this.picColorPoint.Width / 2, this.picColorPoint.Top + this.picColorPoint.Height / 2);
                this.picColorCandidate.BackColor = pixel;
            }
        }

        /// <summary>
        /// Takes a strip one pixel wide at the marker's centre x, running from row 0 for the bar's
        /// height. It stretches that strip to the bar's width, so each bar row shows the image row
        /// at the same y.
        /// </summary>
        private void SetColorBar()
        {
            Rectangle sourceRect = new Rectangle(this.picColorPoint.Left + this.picColorPoint.Width / 2, 0, 1, this.picColorBar.Height);
            Rectangle destRect = new Rectangle(0, 0, this.picColorBar.Width, this.picColorBar.Height);
            this.ColorBarGraphics.DrawImage(this.picColor.Image, destRect, sourceRect, GraphicsUnit.Pixel);
            this.picColorBar.Image = this.ColorBarBitmap;
        }

        private void TFormAdvancedColorPalette_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Fires on both show and hide; the guard inside FitScreenResolution skips the work unless
        /// the screen size has changed.
        /// </summary>
        private void TFormAdvancedColorPalette_VisibleChanged(object sender, EventArgs e)
        {
            this.FitScreenResolution();
        }

        /// <summary>
        /// White and black only set the candidate; they do not touch any swatch.
        /// </summary>
        private void picWhite_Click(object sender, EventArgs e)
        {
            this.picColorCandidate.BackColor = this.picWhite.BackColor;
        }

        private void picBlack_Click(object sender, EventArgs e)
        {
            this.picColorCandidate.BackColor = this.picBlack.BackColor;
        }

        /// <summary>
        /// Each swatch click overwrites that swatch with the current candidate; the eight handlers
        /// differ only in which swatch they write.
        /// </summary>
        private void picColor1_Click(object sender, EventArgs e)
        {
            this.picColor1.BackColor = this.picColorCandidate.BackColor;
        }

        private void picColor2_Click(object sender, EventArgs e)
        {
            this.picColor2.BackColor = this.picColorCandidate.BackColor;
        }

        private void picColor3_Click(object sender, EventArgs e)
        {
            this.picColor3.BackColor = this.picColorCandidate.BackColor;
        }

        private void picColor4_Click(object sender, EventArgs e)
        {
            this.picColor4.BackColor = this.picColorCandidate.BackColor;
        }

        private void picColor5_Click(object sender, EventArgs e)
        {
            this.picColor5.BackColor = this.picColorCandidate.BackColor;
        }

        private void picColor6_Click(object sender, EventArgs e)
        {
            this.picColor6.BackColor = this.picColorCandidate.BackColor;
        }

        private void picColor7_Click(object sender, EventArgs e)
        {
            this.picColor7.BackColor = this.picColorCandidate.BackColor;
        }

        private void picColor8_Click(object sender, EventArgs e)
        {
            this.picColor8.BackColor = this.picColorCandidate.BackColor;
        }

        private void picOk_Click(object sender, EventArgs e)
        {
            // The palette is pushed to the default palette form before the ColorChooser branch, so
            // it is saved whichever branch runs.
            this.frmMain.frmDefaultColorPalette.SetColorPalette(this.GetColorPalette());
            if (this.ColorChooser == 1)
            {
                this.frmMain.frmNewPage.NewPage(this.picColorCandidate.BackColor);
            }
            else
            {
                if (this.ColorChooser == 0)
                {
                    Color backColor = this.picColorCandidate.BackColor;
                    // Packs the colour with red in the low byte. For example, R=255, G=128, B=0
                    // gives 0x000080FF.
                    TFormMain.s_CurColor = (uint)(backColor.R | backColor.G << 8 | backColor.B << 16);
                }
            }
            // The form is hidden rather than closed, so the instance and its swatches persist for
            // the next showing. TFormPaint.frmPaintDc.IsBlocked is then cleared.
            base.Hide();
            TFormPaint.frmPaintDc.IsBlocked = false;
        }

        private void picColorPoint_MouseDown(object sender, MouseEventArgs e)
        {
            this.IsDragColorPoint = true;
            this.ColorPointMouseDownX = e.X;
            this.ColorPointMouseDownY = e.Y;
        }

        private void picColorPoint_MouseMove(object sender, MouseEventArgs e)
        {
            // e is relative to the marker, which itself moves. Adding the offset from the grab
            // point keeps that point under the cursor: grabbed at (10,10) with Left 50, a move to
            // e.X 14 gives Left 54.
            this.MoveColorPoint(this.picColorPoint.Left + e.X - this.ColorPointMouseDownX, this.picColorPoint.Top + e.Y - this.ColorPointMouseDownY);
        }

        private void picColorPoint_MouseUp(object sender, MouseEventArgs e)
        {
            this.IsDragColorPoint = false;
        }

        private void picColorBarPoint_MouseDown(object sender, MouseEventArgs e)
        {
            this.IsDragColorBarPoint = true;
            this.ColorBarPointMouseDownY = e.Y;
        }

        private void picColorBarPoint_MouseMove(object sender, MouseEventArgs e)
        {
            // Works from picColorPoint.Top, because the bar marker's Top always follows it at a
            // fixed offset.
            this.MoveColorBarPoint(this.picColorPoint.Top + e.Y - this.ColorBarPointMouseDownY);
        }

        private void picColorBarPoint_MouseUp(object sender, MouseEventArgs e)
        {
            this.IsDragColorBarPoint = false;
        }

        private void TFormAdvancedColorPalette_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close also closes the main form.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                this.frmMain.Close();
            }
        }

        private void picColor_MouseDown(object sender, MouseEventArgs e)
        {
            // The flag must be set first, because MoveColorPoint ignores calls while it is false.
            this.IsDragColorPoint = true;
            // Subtracting half the marker size centres the marker on the clicked pixel.
            this.MoveColorPoint(e.X - this.picColorPoint.Width / 2, e.Y - this.picColorPoint.Height / 2);
        }

        private void picColor_MouseMove(object sender, MouseEventArgs e)
        {
            this.MoveColorPoint(e.X - this.picColorPoint.Width / 2, e.Y - this.picColorPoint.Height / 2);
        }

        private void picColor_MouseUp(object sender, MouseEventArgs e)
        {
            this.IsDragColorPoint = false;
        }

        private void picColorBar_MouseDown(object sender, MouseEventArgs e)
        {
            this.IsDragColorBarPoint = true;
            // Subtracts half of the colour marker's height, not the bar marker's, so the colour
            // marker's centre lands on the clicked row.
            this.MoveColorBarPoint(e.Y - this.picColorPoint.Height / 2);
        }

        private void picColorBar_MouseMove(object sender, MouseEventArgs e)
        {
            this.MoveColorBarPoint(e.Y - this.picColorPoint.Height / 2);
        }

        private void picColorBar_MouseUp(object sender, MouseEventArgs e)
        {
            this.IsDragColorBarPoint = false;
        }

        /// <summary>
        /// On disposing, base.Dispose(true) runs in the finally block even if disposing the
        /// components throws. The return keeps base.Dispose(false) from also running.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }
    }
}
