/*
 * Makes SimpleIoc.Default the service locator and registers MainViewModel in it, so the Main
 * getter resolves its instance through ServiceLocator.Current once a locator has been constructed.
 */
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace RALTEVEX.CommonUI.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);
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
