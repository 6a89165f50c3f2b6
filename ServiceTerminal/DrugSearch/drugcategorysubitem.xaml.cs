/*
 * A selectable sub-category row that shows a name and carries a category id, parent id and type,
 * all -1 until the constructor sets them. A mouse press on an unselected row marks it selected and
 * raises ItemSelectedEvent with those values and the shown name. Pressing a row that is already
 * selected does nothing, so only code setting IsSelected to false can clear it.
 */
#region

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

#endregion

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    ///     DrugCategorySubItem.xaml 的交互逻辑
    /// </summary>
    public partial class DrugCategorySubItem : UserControl
    {
        private bool isSelected;

        public int type = -1;
        public long categoryId = -1;
        public long supId = -1;

        public DrugCategorySubItem(long cateId, long supId, string cateName, int type)
        {
            InitializeComponent();
            this.ItemName.Text = cateName;
            this.categoryId = cateId;
            this.supId = supId;
            this.type = type;
        }

        public int Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        public long CategoryId
        {
            get
            {
                return categoryId;
            }
            set
            {
                categoryId = value;
            }
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                // Deselecting drops the fill, which also removes any hover color; selecting
                // applies a fixed gray.
                if (!value)
                {
                    this.Background = null;
                }
                else
                {
                    this.Background = new SolidColorBrush(Color.FromRgb(212, 212, 212));
                }
                isSelected = value;
            }
        }

        public long SupId
        {
            get
            {
                return supId;
            }
            set
            {
                supId = value;
            }
        }

        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover color goes only on unselected rows, so it never hides the selection gray.
            if (!isSelected)
            {
                this.Cursor = Cursors.Hand;
                this.Background = new SolidColorBrush(Color.FromRgb(220, 224, 226));
            }
            else
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving keeps a selected row's gray and clears only the hover color.
            if (!isSelected)
            {
                this.Background = null;
            }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (isSelected)
            {
                return;
            }
            // Set before the event is raised, so handlers such as CategoryList, which skips the
            // sender by its ids, already see the row as selected.
            IsSelected = true;

            if (null != ItemSelectedEvent)
            {
                CategorySelectArgs args = new CategorySelectArgs();
                args.cateId = categoryId;
                args.parentId = supId;
                args.type = type;
                args.catename = ItemName.Text;
                ItemSelectedEvent(this, args);
            }
        }

        public event EventHandler<CategorySelectArgs> ItemSelectedEvent;
    }
}
