/*
 * Tool strip of four picture buttons: pencil, brush, eraser and colour pane. Unless the layer
 * TFormPaint.frmPaintDc is blocked, a click sets the shared pen mode TFormMain.s_PenMode and asks
 * frmMain.ChangeLayout for the draw layout. Choosing the eraser saves the mode it replaced in
 * frmEraserSize.PrePenMode, so BackToDrawMode can restore it. FitScreenResolution scales the
 * buttons from a 1280 by 800 design whenever the size cached in Module1 differs from the main
 * form's screen size, and it builds the on and off images that the other functions swap in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Canvas
{
    public class TFormTool : System.Windows.Forms.Form
    {
        /// <summary>
        /// These pen modes are stored in TFormMain.s_PenMode; DRAW shares the value 2 with BRUSH
        /// but is a layout mode for frmMain.ChangeLayout, not a pen mode.
        /// </summary>
        public const int PEN = 1;
        public const int BRUSH = 2;
        public const int ERASER = 3;
        public const int DRAW = 2;

        private System.Windows.Forms.PictureBox picPencil;
        private System.Windows.Forms.PictureBox picBrush;
        private System.Windows.Forms.PictureBox picEraser;
        private System.Windows.Forms.PictureBox picColorPane;
        private System.ComponentModel.Container components;

        private TFormMain frmMain;

        /// <summary>
        /// On and off images for each button, created at the scaled size by FitScreenResolution and
        /// null until it first runs.
        /// </summary>
        private System.Drawing.Bitmap PencilImageOn;
        private System.Drawing.Bitmap PencilImageOff;
        private System.Drawing.Bitmap BrushImageOn;
        private System.Drawing.Bitmap BrushImageOff;
        private System.Drawing.Bitmap EraserImageOn;
        private System.Drawing.Bitmap EraserImageOff;
        private System.Drawing.Bitmap ColorPaneImageOn;
        private System.Drawing.Bitmap ColorPaneImageOff;

        public TFormTool(TFormMain MainThis)
        {
            bool InitSucceed = false;
            try
            {
                InitializeComponent();
                this.frmMain = MainThis;
                
                InitSucceed = true;
            }
            finally
            {
                if (!InitSucceed)
                {
                    base.Dispose(true);
                }
            }
        }

        public TFormTool()
        {
            bool InitSucceed = false;
            try
            {
                InitializeComponent();
                InitSucceed = true;
            }
            finally
            {
                if (!InitSucceed)
                {
                    base.Dispose(true);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }

                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TFormTool));
            this.picPencil = new System.Windows.Forms.PictureBox();
            this.picBrush = new System.Windows.Forms.PictureBox();
            this.picEraser = new System.Windows.Forms.PictureBox();
            this.picColorPane = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picPencil)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBrush)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picEraser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColorPane)).BeginInit();
            this.SuspendLayout();
            this.picPencil.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picPencil.ErrorImage")));
            this.picPencil.Image = ((System.Drawing.Image)(resources.GetObject("picPencil.Image")));
            this.picPencil.InitialImage = ((System.Drawing.Image)(resources.GetObject("picPencil.InitialImage")));
            this.picPencil.Location = new System.Drawing.Point(0, 0);
            this.picPencil.Name = "picPencil";
            this.picPencil.Size = new System.Drawing.Size(56, 85);
            this.picPencil.TabIndex = 0;
            this.picPencil.TabStop = false;
            this.picPencil.Click += new System.EventHandler(this.picPencil_Click);
            this.picBrush.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picBrush.ErrorImage")));
            this.picBrush.Image = ((System.Drawing.Image)(resources.GetObject("picBrush.Image")));
            this.picBrush.InitialImage = ((System.Drawing.Image)(resources.GetObject("picBrush.InitialImage")));
            this.picBrush.Location = new System.Drawing.Point(56, 0);
            this.picBrush.Name = "picBrush";
            this.picBrush.Size = new System.Drawing.Size(61, 85);
            this.picBrush.TabIndex = 1;
            this.picBrush.TabStop = false;
            this.picBrush.Click += new System.EventHandler(this.picBrush_Click);
            this.picEraser.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picEraser.ErrorImage")));
            this.picEraser.Image = ((System.Drawing.Image)(resources.GetObject("picEraser.Image")));
            this.picEraser.InitialImage = ((System.Drawing.Image)(resources.GetObject("picEraser.InitialImage")));
            this.picEraser.Location = new System.Drawing.Point(117, 0);
            this.picEraser.Name = "picEraser";
            this.picEraser.Size = new System.Drawing.Size(60, 85);
            this.picEraser.TabIndex = 2;
            this.picEraser.TabStop = false;
            this.picEraser.Click += new System.EventHandler(this.picEraser_Click);
            this.picColorPane.ErrorImage = ((System.Drawing.Image)(resources.GetObject("picColorPane.ErrorImage")));
            this.picColorPane.Image = ((System.Drawing.Image)(resources.GetObject("picColorPane.Image")));
            this.picColorPane.InitialImage = ((System.Drawing.Image)(resources.GetObject("picColorPane.InitialImage")));
            this.picColorPane.Location = new System.Drawing.Point(177, 0);
            this.picColorPane.Name = "picColorPane";
            this.picColorPane.Size = new System.Drawing.Size(79, 85);
            this.picColorPane.TabIndex = 3;
            this.picColorPane.TabStop = false;
            this.picColorPane.Click += new System.EventHandler(this.picColorPane_Click);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(256, 85);
            this.Controls.Add(this.picColorPane);
            this.Controls.Add(this.picEraser);
            this.Controls.Add(this.picBrush);
            this.Controls.Add(this.picPencil);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Location = new System.Drawing.Point(485, 0);
            this.Name = "TFormTool";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "TFormTool";
            this.TopMost = true;
            this.VisibleChanged += new System.EventHandler(this.TFormTool_VisibleChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TFormTool_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.picPencil)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picBrush)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picEraser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picColorPane)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Lights the button for the given pen mode and dims the other two; any other value leaves
        /// the images as they are, and the colour pane is not touched here.
        /// </summary>
        public void ChangePicLight(int PenMode)
        {
            switch (PenMode)
            {
                case PEN:
                    {
                        picPencil.Image = PencilImageOn;
                        picBrush.Image = BrushImageOff;
                        picEraser.Image = EraserImageOff;
                        break;
                    }
                case BRUSH:
                    {
                        picPencil.Image = PencilImageOff;
                        picBrush.Image = BrushImageOn;
                        picEraser.Image = EraserImageOff;
                        break;
                    }
                case ERASER:
                    {
                        picPencil.Image = PencilImageOff;
                        picBrush.Image = BrushImageOff;
                        picEraser.Image = EraserImageOn;
                        break;
                    }
            }
        }

        public void ChangePicColorPaneDark()
        {
            picColorPane.Image = ColorPaneImageOff;
        }

        public void ChangePicColorPaneBright()
        {
            picColorPane.Image = ColorPaneImageOn;
        }

        public void OpenDefaultColorPane()
        {
            picColorPane.Image = ColorPaneImageOn;
            frmMain.frmDefaultColorPalette.Show();
        }

        /// <summary>
        /// Restores the pen mode saved when the eraser was chosen, then returns to the draw layout.
        /// </summary>
        public void BackToDrawMode()
        {
            TFormMain.s_PenMode = frmMain.frmEraserSize.PrePenMode;
            frmMain.ChangeLayout(DRAW);
        }

        /// <summary>
        /// Rebuilds the images and layout only when Module1's cached size differs from
        /// frmMain.ScreenWidth and ScreenHeight, then caches the new size. At 1920 by 1080, for
        /// example, WidthRate is 1.5 and HeightRate is 1.35, so the height is (int)(78 × 1.35) =
        /// 105 and the widths are 84, 91, 90 and 118.
        /// </summary>
        public void FitScreenResolution()
        {
            if (CanvasTool.Module1.ScreenToolWidth == frmMain.ScreenWidth && CanvasTool.Module1.ScreenToolHeight == frmMain.ScreenHeight)
            {
                return;
            }

            CanvasTool.Module1.ScreenToolWidth = frmMain.ScreenWidth;
            CanvasTool.Module1.ScreenToolHeight = frmMain.ScreenHeight;
            int ResizedPicHeight;
            double WidthRate = (double)CanvasTool.Module1.ScreenToolWidth / 1280;
            double HeightRate = (double)CanvasTool.Module1.ScreenToolHeight / 800;
            ResizedPicHeight = (int)(78 * HeightRate);

            PencilImageOff = new System.Drawing.Bitmap((int)(56 * WidthRate), ResizedPicHeight);
            PencilImageOn = new System.Drawing.Bitmap((int)(56 * WidthRate), ResizedPicHeight);
            BrushImageOff = new System.Drawing.Bitmap((int)(61 * WidthRate), ResizedPicHeight);
            BrushImageOn = new System.Drawing.Bitmap((int)(61 * WidthRate), ResizedPicHeight);
            EraserImageOff = new System.Drawing.Bitmap((int)(60 * WidthRate), ResizedPicHeight);
            EraserImageOn = new System.Drawing.Bitmap((int)(60 * WidthRate), ResizedPicHeight);
            ColorPaneImageOff = new System.Drawing.Bitmap((int)(79 * WidthRate), ResizedPicHeight);
            ColorPaneImageOn = new System.Drawing.Bitmap((int)(79 * WidthRate), ResizedPicHeight);

            frmMain.ChangePicSize(picPencil, (int)(56 * WidthRate), ResizedPicHeight, PencilImageOn, PencilImageOff);
            frmMain.ChangePicSize(picBrush, (int)(61 * WidthRate), ResizedPicHeight, BrushImageOn, BrushImageOff);
            frmMain.ChangePicSize(picEraser, (int)(60 * WidthRate), ResizedPicHeight, EraserImageOn, EraserImageOff);
            frmMain.ChangePicSize(picColorPane, (int)(79 * WidthRate), ResizedPicHeight, ColorPaneImageOn, ColorPaneImageOff);

            // Each button starts one pixel left of the previous button's right edge, so neighbours
            // overlap by a pixel, and the form width drops the same pixel at the right; the strip
            // then sits against the main form's right edge.
            picBrush.Left = picPencil.Right - 1;
            picEraser.Left = picBrush.Right - 1;
            picColorPane.Left = picEraser.Right - 1;
            this.Width = picColorPane.Right - 1;
            this.Height = picColorPane.Bottom;
            this.Left = frmMain.Right;
        }

        /// <summary>
        /// This runs on both show and hide, and the size cache makes a repeat call return at once
        /// when the screen has not changed.
        /// </summary>
        private void TFormTool_VisibleChanged(object sender, System.EventArgs e)
        {
            FitScreenResolution();
        }

        private void picPencil_Click(object sender, System.EventArgs e)
        {
            if (TFormPaint.frmPaintDc.IsBlocked)
            {
                return;
            }

            TFormMain.s_PenMode = PEN;
            frmMain.ChangeLayout(DRAW);
        }

        private void picBrush_Click(object sender, System.EventArgs e)
        {
            if (TFormPaint.frmPaintDc.IsBlocked)
            {
                return;
            }

            TFormMain.s_PenMode = BRUSH;
            frmMain.ChangeLayout(DRAW);
        }

        private void picEraser_Click(object sender, System.EventArgs e)
        {
            if (TFormPaint.frmPaintDc.IsBlocked)
            {
                return;
            }

            // A second eraser click returns at once, so PrePenMode keeps the earlier pen mode
            // instead of being overwritten with ERASER, which BackToDrawMode would then restore.
            if (ERASER == TFormMain.s_PenMode)
            {
                return;
            }

            frmMain.frmEraserSize.PrePenMode = TFormMain.s_PenMode;
            TFormMain.s_PenMode = ERASER;
            frmMain.ChangeLayout(DRAW);
        }

        private void picColorPane_Click(object sender, System.EventArgs e)
        {
            if (TFormPaint.frmPaintDc.IsBlocked)
            {
                return;
            }

            // With the eraser active, the earlier pen mode is restored and the draw layout applied
            // before the palette opens.
            if (ERASER == TFormMain.s_PenMode)
            {
                BackToDrawMode();
            }

            OpenDefaultColorPane();
        }

        /// <summary>
        /// A user close ends the program through the main form.
        /// </summary>
        private void TFormTool_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (CloseReason.UserClosing == e.CloseReason)
            {
                frmMain.Close();
            }
        }
    }
}
