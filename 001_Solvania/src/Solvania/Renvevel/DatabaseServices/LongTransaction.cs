/*
 * Wraps a long transaction of the host. The host owns it, so disposing frees nothing.
 */
using System;
using Solvania.Renvevel.Runtime;

namespace Solvania.Renvevel.DatabaseServices;

public sealed class LongTransaction : RXObject
{
    internal LongTransaction(IntPtr unmanagedPointer, bool autoDelete)
        : base(unmanagedPointer, autoDelete)
    {
    }

    protected override void DeleteUnmanagedObject()
    {
    }
}
