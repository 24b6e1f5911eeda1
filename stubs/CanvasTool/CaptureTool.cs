// Stand-in for the desktop capture of Canvas's native helper module: it reads the X11 screen.
using System.Drawing;
using System.Windows.Forms;

namespace CanvasTool
{
    public static class CaptureTool
    {
        public static Bitmap GetDesktopWindowCaptureAsBitmap()
        {
            Rectangle screen = Screen.PrimaryScreen.Bounds;
            Bitmap capture = new Bitmap(screen.Width, screen.Height);
            Module1.CopyWindow(Module1.XDefaultRootWindow(Module1.Display), screen.X, screen.Y, screen.Width, screen.Height, capture, 0, 0);
            return capture;
        }
    }
}
