/*
 * Code-behind for a WPF window whose constructor only loads its XAML-defined content through
 * InitializeComponent and holds no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using Finger;
using BusinessModule;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.Chat
{
    /// <summary>
    /// ConfirmPayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmPayWindow : System.Windows.Window
    {
        public ConfirmPayWindow()
        {
            InitializeComponent();
        }
    }
}
