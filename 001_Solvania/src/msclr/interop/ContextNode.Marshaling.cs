/*
 * Tracks native string buffers made while marshaling so they can be released together. A
 * marshal_context keeps its nodes in a list and, on Dispose, calls Dispose on each node that
 * implements IDisposable. UnicodeStringContext copies a managed string into unmanaged UTF-16
 * memory and hands back its pointer. The string contexts also release their buffers from
 * finalizers, while marshal_context releases only on an explicit Dispose.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    /// <summary>
    /// Base class of all context nodes, so that marshal_context can keep
    /// nodes of different types in one list.
    /// </summary>
    internal class context_node_base
    {
        public context_node_base()
        {
        }

        public static bool _Needs_Context = true;
    }

    internal class AnsiStringContext : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        public unsafe AnsiStringContext(sbyte** to_object, string from_object)
        {
            _ptr = (sbyte*)Marshal.StringToHGlobalAnsi(from_object).ToPointer();
            *to_object = _ptr;
            GC.KeepAlive(this);
        }

        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The buffer is released whatever the disposing flag is, so the same path serves both
            // Dispose and the finalizer.
            Module1.FreeAnsiString(_ptr);
            GC.KeepAlive(this);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        ~AnsiStringContext()
        {
            Dispose(false);
        }
    }

    internal partial class UnicodeStringContext : context_node_base, IDisposable
    {
        private IntPtr _ip;

        public unsafe UnicodeStringContext(char** to_object, string from_object)
        {
            // StringToHGlobalUni copies the string with a terminating null into memory that stays
            // allocated until it is freed. A null string gives a zero pointer, which leaves
            // *to_object null.
            _ip = Marshal.StringToHGlobalUni(from_object);
            *to_object = (char*)_ip.ToPointer();
            GC.KeepAlive(this);
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The buffer is released whether this call comes from Dispose or from the finalizer,
            // because the flag is ignored.
            FreeBuffer();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        ~UnicodeStringContext()
        {
            Dispose(false);
        }
    }

    internal class marshal_context : IDisposable
    {
        /// <summary>
        /// Nodes are held as object so that different node types fit in one list, and entries that
        /// are not disposable are skipped at clean-up.
        /// </summary>
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        public marshal_context()
        {
        }

        private void CleanUp()
        {
            // Nodes are disposed in list order, and an exception from one node stops the rest from
            // being disposed.
            foreach (object node in _clean_up_list)
            {
                IDisposable disposable = node as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // With disposing false nothing is released here, so the string nodes shown depend on
            // their own finalizers.
            if (disposing)
            {
                CleanUp();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
