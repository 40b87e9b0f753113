/*
 * Runs a plug-in's callback in the host's application context: the callback and its user data
 * travel to the host in a MyCallbackData, and the host hands them back to ApplicationContextCallback.
 */
using System;
using System.Runtime.InteropServices;

namespace Solvania.Renvevel.ApplicationServices;

public sealed class DocumentCollection
{
    public delegate void ExecuteInApplicationContextCallback(object userData);

    public sealed class ExecutionResult
    {
    }

    private DocumentCollection()
    {
    }

    public static void ExecuteInApplicationContext(ExecuteInApplicationContextCallback callback, object userData)
    {
        GCHandle data = GCHandle.Alloc(new MyCallbackData(callback, userData));
        Module1.gcapExecuteInApplicationContext(ApplicationContextCallback, GCHandle.ToIntPtr(data));
    }

    private static void ApplicationContextCallback(IntPtr pData)
    {
        GCHandle data = GCHandle.FromIntPtr(pData);
        var callbackData = (MyCallbackData)data.Target;
        data.Free();
        ((ExecuteInApplicationContextCallback)callbackData.m_callback)(callbackData.m_userData);
    }
}
