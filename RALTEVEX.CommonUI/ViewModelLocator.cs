/*
 * Creates the three view models once, through SimpleIoc, in the constructor and exposes them as
 * read-only properties. Every binding through one locator therefore gets the same instances.
 * ServiceLocator is pointed at SimpleIoc.Default first.
 */
using GalaSoft.MvvmLight;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;

namespace RALTEVEX.CommonUI
{
    public class ViewModelLocator
    {
        private LoginViewModel login;
        private ModifyPasswordModel modifyPassword;
        private YiWangXinQrcodeAuthorizationViewModel authorizationVM;

        public LoginViewModel Login
        {
            get { return login; }
        }

        public ModifyPasswordModel ModifyPassword
        {
            get { return modifyPassword; }
        }

        public YiWangXinQrcodeAuthorizationViewModel YiWangXinAuthorizationVM
        {
            get
            {
                return authorizationVM;
            }
        }

        public ViewModelLocator()
        {
            // This must run before the GetInstance calls below, because ServiceLocator.Current
            // resolves through this provider.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // Each type is registered and then resolved right away, so construction, including
            // Messenger registration in the constructors, happens here.
            SimpleIoc.Default.Register<LoginViewModel>();
            login = ServiceLocator.Current.GetInstance<LoginViewModel>();

            SimpleIoc.Default.Register<ModifyPasswordModel>();
            modifyPassword = ServiceLocator.Current.GetInstance<ModifyPasswordModel>();

            SimpleIoc.Default.Register<YiWangXinQrcodeAuthorizationViewModel>();
            authorizationVM = ServiceLocator.Current.GetInstance<YiWangXinQrcodeAuthorizationViewModel>();
        }


        public static void Cleanup()
        {
        }
    }
}
