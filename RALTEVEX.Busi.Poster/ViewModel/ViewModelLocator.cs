using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace RALTEVEX.Busi.Poster.ViewModel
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
            // The provider must be set before Main is read, or ServiceLocator.Current has no
            // container.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // SimpleIoc returns one shared MainViewModel per container unless a key is given.
            SimpleIoc.Default.Register<MainViewModel>();
        }

        /// <summary>
        /// Gets the Main property.
        /// </summary>
        /// <value>
        /// The main.
        /// </value>
        public MainViewModel Main
        {
            get
            {
                // Resolves through the global locator, so it follows whichever provider was set
                // last.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        /// <summary>
        /// Cleans up.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
