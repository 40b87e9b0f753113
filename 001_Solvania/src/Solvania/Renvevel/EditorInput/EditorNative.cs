/*
 * The rest of Editor: DoPrompt, which asks the host for the value of each kind of prompt and
 * applies the options' defaults and limits; entity picks and selections through the host; the
 * input-context reactor that the event accessors register; and CommandAsync, which hands the host
 * a command to run and gives the awaitable CommandResult that the host calls back when it is done.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Solvania.Renvevel.DatabaseServices;
using Solvania.Renvevel.Geometry;
using Solvania.Renvevel.Runtime;

namespace Solvania.Renvevel.EditorInput;

public sealed partial class Editor
{
    /// <summary>
    /// Raised when the editor's command context ends; the document then builds a new editor.
    /// </summary>
    public event EventHandler Disposed;

    /// <summary>
    /// Picks the host call from the runtime type of the options. PromptPointOptions also matches
    /// PromptCornerOptions, and PromptDoubleOptions also matches the distance and angle options
    /// through their GetFromHost override. Entity and nested-entity options fall to the default
    /// branch; they go through GetEntity and GetNestedEntity instead. Every status other than
    /// keyword is cast straight to PromptStatus, since its values are the host's codes.
    /// </summary>
    private unsafe PromptResult DoPrompt(PromptOptions options)
    {
        // InitGet hands the host the flags and keywords for the next input call, so it has to come
        // before the get call in each branch.
        options.InitGet();
        // The host writes a zero-terminated string into this buffer. new string(char*) reads up to
        // the first zero, and the buffer is read only for string and keyword answers.
        char* buffer = stackalloc char[HostInput.BufferSize];
        int status;
        switch (options)
        {
            case PromptPointOptions point:
            {
                GcGePoint3d basePoint = HostInput.ToHost(point.BasePoint);
                GcGePoint3d value;
                string prompt = point.GetPromptText(null);
                // A corner always passes its base point. A plain point passes null when
                // UseBasePoint is false, so basePoint is built from BasePoint but not handed on.
                status = point is PromptCornerOptions
                    ? Module1.gcedGetCorner(&basePoint, prompt, &value)
                    : Module1.gcedGetPoint(point.UseBasePoint ? &basePoint : null, prompt, &value);
                // RTKWORD means the user typed one of the keywords. The keyword is fetched through
                // HostInput.Keyword and the point value is dropped.
                if (status == GcEdCodes.RTKWORD)
                    return new PromptPointResult(PromptStatus.Keyword, HostInput.Keyword());
                return new PromptPointResult((PromptStatus)status, HostInput.ToPoint3d(value));
            }
            case PromptStringOptions text:
            {
                // Without UseDefaultValue the default is null, so GetPromptText adds no <...> and
                // an empty answer stays empty.
                string defaultValue = text.UseDefaultValue ? text.DefaultValue : null;
                status = Module1.gcedGetString(text.AllowSpaces ? 1 : 0, text.GetPromptText(defaultValue), buffer, HostInput.BufferSize);
                if (status != GcEdCodes.RTNORM)
                    return new PromptResult((PromptStatus)status, null);
                string value = new string(buffer);
                // The default is applied here, not by the host. With DefaultValue "A", an empty
                // answer returns "A"; a typed "B" returns "B".
                return new PromptResult(PromptStatus.OK, value.Length == 0 && defaultValue != null ? defaultValue : value);
            }
            case PromptKeywordOptions keywords:
            {
                // When Keywords.Default is set, GetInitGetFlags returns 0, so the host allows an
                // empty answer. Example: keywords Yes and No with default Yes show "Pick [Yes/No]
                // <Yes>: ", and an empty answer comes back as OK "Yes".
                string defaultValue = keywords.Keywords.Default;
                status = Module1.gcedGetKword(keywords.GetPromptText(defaultValue), buffer, HostInput.BufferSize);
                if (status == GcEdCodes.RTNONE && defaultValue != null)
                    return new PromptResult(PromptStatus.OK, defaultValue);
                // The buffer is read only on RTNORM. Every other status, RTNONE without a default
                // too, gives a null string.
                return new PromptResult((PromptStatus)status, status == GcEdCodes.RTNORM ? new string(buffer) : null);
            }
            case PromptIntegerOptions integer:
            {
                int value;
                // The invariant culture keeps the default shown as the host reads numbers; -5
                // shows as <-5>.
                string defaultText = integer.UseDefaultValue ? integer.DefaultValue.ToString(CultureInfo.InvariantCulture) : null;
                status = Module1.gcedGetInt(integer.GetPromptText(defaultText), &value);
                if (status == GcEdCodes.RTKWORD)
                    return new PromptIntegerResult(PromptStatus.Keyword, HostInput.Keyword());
                // GetInitGetFlags drops RSG_NONULL when UseDefaultValue is set, so an empty answer
                // reaches here as RTNONE and becomes OK with DefaultValue.
                if (status == GcEdCodes.RTNONE && integer.UseDefaultValue)
                    return new PromptIntegerResult(PromptStatus.OK, integer.DefaultValue);
                // The limits are checked here after the host returns. With LowerLimit 1 and
                // UpperLimit 10, an answer of 12 gives Error with value 12, and the prompt is not
                // asked again.
                if (status == GcEdCodes.RTNORM && (value < integer.LowerLimit || value > integer.UpperLimit))
                    return new PromptIntegerResult(PromptStatus.Error, value);
                return new PromptIntegerResult((PromptStatus)status, value);
            }
            case PromptDoubleOptions real:
            {
                double value;
                // GetFromHost calls gcedGetReal, gcedGetDist or gcedGetAngle by type. For angles,
                // GetDefaultText shows the default in degrees; a default of π/2 shows as <90>.
                status = real.GetFromHost(real.GetPromptText(real.UseDefaultValue ? real.GetDefaultText() : null), &value);
                if (status == GcEdCodes.RTKWORD)
                    return new PromptDoubleResult(PromptStatus.Keyword, HostInput.Keyword());
                if (status == GcEdCodes.RTNONE && real.UseDefaultValue)
                    return new PromptDoubleResult(PromptStatus.OK, real.DefaultValue);
                return new PromptDoubleResult((PromptStatus)status, value);
            }
            default:
                // Thrown after InitGet has already sent the flags for the options.
                throw new ArgumentException("No prompt of this kind.", nameof(options));
        }
    }

    public unsafe PromptEntityResult GetEntity(PromptEntityOptions options)
    {
        options.InitGet();
        IntPtr id;
        GcGePoint3d picked;
        // The host fills the entity id and the point the user picked on it.
        int status = Module1.gcedEntSel(options.GetPromptText(null), &id, &picked);
        // KeepAlive keeps the Editor reachable until the host call has returned, so it is not
        // collected in the middle of the call.
        GC.KeepAlive(this);
        if (status == GcEdCodes.RTKWORD)
            return new PromptEntityResult(PromptStatus.Keyword, HostInput.Keyword());
        // A zero id from the host becomes an ObjectId whose IsNull is true; the status says why
        // the pick ended.
        return new PromptEntityResult((PromptStatus)status, new ObjectId(id), HostInput.ToPoint3d(picked));
    }

    public unsafe PromptNestedEntityResult GetNestedEntity(PromptNestedEntityOptions options)
    {
        options.InitGet();
        IntPtr id;
        GcGePoint3d picked;
        // The host fills at most MaxContainers container ids and writes their number to count.
        // ToObjectIds reads only that many.
        IntPtr* containers = stackalloc IntPtr[HostInput.MaxContainers];
        int count = 0;
        int status = Module1.gcedNEntSelP(options.GetPromptText(null), &id, &picked, containers, HostInput.MaxContainers, &count);
        GC.KeepAlive(this);
        if (status == GcEdCodes.RTKWORD)
            return new PromptNestedEntityResult(PromptStatus.Keyword, HostInput.Keyword());
        return new PromptNestedEntityResult((PromptStatus)status, new ObjectId(id), HostInput.ToPoint3d(picked), HostInput.ToObjectIds(containers, count));
    }

    public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2, SelectionFilter filter, bool forceSubEntitySelection)
    {
        // Each Select* method passes a host selection-mode string and its points. Only the
        // crossing window forwards forceSubEntitySelection; the polygon, fence and window
        // selections pass false.
        return Select("C", filter, forceSubEntitySelection, pt1, pt2);
    }

    public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon, SelectionFilter filter)
    {
        // ToArray copies the collection so it fits Select's params Point3d[] parameter.
        return Select("CP", filter, false, ToArray(polygon));
    }

    public PromptSelectionResult SelectFence(Point3dCollection fence, SelectionFilter filter)
    {
        return Select("F", filter, false, ToArray(fence));
    }

    public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2, SelectionFilter filter)
    {
        return Select("W", filter, false, pt1, pt2);
    }

    public PromptSelectionResult SelectWindowPolygon(Point3dCollection polygon, SelectionFilter filter)
    {
        return Select("WP", filter, false, ToArray(polygon));
    }

    /// <summary>
    /// Makes the given objects the document's implied (pick-first) selection; the host refuses
    /// ids that are not entities of the drawing.
    /// </summary>
    public unsafe void SetImpliedSelection(SelectionSet selectionSet)
    {
        // The ids are copied as raw host pointers into a stack buffer. An empty set gives a
        // zero-length buffer and a count of 0.
        ObjectId[] ids = selectionSet.GetObjectIds();
        IntPtr* hostIds = stackalloc IntPtr[ids.Length];
        for (int i = 0; i < ids.Length; i++)
            hostIds[i] = ids[i].OldIdPtr;
        // Interop.Check turns the host's status into the refusal described above.
        Interop.Check(Module1.gcedSSSetFirst(hostIds, ids.Length));
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Has the host run a command, given as its name and the answers to its prompts; the host
    /// runs it once the current command returns and then resumes the code that awaits the result.
    /// </summary>
    public CommandResult CommandAsync(params object[] parameters)
    {
        var result = new CommandResult();
        // Point3d parameters become "x,y,z" and others go through Convert.ToString, both in the
        // invariant culture. A point (1, 2.5, 0) becomes "1,2.5,0", and a null parameter becomes
        // an empty string.
        var line = new string[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
            line[i] = parameters[i] is Point3d point
                ? string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", point.X, point.Y, point.Z)
                : Convert.ToString(parameters[i], CultureInfo.InvariantCulture);
        // The host keeps result.Callback and calls it once the command has run. The result is
        // returned before that, and the awaiting code resumes only when the callback fires.
        Module1.gcedCmdC(result.Callback, line);
        GC.KeepAlive(this);
        return result;
    }

    private static Point3d[] ToArray(Point3dCollection points)
    {
        var result = new Point3d[points.Count];
        points.CopyTo(result, 0);
        return result;
    }

    /// <summary>
    /// Selects through the host by mode and points; the objects of the set the host hands back
    /// become the SelectionSet, and the host's set is freed.
    /// </summary>
    private unsafe PromptSelectionResult Select(string mode, SelectionFilter filter, bool forceSubEntitySelection, params Point3d[] points)
    {
        // The points are converted to host points in a stack buffer; an empty array passes a count
        // of 0.
        GcGePoint3d* hostPoints = stackalloc GcGePoint3d[points.Length];
        for (int i = 0; i < points.Length; i++)
            hostPoints[i] = HostInput.ToHost(points[i]);
        IntPtr ss;
        // A null filter passes a null list, so the host applies no filter.
        int status = Module1.gcedSSGet(mode, hostPoints, points.Length, filter == null ? null : filter.GetHostList(), forceSubEntitySelection, &ss);
        GC.KeepAlive(this);
        // On any status other than RTNORM the host handed back no set, so there is nothing to read
        // or free, and the result carries no SelectionSet.
        if (status != GcEdCodes.RTNORM)
            return new PromptSelectionResult((PromptStatus)status, null);
        int length;
        // The length is read first, and each name is then fetched by index from 0 to length - 1.
        Module1.gcedSSLength(ss, &length);
        var ids = new ObjectId[length];
        for (int i = 0; i < length; i++)
        {
            IntPtr id;
            Module1.gcedSSName(ss, i, &id);
            ids[i] = new ObjectId(id);
        }
        // The set is freed only after every id has been copied into an ObjectId value. The ids
        // themselves are not freed, only the host's set.
        Module1.gcedSSFree(ss);
        return new PromptSelectionResult(PromptStatus.OK, SelectionSet.FromObjectIds(ids));
    }

    /// <summary>
    /// Registers the input-context reactor with the host on the first event that gets a handler,
    /// and marks the event's kind in it.
    /// </summary>
    private unsafe void addInputContextEvent(long kind)
    {
        // The reactor is allocated once, on the first kind added. Its GCHandle lets the host's
        // callbacks find this Editor and keeps the Editor reachable while the reactor stays
        // registered.
        if (mpContextReactor == null)
        {
            mpContextReactor = (GcMgInputContextReactor*)Marshal.AllocHGlobal(sizeof(GcMgInputContextReactor));
            mpContextReactor->m_editor = GCHandle.ToIntPtr(GCHandle.Alloc(this));
            // The mask starts at zero before registration; the kind is OR'd in after the if.
            mpContextReactor->m_events = 0;
            Module1.gcedAddInputContextReactor(mpContextReactor);
        }
        // OR-ing in a kind that is already marked changes nothing, so the mask shows which kinds
        // are wanted, not how many handlers each kind has.
        mpContextReactor->m_events |= kind;
    }

    /// <summary>
    /// Unmarks the kind and removes the reactor from the host once no kind is marked.
    /// </summary>
    private unsafe void removeInputContextEvent(long kind)
    {
        if (mpContextReactor == null)
            return;
        // Example: with getPoint | gotPoint = 12 marked, removing gotPoint (8) leaves 4, and the
        // reactor stays registered.
        mpContextReactor->m_events &= ~kind;
        if (mpContextReactor->m_events != 0)
            return;
        // The reactor is taken off the host before its handle and memory are freed, so the host
        // holds no pointer to freed memory.
        Module1.gcedRemoveInputContextReactor(mpContextReactor);
        GCHandle.FromIntPtr(mpContextReactor->m_editor).Free();
        Marshal.FreeHGlobal((IntPtr)mpContextReactor);
        // Setting the pointer to null lets the next addInputContextEvent allocate and register a
        // new reactor.
        mpContextReactor = null;
    }

    /// <summary>
    /// Called by the host for each input-context event of a registered kind; raises the event.
    /// </summary>
    internal void NotifyInputContext(GsInputContextTypes kind, EventArgs e)
    {
        // Each case casts e to the argument type of its kind, and a mismatched type throws
        // InvalidCastException. The two quiescent kinds take plain EventArgs, and a kind with no
        // case raises nothing.
        switch (kind)
        {
            case GsInputContextTypes.enteredQuiescentState: FireEnteringQuiescentState(e); break;
            case GsInputContextTypes.leavingQuiescentState: FireLeavingQuiescentState(e); break;
            case GsInputContextTypes.getPoint: FirePromptingForPoint((PromptPointOptionsEventArgs)e); break;
            case GsInputContextTypes.gotPoint: FirePromptedForPoint((PromptPointResultEventArgs)e); break;
            case GsInputContextTypes.getCorner: FirePromptingForCorner((PromptPointOptionsEventArgs)e); break;
            case GsInputContextTypes.gotCorner: FirePromptedForCorner((PromptPointResultEventArgs)e); break;
            case GsInputContextTypes.getString: FirePromptingForString((PromptStringOptionsEventArgs)e); break;
            case GsInputContextTypes.gotString: FirePromptedForString((PromptStringResultEventArgs)e); break;
            case GsInputContextTypes.getKeyword: FirePromptingForKeyword((PromptKeywordOptionsEventArgs)e); break;
            case GsInputContextTypes.gotKeyword: FirePromptedForKeyword((PromptStringResultEventArgs)e); break;
            case GsInputContextTypes.getInteger: FirePromptingForInteger((PromptIntegerOptionsEventArgs)e); break;
            case GsInputContextTypes.gotInteger: FirePromptedForInteger((PromptIntegerResultEventArgs)e); break;
            case GsInputContextTypes.getDouble: FirePromptingForDouble((PromptDoubleOptionsEventArgs)e); break;
            case GsInputContextTypes.gotDouble: FirePromptedForDouble((PromptDoubleResultEventArgs)e); break;
            case GsInputContextTypes.getDistance: FirePromptingForDistance((PromptDistanceOptionsEventArgs)e); break;
            case GsInputContextTypes.gotDistance: FirePromptedForDistance((PromptDoubleResultEventArgs)e); break;
            case GsInputContextTypes.getAngle: FirePromptingForAngle((PromptAngleOptionsEventArgs)e); break;
            case GsInputContextTypes.gotAngle: FirePromptedForAngle((PromptDoubleResultEventArgs)e); break;
            case GsInputContextTypes.sampler: FireDragging((DraggingEventArgs)e); break;
            case GsInputContextTypes.completeSampler: FireDraggingEnded((DraggingEndedEventArgs)e); break;
            case GsInputContextTypes.getEntity: FirePromptingForEntity((PromptEntityOptionsEventArgs)e); break;
            case GsInputContextTypes.gotEntity: FirePromptedForEntity((PromptEntityResultEventArgs)e); break;
            case GsInputContextTypes.getNestedEntity: FirePromptingForNestedEntity((PromptNestedEntityOptionsEventArgs)e); break;
            case GsInputContextTypes.gotNestedEntity: FirePromptedForNestedEntity((PromptNestedEntityResultEventArgs)e); break;
            case GsInputContextTypes.endingEntityPrompt: FirePromptForEntityEnding((PromptForEntityEndingEventArgs)e); break;
            case GsInputContextTypes.getSelection: FirePromptingForSelection((PromptSelectionOptionsEventArgs)e); break;
            case GsInputContextTypes.gotSelection: FirePromptedForSelection((PromptSelectionResultEventArgs)e); break;
            case GsInputContextTypes.endingSelectionPrompt: FirePromptForSelectionEnding((PromptForSelectionEndingEventArgs)e); break;
            case GsInputContextTypes.selectionAdded: FireSelectionAdded((SelectionAddedEventArgs)e); break;
            case GsInputContextTypes.selectionRemoved: FireSelectionRemoved((SelectionRemovedEventArgs)e); break;
            case GsInputContextTypes.rollover: FireRollover((RolloverEventArgs)e); break;
        }
    }
}
