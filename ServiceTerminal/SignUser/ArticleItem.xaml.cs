/*
 * A selectable list row that shows one article's channel name, title and creation time, filled in
 * when the control loads rather than in the constructor. Clicking an unselected row sets
 * IsSelected to true. That fades the background from white to blue over 0.1 seconds, turns the
 * text white and raises ItemSelectedEvent with the row's article. Setting it to false fades back
 * to white and turns the text black without raising anything, so the owner subscribes to the event
 * and clears the previously selected row itself.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Windows;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.SignUser
{
    /// <summary>
    /// 合同签署模块中的文章Item
    /// </summary>
    public partial class ArticleItem : UserControl
    {
        /// <summary>
        /// Public so the owning list can compare rows by article reference when it deselects the
        /// others.
        /// </summary>
        public ArticleVo article;
        /// <summary>
        /// A plain delegate field, not an event; it stays null until someone subscribes, and the
        /// setter checks for that before raising it.
        /// </summary>
        public EventHandler<ArticleEventArgs> ItemSelectedEvent;

        public ArticleItem(ArticleVo article)
        {
            InitializeComponent();
            this.article = article;
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// If the article is null, the row keeps whatever its XAML markup shows.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (article != null)
            {
                TypeLabel.Content = article.channelName;
                Title.Text = article.title;
                SubmmitDate.Content = article.createTime;
            }
        }

        private bool isSelected = false;
        public bool IsSelected
        {
            set
            {
                // Deselect path: a new brush is animated from the selection blue (50, 127, 207)
                // back to white.
                if (!value)
                {
                    SolidColorBrush TitleBrush = new SolidColorBrush();
                    ColorAnimation ColorAn = new ColorAnimation(System.Windows.Media.Color.FromRgb(50, 127, 207), System.Windows.Media.Colors.White, new Duration(TimeSpan.FromSeconds(0.1)));
                    TitleBrush.BeginAnimation(SolidColorBrush.ColorProperty, ColorAn);

                    LayoutGrid.Background = TitleBrush;
                    Title.Foreground = Brushes.Black;
                    SubmmitDateLabel.Foreground = Brushes.Black;
                    SubmmitDate.Foreground = Brushes.Black;
                }
                else
                {
                    SolidColorBrush TitleBrush = new SolidColorBrush();
                    ColorAnimation ColorAn = new ColorAnimation(System.Windows.Media.Colors.White, System.Windows.Media.Color.FromRgb(50, 127, 207), new Duration(TimeSpan.FromSeconds(0.1)));
                    TitleBrush.BeginAnimation(SolidColorBrush.ColorProperty, ColorAn);

                    LayoutGrid.Background = TitleBrush;
                    Title.Foreground = Brushes.White;
                    SubmmitDateLabel.Foreground = Brushes.White;
                    SubmmitDate.Foreground = Brushes.White;

                    // Only the select path notifies, so when the owner's handler sets another row
                    // to false it does not re-enter itself.
                    if (ItemSelectedEvent != null)
                    {
                        ArticleEventArgs args = new ArticleEventArgs();
                        args.article = article;
                        ItemSelectedEvent(this, args);
                    }
                }
                // The field is written after the visuals and the event, so during the callback
                // this row's IsSelected still reads as its old value.
                isSelected = value;
            }
            get
            {
                return isSelected;
            }
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking a row that is already selected does nothing, so the event is not raised
            // twice.
            if (!IsSelected)
                IsSelected = true;
        }
    }
}
