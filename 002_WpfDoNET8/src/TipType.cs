/*
 * Dialog kinds for TipScreen; Tip_Error makes the uninstall screen exit the application.
 */
namespace WpfDoNET8
{
    public enum TipType
    {
        Tip_Error = 0,
        Tip_Warning = 1,
        Tip_Propt = 2,
        Tip_CloseContinueRetry = 3,
        Tip_YesNo = 4,
    }
}
