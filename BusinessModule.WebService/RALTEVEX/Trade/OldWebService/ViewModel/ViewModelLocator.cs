using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace RALTEVEX.Trade.OldWebService.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {
            // Must run before Main is read, because ServiceLocator.Current resolves through
            // SimpleIoc.Default.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
            // SimpleIoc hands back the same MainViewModel on every Main read.
            SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        /// <summary>
        /// Nothing is released here; registrations in SimpleIoc.Default stay in place.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
