/*
 * Results that a Business.Tip prompt can return; ModifyScreen proceeds only on clkOk.
 */
namespace WpfDoNET8
{
    public enum TipRes
    {
        clkCloseContinue = 1,
        clkCancel = 2,
        clkOk = 3,
        clkNone = 4,
    }
}
