/*
 * Handler and argument types of the Document events. Each args object carries what the host
 * reported with the event.
 */
using System;

namespace Solvania.Renvevel.ApplicationServices;

/// <summary>
/// CDocumentReactor.Notify passes each of these args types to the Document's matching Fire method,
/// casting e to the type that event expects.
/// </summary>
public delegate void CommandEventHandler(object sender, CommandEventArgs e);
public delegate void UnknownCommandEventHandler(object sender, UnknownCommandEventArgs e);
public delegate void LispWillStartEventHandler(object sender, LispWillStartEventArgs e);
public delegate void DocumentBeginCloseEventHandler(object sender, DocumentBeginCloseEventArgs e);
public delegate void DrawingOpenEventHandler(object sender, DrawingOpenEventArgs e);
public delegate void LayoutSwitchingEventHandler(object sender, LayoutSwitchingEventArgs e);
public delegate void LayoutSwitchedEventHandler(object sender, LayoutSwitchedEventArgs e);
public delegate void ModelessOperationEventHandler(object sender, ModelessOperationEventArgs e);

/// <summary>
/// The name is set once at construction, and the internal constructor means only the library
/// creates these args.
/// </summary>
public sealed class CommandEventArgs : EventArgs
{
    internal CommandEventArgs(string globalCommandName)
    {
        GlobalCommandName = globalCommandName;
    }

    public string GlobalCommandName { get; }
}

/// <summary>
/// The args carry the command name the host reported as unknown.
/// </summary>
public sealed class UnknownCommandEventArgs : EventArgs
{
    internal UnknownCommandEventArgs(string globalCommandName)
    {
        GlobalCommandName = globalCommandName;
    }

    public string GlobalCommandName { get; }
}

/// <summary>
/// FirstLine is the one value the host reports when a Lisp run is about to start.
/// </summary>
public sealed class LispWillStartEventArgs : EventArgs
{
    internal LispWillStartEventArgs(string firstLine)
    {
        FirstLine = firstLine;
    }

    public string FirstLine { get; }
}

/// <summary>
/// A handler may veto the close; the host then aborts it.
/// </summary>
public sealed class DocumentBeginCloseEventArgs : EventArgs
{
    /// <summary>
    /// The private setter means handlers can only set the flag through Veto and never clear it, so
    /// one veto from any handler stays in force; only the library reads it.
    /// </summary>
    internal bool IsVetoed { get; private set; }

    public void Veto()
    {
        IsVetoed = true;
    }
}

/// <summary>
/// The same args type serves both BeginDwgOpen and EndDwgOpen, as the Notify cases for 8192 and
/// 16384 show.
/// </summary>
public sealed class DrawingOpenEventArgs : EventArgs
{
    internal DrawingOpenEventArgs(string fileName)
    {
        FileName = fileName;
    }

    public string FileName { get; }
}

/// <summary>
/// LayoutSwitching and LayoutSwitched use separate args types, but both carry only NewLayoutName.
/// </summary>
public sealed class LayoutSwitchingEventArgs : EventArgs
{
    internal LayoutSwitchingEventArgs(string newLayoutName)
    {
        NewLayoutName = newLayoutName;
    }

    public string NewLayoutName { get; }
}

public sealed class LayoutSwitchedEventArgs : EventArgs
{
    internal LayoutSwitchedEventArgs(string newLayoutName)
    {
        NewLayoutName = newLayoutName;
    }

    public string NewLayoutName { get; }
}

/// <summary>
/// Context serves both ModelessOperationWillStart and ModelessOperationEnded.
/// </summary>
public sealed class ModelessOperationEventArgs : EventArgs
{
    internal ModelessOperationEventArgs(string context)
    {
        Context = context;
    }

    public string Context { get; }
}
