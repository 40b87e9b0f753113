/*
 * Handler and argument types of the Editor's input-context events, and the kinds under which the
 * Editor registers them with the host. Each args object carries what the host reported: the
 * options of a prompt as it began, the result as it ended, the objects of a selection, the point
 * of a drag sample or the entity under the cursor.
 */
using System;
using Solvania.Renvevel.DatabaseServices;
using Solvania.Renvevel.Geometry;

namespace Solvania.Renvevel.EditorInput;

/// <summary>
/// The input-context events, one bit each, as the Editor registers them and the host reports them.
/// </summary>
[Flags]
internal enum GsInputContextTypes : long
{
    /// <summary>
    /// Each kind is its own bit, so kinds can be OR'd into the reactor's m_events mask and taken
    /// out again with AND NOT. NotifyInputContext matches exactly one kind per call, so a value
    /// with two bits set matches no case and raises nothing. The quiescent kinds come with plain
    /// EventArgs.
    /// </summary>
    enteredQuiescentState = 1L << 0,
    leavingQuiescentState = 1L << 1,
    /// <summary>
    /// In each get/got pair, the get bit raises the Prompting event with the options the prompt
    /// began with, and the got bit raises the Prompted event with its result.
    /// </summary>
    getPoint = 1L << 2,
    gotPoint = 1L << 3,
    /// <summary>
    /// Corner prompts reuse the point argument types, PromptPointOptionsEventArgs and
    /// PromptPointResultEventArgs, so a handler tells a corner from a point only by the event it is
    /// attached to.
    /// </summary>
    getCorner = 1L << 4,
    gotCorner = 1L << 5,
    getString = 1L << 6,
    /// <summary>
    /// There is no keyword result type: gotKeyword is reported with PromptStringResultEventArgs,
    /// the same type as gotString.
    /// </summary>
    gotString = 1L << 7,
    getKeyword = 1L << 8,
    gotKeyword = 1L << 9,
    getInteger = 1L << 10,
    gotInteger = 1L << 11,
    /// <summary>
    /// Doubles, distances and angles share PromptDoubleResultEventArgs for their results, while
    /// each kind has its own options argument type.
    /// </summary>
    getDouble = 1L << 12,
    gotDouble = 1L << 13,
    getDistance = 1L << 14,
    gotDistance = 1L << 15,
    getAngle = 1L << 16,
    gotAngle = 1L << 17,
    /// <summary>
    /// sampler is reported with DraggingEventArgs for each sampled point, and completeSampler with
    /// DraggingEndedEventArgs, which carries the status the drag ended in.
    /// </summary>
    sampler = 1L << 18,
    completeSampler = 1L << 19,
    getEntity = 1L << 20,
    gotEntity = 1L << 21,
    getNestedEntity = 1L << 22,
    gotNestedEntity = 1L << 23,
    /// <summary>
    /// endingEntityPrompt carries a PromptEntityResult, the same type as gotEntity, but it raises
    /// PromptForEntityEnding instead of PromptedForEntity.
    /// </summary>
    endingEntityPrompt = 1L << 24,
    getSelection = 1L << 25,
    gotSelection = 1L << 26,
    /// <summary>
    /// endingSelectionPrompt carries only the SelectionSet, without the status that a gotSelection
    /// result carries.
    /// </summary>
    endingSelectionPrompt = 1L << 27,
    selectionAdded = 1L << 28,
    selectionRemoved = 1L << 29,
    /// <summary>
    /// rollover is the highest of the 31 kinds, 1L &lt;&lt; 30 = 1073741824, so bits 31 to 63 of
    /// the long are unused.
    /// </summary>
    rollover = 1L << 30,
}

/// <summary>
/// Each delegate takes exactly one of the argument classes below, in the usual sender/e form; the
/// Editor's Fire methods raise them from NotifyInputContext.
/// </summary>
public delegate void PromptPointOptionsEventHandler(object sender, PromptPointOptionsEventArgs e);
public delegate void PromptPointResultEventHandler(object sender, PromptPointResultEventArgs e);
public delegate void PromptStringOptionsEventHandler(object sender, PromptStringOptionsEventArgs e);
public delegate void PromptStringResultEventHandler(object sender, PromptStringResultEventArgs e);
public delegate void PromptKeywordOptionsEventHandler(object sender, PromptKeywordOptionsEventArgs e);
public delegate void PromptIntegerOptionsEventHandler(object sender, PromptIntegerOptionsEventArgs e);
public delegate void PromptIntegerResultEventHandler(object sender, PromptIntegerResultEventArgs e);
public delegate void PromptDoubleOptionsEventHandler(object sender, PromptDoubleOptionsEventArgs e);
public delegate void PromptDoubleResultEventHandler(object sender, PromptDoubleResultEventArgs e);
public delegate void PromptDistanceOptionsEventHandler(object sender, PromptDistanceOptionsEventArgs e);
public delegate void PromptAngleOptionsEventHandler(object sender, PromptAngleOptionsEventArgs e);
public delegate void PromptEntityOptionsEventHandler(object sender, PromptEntityOptionsEventArgs e);
public delegate void PromptEntityResultEventHandler(object sender, PromptEntityResultEventArgs e);
public delegate void PromptNestedEntityOptionsEventHandler(object sender, PromptNestedEntityOptionsEventArgs e);
public delegate void PromptNestedEntityResultEventHandler(object sender, PromptNestedEntityResultEventArgs e);
/// <summary>
/// The two ending delegates sit apart from the got delegates because their events come from
/// different kinds: endingEntityPrompt and endingSelectionPrompt.
/// </summary>
public delegate void PromptForEntityEndingEventHandler(object sender, PromptForEntityEndingEventArgs e);
public delegate void PromptSelectionOptionsEventHandler(object sender, PromptSelectionOptionsEventArgs e);
public delegate void PromptSelectionResultEventHandler(object sender, PromptSelectionResultEventArgs e);
public delegate void PromptForSelectionEndingEventHandler(object sender, PromptForSelectionEndingEventArgs e);
public delegate void SelectionAddedEventHandler(object sender, SelectionAddedEventArgs e);
public delegate void SelectionRemovedEventHandler(object sender, SelectionRemovedEventArgs e);
public delegate void DraggingEventHandler(object sender, DraggingEventArgs e);
public delegate void DraggingEndedEventHandler(object sender, DraggingEndedEventArgs e);
public delegate void RolloverEventHandler(object sender, RolloverEventArgs e);

/// <summary>
/// The constructors of all argument classes are internal, so only this assembly builds them, and
/// their get-only properties stop a handler from replacing what the host reported.
/// </summary>
public sealed class PromptPointOptionsEventArgs : EventArgs
{
    internal PromptPointOptionsEventArgs(PromptPointOptions options)
    {
        // The reference is stored as given, so a handler reads the same PromptPointOptions
        // instance, a class, that the prompt began with, not a copy of it.
        Options = options;
    }

    public PromptPointOptions Options { get; }
}

public sealed class PromptPointResultEventArgs : EventArgs
{
    internal PromptPointResultEventArgs(PromptPointResult result)
    {
        Result = result;
    }

    public PromptPointResult Result { get; }
}

public sealed class PromptStringOptionsEventArgs : EventArgs
{
    internal PromptStringOptionsEventArgs(PromptStringOptions options)
    {
        Options = options;
    }

    public PromptStringOptions Options { get; }
}

/// <summary>
/// The result is a plain PromptResult, the type DoPrompt returns for string and keyword prompts, so
/// gotKeyword reuses this class.
/// </summary>
public sealed class PromptStringResultEventArgs : EventArgs
{
    internal PromptStringResultEventArgs(PromptResult result)
    {
        Result = result;
    }

    /// <summary>
    /// For a keyword prompt this result can carry Keywords.Default when the user gave an empty
    /// answer.
    /// </summary>
    public PromptResult Result { get; }
}

public sealed class PromptKeywordOptionsEventArgs : EventArgs
{
    internal PromptKeywordOptionsEventArgs(PromptKeywordOptions options)
    {
        Options = options;
    }

    public PromptKeywordOptions Options { get; }
}

public sealed class PromptIntegerOptionsEventArgs : EventArgs
{
    internal PromptIntegerOptionsEventArgs(PromptIntegerOptions options)
    {
        Options = options;
    }

    public PromptIntegerOptions Options { get; }
}

public sealed class PromptIntegerResultEventArgs : EventArgs
{
    internal PromptIntegerResultEventArgs(PromptIntegerResult result)
    {
        Result = result;
    }

    public PromptIntegerResult Result { get; }
}

public sealed class PromptDoubleOptionsEventArgs : EventArgs
{
    internal PromptDoubleOptionsEventArgs(PromptDoubleOptions options)
    {
        Options = options;
    }

    public PromptDoubleOptions Options { get; }
}

public sealed class PromptDoubleResultEventArgs : EventArgs
{
    internal PromptDoubleResultEventArgs(PromptDoubleResult result)
    {
        Result = result;
    }

    public PromptDoubleResult Result { get; }
}

public sealed class PromptDistanceOptionsEventArgs : EventArgs
{
    internal PromptDistanceOptionsEventArgs(PromptDistanceOptions options)
    {
        Options = options;
    }

    public PromptDistanceOptions Options { get; }
}

public sealed class PromptAngleOptionsEventArgs : EventArgs
{
    internal PromptAngleOptionsEventArgs(PromptAngleOptions options)
    {
        Options = options;
    }

    public PromptAngleOptions Options { get; }
}

public sealed class PromptEntityOptionsEventArgs : EventArgs
{
    internal PromptEntityOptionsEventArgs(PromptEntityOptions options)
    {
        Options = options;
    }

    public PromptEntityOptions Options { get; }
}

public sealed class PromptEntityResultEventArgs : EventArgs
{
    internal PromptEntityResultEventArgs(PromptEntityResult result)
    {
        Result = result;
    }

    public PromptEntityResult Result { get; }
}

public sealed class PromptNestedEntityOptionsEventArgs : EventArgs
{
    internal PromptNestedEntityOptionsEventArgs(PromptNestedEntityOptions options)
    {
        Options = options;
    }

    public PromptNestedEntityOptions Options { get; }
}

public sealed class PromptNestedEntityResultEventArgs : EventArgs
{
    internal PromptNestedEntityResultEventArgs(PromptNestedEntityResult result)
    {
        Result = result;
    }

    public PromptNestedEntityResult Result { get; }
}

/// <summary>
/// PromptForEntityEndingEventArgs wraps the same PromptEntityResult type that
/// PromptEntityResultEventArgs wraps.
/// </summary>
public sealed class PromptForEntityEndingEventArgs : EventArgs
{
    internal PromptForEntityEndingEventArgs(PromptEntityResult result)
    {
        Result = result;
    }

    public PromptEntityResult Result { get; }
}

public sealed class PromptSelectionOptionsEventArgs : EventArgs
{
    internal PromptSelectionOptionsEventArgs(PromptSelectionOptions options)
    {
        Options = options;
    }

    public PromptSelectionOptions Options { get; }
}

public sealed class PromptSelectionResultEventArgs : EventArgs
{
    internal PromptSelectionResultEventArgs(PromptSelectionResult result)
    {
        Result = result;
    }

    public PromptSelectionResult Result { get; }
}

/// <summary>
/// Unlike the other ending and result arguments, this one has no status, only the objects.
/// </summary>
public sealed class PromptForSelectionEndingEventArgs : EventArgs
{
    internal PromptForSelectionEndingEventArgs(SelectionSet selection)
    {
        Selection = selection;
    }

    public SelectionSet Selection { get; }
}

/// <summary>
/// AddedObjects holds only the objects that this one event added, not the whole selection.
/// </summary>
public sealed class SelectionAddedEventArgs : EventArgs
{
    internal SelectionAddedEventArgs(SelectionSet addedObjects)
    {
        AddedObjects = addedObjects;
    }

    public SelectionSet AddedObjects { get; }
}

/// <summary>
/// RemovedObjects likewise holds only the objects that this one event removed.
/// </summary>
public sealed class SelectionRemovedEventArgs : EventArgs
{
    internal SelectionRemovedEventArgs(SelectionSet removedObjects)
    {
        RemovedObjects = removedObjects;
    }

    public SelectionSet RemovedObjects { get; }
}

public sealed class DraggingEventArgs : EventArgs
{
    /// <summary>
    /// One DraggingEventArgs is built for each sample, and CurrentPoint is the point of that
    /// sample.
    /// </summary>
    internal DraggingEventArgs(Point3d currentPoint)
    {
        CurrentPoint = currentPoint;
    }

    public Point3d CurrentPoint { get; }
}

public sealed class DraggingEndedEventArgs : EventArgs
{
    internal DraggingEndedEventArgs(PromptStatus status)
    {
        // Status is a PromptStatus whose values are the host's codes, so Cancel, -5002, means the
        // drag was cancelled.
        Status = status;
    }

    public PromptStatus Status { get; }
}

public sealed class RolloverEventArgs : EventArgs
{
    internal RolloverEventArgs(ObjectId highlighted)
    {
        // ObjectId is a struct around the host id pointer; a zero id reads as Highlighted.IsNull.
        Highlighted = highlighted;
    }

    public ObjectId Highlighted { get; }
}
