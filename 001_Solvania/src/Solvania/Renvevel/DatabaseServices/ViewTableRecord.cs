/*
 * Wraps a view record that the host made; an owned one is released through gcrxRelease.
 */
using System;
using Solvania.Renvevel.Runtime;

namespace Solvania.Renvevel.DatabaseServices;

public sealed class ViewTableRecord : DisposableWrapper
{
    internal ViewTableRecord(IntPtr unmanagedPointer, bool autoDelete)
        : base(unmanagedPointer, autoDelete)
    {
    }

    protected override unsafe void DeleteUnmanagedObject()
    {
        Module1.gcrxRelease((GcRxObject*)UnmanagedObject);
    }
}
