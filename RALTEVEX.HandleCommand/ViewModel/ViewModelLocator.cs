using GalaSoft.MvvmLight.Ioc;
using CommonServiceLocator;

namespace RALTEVEX.HandleCommand.ViewModel
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// 初始化ViewModelLocator类的新实例.
        /// </summary>
        public ViewModelLocator()
        {
            // SimpleIoc has to be set as the locator provider before Main is read, or
            // ServiceLocator.Current cannot resolve.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Registering the view model makes GetInstance return one shared MainViewModel, not a
            // new one on each read.
            SimpleIoc.Default.Register<MainViewModel>();
        }

        /// <summary>
        /// 获取Main属性.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        /// <summary>
        /// 清除ViewModelLocator类的一个实例.
        /// </summary>
        public static void Cleanup()
        {
        }
    }
}
