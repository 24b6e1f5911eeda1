/*
 * Declares delegate signatures for a gesture callback and a hook procedure.
 */
using System;

namespace RenriRix
{
    internal delegate void CallBackDelegate(tCYTATOR_Gesture Gesture);
    internal delegate int HookProcDelegate(int nCode, int wParam, IntPtr lParam);
}
