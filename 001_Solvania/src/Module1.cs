/*
 * The library's own native helpers: releasing marshaled strings and handles, and mapping a window
 * handle to its native window object. The host's functions in Module1 are in stubs/.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal static unsafe partial class Module1
{
    private static readonly Dictionary<IntPtr, IntPtr> s_windows = new Dictionary<IntPtr, IntPtr>();

    /// <summary>
    /// Frees an ANSI buffer that AnsiStringContext allocated.
    /// </summary>
    internal static void FreeAnsiString(sbyte* ptr)
    {
        Marshal.FreeHGlobal((IntPtr)ptr);
    }

    /// <summary>
    /// Releases the GCHandle held by a PinnedHandle and clears it.
    /// </summary>
    internal static void FreePinnedHandle(PinnedHandle* handle)
    {
        long* value = (long*)handle;
        if (*value != 0)
        {
            GCHandle.FromIntPtr((IntPtr)(*value)).Free();
            *value = 0;
        }
    }

    /// <summary>
    /// Frees the native memory handle held by an ATL NativeHandle and clears it.
    /// </summary>
    internal static void FreeNativeHandle(ATL.NativeHandle* handle)
    {
        long* value = (long*)handle;
        if (*value != 0)
        {
            Marshal.FreeHGlobal((IntPtr)(*value));
            *value = 0;
        }
    }

    /// <summary>
    /// Gives the native window object of a window handle, making it on the first request; the
    /// same handle always gives the same object. A null handle has none.
    /// </summary>
    internal static CWnd* WindowFromHandle(HWND__* hWnd)
    {
        if (hWnd == null)
            return null;
        lock (s_windows)
        {
            IntPtr wnd;
            if (!s_windows.TryGetValue((IntPtr)hWnd, out wnd))
            {
                wnd = Marshal.AllocHGlobal(sizeof(CWnd));
                ((CWnd*)wnd)->m_hWnd = hWnd;
                s_windows.Add((IntPtr)hWnd, wnd);
            }
            return (CWnd*)wnd;
        }
    }

    /// <summary>
    /// Empties the map of a RecentDocumentCollection.
    /// </summary>
    internal static void ClearMap(std.tree* map)
    {
        if (map != null && map->m_entries != IntPtr.Zero)
            ((System.Collections.IDictionary)GCHandle.FromIntPtr(map->m_entries).Target).Clear();
    }
}
