/*
 * Hosts the drug search results and relays user actions through the MVVM Light messenger. It
 * listens on the "ShowSearchDrugPrompt" token to show prompt text and on "NewTask" to clear it.
 * Checking or unchecking a result sends its DrugItem under "DrugChecked" or "DrugUnchecked", and
 * clicking a result's text sends its id with the owning window under "ShowDrugDetail". Clicking
 * the grid hides the control.
 */
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Log;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// 药品搜索结果
    /// </summary>
    public partial class DrugSearchControl : UserControl
    {
        public DrugSearchControl()
        {
            InitializeComponent();
            Messenger.Default.Register<string>(this, "ShowSearchDrugPrompt", ShowPrompt);
            // A new task clears the prompt left over from an earlier search.
            Messenger.Default.Register<BusinessInfoDmn>(this, "NewTask", (busiData) =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    this.SearchDrugPrompt.Text = "";
                });
            });
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Hidden keeps the control's layout space, unlike Collapsed.
            this.Visibility = Visibility.Hidden;
        }

        private void btnSelectDrug_Checked2(object sender, RoutedEventArgs e)
        {

            try
            {
               // If the sender is not a CheckBox or its Tag is not a DrugItem, item is null and is
               // still sent.
               DrugItem item = ((sender as CheckBox)?.Tag) as DrugItem;
                Messenger.Default.Send<DrugItem>(item, "DrugChecked");
                // Checking also sends DrugHidden with an empty payload; unchecking does not.
                Messenger.Default.Send<string>("", "DrugHidden");
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog($"{"DrugSearchControl.xaml.cs"}  btnSelectDrug_Unchecked {ex?.Message}");
            }
        }

        private void btnSelectDrug_Unchecked2(object sender, RoutedEventArgs e)
        {
            try
            {
                DrugItem item = ((sender as CheckBox)?.Tag) as DrugItem;
                Messenger.Default.Send<DrugItem>(item, "DrugUnchecked");
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog($"{"DrugSearchControl.xaml.cs"}  btnSelectDrug_Unchecked {ex?.Message}");
            }
        }

        public void ShowPrompt(string str)
        {
            // Invoke blocks the sending thread until the text is set, unlike the queued updates
            // used elsewhere.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    // Null and empty input both leave the prompt blank.
                    if (!string.IsNullOrEmpty(str))
                    {
                        this.SearchDrugPrompt.Text = str;
                    }
                    else
                    {
                        this.SearchDrugPrompt.Text = "";
                    }
                }
                catch (Exception ex)
                {
                    UILog.GetLog().WriteLog(ex.ToString());
                }
            });
        }

        private void TextBlock_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The Tag must hold a boxed long; any other value makes the cast throw, which is
                // logged, and no detail message is sent.
                long busiId = (long)(sender as TextBlock).Tag;
                // The id is paired with the window that hosts this control.
                Messenger.Default.Send<KeyValuePair<long, Window>>(new KeyValuePair<long, Window>(busiId, Window.GetWindow(this)), "ShowDrugDetail");
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("DrugSearchControl.xaml.cs TextBlock_PreviewMouseDown", ex);
            }
        }
    }
}
