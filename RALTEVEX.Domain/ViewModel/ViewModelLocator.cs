/*
 * Connects MVVM Light's SimpleIoc container to CommonServiceLocator and exposes the registered
 * MainViewModel through Main.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;

namespace RALTEVEX.Domain.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // This must run before Main is read, because Main resolves through
            // ServiceLocator.Current.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            SimpleIoc.Default.Register<MainViewModel>();
        }

        public MainViewModel Main
        {
            get
            {
                // Without a key, SimpleIoc hands back the same cached instance on each call.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public static void Cleanup()
        {
        }
    }
}
