/*
 * A clickable page-number tile for a pager. The constructor stores the page and shows it in a
 * label. Hovering over an unselected tile tints it and shows a hand cursor. Pressing it marks it
 * selected and raises ItemSelectedEvent with its page number. It never clears its own selection: a
 * selected tile ignores hover and clicks until a caller sets IsSelected to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WorkStation.UI.DrugSearch
{
	/// <summary>
    /// PageItem.xaml 的交互逻辑
    /// </summary>
    public partial class PageItem : UserControl
    {
        private Int32 page;
        public Boolean isSelected;
        
        public Int32 Page
		{
			get 
			{
				return page;
			}
			set
			{
				page = value;
			}
		}
		
		public Boolean IsSelected
		{
			get 
			{
				return isSelected;
			}
			// Setting the flag also sets the background, so the fixed selected colour and the
			// cleared background always follow the flag.
			set 
			{
				if (value == true)
				{
					Layout.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0xD4,0xD4,0xD4));
				}
				else {
					Layout.Background = null;
				}
				isSelected = value;
			}
		}
		
		public event EventHandler<PageItemSelectArgs> ItemSelectedEvent;
		
		public PageItem(Int32 page)
		{
			this.InitializeComponent();
			this.Page = page;
			lbPage.Content = page.ToString();
		}

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
			if (IsSelected == false)
			{
				this.Cursor = Cursors.Hand;
				Layout.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0xE0,0xE0,0xE0));
			}
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
			// Because of this guard, a second click on the current page raises no event.
			if (IsSelected == false)
			{
				IsSelected = true;
				if (ItemSelectedEvent != null)
				{
					PageItemSelectArgs args = new PageItemSelectArgs();
					args.page = Page;
					ItemSelectedEvent(this, args);
					
				}
			}
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
			if (IsSelected == false)
			{
				Layout.Background = null;
			}
        }
    }
}
