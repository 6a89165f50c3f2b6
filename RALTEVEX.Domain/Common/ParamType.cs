/*
 * Integer codes 0 to 5, one for each parameter kind.
 */
namespace RALTEVEX.Domain.Common
{
    public enum ParamType : int
    {
        Name = 0,
        Sex=1,
        Age=2,
        Weight=3,
        Phone=4,
        Relate=5,
    }
}
