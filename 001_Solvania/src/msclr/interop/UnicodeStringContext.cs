/*
 * The rest of UnicodeStringContext: freeing its buffer.
 */
using System;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    internal partial class UnicodeStringContext
    {
        /// <summary>
        /// Frees the UTF-16 buffer once; a second call finds the pointer cleared.
        /// </summary>
        private void FreeBuffer()
        {
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
                _ip = IntPtr.Zero;
            }
        }
    }
}
