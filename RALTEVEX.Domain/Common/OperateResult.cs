/*
 * Operation result codes; ParamError implicitly takes the value 2.
 */
using Common;

namespace RALTEVEX.Domain.Common
{
    public enum OperateResult : int
    {
        Success = 0,
        NotInit = 1,
        ParamError,
    }
}
