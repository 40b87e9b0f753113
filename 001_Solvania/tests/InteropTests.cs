/*
 * Checks the native interop helpers: string contexts that copy a managed string to native memory
 * and free it through a marshal_context, handle structs freed and zeroed in place, and
 * WindowOnHandle mapping a window handle to one CWnd.
 */
using System;
using System.Runtime.InteropServices;
using msclr.interop;
using Solvania.Renvevel.Windows;
using Xunit;

public unsafe class InteropTests
{
    [Fact]
    public void StringsMarshalThroughBothContextsAndAreFreed()
    {
        char* wide;
        sbyte* narrow;
        // Each context writes the address of its native copy into the pointer it is given.
        // Disposing the marshal_context frees both contexts, which must leave the Unicode
        // context's _ip at zero.
        var unicode = new UnicodeStringContext(&wide, "Layer 0");
        var ansi = new AnsiStringContext(&narrow, "Layer 0");
        Assert.Equal("Layer 0", new string(wide));
        Assert.Equal("Layer 0", new string(narrow));
        var context = new marshal_context();
        context._clean_up_list.AddLast(unicode);
        context._clean_up_list.AddLast(ansi);
        context.Dispose();
        Assert.Equal(IntPtr.Zero, (IntPtr)typeof(UnicodeStringContext).GetField("_ip",
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(unicode));
    }

    [Fact]
    public void HandlesAreReleasedAndCleared()
    {
        PinnedHandle pinned;
        *(long*)&pinned = (long)GCHandle.ToIntPtr(GCHandle.Alloc(new byte[4], GCHandleType.Pinned));
        // The struct is filled by writing its 8 raw bytes with a pinned GCHandle. Free must
        // release the handle and zero those bytes.
        PinnedHandle.Free(&pinned);
        Assert.Equal(0L, *(long*)&pinned);

        ATL.NativeHandle native;
        *(long*)&native = (long)Marshal.AllocHGlobal(16);
        ATL.NativeHandle.Free(&native);
        Assert.Equal(0L, *(long*)&native);
    }

    [Fact]
    public void WindowOnHandleGivesTheSameWindowObjectForItsHandle()
    {
        // Two wrappers of the same handle must return the same CWnd pointer, and a null handle
        // must give a null CWnd.
        var hWnd = (HWND__*)0x1234;
        var window = new WindowOnHandle(hWnd);
        CWnd* wnd = window.GetWnd();
        Assert.True(wnd->m_hWnd == hWnd);
        Assert.True(new WindowOnHandle(hWnd).GetWnd() == wnd);
        Assert.True(new WindowOnHandle(null).GetWnd() == null);
    }
}
