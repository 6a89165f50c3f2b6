/*
 * A hover popup menu that shows a list of strings as labels and passes the clicked one, together
 * with a target element, to a callback supplied by the caller. ShowMenus rebuilds the labels and
 * cancels any pending hide. Leaving the control calls HideMenus, which waits 500 ms on a worker
 * thread and then hides the control through the dispatcher, unless a label's MouseEnter or a new
 * ShowMenus call sets IsCancelHide first. IsWaitHide and IsCancelHide are shared between the UI
 * thread and the worker, and are guarded by lock(this).
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;


namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// DosageEditMenu.xaml 的交互逻辑
    /// </summary>
    public partial class DosageEditMenu : UserControl
    {   
        /// <summary>
        /// Callback and target element stored by the latest ShowMenus call; Lb_MouseUp passes the
        /// element back so the caller knows which element the choice belongs to.
        /// </summary>
        private Action<UIElement,string> selectedAction;
        private UIElement targetUI;

        //判断是等待隐藏
        private bool IsWaitHide;

        //判断是否取消隐藏
        private bool IsCancelHide;

        public DosageEditMenu()
        {
            InitializeComponent();
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            HideMenus();
        }



        /// <summary>
        /// 显示菜单
        /// </summary>
        /// <param name="element"></param>
        /// <param name="menus"></param>
        public void ShowMenus(UIElement element, List<string> menus,Action<UIElement,string> callback)
        {
            try
            {
                // Cancelling here stops a hide started by an earlier mouse leave from hiding the
                // menu that is about to be rebuilt.
                lock(this)
                {
                    if (IsWaitHide)
                    {
                        IsCancelHide = true;
                    }
                }

                targetUI = element;
                selectedAction = callback;
                // Old labels are removed, so each rebuild holds and wires handlers only for the
                // current list.
                MenuArea.Children.Clear();
                foreach(string m in menus)
                {
                    Label lb = new Label();

                    lb.Padding = new Thickness(6,0,6,0);
                    lb.VerticalContentAlignment = VerticalAlignment.Center;
                    lb.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                    lb.Background = Brushes.White;
                    lb.Height = 22;
                    lb.FontSize = 12;

                    lb.Content = m;
                    lb.MouseUp += new System.Windows.Input.MouseButtonEventHandler(Lb_MouseUp);
                    lb.MouseEnter += new MouseEventHandler(Lb_MouseEnter);
                    lb.MouseLeave += Lb_MouseLeave;

                    var size = lb.DesiredSize.Width;

                    MenuArea.Children.Add(lb);

                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 隐藏菜单
        /// </summary>
        public void HideMenus()
        {
            lock(this)
            {
                // IsCancelHide is reset so that a mouse enter from before this call cannot cancel
                // the new hide; only an enter or a show after this point counts.
                IsWaitHide = true;
                IsCancelHide = false;
            }
            var th = new System.Threading.Thread(()=> 
            {
                // This gives a grace period, so returning to a label within half a second keeps
                // the menu open.
                System.Threading.Thread.Sleep(500);
                lock(this)
                {
                    // The flag is read under the same lock the UI handlers use to write it, so a
                    // concurrent cancel is seen.
                    if (!IsCancelHide)
                    {
                        // Queued without waiting, so the lock is not held while the UI thread,
                        // which also takes it on enter and leave, is busy.
                        this.Dispatcher.InvokeAsync(() => {

                            // Runs on the UI thread, so the wait state ends only when the control
                            // is actually hidden.
                            IsWaitHide = false;
                            this.Visibility = System.Windows.Visibility.Hidden;
                        
                        });
                    }
                }
            });
            th.Start();
            
        }

        private void Lb_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                var lb = sender as Label;
                SolidColorBrush brush = new SolidColorBrush();
                // Each leave creates a new brush because the shared Brushes.White is frozen and
                // cannot be animated. The new brush fades from LightBlue to White over 0.1 s.
                ColorAnimation ca = new ColorAnimation(Colors.LightBlue, Colors.White, new Duration(TimeSpan.FromSeconds(0.1)));
                brush.BeginAnimation(SolidColorBrush.ColorProperty, ca);

                lb.Background = brush;
                
            }
            catch
            {
            }
        }

        private void Lb_MouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                lock(this)
                {
                    // Hovering a label during the 500 ms wait cancels the pending hide.
                    if (IsWaitHide)
                    {
                        IsCancelHide = true;
                    }
                }
                var lb = sender as Label;
                SolidColorBrush brush = new SolidColorBrush();
                ColorAnimation ca = new ColorAnimation(Colors.White, Colors.LightBlue, new Duration(TimeSpan.FromSeconds(0.1)));
                brush.BeginAnimation(SolidColorBrush.ColorProperty, ca);

                lb.Background = brush;
            }
            catch
            {
            }
        }

        private void Lb_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A click hides the menu at once, without the delay, and then reports the label
                // text, which ShowMenus set from a string.
                this.Visibility = System.Windows.Visibility.Hidden;
                var lb = sender as Label;
                if (selectedAction != null)
                {
                    selectedAction(targetUI, lb.Content as string);
                }
            }
            catch
            {

            }
        }
    }
}
