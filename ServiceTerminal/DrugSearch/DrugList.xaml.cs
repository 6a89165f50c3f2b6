/*
 * Hosts a scrolling stack of search-result DrugItem rows, framed by a PageBar above and below when
 * there is more than one page, and passes the children's events up through its own two events.
 * Callers fill the rows with ShowDrugs, which clears the old ones, and then call ShowBars, which
 * places bars around the rows already present; the next ShowDrugs removes those bars. PrevPage and
 * NextPage drive the lower bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RALTEVEX.Domain.Common;
using Common.Tools;

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// DrugList.xaml 的交互逻辑
    /// </summary>
    public partial class DrugList : UserControl
    {
        /// <summary>
        /// 点击事件
        /// </summary>
        public event EventHandler<DrugSelectArgs> ItemSelectedEvent;

        /// <summary>
        /// 翻页事件
        /// </summary>
        public event EventHandler<PageItemSelectArgs> ChangePageEvent;
        
        /// <summary>
        /// The bar inserted above the rows. bar2 sits below them and is the one that receives focus
        /// and that PrevPage and NextPage drive.
        /// </summary>
        PageBar bar1;

        /// <summary>
        /// Null when the result fits on one page, which makes PrevPage and NextPage do nothing.
        /// </summary>
        PageBar bar2;

        /// <summary>
        /// 每页的数目
        /// </summary>
        int countPerPage = 15;

        /// <summary>
        /// 每页的数目
        /// </summary>
        public int CountPerPage
        {
            get { return countPerPage; }
            set { countPerPage = value; }
        }

        /// <summary>
        /// 总页数
        /// </summary>
        int pages;

        /// <summary>
        /// Taken from the first drug's currentpage, as it arrives with the data.
        /// </summary>
        int currentPage;

        /// <summary>
        /// 构造函数
        /// </summary>
        public DrugList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 清空事件
        /// </summary>
        private void ClearAllEvent()
        {
            try
            {
                // Removes the handlers that ShowDrugs and ShowBars attached. Subscribing with an
                // event field copies the handlers it holds at that moment, and this removes the
                // handlers DrugList holds now.
                foreach (UIElement ele in drugList.Children)
                {
                    if (ele is PageBar)
                    {
                        (ele as PageBar).ItemSelectedEvent -= ChangePageEvent;
                    }
                    else if (ele is DrugItem)
                    {
                        (ele as DrugItem).ItemSelectedEvent -= ItemSelectedEvent;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 显示药品列表
        /// </summary>
        /// <param name="drugs"></param>
        public void ShowDrugs(DrugInfo[] drugs)
        {
            try
            {
                Clear();
                // A null array throws inside the try and leaves the list empty.
                foreach (DrugInfo info in drugs)
                {
                    // Rows built here are always in result mode (type 0), with busiType 0, no auto
                    // increment, and not read-only.
                    DrugItem item = new DrugItem(info, 0,0,false);
                    item.Width = Scroll.ViewportWidth;
                    item.VerticalAlignment = VerticalAlignment.Stretch;
                    item.Margin = new Thickness(0, 1, 0, 0);
                    // Gives the child DrugList's current handlers; if DrugList has none yet,
                    // nothing is attached.
                    item.ItemSelectedEvent += ItemSelectedEvent;
                    drugList.Children.Add(item);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 清空列表
        /// </summary>
        public void Clear()
        {
            try
            {
                ClearAllEvent();
                drugList.Children.Clear();
            }
            catch
            {
            }
        }

        /// <summary>
        /// 显示分页条，第一组
        /// </summary>
        /// <param name="drugs"></param>
        public void ShowBars(DrugInfo[] drugs)
        {
            if (drugs != null && drugs.Length > 0)
            {
                // The page count is the first drug's total rounded up: num 31 at 15 per page gives
                // 31/15 = 2, plus 1 for the remainder, so 3 pages. countPerPage must not be zero
                // here.
                pages = drugs[0].num % countPerPage == 0 ? drugs[0].num / countPerPage : drugs[0].num / countPerPage + 1;
                currentPage = drugs[0].currentpage;
                

                // A single page gets no bars, and both fields are reset so that bars from an
                // earlier search are no longer driven.
                if (pages > 1)
                {
                    bar1 = new PageBar(currentPage, pages);
                    bar1.Width = Scroll.ViewportWidth;
                    bar1.Margin = new Thickness(0, 1, 0, 0);
                    bar1.ItemSelectedEvent += ChangePageEvent;

                    drugList.Children.Insert(0, bar1);

                    bar2 = new PageBar(currentPage, pages);
                    bar2.Width = Scroll.ViewportWidth;
                    bar2.Margin = new Thickness(0, 1, 0, 0);
                    bar2.ItemSelectedEvent += ChangePageEvent;

                    drugList.Children.Add(bar2);

                    bar2.Focus();
                }
                else
                {
                    bar1 = null;
                    bar2 = null;
                }
            }
        }

        /// <summary>
        /// 上一页
        /// </summary>
        public void PrevPage()
        {
            if (bar2 != null)
            {
                bar2.PrevPage();
            }
        }

        /// <summary>
        /// 下一页
        /// </summary>
        public void NextPage()
        {
            if (bar2 != null)
            {
                bar2.NextPage();
            }
        }

        /// <summary>
        /// 滚动条大小改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Scroll_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps every row and bar as wide as the viewport, so they follow a resize.
            foreach (UIElement ele in drugList.Children)
            {
                if (ele is DrugItem)
                {
                    (ele as DrugItem).Width = Scroll.ViewportWidth;
                }
                if (ele is PageBar)
                {
                    (ele as PageBar).Width = Scroll.ViewportWidth;
                }
            }
        }
    }
}
