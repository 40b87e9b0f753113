/*
 * Reports an exception that a plug-in's code let escape into a host callback, so the host goes on
 * running.
 */
using System;

namespace Solvania.Renvevel.Runtime;

public static class UnhandledExceptionFilter
{
    public static void CerOrShowExceptionDialog(System.Exception e)
    {
        Console.Error.WriteLine("Unhandled exception: " + e);
    }
}
