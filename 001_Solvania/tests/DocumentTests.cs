/*
 * xUnit tests that drive the host with calls such as typing a command, switching layouts, closing
 * a document and changing the recent list, then check what the library's Document, DocumentLock
 * and RecentDocumentCollection objects report. The tests share the host's state and Console input,
 * which is why parallel runs are turned off. Each test detaches every handler it attaches, so the
 * next test finds the same reactors registered for the document as before.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Solvania.Renvevel.ApplicationServices;
using Solvania.Renvevel.Runtime;
using Xunit;

// The host stand-in and standard input are shared by all tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DocumentTests
{
    private static Document CurrentDocument()
    {
        // Wraps the host's current document pointer, which the command, lock, layout and close
        // tests all work on.
        return Document.Create(Host.CurrentDocument());
    }

    private static List<string> RunTypedCommand(Document doc, string typed)
    {
        // Records each event as "kind NAME" in the order it is raised. The typed line goes into
        // Console input with a newline, so the host's ReadLine returns it as the command. The
        // handlers are held in locals so that the same delegates can be removed afterwards.
        var seen = new List<string>();
        CommandEventHandler willStart = (s, e) => seen.Add("start " + e.GlobalCommandName);
        CommandEventHandler ended = (s, e) => seen.Add("end " + e.GlobalCommandName);
        CommandEventHandler cancelled = (s, e) => seen.Add("cancel " + e.GlobalCommandName);
        CommandEventHandler failed = (s, e) => seen.Add("fail " + e.GlobalCommandName);
        UnknownCommandEventHandler unknown = (s, e) => seen.Add("unknown " + e.GlobalCommandName);
        doc.CommandWillStart += willStart;
        doc.CommandEnded += ended;
        doc.CommandCancelled += cancelled;
        doc.CommandFailed += failed;
        doc.UnknownCommand += unknown;
        Console.SetIn(new StringReader(typed + "\n"));
        Host.RunCommand(doc.UnmanagedObject);
        doc.CommandWillStart -= willStart;
        doc.CommandEnded -= ended;
        doc.CommandCancelled -= cancelled;
        doc.CommandFailed -= failed;
        doc.UnknownCommand -= unknown;
        return seen;
    }

    [Fact]
    public void TypedCommandRaisesItsEventsAndUnknownOnesAreReported()
    {
        Document doc = CurrentDocument();
        // Commands are registered under upper-case names. The first check types "testok" and
        // expects the events to carry "TESTOK".
        Host.Commands["TESTOK"] = () => { };
        // An OperationCanceledException is expected to come out as CommandCancelled, and any other
        // exception as CommandFailed.
        Host.Commands["TESTESC"] = () => throw new OperationCanceledException();
        Host.Commands["TESTBAD"] = () => throw new InvalidOperationException();
        Assert.Equal(new[] { "start TESTOK", "end TESTOK" }, RunTypedCommand(doc, "testok"));
        Assert.Equal(new[] { "start TESTESC", "cancel TESTESC" }, RunTypedCommand(doc, "TESTESC"));
        Assert.Equal(new[] { "start TESTBAD", "fail TESTBAD" }, RunTypedCommand(doc, "TESTBAD"));
        // An unknown name raises no start or end event, only UnknownCommand, with the name in
        // upper case.
        Assert.Equal(new[] { "unknown NOSUCH" }, RunTypedCommand(doc, "nosuch"));
    }

    [Fact]
    public void ConflictingLocksAreRefusedAndReadLocksShare()
    {
        Document doc = CurrentDocument();
        using (doc.LockDocument())
        {
            Assert.Equal(DocumentLockMode.Write, doc.LockMode(true));
            // While a write lock is held, a second default lock is refused with LockViolation.
            var e = Assert.Throws<Solvania.Renvevel.Runtime.Exception>(() => doc.LockDocument());
            Assert.Equal(ErrorStatus.LockViolation, e.ErrorStatus);
        }
        Assert.Equal(DocumentLockMode.NotLocked, doc.LockMode(true));
        DocumentLock first = doc.LockDocument(DocumentLockMode.Read, null, null, false);
        // Two read locks can be held together, but a write lock is still refused while any read
        // lock is held.
        DocumentLock second = doc.LockDocument(DocumentLockMode.Read, null, null, false);
        Assert.Throws<Solvania.Renvevel.Runtime.Exception>(() => doc.LockDocument());
        first.Dispose();
        // Disposing the same lock twice must not release the other read lock: the mode stays Read
        // until the second lock is disposed.
        first.Dispose();
        Assert.Equal(DocumentLockMode.Read, doc.LockMode(true));
        second.Dispose();
        Assert.Equal(DocumentLockMode.NotLocked, doc.LockMode(true));
    }

    [Fact]
    public void ReactorIsRegisteredOnlyWhileAHandlerIsAttached()
    {
        Document doc = CurrentDocument();
        IntPtr native = doc.UnmanagedObject;
        // Counts the host reactors registered for this native document. The count taken before the
        // test is the baseline, because other tests may already have some registered.
        int Registered() => Host.s_documentReactors.TryGetValue(native, out var r) ? r.Count : 0;
        int before = Registered();
        var switched = new List<string>();
        LayoutSwitchedEventHandler onSwitched = (s, e) => switched.Add(e.NewLayoutName);
        EventHandler aborted = (s, e) => switched.Add("aborted");
        doc.LayoutSwitched += onSwitched;
        doc.CloseAborted += aborted;
        // Handlers for two different events share one reactor, so the count goes up by one, not
        // two.
        Assert.Equal(before + 1, Registered());
        Host.SwitchLayout(native, "Layout1");
        doc.LayoutSwitched -= onSwitched;
        // The reactor stays while CloseAborted still has a handler. The switch to Layout2 is not
        // recorded, because LayoutSwitched no longer has a handler.
        Assert.Equal(before + 1, Registered());
        Host.SwitchLayout(native, "Layout2");
        doc.CloseAborted -= aborted;
        Assert.Equal(before, Registered());
        Assert.Equal(new[] { "Layout1" }, switched);
    }

    [Fact]
    public void VetoedCloseIsAbortedAndTheDocumentStaysOpen()
    {
        Document doc = CurrentDocument();
        var seen = new List<string>();
        DocumentBeginCloseEventHandler veto = (s, e) => e.Veto();
        EventHandler aborted = (s, e) => seen.Add("aborted");
        doc.BeginDocumentClose += veto;
        doc.CloseAborted += aborted;
        // A veto in BeginDocumentClose makes the close return false and raises CloseAborted, and
        // the document remains the current one.
        Assert.False(Host.CloseDocument(doc.UnmanagedObject));
        doc.BeginDocumentClose -= veto;
        doc.CloseAborted -= aborted;
        Assert.Equal(new[] { "aborted" }, seen);
        Assert.Equal(doc.UnmanagedObject, Host.CurrentDocument());
    }

    [Fact]
    public void ApplicationContextCallbackRunsWithItsData()
    {
        object received = null;
        DocumentCollection.ExecuteInApplicationContext(data => received = data, "data");
        Assert.Equal("data", received);
    }

    [Fact]
    public void LongTransactionManagerEventsAreNotImplemented()
    {
        // Only subscribing to the event is expected to throw NotImplementedYet; creating the
        // wrapper must succeed.
        var manager = (LongTransactionManager)DisposableWrapper.Create(typeof(LongTransactionManager), Host.LongTransactionManager(), false);
        var e = Assert.Throws<Solvania.Renvevel.Runtime.Exception>(() => manager.CheckingOut += (s, a) => { });
        Assert.Equal(ErrorStatus.NotImplementedYet, e.ErrorStatus);
    }

    [Fact]
    public void RecentDocumentsFollowTheHost()
    {
        // Clears the test names first, so entries left by an earlier run do not change the
        // expected order.
        foreach (string name in new[] { "t1.dwg", "t2.dwg", "t3.dwg" })
            Host.RemoveRecentDocument(name);
        RecentDocumentCollection recent = RecentDocumentCollection.Instance;
        // With pinned items turned off, a pinned document is left out of the enumeration; once
        // they are turned on, pinned documents come first, as the checks that follow expect.
        recent.UsePinnedItems = false;
        Host.OpenRecentDocument("t1.dwg");
        Host.OpenRecentDocument("t2.dwg");
        Host.OpenRecentDocument("t3.dwg");
        Host.OpenRecentDocument("t1.dwg");
        // Keeps only names starting with "t", so other documents in the host's list do not affect
        // the checks.
        Func<string[]> names = () => recent.Select(d => d.FileName).Where(n => n.StartsWith("t")).ToArray();
        Assert.Equal(new[] { "t1.dwg", "t3.dwg", "t2.dwg" }, names());

        Host.PinRecentDocument("t2.dwg", true);
        Assert.Equal(new[] { "t1.dwg", "t3.dwg" }, names());
        recent.UsePinnedItems = true;
        Assert.Equal(new[] { "t2.dwg", "t1.dwg", "t3.dwg" }, names());

        Host.RemoveRecentDocument("t3.dwg");
        Assert.Equal(new[] { "t2.dwg", "t1.dwg" }, names());

        RecentDocument closed = null;
        DocumentClosedEventHandler onClosed = (s, e) => closed = e.RecentDocument;
        recent.DocumentClosed += onClosed;
        Host.CloseRecentDocument("t1.dwg");
        recent.DocumentClosed -= onClosed;
        // Assert.Same expects the event to hand over the same object that enumerating the
        // collection gives for that host record.
        Assert.Same(recent.Single(d => d.FileName == "t1.dwg"), closed);
        // Unpinning restores the host's pin state for the tests that follow.
        Host.PinRecentDocument("t2.dwg", false);
    }
}
