/*
 * Shows page numbers in groups of ten, with buttons to move between groups and a PageItem for each
 * page that reports when it is chosen. The constructor works out the groups from the current and
 * total page, and UserControl_Loaded and the group buttons rebuild the visible items through
 * ShowGroup. Choosing a page, or calling PrevPage or NextPage, raises ItemSelectedEvent with a
 * page number; moving between groups only changes which numbers are on show.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RALTEVEX.Domain.Common;
using Common.Tools;

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// PageBar.xaml 的交互逻辑
    /// </summary>
    public partial class PageBar : UserControl
    {
        public event EventHandler<PageItemSelectArgs> ItemSelectedEvent;

        /// <summary>
        /// Items of the group on show, rebuilt by each ShowGroup; OnPageItemSelected searches only
        /// these.
        /// </summary>
        List<PageItem> pageItems = new List<PageItem>();

        /// <summary>
        /// 当前分页组编号
        /// </summary>
        int groupIndex;

        /// <summary>
        /// 分页组总数
        /// </summary>
        int totalGroup;

        int totalPage;
        int currentPage;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="currentPage"></param>
        /// <param name="totalPage"></param>
        public PageBar(int currentPage, int totalPage)
        {
            InitializeComponent();
            this.totalPage = totalPage;
            this.currentPage = currentPage;
            // Both values are divisions by ten rounded up, with groups counted from 1. currentPage
            // 23 of 27 gives groupIndex 3 and totalGroup 3; currentPage 10 gives group 1, because
            // 10 % 10 is 0.
            totalGroup = totalPage % 10 == 0 ? totalPage / 10 : totalPage / 10 + 1;
            groupIndex = currentPage % 10 == 0 ? currentPage / 10 : currentPage / 10 + 1;
        }

        /// <summary>
        /// 加载页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            ShowGroup();
        }

        /// <summary>
        /// 显示当前分页组
        /// </summary>
        private void ShowGroup()
        {
            try
            {
                Pages.Children.Clear();
                pageItems.Clear();

                // The last group may be short: with 27 pages and group 3, 27 - 30 is not above
                // zero, so pages 21 to 27 are shown. Earlier groups show ten pages.
                if (totalPage - 10 * groupIndex <= 0)
                {
                    for (int i = 10 * (groupIndex - 1); i < totalPage; i++)
                    {
                        PageItem item = new PageItem(i + 1);
                        item.ItemSelectedEvent += OnPageItemSelected;
                        pageItems.Add(item);
                        Pages.Children.Add(item);
                        // Only the item for currentPage is marked, so a group browsed to without
                        // it shows no selection.
                        if (i + 1 == currentPage)
                        {
                            item.IsSelected = true;
                        }
                    }
                }
                else
                {
                    for (int i = 10 * (groupIndex - 1); i < 10 * groupIndex; i++)
                    {
                        PageItem item = new PageItem(i + 1);
                        item.ItemSelectedEvent += OnPageItemSelected;
                        pageItems.Add(item);
                        Pages.Children.Add(item);
                        if (i + 1 == currentPage)
                        {
                            item.IsSelected = true;
                        }
                    }

                }

                // The next and previous group buttons appear only when such a group exists: group
                // 1 of 3 shows only the next button.
                if (groupIndex < totalGroup)
                {
                    BtnNext.Visibility = Visibility.Visible;
                }
                else
                {
                    BtnNext.Visibility = Visibility.Collapsed;
                }

                if (groupIndex > 1)
                {
                    BtnPrevious.Visibility = Visibility.Visible;
                }
                else
                {
                    BtnPrevious.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception e)
            {
                UILog.GetLog().WriteLog(e.ToString());
            }
        }

        /// <summary>
        /// 下一个按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            // Moving between groups changes only the numbers on show; currentPage stays the same
            // and no event is raised.
            if (groupIndex < totalGroup)
            {
                groupIndex++;
                ShowGroup();
            }

        }

        /// <summary>
        /// 上一个按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnPrevious_Click(object sender, RoutedEventArgs e)
        {
            if (groupIndex > 1)
            {
                groupIndex--;
                ShowGroup();
            }
        }

        /// <summary>
        /// 上一页
        /// </summary>
        public void PrevPage()
        {
            // At the first page, currentPage stays 1 but the event is still raised with page 1.
            // groupIndex and the items on show are not updated here.
            if (currentPage > 1)
            {
                currentPage--;
            }

            if (ItemSelectedEvent != null)
            {
                PageItemSelectArgs args = new PageItemSelectArgs();
                args.page = currentPage;
                ItemSelectedEvent(this, args);
            }
        }

        /// <summary>
        /// 下一页
        /// </summary>
        public void NextPage()
        {
            // The same holds at the last page, where the event repeats totalPage.
            if (currentPage < totalPage)
            {
                currentPage++;
            }

            if (ItemSelectedEvent != null)
            {
                PageItemSelectArgs args = new PageItemSelectArgs();
                args.page = currentPage;
                ItemSelectedEvent(this, args);
            }
        }

        /// <summary>
        /// 单击事件中转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnPageItemSelected(object sender, PageItemSelectArgs args)
        {
            // The clicked PageItem is passed on as the sender, and a click does not change the
            // currentPage field.
            if (ItemSelectedEvent != null)
            {
                ItemSelectedEvent(sender, args);
            }

            // Clears only the first selected item whose page is different; pageItems holds only
            // the items of the group shown.
            foreach (PageItem item in pageItems)
            {
                if (item.IsSelected)
                {
                    if (item.Page != args.page)
                    {
                        item.IsSelected = false;
                        break;
                    }
                }
            }
        }
    }
}
