/*
 * Wraps a drawing entity of the host. The host owns it, so disposing frees nothing.
 */
using System;
using Solvania.Renvevel.Runtime;

namespace Solvania.Renvevel.DatabaseServices;

public class Entity : DisposableWrapper
{
    internal Entity(IntPtr unmanagedPointer, bool autoDelete)
        : base(unmanagedPointer, autoDelete)
    {
    }

    protected override void DeleteUnmanagedObject()
    {
    }
}
