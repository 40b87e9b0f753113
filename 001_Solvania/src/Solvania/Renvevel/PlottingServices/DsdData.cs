/*
 * Wraps the host's description of a publish job, its sheet set. The host owns the one it reports
 * to reactors, so that wrapper frees nothing.
 */
using System;
using Solvania.Renvevel.Runtime;

namespace Solvania.Renvevel.PlottingServices;

public sealed class DsdData : DisposableWrapper
{
    internal DsdData(IntPtr unmanagedPointer, bool autoDelete)
        : base(unmanagedPointer, autoDelete)
    {
    }

    protected override unsafe void DeleteUnmanagedObject()
    {
        Module1.gcrxRelease((GcRxObject*)UnmanagedObject);
    }
}
