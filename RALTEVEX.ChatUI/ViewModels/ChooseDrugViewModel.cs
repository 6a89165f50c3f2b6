/*
 * Backs a drug-picking panel: it loads a category list, then fetches one page of drugs at a time
 * for the chosen category and exposes the page and page count for binding. Requests go through
 * BusinessWrapper.AsyncExecute. Each callback turns DrugInfo results into DrugItem objects and
 * copies selection state from DrugInfoDmn.Instance.SelectedDrugs. On failure it sends a message on
 * the "ShowError" channel and logs it. A synthetic category pair is placed first in the list, and
 * picking its child routes paging to the "DBGetCommonHerb" command instead of "GetDrugs".
 * Messenger channels drive category choice, check and uncheck, clearing, and reset on a new task.
 */
using RALTEVEX.ChatUI.Models;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Business = RALTEVEX.Busi.Manager;

namespace RALTEVEX.ChatUI.ViewModels
{
    public class ChooseDrugViewModel : ViewModelBase
    {
        /// <summary>
        /// Id of the synthetic child category. The CurrentPage setter and GetDrugs(CategoryInfo,
        /// int) compare the current category against it to choose the "DBGetCommonHerb" command.
        /// </summary>
        private const long GeneralCategoryId = -999L;
        /// <summary>
        /// Id of the synthetic parent node, which is also used as the parent id of the synthetic
        /// child, so the child is nested under it.
        /// </summary>
        private const long GeneralCategoryParentId = -998L;
        private const string GeneralCategoryName = "常见中成药";

        private int currentPage;
        /// <summary>
        /// Set only in OnCateSelected. The CurrentPage setter reads its cateId to decide which
        /// command pages the data.
        /// </summary>
        private CategoryInfo currentCate;
        private int totalPage;
        private List<CategoryInfo> cateGorys;
        private List<DrugItem> currentDrugs;
        private bool isChooseControlVisible;

        public int CurrentPage
        {
            get { return this.currentPage; }
            // Assigning a different page both raises the change and fires a new request. Code that
            // must not trigger a fetch sets the field through Set instead, as OnCateSelected does.
            set
            {
                if (this.currentPage != value)
                {
                    this.Set(() => CurrentPage, ref currentPage, value);

                    if (currentCate.cateId == GeneralCategoryId)
                    {
                        // Positional request data: page number, page size, a false flag and the
                        // nearest store. The same layout is built in GetDrugs(CategoryInfo, int).
                        var req = new SimpleRequest { data = new object[] { this.currentPage, this.pageSize, false, StoreDmn.Instance.ToNearStore() } };
                        this.GetCommonDrugs(req, "DBGetCommonHerb", this.currentPage);
                    }
                    else
                    {
                        var req = new GetDrugsRequest
                        {
                            cateId = this.currentCate.cateId,
                            page = this.currentPage,
                            countPerPage = this.pageSize,
                            click = (int)OrderType.ASK,
                        };
                        // 加载常用药品数据
                        this.GetCommonDrugs(req, "GetDrugs", this.currentPage);
                    }
                }
            }
        }

        //每页显示药品数
        public int pageSize = 15;

        public int TotalPage
        {
            get { return this.totalPage; }
            // Only refreshed by responses for page 1, so later pages keep the count computed from
            // the first page.
            set { this.Set(() => TotalPage, ref totalPage, value); }
        }

        public List<CategoryInfo> CateGorys
        {
            get { return this.cateGorys; }
            set { this.Set(() => CateGorys, ref cateGorys, value); }
        }

        public List<DrugItem> CurrentDrugs
        {
            get
            {
                // Lazily creates an empty list, so the getter never returns null even after
                // CurrentDrugs is set to null. SetDrugCheckStatus and OnDrugClear iterate it
                // without a null check.
                if (this.currentDrugs == null)
                {
                    this.currentDrugs = new List<DrugItem>();
                }
                return this.currentDrugs;
            }
            set { this.Set(() => CurrentDrugs, ref currentDrugs, value); }
        }


        public bool IsChooseControlVisible
        {
            get { return isChooseControlVisible; }
            set
            {
                this.Set(() => IsChooseControlVisible, ref isChooseControlVisible, value);
            }
        }

        public RelayCommand LoadCommand { get; private set; }

        public ChooseDrugViewModel()
        {
            //用于选中药品分类
            Messenger.Default.Register<CategoryInfo>(this, "CategorySelected", OnCateSelected);
            //用于选中药品
            Messenger.Default.Register<DrugItem>(this, "DrugChecked", OnDrugSelected);
            //用于取消选中药品
            Messenger.Default.Register<DrugItem>(this, "DrugUnchecked", OnDrugUnselected);
            // 清除选中状态
            Messenger.Default.Register<String>("", "SelectedDrugClear", OnDrugClear);

         
            //接收创建新会话的消息
            Messenger.Default.Register<BusinessInfoDmn>(this, "NewTask", busiData =>
            {
                // Marshals the reset onto the UI thread, since the message may arrive on another
                // thread. Setting null leaves the getter to hand out a fresh empty list.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    CurrentDrugs = null;
                    TotalPage = 0;
                });
            });
            // A false value is ignored. A true value loads categories, which GetCateGorys skips
            // when they are already present.
            Messenger.Default.Register<bool>(this, "IsChooseDrugChecked", this.ChooseDrugShowControl);
            LoadCommand = new RelayCommand(OnLoad);
        }

        private void ChooseDrugShowControl(bool isChooseVisible)
        {
            if (isChooseVisible)
            {
                this.GetCateGorys();
            }
        }


        /// <summary>
        /// 分类选中的时候请求药品
        /// </summary>
        /// <param name="cate"></param>
        public void OnCateSelected(CategoryInfo cate)
        {
            this.currentCate = cate;
            // Writes the field through Set rather than the property, so the setter's own fetch is
            // bypassed and only the GetDrugs call below issues a request.
            this.Set(() => CurrentPage, ref currentPage, 1);
            this.GetDrugs(cate, 1);
        }

        /// <summary>
        /// 加载药品
        /// </summary>
        /// <param name="categoryInfo"></param>
        private void GetDrugs(CategoryInfo categoryInfo, int pageNumber)
        {
            // Same branching as the CurrentPage setter. The synthetic category goes to
            // "DBGetCommonHerb", and any other category gets a GetDrugsRequest. Both use
            // GetCommonDrugs for the response.
            if (categoryInfo.cateId == GeneralCategoryId)
            {
                var req = new SimpleRequest { data = new object[] { pageNumber, this.pageSize, false, StoreDmn.Instance.ToNearStore() } };

                this.GetCommonDrugs(req, "DBGetCommonHerb", pageNumber);
            }
            else
            {
                // 加载分类药品数据
                var req = new GetDrugsRequest
                {
                    cateId = categoryInfo.cateId,
                    page = pageNumber,
                    countPerPage = this.pageSize,
                    click = (int)OrderType.ASK,
                };

                this.GetCommonDrugs(req, "GetDrugs", pageNumber);
            }
        }

        public void GetDrugs(GetDrugsRequest req)
        {
            // Always sends the "GetDrugs" command. Unlike GetCommonDrugs, it copies fields by hand
            // and skips the medical insurance check.
            Action<ICommandRespone, bool, Exception> callback = (rsp, result, error) =>
            {
                if (result)
                {
                    List<DrugItem> data = new List<DrugItem>();
                    var items = (rsp as SimpleRespone)?.data as DrugInfo[];
                    if (items != null && items.Length > 0)
                    {
                        // The num of the first item is treated as the total count, and pages are
                        // rounded up. For example, num 31 with pageSize 15 gives 31/15 = 2,
                        // remainder 1, so 3 pages. Num 30 gives exactly 2.
                        int tmpTotalPage = items[0].num / pageSize;

                        if (items[0].num % pageSize != 0)
                            tmpTotalPage++;

                        // Only a page-1 response sets the total, so paging through later pages
                        // does not change it.
                        if (req.page == 1)
                            this.TotalPage = tmpTotalPage;

                        foreach (var item in items)
                        {
                            var drug = new DrugItem();

                            drug.Id = item.drugid;
                            drug.chainSelld = item.chainsellid;
                            drug.storeSelld = item.storesellid;

                            drug.CompanyName = item.companyName;
                            drug.Name = item.commonName;
                            drug.Specification = item.spec;
                            drug.Price = item.price;
                            drug.IsAdvance = item.isAdvance == 1;
                            drug.Otc = item.otc;

                            drug.DrugType = item.drugType;
                            drug.Dosage = item.dosage;
                            drug.compositionList = item.compositionList;
                            drug.notice = item.notice;
                            
                            // Restores check state across page loads. A drug matches a selected
                            // drug only when Id, chainSelld and storeSelld all match. The last
                            // match wins.
                            foreach (var selectedDrug in DrugInfoDmn.Instance.SelectedDrugs)
                            {
                                if (drug.Id == selectedDrug.Id && drug.chainSelld == selectedDrug.chainSelld && drug.storeSelld == selectedDrug.storeSelld)
                                {
                                    drug.IsSelected = selectedDrug.IsSelected;
                                }
                            }
                            data.Add(drug);
                        }

                        this.CurrentDrugs = data;
                        // Returning here skips the reset below. That reset therefore runs both for
                        // a failed call and for a successful one that returned no items.
                        return;
                    }
                }
                else
                {
                    var errMsg = "获取药品失败，";
                    if (error != null)
                        errMsg += error.Message;

                    Messenger.Default.Send<String>(errMsg, "ShowError");

                    PelveNo.Instance.WriteLog(String.Format("ChooseDrugViewModel.cs  GetDrugs failure, error={0}", errMsg), PelveNoTypeEnum.None);
                }

                // Clears the list; the getter then yields an empty one. The page count is zeroed
                // only when page 1 came back empty or failed.
                this.CurrentDrugs = null;
                if (req.page == 1)
                    this.TotalPage = 0;
            };

            Business.BusinessWrapper.AsyncExecute("GetDrugs", req, callback);
        }

        /// <summary>
        /// Shared by category selection and paging. The command name picks the source, and
        /// pageIndex decides whether the total page count is updated, following the same rounding
        /// as GetDrugs.
        /// </summary>
        public void GetCommonDrugs(ICommandRequest req, string cmdName, int pageIndex)
        {
            Action<ICommandRespone, bool, Exception> callback = (rsp, result, error) =>
            {
                if (result)
                {
                    var simpleRsp = rsp as SimpleRespone;
                    var items = simpleRsp?.data as DrugInfo[];
                    if (items != null && items.Length > 0)
                    {
                        List<DrugItem> data = new List<DrugItem>();
                        int tmpTotalPage = items[0].num / pageSize;

                        if (items[0].num % pageSize != 0)
                            tmpTotalPage++;

                        if (pageIndex == 1)
                            this.TotalPage = tmpTotalPage;

                        foreach (var item in items)
                        {
                            var drug = new DrugItem();
                            // Field copying is delegated to MapHelper.MapDrugInfoToDrugItem, then
                            // selection is restored by the same three-field match as in GetDrugs.
                            MapHelper.MapDrugInfoToDrugItem(item, drug);
                            foreach (var selectedDrug in DrugInfoDmn.Instance.SelectedDrugs)
                            {
                                if (drug.Id == selectedDrug.Id && drug.chainSelld == selectedDrug.chainSelld && drug.storeSelld == selectedDrug.storeSelld)
                                {
                                    drug.IsSelected = selectedDrug.IsSelected;
                                }
                            }
                            data.Add(drug);
                        }

                        // Assigned before the medical insurance check, so that check works on the
                        // list now exposed through CurrentDrugs.
                        this.CurrentDrugs = data;

                        //医保信息处理
                        ShanDongMedicalInsuranceHelper.CheckMedicalInsuranceDrug(CurrentDrugs);
                        return;
                    }
                }
                else
                {
                    var errMsg = "获取药品失败，";
                    if (error != null)
                        errMsg += error.Message;

                    Messenger.Default.Send<String>(errMsg, "ShowError");

                    PelveNo.Instance.WriteLog(String.Format("ChooseDrugViewModel.cs  GetDrugs failure, error={0}", errMsg), PelveNoTypeEnum.None);
                }

                // Reached on failure or on an empty result. Only a page-1 request resets TotalPage
                // to 0.
                this.CurrentDrugs = null;
                if (pageIndex == 1)
                    this.TotalPage = 0;
            };

            Business.BusinessWrapper.AsyncExecute(cmdName, req, callback);
        }

        /// <summary>
        /// 加载分类
        /// </summary>
        public void OnLoad()
        {
            this.GetCateGorys();
        }

        public void GetCateGorys()
        {
            try
            {
                // Fetches only when nothing is loaded. A failure leaves CateGorys unchanged, and a
                // response with no data stores an empty list, so a later call retries in both
                // cases.
                if (this.CateGorys == null || this.CateGorys.Count == 0)
                {
                    Action<ICommandRespone, bool, Exception> callback = (rsp, result, error) =>
                    {
                        if (result)
                        {
                            List<CategoryInfo> items = new List<CategoryInfo>();
                            var cateGorysRsp = (rsp as SimpleRespone)?.data as DrugCategoryInfo[];
                            if (cateGorysRsp != null)
                            {
                                // The synthetic parent gets parent id 0 and holds the synthetic
                                // child in its nodes, placed before all server categories.
                                var parent = new CategoryInfo(0, GeneralCategoryParentId, GeneralCategoryName);
                                parent.nodes.Add(new CategoryInfo(GeneralCategoryParentId, GeneralCategoryId, GeneralCategoryName));
                                items.Add(parent);
                                foreach (var data in cateGorysRsp)
                                {
                                    // Server categories are added as a flat list built from supid,
                                    // cateid and cnname. Any nesting is left to whatever reads the
                                    // parent ids.
                                    var cateGory = new CategoryInfo(data.supid, data.cateid, data.cnname);
                                    items.Add(cateGory);
                                }
                            }

                            this.CateGorys = items;
                            return;
                        }
                        else
                        {
                            var errMsg = "获取药品分类失败，";
                            if (error != null)
                                errMsg += error.Message;

                            Messenger.Default.Send<String>(errMsg, "ShowError");

                            PelveNo.Instance.WriteLog(String.Format("ChooseDrugViewModel.cs  GetCategorys failure, {0}", errMsg), PelveNoTypeEnum.None);
                        }
                    };

                    // The category command takes no request body, so null is passed, cast to pick
                    // the ICommandRequest overload.
                    Business.BusinessWrapper.AsyncExecute("GetCategorys", (ICommandRequest)null, callback);
                }

            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(ex, PelveNoTypeEnum.None);
            }
        }

        public void OnDrugSelected(DrugItem selectedDrug)
        {
            this.SetDrugCheckStatus(selectedDrug);
        }

        public void OnDrugUnselected(DrugItem selectedDrug)
        {
            this.SetDrugCheckStatus(selectedDrug);
        }

        /// <summary>
        /// Serves both check and uncheck. It copies the incoming IsSelected onto every item on the
        /// current page that matches by Id, chainSelld and storeSelld, and does nothing for null
        /// input.
        /// </summary>
        public void SetDrugCheckStatus(DrugItem selectedDrug)
        {
            if (selectedDrug == null)
            {
                return;
            }
            foreach (var item in this.CurrentDrugs)
            {
                if (item.Id == selectedDrug.Id && item.chainSelld == selectedDrug.chainSelld && item.storeSelld == selectedDrug.storeSelld)
                {
                    item.IsSelected = selectedDrug.IsSelected;
                }
            }
        }

        /// <summary>
        /// Unchecks only the drugs on the current page. The shared SelectedDrugs collection is not
        /// touched here.
        /// </summary>
        public void OnDrugClear(String str)
        {
            foreach (var item in this.CurrentDrugs)
            {
                item.IsSelected = false;
            }
        }
    }
}
