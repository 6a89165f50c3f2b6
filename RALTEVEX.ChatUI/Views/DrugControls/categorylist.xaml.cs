/*
 * Builds a category tree view: assigning a category list clears and refills the panel. Each root
 * category (parentId 0) first collects its direct children in its nodes list, then one
 * CategoryItem per root is added, in list order.
 */
using RALTEVEX.ChatUI.Models;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace RALTEVEX.ChatUI.Views.DrugControls
{
    /// <summary>
    /// CategoryList.xaml 的交互逻辑
    /// </summary>
    public partial class CategoryList : UserControl
    {
        public CategoryList()
        {
            InitializeComponent();
        }

        #region 依赖属性

        public List<CategoryInfo> Categorys
        {
            get { return (List<CategoryInfo>)GetValue(CategorysProperty); }
            set { SetValue(CategorysProperty, value); }
        }

        /// <summary>
        /// The third metadata argument is a coerce callback, so the panel rebuild runs whenever the
        /// value is coerced; the value passes through unchanged.
        /// </summary>
        public static readonly DependencyProperty CategorysProperty =
             DependencyProperty.Register("Categorys", typeof(List<CategoryInfo>), typeof(CategoryList),
            new PropertyMetadata(null, null, StatusValueCallback));

        /// <summary>
        /// 值回调
        /// </summary>
        /// <param name="d"></param>
        /// <param name="baseValue"></param>
        /// <returns></returns>
        private static object StatusValueCallback(DependencyObject d, object baseValue)
        {
            var thiss = d as CategoryList;

            // Cleared first so a null list leaves an empty panel.
            thiss.cateListArea.Children.Clear();
            if (baseValue != null)
            {
                var cates = baseValue as List<CategoryInfo>;
                OganizeCateDatas(ref cates);
                foreach (var item in cates)
                {
                    if (item.parentId == 0)
                    {
                        CategoryItem child = new CategoryItem(item);
                        thiss.cateListArea.Children.Add(child);
                    }
                }
            }

            return baseValue;
        }

        /// <summary>
        /// 组织分类
        /// </summary>
        /// <param name="cates"></param>
        /// <returns></returns>
        private static void OganizeCateDatas(ref List<CategoryInfo> cates)
        {
            // Any exception ends the grouping there and is ignored; links made before it stay.
            try
            {
                // Only one level is linked: an item with parentId 5 joins the root whose cateId is
                // 5, but a child of a child matches no root. Children are appended to the roots'
                // existing nodes lists.
                for (int i = 0; i < cates.Count; i++)
                {
                    var item = cates[i];
                    if (item.parentId != 0)
                    {
                        foreach (var p in cates)
                        {
                            if (p.parentId == 0 && p.cateId == item.parentId)
                            {
                                p.nodes.Add(item);
                            }
                        }
                    }
                }
            }
            catch { }
        }

        #endregion

        #region 事件方法

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
        #endregion
    }
}
