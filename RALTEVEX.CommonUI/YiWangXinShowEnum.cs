/*
 * Five status values by declaration order, None as 0 and Unauthorized as 4.
 */
namespace RALTEVEX.CommonUI
{
    public enum YiWangXinShowEnum
    {
        None,
        GetFailed,
        GetSuccess,
        Authenticating,
        Unauthorized
    }
}
