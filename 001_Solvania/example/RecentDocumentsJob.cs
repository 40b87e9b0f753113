/*
 * The host's recent documents as RecentDocumentCollection.Instance, kept in step with what
 * the host reports.
 */
using System;
using System.Linq;
using Solvania.Renvevel.ApplicationServices;

internal static class RecentDocumentsJob
{
    internal static void Run()
    {
        Host.OpenRecentDocument("plan.dwg");
        Host.OpenRecentDocument("section.dwg");
        // Two documents are in the list before Instance is first read.
        RecentDocumentCollection recent = RecentDocumentCollection.Instance;
        recent.DocumentClosed += (s, e) => Console.WriteLine("DocumentClosed: " + e.RecentDocument.FileName);
        // Print enumerates the collection anew on each call, so each line shows the list after the
        // host call just before it.
        Print(recent);
        Host.OpenRecentDocument("detail.dwg");
        Host.OpenRecentDocument("plan.dwg");
        Print(recent);
        // RecentDocumentIterator leaves pinned documents out unless usePinnedItems is set, and
        // puts them first when it is.
        Host.PinRecentDocument("section.dwg", true);
        Print(recent);
        recent.UsePinnedItems = true;
        Print(recent);
        Host.RemoveRecentDocument("detail.dwg");
        Print(recent);
        // If the host reports this close, the DocumentClosed handler attached above prints
        // plan.dwg.
        Host.CloseRecentDocument("plan.dwg");
    }

    private static void Print(RecentDocumentCollection recent)
    {
        // A pinned entry is marked " (pinned)" after its file name.
        Console.WriteLine("Recent documents: " + string.Join(", ", recent.Select(d => d.FileName + (d.IsPinned ? " (pinned)" : ""))));
    }
}
