/*
 * Empty MVVM Light view model; its constructor sets no state.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace RALTEVEX.UCtrl.ViewModel
{

    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {
 
        }   

    }
}
