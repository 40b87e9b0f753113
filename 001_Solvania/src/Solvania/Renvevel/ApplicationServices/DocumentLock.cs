/*
 * A lock on a document, taken by Document.LockDocument and released by Dispose. Read locks share
 * the document; a write lock has it alone.
 */
using System;
using Solvania.Renvevel.Runtime;

namespace Solvania.Renvevel.ApplicationServices;

public enum DocumentLockMode
{
    NotLocked = 0,
    Write = 1,
    Read = 2,
}

public sealed class DocumentLock : IDisposable
{
    private Document m_document;

    internal DocumentLock(Document document)
    {
        m_document = document;
    }

    /// <summary>
    /// Releases the lock once; later calls do nothing.
    /// </summary>
    public unsafe void Dispose()
    {
        if (m_document == null)
            return;
        GcApDocument* doc = m_document.GetImpObj();
        m_document = null;
        Interop.Check(Module1.gcapDocUnlock(doc));
    }
}
