/*
 * Contract for types whose state is reset by one Clear call.
 */
namespace RALTEVEX.Domain
{
    public interface IFTClear
    {
        void Clear();
    }
}
