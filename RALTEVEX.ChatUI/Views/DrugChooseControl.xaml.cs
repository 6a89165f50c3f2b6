/*
 * A drug selection panel that reports user actions through the MVVM Light default Messenger rather
 * than calling other code directly. Checking a drug's checkbox sends its DrugItem under
 * "DrugChecked" and then requests hiding, unchecking sends "DrugUnchecked", the close area only
 * requests hiding, and clicking a drug name sends its id under "ShowDrugDetail". The checkbox and
 * name handlers log exceptions instead of letting them propagate.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using RALTEVEX.Log;
using RALTEVEX.Domain;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// DrugChooseControl.xaml 的交互逻辑
    /// </summary>
    public partial class DrugChooseControl : UserControl
    {
        public DrugChooseControl()
        {
            InitializeComponent();
        }

        private void btnSelectDrug_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // A Tag that is not a DrugItem yields null, and null is sent; a sender that is not
                // a CheckBox throws, and the exception is logged.
                DrugItem drug = (sender as CheckBox).Tag as DrugItem;
                Messenger.Default.Send<DrugItem>(drug, "DrugChecked");
                // Selecting a drug also closes the panel; the empty string payload carries no
                // data.
                Messenger.Default.Send<string>("", "DrugHidden");
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(string.Format("DrugChooseControl.xaml.cs btnSelectDrug_Checked {0}", ex?.Message));
            }
        }

        private void btnSelectDrug_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                DrugItem drug = (sender as CheckBox).Tag as DrugItem;
                Messenger.Default.Send<DrugItem>(drug, "DrugUnchecked");
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(string.Format("DrugChooseControl.xaml.cs  btnSelectDrug_Unchecked {0}", ex?.Message));
            }
        }

        private void chooseDrugCloseGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Messenger.Default.Send<string>("", "DrugHidden");
        }

        private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The Tag must be a boxed long; an int or null Tag makes the unboxing cast throw,
                // which is logged.
                var drugId = (long)(sender as TextBlock).Tag;
                // Pairs the id with the window hosting this control, which is null if the control
                // is not inside a window.
                Messenger.Default.Send(new KeyValuePair<long, Window>(drugId, Window.GetWindow(this)), "ShowDrugDetail");
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("DrugChooseControl.xaml.cs TextBlock_MouseDown", ex);
            }
        }
    }
}
