/*
 * Lets the user browse and search a drug catalogue for one store, page through results and pass a
 * picked drug on to its owner. Picking a category, changing page or searching each sends a request
 * to the shared Business instance with the current store. Each of these then hides the list and
 * starts the loading ring, and the public ShowDrugs fills the list or shows the empty label and
 * stops the ring. currentCateId, searchCondition and currentClick keep the last query so paging
 * can repeat it. Reset clears the query and relabels the store.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using PixelLab.Wpf;
using System;
using MahApps.Metro.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BusinessModule;
using WorkStation.UI.DrugSearch;
using Common;
using System.Linq.Expressions;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// INTDrugList.xaml 的交互逻辑
    /// </summary>
    public partial class INTDrugList : UserControl
    {
        /// <summary>
        /// Raised with the same args whenever the inner drug list reports a pick; nothing is raised
        /// when no handler is attached.
        /// </summary>
        public event EventHandler<DrugSelectArgs> ItemSelectedEvent;

        BusinessModule.Business business = BusinessModule.Business.GetInstance();
        /// <summary>
        /// Category of the last query; -1 before any query. Any negative value makes OnPageChanged
        /// page through GetCommonHerbs.
        /// </summary>
        private long currentCateId = -1;
        /// <summary>
        /// Search text of the last query; category selection and Reset clear it, so paging inside a
        /// category ignores earlier text.
        /// </summary>
        private string searchCondition;
        /// <summary>
        /// Passed to GetChainDrugs with the query: 0 for a text search, 1 when the selected
        /// category's parentId is 0, and 2 otherwise.
        /// </summary>
        private int currentClick = 0;
        /// <summary>
        /// Store sent with every request; stays null until SetOfflineMode or ShowUserStore sets it.
        /// </summary>
        RALTEVEX.Domain.WebService.Store intStore;

        public CategoryList CategoryList { get => categoryList; set => categoryList = value; }
        public DrugList DrugList { get => drugList; set => drugList = value; }

        /// <summary>
        /// 全国会诊药品列表 构造
        /// </summary>
        public INTDrugList()
        {
            // The handlers go onto named child controls, which exist only after
            // InitializeComponent has run.
            InitializeComponent();
            categoryList.ItemSelectedEvent += OnCategorySelected;
            drugList.ItemSelectedEvent += OnDrugSelected;
            drugList.ChangePageEvent += OnPageChanged;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void SetOfflineMode(long storeId, string storeName)
        {
            StoreName.Content = storeName;
            // Builds a store holding only an id and saleFlag 1; the label is set directly and the
            // current query is not reset.
            intStore = new RALTEVEX.Domain.WebService.Store();
            intStore.storeid = storeId;
            intStore.saleFlag = 1;
        }

        public void ShowDrugs(RALTEVEX.Domain.Common.DrugInfo[] drugs)
        {
            // A null or empty result shows the no-drug label and leaves the list hidden, as the
            // request left it.
            if (drugs == null || drugs.Length == 0)
            {
                lbNoDrug.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                DrugList.Visibility = System.Windows.Visibility.Visible;
                DrugList.ShowDrugs(drugs);
                DrugList.ShowBars(drugs);
                DrugList.Focus();
            }

            // The ring stops in both cases.
            loadRing.IsActive = false;
        }

        /// <summary>
        /// 选择药品类别
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnCategorySelected(object sender, CategorySelectArgs args)
        {
            currentCateId = args.cateId;
            // Example: a category with parentId 0 gives 1, and any other parent gives 2.
            currentClick = args.parentId == 0 ? 1 : 2;
            searchCondition = "";
            // Ids of 0 and up load page 1 of that category, -999 loads page 1 from GetCommonHerbs,
            // and other negative ids send no request.
            if (args.cateId >= 0)
            {
                business.GetChainDrugs(args.cateId, "", 1, DrugList.CountPerPage, this.currentClick, true, intStore, this, false);
            }
            else if (args.cateId == -999)
            {
                business.GetCommonHerbs(1, DrugList.CountPerPage, true, intStore, this);
            }

            loadRing.IsActive = true;
            DrugList.Visibility = System.Windows.Visibility.Hidden;
            this.lbNoDrug.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// 选择药品项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnDrugSelected(object sender, DrugSelectArgs args)
        {
            if (this.ItemSelectedEvent != null)
            {
                this.ItemSelectedEvent(this, args);
            }
        }

        public void OnPageChanged(object sender, PageItemSelectArgs args)
        {
            // Repeats the last query at the requested page, reusing its search text and
            // currentClick. After a -999 category currentCateId is negative, so paging stays on
            // GetCommonHerbs.
            if (currentCateId >= 0)
            {
                business.GetChainDrugs(currentCateId, searchCondition, args.page, DrugList.CountPerPage, this.currentClick, true, intStore, this, false);
            }
            else
            {
                business.GetCommonHerbs(args.page, DrugList.CountPerPage, true, intStore, this);
            }
            loadRing.IsActive = true;
            DrugList.Visibility = System.Windows.Visibility.Hidden;
            this.lbNoDrug.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            searchCondition = textSearch.Text.Trim();
            // Text that is empty after trimming leaves the current query and display untouched.
            if (searchCondition.Length == 0)
            {
                return;
            }

            // A text search runs against category 0, so later paging takes the GetChainDrugs path
            // with this text.
            this.currentCateId = 0;
            this.currentClick = 0;
            business.GetChainDrugs(this.currentCateId, searchCondition, 1, DrugList.CountPerPage, 0, true, intStore, this, false);

            loadRing.IsActive = true;
            DrugList.Visibility = System.Windows.Visibility.Hidden;
            this.lbNoDrug.Visibility = System.Windows.Visibility.Hidden;
        }

        public void ShowUserStore(RALTEVEX.Domain.WebService.Store store)
        {
            // A null store or the current store is skipped; any other store is adopted and the
            // view is reset.
            if (store == null || intStore?.storeId == store.storeid)
            {
                return;
            }

            string state = "";
            if (store.serviceStatus == 0)
            {
                state = "(不在线)";
            }
            // The type check runs second, so a store that is both offline and of type 0 shows only
            // the second tag.
            if (store.type == 0)
            {
                state = "(虚拟药店)";
            }
            StoreName.Content = "药店：" + state + store.cnName;

            this.intStore = store;
            this.Reset();
        }

        public void ShowNearByStore(RALTEVEX.Domain.WebService.Store store)
        {
            // Reset labels the current intStore, and the label is then overwritten with the given
            // store. intStore itself is not replaced, so later requests keep the earlier store.
            Reset();
            if (store == null)
            {
                return;
            }

            string state = "";
            if (store.serviceStatus == 0)
            {
                state = "(不在线)";
            }
            if (store.type == 0)
            {
                state = "(虚拟药店)";
            }
            StoreName.Content = "药店：" + state+ store.cnName;
        }

        public void Reset()
        {
            drugList.Clear();
            categoryList.Reset();
            textSearch.Text = "";
            searchCondition = "";
            if(this.intStore != null ) 
            {
                string state = "";
                if (intStore.serviceStatus == 0)
                {
                    state = "(不在线)";
                }
                if (intStore.type == 0)
                {
                    state = "(虚拟药店)";
                }
                this.StoreName.Content = "药店：" + state + intStore.cnName;
            }
            else
            {
                // Without a store the label falls back to a fixed text.
                StoreName.Content = "药店：(虚拟药店)示例药铺" ;
            }
            
        }

        private void TextSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // BtnSearch_Click ignores its arguments, so nulls are passed.
                BtnSearch_Click(null, null);
            }
        }
    }
}
