/*
 * One entry of the host's recent documents: its file name and whether it is pinned, as the host
 * reported them when the entry was read.
 */
namespace Solvania.Renvevel.ApplicationServices;

public sealed class RecentDocument
{
    internal readonly System.IntPtr m_imp;

    internal unsafe RecentDocument(GcApRecentDocument* doc)
    {
        m_imp = (System.IntPtr)doc;
        FileName = new string(doc->m_fileName);
        IsPinned = doc->m_pinned != 0;
    }

    public string FileName { get; }

    public bool IsPinned { get; }
}

public delegate void DocumentClosedEventHandler(object sender, DocumentClosedEventArgs e);
public delegate void DocumentPinStateChangedEventHandler(object sender, DocumentPinStateChangedEventArgs e);
