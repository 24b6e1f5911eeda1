// Stand-in for the Windows handle types of Canvas's native helper module (CanvasTool).
// Canvas only passes pointers to them around, so they carry no fields.
namespace CanvasTool
{
    public struct HWND__
    {
    }

    public struct HDC__
    {
    }

    public struct HBITMAP__
    {
    }
}
