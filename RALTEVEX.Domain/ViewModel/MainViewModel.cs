/*
 * Empty MVVM Light view model; all of its state and behavior come from ViewModelBase.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;

namespace RALTEVEX.Domain.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {

        }

    }
}
