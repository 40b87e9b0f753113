/*
 * STAND-IN for the CAD host program, which is not rebuilt. It keeps the little state that the
 * library's calls need and takes the user's typed answers from standard input. This file holds
 * the common part: host objects in native memory with a reference count, and reading a line.
 */
using System;
using System.Runtime.InteropServices;

namespace GcDb
{
}

namespace GcDbApplicationServices
{
}

/// <summary>
/// Header of every host object: its reference count.
/// </summary>
internal struct GcRxObject
{
    public int m_refs;
}

internal static unsafe partial class Host
{
    /// <summary>
    /// Allocates a zeroed host object of type T holding one reference.
    /// </summary>
    internal static T* New<T>() where T : unmanaged
    {
        T* p = (T*)Marshal.AllocHGlobal(sizeof(T));
        for (int i = 0; i < sizeof(T); i++)
            ((byte*)p)[i] = 0;
        ((GcRxObject*)p)->m_refs = 1;
        return p;
    }

    /// <summary>
    /// Shows the prompt and reads the user's answer; null when the input has ended.
    /// </summary>
    internal static string ReadLine(string prompt)
    {
        Console.Write(prompt);
        return Console.In.ReadLine();
    }
}

internal static unsafe partial class Module1
{
    /// <summary>
    /// Drops one reference to a host object and frees it with the last one.
    /// </summary>
    internal static void gcrxRelease(GcRxObject* obj)
    {
        if (obj != null && --obj->m_refs == 0)
            Marshal.FreeHGlobal((IntPtr)obj);
    }
}
