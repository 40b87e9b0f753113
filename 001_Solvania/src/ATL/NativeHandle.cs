/*
 * Eight-byte value laid out like a native handle. Free passes a pointer to it to a native routine.
 */
using System.Runtime.InteropServices;

namespace ATL
{
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct NativeHandle
    {
        private long _value;

        public static unsafe void Free(NativeHandle* handle)
        {
            Module1.FreeNativeHandle(handle);
        }
    }
}
