/*
 * Base of the managed wrappers over host objects. It keeps the native pointer and whether this
 * wrapper owns it; Dispose, or the finalizer, hands an owned pointer to DeleteUnmanagedObject once
 * and then forgets it.
 */
using System;
using System.Reflection;

namespace Solvania.Renvevel.Runtime;

public abstract class DisposableWrapper : MarshalByRefObject, IDisposable
{
    private IntPtr m_imp;
    private bool m_autoDelete;

    protected DisposableWrapper(IntPtr unmanagedObject, bool autoDelete)
    {
        m_imp = unmanagedObject;
        m_autoDelete = autoDelete;
    }

    public IntPtr UnmanagedObject
    {
        get { return m_imp; }
    }

    public bool AutoDelete
    {
        get { return m_autoDelete; }
    }

    public bool IsDisposed
    {
        get { return m_imp == IntPtr.Zero; }
    }

    protected abstract void DeleteUnmanagedObject();

    /// <summary>
    /// Builds a wrapper of the given type over a native pointer through its (IntPtr, bool)
    /// constructor, public or not.
    /// </summary>
    public static DisposableWrapper Create(Type type, IntPtr unmanagedPointer, bool autoDelete)
    {
        return (DisposableWrapper)Activator.CreateInstance(type,
            BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
            new object[] { unmanagedPointer, autoDelete }, null);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (m_imp != IntPtr.Zero && m_autoDelete)
            DeleteUnmanagedObject();
        m_imp = IntPtr.Zero;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    ~DisposableWrapper()
    {
        Dispose(false);
    }
}
