/*
 * Holds the list of drugs chosen for a recommendation and sends it on. AddDrug creates one
 * DrugItemSelected per distinct drug, or raises the quantity of one already listed, and subscribes
 * to its change and delete events. Every change goes through RefreshSummuryInfo. That method
 * recomputes the kind, count and price labels and rebuilds the composition set. It then either
 * asks Business for conflicts or re-applies the cached ones through ShowDrugConflicts. SetBusiId
 * sets the business id, type and store, and BtnRecommand_Click later uses busiType to choose
 * between the in-business, wait-to-end and busiType 3 send paths.
 */
using BusinessModule;
using BusinessModule.WebService;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// SelectDrugs.xaml 的交互逻辑
    /// </summary>
    public partial class SelectDrugs : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// When set, conflict text goes to this callback instead of a timed notice, and the
        /// recommend confirmation asks a short generic question instead of repeating the full text.
        /// </summary>
        public Action<string> DrugConflictAction;

        private List<PresTemplateVo> preses;

        /// <summary>
        /// -1 means no business id; in the busiType 3 path, a real id together with a positive
        /// status blocks sending.
        /// </summary>
        private Int64 busiId = -1;
        private Int64 initId = 0;

        private Int64 storeId = 0;
                
        private String tokenId = "";

        private String appKey = "";

        private String flegId = "";

        /// <summary>
        /// Holds the status reported through OnStatusChanged and stays -1 until the first report.
        /// </summary>
        private Int32 status = -1;

        /// <summary>
        /// Sorted, duplicate-free union of composition ids across all selected drugs, rebuilt on
        /// every summary refresh.
        /// </summary>
        private List<Int64> totalCompositions = new List<Int64>();

        /// <summary>
        /// Drugs that carry a composition list, as of the last refresh; only a change in its count
        /// triggers a new conflict request.
        /// </summary>
        private List<Drug> totalDrugs = new List<Drug>();

        private int channel = 0;

        private int intType = 0;

        /// <summary>
        /// The five-argument SetBusiId sets 3; other values come from the three-argument overload
        /// and decide which checks and send path apply.
        /// </summary>
        private int busiType = 0;

        private Boolean readOnly = false;

        private Boolean bOffLine = false;

        public EventHandler ItemClearEvent;

        public EventHandler ContentChangeEvent;

        private PresPreviewWindow preview = null;

        private TradPresPrevewWindow  tradPreview = null;

        /// <summary>
        /// The last conflicts passed to ShowDrugConflicts; they are reused when the summary
        /// refreshes without the drug set changing, and checked before sending.
        /// </summary>
        private List<BusinessModule.WebService.DrugConflict> drugConflicts = null;

        private RALTEVEX.Domain.WebService.Store store = null;

        private Business business = Business.GetInstance();

        private Controler controler = Controler.GetInstance();

        /// <summary>
        /// One entry per distinct drug, in the same order as List.Children; entries are added to
        /// and removed from both together.
        /// </summary>
        private List<DrugItemSelected> selectDrugs = new List<DrugItemSelected>();

        public Int32 ItemsCount
        {
            get { return this.List.Children.Count; }
        }

        /// <summary>
        /// Built by ShowDrugConflicts from the conflicting drug names and each reaction, one line
        /// per conflict.
        /// </summary>
        private String conflictDescribetion = "";

        /// <summary>
        /// 1 is the default Western prescription; 3 is set by the traditional checkbox and switches
        /// units to grams.
        /// </summary>
        private Int32 presType = 1;

        /// <summary>
        /// The dosage text box that last opened the shared menu, so that only this box can hide it.
        /// </summary>
        private UIElement currentDosageItem = null;

        /// <summary>
        /// Static, so all instances share it; it holds the kinds count from the last refresh.
        /// </summary>
        public static int tempCount;

        private bool bChangeDrug;

        public SelectDrugs()
        {
            this.InitializeComponent();
            // Runs once with no items, so the labels show zero and the clear button starts
            // disabled; no ItemClearEvent handler can be attached yet at this point.
            this.RefreshSummuryInfo();
        }

        public void SetBusiId(Int64 busiId, int channel, String tokenId, String appKey, String flegId)
        {
            this.busiId = busiId;
            this.channel = channel;
            this.tokenId = tokenId;
            this.appKey = appKey;
            this.flegId = flegId;
            // This overload always uses busiType 3, which BtnRecommand_Click sends through
            // SendINTMessage.
            this.busiType = 3;
            // Visibility changes only if the control is already loaded; otherwise the button keeps
            // its XAML setting.
            if (IsLoaded)
            {
                BtnPreview.Visibility = Visibility.Hidden;
            }
        }

        public void SetIntStore(RALTEVEX.Domain.WebService.Store intStore)
        {
            this.store = intStore;
        }

        public void SetBusiId(Int64 busiId, int busiType, RALTEVEX.Domain.WebService.Store store)
        {
            this.busiId = busiId;
            this.store = store;
            this.busiType = busiType;
            if (IsLoaded)
            {
                // Only types 2 and 5 get the preview button.
                if (busiType == 2 || busiType == 5)
                {
                    BtnPreview.Visibility = Visibility.Visible;
                }
                else 
                {
                    BtnPreview.Visibility = Visibility.Hidden;
                }
            }
        }

        public void SetReadOnly()
        {
            readOnly = true;
            BtnRecommand.Visibility = Visibility.Hidden;
        }

        public void SetOnlyDrugs()
        {
            this.SummaryArea.Visibility = Visibility.Collapsed;
            this.OperatePanel.Visibility = Visibility.Collapsed;
            // Lets the scroll area span all three rows freed by hiding the summary and operation
            // panels.
            Grid.SetRow(this.Scroll, 0);
            Grid.SetRowSpan(this.Scroll, 3); 
        }

        public void SetOfflineMode()
        {
            Grid.SetRowSpan(this.Scroll, 2);
            this.OperatePanel.Visibility = Visibility.Collapsed;
            bOffLine = true;
        }

        public void OnStatusChanged(Object sender, INTStatusArgs args)
        {
            status = System.Convert.ToInt32(args.status);
            intType = System.Convert.ToInt32(args.type);
        }

        public bool CheckStatus()
        {
            // With thirty drugs already listed, 30 > 29, so the 31st is refused.
            if (this.GetSelectDrugs().Count > 29)
            {
                Controler.GetInstance().ShowNotice("最多可以选择三十种药品", 1.5);
                return false;
            }

            int canRecommend = 1;
            try
            {
                // A missing or unparsable setting falls back to 1, which leaves pharmacists
                // allowed.
                canRecommend = System.Convert.ToInt32(ConfigHelper.GetXmlConfig("FunctionConfig.xml", "CanPharRec"));
            }
            catch (Exception)
            {
                canRecommend = 1;
            }
            // Pharmacists outside app business are blocked only when the setting is exactly 0.
            if (!BusinessDmn.Instance.IsAppBusiness() && canRecommend == 0 && DoctorDmn.Instance.IsPharmacist)
            {
                Controler.GetInstance().ShowNotice("您没有此权限", 1.5);
                return false;
            }
            return true;
        }

        public bool AddDrug(RALTEVEX.Domain.Common.DrugInfo drug, Int32 busiType, Boolean autoSelct, Boolean userSelect = false, int value = 1)
        {
            
            try
            {
                
                // A drug counts as the same when drugid, chainsellid and storesellid all match. A
                // match only changes the quantity and returns before CheckStatus, so the
                // thirty-drug cap and the permission check never block it.
                foreach (DrugItemSelected drugItem in selectDrugs)
                {
                    
                    DrugInfo info = drugItem.DrugInfo;
                    if (info.drugid == drug.drugid && info.chainsellid == drug.chainsellid && info.storesellid == drug.storesellid)
                    {
                        // A loaded item updates itself through AddValue; otherwise the quantity is
                        // written directly into its DrugInfo.
                        if (drugItem.IsLoaded)
                        {
                            drugItem.AddValue();
                        }
                        else
                        {
                            if (value == 1)
                            {
                                // Example: with limit 3 and value 3, 3 + 1 = 4 > 3, so the add is
                                // refused; a limit of 0 or less means no cap.
                                if (drugItem.DrugInfo.limit > 0 && drugItem.DrugInfo.value + 1 > drugItem.DrugInfo.limit)
                                {
                                    controler.ShowNotice(String.Format("此药品限推数量为{0}，不能选择更多了。", drugItem.DrugInfo.limit), 1.5);
                                    return false;
                                }
                                drugItem.DrugInfo.value = drugItem.DrugInfo.value + 1;
                            }
                            else
                            {
                                // Compares the quantity already stored with the limit, then
                                // replaces it with the requested value.
                                if (drugItem.DrugInfo.limit > 0 && drugItem.DrugInfo.value > drugItem.DrugInfo.limit)
                                {
                                    controler.ShowNotice(String.Format("此药品限推数量为{0}，不能选择更多了。", drugItem.DrugInfo.limit), 1.5);
                                    return false;
                                }
                                drugItem.DrugInfo.value = value;
                            }
                        }
                        return true;
                    }
                }

                if (!CheckStatus())
                    return false;

                // New items take their unit from the current prescription type: grams for type 3,
                // empty otherwise.
                if (presType == 3)
                {
                    drug.unit = "克";
                }
                else { drug.unit = ""; }
                DrugItemSelected item = new DrugItemSelected(drug, busiType, autoSelct, value, userSelect, readOnly);
                item.Margin = new Thickness(0, 1, 0, 0);
                // These subscriptions send quantity, dosage and delete changes back into the
                // summary; OnItemDeleted and ClearAllEvent remove them.
                item.ItemChangeNumberEvent += this.OnDugNumberChange;
                item.ItemChangeDosageEvent += this.OnDugDosageChange;
                item.ItemDeletedEvent += this.OnItemDeleted;
                item.ShowDosageMenuAction = OnItemShowDosageMenu;
                item.HideDosageMenuAction = OnItemHideDosageMenu;

                selectDrugs.Add(item);
                this.List.Children.Add(item);
                Double width = item.Width;
                // ViewportWidth is 0 before the scroll viewer has been laid out; in that case the
                // item keeps its own width until Scroll_SizeChanged runs.
                if (this.Scroll.ViewportWidth > 0)
                {
                    item.Width = this.Scroll.ViewportWidth;
                }
                this.Scroll.ScrollToBottom();
                RefreshSummuryInfo();
                return true;
            }
            catch (Exception e)
            {
                UILog.GetLog().WriteLog(e.ToString());
                return false;
            }
        }

        public void OnItemShowDosageMenu(UIElement ui, List<string> menus)
        {
            // Invoke runs the body on the UI thread, so the item may call this from any thread.
            this.Dispatcher.Invoke( new Action(
                () =>
                {
                    try
                    {
                        // If the caller is not a TextBox, target is null; the resulting exception
                        // is swallowed and the menu is left as it was.
                        TextBox target = ui as TextBox;
                        currentDosageItem = target;
                        Point pos = target.TranslatePoint(new Point(0, 0), this);
                        // Each menu entry is 22 high. Example: 4 entries, a box at Y 300 and a
                        // control height of 350 give 300 + 28 + 88 = 416 > 350, so the menu opens
                        // above at top 300 - 9 - 88 = 203. Otherwise it opens 18 below the box.
                        if (pos.Y + 28 + menus.Count * 22 > this.ActualHeight)
                        {
                            this.dosageEditMenu.Margin = new Thickness(pos.X - 7, pos.Y - 9 - menus.Count * 22, 0, 0);
                        }
                        else
                        {
                            this.dosageEditMenu.Margin = new Thickness(pos.X - 7, pos.Y + 18, 0, 0);
                        }
                        this.dosageEditMenu.Visibility = Visibility.Visible;
                        this.dosageEditMenu.Opacity = 1;
                        // Choosing an entry writes it, trimmed, into the box that opened the menu.
                        this.dosageEditMenu.ShowMenus(target, menus, 
                            new Action<UIElement, string>(
                                (UIElement ui1, string menu) =>
                                {
                                    this.Dispatcher.Invoke(new Action(
                                        () =>
                                        {
                                            (ui1 as TextBox).Text = menu.Trim();
                                            
                                        }
                                    ));
                                }
                            )
                        );
                    }
                    catch { }
                }
            ));
        }

        public void OnItemHideDosageMenu(UIElement ui)
        {
            this.Dispatcher.Invoke(new Action(
                () =>
                {
                    try
                    {
                        // Hide requests from any other box are ignored, so a box losing focus does
                        // not close a menu opened by a different box.
                        if (currentDosageItem != ui)
                        {
                            return;
                        }
                        this.dosageEditMenu.HideMenus();
                    }
                    catch { }
                }
            ));
        }

        private void OnItemDeleted(Object sender, EventArgs e)
        {
            DrugItemSelected item = sender as DrugItemSelected;
            // Unsubscribing before removal stops the deleted item from triggering further
            // refreshes.
            item.ItemChangeNumberEvent -= this.OnDugNumberChange;
            item.ItemChangeDosageEvent -= this.OnDugDosageChange;
            item.ItemDeletedEvent -= this.OnItemDeleted;
            this.List.Children.Remove(item);
            selectDrugs.Remove(item);
            RefreshSummuryInfo();
        }

        public void OnDugNumberChange(Object sender, Object args)
        {
            // Passing true keeps the cached conflicts from being shown again after a mere quantity
            // change.
            RefreshSummuryInfo(true);
        }

        public void RefreshUsage(int type)
        {
            for (int i = 0; i < this.selectDrugs.Count;i++ )
            {
                // Forwards the usage type to every listed item.
                this.selectDrugs[i].RefreshUsage(type);
            }
        }

        public void OnDugDosageChange(Object sender, Object args)
        {
            RefreshSummuryInfo(true);
        }

        public void RefreshSummuryInfo(Boolean onlyChangeNumber = false)
        {
            try
            {
                Double price = 0;
                Int32 count = 0;
                Int32 kinds = 0;
                // kinds and tempCount count every listed item, including those marked by NotExist.
                tempCount = 0;
                Boolean bChangeDrug = false;
                totalCompositions.Clear();
                List<Drug> newlist = new List<Drug>();
                for (int i = 0; i < selectDrugs.Count; i++)
                {
                    DrugItemSelected item = selectDrugs[i];
                    DrugInfo info = item.DrugInfo;
                    price = price + info.value * info.price;
                    count = count + info.value;
                    kinds++;
                    tempCount = kinds; ;
                    // Renumbers after a deletion: an item whose shown index is above its 1-based
                    // position drops by one. Example: with items 1, 2, 3, deleting 2 leaves the
                    // old 3 at position 2, so it now shows 2.
                    if (selectDrugs.Count != 0 && (int)item.DrugCounts.Content > kinds)
                    {
                        item.DrugCounts.Content = (int)item.DrugCounts.Content - 1;
                    }
                    Drug drug = new Drug();
                    drug.drugId = info.drugid;
                    drug.compositionList = info.compositionList;
                    // Drugs without a composition list are left out of the conflict request.
                    if (!String.IsNullOrEmpty(drug.compositionList))
                        newlist.Add(drug);

                    if (info.compositionArray != null && info.compositionArray.Count > 0)
                    {
                        foreach (long compositionId in info.compositionArray)
                        {
                            if (!totalCompositions.Contains(compositionId))
                            {
                                totalCompositions.Add(compositionId);
                            }
                        }
                    }
                }
                if (totalCompositions.Count > 0)
                {
                    // Sorts the ids in ascending order.
                    totalCompositions.Sort(new Comparison<long>(
                            (long x, long y) =>
                            {
                                return (int)(x - y);
                            }));
                }
                // A change is detected by count alone, so replacing one such drug with another
                // keeps the old list and sends no new request.
                if (totalDrugs.Count != newlist.Count)
                {
                    bChangeDrug = true;
                    totalDrugs = newlist;
                }
                // There are three outcomes. A changed set of two or more drugs with compositions
                // asks Business for conflicts. One or no drug, or no compositions, clears the
                // highlighting. Otherwise the cached conflicts are shown again, unless only a
                // quantity or dosage changed.
                if (totalDrugs.Count > 1 && totalCompositions.Count > 0 && bChangeDrug)
                {
                    business.GetDrugConflicts(totalDrugs, this);
                }
                else if(kinds <= 1 || totalCompositions.Count==0)
                {
                    ShowDrugConflicts(null);
                }
                else if (!onlyChangeNumber)
                {
                    ShowDrugConflicts(drugConflicts);
                }

                Kinds.Content = String.Format("已选药品（{0}）", kinds);
                Counts.Content = String.Format("总数：{0}", count);
                // {0:C2} formats the price as currency in the current culture, with two decimals.
                TotalPrice.Content = String.Format("总价:{0:C2}", price);

                // ItemClearEvent fires on every refresh that finds the list empty, not only when
                // the list first becomes empty.
                if (kinds == 0)
                {
                    if (ItemClearEvent != null)
                    {
                        ItemClearEvent(this, null);
                    }
                    BtnClear.IsEnabled = false;
                }
                else
                {
                    BtnClear.IsEnabled = true;
                }
                // Raised on every refresh, including those caused only by a quantity change.
                if (ContentChangeEvent != null)
                {
                    ContentChangeEvent(this, null);
                }
            }
            catch (Exception e)
            {
                UILog.GetLog().WriteLog(e.ToString());
            }
        }

        private void BtnRecommand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stays null when nothing is selected, and the send calls below then receive that
                // null.
                List<DrugInfo> drugs = null;
                if (GetSelectDrugs().Count > 0)
                {
                    // The age check applies only when a store is set with overAgePushDrug 0, and
                    // only for busiType 2 or 5.
                    if(StoreDmn.Instance.ID > 0 && StoreDmn.Instance.NearStoreSpecial.overAgePushDrug == 0)
                    {
                        if (this.busiType == 2 || this.busiType == 5)
                        {
                            // Age is taken as whole years, AgeMonth / 12. Example: 215 months
                            // gives 17, which ageMin 18 blocks. ageMax is exclusive, so an age
                            // equal to it is blocked, and -1 turns a bound off.
                            if ((StoreDmn.Instance.NearStoreSpecial.ageMin != -1 && PatientDmn.Instance.AgeObj.AgeMonth / 12 < StoreDmn.Instance.NearStoreSpecial.ageMin) ||
                                (StoreDmn.Instance.NearStoreSpecial.ageMax != -1 && PatientDmn.Instance.AgeObj.AgeMonth / 12 >= StoreDmn.Instance.NearStoreSpecial.ageMax))
                            {
                                Controler.GetInstance().ShowNotice("超过该药店处方年龄限制，不能推荐药品", 1.5);
                                return;
                            }
                        }
                    }
                    // Type 1 allows at most five drugs; any other type requires a Chinese-medicine
                    // doctor.
                    if (presType == 1)
                    {
                        if (GetSelectDrugs().Count > 5)
                        {
                            Controler.GetInstance().ShowNotice("西药处方不能推荐超过5种药品，请检查推药列表或处方类型", 4.0);
                            return;
                        }
                    }
                    else
                    {
                        if (!DoctorDmn.Instance.IsChineseMedicine)
                        {
                            Controler.GetInstance().ShowNotice("非中医或中西医科室医生不能推荐中药处方，请重新选择处方类型", 4.0);
                            return;
                        }
                    }

                    drugs = new List<DrugInfo>();
                    for (Int32 i = 0; i < selectDrugs.Count; i++)
                    {
                        // Items marked by NotExist are skipped.
                        if (!selectDrugs[i].IsExist)
                            continue;
                        // In these business types doctors must give a dosage for each drug; the
                        // first empty one stops the whole send.
                        if (busiType == 2 || busiType == 5 || busiType==3 || busiType==9)
                        {
                            if (DoctorDmn.Instance.IsDoctor)
                            {
                                if (selectDrugs[i].DrugInfo.dosage == null || selectDrugs[i].DrugInfo.dosage.Length == 0)
                                {
                                    Controler.GetInstance().ShowNotice("用法用量不能为空", 1.5);
                                    return;
                                }
                            }
                        }
                        drugs.Add((RALTEVEX.Domain.Common.DrugInfo)selectDrugs[i].DrugInfo.Clone());
                    }

                    // Uses the conflicts from the last ShowDrugConflicts call; declining the
                    // confirmation cancels the send.
                    if (drugConflicts != null && drugConflicts.Count > 0)
                    {
                        if (DrugConflictAction != null)
                        {
                            if (!controler.ShowChoice("所选药品存在合用提醒，你确定要推送吗？"))
                                return;
                        }
                        else
                        {
                            if (!controler.ShowChoice(conflictDescribetion + " 你确定要推送吗？"))
                                return;
                        }
                    }
                }
                // busiType 3 skips the in-business checks and sends through SendINTMessage. Other
                // types recommend while in business, or upload while waiting to end.
                if (busiType != 3)
                {
                    if (business.IsInBusiness())
                    {
                        business.DrugRecommand(drugs, this.Parent);
                    }
                    else if (business.IsWaitToEnd())
                    {
                        // This path sends GetSelectDrugs() rather than the checked list, with
                        // store id 0 and an empty name when no store is set.
                        business.UploadBusinessDrugs(busiId, busiType, store == null ? 0 : store.storeid, store == null ? "" : store.cnName, GetSelectDrugs(), this);
                    }
                    else
                    {
                        Controler.GetInstance().ShowNotice("不在业务中,不能推荐药品", 1.5);
                    }
                }
                else
                {
                    // A known business id combined with a positive reported status blocks sending.
                    if (busiId != -1 && status > 0)
                    {
                        Controler.GetInstance().ShowNotice("不在业务中,不能推荐药品", 1.5);
                        return;
                    }
                    business.SendINTMessage(busiId, 3, drugs, tokenId, appKey, flegId, 0, store, channel, this);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void ClearAllEvent()
        {
            try
            {
                // Only the three event subscriptions are removed; the dosage menu actions stay
                // assigned.
                foreach (DrugItemSelected item in selectDrugs)
                {
                    item.ItemChangeNumberEvent -= this.OnDugNumberChange;
                    item.ItemChangeDosageEvent -= this.OnDugDosageChange;
                    item.ItemDeletedEvent -= this.OnItemDeleted;
                }
            }
            catch (Exception e)
            {
                UILog.GetLog().WriteLog(e.ToString());
            }
        }

        /// <summary>
        /// The final refresh resets the totals, disables the clear button and raises
        /// ItemClearEvent.
        /// </summary>
        public void Clear()
        {
            ClearAllEvent();
            selectDrugs.Clear(); 
            List.Children.Clear();
            RefreshSummuryInfo();
        }

        /// <summary>
        /// Like Clear, but also returns to prescription type 1 with the modern checkbox ticked;
        /// Business.SetPresType is not called here.
        /// </summary>
        public void Reset()
        {
            ClearAllEvent();
            selectDrugs.Clear();
            List.Children.Clear();
            presType = 1;
            cbModern.IsChecked = true;
            cbTrade.IsChecked=false;
            RefreshSummuryInfo();
        }

        public void Disable()
        {
            BtnRecommand.IsEnabled = false;
        }

        public void Enable()
        {
            BtnRecommand.IsEnabled = true;
        }

        /// <summary>
        /// Unlike the recommend button, this checks dosage only for busiType 2 or 5 and includes
        /// items marked by NotExist. When a dosage is missing it still calls DrugRecommand, but
        /// with null.
        /// </summary>
        public void PartnerSendDrug()
        {
            List<DrugInfo> drugs = new List<DrugInfo>();
            bool bSend = true;
            for (Int32 i = 0; i < selectDrugs.Count; i++)
            {
                if (busiType == 2 || busiType == 5)
                {
                    if (DoctorDmn.Instance.IsDoctor)
                    {
                        if (selectDrugs[i].DrugInfo.dosage == null || selectDrugs[i].DrugInfo.dosage.Length == 0)
                        {
                            Controler.GetInstance().ShowNotice("用法用量不能为空", 1.5);
                            bSend = false;
                            break;
                        }
                    }
                }
                drugs.Add((RALTEVEX.Domain.Common.DrugInfo)selectDrugs[i].DrugInfo.Clone());
            }
            business.IsInBusiness();
            if (business.IsInBusiness())
            {
                if (bSend)
                {
                    business.DrugRecommand(drugs, this.Parent);
                }
                else
                {
                    business.DrugRecommand(null, this.Parent);
                }
            }
            else
            {
                Controler.GetInstance().ShowNotice("不在业务中,不能推荐药品", 1.5);
            }
        }

        /// <summary>
        /// Items whose drugid is absent from the given list are marked by NotExist; a null list
        /// marks them all. Existing marks are never removed here.
        /// </summary>
        public void ShowExistDrugs(List<BusinessDrug> drugs)
        {
            if (drugs == null)
            {
                drugs = new List<BusinessDrug>();
            }
            foreach (UIElement obj in this.List.Children)
            {
                if (obj is DrugItemSelected)
                {
                    DrugItemSelected drugItem = (DrugItemSelected)obj;
                    Boolean bExist = false;
                    foreach (BusinessDrug info in drugs)
                    {
                        if (drugItem.DrugInfo.drugid == info.drugId)
                        {
                            bExist = true;
                            break;
                        }
                    }
                    if (!bExist)
                    {
                        drugItem.NotExist();
                    }
                }
            }
            RefreshSummuryInfo();
        }

        public List<DrugInfo> GetSelectDrugs()
        {
            List<DrugInfo> list = new List<DrugInfo>();

            // Returns Clone results for items that still exist, so callers do not hold the items'
            // own DrugInfo objects.
            foreach (DrugItemSelected item in selectDrugs)
            {
                if (item.IsExist)
                {
                    list.Add((DrugInfo)item.DrugInfo.Clone());
                }
            }

            return list;
        }

        private void Scroll_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            foreach (UIElement obj in this.List.Children)
            {
                if (obj is DrugItemSelected)
                {
                    DrugItemSelected drugItem = (DrugItemSelected)obj;
                    // A viewport width of 0 means layout has not happened yet; items keep their
                    // width in that case.
                    if (this.Scroll.ViewportWidth != 0)
                    {
                        drugItem.Width = this.Scroll.ViewportWidth;
                    }
                }
            }
        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            // Clears only after the user confirms.
            if (controler.ShowChoice("确认清空吗？"))
            {
                tempCount = 0;
                this.Clear();
            }
        }

        private void BtnPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any open preview is closed first, so this control has at most one preview window
                // of each kind open.
                if (preview != null && preview.IsLoaded)
                {
                    preview.Close();
                }
                if (tradPreview != null && tradPreview.IsLoaded)
                {
                    tradPreview.Close();
                }
                // The window is chosen by count, whatever presType is: more than five drugs opens
                // the traditional preview, otherwise the standard one.
                if (GetSelectDrugs().Count > 5)
                {
                    tradPreview = new TradPresPrevewWindow(GetSelectDrugs());
                    tradPreview.Show();
                }
                else
                {
                    preview = new PresPreviewWindow(GetSelectDrugs());
                    preview.Show();
                }
            }
            catch (Exception ex)
            {
                global::Common.Tools.UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        public void ShowDrugConflicts(List<BusinessModule.WebService.DrugConflict> drugConfilicts)
        {
            // Replaces the cache and clears every highlight before applying the new list, so a
            // null or empty list only removes marks and shows no text.
            drugConflicts = drugConfilicts;
            this.conflictDescribetion = "";
            foreach (DrugItemSelected drugItem in selectDrugs)
            {
                drugItem.SetDrugNotConflict();
            }

            if (drugConfilicts == null || drugConfilicts.Count == 0)
                return;

            foreach(BusinessModule.WebService.DrugConflict info in drugConfilicts)
            {
                foreach (DrugItemSelected drugItem in selectDrugs)
                {
                    // A drug is marked if it contains the conflict's own composition, or any
                    // composition that Business.GetCompositions parses from conflictArrays.
                    if (drugItem.DrugInfo.compositionArray != null && drugItem.DrugInfo.compositionArray.Contains(info.compositionId))
                    {
                        drugItem.SetDrugConflict();
                        this.conflictDescribetion = conflictDescribetion + drugItem.DrugInfo.commonName + ",";
                    }
                    else
                    {
                        List<long> arrarys = business.GetCompositions(info.conflictArrays);
                        foreach (long compositionId in arrarys)
                        {
                            if (drugItem.DrugInfo.compositionArray != null && drugItem.DrugInfo.compositionArray.Contains(compositionId))
                            {
                                drugItem.SetDrugConflict();
                                this.conflictDescribetion = conflictDescribetion + drugItem.DrugInfo.commonName + ",";
                            }
                        }
                    }
                }
                // Drops the trailing comma. Names accumulate over all conflicts in one string, so
                // earlier lines stay in front.
                if (this.conflictDescribetion.Length > 0)
                {
                    this.conflictDescribetion = this.conflictDescribetion.Substring(0, conflictDescribetion.Length - 1);
                }
                this.conflictDescribetion = this.conflictDescribetion + "合用提醒，" + info.reaction + "。";
                // Compared by reference with the last element, so conflicts are separated by
                // newlines but the text does not end with one.
                if (info != drugConfilicts.Last<BusinessModule.WebService.DrugConflict>())
                {
                    this.conflictDescribetion = this.conflictDescribetion + "\n";
                }
            }
            // Sent to the callback if one is set; otherwise shown as a three-second notice.
            if (DrugConflictAction != null)
            {
                DrugConflictAction(this.conflictDescribetion);
            }
            else
            {
                controler.ShowNotice(this.conflictDescribetion, 3.0);
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.CheckBox checkBox = e.Source as System.Windows.Controls.CheckBox;
                // The checkbox Tag holds the prescription type. A tag of 3 is traditional and
                // switches every item to grams; any other tag switches them to boxes.
                presType = Convert.ToInt32(checkBox.Tag);
                if (checkBox.Tag.ToString() == "3")
                {
                    cbModern.IsChecked = false;
                    foreach (DrugItemSelected item in selectDrugs)
                    {
                        item.SetUnit("克");
                    }
                }
                else
                {
                    cbTrade.IsChecked=false;
                    foreach (DrugItemSelected item in selectDrugs)
                    {
                        item.SetUnit("盒");
                    }
                }
                // Any exception, such as a Tag that cannot be converted, is swallowed, and the
                // state stays as far as the method got.
                Business.GetInstance().SetPresType(presType);
            }
            catch { }
        }
    }
}
