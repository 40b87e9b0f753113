/*
 * Tests the Editor prompts, picks, selections, drags, events and command calls against a scripted
 * host. Each test queues typed answers on standard input through TypedEditor, and the prompts it
 * calls read those answers one line at a time, in call order. Host helpers add entities, run
 * commands and expose the reactors and hidden windows that the tests check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Solvania.Renvevel.ApplicationServices;
using Solvania.Renvevel.DatabaseServices;
using Solvania.Renvevel.EditorInput;
using Solvania.Renvevel.Geometry;
using Xunit;

public class EditorTests
{
    /// <summary>
    /// Replaces standard input with the given lines joined by newlines. The trailing "\n" makes the
    /// last answer a complete line. An empty call leaves no answers, so any prompt reads end of
    /// input. The editor comes from a Document wrapped around the host's current document.
    /// </summary>
    private static Editor TypedEditor(params string[] lines)
    {
        Console.SetIn(new StringReader(string.Join("\n", lines) + "\n"));
        return Document.Create(Host.CurrentDocument()).Editor;
    }

    [Fact]
    public void PromptsParseTheTypedAnswerByTheirKind()
    {
        // Answers are read in order. "3,4" with a base point gives the distance 5, which is
        // sqrt(3*3 + 4*4) measured from the origin. "90" comes back as pi/2 radians. "ab cd"
        // yields "ab" because a string prompt stops at the space. "no" matches the keyword "No"
        // and returns its declared spelling.
        Editor ed = TypedEditor("1,2,3", "7", "2.5", "3,4", "90", "ab cd", "no");
        Assert.Equal(new Point3d(1, 2, 3), ed.GetPoint("Point: ").Value);
        Assert.Equal(7, ed.GetInteger("Integer: ").Value);
        Assert.Equal(2.5, ed.GetDouble("Double: ").Value);
        PromptDoubleResult distance = ed.GetDistance(new PromptDistanceOptions("Distance: ") { UseBasePoint = true });
        Assert.Equal(PromptStatus.OK, distance.Status);
        Assert.Equal(5, distance.Value, 9);
        Assert.Equal(Math.PI / 2, ed.GetAngle("Angle: ").Value, 9);
        Assert.Equal("ab", ed.GetString("String: ").StringResult);
        PromptResult keyword = ed.GetKeywords("Go on", "Yes", "No");
        Assert.Equal(PromptStatus.OK, keyword.Status);
        Assert.Equal("No", keyword.StringResult);
    }

    [Fact]
    public void EmptyAnswersTakeTheDefaultEndInNoneOrAreAskedAgain()
    {
        // Each empty line takes the prompt's default where one is set. The point prompt with
        // AllowNone returns None. The plain point prompt rejects its empty line, reads "4,5" and
        // fills in z = 0.
        Editor ed = TypedEditor("", "", "", "", "4,5", "");
        Assert.Equal(3, ed.GetInteger(new PromptIntegerOptions("Integer: ") { DefaultValue = 3, UseDefaultValue = true }).Value);
        var keywords = new PromptKeywordOptions("Mode");
        keywords.Keywords.Add("Fast");
        keywords.Keywords.Add("Slow");
        keywords.Keywords.Default = "Slow";
        Assert.Equal("Slow", ed.GetKeywords(keywords).StringResult);
        Assert.Equal(PromptStatus.None, ed.GetPoint(new PromptPointOptions("Point: ") { AllowNone = true }).Status);
        PromptPointResult asked = ed.GetPoint("Point: ");
        Assert.Equal(PromptStatus.OK, asked.Status);
        Assert.Equal(new Point3d(4, 5, 0), asked.Value);
        Assert.Equal("def", ed.GetString(new PromptStringOptions("String: ") { DefaultValue = "def", UseDefaultValue = true }).StringResult);
    }

    [Fact]
    public void BadAnswersEndInErrorAndTheEndOfInputCancels()
    {
        // Each bad answer gives Error: "abc" is not an integer, "11" is above the upper limit of
        // 10, "0" is refused when AllowZero is false, "-2" is refused when AllowNegative is false,
        // "1,2,3,4" has four coordinates, "maybe" is not a keyword, and the file does not exist.
        // After the seven answers are used up, every later prompt returns Cancel.
        Editor ed = TypedEditor("abc", "11", "0", "-2", "1,2,3,4", "maybe", "no-such-file.dwg");
        Assert.Equal(PromptStatus.Error, ed.GetInteger("Integer: ").Status);
        Assert.Equal(PromptStatus.Error, ed.GetInteger(new PromptIntegerOptions("Integer: ") { LowerLimit = 1, UpperLimit = 10 }).Status);
        Assert.Equal(PromptStatus.Error, ed.GetDouble(new PromptDoubleOptions("Double: ") { AllowZero = false }).Status);
        Assert.Equal(PromptStatus.Error, ed.GetDistance(new PromptDistanceOptions("Distance: ") { AllowNegative = false }).Status);
        Assert.Equal(PromptStatus.Error, ed.GetPoint("Point: ").Status);
        Assert.Equal(PromptStatus.Error, ed.GetKeywords("Go on", "Yes", "No").Status);
        Assert.Equal(PromptStatus.Error, ed.GetFileNameForOpen("Open").Status);
        Assert.Equal(PromptStatus.Cancel, ed.GetPoint("Point: ").Status);
        Assert.Equal(PromptStatus.Cancel, ed.GetString("String: ").Status);
    }

    [Fact]
    public void AKeywordAnswersANumberOrPointPrompt()
    {
        // Keyword matching ignores case. "undo" and "EXIT" come back with status Keyword and with
        // the keyword's declared spelling, even on point and integer prompts.
        Editor ed = TypedEditor("undo", "EXIT");
        var point = new PromptPointOptions("Point: ");
        point.Keywords.Add("Undo");
        PromptPointResult result = ed.GetPoint(point);
        Assert.Equal(PromptStatus.Keyword, result.Status);
        Assert.Equal("Undo", result.StringResult);
        var integer = new PromptIntegerOptions("Integer: ");
        integer.Keywords.Add("Exit");
        Assert.Equal("Exit", ed.GetInteger(integer).StringResult);
    }

    [Fact]
    public void PicksFindTheEntityAndTheBlocksThatHoldIt()
    {
        // The line runs from (500,0) to (510,0). The circle sits inside inner, which sits inside
        // outer. The pick (505,0.3) is 0.3 off the line and still selects it. GetEntity at
        // (502,52) returns the top-level block outer, while GetNestedEntity returns the circle
        // itself with its containers innermost first. (700,700) hits nothing and gives Error.
        IntPtr line = Host.AddEntity("LINE", IntPtr.Zero, 500, 0, 510, 0);
        IntPtr outer = Host.AddEntity("INSERT", IntPtr.Zero);
        IntPtr inner = Host.AddEntity("INSERT", outer);
        IntPtr nested = Host.AddEntity("CIRCLE", inner, 500, 50, 505, 55);
        Editor ed = TypedEditor("505,0.3", "502,52", "502,52", "700,700");
        PromptEntityResult picked = ed.GetEntity("Entity: ");
        Assert.Equal(line, picked.ObjectId.OldIdPtr);
        Assert.Equal(new Point3d(505, 0.3, 0), picked.PickedPoint);
        Assert.Equal(outer, ed.GetEntity("Entity: ").ObjectId.OldIdPtr);
        PromptNestedEntityResult deep = ed.GetNestedEntity("Nested: ");
        Assert.Equal(nested, deep.ObjectId.OldIdPtr);
        Assert.Equal(new[] { inner, outer }, Array.ConvertAll(deep.GetContainers(), c => c.OldIdPtr));
        Assert.Equal(PromptStatus.Error, ed.GetEntity("Entity: ").Status);
    }

    [Fact]
    public void ADragSamplesTheTypedPointAndItsCallbackMayCancel()
    {
        // The sampler records IsDragging from inside the drag, where it must be true; afterwards
        // it must be false. The second drag returns Cancel because its sampler cancels, even
        // though "4,4" is still queued.
        Editor ed = TypedEditor("3,3", "4,4");
        var set = SelectionSet.FromObjectIds(new ObjectId[0]);
        bool dragging = false;
        PromptPointResult moved = ed.Drag(set, "To: ", p => { dragging = ed.IsDragging; return SamplerStatus.OK; });
        Assert.True(dragging);
        Assert.False(ed.IsDragging);
        Assert.Equal(new Point3d(3, 3, 0), moved.Value);
        Assert.Equal(PromptStatus.Cancel, ed.Drag(set, "To: ", p => SamplerStatus.Cancel).Status);
    }

    private static IntPtr[] Ids(PromptSelectionResult result)
    {
        // Returns null when a selection found nothing; otherwise returns the raw entity pointers
        // in the order the selection holds them.
        return result.Value == null ? null : Array.ConvertAll(result.Value.GetObjectIds(), id => id.OldIdPtr);
    }

    [Fact]
    public void SelectionsTakeTheEntitiesInsideOrCrossingTheirShape()
    {
        // The line lies wholly inside x and y 1000..1005. The arc spans x 1003..1009 and so
        // crosses the window's x = 1005 edge. A window keeps only entities wholly inside, a
        // crossing window also keeps entities that cross it, and the "arc" filter drops the line.
        // The fence is the vertical segment x = 1008, which misses the line (it ends at x 1004)
        // but meets the arc. The empty window at 2000 gives Error and a null Value.
        IntPtr inside = Host.AddEntity("LINE", IntPtr.Zero, 1001, 1001, 1004, 1004);
        IntPtr across = Host.AddEntity("ARC", IntPtr.Zero, 1003, 1001, 1009, 1001);
        Editor ed = TypedEditor();
        Assert.Equal(new[] { inside }, Ids(ed.SelectWindow(new Point3d(1000, 1000, 0), new Point3d(1005, 1005, 0))));
        Assert.Equal(new[] { inside, across }, Ids(ed.SelectCrossingWindow(new Point3d(1000, 1000, 0), new Point3d(1005, 1005, 0))));
        Assert.Equal(new[] { across }, Ids(ed.SelectCrossingWindow(new Point3d(1000, 1000, 0), new Point3d(1005, 1005, 0), new SelectionFilter("arc"))));
        var triangle = new Point3dCollection { new Point3d(1000, 1000, 0), new Point3d(1010, 1000, 0), new Point3d(1000, 1010, 0) };
        Assert.Equal(new[] { inside }, Ids(ed.SelectWindowPolygon(triangle)));
        Assert.Equal(new[] { inside, across }, Ids(ed.SelectCrossingPolygon(triangle)));
        var fence = new Point3dCollection { new Point3d(1008, 990, 0), new Point3d(1008, 1010, 0) };
        Assert.Equal(new[] { across }, Ids(ed.SelectFence(fence)));
        PromptSelectionResult none = ed.SelectWindow(new Point3d(2000, 2000, 0), new Point3d(2001, 2001, 0));
        Assert.Equal(PromptStatus.Error, none.Status);
        Assert.Null(none.Value);
    }

    [Fact]
    public void ImpliedSelectionReportsWhatLeftAndJoinedAndRefusesNonEntities()
    {
        // Expected order: setting a raises added 1 and then changed. Replacing a with b raises
        // removed 1, added 1, changed. A pointer that AddEntity never returned throws InvalidInput
        // and raises nothing. Clearing raises removed 1 and changed. Handlers are detached before
        // the asserts so that a failed assert leaves none attached.
        IntPtr a = Host.AddEntity("LINE", IntPtr.Zero, 3000, 0, 3001, 0);
        IntPtr b = Host.AddEntity("LINE", IntPtr.Zero, 3000, 5, 3001, 5);
        Document doc = Document.Create(Host.CurrentDocument());
        Editor ed = doc.Editor;
        var seen = new List<string>();
        SelectionAddedEventHandler added = (s, e) => seen.Add("added " + e.AddedObjects.Count);
        SelectionRemovedEventHandler removed = (s, e) => seen.Add("removed " + e.RemovedObjects.Count);
        EventHandler changed = (s, e) => seen.Add("changed");
        ed.SelectionAdded += added;
        ed.SelectionRemoved += removed;
        doc.ImpliedSelectionChanged += changed;
        ed.SetImpliedSelection(new[] { new ObjectId(a) });
        ed.SetImpliedSelection(new[] { new ObjectId(b) });
        var error = Assert.Throws<Solvania.Renvevel.Runtime.Exception>(() => ed.SetImpliedSelection(new[] { new ObjectId(new IntPtr(12345)) }));
        ed.SetImpliedSelection(new ObjectId[0]);
        ed.SelectionAdded -= added;
        ed.SelectionRemoved -= removed;
        doc.ImpliedSelectionChanged -= changed;
        Assert.Equal(Solvania.Renvevel.Runtime.ErrorStatus.InvalidInput, error.ErrorStatus);
        Assert.Equal(new[] { "added 1", "changed", "removed 1", "added 1", "changed", "removed 1", "changed" }, seen);
    }

    [Fact]
    public void ViewAndCommandStateGoThroughTheHost()
    {
        // The same screen point must map to a different viewport number in paper space than in
        // model space. The refresh and layer-table calls have no assertion, so they pass only by
        // not throwing. The value saved in before is passed back so that the command version is
        // reset for later code.
        Editor ed = TypedEditor();
        ed.SwitchToPaperSpace();
        Assert.Equal(1, ed.GetViewportNumber(new System.Windows.Point(10.7, 10.2)));
        ed.SwitchToModelSpace();
        Assert.Equal(2, ed.GetViewportNumber(new System.Windows.Point(10.7, 10.2)));
        using (ViewTableRecord view = ed.GetCurrentView())
            Assert.NotEqual(IntPtr.Zero, view.UnmanagedObject);
        ed.Regen();
        ed.UpdateScreen();
        ed.UpdateTiledViewportsInDatabase();
        ed.UpdateTiledViewportsFromDatabase();
        ed.PostCommandPrompt();
        ed.ApplyCurDwgLayerTableChanges();
        int before = ed.InitCommandVersion(300);
        Assert.Equal(44, ed.GetCommandVersion());
        Assert.Equal(44, ed.InitCommandVersion(before));
    }

    [Fact]
    public void UserInteractionHidesTheWindowUntilItEnds()
    {
        // StartUserInteraction must list the handle in Host.s_hiddenWindows, and disposing the
        // returned object must remove it.
        Editor ed = TypedEditor();
        var hwnd = new IntPtr(0x4242);
        EditorUserInteraction interaction = ed.StartUserInteraction(hwnd);
        Assert.Contains(hwnd, Host.s_hiddenWindows);
        interaction.Dispose();
        Assert.DoesNotContain(hwnd, Host.s_hiddenWindows);
    }

    [Fact]
    public void AnAwaitedCommandResumesWhenTheHostHasRunItAndRaisesWhenCancelled()
    {
        // Only OUTERCMD is typed. INNERCMD's point prompt is answered by the point passed to
        // CommandAsync, not by the console. The await resumes after the host has run INNERCMD.
        // ESCCMD's OperationCanceledException reaches the awaiting code as a Runtime.Exception
        // with UserBreak, so "not reached" is never added.
        Editor ed = TypedEditor("OUTERCMD");
        var seen = new List<string>();
        Host.Commands["INNERCMD"] = () => seen.Add("inner " + ed.GetPoint("At: ").Value);
        Host.Commands["ESCCMD"] = () => throw new OperationCanceledException();
        Host.Commands["OUTERCMD"] = async () =>
        {
            try
            {
                await ed.CommandAsync("INNERCMD", new Point3d(1, 2, 3));
                seen.Add("resumed");
                await ed.CommandAsync("ESCCMD");
                seen.Add("not reached");
            }
            catch (Solvania.Renvevel.Runtime.Exception e)
            {
                seen.Add(e.ErrorStatus.ToString());
            }
        };
        Host.RunCommand(Host.CurrentDocument());
        Assert.Equal(new[] { "inner (1,2,3)", "resumed", "UserBreak" }, seen);
    }

    [Fact]
    public void InputContextEventsAreRegisteredOnlyWhileAHandlerIsAttached()
    {
        // Three handlers on two events add exactly one reactor. The first prompt raises both
        // PromptingForPoint handlers and then PromptedForPoint. After first and prompted are
        // removed, only "second" fires. Removing the last handler unregisters the reactor, so the
        // third prompt adds nothing.
        Editor ed = TypedEditor("1,1", "2,2", "3,3");
        var seen = new List<string>();
        PromptPointOptionsEventHandler first = (s, e) => seen.Add("first " + e.Options.Message);
        PromptPointOptionsEventHandler second = (s, e) => seen.Add("second");
        PromptPointResultEventHandler prompted = (s, e) => seen.Add("got " + e.Result.Value.X);
        int registered = Host.s_inputContextReactors.Count;
        ed.PromptingForPoint += first;
        ed.PromptingForPoint += second;
        ed.PromptedForPoint += prompted;
        Assert.Equal(registered + 1, Host.s_inputContextReactors.Count);
        ed.GetPoint("P: ");
        ed.PromptingForPoint -= first;
        ed.PromptedForPoint -= prompted;
        ed.GetPoint("P: ");
        ed.PromptingForPoint -= second;
        Assert.Equal(registered, Host.s_inputContextReactors.Count);
        ed.GetPoint("P: ");
        Assert.Equal(new[] { "first P: ", "second", "got 1", "second" }, seen);
    }
}
