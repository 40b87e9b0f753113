/*
 * Identifies a database object by the host's id pointer; a zero id is null.
 */
using System;

namespace Solvania.Renvevel.DatabaseServices;

public struct ObjectId
{
    private readonly IntPtr m_id;

    public ObjectId(IntPtr id)
    {
        m_id = id;
    }

    public IntPtr OldIdPtr
    {
        get { return m_id; }
    }

    public bool IsNull
    {
        get { return m_id == IntPtr.Zero; }
    }
}
