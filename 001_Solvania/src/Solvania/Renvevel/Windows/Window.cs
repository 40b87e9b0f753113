/*
 * Wraps a native window handle. GetWnd gives the native window object behind it; this base knows
 * none, and WindowOnHandle looks it up.
 */
using Solvania.Renvevel.Runtime;

namespace Solvania.Renvevel.Windows;

public class Window : DisposableWrapper
{
    internal unsafe Window(HWND__* hWnd, bool autoDelete)
        : base((global::System.IntPtr)hWnd, autoDelete)
    {
    }

    internal virtual unsafe CWnd* GetWnd()
    {
        return null;
    }

    protected override void DeleteUnmanagedObject()
    {
    }
}
