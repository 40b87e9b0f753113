/*
 * Wraps the host's graphics system manager of a document. The host owns it.
 */
using System;
using Solvania.Renvevel.Runtime;

namespace Solvania.Renvevel.GraphicsSystem;

public sealed class Manager : DisposableWrapper
{
    public Manager(IntPtr unmanagedPointer)
        : base(unmanagedPointer, false)
    {
    }

    protected override void DeleteUnmanagedObject()
    {
    }
}
