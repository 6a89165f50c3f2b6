/*
 * Offline consultation form for one phone user, recording symptoms, advice and recommended drugs
 * and submitting them as a business record. A two-item navigation bar swaps SwitchPage between a
 * user info page and a shared drug list, while the symptom record and selected-drug controls raise
 * change events that enable SaveBusiness. Saving goes through the Business singleton with the form
 * data and this control; ShowSubmmitResult takes the outcome and the saved id. Closing asks for
 * confirmation only while nothing has been saved and edits are pending.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService; //Doctor, Auth
using RALTEVEX.Domain.Common; // DrugInfo
using WorkStation.UI.Sympton;
using WorkStation.UI.DrugSearch;
using WorkStation.UI.INTConsult;
using RALTEVEX.Log;
using Common.Tools;
using WorkStation.UI.User;
using BusinessModule;
using System.Windows.Threading;

namespace WorkStation.UI.Chat
{
    /// <summary>
    /// 离线聊天
    /// </summary>
    public partial class OfflineChantControl : UserControl
    {
        /// <summary>
        /// Guards UserControl_Loaded, because WPF raises Loaded again whenever the control
        /// re-enters the visual tree; without it menu items and event subscriptions would be added
        /// again.
        /// </summary>
        private bool bLoaded = false;
        private PhoneUser userInfo; // 用户信息
        private Doctor doct; // 医生信息
        /// <summary>
        /// Passed to every save; after the first successful submit it holds the returned id, so
        /// later saves reuse it and the close prompts stop.
        /// </summary>
        private long SavedBusiId = -1; // 当前业务ID，-1表示未保存过
        /// <summary>
        /// Raised from OnUserChanged with the same event args after the user info page reports an
        /// edit.
        /// </summary>
        public EventHandler<CommonEvent> EditedEvent;
        public OfflineChantControl(PhoneUser userInfo)
        {
            this.InitializeComponent();
            this.userInfo = userInfo;
        }
        INTDrugList drugControl;
        UserInfoControl userControl;

        
        /// <summary>
        /// 选中药品列表
        /// </summary>
        List<DrugInfo> drugs = new List<DrugInfo>();
        /// <summary>
        /// Kept in the order added, so index 0 is the user info item that UserControl_Loaded
        /// selects.
        /// </summary>
        List<ButtonListControl> menuItems = new List<ButtonListControl>();
        

        /// <summary>
        /// 初始化菜单项
        /// </summary>
        private void InitMenuItems()
        {
            // The numbers given here are the MenuId values OnMenuSelected switches on: 0 shows
            // user info, 1 shows the drug list.
            ButtonListControl listItem = new ButtonListControl(0, "用户信息");
            NaviBar.Children.Add(listItem);
            menuItems.Add(listItem);
            listItem.IsSelected = true;

            listItem = new ButtonListControl(1, "药品推荐");
            NaviBar.Children.Add(listItem);
            menuItems.Add(listItem);

            foreach (ButtonListControl item in menuItems)
            {
                item.Margin = new Thickness(5, 5, 5, 5);
                // Runs once, since InitMenuItems is only reached inside the bLoaded guard.
                item.ItemSelectedEvent += new EventHandler<MenuItemSelectArgs>(this.OnMenuSelected);
            }
        }
        /// <summary>
        /// 处理菜单选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnMenuSelected(object sender, object args)
        {
            try
            {
                // If the sender is not a ButtonListControl, item is null and the exception from
                // reading MenuId ends the method in the empty catch.
                ButtonListControl item = sender as ButtonListControl;
                // Clearing first keeps exactly one page in SwitchPage; cached pages are re-added
                // rather than rebuilt.
                SwitchPage.Children.Clear();
                var menuID = item.MenuId;
                switch (menuID)
                {
                    case 0:
                        {
                            if (userControl == null)
                            {
                                // Normally UserControl_Loaded has already created this control;
                                // one built here is shown with a null handler, so its edits do not
                                // reach OnUserChanged.
                                userControl = new UserInfoControl();
                                userControl.Width = SwitchPage.ActualWidth;
                                userControl.Height = SwitchPage.ActualHeight;
                                SwitchPage.Children.Add(userControl);
                                userControl.ShowUserInfo(userInfo, null, true);
                            }
                            else
                            {
                                SwitchPage.Children.Add(userControl);
                            }
                        }
                        break;
                    case 1:
                        {
                            
                            if (doct == null)
                            {
                                doct = DoctorDmn.Instance.ConvertToDoctor();
                            }
                            if (drugControl == null)
                            {
                                // The drug list is a shared instance from Controler; the null
                                // check makes OnDrugSelected subscribe only once, so each pick
                                // adds one drug rather than several.
                                drugControl = Controler.GetInstance().OfflineDrugList;
                                drugControl.ItemSelectedEvent +=new EventHandler<DrugSelectArgs>(OnDrugSelected);
                            }
                            // Size and offline store are set on every visit, so the list matches
                            // SwitchPage's current size each time it is shown.
                            drugControl.Width = SwitchPage.ActualWidth;
                            drugControl.Height = SwitchPage.ActualHeight;
                            SwitchPage.Children.Add(drugControl);
                            drugControl.SetOfflineMode(doct.storeId, doct.storeName);
                        }
                        break;
                    default:
                        break;
                }

                // Deselects the first selected item whose MenuId differs from the clicked one,
                // then stops.
                foreach (ButtonListControl cControl in menuItems)
                {
                    if (cControl.IsSelected)
                    {
                        if (cControl.MenuId != item.MenuId)
                        {
                            cControl.IsSelected = false;
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 症状/诊断内容变化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        public void OnRecordChanged(object sender, object data)
        {
            // Any symptom record edit marks the form as holding unsaved changes.
            SaveBusiness.IsEnabled = true;
        }
        /// <summary>
        /// 药品变化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="data"></param>
        public void OnDrugChanged(object sender, object data)
        {
            // Refreshes the drug snapshot that SaveBusiness_Click submits, so a save sends
            // whatever selectDrugs held at its last change.
            drugs = selectDrugs.GetSelectDrugs();
            SaveBusiness.IsEnabled = true;
        }

        private void OnUserChanged(object sender, CommonEvent args)
        {
            try
            {
                if (args != null)
                {
                    // The edited user replaces userInfo, so the next save and the close call use
                    // the new data.
                    PhoneUser data = args.data as PhoneUser;
                    userInfo = data;
                    // The handler is passed again so later edits on the refreshed page also come
                    // back here.
                    userControl.ShowUserInfo(data, new EventHandler<CommonEvent>(OnUserChanged), true);
                    if (EditedEvent != null)
                    EditedEvent(this, args);
                }
            }
            catch
            {
            }
        }

        public void OnDrugSelected(object sender, DrugSelectArgs args)
        {
            // The picked drug's quantity is forced to 1 before it is added.
            args.Drug.value = 1;
            selectDrugs.AddDrug(args.Drug, 4,false,false,1);
        }

        //
        // 控件加载事件
        // 初始化
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!bLoaded)
                {
                    InitMenuItems();
                    // A user page that exists but is not loaded is replaced by a fresh one.
                    if (userControl == null || !userControl.IsLoaded)
                    {
                        userControl = new UserInfoControl();
                        userControl.Width = SwitchPage.ActualWidth;
                        userControl.Height = SwitchPage.ActualHeight;
                        SwitchPage.Children.Clear();
                        SwitchPage.Children.Add(userControl);
                    }
                    menuItems[0].Visibility = Visibility.Visible;
                    menuItems[0].IsSelected = true;

                    doct = DoctorDmn.Instance.ConvertToDoctor();
                    symptonRecord.SetOfflineMode(doct.storeId);
                    symptonRecord.ContentChangeEvent +=new EventHandler(OnRecordChanged);
                    // Drugs chosen inside the symptom record come back through
                    // OnSymptonDurgsSelected and end up in selectDrugs.
                    symptonRecord.symptonDrugsSelected = new Action<List<DBDrugInfo>>(this.OnSymptonDurgsSelected);


                    selectDrugs.SetOfflineMode();
                    selectDrugs.ContentChangeEvent += new EventHandler(OnDrugChanged);


                    //展示用户信息
                    userControl.ShowUserInfo(userInfo, new EventHandler<CommonEvent>(OnUserChanged), true);


                    // Set only at the end, so a setup step that throws leaves the flag false and
                    // the next Loaded runs the setup again.
                    bLoaded = true;

                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 推荐的药品
        /// </summary>
        public void OnSymptonDurgsSelected(List<DBDrugInfo> drugs)
        {
            try
            {
                if (drugs == null || drugs.Count == 0)
                    return;

               List<BusinessDrug> busiDrugs =new List<BusinessDrug>();
               foreach (DBDrugInfo d in drugs)
               {
                   BusinessDrug bd = new BusinessDrug();
                   bd.drugId = d.id;
                   bd.chainSellId = d.chainSellId;
                   bd.storeSellId = d.storeSellId;
                   bd.drugName = d.commonName;
                   bd.companyName = d.companyName;
                   bd.spec = d.spec;
                   bd.dosage = d.presUsage;
                   // A null otc becomes 0; any other value goes through Convert.ToInt32.
                   bd.otc = d.otc == null ? 0 : Convert.ToInt32(d.otc);
                   bd.price = d.price;
                   // Each recommended drug starts at quantity 1 in the fixed unit set on the next
                   // line.
                   bd.drugNum = 1;
                   bd.drugUnit = "盒";
                   bd.compositionList = d.compositionList;
                   busiDrugs.Add(bd);
               }
               ShowDrugs(busiDrugs);
                
            }
            catch
            {
            }


        }
        /// <summary>
        /// 药品列表
        /// </summary>
        /// <param name="drugs"></param>
        public void ShowDrugs(List<BusinessDrug> drugs)
        {
            //选中药品列表
            if (this.IsLoaded && selectDrugs.IsLoaded)
            {
                // Nothing is added unless this control and selectDrugs are both loaded; otherwise
                // the whole list is dropped without notice.
                foreach (BusinessDrug d in drugs)
                {
                    DrugInfo di = new DrugInfo();
                    di.drugid = d.drugId;
                    di.chainsellid = d.chainSellId;
                    di.storesellid = d.storeSellId;
                    di.commonName = d.drugName;
                    di.companyName = d.companyName;
                    di.price = Convert.ToDouble(d.price);
                    di.spec = d.spec;
                    di.otc = d.otc;

                    di.dosage = d.dosage;
                    di.oldDosage = d.dosage;
                    di.value = d.drugNum;
                    di.unit = d.drugUnit;
                    di.drugType = d.drugType;
                    di.compositionList = d.compositionList;
                    // The composition array is derived from compositionList by
                    // Business.GetCompositions.
                    di.compositionArray = Business.GetInstance().GetCompositions(d.compositionList);
                   

                    // The first drug AddDrug refuses ends the method, so it and every later drug
                    // in the list are not added.
                    if (!selectDrugs.AddDrug(di,4,false,false,1))
                    {
                        // 不能添加就结束 
                        return;
                    }

                }
            }
        }
        /// <summary>
        /// 点击保存按钮
        /// </summary>
        private void SaveBusiness_Click(object sender, RoutedEventArgs e)
        {
            // SavedBusiId is -1 until a submit succeeds; the control itself is passed along with
            // the symptom fields and the drug snapshot.
            Business.GetInstance().SaveOffileBusiness(SavedBusiId, userInfo, symptonRecord.StrSymptonFlag, symptonRecord.StrSympton, symptonRecord.StrAdvice, drugs,this);
            // Stays disabled until a failed result or a new edit enables it again, so one set of
            // edits is not submitted twice.
            SaveBusiness.IsEnabled = false;
        }
        /// <summary>
        /// 提交业务资料结果
        /// </summary>
        public void ShowSubmmitResult(bool result, Exception error,long busiId)
        {
            if (result)
            {
                // Keeping the returned id makes later saves reuse it and turns off the close
                // prompt, which checks for -1.
                SavedBusiId = busiId;
                // The snapshot is emptied; OnDrugChanged rebuilds it from selectDrugs on the next
                // drug change.
                drugs.Clear();
                Controler.GetInstance().ShowNotice("提交成功", 1.5);
            }
            else
            {
                // Enabled again so the user can retry the same data.
                SaveBusiness.IsEnabled = true;
                Controler.GetInstance().ShowError(error.Message, 1.5);
            }
        }
        // 关闭
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Prompts only when nothing was ever saved and edits are pending; after one
                // successful save closing never asks.
                if (SavedBusiId == -1 && SaveBusiness.IsEnabled)
                {
                    if (!Controler.GetInstance().ShowChoice("录入信息尚未提交是否确定要关闭此页面"))
                    {
                        return;
                    }
                }
                // userId goes through Convert.ToInt64; if that throws, the empty catch returns
                // without calling CloseOfflineControl.
                Controler.GetInstance().CloseOfflineControl(Convert.ToInt64(userInfo.userId));
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same check as the close button but returns the decision instead of closing: false only
        /// when the user declines the prompt.
        /// </summary>
        public bool Close()
        {
            if (SavedBusiId == -1 && SaveBusiness.IsEnabled)
            {
                if (!Controler.GetInstance().ShowChoice("录入信息尚未提交是否确定要关闭此页面"))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
