/*
 * A WPF control for browsing and searching a store's drugs inside the chat view. Picking a
 * category, turning a page or pressing search each starts a query on the shared Business instance,
 * hides the list and turns the loading ring on; ShowDrugs later shows the array or a no-drug label
 * and stops the ring. The fields currentCateId, type, name, currentClick and searchCondition hold
 * the last query so that OnPageChanged can repeat it for another page. Typing in the search box is
 * debounced: each change cancels the prior token and waits delay ms on a task before asking for up
 * to limit matching common names. Picking a suggestion runs a search, and drug picks from the
 * inner list are passed on through ItemSelectedEvent.
 */
using Common.Tools;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using WorkStation.UI.DrugSearch;

namespace WorkStation.UI.Chat
{
    /// <summary>
    /// ChatDrugList.xaml 的交互逻辑
    /// </summary>
    public partial class ChatDrugList : UserControl
    {
        public CategoryList CategoryList
        {
            get { return categoryList; }
            set { categoryList = value; }
        }

        public DrugList DrugList
        {
            get { return drugList; }
            set { drugList = value; }
        }

        /// <summary>
        /// Every query in this control goes through this shared instance and is handed this
        /// control.
        /// </summary>
        private BusinessModule.Business business = BusinessModule.Business.GetInstance();
        /// <summary>
        /// -1 means no query yet, and OnPageChanged requests nothing for it. -999 marks the
        /// common-herbs list, and 0 is used by keyword searches.
        /// </summary>
        private long currentCateId = -1;
        public event EventHandler<DrugSelectArgs> ItemSelectedEvent;
        private string searchCondition;   //搜索条件
        private string name;   //特殊搜索的关键字
        /// <summary>
        /// 1 for a top-level category (parentId 0), 2 for a sub-category and 0 for keyword
        /// searches; it is passed on to GetChainDrugs.
        /// </summary>
        private int currentClick;
        /// <summary>
        /// A value of 1 is herbal function filtering, where the category name is sent as the
        /// keyword with id 0 instead of the category id.
        /// </summary>
        private int type;//自定义属性
        private long Supid;//自定义父级
        /// <summary>
        /// Debounce wait in milliseconds before name suggestions are requested.
        /// </summary>
        private int delay = 300;
        /// <summary>
        /// Most suggestions asked for per lookup.
        /// </summary>
        private int limit = 10;
        /// <summary>
        /// Source for the pending suggestion lookup; it is cancelled and replaced on each new text.
        /// </summary>
        private CancellationTokenSource cts = null;
        /// <summary>
        /// Last text a lookup was started for, so an unchanged text starts no new one.
        /// </summary>
        private string currentText;

        public ChatDrugList()
        {
            InitializeComponent();
            try
            {
                // If hooking fails, the error is logged and the constructor still completes,
                // leaving the events unhooked.
                CategoryList.ItemSelectedEvent += OnCategorySelected;
                DrugList.ItemSelectedEvent += OnDrugSelected;
                DrugList.ChangePageEvent += OnPageChanged;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (StoreDmn.Instance.ID > 0)
                {
                    StoreName.Content = "药店：" + StoreDmn.Instance.storeName;
                }

                nameAssciations.ItemSelectedEvent += NameAssciations_ItemSelectedEvent;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Ends a query started by the handlers below. A non-empty array is shown with its bars and
        /// the list gets focus, while null or empty reveals the no-drug label; in both cases the
        /// loading ring stops.
        /// </summary>
        public void ShowDrugs(DrugInfo[] drugs)
        {
            try
            {
                if (drugs != null && drugs.Length > 0)
                {
                    this.DrugList.Visibility = Visibility.Visible;
                    this.DrugList.ShowDrugs(drugs);
                    this.DrugList.ShowBars(drugs);
                    this.DrugList.Focus();
                }
                else
                {
                    lbNoDrug.Visibility = Visibility.Visible;
                }

                loadRing.IsActive = false;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Stores the picked category for paging and then makes one of three requests. Example:
        /// cateId 12, type 0, parentId 0 gives currentClick 1 and GetChainDrugs(12, "", page 1,
        /// ...). cateId -999 loads common herbs, and type 1 with a parent asks by the category name
        /// with id 0. Anything else, such as a type 1 top-level category, returns without a request
        /// and leaves the list as it was.
        /// </summary>
        public void OnCategorySelected(object sender, CategorySelectArgs args)
        {
            try
            {
                currentCateId = args.cateId;
                this.name = args.catename.Trim();
                this.type = args.type;
                this.Supid = args.parentId;
                // For a herbal sub-category the name is put in the search box; otherwise the box
                // is cleared.
                if (type == 1 && Supid != 0)//中药功能过滤
                {
                    textSearch.Text = args.catename.Trim();
                    searchCondition = args.catename.Trim();//第二种必须传值
                }
                else
                {
                    textSearch.Text = "";//第二种必须传值
                    searchCondition = "";
                }
                currentClick = (args.parentId == 0) ? 1 : 2;//0代表顶级分类对应效果第一个 自改属性
                // Whatever was set above, searchCondition is empty after this line, so paging a
                // non-herbal category sends no keyword; the herbal branch of OnPageChanged
                // rebuilds it from name.
                searchCondition = "";

                if (args.cateId >= 0 && type != 1)
                {
                    business.GetChainDrugs(args.cateId, "", 1, DrugList.CountPerPage, currentClick, false, null, this, false);
                }
                else if (args.cateId == -999)
                {
                    business.GetCommonHerbs(1, DrugList.CountPerPage, false, null, this);
                }
                else if (type == 1 && Supid != 0)
                {
                    business.GetChainDrugs(0, args.catename, 1, DrugList.CountPerPage, 0, false, null, this, false);
                }
                else
                {
                    return;
                }

                // Only reached when a request was made; the list and label stay hidden until
                // ShowDrugs runs.
                loadRing.IsActive = true;

                DrugList.Visibility = Visibility.Collapsed;
                lbNoDrug.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        public void OnDrugSelected(object sender, DrugSelectArgs args)
        {
            ItemSelectedEvent?.Invoke(this, args);
        }

        /// <summary>
        /// Repeats the last query for args.page. With currentCateId &gt;= 0 and type not 1 (a
        /// category or keyword search), it reuses the id, searchCondition and currentClick. Type 1
        /// queries by name with id 0, and -999 pages the common herbs.
        /// </summary>
        public void OnPageChanged(object sender, PageItemSelectArgs args)
        {
            try
            {
                if (currentCateId >= 0 && type != 1)
                {
                    business.GetChainDrugs(currentCateId, searchCondition, args.page, DrugList.CountPerPage, currentClick, false, null, this, false);
                }

                if (currentCateId >= 0 && type == 1)
                {
                    // Copying name back keeps the herbal keyword for later pages.
                    searchCondition = name;
                    business.GetChainDrugs(0, searchCondition, args.page, DrugList.CountPerPage, 0, false, null, this, false);
                }
                else if (currentCateId == -999)
                {
                    business.GetCommonHerbs(args.page, DrugList.CountPerPage, false, null, this);
                }

                DrugList.Visibility = Visibility.Collapsed;
                lbNoDrug.Visibility = Visibility.Collapsed;
                loadRing.IsActive = true;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// An empty or whitespace-only box does nothing. Otherwise the search resets to id 0,
        /// currentClick 0 and type 0, so paging then takes the first branch of OnPageChanged with
        /// this keyword.
        /// </summary>
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                searchCondition = textSearch.Text.Trim();
                if (searchCondition.Length == 0)
                {
                    return;
                }

                currentCateId = 0;
                currentClick = 0;
                type = 0;
                business.GetChainDrugs(currentCateId, searchCondition, 1, DrugList.CountPerPage, 0, false, null, this, false);

                loadRing.IsActive = true;
                DrugList.Visibility = Visibility.Collapsed;
                lbNoDrug.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Acts only when no store is set (ID &lt;= 0). It builds a status prefix and then calls
        /// Reset, which for ID &lt;= 0 sets the label to the sample-store text.
        /// </summary>
        public void ShowNearByStore()
        {
            try
            {
                if (StoreDmn.Instance.ID > 0)
                {
                    return;
                }
                string status = "";

                if (StoreDmn.Instance.serviceStatus == 0)
                {
                    status = "(不在线)";
                }
                if (StoreDmn.Instance.type == 0)
                {
                    status = "(虚拟药店)";
                }

                StoreName.Content = status + StoreDmn.Instance.storeName;
                Reset();
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Clears the drugs, the category selection, the search box and keyword, and the no-drug
        /// label, then refreshes the store label. Other query state, such as currentCateId and
        /// type, is kept.
        /// </summary>
        public void Reset()
        {
            try
            {
                drugList.Clear();
                categoryList.Reset();
                textSearch.Text = "";
                searchCondition = "";
                lbNoDrug.Visibility = Visibility.Collapsed;
                if (StoreDmn.Instance.ID > 0)
                {
                    string status = "";

                    if (StoreDmn.Instance.serviceStatus == 0)
                    {
                        status = "(不在线)";
                    }
                    // Type 0 is checked last, so its label wins when both conditions hold.
                    if (StoreDmn.Instance.type == 0)
                    {
                        status = "(虚拟药店)";
                    }

                    StoreName.Content = status + StoreDmn.Instance.storeName;
                }
                else
                {
                    StoreName.Content = "(虚拟药店)样例药店";
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Up and Down move the highlighted suggestion. Return picks it when the suggestion list is
        /// open (Height &gt; 0, set by ShowCommonNames) and otherwise runs a plain search.
        /// </summary>
        private void TextSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                nameAssciations.ReadyToSelect++;
            }
            else if (e.Key == Key.Up)
            {
                nameAssciations.ReadyToSelect--;
            }
            else if (e.Key == Key.Return)
            {
                if (nameAssciations.Height > 0)
                {
                    nameAssciations.SelectReadyToSelect();
                }
                else
                {
                    // Called with null sender and arguments, which BtnSearch_Click does not read.
                    this.BtnSearch_Click(null, null);
                }
            }
        }

        /// <summary>
        /// Empty text cancels any pending lookup and closes the suggestion list. Text equal to
        /// currentText is ignored, which stops the text set by a suggestion pick from starting a
        /// lookup. Example: typing three letters 100 ms apart cancels the first two lookups, so
        /// only the last runs, 300 ms after the last key.
        /// </summary>
        private void TextSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            string key = this.textSearch.Text;

            if (string.IsNullOrEmpty(key))
            {
                if (cts != null)
                {
                    if (cts.Token.CanBeCanceled) cts.Cancel();
                }

                currentText = key;

                ShowCommonNames(null, "");

                return;
            }

            if (!string.IsNullOrEmpty(currentText) && key == currentText)
            {
                return;
            }

            if (cts != null)
            {
                if (cts.Token.CanBeCanceled) cts.Cancel();
            }

            currentText = key;

            cts = new CancellationTokenSource();

            var task = new Task(() =>
            {
                try
                {
                    CancellationToken token = cts.Token;

                    Thread.Sleep(delay);

                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // Checked on the UI thread after the wait, so a keystroke that cancelled
                        // this source during the sleep stops the request.
                        if (token.IsCancellationRequested)
                        {
                            return;
                        }

                        this.business.GetMatchedDrugCommonNames(key, limit, this);
                    }));
                }
                catch (Exception ex)
                {
                    // Errors in the task go to the console, not to the UI log.
                    Console.WriteLine(ex.ToString());
                }
            }, cts.Token);

            task.Start();
        }

        /// <summary>
        /// Null is treated as no names. Each row takes 32 units, so 5 names give a height of 160
        /// and none gives 0, which TextSearch_KeyDown reads as a closed list.
        /// </summary>
        public void ShowCommonNames(List<string> names, string keyword)
        {
            try
            {
                if (names == null) names = new List<string>();
                this.nameAssciations.Height = names.Count * 32;
                this.nameAssciations.ShowItems(names);
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Sets currentText first so the text change below starts no lookup. On the dispatcher it
        /// then closes the list, puts the name in the box with the caret at its end, and searches
        /// for it.
        /// </summary>
        private void NameAssciations_ItemSelectedEvent(string name)
        {
            try
            {
                currentText = name;

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.nameAssciations.Height = 0;
                    this.textSearch.Text = name;

                    this.textSearch.Focus();

                    this.textSearch.SelectionStart = this.textSearch.Text.Length;

                    this.BtnSearch_Click(null, null);
                }));
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
    }
}
