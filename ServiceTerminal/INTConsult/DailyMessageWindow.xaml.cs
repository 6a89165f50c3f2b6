/*
 * Shows a list of quick messages in a draggable window and hands the chosen one to whoever set
 * ItemSelectedAction. Loading asks the business layer for the messages, passing this window, and
 * ShowDailyMessages turns each message into a DailyMessageItem wired back to this window's
 * selection and double-click handlers. Sending, double-clicking and closing all hide the window
 * rather than close it, so the built list stays in place.
 */
using BusinessModule;
using static BusinessModule.WebService.INTConsultWebService;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// DailyMessageWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DailyMessageWindow : Window
    {
        public Action<DailyMessageVo> ItemSelectedAction; //选中代表 双击选中（单击:已选中 取消选中; 双击:取消选中 加载此对话,关闭窗口）
        private List<DailyMessageVo> msgs;
        DailyMessageVo selectedMsg;//发送选中

        public DailyMessageWindow()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only fetches when the list is empty, so a list already built is not loaded a second
            // time.
            if (ListArea.Children.Count == 0)
                Business.GetInstance().INTGetDailyMessages(this);
        }

        /// <summary>
        /// 展示快捷消息列表
        /// </summary>
        /// <param name="msgs"></param>
        public void ShowDailyMessages(List<DailyMessageVo> msgs)
        {
            this.msgs = msgs;
            // Items are appended and nothing is cleared here, so callers must empty ListArea first
            // to avoid duplicates.
            foreach (var msg in msgs)
            {
                var item = new DailyMessageItem(msg);
                item.ItemDoubleClickAction += OnMessageDoubleClick;
                item.ItemSelectedAction += MessageSelectedFunc;
                ListArea.Children.Add(item);
            }
        }
        public void OnMessageDoubleClick(DailyMessageVo vo)
        {
            ItemSelectedAction?.Invoke(vo);
            Hide();
        }
        public void MessageSelectedFunc(DailyMessageVo msg)
        {
            selectedMsg = msg;
            // Clears the highlight on the first other selected item and stops, which keeps a
            // single highlight only while at most one other item is selected.
            foreach (UIElement item in ListArea.Children)
            {
                if (item is DailyMessageItem)
                {
                    var ctrl = item as DailyMessageItem;
                    if (ctrl.Msg != msg && ctrl.IsSelected)
                    {
                        ctrl.IsSelected = false;
                        break;
                    }
                }
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Any exception from DragMove is caught and ignored.
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    DragMove();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// 添加快捷消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            // Closes a still-open add window first, so only the newest one is tracked and wired to
            // OnDailyAdded.
            if (addDaily != null && addDaily.IsLoaded)
                addDaily.Close();
            addDaily = new EditDailyMessageWindow(0, null);
            addDaily.AddedAction += OnDailyAdded;
            addDaily.Show();
        }
        EditDailyMessageWindow addDaily;

        private void OnDailyAdded(DailyMessageVo msg)
        {
            // Cleared before refetching because ShowDailyMessages only appends.
            ListArea.Children.Clear();
            Business.GetInstance().INTGetDailyMessages(this);
        }

        /// <summary>
        /// 发送选中快捷消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_Send_Click(object sender, RoutedEventArgs e)
        {
            // If no item was clicked yet, selectedMsg is still null and null is what gets passed.
            ItemSelectedAction?.Invoke(selectedMsg);
            Hide();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Hide();
        }
    }
}
