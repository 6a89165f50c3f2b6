/*
 * Displays one daily message in a list, with selection highlighting and, for the current doctor's
 * own messages, edit and delete actions. The owner reacts through three callbacks. Selecting
 * reports the message through ItemSelectedAction, double-clicking or the select label report it
 * through ItemDoubleClickAction, and DeleteSuccess reports it through ItemDeletedAction. Deletion
 * goes through the business layer with this item passed along, and ShowDeleteResult either hides
 * the item or shows the error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// DailyMessageItme.xaml 的交互逻辑
    /// </summary>
    public partial class DailyMessageItem : UserControl
    {
        private BusinessModule.WebService.INTConsultWebService.DailyMessageVo msg;
        public System.Action<BusinessModule.WebService.INTConsultWebService.DailyMessageVo> ItemSelectedAction;
        public System.Action<BusinessModule.WebService.INTConsultWebService.DailyMessageVo> ItemDoubleClickAction;
        public System.Action<BusinessModule.WebService.INTConsultWebService.DailyMessageVo> ItemDeletedAction;
        public BusinessModule.WebService.INTConsultWebService.DailyMessageVo Msg
        {
            get { return msg; }
            set { msg = value; }
        }
        EditDailyMessageWindow eidtDaily;
        private bool isSelected;
        /// <summary>
        /// Setting true animates the background from white to blue over 0.1 s, turns both labels
        /// white and reports the message through ItemSelectedAction. Setting false animates back
        /// and restores the label colours without any callback. Each set restarts the animation,
        /// even if the value is unchanged.
        /// </summary>
        public bool IsSelected {
            get {
                return isSelected;
            }
            set {
                if (!value)
                {
                    SolidColorBrush backBrush = new SolidColorBrush();
                    ColorAnimation backAni = new ColorAnimation(Color.FromRgb(50, 127, 207), Colors.White, new Duration(TimeSpan.FromSeconds(0.1)));
                    backBrush.BeginAnimation(SolidColorBrush.ColorProperty, backAni);
                    LayoutGrid.Background = backBrush;
                    lbMessage.Foreground = Brushes.Black;
                    lbEdit.Foreground = new SolidColorBrush(Color.FromRgb(39, 106, 176));
                }
                else
                {
                    SolidColorBrush backBrush = new SolidColorBrush();
                    ColorAnimation backAni = new ColorAnimation(Colors.White, Color.FromRgb(50, 127, 207), new Duration(TimeSpan.FromSeconds(0.1)));
                    backBrush.BeginAnimation(SolidColorBrush.ColorProperty, backAni);
                    LayoutGrid.Background = backBrush;
                    lbMessage.Foreground = Brushes.White;
                    lbEdit.Foreground = Brushes.White;
                    ItemSelectedAction?.Invoke(msg);
                }
                isSelected = value;
            }
        }
        public DailyMessageItem(BusinessModule.WebService.INTConsultWebService.DailyMessageVo msg)
        {
            InitializeComponent();
            Msg = msg;
        }

        public void DeleteSuccess()
        {
            ItemDeletedAction?.Invoke(Msg);
        }
        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ItemDoubleClickAction?.Invoke(Msg);
        }

        private void lbDelete_MouseUp(object sender, MouseButtonEventArgs e)
        {
            BusinessModule.Business.GetInstance().INTDeleteDailyMessages(Msg, this);
        }
        /// <summary>
        /// On success the item is collapsed rather than removed, so it stays in its parent. On
        /// failure the error's message is shown, so error must not be null in that case.
        /// </summary>
        public void ShowDeleteResult(bool result, Exception error)
        {
            if (result)
            {
                this.Visibility = Visibility.Collapsed;
            }
            else
            {
                Controler.GetInstance().ShowError(error.Message, 1.5);
            }
        }

        private void lbEdit_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Any editor this item opened that is still loaded is closed first, so each item has
            // at most one editor open.
            if (eidtDaily != null && eidtDaily.IsLoaded)
            {
                eidtDaily.Close();
            }
            eidtDaily = new EditDailyMessageWindow(1, msg);
            eidtDaily.EditedAction += OnDailyEdited;
            eidtDaily.Show();
        }

        private void OnDailyEdited(BusinessModule.WebService.INTConsultWebService.DailyMessageVo msg)
        {
            // Only the displayed text changes here; the msg field is not replaced by the edited
            // object.
            this.Message.Text = msg.briefWord;
        }

        private void lbSelect_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ItemDoubleClickAction?.Invoke(Msg);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Message.Text = Msg?.briefWord;
            // Messages owned by another account lose the edit and delete panel, and the message
            // label spans both columns instead.
            if (Msg.account != RALTEVEX.Domain.DoctorDmn.Instance.account)
            {
                Grid.SetColumnSpan(lbMessage, 2);
                spOperate.Visibility = Visibility.Collapsed;
            }
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking only ever selects; deselection comes from setting IsSelected to false from
            // outside.
            if (!IsSelected)
            {
                IsSelected = true;
            }
        }
    }
}
