/*
 * The exception this library raises for a failed host call; it carries the host's ErrorStatus and
 * uses its name as the message.
 */
namespace Solvania.Renvevel.Runtime;

public class Exception : System.Exception
{
    private readonly ErrorStatus m_status;

    public Exception(ErrorStatus errorStatus)
        : base(errorStatus.ToString())
    {
        m_status = errorStatus;
    }

    public ErrorStatus ErrorStatus
    {
        get { return m_status; }
    }
}
