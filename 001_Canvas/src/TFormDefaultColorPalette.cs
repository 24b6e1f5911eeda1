/*
 * A borderless, always-on-top strip of colour buttons sits on the right edge of the screen and
 * sets the main form's current drawing colour. Each of the eight swatches writes its BackColor
 * into TFormMain.s_CurColor, and SetColorPalette can replace the swatch colours from a list. Other
 * buttons open the advanced palette, toggle the paint surface's opacity, or hide the strip. While
 * TFormPaint.frmPaintDc.IsBlocked is set, every click handler does nothing, and choosing a colour
 * in eraser mode first returns the tool form to draw mode. On every visibility change, the layout
 * is rescaled from its 1280×800 design size to the main form's screen size.
 */
namespace Canvas
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using CanvasTool;
    
    public class TFormDefaultColorPalette : Form
    {
        private PictureBox picDefaultColorPalette;
        private PictureBox picColor1;
        private PictureBox picColor2;
        private PictureBox picColor3;
        private PictureBox picColor4;
        private PictureBox picColor5;
        private PictureBox picColor6;
        private PictureBox picColor7;
        private PictureBox picColor8;
        /// <summary>
        /// The main form supplies the screen size, ChangePicSize, frmTool, frmPaint and
        /// frmAdvancedColorPalette. Only the constructor that takes it sets this field; after the
        /// parameterless constructor it stays null.
        /// </summary>
        private TFormMain frmMain;
        private PictureBox picColorCustom;
        private PictureBox picColorTrans;
        private PictureBox picClose;
        private Container components;

        /// <summary>
        /// If InitializeComponent throws, the flag stays false, so the finally block disposes the
        /// half-built form before the exception propagates.
        /// </summary>
        public TFormDefaultColorPalette(TFormMain MainThis)
        {
            bool initialized = false;
            try
            {
                this.InitializeComponent();
                this.frmMain = MainThis;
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
        /// Builds the same form but leaves frmMain null, so the handlers and FitScreenResolution
        /// that reach through it need the other constructor.
        /// </summary>
        public TFormDefaultColorPalette()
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
        /// Called only from Dispose(true), and it skips the call when no component container
        /// exists.
        /// </summary>
        private void DisposeComponents()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }

        /// <summary>
        /// Lays out the design-size form that FitScreenResolution later scales. The 91×800
        /// background sits at the origin, and every button is 37×37 at x=25, with tops at 23
        /// (custom), 89 to 549 for the swatches, 614 (trans) and 681 (close). The background is
        /// added last, so it sits lowest in the z-order, behind the buttons. The start position
        /// x=1189 is 1280−91, which puts the strip's right edge at the design screen width.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(TFormDefaultColorPalette));
            this.picDefaultColorPalette = new PictureBox();
            this.picColor1 = new PictureBox();
            this.picColor2 = new PictureBox();
            this.picColor3 = new PictureBox();
            this.picColor4 = new PictureBox();
            this.picColor5 = new PictureBox();
            this.picColor6 = new PictureBox();
            this.picColor7 = new PictureBox();
            this.picColor8 = new PictureBox();
            this.picColorCustom = new PictureBox();
            this.picColorTrans = new PictureBox();
            this.picClose = new PictureBox();
            ((ISupportInitialize) this.picDefaultColorPalette).BeginInit();
            ((ISupportInitialize) this.picColor1).BeginInit();
            ((ISupportInitialize) this.picColor2).BeginInit();
            ((ISupportInitialize) this.picColor3).BeginInit();
            ((ISupportInitialize) this.picColor4).BeginInit();
            ((ISupportInitialize) this.picColor5).BeginInit();
            ((ISupportInitialize) this.picColor6).BeginInit();
            ((ISupportInitialize) this.picColor7).BeginInit();
            ((ISupportInitialize) this.picColor8).BeginInit();
            ((ISupportInitialize) this.picColorCustom).BeginInit();
            ((ISupportInitialize) this.picColorTrans).BeginInit();
            ((ISupportInitialize) this.picClose).BeginInit();
            base.SuspendLayout();
            this.picDefaultColorPalette.ErrorImage = (Image) manager.GetObject("picDefaultColorPalette.ErrorImage");
            this.picDefaultColorPalette.Image = (Image) manager.GetObject("picDefaultColorPalette.Image");
            this.picDefaultColorPalette.Location = new Point(0, 0);
            this.picDefaultColorPalette.Name = "picDefaultColorPalette";
            this.picDefaultColorPalette.Size = new Size(91, 800);
            this.picDefaultColorPalette.TabIndex = 0;
            this.picDefaultColorPalette.TabStop = false;
            this.picColor1.BackColor = Color.Red;
            this.picColor1.Location = new Point(25, 89);
            this.picColor1.Name = "picColor1";
            this.picColor1.Size = new Size(37, 37);
            this.picColor1.TabIndex = 1;
            this.picColor1.TabStop = false;
            this.picColor1.Click += new EventHandler(this.picColor1_Click);
            this.picColor2.BackColor = Color.FromArgb(128, 64, 0);
            this.picColor2.Location = new Point(25, 154);
            this.picColor2.Name = "picColor2";
            this.picColor2.Size = new Size(37, 37);
            this.picColor2.TabIndex = 2;
            this.picColor2.TabStop = false;
            this.picColor2.Click += new EventHandler(this.picColor2_Click);
            this.picColor3.BackColor = Color.Yellow;
            this.picColor3.Location = new Point(25, 220);
            this.picColor3.Name = "picColor3";
            this.picColor3.Size = new Size(37, 37);
            this.picColor3.TabIndex = 3;
            this.picColor3.TabStop = false;
            this.picColor3.Click += new EventHandler(this.picColor3_Click);
            this.picColor4.BackColor = Color.Green;
            this.picColor4.Location = new Point(25, 286);
            this.picColor4.Name = "picColor4";
            this.picColor4.Size = new Size(37, 37);
            this.picColor4.TabIndex = 4;
            this.picColor4.TabStop = false;
            this.picColor4.Click += new EventHandler(this.picColor4_Click);
            this.picColor5.BackColor = Color.FromArgb(0, 128, 255);
            this.picColor5.Location = new Point(25, 351);
            this.picColor5.Name = "picColor5";
            this.picColor5.Size = new Size(37, 37);
            this.picColor5.TabIndex = 5;
            this.picColor5.TabStop = false;
            this.picColor5.Click += new EventHandler(this.picColor5_Click);
            this.picColor6.BackColor = Color.Olive;
            this.picColor6.Location = new Point(25, 417);
            this.picColor6.Name = "picColor6";
            this.picColor6.Size = new Size(37, 37);
            this.picColor6.TabIndex = 6;
            this.picColor6.TabStop = false;
            this.picColor6.Click += new EventHandler(this.picColor6_Click);
            this.picColor7.BackColor = Color.FromArgb(128, 128, 255);
            this.picColor7.Location = new Point(25, 483);
            this.picColor7.Name = "picColor7";
            this.picColor7.Size = new Size(37, 37);
            this.picColor7.TabIndex = 7;
            this.picColor7.TabStop = false;
            this.picColor7.Click += new EventHandler(this.picColor7_Click);
            this.picColor8.BackColor = Color.White;
            this.picColor8.Location = new Point(25, 549);
            this.picColor8.Name = "picColor8";
            this.picColor8.Size = new Size(37, 37);
            this.picColor8.TabIndex = 8;
            this.picColor8.TabStop = false;
            this.picColor8.Click += new EventHandler(this.picColor8_Click);
            this.picColorCustom.ErrorImage = (Image) manager.GetObject("picColorCustom.ErrorImage");
            this.picColorCustom.Image = (Image) manager.GetObject("picColorCustom.Image");
            this.picColorCustom.Location = new Point(25, 23);
            this.picColorCustom.Name = "picColorCustom";
            this.picColorCustom.Size = new Size(37, 37);
            this.picColorCustom.TabIndex = 9;
            this.picColorCustom.TabStop = false;
            this.picColorCustom.Click += new EventHandler(this.picColorCustom_Click);
            this.picColorTrans.ErrorImage = (Image) manager.GetObject("picColorTrans.ErrorImage");
            this.picColorTrans.Image = (Image) manager.GetObject("picColorTrans.Image");
            this.picColorTrans.Location = new Point(25, 614);
            this.picColorTrans.Name = "picColorTrans";
            this.picColorTrans.Size = new Size(37, 37);
            this.picColorTrans.TabIndex = 10;
            this.picColorTrans.TabStop = false;
            this.picColorTrans.Click += new EventHandler(this.picColorTrans_Click);
            this.picClose.ErrorImage = (Image) manager.GetObject("picClose.ErrorImage");
            this.picClose.Image = (Image) manager.GetObject("picClose.Image");
            this.picClose.Location = new Point(25, 681);
            this.picClose.Name = "picClose";
            this.picClose.Size = new Size(37, 37);
            this.picClose.TabIndex = 11;
            this.picClose.TabStop = false;
            this.picClose.Click += new EventHandler(this.picClose_Click);
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(91, 800);
            base.Controls.Add(this.picClose);
            base.Controls.Add(this.picColorTrans);
            base.Controls.Add(this.picColorCustom);
            base.Controls.Add(this.picColor8);
            base.Controls.Add(this.picColor7);
            base.Controls.Add(this.picColor6);
            base.Controls.Add(this.picColor5);
            base.Controls.Add(this.picColor4);
            base.Controls.Add(this.picColor3);
            base.Controls.Add(this.picColor2);
            base.Controls.Add(this.picColor1);
            base.Controls.Add(this.picDefaultColorPalette);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Location = new Point(1189, 0);
            this.Name = "TFormDefaultColorPalette";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "TFormDefaultColorPalette";
            this.TopMost = true;
            this.VisibleChanged += new EventHandler(this.TFormDefaultColorPalette_VisibleChanged);
            this.FormClosing += new FormClosingEventHandler(this.TFormDefaultColorPalette_FormClosing);
            ((ISupportInitialize) this.picDefaultColorPalette).EndInit();
            ((ISupportInitialize) this.picColor1).EndInit();
            ((ISupportInitialize) this.picColor2).EndInit();
            ((ISupportInitialize) this.picColor3).EndInit();
            ((ISupportInitialize) this.picColor4).EndInit();
            ((ISupportInitialize) this.picColor5).EndInit();
            ((ISupportInitialize) this.picColor6).EndInit();
            ((ISupportInitialize) this.picColor7).EndInit();
            ((ISupportInitialize) this.picColor8).EndInit();
            ((ISupportInitialize) this.picColorCustom).EndInit();
            ((ISupportInitialize) this.picColorTrans).EndInit();
            ((ISupportInitialize) this.picClose).EndInit();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Needs at least eight entries; a shorter list changes nothing and entries past the eighth
        /// are ignored. Each of the first eight must be a boxed Color or the cast throws. Only the
        /// swatch BackColors change; s_CurColor keeps its value until a swatch is clicked.
        /// </summary>
        public void SetColorPalette(ArrayList ColorPalette)
        {
            if (ColorPalette.Count >= 8)
            {
                this.picColor1.BackColor = (Color) ColorPalette[0];
                this.picColor2.BackColor = (Color) ColorPalette[1];
                this.picColor3.BackColor = (Color) ColorPalette[2];
                this.picColor4.BackColor = (Color) ColorPalette[3];
                this.picColor5.BackColor = (Color) ColorPalette[4];
                this.picColor6.BackColor = (Color) ColorPalette[5];
                this.picColor7.BackColor = (Color) ColorPalette[6];
                this.picColor8.BackColor = (Color) ColorPalette[7];
            }
        }

        /// <summary>
        /// Rescales only when the recorded width in Module1.bp or this form's own height differs
        /// from the main form's screen size, then records the new size in Module1.bp and bo. Each
        /// size and position is its design value times xScale or yScale, truncated by the int cast.
        /// For example, at 1920×1080, xScale is 1.5 and yScale is 1.35. That gives a 136×1080
        /// panel, 55×49 buttons (55.5 and 49.95 truncated) and a button left of 37.
        /// </summary>
        public void FitScreenResolution()
        {
            if ((Module1.bp != this.frmMain.ScreenWidth) || (this.Height != this.frmMain.ScreenHeight))
            {
                Module1.bp = this.frmMain.ScreenWidth;
                Module1.bo = this.frmMain.ScreenHeight;
                double xScale = Module1.bp / 1280.0;
                double yScale = Module1.bo / 800.0;
                int panelWidth = (int) (91.0 * xScale);
                int panelHeight = (int) (800.0 * yScale);
                // Image-bearing boxes go through the main form's ChangePicSize, while the plain
                // swatches below get Width and Height set directly.
                this.frmMain.ChangePicSize(this.picDefaultColorPalette, panelWidth, panelHeight);
                int buttonWidth = (int) (37.0 * xScale);
                int buttonHeight = (int) (37.0 * yScale);
                this.frmMain.ChangePicSize(this.picColorCustom, buttonWidth, buttonHeight);
                this.frmMain.ChangePicSize(this.picColorTrans, buttonWidth, buttonHeight);
                this.frmMain.ChangePicSize(this.picClose, buttonWidth, buttonHeight);
                this.picColor1.Width = buttonWidth;
                this.picColor2.Width = buttonWidth;
                this.picColor3.Width = buttonWidth;
                this.picColor4.Width = buttonWidth;
                this.picColor5.Width = buttonWidth;
                this.picColor6.Width = buttonWidth;
                this.picColor7.Width = buttonWidth;
                this.picColor8.Width = buttonWidth;
                this.picColor1.Height = buttonHeight;
                this.picColor2.Height = buttonHeight;
                this.picColor3.Height = buttonHeight;
                this.picColor4.Height = buttonHeight;
                this.picColor5.Height = buttonHeight;
                this.picColor6.Height = buttonHeight;
                this.picColor7.Height = buttonHeight;
                this.picColor8.Height = buttonHeight;
                int buttonLeft = (int) (25.0 * xScale);
                this.picColorCustom.Left = buttonLeft;
                this.picColor1.Left = buttonLeft;
                this.picColor2.Left = buttonLeft;
                this.picColor3.Left = buttonLeft;
                this.picColor4.Left = buttonLeft;
                this.picColor5.Left = buttonLeft;
                this.picColor6.Left = buttonLeft;
                this.picColor7.Left = buttonLeft;
                this.picColor8.Left = buttonLeft;
                this.picColorTrans.Left = buttonLeft;
                this.picClose.Left = buttonLeft;
                // Each top is scaled separately from its design value, so the spacing follows
                // yScale; at 1080 high, swatch one moves from 89 to 120.
                this.picColorCustom.Top = (int) (23.0 * yScale);
                this.picColor1.Top = (int) (89.0 * yScale);
                this.picColor2.Top = (int) (154.0 * yScale);
                this.picColor3.Top = (int) (220.0 * yScale);
                this.picColor4.Top = (int) (286.0 * yScale);
                this.picColor5.Top = (int) (351.0 * yScale);
                this.picColor6.Top = (int) (417.0 * yScale);
                this.picColor7.Top = (int) (483.0 * yScale);
                this.picColor8.Top = (int) (549.0 * yScale);
                this.picColorTrans.Top = (int) (614.0 * yScale);
                this.picClose.Top = (int) (681.0 * yScale);
                // The form's size follows the background picture's edges as ChangePicSize left
                // them.
                this.Width = this.picDefaultColorPalette.Right - 1;
                this.Height = this.picDefaultColorPalette.Bottom;
                // Subtracting the form width from the screen width keeps the strip flush with the
                // right edge, for example 1920−135=1785.
                this.Left = Module1.bp - this.Width;
            }
        }

        /// <summary>
        /// Closes for any reason other than UserClosing pass through without touching the main
        /// form.
        /// </summary>
        private void TFormDefaultColorPalette_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A user close also closes the main form.
            if (CloseReason.UserClosing == e.CloseReason)
            {
                this.frmMain.Close();
            }
        }

        /// <summary>
        /// With disposing true, the owned components go first, and the finally block ensures the
        /// base form is still disposed if that throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false);
            }
            else
            {
                try
                {
                    this.DisposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Hiding keeps the form and its state for the next Show, and it raises VisibleChanged,
        /// which tells the tool form about the change.
        /// </summary>
        private void picClose_Click(object sender, EventArgs e)
        {
            if (!TFormPaint.frmPaintDc.IsBlocked)
            {
                this.Hide();
            }
        }

        /// <summary>
        /// Every swatch handler follows the same pattern, differing only in which box's BackColor
        /// it reads.
        /// </summary>
        private void picColor1_Click(object sender, EventArgs e)
        {
            if (!TFormPaint.frmPaintDc.IsBlocked)
            {
                // The eraser is left through the tool form before the colour changes.
                if (TFormTool.ERASER == TFormMain.s_PenMode)
                {
                    this.frmMain.frmTool.BackToDrawMode();
                }
                // The colour is packed as red in the low byte, green next and blue above, dropping
                // alpha. For example, swatch five's default (0,128,255) becomes 0 | 128<<8 |
                // 255<<16 = 0x00FF8000.
                TFormMain.s_CurColor = this.picColor1.BackColor.R | ((uint) this.picColor1.BackColor.G << 8) | ((uint) this.picColor1.BackColor.B << 16);
            }
        }

        private void picColor2_Click(object sender, EventArgs e)
        {
            if (!TFormPaint.frmPaintDc.IsBlocked)
            {
                if (TFormTool.ERASER == TFormMain.s_PenMode)
                {
                    this.frmMain.frmTool.BackToDrawMode();
                }
                TFormMain.s_CurColor = this.picColor2.BackColor.R | ((uint) this.picColor2.BackColor.G << 8) | ((uint) this.picColor2.BackColor.B << 16);
            }
        }

        private void picColor3_Click(object sender, EventArgs e)
        {
            if (!TFormPaint.frmPaintDc.IsBlocked)
            {
                if (TFormTool.ERASER == TFormMain.s_PenMode)
                {
                    this.frmMain.frmTool.BackToDrawMode();
                }
                TFormMain.s_CurColor = this.picColor3.BackColor.R | ((uint) this.picColor3.BackColor.G << 8) | ((uint) this.picColor3.BackColor.B << 16);
            }
        }

        private void picColor4_Click(object sender, EventArgs e)
        {
            if (!TFormPaint.frmPaintDc.IsBlocked)
            {
                if (TFormTool.ERASER == TFormMain.s_PenMode)
                {
                    this.frmMain.frmTool.BackToDrawMode();
                }
                TFormMain.s_CurColor = this.picColor4.BackColor.R | ((uint) this.picColor4.BackColor.G << 8) | ((uint) this.picColor4.BackColor.B << 16);
            }
        }

        private void picColor5_Click(object sender, EventArgs e)
        {
            if (!TFormPaint.frmPaintDc.IsBlocked)
            {
                if (TFormTool.ERASER == TFormMain.s_PenMode)
                {
                    this.frmMain.frmTool.BackToDrawMode();
                }
                TFormMain.s_CurColor = this.picColor5.BackColor.R | ((uint) this.picColor5.BackColor.G << 8) | ((uint) this.picColor5.BackColor.B << 16);
            }
        }

        private void picColor6_Click(object sender, EventArgs e)
        {
            if (!TFormPaint.frmPaintDc.IsBlocked)
            {
                if (TFormTool.ERASER == TFormMain.s_PenMode)
                {
                    this.frmMain.frmTool.BackToDrawMode();
                }
                TFormMain.s_CurColor = this.picColor6.BackColor.R | ((uint) this.picColor6.BackColor.G << 8) | ((uint) this.picColor6.BackColor.B << 16);
            }
        }

        private void picColor7_Click(object sender, EventArgs e)
        {
            if (!TFormPaint.frmPaintDc.IsBlocked)
            {
                if (TFormTool.ERASER == TFormMain.s_PenMode)
                {
                    this.frmMain.frmTool.BackToDrawMode();
                }
                TFormMain.s_CurColor = this.picColor7.BackColor.R | ((uint) this.picColor7.BackColor.G << 8) | ((uint) this.picColor7.BackColor.B << 16);
            }
        }

        private void picColor8_Click(object sender, EventArgs e)
        {
            if (!TFormPaint.frmPaintDc.IsBlocked)
            {
                if (TFormTool.ERASER == TFormMain.s_PenMode)
                {
                    this.frmMain.frmTool.BackToDrawMode();
                }
                TFormMain.s_CurColor = this.picColor8.BackColor.R | ((uint) this.picColor8.BackColor.G << 8) | ((uint) this.picColor8.BackColor.B << 16);
            }
        }

        /// <summary>
        /// Opens the advanced palette instead of setting a colour here.
        /// </summary>
        private void picColorCustom_Click(object sender, EventArgs e)
        {
            if (!TFormPaint.frmPaintDc.IsBlocked)
            {
                if (TFormTool.ERASER == TFormMain.s_PenMode)
                {
                    this.frmMain.frmTool.BackToDrawMode();
                }
                // Setting the block flag before showing the advanced palette makes every handler
                // on this strip ignore clicks for as long as the flag stays set.
                TFormPaint.frmPaintDc.IsBlocked = true;
                this.frmMain.frmAdvancedColorPalette.ColorChooser = 0;
                this.frmMain.frmAdvancedColorPalette.Show();
            }
        }

        private void picColorTrans_Click(object sender, EventArgs e)
        {
            if (!TFormPaint.frmPaintDc.IsBlocked)
            {
                // The opacity toggle applies only when the paint form's background is exactly
                // (247,247,247). Otherwise the click does nothing, not even leaving eraser mode.
                if (Color.FromArgb(247, 247, 247) == this.frmMain.frmPaint.BackColor)
                {
                    if (TFormTool.ERASER == TFormMain.s_PenMode)
                    {
                        this.frmMain.frmTool.BackToDrawMode();
                    }
                    // Alternates between half and full opacity; any other current opacity, such as
                    // 0.8, goes to 0.5.
                    if (0.5 == TFormPaint.frmPaintDc.Opacity)
                    {
                        TFormPaint.frmPaintDc.Opacity = 1.0;
                    }
                    else
                    {
                        TFormPaint.frmPaintDc.Opacity = 0.5;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on both show and hide, so the layout is refitted before the strip appears. Only a
        /// hide calls the tool form's ChangePicColorPaneDark.
        /// </summary>
        private void TFormDefaultColorPalette_VisibleChanged(object sender, EventArgs e)
        {
            this.FitScreenResolution();
            if (!this.Visible)
            {
                this.frmMain.frmTool.ChangePicColorPaneDark();
            }
        }
    }
}
