/*
 * A search panel where the user picks a drug by category, by keyword, or by autocomplete
 * suggestion. Each query goes through the shared business singleton with this control passed as
 * the target, then shows the loading ring and hides the drug list until ShowDrugs displays a
 * result page. The last category id, click level and keyword are kept in fields, so a page change
 * repeats the same query with only the page number changed. Typing starts a delayed name lookup
 * that a newer keystroke cancels. ShowCommonNames drops any reply whose keyword no longer equals
 * the current text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;
using Common.Tools;

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// 由药师选定自己应当销售的药品，点击药品树的根开始，依次分类，下一级药品，最终药品。
    /// 选定后，由上级页面的代码来做销售业务操作。
    /// </summary>
    public partial class DrugCheckControl : UserControl
    {
        /// <summary>
        /// A public delegate field, not an event. OnDrugSelected forwards drug picks through it
        /// with this control as the sender.
        /// </summary>
        public EventHandler<DrugSelectArgs> ItemSelectedEvent;

        /// <summary>
        /// Expose the child category list and drug list to the host.
        /// </summary>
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

        private string searchCondition;
        /// <summary>
        /// Passed as the level argument of GetChainDrugs: 1 for a top-level category, 2 for a
        /// sub-category, 0 for a keyword search.
        /// </summary>
        private int currentClick = 0;
        CancellationTokenSource cts;     //超时联想取消标志
        private BusinessModule.Business business = BusinessModule.Business.GetInstance();
        /// <summary>
        /// Values of 0 or more query GetChainDrugs, and -999 queries GetCommonHerbs. Every query
        /// path reads this field.
        /// </summary>
        private long currentCateId = -1;
        private int delay = 200;         //用户两次输入超过200ms，才执行一次联想查询操作
        private int limit = 20;         //关键词联想每次返回的数量
        private string currentText;      //当前输入的关键词

        public DrugCheckControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handlers attached here are removed in UserControl_Unloaded, so each load and unload
        /// cycle keeps exactly one subscription per event.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            categoryList.ItemSelectedEvent += OnCategorySelected;
            drugList.ItemSelectedEvent += OnDrugSelected;
            drugList.ChangePageEvent += OnPageChanged;
            if (RALTEVEX.Domain.Business.StoreDmn.Instance.ID > 0)   //入口参数指定了药店
            {
                this.StoreName.Content = "药店：" + RALTEVEX.Domain.Business.StoreDmn.Instance.storeName;
            }
            nameAssciations.ItemSelectedEvent += NameAssciations_ItemSelectedEvent; ;
        }

        /// <summary>
        /// The keyword is cleared so that paging after a category pick does not reuse an earlier
        /// search term. DrugCategoryItem always sends parentId 0, which gives currentClick 1.
        /// </summary>
        public void OnCategorySelected(object sender, CategorySelectArgs args)
        {
            this.currentCateId = args.cateId;
            if (args.parentId == 0)
                this.currentClick = 1;
            else
                this.currentClick = 2;
            searchCondition = "";
            
            if (args.cateId >= 0)
            {
                business.GetChainDrugs(args.cateId, "", 1, this.DrugList.CountPerPage, currentClick, true, null, this);
            }
            else if (args.cateId == -999)
            {
                business.GetCommonHerbs(1, this.DrugList.CountPerPage, true, null, this);
            }
            this.loadRing.IsActive = true;
            this.DrugList.Visibility = Visibility.Hidden;
        }

        public void OnDrugSelected(object sender,  DrugSelectArgs args)
        {

            if (ItemSelectedEvent != null)
            {
                ItemSelectedEvent(this, args);
            }
        }

        /// <summary>
        /// Repeats the last query at the requested page, using the stored category, keyword and
        /// level. Exceptions are swallowed, which leaves the list as it was.
        /// </summary>
        public void OnPageChanged(object sender, PageItemSelectArgs args)
        {
            try
            {
                if (this.currentCateId >= 0)
                {
                    business.GetChainDrugs(currentCateId, searchCondition, args.page, this.DrugList.CountPerPage, currentClick, true,null, this);
                }
                else if (this.currentCateId == -999)
                {
                    business.GetCommonHerbs(args.page, this.DrugList.CountPerPage, true, null, this);
                }
                this.loadRing.IsActive = true;
                this.DrugList.Visibility = Visibility.Hidden;
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// The suggestion popup is hidden even when the keyword is empty. Setting currentCateId to
        /// 0 makes later page changes take the GetChainDrugs branch with this keyword.
        /// </summary>
        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            nameAssciations.Height = 0;
            searchCondition = this.textSearch.Text.Trim();
            if (searchCondition.Length == 0)
                return;
            this.currentCateId = 0;
            this.currentClick = 0;
            business.GetChainDrugs(currentCateId, searchCondition, 1, this.DrugList.CountPerPage, 0, true, null, this);
            this.loadRing.IsActive = true;
            this.DrugList.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// The virtual-store label is assigned after the offline one, so a store with serviceStatus
        /// 0 and type 0 shows "(虚拟药店)".
        /// </summary>
        public void ShowNearByStore(RALTEVEX.Domain.WebService.Store store)
        {
            if (store == null)
                return;
            string online = "";
            if (store.serviceStatus == 0)
                online = "(不在线)";
            if (store.type == 0)
                online = "(虚拟药店)";
            this.StoreName.Content = "药店：" + online + store.cnName;
            Reset();
        }

        /// <summary>
        /// Reverses the loading state set by each query: the list becomes visible, receives focus
        /// for arrow-key paging, and the ring stops.
        /// </summary>
        public void ShowDrugs(RALTEVEX.Domain.Common.DrugInfo[] drugs)
        {
            this.DrugList.Visibility = Visibility.Visible;
            this.DrugList.ShowDrugs(drugs);
            this.DrugList.ShowBars(drugs);
            this.DrugList.Focus();
            this.loadRing.IsActive = false;
        }

        public void Reset()
        {
            drugList.Clear();
            categoryList.Reset();
            textSearch.Text = "";
            searchCondition = "";
            if (RALTEVEX.Domain.Business.StoreDmn.Instance.ID > 0)   //入口参数指定了药店
            {
                string online = "";
                if (RALTEVEX.Domain.Business.StoreDmn.Instance.serviceStatus == 0)
                    online = "(不在线)";
                if (RALTEVEX.Domain.Business.StoreDmn.Instance.type == 0)
                    online = "(虚拟药店)";
                this.StoreName.Content = "药店：" + online + RALTEVEX.Domain.Business.StoreDmn.Instance.storeName;
            }
            else
                this.StoreName.Content = "药店：(虚拟药店)示例药店";
        }

        /// <summary>
        /// Arrow keys change pages only while the search box is not focused, so they still move the
        /// caret inside the text.
        /// </summary>
        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            if (textSearch.IsFocused == true)
                return;
            if (e.Key == Key.Left)
            {
                drugList.PrevPage();
            }
            else if (e.Key == Key.Right)
            {
                drugList.NextPage();
            }
        }

        /// <summary>
        /// Up and Down move the highlighted suggestion. Return picks the highlighted suggestion
        /// while the popup is open (height above 0); otherwise it runs a keyword search.
        /// </summary>
        private void TextSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key ==Key.Down)
            {
                nameAssciations.ReadyToSelect++;
            }
            else if(e.Key == Key.Up)
            {
                nameAssciations.ReadyToSelect--;
            }
            else if(e.Key == Key.Return)
            {
                if (nameAssciations.Height > 0)
                {
                    nameAssciations.SelectReadyToSelect();
                }else
                    BtnSearch_Click(null, null);
            }
        }

        /// <summary>
        /// Clearing the box cancels any pending lookup. It then calls ShowCommonNames with an empty
        /// keyword, which matches the empty currentText, so the popup shrinks to height 0.
        /// </summary>
        private void TextSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            string text = textSearch.Text;
            if (string.IsNullOrEmpty(text))
            {
                if (cts != null)
                {
                    if (cts.Token.CanBeCanceled)
                        cts.Cancel();
                }
                currentText = text;
                ShowCommonNames(null, "");
                return;
            }

            // Each changed text cancels the previous pending lookup and starts a task. The task
            // sleeps for delay ms, then on the UI thread calls GetMatchedDrugCommonNames only if
            // its token was not cancelled in the meantime. Typing "a", "ab" and "abc" within 200
            // ms leaves only the "abc" lookup.
            if (string.IsNullOrEmpty(currentText) || text !=currentText)
            {
                if (cts != null)
                {
                    if (cts.Token.CanBeCanceled)
                        cts.Cancel();
                }

                currentText = text;
                cts = new CancellationTokenSource();
                Task task = new Task(() =>
                {
                    try
                    {
                        var cancel = cts.Token;     //是否超时取消
                        System.Threading.Thread.Sleep(delay);   //每次键入后都延时delay再操作，以缓解频率过高
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (!cancel.IsCancellationRequested)
                                business.GetMatchedDrugCommonNames(text, limit, this);
                        }));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                    }
                }, cts.Token);
                task.Start();
            }
        }

        /// <summary>
        /// Each suggestion row is given 32 px, so 5 names make the popup 160 px tall and a null
        /// list hides it. A reply for an older keyword is ignored.
        /// </summary>
        public void ShowCommonNames(List<string> names, string keyword)
        {
            try
            {
                if (keyword != this.currentText)
                    return;
                if (names == null)
                    names = new List<string>();
                nameAssciations.Height = 32 * names.Count;
                nameAssciations.ShowItems(names);
            }
            catch (Exception e)
            {
                UILog.GetLog().WriteLog(e.ToString());
            }
        }

        /// <summary>
        /// currentText is set before the text box changes. The TextChanged raised by setting
        /// textSearch.Text then sees matching text and starts no new lookup. The UI work is queued
        /// with BeginInvoke, and the caret is moved to the end before the search runs.
        /// </summary>
        private void NameAssciations_ItemSelectedEvent(string name)
        {
            try
            {
                currentText = name;
                this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.nameAssciations.Height = 0;
                        textSearch.Text = name;
                        textSearch.Focus();
                        textSearch.SelectionStart = textSearch.Text.Length;
                        BtnSearch_Click(null, null);
                    }));
            }
            catch (Exception e)
            {
                UILog.GetLog().WriteLog(e.ToString());
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            categoryList.ItemSelectedEvent -= OnCategorySelected;
            drugList.ItemSelectedEvent -= OnDrugSelected;
            drugList.ChangePageEvent -= OnPageChanged;
            nameAssciations.ItemSelectedEvent -= NameAssciations_ItemSelectedEvent;
        }
    }
}
