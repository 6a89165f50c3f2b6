using GalaSoft.MvvmLight;

namespace RALTEVEX.Trade.OldWebService.ViewModel
{
    /// <summary>
    /// Holds no state or commands yet; it exists so the locator can hand out one instance for
    /// binding.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        public MainViewModel()
        {
        }
    }
}
