/*
 * A vertical menu of white, bold labels. An entry is highlighted in blue while the mouse is over
 * it, and a mouse-up on it raises ItemSelectedEvent with the entry's tag and text. Entries are
 * added through AddMenu, and each one grows DesireHeight by 30 from a starting value of 30, so a
 * host can size the menu from it.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows;

namespace WorkStation.UI.SignUser
{
    /// <summary>
    /// 合同下拉菜单
    /// </summary>
    public partial class ContractDropMenu : UserControl
    {
        public event EventHandler<MenuItemSelectArgs> ItemSelectedEvent;
        int menuCount = 1;
        /// <summary>
        /// Height exposed through DesireHeight: 30 plus 30 per added entry, so three entries give
        /// 120.
        /// </summary>
        double desireHeight = 30;
        public double DesireHeight
        {
            get { return desireHeight; }
        }

        public ContractDropMenu()
        {
            InitializeComponent();
        }

        /**
         * 添加菜单；menuTag是唯一的标识菜单
         */
        public void AddMenu(string menuName, object menuTag)
        {
            try
            {
                Label lbl = new Label();
                lbl.Height = 30;
                lbl.Tag = menuTag;
                lbl.Content = menuName;
                lbl.FontSize = 14;
                lbl.FontWeight = FontWeights.Bold;
                lbl.Foreground = Brushes.White;
                lbl.MouseEnter += new MouseEventHandler(Label_MouseEnter);
                lbl.MouseLeave += new MouseEventHandler(Label_MouseLeave);
                // Selection is triggered by releasing a mouse button over the label, not by a
                // click event.
                lbl.MouseUp += new MouseButtonEventHandler(Label_MouseUp);
                MenuArea.Children.Add(lbl);
                
                menuCount++;
                desireHeight += 30;
            }
            catch
            { }
        }

        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Label)
            { (sender as Label).Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(50, 127, 207)); }
        }

        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Label)
            { (sender as Label).Background = null; }
        }

        private void Label_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Label)
            {
                Label label = sender as Label;
                // The as-casts yield null instead of throwing when Tag or Content is not a string.
                string code = label.Tag as string;
                string name = label.Content as string;
                if (ItemSelectedEvent != null)
                {
                    MenuItemSelectArgs args = new MenuItemSelectArgs();
                    args.code = code;
                    args.name = name;
                    ItemSelectedEvent(this, args);
                }
            }
        }
    }
}
