/*
 * A WPF row control for one drug category. Type 1 rows are top-level rows with a "Rp." prefix and
 * blue text, and they hold sub-items in the SubItems panel. Other rows show only the plain name.
 * Clicking the row marks it selected with a grey background and raises ItemSelectedEvent with
 * parentId 0. Sub-items added through AddSubItems are wired to the same handlers, so their
 * selections reach the same listeners. Clear detaches those subscriptions before it removes the
 * children.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// 药品类型控件
    /// </summary>
    public partial class DrugCategoryItem : UserControl
    {
        /// <summary>
        /// Raised once each time the row goes from unselected to selected. AddSubItems also hands
        /// its handlers to sub-items.
        /// </summary>
        public event EventHandler<CategorySelectArgs> ItemSelectedEvent;

        private int type = -1;                      //类型，0=二级类型，1=一级类型带子类型
        private long categoryId = -1;
        /// <summary>
        /// Nothing in this control sets this back to false. An outside caller must clear IsSelected
        /// before the row can be selected and raise its event again.
        /// </summary>
        private bool isSelected;
        private string cateName = "";

        public int Type
        {
            get
            {
                return this.type;
            }
            set
            {
                this.type = value;
            }
        }

        public long CategoryId
        {
            get
            {
                return this.categoryId;
            }
            set
            {
                this.categoryId = value;
            }
        }

        /// <summary>
        /// The setter repaints before it stores the flag: grey 212,212,212 when selected and no
        /// background when not. Hover code reads the field to avoid overwriting that grey.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                if (value)
                {
                    Layout.Background = new SolidColorBrush(Color.FromRgb(212, 212, 212));
                }
                else
                {
                    Layout.Background = null;
                }
                isSelected = value;
            }
        }

        public string CateName
        {
            get { return cateName; }
            set { cateName = value; }
        }

        /// <summary>
        /// 类型初始化
        /// </summary>
        /// <param name="cateId">类型id</param>
        /// <param name="cateName">类型名称</param>
        public DrugCategoryItem(long cateId, string cateName, int type)
        {
            InitializeComponent();
            this.cateName = cateName;
            this.categoryId = cateId;
            this.type = type;
            
        }

        /// <summary>
        /// The text is set on Loaded rather than in the constructor. A type 1 row named "X" shows
        /// "Rp.X" in blue, and any other type shows "X" unchanged.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (type == 1)
            {
                ItemName.Text = "Rp." + cateName;
                this.ItemName.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#276ab0"));
            }
            else
            {
                ItemName.Text = cateName;
            }
        }
        /// <summary>
        /// 展开子类型
        /// </summary>
        public void AddSubItems(ref DrugCategorySubItem item)
        {
            item.ItemSelectedEvent += ItemSelectedEvent;
            if (item.Type == 1)
                SubItems.Children.Insert(0, item);
            else
                SubItems.Children.Add(item);
        }

        /// <summary>
        /// Double-clicking the label toggles the sub-item panel for any row type. The button
        /// handlers ignore their arguments, so null is passed.
        /// </summary>
        private void Label_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.SubItems.Visibility == Visibility.Visible)
            {
                BtnShrink_Click(null, null);
            }
            else
            {
                BtnExpand_Click(null, null);
            }
        }

        /// <summary>
        /// Shows the shrink button in place of the expand button, so only the action that is
        /// currently possible is offered.
        /// </summary>
        private void BtnExpand_Click(object sender, RoutedEventArgs e)
        {
            this.SubItems.Visibility = Visibility.Visible;
            this.BtnExpand.Visibility = Visibility.Collapsed;
            this.BtnShrink.Visibility = Visibility.Visible;
        }

        private void BtnShrink_Click(object sender, RoutedEventArgs e)
        {
            this.SubItems.Visibility = Visibility.Collapsed;
            BtnExpand.Visibility = Visibility.Visible;
            this.BtnShrink.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The early return stops repeated clicks on an already selected row from raising the event
        /// again. parentId is always 0 here, and the listener uses that to tell top-level rows from
        /// sub-items.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsSelected)
                return;
            IsSelected = true;
            if (ItemSelectedEvent != null)
            {
                CategorySelectArgs item = new CategorySelectArgs();
                item.cateId = this.categoryId;
                item.parentId = 0;
                item.type = this.type;
                item.catename = cateName;
                ItemSelectedEvent(this, item);
            }
        }

        /// <summary>
        /// Hover shading and the hand cursor apply only to unselected rows. Selected rows keep
        /// their grey and show an arrow cursor.
        /// </summary>
        private void Grid_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!isSelected)
            {
                this.Cursor = Cursors.Hand;
                Layout.Background = new SolidColorBrush(Color.FromRgb(220, 224, 226));
            }
            else
            {
                this.Cursor = Cursors.Arrow;
            }
        }

        /// <summary>
        /// Leaving an unselected row removes the hover shade. Leaving a selected row keeps its
        /// selection grey.
        /// </summary>
        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!isSelected)
            {
                Layout.Background = null;
            }
        }

        private void ClearAllEvent()
        {
            // Casts every child to DrugCategorySubItem. Any other child type throws, and the
            // exception propagates to Clear.
            foreach (DrugCategorySubItem item in SubItems.Children)
            {
                item.ItemSelectedEvent -= ItemSelectedEvent;
            }
        }

        public void Clear()
        {
            // If ClearAllEvent throws, Children.Clear is skipped and the exception is swallowed,
            // so the sub-items stay in place.
            try
            {
                ClearAllEvent();
                this.SubItems.Children.Clear();
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Mouse-down on the row body toggles the panel only for type 1 rows. Other rows have no
        /// sub-items to show.
        /// </summary>
        private void listinfo_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (type == 1)
            {
                if (this.SubItems.Visibility == Visibility.Visible)
                {
                    BtnShrink_Click(null, null);
                }
                else
                {
                    BtnExpand_Click(null, null);
                }
            }
        }
    }
}
