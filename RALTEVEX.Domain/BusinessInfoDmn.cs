/*
 * Declares an observable class with no members of its own.
 */
namespace RALTEVEX.Domain
{
    public class BusinessInfoDmn : GalaSoft.MvvmLight.ObservableObject
    {
    }
}
