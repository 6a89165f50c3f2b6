/*
 * Displays one diagnosis as a list row showing its name. When clicked, it raises ItemSelectedEvent
 * with that diagnosis, and on request from the list it switches between highlighted and normal
 * colors.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkStation.UI.Sympton
{
    /// <summary>
    /// SymptonAssociationItem.xaml 的交互逻辑
    /// </summary>
    public partial class SymptonAssociationItem : UserControl
    {

        public event EventHandler<DiagnosisItemSelectArgs> ItemSelectedEvent;

        private RALTEVEX.Domain.WebService.Diagnosis diag;

        /// <summary>
        /// 以一条诊断的数据，初始化一个SymptonAssociationItem对象
        /// </summary>
        /// <param name="diag"></param>
        public SymptonAssociationItem(RALTEVEX.Domain.WebService.Diagnosis diag)
        {
            InitializeComponent();
            this.diag = diag;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            DiagnosisName.Content = diag?.name;
        }

        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if(ItemSelectedEvent != null)
            {
                DiagnosisItemSelectArgs args = new DiagnosisItemSelectArgs();
                args.diag = diag;
                ItemSelectedEvent(this, args);
            }
        }

        /// <summary>
        /// The highlight uses a blue background with white text; CancelReadyToSelect restores the
        /// pale background and black text.
        /// </summary>
        public void SetReadyToSelect()
        {
            OverBack.Background = new SolidColorBrush(Color.FromRgb(94, 141, 247));
            DiagnosisName.Foreground = Brushes.White;
        }
        
        public void CancelReadyToSelect()
        {
            OverBack.Background = new SolidColorBrush(Color.FromRgb(232, 232, 255));
            DiagnosisName.Foreground = Brushes.Black;
        }

        public void OutsideSelect()
        {
            // Selects the row without a click by calling the mouse-up handler, which reads neither
            // argument.
            UserControl_MouseUp(null, null);
        }
    }
}
