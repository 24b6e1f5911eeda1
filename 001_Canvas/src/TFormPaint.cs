/*
 * Back layer of a two-window canvas. It is a borderless, screen-sized form that sits under the
 * TFormPaintDc layer it creates, and it supplies the images the program merges. The constructor
 * takes a device context on the layer window and keeps a memory DC with a compatible bitmap, so
 * GetForegroundImage can copy the layer's pixels off the screen. GetBackgroundImage gives the
 * stored background or a fill of BackColor, and both merge functions draw the foreground over it
 * with the key colour 247,247,247 dropped. A low-level mouse hook turns left-button events into
 * touches for TFormPaintDc.TouchF, and a size change refits every visible tool form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Canvas
{
    public partial class TFormPaint : System.Windows.Forms.Form
    {
        /// <summary>
        /// Raster operation for BitBlt that copies the source pixels unchanged.
        /// </summary>
        private const uint SRCCOPY = 0x00CC0020;
        /// <summary>
        /// Hook type passed to SetWindowsHookExW for the low-level mouse hook; HC_ACTION and the
        /// three message codes below are matched in MouseHookProc.
        /// </summary>
        private const int WH_MOUSE_LL = 14;
        private const int HC_ACTION = 0;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;

        private System.ComponentModel.Container components;

        /// <summary>
        /// Window DC of the layer form, which is also handed to frmPaintDc; being static, it holds
        /// the DC from the most recently constructed instance.
        /// </summary>
        unsafe private static CanvasTool.HDC__ * PaintHdc = null;
        /// <summary>
        /// These static links are how TFormPaintDc and TFormTool reach the main form and the layer.
        /// </summary>
        public static TFormMain frmMain;
        public static TFormPaintDc frmPaintDc;
        public System.Drawing.Bitmap PaintImage;
        public System.Drawing.Graphics PaintGraphics;
        public System.Drawing.Imaging.ImageAttributes MergeAttr;
        public System.Drawing.Imaging.ImageAttributes MergeTransAttr;
        public System.Drawing.Imaging.ColorMatrix OpacityMatrix;
        public System.Drawing.SolidBrush BackColorBrush;
        /// <summary>
        /// Memory DC with PaintHBitmap selected into it; GetForegroundImage blits the on-screen
        /// layer into it before wrapping the bitmap as a managed image.
        /// </summary>
        unsafe public CanvasTool.HDC__ * CPaintHdc;
        unsafe public CanvasTool.HBITMAP__ * PaintHBitmap;
        public System.Drawing.Bitmap CurBackImage;
        bool IsShown;

        // Hook Handler
        private HookProcDelegate MouseHookDelegate;
        /// <summary>
        /// Handle returned by SetWindowsHookExW for the hook registered in RegMouseHook.
        /// </summary>
        private int             MouseHookHandle;

        /// <summary>
        /// Order matters here: the compatible bitmap, the plain bitmap and every later copy or
        /// merge take their size from this.Width and this.Height, so those are set to the screen
        /// size first. If any step throws, the finally block disposes the half-built form before
        /// the exception leaves.
        /// </summary>
        unsafe public TFormPaint(TFormMain MainThis)
        {
            bool InitSucceed = false;
            try
            {
                InitializeComponent();

                // GetSystemMetrics 0 and 1 return the primary screen's width and height in pixels.
                this.Width = CanvasTool.Module1.GetSystemMetrics(0);
                this.Height = CanvasTool.Module1.GetSystemMetrics(1);

                frmMain = MainThis;
                // X11 stacks a new window on top, so this form's window is made before the layer's.
                IntPtr frmPaintHandle = this.Handle;
                frmPaintDc = new TFormPaintDc(this);

                //Handle -> DC
                IntPtr frmPaintDcHandle = frmPaintDc.Handle;
                // The DC belongs to the layer window, not this one, so the snapshots below capture
                // what has been drawn on TFormPaintDc.
                PaintHdc = CanvasTool.Module1.GetDC((CanvasTool.HWND__*)frmPaintDcHandle.ToPointer());
                frmPaintDc.PaintHdc = PaintHdc;

                CPaintHdc = CanvasTool.Module1.CreateCompatibleDC(PaintHdc);
                // When creation fails, PaintHBitmap stays null and nothing is selected, and
                // GetForegroundImage then returns null.
                PaintHBitmap = CanvasTool.Module1.CreateCompatibleBitmap(PaintHdc, this.Width, this.Height);
                if (PaintHBitmap != null)
                {
                    CanvasTool.Module1.SelectObject(CPaintHdc, (void*)PaintHBitmap);
                }

                //Graphics init
                PaintImage = new Bitmap(this.Width, this.Height);
                PaintGraphics = Graphics.FromImage(PaintImage);

                // Merge attr
                MergeAttr = new System.Drawing.Imaging.ImageAttributes();
                // This is the same near-white as TFormPaintDc's TransparencyKey, so layer pixels
                // still in that colour, unpainted or erased, are skipped when merging and the
                // background shows through.
                Color colWhiteKey = System.Drawing.Color.FromArgb(247,247,247);
                MergeAttr.SetColorKey(colWhiteKey, colWhiteKey);

                // Semitransparent setting 
                MergeTransAttr = new System.Drawing.Imaging.ImageAttributes();
                OpacityMatrix = new System.Drawing.Imaging.ColorMatrix();
                // Identity matrix except Matrix33, which scales alpha by 0.5: an opaque stroke
                // pixel with alpha 255 is drawn with alpha about 128.
                OpacityMatrix.Matrix00 = 1;
                OpacityMatrix.Matrix11 = 1;
                OpacityMatrix.Matrix22 = 1;
                OpacityMatrix.Matrix33 = 0.5f;
                OpacityMatrix.Matrix44 = 1;
                MergeTransAttr.SetColorMatrix(OpacityMatrix);

                // backgrod image
                CurBackImage = null;

                //  Setting the mouse hock
                RegMouseHook();

                // TFormPaint_SizeChanged does nothing until Shown sets this to true.
                IsShown = false;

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
        /// Parameterless constructor: it only builds the form itself and creates no layer, device
        /// contexts, bitmaps or hook.
        /// </summary>
        public TFormPaint()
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

        /// <summary>
        /// Component disposal runs first, and base disposal sits in finally so it still runs if
        /// that throws.
        /// </summary>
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
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "TFormPaint";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "TFormPaint_Back";
            this.Load += new System.EventHandler(this.TFormPaint_Load);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TFormPaint_MouseUp);
            this.SizeChanged += new System.EventHandler(this.TFormPaint_SizeChanged);
            this.Shown += new System.EventHandler(this.TFormPaint_Shown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TFormPaint_MouseDown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TFormPaint_FormClosing);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TFormPaint_MouseMove);
            this.ResumeLayout(false);
        }
        #endregion


        /// <summary>
        /// Returns a new Bitmap holding the layer's current screen pixels, which the merge
        /// functions dispose after use, or null when the compatible bitmap was not created.
        /// </summary>
        unsafe public System.Drawing.Bitmap GetForegroundImage()
        {
            Bitmap ForeImg = null;
            if (PaintHBitmap != null) //get foreground layer image
            {
                CanvasTool.Module1.BitBlt(CPaintHdc, 0, 0, this.Width, this.Height, PaintHdc, 0, 0, SRCCOPY);
                ForeImg = System.Drawing.Image.FromHbitmap((IntPtr)PaintHBitmap);
            }
            return ForeImg;
        }

        /// <summary>
        /// Returns a new Bitmap on each call, so callers may dispose it: either a clone of
        /// CurBackImage, or a screen-sized image filled with BackColor, which InitializeComponent
        /// sets to black.
        /// </summary>
        public System.Drawing.Bitmap GetBackgroundImage()
        {
            Bitmap ReturnImage = null;
            Graphics BackImgGraphics = null;

            if (CurBackImage != null) // Already have Background image 
            {
                ReturnImage = (Bitmap)CurBackImage.Clone();
            }
            else  //get background layer image with background color
            {
                ReturnImage = new Bitmap(this.Width, this.Height);
                BackImgGraphics = Graphics.FromImage(ReturnImage);
                // The brush is kept in a field and replaced on each call, so the previous one is
                // disposed first.
                if (BackColorBrush != null)
                {
                    BackColorBrush.Dispose();
                }
                BackColorBrush = new SolidBrush(this.BackColor);
                BackImgGraphics.FillRectangle(BackColorBrush, 0, 0, this.Width, this.Height);
                BackImgGraphics.Dispose();
            }
            return ReturnImage;
        }

        /// <summary>
        /// Draws the foreground over a fresh background copy and returns that copy, which the
        /// caller then owns.
        /// </summary>
        public System.Drawing.Bitmap GetMergedImage()
        {
            // merge back and fore
            Graphics MergedGraphic = null;
            Bitmap ReturnMergedImg = null;
            Bitmap ForeImg = null;
            ReturnMergedImg = GetBackgroundImage();
            ForeImg = GetForegroundImage();

            MergedGraphic = Graphics.FromImage(ReturnMergedImg);
            // This is an exact comparison: only a layer opacity of exactly 0.5 draws the
            // foreground at half alpha, and any other value uses the colour-key attributes.
            if (0.5 == frmPaintDc.Opacity)
            {
                Rectangle DestRect = new Rectangle(0, 0, this.Width, this.Height);
                MergedGraphic.DrawImage(ForeImg, DestRect, 0, 0, this.Width, this.Height, GraphicsUnit.Pixel, MergeTransAttr);
            }
            else
            {
                Rectangle DestRect = new Rectangle(0, 0, this.Width, this.Height);
                MergedGraphic.DrawImage(ForeImg, DestRect, 0, 0, this.Width, this.Height, GraphicsUnit.Pixel, MergeAttr);
            }
            MergedGraphic.Dispose();
            ForeImg.Dispose();
            return ReturnMergedImg;
        }

        /// <summary>
        /// Same composition as GetMergedImage, but it always uses the colour key, whatever the
        /// layer's opacity, so strokes keep their full alpha.
        /// </summary>
        public System.Drawing.Bitmap GetMergedImageNoSemiTransparent()
        {
            // merge back and fore
            Bitmap ReturnMergedImg = null;
            Graphics MergedGraphic = null;
            Bitmap ForeImg = null;

            ReturnMergedImg = GetBackgroundImage();
            ForeImg = GetForegroundImage();

            MergedGraphic = Graphics.FromImage(ReturnMergedImg);
            Rectangle DestRect = new Rectangle(0, 0, this.Width, this.Height);
            MergedGraphic.DrawImage(ForeImg, DestRect, 0, 0, this.Width, this.Height, GraphicsUnit.Pixel, MergeAttr);
            MergedGraphic.Dispose();
            ForeImg.Dispose();
    
            return ReturnMergedImg;
        }

        // Reg Mouse Hook
        private void RegMouseHook()
        {
            // Keeping the delegate in a field keeps it referenced for as long as the form lives,
            // since native code holds only a function pointer to it.
            MouseHookDelegate = new HookProcDelegate(MouseHookProc);
            IntPtr hInstance = System.Runtime.InteropServices.Marshal.GetHINSTANCE(System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0]);
            // Thread id 0 hooks mouse input for every thread on the desktop, as a low-level hook
            // requires.
            MouseHookHandle = CanvasTool.Module1.SetWindowsHookExW(WH_MOUSE_LL, MouseHookDelegate, hInstance, 0);
        }

        /// <summary>
        /// Low-level mouse hook: left button down, move and up at the screen point that the
        /// MSLLHOOKSTRUCT starts with go into the same handling as a touch. Nothing is swallowed.
        /// </summary>
        private int MouseHookProc(int nCode, int wParam, IntPtr lParam)
        {
            // X and Y are screen coordinates; TFormPaintDc.TouchF converts them to its own client
            // area.
            CanvasTool.tOTM_Touch Touch = new CanvasTool.tOTM_Touch();
            Touch.X = System.Runtime.InteropServices.Marshal.ReadInt32(lParam, 0);
            Touch.Y = System.Runtime.InteropServices.Marshal.ReadInt32(lParam, 4);
            // Other messages match no case and leave Status as new tOTM_Touch set it; only
            // HC_ACTION calls with a nonzero status are forwarded.
            switch (wParam)
            {
                case WM_LBUTTONDOWN:
                    Touch.Status = CanvasTool.tOTM_Touch.DOWN;
                    break;
                case WM_MOUSEMOVE:
                    Touch.Status = CanvasTool.tOTM_Touch.MOVE;
                    break;
                case WM_LBUTTONUP:
                    Touch.Status = CanvasTool.tOTM_Touch.UP;
                    break;
            }
            if (HC_ACTION == nCode && 0 != Touch.Status)
            {
                frmPaintDc.TouchF(Touch);
            }
            return 0;
        }

        private void TFormPaint_Load(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Waits until frmPaintDc.IsBusy clears, then holds the flag while the layer is brought to
        /// the front and painted with the fully opaque merged picture.
        /// </summary>
        private void TFormPaint_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            Bitmap bm = null;
            for (; frmPaintDc.IsBusy; ) ;

            frmPaintDc.IsBusy = true;
            bm = this.GetMergedImageNoSemiTransparent();
            frmPaintDc.BringToFront();
            frmPaintDc.DrawImageOnPaint(bm);
            frmPaintDc.IsBusy = false;
        }

        private void TFormPaint_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {

        }

        private void TFormPaint_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {

        }

        /// <summary>
        /// A user close shuts the whole program through the main form.
        /// </summary>
        private void TFormPaint_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (CloseReason.UserClosing == e.CloseReason)
            {
                frmMain.Close();
            }
        }

        /// <summary>
        /// After Shown, each visible tool form refits to the new screen size, and
        /// frmMain.ChangeLayout then reapplies the current layout mode.
        /// </summary>
        private void TFormPaint_SizeChanged(object sender, System.EventArgs e)
        {
            //need to fit screen size while screen resolution has been changed while the function is shown
            if (IsShown)
            {
                if (TFormPaint.frmMain.Visible)
                {
                    frmMain.FitScreenResolution();
                }

                if (TFormPaint.frmMain.frmDefaultColorPalette.Visible)
                {
                    frmMain.frmDefaultColorPalette.FitScreenResolution();
                }

                if (TFormPaint.frmMain.frmTool.Visible)
                {
                    frmMain.frmTool.FitScreenResolution();
                    // Once the tool strip has rebuilt its images, the colour pane button is set
                    // bright again while the default palette is open.
                    if (TFormPaint.frmMain.frmDefaultColorPalette.Visible)
                    {
                        frmMain.frmTool.ChangePicColorPaneBright();
                    }
                }

                if (TFormPaint.frmMain.frmAdvancedColorPalette.Visible)
                {
                    frmMain.frmAdvancedColorPalette.FitScreenResolution();
                }

                if (TFormPaint.frmMain.frmBrowse.Visible)
                {
                    frmMain.frmBrowse.FitScreenResolution();
                }

                if (TFormPaint.frmMain.frmEraserSize.Visible)
                {
                    frmMain.frmEraserSize.FitScreenResolution();
                }

                if (TFormPaint.frmMain.frmNewPage.Visible)
                {
                    frmMain.frmNewPage.FitScreenResolution();
                }

                if (TFormPaint.frmMain.frmPenSize.Visible)
                {
                    frmMain.frmPenSize.FitScreenResolution();
                }

                frmMain.ChangeLayout(frmMain.LayoutMode);                
            }
        }

        private void TFormPaint_Shown(object sender, System.EventArgs e)
        {
            IsShown = true;
        }

       
    }
}
