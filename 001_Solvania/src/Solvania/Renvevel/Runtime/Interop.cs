/*
 * Turns the integer statuses of host calls into exceptions.
 */
namespace Solvania.Renvevel.Runtime;

public static class Interop
{
    /// <summary>
    /// Returns for a zero (OK) status and raises the matching Exception for any other.
    /// </summary>
    public static void Check(int returnValue)
    {
        if (returnValue != (int)ErrorStatus.OK)
            ThrowExceptionForErrorStatus(returnValue);
    }

    public static void ThrowExceptionForErrorStatus(int errorStatus)
    {
        throw new Exception((ErrorStatus)errorStatus);
    }
}
