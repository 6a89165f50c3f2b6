/*
 * Shows one clickable row holding a drug name. A mouse-up, or a call to OutsideSelect, passes that
 * name to ItemSelectedEvent. SetReadyToSelect and CancelReadyToSelect switch the row between
 * highlighted and normal colours.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// NameAssciationItem.xaml 的交互逻辑
    /// </summary>
    public partial class NameAssciationItem : UserControl
    {
        #region 成员变量

        private string name;

        public Action<string> ItemSelectedEvent;

        #endregion

        public NameAssciationItem(string name)
        {
            this.InitializeComponent();
            this.name = name;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The label is filled when the control loads, from the name stored by the constructor.
            CommonName.Content = name;
        }

        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (ItemSelectedEvent!=null)
            {
                ItemSelectedEvent(name);
            }
        }

        public void SetReadyToSelect()
        {
            OverBack.Background = new SolidColorBrush(Color.FromRgb(94, 141, 247));
            CommonName.Foreground = Brushes.White;
        }

        public void CancelReadyToSelect()
        {
            OverBack.Background = new SolidColorBrush(Color.FromRgb(232, 232, 255));
            CommonName.Foreground = Brushes.Black;
        }

        public void OutsideSelect()
        {
            // Reuses the mouse-up handler with null arguments, which it never reads, so selection
            // from code raises the same event as a click.
            UserControl_MouseUp(null, null);
        }
    }
}
