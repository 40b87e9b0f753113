/*
 * Wraps the host's progress dialog of a plot or publish job; an owned one is released through
 * gcrxRelease.
 */
using System;
using Solvania.Renvevel.Runtime;

namespace Solvania.Renvevel.PlottingServices;

public sealed class PlotProgressDialog : DisposableWrapper
{
    internal PlotProgressDialog(IntPtr unmanagedPointer, bool autoDelete)
        : base(unmanagedPointer, autoDelete)
    {
    }

    protected override unsafe void DeleteUnmanagedObject()
    {
        Module1.gcrxRelease((GcRxObject*)UnmanagedObject);
    }
}
