/*
 * The native reactor that RecentDocumentCollection registers with the host; the host calls it for
 * each change of its recent documents, and it hands the change on to the collection.
 */
using System;
using System.Runtime.InteropServices;

namespace Solvania.Renvevel.ApplicationServices;

internal unsafe struct RecentDocumentReactor
{
    public IntPtr m_collection;

    private RecentDocumentCollection Collection
    {
        get { return (RecentDocumentCollection)GCHandle.FromIntPtr(m_collection).Target; }
    }

    internal void documentAdded(GcApRecentDocument* doc) { Collection.OnDocumentAdded(doc); }
    internal void documentRemoved(GcApRecentDocument* doc) { Collection.OnDocumentRemoved(doc); }
    internal void documentMovedToFront(GcApRecentDocument* doc) { Collection.OnDocumentMovedToFront(doc); }
    internal void documentSaved(GcApRecentDocument* doc) { Collection.OnDocumentSaved(doc); }
    internal void documentClosed(GcApRecentDocument* doc) { Collection.OnDocumentClosed(doc); }
    internal void documentPinStateChanged(GcApRecentDocument* doc) { Collection.OnDocumentPinStateChanged(doc); }
}
