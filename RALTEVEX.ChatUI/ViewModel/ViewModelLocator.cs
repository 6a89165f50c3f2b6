/*
 * Puts the MvvmLight SimpleIoc container behind the common service locator, registers the view
 * models and exposes each one through a read-only property that bindings can use. The constructor
 * must run before any property is read, because every getter resolves through
 * ServiceLocator.Current. Each getter asks for the container's default instance of its type.
 * SimpleIoc builds that instance on the first request and returns it again on later reads, so
 * every binding to the same property sees the same object.
 */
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
        /// <summary>
        /// If this constructor runs again, the guard below keeps the consult group from being
        /// registered a second time.
        /// </summary>
        public ViewModelLocator()
        {
            // Must run before Main is read, since ServiceLocator.Current depends on this provider.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Registered once; SimpleIoc returns the same instance on each Main read.
            SimpleIoc.Default.Register<MainViewModel>();

            // 问诊界面的视图模型：各窗口经Locator取同一实例，消息只注册一次
            if (!SimpleIoc.Default.IsRegistered<RALTEVEX.ChatUI.AcceptConsultViewModel>())
            {
                // The guard tests only this first type, so all nine registrations in this block
                // are added together or skipped together.
                SimpleIoc.Default.Register<RALTEVEX.ChatUI.AcceptConsultViewModel>();
                SimpleIoc.Default.Register<RALTEVEX.ChatUI.ShowBussinessViewModel>();
                SimpleIoc.Default.Register<RALTEVEX.ChatUI.ViewModels.VideoViewModel>();
                SimpleIoc.Default.Register<RALTEVEX.ChatUI.ViewModels.VideoConsultViewModel>();
                SimpleIoc.Default.Register<RALTEVEX.ChatUI.ViewModels.ModeCConsultViewModel>();
                SimpleIoc.Default.Register<RALTEVEX.ChatUI.ViewModels.RHYaoFangConsultViewModel>();
                SimpleIoc.Default.Register<RALTEVEX.ChatUI.ViewModels.ElemeConsultViewModel>();
                SimpleIoc.Default.Register<RALTEVEX.ChatUI.ViewModels.SearchDrugViewModel>();
                SimpleIoc.Default.Register<RALTEVEX.ChatUI.ViewModels.ChooseDrugViewModel>();
            }
        }

        public MainViewModel Main
        {
            get
            {
                // Register was called without asking for immediate creation, so the instance is
                // built here on the first read rather than in the constructor.
                return ServiceLocator.Current.GetInstance<MainViewModel>();
            }
        }

        public RALTEVEX.ChatUI.AcceptConsultViewModel AcceptConsult
        {
            // Like the getters below, this returns the one shared instance, so every window bound
            // here shares its state.
            get { return ServiceLocator.Current.GetInstance<RALTEVEX.ChatUI.AcceptConsultViewModel>(); }
        }

        public RALTEVEX.ChatUI.ViewModels.VideoConsultViewModel VideoConsult
        {
            get { return ServiceLocator.Current.GetInstance<RALTEVEX.ChatUI.ViewModels.VideoConsultViewModel>(); }
        }

        public RALTEVEX.ChatUI.ViewModels.ModeCConsultViewModel ModeCConsult
        {
            get { return ServiceLocator.Current.GetInstance<RALTEVEX.ChatUI.ViewModels.ModeCConsultViewModel>(); }
        }

        public RALTEVEX.ChatUI.ViewModels.RHYaoFangConsultViewModel RHYaoFangConsult
        {
            get { return ServiceLocator.Current.GetInstance<RALTEVEX.ChatUI.ViewModels.RHYaoFangConsultViewModel>(); }
        }

        public RALTEVEX.ChatUI.ViewModels.ElemeConsultViewModel ElemeConsult
        {
            get { return ServiceLocator.Current.GetInstance<RALTEVEX.ChatUI.ViewModels.ElemeConsultViewModel>(); }
        }

        public RALTEVEX.ChatUI.ViewModels.SearchDrugViewModel SearchDrug
        {
            get { return ServiceLocator.Current.GetInstance<RALTEVEX.ChatUI.ViewModels.SearchDrugViewModel>(); }
        }

        public RALTEVEX.ChatUI.ViewModels.ChooseDrugViewModel ChooseDrug
        {
            get { return ServiceLocator.Current.GetInstance<RALTEVEX.ChatUI.ViewModels.ChooseDrugViewModel>(); }
        }

        public static void Cleanup()
        {
        }
    }
}
