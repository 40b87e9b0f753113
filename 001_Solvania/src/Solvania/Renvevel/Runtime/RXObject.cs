/*
 * Base of the wrappers over host runtime objects.
 */
using System;

namespace Solvania.Renvevel.Runtime;

public abstract class RXObject : DisposableWrapper
{
    protected internal RXObject(IntPtr unmanagedPointer, bool autoDelete)
        : base(unmanagedPointer, autoDelete)
    {
    }
}
