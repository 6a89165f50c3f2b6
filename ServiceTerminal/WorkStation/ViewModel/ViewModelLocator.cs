using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
namespace WorkStation.ViewModel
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

            // ServiceLocator.Current resolves through SimpleIoc.Default. This must run before Main
            // is first read, or GetInstance has no provider.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // GetInstance without a key returns the same cached instance each time, so every
            // binding to Main shares one view model.
            SimpleIoc.Default.Register<MainViewModel>();
        }

        /// <summary>
        /// Gets the Main property.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        /// <summary>
        /// Cleanup
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
