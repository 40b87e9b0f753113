/*
 * Lets the user work in the drawing while a modal window of a plug-in is open: the host hides the
 * window and takes input for the editor until End (or Dispose) shows the window again. The
 * handle constructor comes first: a runtime without WPF resolves it before it meets the Window one.
 */
using System;
using System.Windows.Forms;
using System.Windows.Interop;
using Solvania.Renvevel.Runtime;

namespace Solvania.Renvevel.EditorInput;

public sealed class EditorUserInteraction : IDisposable
{
    private readonly Editor m_editor;
    private IntPtr m_hwnd;

    internal unsafe EditorUserInteraction(Editor editor, IntPtr hwnd)
    {
        m_editor = editor;
        m_hwnd = hwnd;
        Interop.Check(Module1.gcedStartUserInteraction((HWND__*)hwnd));
    }

    internal EditorUserInteraction(Editor editor, Control modalForm)
        : this(editor, modalForm.Handle)
    {
    }

    internal EditorUserInteraction(Editor editor, System.Windows.Window window)
        : this(editor, new WindowInteropHelper(window).Handle)
    {
    }

    /// <summary>
    /// Ends the interaction once; later calls do nothing.
    /// </summary>
    public unsafe void End()
    {
        if (m_hwnd == IntPtr.Zero)
            return;
        Module1.gcedEndUserInteraction((HWND__*)m_hwnd);
        m_hwnd = IntPtr.Zero;
        GC.KeepAlive(m_editor);
    }

    public void Dispose()
    {
        End();
    }
}
