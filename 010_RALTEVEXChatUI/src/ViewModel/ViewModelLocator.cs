using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace RALTEVEX.ChatUI.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // Must run before Main is read, since ServiceLocator.Current depends on this provider.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Registered once; SimpleIoc returns the same instance on each Main read.
            SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
