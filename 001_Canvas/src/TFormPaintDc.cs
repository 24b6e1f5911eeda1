/*
 * Front drawing layer: a borderless, screen-sized form whose pixels in the key colour 247,247,247
 * are transparent, so the TFormPaint window beneath shows through. TouchF draws strokes straight
 * onto the window with CreateGraphics; the native touch module calls it back, and TFormPaint's
 * mouse hook calls it too. Nothing keeps the strokes in a buffer, so they exist only as window
 * pixels. TFormPaint reads them back off the screen through PaintHdc and paints merged pictures
 * onto this layer with DrawImageOnPaint, with IsBusy shared between the two forms.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CanvasTool;

namespace Canvas
{
    public partial class TFormPaintDc : System.Windows.Forms.Form
    {
        /// <summary>
        /// Tablet message that WndProc answers itself instead of passing it to the base form.
        /// </summary>
        private const int WM_TABLET_QUERYSYSTEMGESTURESTATUS = 0x2CC;
        /// <summary>
        /// The brush's own stroke width.
        /// </summary>
        private const int BRUSH_SIZE = 20;

        private System.ComponentModel.IContainer components;

        private System.Drawing.Graphics PaintDcGraphics = null;
        private static Canvas.TFormPaint frmPaint = null;
        /// <summary>
        /// Window DC of this form, taken and assigned here by TFormPaint's constructor.
        /// </summary>
        unsafe public CanvasTool.HDC__ * PaintHdc =  null;
        private CallBackDelegate TouchDelegate;

        /// <summary>
        /// IsBlocked stops new strokes in TouchF and makes the tool buttons ignore clicks, and
        /// TFormPaint holds IsBusy while it paints a merged picture here.
        /// </summary>
        public bool IsBlocked;
        public bool IsBusy;
        public bool IsDeactive;
        // A stroke is under way from LastPoint, in client coordinates.
        private bool IsDrawing;
        private Point LastPoint;

        /// <summary>
        /// Sizes the layer to the primary screen and registers TouchF with the native touch module
        /// before clearing the flags; on any exception, the finally block disposes the half-built
        /// form.
        /// </summary>
        public TFormPaintDc(TFormPaint PaintThis)
        {
            bool InitSucceed = false;
            try
            {
                InitializeComponent();
                this.Width = CanvasTool.Module1.GetSystemMetrics(0);
                this.Height = CanvasTool.Module1.GetSystemMetrics(1);
                TFormPaintDc.frmPaint = PaintThis;
               
                // call back touch
                RegisterCallback();


                // setting while tool is deactive
                IsBlocked = false;
                IsBusy = false;
                IsDeactive = false;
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

        /// <summary>
        /// Parameterless constructor: it sets no back-layer link, size or touch callback.
        /// </summary>
        public TFormPaintDc()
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
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(247, 247, 247);
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.ControlBox = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TFormPaintDc";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "TFormPaintDc";
            this.TransparencyKey = System.Drawing.Color.FromArgb(247, 247, 247);
            this.Deactivate += new System.EventHandler(this.TFormPaintDc_Deactivate);
            this.VisibleChanged += new System.EventHandler(this.TFormPaintDc_VisibleChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TFormPaintDc_FormClosing);
            this.ResumeLayout(false);
        }
        #endregion

        #region Callback
        /// <summary>
        /// Keeping the delegate in TouchDelegate keeps it referenced while the native module may
        /// call it.
        /// </summary>
        private void RegisterCallback()
        {
            TouchDelegate = new CallBackDelegate(this.TouchF);
            CanvasTool.Module1.RegisterTouchFunc(TouchDelegate);
        }

        /// <summary>
        /// The touch driver's callback, which the mouse hook also feeds. A touch down on the layer
        /// starts a stroke, each move draws the segment from the last point, and up ends it.
        /// </summary>
        public void TouchF(tOTM_Touch Touch)
        {
            // Touch coordinates arrive in screen pixels: strokes are drawn in client pixels, while
            // IsOnControlForm compares the raw screen values with the forms' bounds.
            Point CurPoint = PointToClient(new Point(Touch.X, Touch.Y));
            switch (Touch.Status)
            {
                case tOTM_Touch.DOWN:
                    // A stroke starts only when drawing is not blocked, the layer is visible and
                    // the press is not over a visible tool form; otherwise every move is ignored
                    // until the next down.
                    IsDrawing = !IsBlocked && Visible && !IsOnControlForm(Touch.X, Touch.Y);
                    break;
                case tOTM_Touch.MOVE:
                    if (IsDrawing)
                    {
                        // s_CurColor is a COLORREF; the eraser paints the key colour back.
                        Color PenColor = ColorTranslator.FromWin32((int)TFormMain.s_CurColor);
                        // Pen width depends on the mode: the pencil uses CurPencilSize, the eraser
                        // CurEraserSize and the brush the fixed 20.
                        int PenWidth = TFormPaint.frmMain.CurPencilSize;
                        if (TFormTool.ERASER == TFormMain.s_PenMode)
                        {
                            PenColor = Color.FromArgb(247, 247, 247);
                            PenWidth = TFormPaint.frmMain.CurEraserSize;
                        }
                        else if (TFormTool.BRUSH == TFormMain.s_PenMode)
                        {
                            PenWidth = BRUSH_SIZE;
                        }
                        using (Pen StrokePen = new Pen(PenColor, PenWidth))
                        using (Graphics StrokeGraphics = CreateGraphics())
                        {
                            // Round caps at both ends make consecutive segments overlap at their
                            // shared point, so a stroke built from many short lines has no notches
                            // at the joints.
                            StrokePen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                            StrokePen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                            StrokeGraphics.DrawLine(StrokePen, LastPoint, CurPoint);
                        }
                    }
                    break;
                case tOTM_Touch.UP:
                    IsDrawing = false;
                    break;
            }
            // Every event, down and up included, moves LastPoint, so the first move of a stroke
            // draws from the point of the press.
            LastPoint = CurPoint;
        }

        /// <summary>
        /// True when the screen point lies inside any visible form among the main form and its
        /// seven tool and palette forms.
        /// </summary>
        private bool IsOnControlForm(int X, int Y)
        {
            bool IsOnForm = false;
            //frmMain
            if (TFormPaint.frmMain.Visible && IsInRange(X, Y, TFormPaint.frmMain.Left, TFormPaint.frmMain.Right, TFormPaint.frmMain.Top, TFormPaint.frmMain.Bottom))
            {
                IsOnForm = true;
            }

            //frmTool
            if (TFormPaint.frmMain.frmTool.Visible && IsInRange(X, Y, TFormPaint.frmMain.frmTool.Left, TFormPaint.frmMain.frmTool.Right, TFormPaint.frmMain.frmTool.Top, TFormPaint.frmMain.frmTool.Bottom))
            {
                IsOnForm = true;
            }

            //frmPenSize
            if (TFormPaint.frmMain.frmPenSize.Visible && IsInRange(X, Y, TFormPaint.frmMain.frmPenSize.Left, TFormPaint.frmMain.frmPenSize.Right, TFormPaint.frmMain.frmPenSize.Top, TFormPaint.frmMain.frmPenSize.Bottom))
            {
                IsOnForm = true;
            }

            //frmEraserSize
            if (TFormPaint.frmMain.frmEraserSize.Visible && IsInRange(X, Y, TFormPaint.frmMain.frmEraserSize.Left, TFormPaint.frmMain.frmEraserSize.Right, TFormPaint.frmMain.frmEraserSize.Top, TFormPaint.frmMain.frmEraserSize.Bottom))
            {
                IsOnForm = true;
            }

            //frmNewPage
            if (TFormPaint.frmMain.frmNewPage.Visible && IsInRange(X, Y, TFormPaint.frmMain.frmNewPage.Left, TFormPaint.frmMain.frmNewPage.Right, TFormPaint.frmMain.frmNewPage.Top, TFormPaint.frmMain.frmNewPage.Bottom))
            {
                IsOnForm = true;
            }

            //frmBrowse
            if (TFormPaint.frmMain.frmBrowse.Visible && IsInRange(X, Y, TFormPaint.frmMain.frmBrowse.Left, TFormPaint.frmMain.frmBrowse.Right, TFormPaint.frmMain.frmBrowse.Top, TFormPaint.frmMain.frmBrowse.Bottom))
            {
                IsOnForm = true;
            }

            //frmDefaultColorPalette
            if (TFormPaint.frmMain.frmDefaultColorPalette.Visible && IsInRange(X, Y, TFormPaint.frmMain.frmDefaultColorPalette.Left, TFormPaint.frmMain.frmDefaultColorPalette.Right, TFormPaint.frmMain.frmDefaultColorPalette.Top, TFormPaint.frmMain.frmDefaultColorPalette.Bottom))
            {
                IsOnForm = true;
            }

            //frmAdvancedColorPalette
            if (TFormPaint.frmMain.frmAdvancedColorPalette.Visible && IsInRange(X, Y, TFormPaint.frmMain.frmAdvancedColorPalette.Left, TFormPaint.frmMain.frmAdvancedColorPalette.Right, TFormPaint.frmMain.frmAdvancedColorPalette.Top, TFormPaint.frmMain.frmAdvancedColorPalette.Bottom))
            {
                IsOnForm = true;
            }

            return IsOnForm;
        }

        /// <summary>
        /// Both edges are inclusive, so Right and Bottom, which are one past the last pixel, count
        /// as inside: with Left 0 and Right 256, X 256 is in range.
        /// </summary>
        private bool IsInRange(int X, int Y, int Left, int Right, int Top, int Bottom)
        {
            if ((X >= Left && X <= Right) && (Y >= Top && Y <= Bottom))
            {
                return true;
            }

            return false;
        }
        #endregion Callback

        /// <summary>
        /// Paints the background over the layer only while Module1.Call_From_Touch is false, then
        /// sets it true, so later visibility changes leave the strokes alone until that flag is
        /// false again.
        /// </summary>
        private void TFormPaintDc_VisibleChanged(object sender, System.EventArgs e)
        {
            if (false == CanvasTool.Module1.Call_From_Touch)
            {
                DrawImageOnPaint(frmPaint.GetBackgroundImage());
                CanvasTool.Module1.Call_From_Touch = true;
            }
        }

        /// <summary>
        /// The tablet gesture query gets a fixed result and never reaches the base WndProc; every
        /// other message does.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            if (WM_TABLET_QUERYSYSTEMGESTURESTATUS == m.Msg)
            {
                m.Result = new IntPtr(0x10201);
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Draws the given picture at its own size from the layer's top-left corner; the caller
        /// keeps ownership of the bitmap.
        /// </summary>
        public void DrawImageOnPaint(Bitmap PaintImage)
        {
            // Under X11 a window just shown is painted when its expose arrives, which would clear
            // this drawing, so the pending events are handled first.
            Application.DoEvents();
            PaintDcGraphics = CreateGraphics();
            PaintDcGraphics.DrawImage(PaintImage, 0, 0, PaintImage.Width, PaintImage.Height);
            PaintDcGraphics.Dispose();
        }

        /// <summary>
        /// Mono repaints a form whose Enabled changes, as ShowDialog does to every other form, and
        /// the repaint would wipe the strokes; Windows does not repaint.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
        }

        /// <summary>
        /// Same rule as TFormPaint: a user close ends the program.
        /// </summary>
        private void TFormPaintDc_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (CloseReason.UserClosing == e.CloseReason)
            {
                TFormPaint.frmMain.Close();
            }
        }

        /// <summary>
        /// IsDeactive is set only here; the constructor starts it at false.
        /// </summary>
        private void TFormPaintDc_Deactivate(object sender, System.EventArgs e)
        {
            IsDeactive = true;
        }

    }
}
