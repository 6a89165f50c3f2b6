/*
 * A dialog that lists articles page by page and lets the user pick one. On load it passes itself
 * to the business singleton to request article types. ShowArticleTypes and ShowArticles are the
 * public entry points that fill the category box and append ArticleItem rows. A search or a
 * category change resets paging and clears the list, and scrolling to the bottom requests the next
 * page. The last clicked row's article is kept until the Select button raises ArticleSelected and
 * closes the window.
 */
using RALTEVEX.Domain.WebService;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WorkStation.UI.SignUser
{
    /// <summary>
    /// ArticleSelect.xaml 的交互逻辑
    /// </summary>
    public partial class ArticleSelect : Window
    {
        /// <summary>
        /// Paging state shared by search, category change and scroll loading. page starts at 1, and
        /// rows is the page size sent with every request.
        /// </summary>
        private int page = 1;
        private int rows = 10;
        /// <summary>
        /// Vertical offset at which the last page was requested; a new request fires only when the
        /// bottom lies beyond it.
        /// </summary>
        private double oldoffset = 0;
        /// <summary>
        /// Category filter sent with every request; 0 matches the tag of the all-categories item.
        /// </summary>
        private long channelId;
        /// <summary>
        /// The last clicked article; it stays null until a row is selected and is handed on
        /// unchanged by Select_Click.
        /// </summary>
        private ArticleVo article;

        public EventHandler<ArticleEventArgs> ArticleSelected;

        public ArticleSelect()
        {
            InitializeComponent();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                {
                    // Lets the window be moved by dragging its body; any exception from DragMove
                    // is swallowed.
                    DragMove();
                }
            }
            catch
            { }
        }

        /**
         * 窗口加载完成时获取文章类型
         */
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            BusinessModule.Business.GetInstance().WebGetArticleTypes(this);
        }

        /**
         * 显示文章类型
         */
        public void ShowArticleTypes(List<ArticleTypeVo> articleTypes)
        {
            // Fills the box only once: if it already has items, or no types were given, nothing is
            // added.
            if (cbArticleType.Items.Count > 0 || articleTypes == null)
            {
                return;
            }

            // The first item stands for every category. Its tag needs the L suffix because the
            // selection handler unboxes Tag with a (long) cast, which would throw on a boxed int.
            ComboBoxItem defaultItem = new ComboBoxItem();
            defaultItem.Content = "全部分类";
            defaultItem.Tag = 0L;
            cbArticleType.Items.Add(defaultItem);
            foreach (ArticleTypeVo i in articleTypes)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = i.channelName;
                item.Tag = i.id;
                cbArticleType.Items.Add(item);
            }
            // Selecting the default item raises SelectionChanged, which loads the first page of
            // all categories.
            cbArticleType.SelectedItem = defaultItem;
        }

        /**
         * 显示文章
         */
        public void ShowArticles(List<ArticleVo> articles)
        {
            try
            {
                if (articles == null) 
                {
                    return;
                }
                // Rows are appended, not replaced, so successive pages accumulate; a new query
                // clears ListArea instead.
                foreach (ArticleVo i in articles)
                {
                    ArticleItem ai = new ArticleItem(i);
                    ai.Margin = new Thickness(5, 5, 5, 0);
                    ai.ItemSelectedEvent += ArticleSelectedFunc;
                    ListArea.Children.Add(ai);
                }
            }
            catch
            {}
        }
        
        /// <summary>
        /// Records the new choice and deselects the previously highlighted row. It stops at the
        /// first other selected row, since at most one row is selected at a time.
        /// </summary>
        public void ArticleSelectedFunc(object sender, ArticleEventArgs args)
        {
            article = args.article;
            foreach (UIElement m in ListArea.Children)
            {
                if (m is ArticleItem)
                {
                    ArticleItem tag = (ArticleItem)m as ArticleItem;
                    if (tag.article != args.article)
                    {
                        if (tag.IsSelected)
                        {
                            tag.IsSelected = false;
                            break;
                        }
                    }
                }
            }
        }

        /**
         * 查询文章
         */
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // A text search always covers every category: channelId goes back to 0 while the combo
            // box keeps showing its current item.
            channelId = 0;
            page = 1;
            oldoffset = 0;
            BusinessModule.Business.GetInstance().WebGetArticles(channelId, SearchText.Text.Trim(), page, rows, this);
            ListArea.Children.Clear();
        }

        /**
         * 下拉加载文章
         */
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            // Loads the next page when the view reaches the very bottom. For example, with
            // ScrollableHeight 400 and offset 400 > oldoffset 0, page 2 is requested. Recording
            // 400 stops further events at the same position from requesting again until new rows
            // raise ScrollableHeight.
            if (scrollViewer.VerticalOffset > oldoffset && scrollViewer.VerticalOffset == scrollViewer.ScrollableHeight)
            {
                oldoffset = scrollViewer.VerticalOffset;
                page++;
                BusinessModule.Business.GetInstance().WebGetArticles(channelId, SearchText.Text.Trim(), page, rows, this);
            }
        }

        /**
         * 类型选择改变
         */
        private void cbArticleType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null while nothing is selected, which would break the cast below.
            if (cbArticleType.SelectedItem == null)
            {
                return;
            }
            channelId = (long)((ComboBoxItem)cbArticleType.SelectedItem).Tag;
            page = 1;
            oldoffset = 0;
            // Clearing the search text keeps later scroll requests for this category unfiltered,
            // matching the empty text sent here.
            SearchText.Text = "";
            BusinessModule.Business.GetInstance().WebGetArticles(channelId, "", page, rows, this);
            ListArea.Children.Clear();
        }

        /**
         * 选择文章按钮
         */
        private void Select_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ArticleEventArgs args = new ArticleEventArgs();
                // article may be null if no row was clicked; subscribers then receive a null
                // article.
                args.article = article;
                if (ArticleSelected != null)
                    ArticleSelected(this, args);
                Close();
            }
            catch
            { }
        }
    }
}
