/*
 * Ask the user through the document's Editor for each kind of value, select the
 * entities of a small drawing, work the view and command state, let the user interact while a
 * window is open, await a command run by the host, and follow the input-context events.
 */
using System;
using Solvania.Renvevel.ApplicationServices;
using Solvania.Renvevel.DatabaseServices;
using Solvania.Renvevel.EditorInput;
using Solvania.Renvevel.Geometry;

internal static class EditorJob
{
    /// <summary>
    /// Each prompt's Status is printed next to its value, so a cancelled or failed answer does not
    /// stop the remaining prompts.
    /// </summary>
    internal static void Run(Document doc)
    {
        Editor ed = doc.Editor;
        // The LINE's handle is kept so that GetEntity can name the LINE and the drag selection can
        // hold it alone.
        IntPtr line = Host.AddEntity("LINE", IntPtr.Zero, 0, 0, 10, 0);
        // The five points lie on the circle of radius 5 around 20,10, the last repeating the
        // first.
        Host.AddEntity("CIRCLE", IntPtr.Zero, 20, 5, 25, 10, 20, 15, 15, 10, 20, 5);
        IntPtr block = Host.AddEntity("INSERT", IntPtr.Zero);
        // This LINE gets the INSERT as its parent, so picking it with GetNestedEntity yields one
        // container.
        Host.AddEntity("LINE", block, 0, 20, 10, 20);
        Console.WriteLine("The drawing: a LINE from 0,0 to 10,0, a CIRCLE around 20,10, a block with a LINE from 0,20 to 10,20.");

        PromptPointOptionsEventHandler prompting = (s, e) => Console.WriteLine("[PromptingForPoint: " + e.Options.Message + "]");
        PromptPointResultEventHandler prompted = (s, e) => Console.WriteLine("[PromptedForPoint: " + e.Result.Status + " " + e.Result.Value + "]");
        // The point events are attached only for GetPoint, so the later point prompts (GetCorner,
        // Drag) print no bracketed lines.
        ed.PromptingForPoint += prompting;
        ed.PromptedForPoint += prompted;
        PromptPointResult point = ed.GetPoint("Pick a point: ");
        Console.WriteLine("GetPoint: " + point.Status + " " + point.Value);
        ed.PromptingForPoint -= prompting;
        ed.PromptedForPoint -= prompted;

        // The point picked above serves as the base corner.
        PromptPointResult corner = ed.GetCorner("Other corner: ", point.Value);
        Console.WriteLine("GetCorner: " + corner.Status + " " + corner.Value);
        // With a default of 2 and UseDefaultValue set, the prompt offers 2, and answers are
        // limited to 1 through 10.
        var integer = new PromptIntegerOptions("How many copies: ") { LowerLimit = 1, UpperLimit = 10, DefaultValue = 2, UseDefaultValue = true };
        PromptIntegerResult count;
        // The prompt repeats only while the status is Error; any other status, such as OK or a
        // cancel, ends the loop.
        while ((count = ed.GetInteger(integer)).Status == PromptStatus.Error)
            Console.WriteLine("GetInteger refused the answer; 1 to 10, please.");
        Console.WriteLine("GetInteger: " + count.Status + " " + count.Value);
        // AllowNegative and AllowZero false leave only positive scales acceptable.
        PromptDoubleResult scale = ed.GetDouble(new PromptDoubleOptions("Scale: ") { AllowNegative = false, AllowZero = false });
        Console.WriteLine("GetDouble: " + scale.Status + " " + scale.Value);
        PromptDoubleResult distance = ed.GetDistance(new PromptDistanceOptions("Distance from 0,0: ") { UseBasePoint = true });
        Console.WriteLine("GetDistance: " + distance.Status + " " + distance.Value);
        // The prompt asks for degrees, but Value is printed as radians.
        PromptDoubleResult angle = ed.GetAngle("Angle in degrees: ");
        Console.WriteLine("GetAngle: " + angle.Status + " " + angle.Value + " radians");
        PromptResult name = ed.GetString(new PromptStringOptions("Your name: ") { AllowSpaces = true });
        Console.WriteLine("GetString: " + name.Status + " " + name.StringResult);
        PromptResult keyword = ed.GetKeywords("Continue: ", "Yes", "No");
        Console.WriteLine("GetKeywords: " + keyword.Status + " " + keyword.StringResult);
        PromptEntityResult entity = ed.GetEntity("Select an entity: ");
        // The picked entity counts as "the LINE" only if its OldIdPtr equals the handle that
        // AddEntity returned for the first LINE.
        Console.WriteLine("GetEntity: " + entity.Status + (entity.ObjectId.OldIdPtr == line ? " the LINE" : ""));
        PromptNestedEntityResult nested = ed.GetNestedEntity("Select a nested entity: ");
        // GetContainers lists the blocks enclosing the picked entity, so picking the LINE inside
        // the INSERT gives a length of 1.
        Console.WriteLine("GetNestedEntity: " + nested.Status + ", in " + nested.GetContainers().Length + " block(s)");
        PromptFileNameResult file = ed.GetFileNameForSave("Save as");
        Console.WriteLine("GetFileNameForSave: " + file.Status + " " + file.StringResult);
        SelectionSet lineOnly = SelectionSet.FromObjectIds(new[] { new ObjectId(line) });
        // The sampler lambda prints IsDragging on every call and always returns OK.
        PromptPointResult drag = ed.Drag(lineOnly, "Drag the line to: ", p => { Console.WriteLine("[Dragging: " + ed.IsDragging + "]"); return SamplerStatus.OK; });
        Console.WriteLine("Drag: " + drag.Status + " " + drag.Value);

        SelectionAddedEventHandler added = (s, e) => Console.WriteLine("[SelectionAdded: " + e.AddedObjects.Count + "]");
        // The handler prints the size of each addition made by the three selections below and the
        // implied selection, and is removed afterwards.
        ed.SelectionAdded += added;
        // The window spans x 0 to 30 and y -1 to 16: it encloses the LINE at y 0 and the CIRCLE
        // from y 5 to 15, but not the block's LINE at y 20.
        Console.WriteLine("SelectWindow 0,-1 to 30,16: " + ed.SelectWindow(new Point3d(0, -1, 0), new Point3d(30, 16, 0)).Value.Count);
        // The strip from x 5 to 6 crosses both LINEs, which run from x 0 to 10, and misses the
        // CIRCLE, which spans x 15 to 25.
        Console.WriteLine("SelectCrossingWindow 5,-1 to 6,25: " + ed.SelectCrossingWindow(new Point3d(5, -1, 0), new Point3d(6, 25, 0)).Value.Count);
        var fence = new Point3dCollection { new Point3d(5, -5, 0), new Point3d(5, 25, 0) };
        // The fence at x 5 runs from y -5 to 25 and so crosses both LINEs; the "LINE" filter would
        // drop any other entity it touched.
        Console.WriteLine("SelectFence x=5, LINEs only: " + ed.SelectFence(fence, new SelectionFilter("LINE")).Value.Count);
        ed.SetImpliedSelection(new[] { new ObjectId(line) });
        ed.SelectionAdded -= added;

        ed.SwitchToPaperSpace();
        // The viewport number is read at the same screen point in each space, so the two lines
        // show how the space changes the result.
        Console.WriteLine("Viewport in paper space: " + ed.GetViewportNumber(new System.Windows.Point(100, 100)));
        ed.SwitchToModelSpace();
        Console.WriteLine("Viewport in model space: " + ed.GetViewportNumber(new System.Windows.Point(100, 100)));
        // The view object that GetCurrentView returns is disposed right after Regen.
        using (ed.GetCurrentView())
            ed.Regen();
        ed.UpdateScreen();
        ed.UpdateTiledViewportsInDatabase();
        ed.UpdateTiledViewportsFromDatabase();
        ed.ApplyCurDwgLayerTableChanges();
        // The version set here is read back on the next line.
        ed.InitCommandVersion(2);
        Console.WriteLine("Command version: " + ed.GetCommandVersion());

        // The window stays in the host's hidden set only while the object returned by
        // StartUserInteraction lives; the using disposes it after the check.
        using (ed.StartUserInteraction(new IntPtr(0x1234)))
            Console.WriteLine("Window hidden while the user works: " + Host.s_hiddenWindows.Contains(new IntPtr(0x1234)));

        Host.Commands["HELLO"] = () => Console.WriteLine("Hello from the HELLO command");
        // TWICE awaits CommandAsync, so "resumed" prints only after HELLO has finished.
        Host.Commands["TWICE"] = async () =>
        {
            await ed.CommandAsync("HELLO");
            Console.WriteLine("TWICE resumed after HELLO");
        };
        // This handler is never removed, so it stays attached after Run returns.
        ed.EnteringQuiescentState += (s, e) => Console.WriteLine("[EnteringQuiescentState]");
        Console.WriteLine("Type a command (TWICE runs HELLO and awaits it):");
        Host.RunCommand(Host.CurrentDocument());
    }
}
