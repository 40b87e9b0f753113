/*
 * Marshal a string through the Unicode and ANSI contexts, release pinned and native
 * handles, and wrap a window handle.
 */
using System;
using System.Runtime.InteropServices;
using msclr.interop;
using Solvania.Renvevel.Windows;

internal static unsafe class InteropJob
{
    internal static void Run()
    {
        char* wide;
        sbyte* narrow;
        // The two string contexts write their buffer pointers into wide and narrow, and both
        // strings are read inside the using, while the marshal context is still alive.
        using (var context = new marshal_context())
        {
            context._clean_up_list.AddLast(new UnicodeStringContext(&wide, "Unicode text"));
            context._clean_up_list.AddLast(new AnsiStringContext(&narrow, "ANSI text"));
            Console.WriteLine("Marshaled: " + new string(wide) + " / " + new string(narrow));
        }

        PinnedHandle pinned;
        *(long*)&pinned = (long)GCHandle.ToIntPtr(GCHandle.Alloc(new byte[8], GCHandleType.Pinned));
        PinnedHandle.Free(&pinned);
        ATL.NativeHandle native;
        *(long*)&native = (long)Marshal.AllocHGlobal(8);
        ATL.NativeHandle.Free(&native);
        // The test is true only if both Free calls cleared the eight-byte values they were given,
        // as FreePinnedHandle and FreeNativeHandle do after releasing a non-zero handle.
        Console.WriteLine("Handles released: " + (*(long*)&pinned == 0 && *(long*)&native == 0));

        CWnd* wnd = new WindowOnHandle((HWND__*)0x1000).GetWnd();
        // m_hWnd is the handle that the window object stands for; Module1.WindowFromHandle gives
        // the same CWnd for every request on one handle.
        Console.WriteLine("Window object of handle 0x1000: 0x" + ((long)wnd->m_hWnd).ToString("x"));
    }
}
