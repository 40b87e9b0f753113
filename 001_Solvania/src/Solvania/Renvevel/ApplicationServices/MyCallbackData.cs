/*
 * Holds a callback, its user data and an optional execution result for later use. Both callbacks
 * are stored as plain object so that one holder type can carry either callback kind.
 */
using System;
using System.Threading.Tasks;
using static Solvania.Renvevel.ApplicationServices.DocumentCollection;

namespace Solvania.Renvevel.ApplicationServices;

internal class MyCallbackData
{
    public object m_callback;
    public object m_userData;
    public ExecutionResult m_result;

    public MyCallbackData(Func<object?, Task?> callback, object data, ExecutionResult res)
    {
        m_result = res;
        m_callback = callback;
        m_userData = data;
    }

    public MyCallbackData(ExecuteInApplicationContextCallback callback, object data)
    {
        // The application-context callback form has no result, so m_result stays null for it.
        m_result = null;
        m_callback = callback;
        m_userData = data;
    }
}
