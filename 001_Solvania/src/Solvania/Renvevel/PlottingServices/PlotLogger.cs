/*
 * Wraps the host's plot logger of a publish job. The host owns the one it reports to reactors,
 * so that wrapper frees nothing.
 */
using System;
using Solvania.Renvevel.Runtime;

namespace Solvania.Renvevel.PlottingServices;

public sealed class PlotLogger : DisposableWrapper
{
    internal PlotLogger(IntPtr unmanagedPointer, bool autoDelete)
        : base(unmanagedPointer, autoDelete)
    {
    }

    protected override unsafe void DeleteUnmanagedObject()
    {
        Module1.gcrxRelease((GcRxObject*)UnmanagedObject);
    }
}
