/*
 * Runs the paged drug search behind the search view and keeps each row's check state in step with
 * the drug selection elsewhere. Search text, new-task, check, uncheck and clear events arrive
 * through Messenger tokens. In insurance business, a count request runs first and then the page
 * request. Otherwise the page request runs directly, and the first returned row carries the total
 * count. Changing CurrentPage fetches that page for the remembered search text. Each result is
 * mapped to DrugItem rows, with check states restored from DrugInfoDmn.Instance.SelectedDrugs, and
 * page one also sets TotalPage and the "found N" prompt.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RALTEVEX.ChatUI.ViewModels
{
    /// <summary>
    /// 搜索药品视图模型
    /// </summary>
    public class SearchDrugViewModel : ViewModelBase
    {
        /// <summary>
        /// Number of rows per page; it is sent as the page size in both search requests and used to
        /// work out TotalPage.
        /// </summary>
        public int pageSize = 9;

        private int currentPage;
        /// <summary>
        /// 当前页
        /// </summary>
        public int CurrentPage
        {
            get { return currentPage; }
            set
            {
                Set(() => CurrentPage, ref currentPage, value);
                // Page zero or a missing search text means there is nothing to fetch. Any other
                // value starts a fetch even when it equals the current page, because the return of
                // Set is ignored.
                if (currentPage == 0 || string.IsNullOrEmpty(searchDrugsStr)) return;
                GetPageDrug(currentPage, searchDrugsStr);
            }
        }

        private int totalPage;
        /// <summary>
        /// 总页数
        /// </summary>
        public int TotalPage
        {
            get { return totalPage; }
            set { totalPage = value; RaisePropertyChanged(() => TotalPage); }
        }

        /// <summary>
        /// Last search text, reused by CurrentPage changes and the duplicate-filter rerun; a new
        /// task resets it to empty.
        /// </summary>
        string searchDrugsStr;

        private List<DrugItem> currentDrugs;
        public List<DrugItem> CurrentDrugs
        {
            // A null list is replaced by a fresh empty one on read, so setting null elsewhere acts
            // as "clear".
            get { return currentDrugs = currentDrugs ?? new List<DrugItem>(); }
            set { Set(() => CurrentDrugs, ref currentDrugs, value); }
        }

        private ObservableCollection<string> spec;
        /// <summary>
        /// 药品规格
        /// </summary>
        public ObservableCollection<string> Spec
        {
            get { return spec = spec ?? new ObservableCollection<string>(); }
            set { Set(() => Spec, ref spec, value); }
        }

        private bool isRemoveDuplicates;
        /// <summary>
        /// 是否过滤掉重复的药
        /// </summary>
        public bool IsRemoveDuplicates
        {
            get { return isRemoveDuplicates; }
            set { isRemoveDuplicates = value; RaisePropertyChanged(() => IsRemoveDuplicates); }
        }

        private bool isShowRemoveDuplicates = true;
        /// <summary>
        /// 是否过滤掉重复的药界面
        /// </summary>
        public bool IsShowRemoveDuplicates
        {
            get { return isShowRemoveDuplicates; }
            set { isShowRemoveDuplicates = value; RaisePropertyChanged(() => IsShowRemoveDuplicates); }
        }

        public RelayCommand SearchFilteredDrugCommand { get; private set; }

        public SearchDrugViewModel()
        {
            // 接受医药选择发送的消息
            Messenger.Default.Register<DrugItem>(this, "DrugChecked", OnDrugSelected);

            Messenger.Default.Register<DrugItem>(this, "DrugUnchecked", OnDrugUnselected);

            // 医药查询消息接受处理
            Messenger.Default.Register<string>(this, "SearchDrugChecked", SearchDrugByStr);

            // 监听到删除选择的药品列表
            Messenger.Default.Register<string>("", "SelectedDrugClear", OnDrugClear);

            // 监听当前任务开始
            Messenger.Default.Register<BusinessInfoDmn>(this, "NewTask", busiData =>
            {
                // Resets the pager, list, remembered text and duplicate filter for the new task.
                // The extra CurrentDrugs notification is posted to the UI thread through
                // DispatcherHelper.
                TotalPage = 0;
                CurrentDrugs = null; 
                DispatcherHelper.CheckBeginInvokeOnUI(() => { RaisePropertyChanged(() => CurrentDrugs); });
                searchDrugsStr = "";
                IsRemoveDuplicates = false;
            });

            SearchFilteredDrugCommand = new RelayCommand(SearchFilteredDrug);
        }

        public void OnDrugSelected(DrugItem selectedDrug)
        {
            SetDrugCheckStatus(selectedDrug);
        }

        public void OnDrugUnselected(DrugItem selectedDrug)
        {
            SetDrugCheckStatus(selectedDrug);
        }

        /// <summary>
        /// Check and uncheck both come here, since the incoming item carries its own IsSelected
        /// value. A row matches only when Id, chainSelld and storeSelld are all equal.
        /// </summary>
        public void SetDrugCheckStatus(DrugItem selectedDrug)
        {
            if (selectedDrug == null)
            {
                return;
            }
            foreach (var item in CurrentDrugs)
            {
                if (item.Id == selectedDrug.Id && item.chainSelld == selectedDrug.chainSelld && item.storeSelld == selectedDrug.storeSelld)
                {
                    item.IsSelected = selectedDrug.IsSelected;
                }
            }
        }

        public void OnDrugClear(string str)
        {
            // Unchecks every row on the current page; the rows are otherwise left as they are.
            foreach (var drugItem in CurrentDrugs)
            {
                drugItem.IsSelected = false;
            }
        }


        public void SearchDrugByStr(string searchStr)
        {
            // Spec is emptied even when the search text is null or empty and no search follows.
            Spec.Clear();
            if (string.IsNullOrEmpty(searchStr)) return;
            IsShowRemoveDuplicates = !BusinessDmn.Instance.IsMInsuranceBusiness;
            // A different search text turns the duplicate filter off. The same text keeps the
            // current flag, which is how SearchFilteredDrug reruns a search with the filter
            // applied.
            if (!searchStr.Equals(searchDrugsStr))
            {
                searchDrugsStr = searchStr;
                IsRemoveDuplicates = false;
            }
            // Insurance business first asks for the total count and then loads page one. Other
            // business loads page one straight away, and the total comes back with the rows.
            if (BusinessDmn.Instance.IsMInsuranceBusiness)
                MISearchDrugCount(searchDrugsStr);
            else GetPageDrug(1, searchDrugsStr);
        }

        public void GetPageDrug(int pageIndex, string searchStr)
        {
            // An empty prompt text is sent before the request, so the view's prompt is blanked
            // while the page loads.
            Messenger.Default.Send("", "ShowSearchDrugPrompt");
            CurrentDrugs.Clear();
            CurrentDrugs = null;
            if (BusinessDmn.Instance.IsMInsuranceBusiness)
                MISearchDrugs(pageIndex, searchStr);
            else CommonSearchDrugs(pageIndex, searchStr);
        }

        /// <summary>
        /// 普通渠道搜索药品
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="searchStr"></param>
        private void CommonSearchDrugs(int pageIndex, string searchStr)
        {
            var req = new GetDrugsRequest();
            req.searchText = searchStr;
            req.page = pageIndex;
            req.countPerPage = pageSize;
            req.cateId = 0;
            req.click = 0;
            // Only this channel sends the duplicate-grouping flag; the insurance requests carry no
            // such field.
            req.IsGroupByNS = IsRemoveDuplicates;
            BusinessWrapper.AsyncExecute("GetDrugs", req, (rsp, result, error) =>
            {
                if (result)
                {
                    var data = (rsp as SimpleRespone)?.data as DrugInfo[];
                    if (data != null && data.Length > 0)
                    {
                        // 药品数据
                        var drugList = data.ToList();
                        // Each row carries the overall hit count in num, so the first row gives
                        // the total used for paging.
                        int totalRow = data[0].num;
                        SetPageInfo(pageIndex, searchStr, totalRow);
                        SetCurrentDrugs(drugList);
                        return;
                    }
                }
                else SetGetDrugError(error);
                // Reached both on a failed call and on a successful call with no rows, so the list
                // is emptied in either case.
                SetDrugDataZero(pageIndex, searchStr);
            });
        }

        /// <summary>
        /// 查询医保药品总数
        /// </summary>
        /// <param name="searchStr"></param>
        private void MISearchDrugCount(string searchStr)
        {
            SearchInsurDrugCountReq req = new SearchInsurDrugCountReq()
            {
                text = searchStr,
                storeId = StoreDmn.Instance.ID
            };
            SimpleRequest simpleReq = new SimpleRequest() { data = req };
            BusinessWrapper.AsyncExecute("SearchInsuranceDrugCount", simpleReq, (rsp, result, error) =>
            {
                if (result)
                {
                    // The response data holds the total number of matching insurance drugs.
                    int totalRow = (int)(rsp as SimpleRespone)?.data;
                    if (totalRow > 0)
                    {
                        SetPageInfo(1, searchStr, totalRow);
                        // Page one is fetched only after the count has set TotalPage; the later
                        // MISearchDrugs call does not change TotalPage.
                        MISearchDrugs(1, searchStr);
                        return;
                    }
                }
                else SetGetDrugError(error);
                SetDrugDataZero(1, searchStr);
            });
        }

        /// <summary>
        /// 查询医保药品
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="searchStr"></param>
        private void MISearchDrugs(int pageIndex, string searchStr)
        {
            SearchInsurDrugsReq req = new SearchInsurDrugsReq()
            {
                text = searchStr,
                page = pageIndex,
                size = pageSize,
                storeId = StoreDmn.Instance.ID
            };
            SimpleRequest simpleReq = new SimpleRequest() { data = req };
            BusinessWrapper.AsyncExecute("SearchInsuranceDrugList", simpleReq, (rsp, result, error) =>
            {
                if (result)
                {
                    var data = (rsp as SimpleRespone)?.data as List<DBDrugInfo>;
                    if (data != null && data.Count > 0)
                    {
                        List<DrugInfo> drugInfoList = new List<DrugInfo>();
                        // DB数据转换成客户端数据
                        MapHelper.MapDbDrugsToDrugInfos(drugInfoList, data);
                        SetCurrentDrugs(drugInfoList);
                        return;
                    }
                }
                else SetGetDrugError(error);
                SetDrugDataZero(pageIndex, searchStr);
            });
        }

        private void SetDrugDataZero(int pageIndex, string searchStr)
        {
            CurrentDrugs = null;
            // Only a first-page miss resets TotalPage and reports zero hits; a miss on a later
            // page leaves the pager as it is.
            if (pageIndex == 1)
            {
                TotalPage = 0;
                Messenger.Default.Send($"共检索到 0 个“{searchStr}”", "ShowSearchDrugPrompt");
            }
        }

        private static void SetGetDrugError(Exception error)
        {
            var message = "获取药品失败，";
            // The exception text is appended when there is one, for example "获取药品失败，" followed by
            // error.Message. The same text goes to the error display and the log.
            if (error != null) message += error.Message;
            Messenger.Default.Send(message, "ShowError");
            PelveNo.Instance.WriteLog(
                $"SearchDrugViewModel.cs  GetDrugs failure, error={message}",
                PelveNoTypeEnum.None);
        }

        private void SetPageInfo(int pageIndex, string searchStr, int iNum)
        {
            // 共几页
            var pageNum = iNum / pageSize;
            if (iNum % pageSize != 0) pageNum += 1;
            if (pageIndex == 1)
            {
                // Setting 0 first means bindings receive a change to 0 before the new count, even
                // when the count stays the same.
                TotalPage = 0;
                TotalPage = pageNum;
                Messenger.Default.Send($"共检索到 {iNum}个“{searchStr}”", "ShowSearchDrugPrompt");
            }
        }

        private void SetCurrentDrugs(List<DrugInfo> dbDrugList)
        {
            //set data src
            var drugItemList = new List<DrugItem>();
            foreach (var dbDrug in dbDrugList)
            {
                DrugItem drugItem = new DrugItem();
                MapHelper.MapDrugInfoToDrugItem(dbDrug, drugItem);
                // Restores the checked state from the shared selection list, so drugs chosen on
                // another page or search stay checked here.
                foreach (var selectDrug in DrugInfoDmn.Instance.SelectedDrugs)
                {
                    if (selectDrug.Id == drugItem.Id && selectDrug.chainSelld == drugItem.chainSelld &&
                        selectDrug.storeSelld == drugItem.storeSelld)
                    {
                        drugItem.IsSelected = selectDrug.IsSelected;
                    }
                }

                drugItemList.Add(drugItem);
            }
            CurrentDrugs = drugItemList;

            // The finished list is handed to
            // ShanDongMedicalInsuranceHelper.CheckMedicalInsuranceDrug after the rows have been
            // assigned.
            ShanDongMedicalInsuranceHelper.CheckMedicalInsuranceDrug(CurrentDrugs);
        }

        private void SearchFilteredDrug()
        {
            // Reruns the search with the remembered text, so the current IsRemoveDuplicates value
            // is applied from page one.
            SearchDrugByStr(searchDrugsStr);
        }
    }
}
