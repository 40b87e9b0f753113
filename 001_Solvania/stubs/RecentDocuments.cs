/*
 * STAND-IN for the CAD host program, which is not rebuilt: its list of recent documents, most
 * recent first, with their pinned flags, and the reactors it tells of each change.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Solvania.Renvevel.ApplicationServices;

/// <summary>
/// One recent document as the host keeps it. m_rx comes first so that Host.New can make the record
/// (zeroed, holding one reference) and gcrxRelease can free it. m_fileName is a null-terminated
/// UTF-16 string in native memory that the record owns, and m_pinned is 0 or 1.
/// </summary>
internal unsafe struct GcApRecentDocument
{
    public GcRxObject m_rx;
    public char* m_fileName;
    public byte m_pinned;
}

internal static unsafe partial class Host
{
    /// <summary>
    /// Native pointers to the records, with index 0 being the most recently opened document.
    /// </summary>
    internal static readonly List<IntPtr> s_recentDocuments = new List<IntPtr>();
    internal static readonly List<IntPtr> s_recentReactors = new List<IntPtr>();

    /// <summary>
    /// Scans the list in order and gives the first record whose name matches, ignoring case, so
    /// "T1.DWG" finds "t1.dwg". Gives null when no record matches.
    /// </summary>
    private static GcApRecentDocument* FindRecent(string fileName)
    {
        foreach (IntPtr doc in s_recentDocuments)
            if (string.Equals(new string(((GcApRecentDocument*)doc)->m_fileName), fileName, StringComparison.OrdinalIgnoreCase))
                return (GcApRecentDocument*)doc;
        return null;
    }

    private static void ReportRecent(GcApRecentDocument* doc, Action<IntPtr, IntPtr> report)
    {
        // Walks a copy of the reactor list, so a reactor that registers another during a report
        // cannot break the loop; one added that way is not told of this change.
        foreach (IntPtr reactor in s_recentReactors.ToArray())
            report(reactor, (IntPtr)doc);
    }

    /// <summary>
    /// Puts a document at the front of the list, adding it when it is not there yet.
    /// </summary>
    internal static void OpenRecentDocument(string fileName)
    {
        GcApRecentDocument* doc = FindRecent(fileName);
        if (doc != null)
        {
            // An existing record is moved rather than duplicated: with t3, t2, t1 in the list,
            // opening t1 gives t1, t3, t2. Its reactors get documentMovedToFront, not
            // documentAdded.
            s_recentDocuments.Remove((IntPtr)doc);
            s_recentDocuments.Insert(0, (IntPtr)doc);
            ReportRecent(doc, (r, d) => ((RecentDocumentReactor*)r)->documentMovedToFront((GcApRecentDocument*)d));
            return;
        }
        doc = New<GcApRecentDocument>();
        doc->m_fileName = (char*)Marshal.StringToHGlobalUni(fileName);
        s_recentDocuments.Insert(0, (IntPtr)doc);
        ReportRecent(doc, (r, d) => ((RecentDocumentReactor*)r)->documentAdded((GcApRecentDocument*)d));
    }

    internal static void RemoveRecentDocument(string fileName)
    {
        GcApRecentDocument* doc = FindRecent(fileName);
        if (doc == null)
            return;
        s_recentDocuments.Remove((IntPtr)doc);
        ReportRecent(doc, (r, d) => ((RecentDocumentReactor*)r)->documentRemoved((GcApRecentDocument*)d));
        // The name is freed only after the reactors have been told, since they may read the record
        // while the report runs. The release then drops the reference that New gave.
        Marshal.FreeHGlobal((IntPtr)doc->m_fileName);
        Module1.gcrxRelease((GcRxObject*)doc);
    }

    internal static void PinRecentDocument(string fileName, bool pinned)
    {
        GcApRecentDocument* doc = FindRecent(fileName);
        if (doc == null)
            return;
        // The flag is set and reported even when it already had this value.
        doc->m_pinned = (byte)(pinned ? 1 : 0);
        ReportRecent(doc, (r, d) => ((RecentDocumentReactor*)r)->documentPinStateChanged((GcApRecentDocument*)d));
    }

    internal static void SaveRecentDocument(string fileName)
    {
        // Saving and closing only notify the reactors; the list order stays the same, and an
        // unknown name is ignored.
        GcApRecentDocument* doc = FindRecent(fileName);
        if (doc != null)
            ReportRecent(doc, (r, d) => ((RecentDocumentReactor*)r)->documentSaved((GcApRecentDocument*)d));
    }

    internal static void CloseRecentDocument(string fileName)
    {
        GcApRecentDocument* doc = FindRecent(fileName);
        if (doc != null)
            ReportRecent(doc, (r, d) => ((RecentDocumentReactor*)r)->documentClosed((GcApRecentDocument*)d));
    }
}

internal static unsafe partial class Module1
{
    internal static int gcapRecentDocCount()
    {
        return Host.s_recentDocuments.Count;
    }

    internal static GcApRecentDocument* gcapRecentDocAt(int index)
    {
        // The index is not checked here, so any value outside 0 to Count - 1 makes the List
        // indexer throw.
        return (GcApRecentDocument*)Host.s_recentDocuments[index];
    }

    internal static void gcapRecentDocAddReactor(RecentDocumentReactor* reactor)
    {
        // Adding the same reactor twice makes it hear every change twice.
        Host.s_recentReactors.Add((IntPtr)reactor);
    }
}
