/*
 * Runs the drug lookup window. Picking a category, searching, or turning a page starts a Business
 * request with a page size of 10, shows loadBar and hides the list until ShowDrugs is called.
 * currentCateId, currentClick and searchCondition hold the last query, so page changes repeat it
 * with a new page number. Picking a drug adds it to selectDrugs and widens the window to show the
 * Selects column, and clearing the selection narrows it again. Maximize and restore are done by
 * hand through bMax, windowOld and drugOld.
 */
#region

using RALTEVEX.Domain.Common;
using BusinessModule;
using Common;
using Common.Tools;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

#endregion

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    ///     DrugCheck.xaml 的交互逻辑
    /// </summary>
    public partial class DrugCheck : Window
    {
        private string searchCondition;
        private long currentCateId = 0;
        private int currentClick = 0; //  0=query 1=maincate 2=subcate

        /// <summary>
        /// True while the window fills the work area; it turns off dragging and the width changes
        /// tied to picked drugs.
        /// </summary>
        private bool bMax = false;
        /// <summary>
        /// A Width of 0 means nothing was saved yet.
        /// </summary>
        private Rect windowOld;
        /// <summary>
        /// Drug-area width recorded at the first maximize; while it stays 0, SizeChanged does not
        /// recompute the width.
        /// </summary>
        private double drugOld = 0;

        public CategoryList CategoryList
        {
            get
            {
                return categoryList;
            }
            set
            {
                categoryList = value;
            }
        }

        public DrugList DrugList
        {
            get
            {
                return drugList;
            }
            set
            {
                drugList = value; 
            }
        }

        private Business business = Business.GetInstance();
        private long busiId = -1;

        public DrugCheck()
        {
            InitializeComponent();

            categoryList.ItemSelectedEvent += OnCategorySelected;
            drugList.ItemSelectedEvent += OnDrugSelected;
            drugList.ChangePageEvent += OnPageChanged;
            selectDrugs.ItemClearEvent += OnSelectDrugCleared;
        }

        public void SetBusiId(long busiId, string tokenId, string appKey, string flegId)
        {
            this.busiId = busiId;
            selectDrugs.SetBusiId(busiId, 0, tokenId, appKey, flegId);
        }



        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (RALTEVEX.Domain.Business.StoreDmn.Instance.ID > 0)
            {
                StoreName.Content = "药店：" + RALTEVEX.Domain.Business.StoreDmn.Instance.storeName;
            }
        }

        public void OnCategorySelected(object sender, CategorySelectArgs args)
        {
            try
            {
                currentCateId = args.cateId;
                // A root category (parentId 0) is query mode 1 and a sub-category is mode 2; the
                // mode is kept for later pages.
                currentClick = (args.parentId == 0) ? 1 : 2;

                // Cleared so OnPageChanged does not mix an earlier search into category pages.
                searchCondition = "";
                // Ids 0 and up ask for the category's drugs from page 1, and -999 asks for common
                // herbs; any other negative id sends no request yet still shows loadBar.
                if (currentCateId >= 0)
                {
                    business.GetChainDrugs(args.cateId, "", 1, 10, currentClick, true, null, this, false);
                }
                else if (currentCateId == -999)
                {
                    business.GetCommonHerbs(1, 10, true, null, this);
                }
                loadBar.Visibility = Visibility.Visible;
                this.DrugList.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        public void OnDrugSelected(object sender, DrugSelectArgs args)
        {
            try
            {
                args.Drug.value = 1;
                selectDrugs.AddDrug(args.Drug, 0, false, false, 1);
                // The column opens only on a pick made while it is collapsed, and never while
                // maximized, because SizeChanged already shows it then.
                if (selectDrugs.ItemsCount > 0 && Selects.Visibility == Visibility.Collapsed && !bMax)
                {
                    Grid.SetColumnSpan(Drugs, 1);
                    this.Width += Drugs.ActualWidth;
                    Selects.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        public void OnPageChanged(object sender, PageItemSelectArgs args)
        {
            try
            {
                if (currentCateId >= 0)
                {
                    business.GetChainDrugs(currentCateId, searchCondition, args.page, 10, currentClick, true, null, this, false);
                }
                else if (currentCateId == -999)
                {
                    business.GetCommonHerbs(args.page, 10, true, null, this);
                }
                loadBar.Visibility = Visibility.Visible;
                this.DrugList.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        public void OnSelectDrugCleared(object sender, object args)
        {
            try
            {
                if (!bMax && Selects.Visibility == Visibility.Visible)
                {
                    // Read before collapsing so the window shrinks by the panel's width.
                    double clearWidth = Selects.ActualWidth;
                    Selects.Visibility = Visibility.Collapsed;
                    Grid.SetColumnSpan(Drugs, 2);
                    this.Width -= clearWidth;
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            searchCondition = TextSearch.Text.Trim();
            // Blank or whitespace-only text sends no request and keeps the previous query state.
            if (searchCondition.Length == 0) return;

            // Id 0 and mode 0 make OnPageChanged page through this text search via GetChainDrugs.
            currentCateId = 0;
            currentClick = 0;
            business.GetChainDrugs(currentCateId, searchCondition, 1, 10, 0, true, null, this, false);
            loadBar.Visibility = Visibility.Visible;
            this.DrugList.Visibility = Visibility.Hidden;
        }

        public void ShowNearByStore(RALTEVEX.Domain.WebService.Store store)
        {
            if (store == null)
            {
                return;
            }

            String online = "";
            if (0 == store.serviceStatus)
            {
                online = "(不在线)";
            }
            // Checked after the offline test, so a virtual store shows only the virtual label even
            // when offline.
            if (store.type == 0)
            {
                online = "(虚拟药店)";
            }
            StoreName.Content = "药店：" + online + store.cnName;
            // Each store change clears picked drugs, results, category highlights and the search
            // text.
            this.Reset(); ;
        }

        public void ShowDrugs(DrugInfo[] drugs)
        {
            // Ends the loading state that the request handlers started.
            this.DrugList.Visibility = Visibility.Visible;
            this.DrugList.ShowDrugs(drugs);
            this.DrugList.ShowBars(drugs);
            loadBar.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 重置（包括清空已选药品）处方笺
        /// </summary>
        public void Reset()
        {
            // Clears picked drugs, results, category highlights and quick-prescription rows, then
            // the search text. The store label is rebuilt from StoreDmn, with a fixed label when
            // no store id is set.
            selectDrugs.Reset();
            drugList.Clear();
            categoryList.Reset();
            TextSearch.Text = "";
            searchCondition = "";

            if (RALTEVEX.Domain.Business.StoreDmn.Instance.ID > 0)
            {
                String online = "";
                if (0 == RALTEVEX.Domain.Business.StoreDmn.Instance.serviceStatus)
                {
                    online = "(不在线)";
                }
                if (RALTEVEX.Domain.Business.StoreDmn.Instance.type == 0)
                {
                    online = "(虚拟药店)";
                }
                StoreName.Content = "药店：" + online + RALTEVEX.Domain.Business.StoreDmn.Instance.storeName;
            }
            else
            {
                StoreName.Content = "药店：(虚拟药店)示例大药房";
            }
        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            // Arrow keys move the caret while the search box has focus, so paging only works
            // outside it.
            if (TextSearch.IsFocused)
            {
                return;
            }
            if (e.Key == Key.Left)
            {
                drugList.PrevPage();
            }
            else if (e.Key == Key.Right)
            {
                drugList.NextPage();
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        private void BtnMaxinum_Click(object sender, RoutedEventArgs e)
        {
            if (bMax)
            {
                return;
            }

            // Saved first so BtnRestore_Click can return to this rectangle and SizeChanged can
            // size the window from drugOld.
            windowOld = new Rect(Left, Top, Width, Height);
            drugOld = Drugs.ActualWidth;

            bMax = true;

            // The window reaches 5 units past each work-area edge: for a 1920 by 1040 work area it
            // sits at (-5, -5) with size 1930 by 1050.
            Left = -5;
            Top = -5;

            Rect job = SystemParameters.WorkArea;
            this.Width = job.Width + 10;
            this.Height = job.Height + 10;
        }

        private void BtnRestore_Click(object sender, RoutedEventArgs e)
        {
            if (!bMax)
            {
                return;
            }

            bMax = false;
            if (windowOld.Width != 0)
            {
                Top = windowOld.Top;
                Left = windowOld.Left;
                Width = windowOld.Width;
                Height = windowOld.Height;
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // While maximized, the selections column always shows and the right-edge check below
            // is skipped.
            if (bMax)
            {
                Grid.SetColumnSpan(Drugs, 1);
                Selects.Visibility = Visibility.Visible;
                return;
            }
            else if (drugOld != 0)
            {
                if (selectDrugs.ItemsCount == 0)
                {
                    Grid.SetColumnSpan(Drugs, 2);
                    Selects.Visibility = Visibility.Collapsed;
                    // Outside maximize the width follows drugOld: with drugOld 500 it becomes 648
                    // without picked drugs, or 1148 with some.
                    this.Width = 148 + drugOld;
                }
                else
                {
                    this.Width = 148 + drugOld * 2;
                }
            }

            // Pulls the window left so its right edge stays in the work area: Left 1500 and Width
            // 648 on a 1920-wide area overflow by 228, so Left becomes 1272.
            if (Left + Width > SystemParameters.WorkArea.Width)
            {
                Left -= (Left + Width - SystemParameters.WorkArea.Width);
            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (bMax == false && e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A double click toggles between maximized and restored; single clicks are ignored.
            if (e.ClickCount < 2) return;

            if (!bMax)
            {
                this.BtnMaxinum_Click(this, null);
            }
            else
            {
                this.BtnRestore_Click(null, null);
            }
        }

        private void TextSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key in the search box runs a search with the box's current text; BtnSearch_Click
            // ignores blank text.
            this.BtnSearch_Click(null, null);
        }
    }
}
