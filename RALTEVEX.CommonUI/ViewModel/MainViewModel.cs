/*
 * Empty MvvmLight view model with no state, resolved through ViewModelLocator.Main.
 */
using GalaSoft.MvvmLight;

namespace RALTEVEX.CommonUI.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {
        }
    }
}
