/*
 * Empty view model on the MVVM Light base, holding no state.
 */
using GalaSoft.MvvmLight;

namespace RALTEVEX.Busi.Poster.ViewModel
{
    public class MainViewModel:ViewModelBase
    {
        public MainViewModel()
        {}
    }
}
