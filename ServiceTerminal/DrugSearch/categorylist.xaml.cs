/*
 * Builds a two-level category menu from flat DrugCategoryInfo records. Records with supid 0 become
 * top-level DrugCategoryItem rows in the Categorys panel. Other records become DrugCategorySubItem
 * rows under the shown row with the same id and type, or wait in waitCates until that row is
 * added. Type 1 rows are quick-prescription rows, kept at the top and remembered through
 * quickPres. Every row's selection goes through OnCategorySelected, which forwards it to
 * ItemSelectedEvent listeners and then clears an older sub-row highlight.
 */
using RALTEVEX.Domain.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using BusinessModule;
using Common.Tools;
using System.Windows.Input;
using Common;

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// CategoryList.xaml 的交互逻辑
    /// </summary>
    public partial class CategoryList : UserControl
    {
        private Business business = Business.GetInstance();

        /// <summary>
        /// Top-level rows whose type is not 1; Reset and OnCategorySelected only search these, so
        /// type 1 rows are not deselected here.
        /// </summary>
        private List<DrugCategoryItem> mainItems = new List<DrugCategoryItem>();
        private List<DrugCategorySubItem> subItems = new List<DrugCategorySubItem>();
        /// <summary>
        /// Child records whose parent row was not yet in the panel when they arrived; AddWaitToItem
        /// attaches them once a matching top-level row is added.
        /// </summary>
        private List<DrugCategoryInfo> waitCates = new List<DrugCategoryInfo>();

        private List<DrugCategoryInfo> defalutdrug = new List<DrugCategoryInfo>();	//缺省常用药品列表
        /// <summary>
        /// Filled only by ShowDrugCategorys; while it is empty, each Loaded event asks the business
        /// layer for categories again.
        /// </summary>
        private List<DrugCategoryInfo> cateGorys = new List<DrugCategoryInfo>();	//类型列表
        public event EventHandler<CategorySelectArgs> ItemSelectedEvent;

        int n;
        /// <summary>
        /// Kept so ShowDrugCategorys can put the quick-prescription rows back after clearing the
        /// panel; Reset sets it to null.
        /// </summary>
        DrugCategoryInfo[] quickPres;
        public CategoryList()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (cateGorys.Count == 0)
            {
                business.GetDrugCategorys(this);
            }
        }

        private void AddToWait(DrugCategoryInfo cate)
        {
            waitCates.Add(cate);
        }

        /// <summary>
        /// Attaches every waiting record whose supid and type both equal the new parent's id and
        /// type, so rows of different types that share an id stay apart.
        /// </summary>
        private void AddWaitToItem(DrugCategoryItem parent)
        {
            for (int i = 0; i < waitCates.Count; ++i)
            {
                DrugCategoryInfo cate = waitCates[i];
                if (cate.supid == parent.CategoryId && cate.type == parent.Type)
                {
                    DrugCategorySubItem catesub = new DrugCategorySubItem(cate.cateid, cate.supid, cate.cnname, cate.type);
                    catesub.ItemSelectedEvent += OnCategorySelected;
                    parent.AddSubItems(ref catesub);
                    // Type 1 children attached here are left out of subItems, so Reset and
                    // OnCategorySelected do not clear their highlight.
                    if (cate.type != 1)
                    {
                        subItems.Add(catesub);
                    }
                    waitCates.Remove(cate);
                    // Removal shifts later records down by one; stepping i back makes the loop
                    // check the record that moved into slot i.
                    --i;
                }
            }
        }

        public void AddToCategory(DrugCategoryInfo cate)
        {
            try
            {
                if (cate.supid == 0)
                {
                    DrugCategoryItem item = new DrugCategoryItem(cate.cateid, cate.cnname, cate.type);
                    item.ItemSelectedEvent += OnCategorySelected;
                    item.BorderThickness = new Thickness(0, 1, 0, 0);
                    if (cate.type == 1)//如果开处方插入最顶层
                    {
                        // ShowQuickPres feeds these in reverse, so repeated inserts at index 0
                        // keep the original order.
                        this.Categorys.Children.Insert(0, item);
                    }
                    else
                    {
                        this.Categorys.Children.Add(item);
                        mainItems.Add(item);
                    }

                    AddWaitToItem(item);
                }
                else
                {
                    bool find = false;
                    // Only top-level rows are searched, so a record whose parent is itself a
                    // sub-row stays in waitCates.
                    foreach (DrugCategoryItem item in this.Categorys.Children)
                    {
                        if (item.CategoryId == cate.supid && item.Type == cate.type)
                        {
                            DrugCategorySubItem sub = new DrugCategorySubItem(cate.cateid, cate.supid, cate.cnname, item.Type);
                            sub.ItemSelectedEvent += OnCategorySelected;
                            item.AddSubItems(ref sub);
                            subItems.Add(sub);
                            find = true;
                            break;
                        }
                    }
                    if (!find)
                    {
                        AddToWait(cate);
                    }
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void ClearQuickPres()
        {
            // Walks by index and steps back after each removal so adjacent type 1 rows are all
            // removed.
            for (int i = 0; i < this.Categorys.Children.Count; ++i)
            {
                UIElement ele = this.Categorys.Children[i];
                if (ele is DrugCategoryItem && (ele as DrugCategoryItem).Type == 1)
                {
                    this.Categorys.Children.Remove(ele);
                    --i;
                }
            }
        }

        /// <summary>
        /// Only the first selected top-level row and the first selected sub-row are cleared, then
        /// the quick-prescription rows are dropped for good.
        /// </summary>
        public void Reset()
        {
            try
            {
                foreach (DrugCategoryItem item in mainItems)
                {
                    if (item.IsSelected)
                    {
                        item.IsSelected = false;
                        break;
                    }
                }

                foreach (DrugCategorySubItem item in subItems)
                {
                    if (item.IsSelected)
                    {
                        item.IsSelected = false;
                        break;
                    }
                }

                quickPres = null;
                ClearQuickPres();
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
        
        /// <summary>
        /// A null array leaves the panel untouched. Otherwise, quick-prescription rows go back
        /// first, then a synthetic root with id -999, then the records in array order. A child
        /// listed before its parent passes through waitCates.
        /// </summary>
        public void ShowDrugCategorys(DrugCategoryInfo[] cates)
        {
            try
            {
                if (cates != null)
                {
                    cateGorys = new List<DrugCategoryInfo>(cates);
                    Categorys.Children.Clear();

                    if (quickPres != null && quickPres.Length != 0)
                    {
                        ShowQuickPres(quickPres);
                    }

                    // DrugCheck treats id -999 as a request for GetCommonHerbs rather than a
                    // category query.
                    DrugCategoryInfo dci = new DrugCategoryInfo();
                    dci.cateid = -999;
                    dci.supid = 0;
                    dci.cnname = "常见中成药";
                    this.AddToCategory(dci);

                    foreach (DrugCategoryInfo cate in cates)
                    {
                        AddToCategory(cate);
                    }

                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Old type 1 rows are removed even for a null array, but quickPres only changes for a
        /// non-null one. Example with three type 1 roots [A, B, C]: C, B, then A are each inserted
        /// at index 0, leaving A, B, C on top.
        /// </summary>
        public void ShowQuickPres(DrugCategoryInfo[] cates)
        {
            try
            {
                ClearQuickPres();
                if (cates != null)
                {
                    quickPres = cates;
                    foreach (DrugCategoryInfo cate in cates.Reverse())
                    {
                        AddToCategory(cate);
                    }

                }

            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Listeners are told before any highlight changes. A selected top-level row whose id and
        /// type equal the event's is cleared. Among sub-rows, the one matching parentId and cateId
        /// is skipped and the first other selected one is cleared. Example: with sub-row 5 under 2
        /// lit, clicking sub-row 7 under 2 clears 5 and keeps 7.
        /// </summary>
        public void OnCategorySelected(object sender, CategorySelectArgs args)
        {
            try
            {
                if (null != ItemSelectedEvent)
                {
                    ItemSelectedEvent(sender, args);
                }

                foreach (DrugCategoryItem item in mainItems)
                {
                    if (item.IsSelected && item.CategoryId == args.cateId && item.Type == args.type)
                    {
                        item.IsSelected = false;
                        break;
                    }
                }

                foreach (DrugCategorySubItem item in subItems)
                {
                    if (item.IsSelected)
                    {
                        if(item.SupId == args.parentId && item.CategoryId == args.cateId)
                        {
                            continue;
                        }
                        item.IsSelected = false;
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Key.F5 == e.Key)
                {
                    this.Reset();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
    }
}
