/*
 * Shows one top-level category with its sub-categories as CategorySubItem controls in a panel. A
 * mouse click expands or collapses the panel by setting its height, and a "ReceiveTask" message
 * collapses it again.
 */
using System.Windows;
using System.Windows.Controls;
using RALTEVEX.ChatUI.Models;
using RALTEVEX.Domain;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace RALTEVEX.ChatUI.Views.DrugControls
{
    /// <summary>
    /// 模块：处方药
    /// 功能：一层目录项
    /// </summary>
    public partial class CategoryItem : UserControl
    {
        public CategoryItem(CategoryInfo cate)
        {
            InitializeComponent();

            category = cate;

            Messenger.Default.Register<ResultEventArgs>(this, "ReceiveTask", busiData =>
            {
                // CheckBeginInvokeOnUI runs the collapse at once on the UI thread or queues it
                // there otherwise, since the sender's thread is not known.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    subArea.Height = 0;
                    expand = false;
                });
            });
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.tbCateName.Text = category.cateName;

            // Clearing first keeps sub-items from being added twice if Loaded fires again.
            subArea.Children.Clear();

            foreach (CategoryInfo subCate in category.nodes)
            {
                var subItem = new CategorySubItem(subCate);

                subArea.Children.Add(subItem);
            }
        }

        private void UserControl_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!expand)
            {
                // Each sub-item gets a fixed 40-unit row, so three sub-categories open the panel
                // to 120.
                subArea.Height = subArea.Children.Count * 40;
                expand         = true;
            }
            else
            {
                subArea.Height = 0;
                expand         = false;
            }
        }

        public bool         expand;
        public CategoryInfo category;
    }
}
