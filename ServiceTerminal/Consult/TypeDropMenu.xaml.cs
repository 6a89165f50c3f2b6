/*
 * Drop-down menu of Label items that highlight while hovered. On mouse-up, the item's Tag string
 * is converted to an integer and sent to subscribers through ItemSelectedEvent in a
 * MenuItemSelectArgs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkStation.UI.Consult
{
    /// <summary>
    /// TypeDropMenu.xaml 的交互逻辑
    /// </summary>
    public partial class TypeDropMenu : UserControl
    {
        //选择栏目事件通知
        public event EventHandler<MenuItemSelectArgs> ItemSelectedEvent;

        public TypeDropMenu()
        {
            InitializeComponent();
        }

        //鼠标进入，变色
        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Label)
            {
                Label l = sender as Label;
                // A new brush is made on each enter. MouseLeave sets the background back to null
                // to clear the highlight.
                l.Background = new SolidColorBrush(Color.FromRgb(50, 127, 207));
            }
        }

        //鼠标离开，恢复
        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Label)
            {
                Label l = sender as Label;
                l.Background = null;
            }
        }

        //进入、服务、出站，选择
        private void Label_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Label)
            {
                Label l = sender as Label;
                string tp = l.Tag as string;

                //通知选择了状态
                int type = Convert.ToInt32(tp);
                // The event is null when nothing has subscribed, so the click is then ignored.
                if (this.ItemSelectedEvent != null)
                {
                    MenuItemSelectArgs arg = new MenuItemSelectArgs();
                    arg.type = type;
                    this.ItemSelectedEvent(this, arg);
                }
            }
        }
    }
}
