/*
 * Native types that the library only passes by pointer: Windows handles, the native window object
 * that a handle maps to, and a COM interface pointer.
 */
using System.Runtime.InteropServices;

internal struct HWND__
{
    public int unused;
}

internal struct HKEY__
{
    public int unused;
}

internal struct HINSTANCE__
{
    public int unused;
}

public struct IUnknown
{
    public System.IntPtr lpVtbl;
}

/// <summary>
/// The native window object of a window handle; m_hWnd is the handle it stands for.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct CWnd
{
    public HWND__* m_hWnd;
}

namespace std
{
    /// <summary>
    /// Tree base of the map below: it holds a GCHandle to the managed dictionary of its entries.
    /// </summary>
    internal struct tree
    {
        public System.IntPtr m_entries;
    }

    /// <summary>
    /// The map that RecentDocumentCollection keeps from native recent documents to their wrappers.
    /// </summary>
    internal struct map
    {
        public tree m_tree;
    }
}
