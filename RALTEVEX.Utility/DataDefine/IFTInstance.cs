/*
 * Declares a contract for objects exposing a readable and writable FTInstanceName.
 */
namespace RALTEVEX.Utility.DataDefine
{
    public interface IFTInstance
    {
        string FTInstanceName { get; set; }
    }
}
