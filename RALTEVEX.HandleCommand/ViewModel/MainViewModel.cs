using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace RALTEVEX.HandleCommand.ViewModel
{
    /// <summary>
    /// 主界面上的ViewModel.
    /// <para>
    /// 使用ViewModelLocator.Main可以快速访问.
    /// </para>
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// 初始化MainViewModel类的新实例.
        /// </summary>
        public MainViewModel()
        {

        }
    }
}
