/*
 * Enumerates six message kinds, from Notice through ConfirmPay, including lowercase exit.
 */
namespace RALTEVEX.ChatUI
{
    public enum MessageType
    {
        Notice,
        Warning,
        Error,
        exit,
        Leave,
        ConfirmPay
    }
}
