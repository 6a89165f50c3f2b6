/*
 * Defines an MVVM Light view model whose constructor does nothing.
 */
using GalaSoft.MvvmLight;

namespace RALTEVEX.ChatUI.ViewModel
{
    /// <summary>
    /// 界面数据的绑定
    /// </summary>
    public class MainViewModel :ViewModelBase
    {
        public MainViewModel()
        {

        }
	}
}
