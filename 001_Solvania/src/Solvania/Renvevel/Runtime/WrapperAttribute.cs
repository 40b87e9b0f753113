/*
 * Names the host class that a managed wrapper stands for.
 */
using System;

namespace Solvania.Renvevel.Runtime;

[AttributeUsage(AttributeTargets.Class)]
public sealed class WrapperAttribute : Attribute
{
    private readonly string m_wrappedClass;

    public WrapperAttribute(string wrappedClass)
    {
        m_wrappedClass = wrappedClass;
    }

    public string WrappedClass
    {
        get { return m_wrappedClass; }
    }
}
