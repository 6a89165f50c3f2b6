/*
 * Shows a partner's detail page from a url in the Html element with navigation UI hidden; closing
 * only hides the window, so ShowPartnerInfo can be called again on the same instance.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Common.Tools;

namespace WorkStation.UI.DrugPartner
{
    /// <summary>
    /// PartnerHtmlInfo.xaml 的交互逻辑
    /// 药品搭档详情页，关闭时只隐藏，由Controler.LoadPartnerDtailWindow重复使用
    /// </summary>
    public partial class PartnerHtmlInfo : Window
    {
        public PartnerHtmlInfo()
        {
            InitializeComponent();
            this.Html.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
        }

        public void ShowPartnerInfo(string url)
        {
            try
            {
                // new Uri throws on a null or relative url; the error is logged and the previously
                // shown page stays.
                Html.Source = new Uri(url);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog("PartnerHtmlInfo 打开药品搭档详情失败：" + ex.Message);
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // DragMove throws if the left button is already up; the empty catch ignores
                    // it.
                    this.DragMove();
                }
            }
            catch { }
        }
    }
}
