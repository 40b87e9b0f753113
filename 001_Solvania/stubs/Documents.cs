/*
 * STAND-IN for the CAD host program, which is not rebuilt: its documents. It keeps the open
 * documents with their database, lock and registered reactors, runs the commands typed on
 * standard input and reports each step to the document's reactors, and runs application-context
 * callbacks. Commands are the names a plug-in adds to Host.Commands.
 */
using System;
using System.Collections.Generic;
using Solvania.Renvevel.ApplicationServices;
using Solvania.Renvevel.EditorInput;

internal struct GcDbDatabase
{
    public GcRxObject m_rx;
}

internal unsafe struct GcApDocument
{
    public GcRxObject m_rx;
    public GcDbDatabase* m_database;
    public int m_lockMode;
    public int m_lockCount;
}

internal struct GcApLongTransactionManager
{
    public GcRxObject m_rx;
}

internal static unsafe partial class Host
{
    private static GcApDocument* s_current;
    private static GcApLongTransactionManager* s_longTransactionManager;
    internal static readonly Dictionary<IntPtr, List<IntPtr>> s_documentReactors = new Dictionary<IntPtr, List<IntPtr>>();

    /// <summary>
    /// The commands the host knows, by upper-case name; a command that throws
    /// OperationCanceledException is cancelled, any other exception fails it.
    /// </summary>
    internal static readonly Dictionary<string, Action> Commands = new Dictionary<string, Action>();

    /// <summary>
    /// The current document, opened with its database on first use.
    /// </summary>
    internal static IntPtr CurrentDocument()
    {
        if (s_current == null)
        {
            s_current = New<GcApDocument>();
            s_current->m_database = New<GcDbDatabase>();
        }
        return (IntPtr)s_current;
    }

    internal static IntPtr LongTransactionManager()
    {
        if (s_longTransactionManager == null)
            s_longTransactionManager = New<GcApLongTransactionManager>();
        return (IntPtr)s_longTransactionManager;
    }

    /// <summary>
    /// Reports one event of a document to the reactors registered on it.
    /// </summary>
    internal static void ReportDocumentEvent(IntPtr doc, long eventValue, EventArgs e)
    {
        if (!s_documentReactors.TryGetValue(doc, out List<IntPtr> reactors))
            return;
        foreach (IntPtr reactor in reactors.ToArray())
            ((CDocumentReactor*)reactor)->Notify(eventValue, e);
    }

    /// <summary>
    /// Reads one command line and runs it, leaving the quiescent state while it runs; commands
    /// that it queued run after it.
    /// </summary>
    internal static void RunCommand(IntPtr doc)
    {
        string line = ReadLine("Command: ");
        if (string.IsNullOrWhiteSpace(line))
            return;
        ReportInputContext(GsInputContextTypes.leavingQuiescentState, EventArgs.Empty);
        RunCommandLine(doc, line);
        RunQueuedCommands(doc);
        ReportInputContext(GsInputContextTypes.enteredQuiescentState, EventArgs.Empty);
    }

    /// <summary>
    /// Runs a command line: a line in parentheses is a Lisp expression, a name the host does not
    /// know is reported as unknown. Returns whether a command ran to its end.
    /// </summary>
    internal static bool RunCommandLine(IntPtr doc, string line)
    {
        line = line.Trim();
        if (line.StartsWith("("))
        {
            ReportDocumentEvent(doc, 128, new LispWillStartEventArgs(line));
            ReportDocumentEvent(doc, line.EndsWith(")") ? 512 : 64, EventArgs.Empty);
            return false;
        }
        string name = line.ToUpperInvariant();
        if (!Commands.TryGetValue(name, out Action command))
        {
            ReportDocumentEvent(doc, 32, new UnknownCommandEventArgs(name));
            return false;
        }
        var args = new CommandEventArgs(name);
        ReportDocumentEvent(doc, 16, args);
        try
        {
            command();
            ReportDocumentEvent(doc, 8, args);
            return true;
        }
        catch (OperationCanceledException)
        {
            ReportDocumentEvent(doc, 4, args);
        }
        catch (Exception)
        {
            ReportDocumentEvent(doc, 2, args);
        }
        return false;
    }

    internal static bool HasDocument()
    {
        return s_current != null;
    }

    /// <summary>
    /// Closes a document unless a BeginDocumentClose handler vetoes it; returns whether it closed.
    /// </summary>
    internal static bool CloseDocument(IntPtr doc)
    {
        var args = new DocumentBeginCloseEventArgs();
        ReportDocumentEvent(doc, 256, args);
        if (args.IsVetoed)
        {
            ReportDocumentEvent(doc, 1024, EventArgs.Empty);
            return false;
        }
        ReportDocumentEvent(doc, 2048, EventArgs.Empty);
        s_documentReactors.Remove(doc);
        if ((GcApDocument*)doc == s_current)
            s_current = null;
        Module1.gcrxRelease((GcRxObject*)((GcApDocument*)doc)->m_database);
        Module1.gcrxRelease((GcRxObject*)doc);
        return true;
    }

    internal static void SwitchLayout(IntPtr doc, string layoutName)
    {
        ReportDocumentEvent(doc, 131072, new LayoutSwitchingEventArgs(layoutName));
        ReportDocumentEvent(doc, 65536, new LayoutSwitchedEventArgs(layoutName));
    }

    internal static void RunModelessOperation(IntPtr doc, string context, Action operation)
    {
        var args = new ModelessOperationEventArgs(context);
        ReportDocumentEvent(doc, 262144, args);
        operation();
        ReportDocumentEvent(doc, 524288, args);
    }
}

internal static unsafe partial class Module1
{
    /// <summary>
    /// Read locks share a document; a write lock, or any lock beside one, is refused.
    /// </summary>
    internal static int gcapDocLock(GcApDocument* doc, int mode, string globalCommandName, string localCommandName, bool prompt)
    {
        if (doc->m_lockCount > 0 && (mode != (int)DocumentLockMode.Read || doc->m_lockMode != mode))
            return (int)Solvania.Renvevel.Runtime.ErrorStatus.LockViolation;
        doc->m_lockMode = mode;
        doc->m_lockCount++;
        return 0;
    }

    internal static int gcapDocUnlock(GcApDocument* doc)
    {
        if (doc->m_lockCount == 0)
            return (int)Solvania.Renvevel.Runtime.ErrorStatus.LockViolation;
        if (--doc->m_lockCount == 0)
            doc->m_lockMode = (int)DocumentLockMode.NotLocked;
        return 0;
    }

    /// <summary>
    /// All locks of the stand-in are the caller's own.
    /// </summary>
    internal static int gcapDocLockMode(GcApDocument* doc, bool includeMyLocks)
    {
        return includeMyLocks ? doc->m_lockMode : (int)DocumentLockMode.NotLocked;
    }

    internal static void* gcapDocDatabase(GcApDocument* doc)
    {
        return doc->m_database;
    }

    internal static void gcapDocAddReactor(GcApDocument* doc, CDocumentReactor* reactor)
    {
        if (!Host.s_documentReactors.TryGetValue((IntPtr)doc, out List<IntPtr> reactors))
            Host.s_documentReactors[(IntPtr)doc] = reactors = new List<IntPtr>();
        reactors.Add((IntPtr)reactor);
    }

    internal static void gcapDocRemoveReactor(GcApDocument* doc, CDocumentReactor* reactor)
    {
        if (Host.s_documentReactors.TryGetValue((IntPtr)doc, out List<IntPtr> reactors))
            reactors.Remove((IntPtr)reactor);
    }

    /// <summary>
    /// The stand-in's application context is the caller's own thread, so the callback runs at once.
    /// </summary>
    internal static void gcapExecuteInApplicationContext(Action<IntPtr> callback, IntPtr data)
    {
        callback(data);
    }
}
