/*
 * Searches users by phone number and lists them page by page, 10 per page, in a scrolling panel.
 * The input box copies its trimmed text into phoneNum on each change, and a search or refresh
 * clears the list and asks for page 1. Results come back through ShowUsers, which appends a row
 * for each user. Scrolling to the bottom asks for the next page. The add button opens an add-user
 * window, and once a user has been added, the input is cleared and the list is reloaded.
 */
namespace WorkStation.UI.User
{
    using global::Common.Tools;
    using RALTEVEX.Domain.WebService;
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    public class SearchUser : UserControl, IComponentConnector
    {
        /// <summary>
        /// The current search text, kept in step with InputArea by InputArea_TextChanged and read
        /// by every request.
        /// </summary>
        private string phoneNum = "";

        private int page = 1;

        /// <summary>
        /// The vertical offset at which the last next-page request was made. A new page is
        /// requested only once the bottom lies further down than this.
        /// </summary>
        private double oldoffset = 0.0;

        internal Label title;
        internal Label count;
        internal PixelLab.Wpf.InfoTextBox InputArea;
        internal Canvas sbSearch;
        internal Canvas sbAdd;
        internal ScrollViewer Scroll;
        internal StackPanel ListArea;

        private bool _contentLoaded;

        public SearchUser()
        {
            this.InitializeComponent();
        }

        private void sbAdd_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Controler.GetInstance().LoadAddUserWindow(new System.EventHandler(OnUserAdded));
            }
            catch
            {

            }
        }

        private void OnUserAdded(object sender, object data)
        {
            try
            {               
                // The text is cleared first because its TextChanged handler resets phoneNum, so
                // the Refresh that follows searches with the cleared text.
                this.InputArea.Text = "";
                this.Refresh();                                                                                             
            }
            catch
            {

            }
        }

        private void sbSearch_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {               
                // Clearing the list and resetting page and oldoffset starts paging over, since
                // ShowUsers only ever appends.
                this.ListArea.Children.Clear();
                this.Scroll.ScrollToTop();
                this.oldoffset = 0;
                this.page = 1;
                BusinessModule.Business.GetInstance().WebGetUsersByPhone(this.page, 10, this.phoneNum, this);
            }
            catch
            {

            }
        }

        private void sbMouseEnter(object sender, MouseEventArgs e)
        {
            try
            {
                // Both the search and add canvases share this handler, which fades whichever one
                // raised the event from a light grey at alpha 100 to LightBlue in 0.1 s.
                if(sender is Canvas)
                {
                    Canvas sbItem = sender as Canvas;
                    SolidColorBrush brush = new SolidColorBrush();
                    ColorAnimation animation = new ColorAnimation(Color.FromArgb(100, 247, 247, 247), Colors.LightBlue, new Duration(TimeSpan.FromSeconds(0.1)));
                    brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
                    sbItem.Background = brush;
                }
                
            }
            catch
            {

            }
        }

        private void sbMouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                if (sender is Canvas)
                {
                    Canvas sbItem = sender as Canvas;
                    SolidColorBrush brush = new SolidColorBrush();
                    ColorAnimation animation = new ColorAnimation( Colors.LightBlue, Color.FromArgb(100, 247, 247, 247),  new Duration(TimeSpan.FromSeconds(0.1)));
                    brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
                    sbItem.Background = brush;
                }

            }
            catch
            {

            }
        }

        public void ShowUsers(PhoneUserList userList)
        {
            try
            {
                // A null result shows a notice for 1.5 and leaves the list as it is. If result
                // itself is null, the exception is swallowed and nothing is added.
                if(null == userList)
                {                   
                    Controler.GetInstance().ShowNotice("没有获取到数据", 1.5);
                    return;
                }
                
                foreach(PhoneUser item in userList.result)
                {
                    UserItem userItem = new UserItem(item);
                    // Each row is 30 less than this control's current width, with 10 of margin on
                    // each side.
                    userItem.Width = this.ActualWidth - 30; 
                    userItem.Margin = new Thickness(10.0, 10.0, 10.0, 0.0);
                    ListArea.Children.Add(userItem);
                    this.Scroll.InvalidateVisual();
                }
            }
            catch (Exception ex)
            {

            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer sv = (ScrollViewer)sender;
            // The first condition stops repeated requests at the same bottom position. For
            // example, with a ScrollableHeight of 500, reaching 500 requests page 2 and stores
            // 500; a later request happens only after new rows raise the bottom, say to 1000. An
            // empty page leaves the bottom where it was, so no further requests follow.
            if( sv.VerticalOffset > oldoffset && sv.VerticalOffset == sv.ScrollableHeight) //滚轮向下滚,到最底部时刷新
            {
                oldoffset = sv.VerticalOffset;
                this.page++;
                BusinessModule.Business.GetInstance().WebGetUsersByPhone(this.page, 10, this.phoneNum, this);
            }
        }

        /// <summary>
        /// This does the same as a search click and is public so other code, such as OnUserAdded,
        /// can reload the list with the current text.
        /// </summary>
        public void Refresh()
        {
            try
            {
                this.ListArea.Children.Clear();
                this.Scroll.ScrollToTop();
                this.oldoffset = 0;
                this.page = 1;
                BusinessModule.Business.GetInstance().WebGetUsersByPhone(this.page, 10, this.phoneNum, this);
            }
            catch
            {

            }
        }

        private void InputArea_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                this.phoneNum = InputArea.Text.Trim();
            }
            catch
            {

            }
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (this._contentLoaded)
            {
                return;
            }
            this._contentLoaded = true;
            Uri resourceLocator = new Uri("/ServiceTerminal;component/ui/user/searchuser.xaml", UriKind.Relative);
            Application.LoadComponent(this, resourceLocator);
        }

        [DebuggerNonUserCode, GeneratedCode("PresentationBuildTasks", "4.0.0.0"), EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target)
        {
            // Each id is a connection point in the loaded markup. The search and add canvases
            // share the hover handlers but have their own click handlers.
            switch (connectionId)
            {
                case 1:
                    this.title = (Label)target;
                    return;
                case 2:
                    this.count = (Label)target;
                    return;
                case 3:
                    this.InputArea = (PixelLab.Wpf.InfoTextBox)target;
                    this.InputArea.TextChanged += new TextChangedEventHandler(this.InputArea_TextChanged);
                    return;
                case 4:
                    this.sbSearch = (Canvas)target;
                    this.sbSearch.MouseEnter += new MouseEventHandler(this.sbMouseEnter);
                    this.sbSearch.MouseLeave += new MouseEventHandler(this.sbMouseLeave);
                    this.sbSearch.MouseUp += new MouseButtonEventHandler(this.sbSearch_MouseUp);
                    return;
                case 5:
                    this.sbAdd = (Canvas)target;
                    this.sbAdd.MouseEnter += new MouseEventHandler(this.sbMouseEnter);
                    this.sbAdd.MouseLeave += new MouseEventHandler(this.sbMouseLeave);
                    this.sbAdd.MouseUp += new MouseButtonEventHandler(this.sbAdd_MouseUp);
                    return;
                case 6:
                    this.Scroll = (ScrollViewer)target;
                    this.Scroll.ScrollChanged += new ScrollChangedEventHandler(this.ScrollViewer_ScrollChanged);
                    return;
                case 7:
                    this.ListArea = (StackPanel)target;
                    return;
                default:
                    this._contentLoaded = true;
                    return;
            }
        }
    }
}
