/*
 * Eight-byte value laid out natively. Free passes its address to a native routine.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct PinnedHandle
{
    private long _value;

    public static unsafe void Free(PinnedHandle* handle)
    {
        Module1.FreePinnedHandle(handle);
    }
}
