using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace RALTEVEX.Tasks.BgTimeTask.ViewModel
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
            // Registers SimpleIoc as the service locator so the Main property resolves through it.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // SimpleIoc returns the same MainViewModel instance on every request for this type.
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
        /// Nothing is released here; registered view models stay in SimpleIoc.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
