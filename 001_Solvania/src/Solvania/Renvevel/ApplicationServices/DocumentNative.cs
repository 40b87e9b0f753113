/*
 * The rest of Document: creating the wrapper, locking through the host, its database, and the
 * native reactor that the event accessors register.
 */
using System;
using System.Runtime.InteropServices;
using Solvania.Renvevel.DatabaseServices;
using Solvania.Renvevel.Runtime;

namespace Solvania.Renvevel.ApplicationServices;

public sealed partial class Document
{
    /// <summary>
    /// The host owns its documents, so the wrapper never releases them.
    /// </summary>
    private Document(IntPtr unmanagedPointer, bool autoDelete)
        : base(unmanagedPointer, autoDelete)
    {
    }

    internal static unsafe Document Create(GcApDocument* doc)
    {
        return doc == null ? null : new Document((IntPtr)doc, false);
    }

    /// <summary>
    /// Asks the host for a lock of the given mode; a refused lock raises its error status.
    /// </summary>
    public unsafe DocumentLock LockDocument(DocumentLockMode lockMode, string globalCommandName, string localCommandName, bool promptIfFails)
    {
        Interop.Check(Module1.gcapDocLock(GetImpObj(), (int)lockMode, globalCommandName, localCommandName, promptIfFails));
        return new DocumentLock(this);
    }

    public unsafe DocumentLockMode LockMode(bool includeMyLocks)
    {
        return (DocumentLockMode)Module1.gcapDocLockMode(GetImpObj(), includeMyLocks);
    }

    private unsafe Database TryGetDatabase()
    {
        void* db = Module1.gcapDocDatabase(GetImpObj());
        return db == null ? null : new Database((IntPtr)db, false);
    }

    /// <summary>
    /// A disposed editor is dropped, so the next read of Editor builds a new one.
    /// </summary>
    private void CommandContextDisposed(object sender, EventArgs e)
    {
        m_editor = null;
    }

    /// <summary>
    /// Registers the reactor with the host on the first event that gets a handler, and marks the
    /// event in it.
    /// </summary>
    internal unsafe void reactorAddRef(long eventValue)
    {
        if (m_editorReactor == null)
        {
            m_editorReactor = (CDocumentReactor*)Marshal.AllocHGlobal(sizeof(CDocumentReactor));
            m_editorReactor->m_document = GCHandle.ToIntPtr(GCHandle.Alloc(this));
            m_editorReactor->m_events = 0;
            Module1.gcapDocAddReactor(GetImpObj(), m_editorReactor);
        }
        m_editorReactor->m_events |= eventValue;
    }

    /// <summary>
    /// Unmarks the event and removes the reactor from the host once no event is marked.
    /// </summary>
    internal unsafe void reactorRelease(long eventValue)
    {
        if (m_editorReactor == null)
            return;
        m_editorReactor->m_events &= ~eventValue;
        if (m_editorReactor->m_events != 0)
            return;
        Module1.gcapDocRemoveReactor(GetImpObj(), m_editorReactor);
        GCHandle.FromIntPtr(m_editorReactor->m_document).Free();
        Marshal.FreeHGlobal((IntPtr)m_editorReactor);
        m_editorReactor = null;
    }
}
