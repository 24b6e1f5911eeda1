// Stand-in for Canvas's native helper module (CanvasTool.Module1): the Windows API calls
// (user32/gdi32) and the touch panel driver registration that Canvas makes, done on Mono and
// X11 with Windows Forms, System.Drawing and Xlib. It keeps the screen sizes the forms last fitted.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CanvasTool
{
    public static unsafe class Module1
    {
        public static bool bt;
        public static bool Call_From_Touch;
        public static int bp, bo, bk, bl, bv, bu, cc, cb, br, bq;
        public static int ToolbarWidth, ToolbarHeight, ScreenToolWidth, ScreenToolHeight;

        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;

        private static Delegate TouchFunc;
        // The object selected into each memory DC, and the drawable view of each bitmap handle.
        private static readonly Dictionary<IntPtr, IntPtr> Selected = new Dictionary<IntPtr, IntPtr>();
        private static readonly Dictionary<IntPtr, Bitmap> Bitmaps = new Dictionary<IntPtr, Bitmap>();

        [DllImport("gdiplus")]
        private static extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, IntPtr scan0, out IntPtr bitmap);

        [DllImport("libX11")]
        private static extern IntPtr XGetImage(IntPtr display, IntPtr drawable, int x, int y, uint width, uint height, UIntPtr plane_mask, int format);

        [DllImport("libX11")]
        private static extern int XDestroyImage(IntPtr image);

        [DllImport("libX11")]
        internal static extern IntPtr XDefaultRootWindow(IntPtr display);

        [DllImport("libXcomposite.so.1")]
        private static extern void XCompositeRedirectSubwindows(IntPtr display, IntPtr window, int update);

        /// <summary>
        /// The X connection that Windows Forms draws through under Mono, so that reads follow its
        /// drawing in order.
        /// </summary>
        internal static IntPtr Display
        {
            get
            {
                return (IntPtr)typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11")
                    .GetField("DisplayHandle", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            }
        }

        /// <summary>
        /// 0 and 1 are the primary screen's width and height in pixels.
        /// </summary>
        public static int GetSystemMetrics(int nIndex)
        {
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            return nIndex == 0 ? screen.Width : nIndex == 1 ? screen.Height : 0;
        }

        /// <summary>
        /// A window's DC is named by the window's handle. As a Windows layered window does, every
        /// window then keeps its own pixels, even where others cover it (X Composite, automatic).
        /// </summary>
        public static HDC__* GetDC(HWND__* hWnd)
        {
            XCompositeRedirectSubwindows(Display, XDefaultRootWindow(Display), 0);
            return (HDC__*)hWnd;
        }

        public static HDC__* CreateCompatibleDC(HDC__* hdc)
        {
            return (HDC__*)Marshal.AllocHGlobal(1);
        }

        /// <summary>
        /// The handle is the native GDI+ bitmap, as Image.FromHbitmap takes it under Mono. A managed
        /// Bitmap over the same pixel memory is what BitBlt draws into.
        /// </summary>
        public static HBITMAP__* CreateCompatibleBitmap(HDC__* hdc, int cx, int cy)
        {
            IntPtr scan0 = Marshal.AllocHGlobal(cx * cy * 4);
            IntPtr bitmap;
            if (GdipCreateBitmapFromScan0(cx, cy, cx * 4, (int)PixelFormat.Format32bppArgb, scan0, out bitmap) != 0)
            {
                Marshal.FreeHGlobal(scan0);
                return null;
            }
            Bitmaps[bitmap] = new Bitmap(cx, cy, cx * 4, PixelFormat.Format32bppArgb, scan0);
            return (HBITMAP__*)bitmap;
        }

        public static void* SelectObject(HDC__* hdc, void* h)
        {
            IntPtr previous;
            Selected.TryGetValue((IntPtr)hdc, out previous);
            Selected[(IntPtr)hdc] = (IntPtr)h;
            return (void*)previous;
        }

        /// <summary>
        /// Copies what the source window shows, from (x1, y1) of its client area and clipped to it,
        /// into the bitmap selected into the destination DC (SRCCOPY).
        /// </summary>
        public static int BitBlt(HDC__* hdc, int x, int y, int cx, int cy, HDC__* hdcSrc, int x1, int y1, uint rop)
        {
            Size client = Control.FromHandle((IntPtr)hdcSrc).ClientSize;
            return CopyWindow((IntPtr)hdcSrc, x1, y1, Math.Min(cx, client.Width - x1), Math.Min(cy, client.Height - y1), Bitmaps[Selected[(IntPtr)hdc]], x, y);
        }

        /// <summary>
        /// Copies a rectangle of an X window (24-bit colour, 32 bits a pixel) into target at (x, y).
        /// </summary>
        internal static int CopyWindow(IntPtr window, int x1, int y1, int cx, int cy, Bitmap target, int x, int y)
        {
            IntPtr image = XGetImage(Display, window, x1, y1, (uint)cx, (uint)cy, new UIntPtr(0xFFFFFFFF), 2 /*ZPixmap*/);
            if (image == IntPtr.Zero)
            {
                return 0;
            }
            byte* source = (byte*)Marshal.ReadIntPtr(image, 16);
            int sourceStride = Marshal.ReadInt32(image, 44);
            BitmapData data = target.LockBits(new Rectangle(x, y, cx, cy), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int row = 0; row < cy; row++)
            {
                uint* from = (uint*)(source + row * sourceStride);
                uint* to = (uint*)((byte*)data.Scan0 + row * data.Stride);
                for (int column = 0; column < cx; column++)
                {
                    to[column] = from[column] | 0xFF000000;
                }
            }
            target.UnlockBits(data);
            XDestroyImage(image);
            return 1;
        }

        /// <summary>
        /// The low-level mouse hook (WH_MOUSE_LL): the program's own mouse messages on any of its
        /// windows reach lpfn as (HC_ACTION, message, MSLLHOOKSTRUCT*) with the screen point first.
        /// </summary>
        public static int SetWindowsHookExW(int idHook, Delegate lpfn, IntPtr hmod, int dwThreadId)
        {
            Application.AddMessageFilter(new MouseHook(lpfn));
            return 1;
        }

        /// <summary>
        /// There is no touch panel here: the function is kept, and nothing calls it.
        /// </summary>
        public static void RegisterTouchFunc(Delegate touchFunc)
        {
            TouchFunc = touchFunc;
        }

        private class MouseHook : IMessageFilter
        {
            private readonly Delegate Proc;

            public MouseHook(Delegate proc)
            {
                Proc = proc;
            }

            public bool PreFilterMessage(ref Message m)
            {
                Control window = Control.FromHandle(m.HWnd);
                if ((m.Msg == WM_MOUSEMOVE || m.Msg == WM_LBUTTONDOWN || m.Msg == WM_LBUTTONUP) && window != null)
                {
                    long lParam = m.LParam.ToInt64();
                    Point point = window.PointToScreen(new Point((short)lParam, (short)(lParam >> 16)));
                    IntPtr info = Marshal.AllocHGlobal(32);
                    try
                    {
                        Marshal.WriteInt32(info, 0, point.X);
                        Marshal.WriteInt32(info, 4, point.Y);
                        Proc.DynamicInvoke(0, m.Msg, info);
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(info);
                    }
                }
                return false;
            }
        }
    }
}
