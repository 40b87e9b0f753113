/*
 * Walks the host's recent documents in the host's order. With pinned items the pinned documents
 * come first; without them they are left out.
 */
using System;
using System.Collections.Generic;

namespace Solvania.Renvevel.ApplicationServices;

internal sealed unsafe class RecentDocumentIterator
{
    private readonly List<IntPtr> m_docs = new List<IntPtr>();
    private int m_index = -1;

    internal RecentDocumentIterator(bool usePinnedItems)
    {
        int count = Module1.gcapRecentDocCount();
        if (usePinnedItems)
        {
            for (int i = 0; i < count; i++)
                if (Module1.gcapRecentDocAt(i)->m_pinned != 0)
                    m_docs.Add((IntPtr)Module1.gcapRecentDocAt(i));
        }
        for (int i = 0; i < count; i++)
            if (Module1.gcapRecentDocAt(i)->m_pinned == 0)
                m_docs.Add((IntPtr)Module1.gcapRecentDocAt(i));
    }

    internal bool MoveNext()
    {
        return ++m_index < m_docs.Count;
    }

    internal object Current
    {
        get { return new RecentDocument((GcApRecentDocument*)m_docs[m_index]); }
    }
}
