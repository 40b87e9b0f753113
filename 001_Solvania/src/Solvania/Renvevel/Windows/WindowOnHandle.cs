/*
 * Wraps an existing native window handle as a Window and looks up the matching native window
 * object on request.
 */
namespace Solvania.Renvevel.Windows;

internal class WindowOnHandle : Window
{
    public unsafe WindowOnHandle(HWND__* hWnd)
        : base(hWnd, true)
    {
    }

    internal override unsafe CWnd* GetWnd()
    {
        global::System.IntPtr unmanagedObject = base.UnmanagedObject;
        CWnd* result = Module1.WindowFromHandle((HWND__*)unmanagedObject);
        // Keeps this wrapper from being finalized until the native lookup with the raw handle has
        // returned.
        global::System.GC.KeepAlive(this);
        return result;
    }
}
