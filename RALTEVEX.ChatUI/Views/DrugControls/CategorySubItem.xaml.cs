/*
 * Shows one sub-category that is selected by clicking, highlighted with a dark gray background and
 * white text. Selecting one broadcasts its CategoryInfo under "CategorySelected", and any other
 * selected sub-item that receives it deselects itself, so selecting one clears the rest. A
 * "ReceiveTask" message clears the selection on all of them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RALTEVEX.ChatUI.Models;
using RALTEVEX.Domain;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace RALTEVEX.ChatUI.Views.DrugControls
{
    /// <summary>
    /// 模块：处方药
    /// 功能：二层目录项
    /// </summary>
    public partial class CategorySubItem : UserControl
    {
        public CategorySubItem(CategoryInfo cate)
        {
            InitializeComponent();

            Messenger.Default.Register<CategoryInfo>(this, "CategorySelected", OnCateSelected);
            Messenger.Default.Register<ResultEventArgs>(this, "ReceiveTask", busiData =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // This reset writes the visuals and the field directly instead of going
                    // through IsSelected, so it sends no message.
                    this.layoutGird.Background      = null;
                    this.tbCateName.Foreground = Brushes.Black;
                    this.isSelected    = false;
                });
            });

            category = cate;
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                // Only a true value sends the message, so OnCateSelected setting false cannot set
                // off a chain of messages.
                if (!value)
                {
                    this.layoutGird.Background      = null;
                    this.tbCateName.Foreground = Brushes.Black;
                }
                else
                {
                    this.layoutGird.Background      = Brushes.DarkGray;
                    this.tbCateName.Foreground = Brushes.White;

                    // The sender also receives its own message, but OnCateSelected skips it
                    // because the cateId matches.
                    Messenger.Default.Send<CategoryInfo>(category, "CategorySelected");
                }

                this.isSelected = value;
            }
        }

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			this.tbCateName.Text = category.cateName;
		}

		private void UserControl_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			this.IsSelected = !this.IsSelected;
			// Marks the mouse-up as handled so handlers further along the bubbling route skip it.
			e.Handled       = true;
		}

		public void OnCateSelected(CategoryInfo cate)
		{
			if (cate.cateId != this.category.cateId && this.IsSelected)
			{
				this.IsSelected = false;
			}
		}

		public CategoryInfo category;
		
		private bool isSelected;
	}
}
