/*
 * Shows one chat session next to a patient summary panel and a side page that switches between
 * user info, nearby hospitals and a drug list, with the integer type 0–4 choosing the labels, menu
 * items and data source. The constructor stores the ids and the optional data object. Init then
 * runs once, from Loaded if no one called it earlier: it builds the menu, requests the question
 * and fills the panel. Requests to the business singleton pass this control as an argument, and
 * the public Show methods accept the matching data. Results fill the panel, the chat window and
 * selectDrugs. RVCall and StartRV begin a follow-up business that reuses this control. INTDockMenu
 * is a small label menu that highlights labels on hover and reports the clicked label's Tag as an
 * integer.
 */
using BusinessModule;
using static BusinessModule.WebService.INTConsultWebService;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WorkStation.UI.DrugSearch;
using WorkStation.UI.User;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// INTChatControl.xaml 的交互逻辑
    /// </summary>
    public partial class INTChatControl : UserControl
    {
        /// <summary>
        /// Stays -1 until the constructor or StartRV sets it; Init only requests the question when
        /// it is greater than zero.
        /// </summary>
        public long BusiId
        {
            get { return busiId; }
        }

        /// <summary>
        /// The type passed to the constructor, which picks the title, the diagnose editor, the menu
        /// items and the source that RVCall reads.
        /// </summary>
        public int BusiType
        {
            get {return type; }
        }

        /// <summary>
        /// Handed on to the chat window in ShowQuestion and invoked directly by StartRV with an
        /// RVArgs whose data is 0.
        /// </summary>
        public EventHandler loadedEvent;

        /// <summary>
        /// Side-page controls shown in SwitchPage; the drug list and hospital page come from
        /// controler, while the user info page is created here.
        /// </summary>
        public INTDrugList intDrugList;
        public INTNearHospital intNearHos;
        public UserInfoControl userInfoControl;
        private PhoneUser phoneUser;
        private INTSession session;
        private INTQuestion question;
        /// <summary>
        /// Type defaults to 0, busiId to -1 and status to -1; BtnSave_Click only saves while status
        /// is 0.
        /// </summary>
        private int type = 0;
        private long busiId = -1;
        private int status = -1;
        /// <summary>
        /// Set only after Init has finished without an exception, so a later Loaded event does not
        /// build the menu or subscribe RVCall a second time.
        /// </summary>
        private bool bInit = false;
        /// <summary>
        /// Filled from the constructor's data argument: historyBusi for type 1 panels, intQuestion
        /// for type 2, and signUserInfo only when type is 4.
        /// </summary>
        private  HistoryBusiness historyBusi;
        private INTQuestion intQuestion;
        private PhoneUser signUserInfo;
        /// <summary>
        /// Last RVArgs received by RVCall; while it is set, every ShowQuestion call sends its
        /// content as a chat message.
        /// </summary>
        private RVArgs rvArgs;
        private Controler controler = Controler.GetInstance();
        private BusinessModule.Business business = BusinessModule.Business.GetInstance();
        /// <summary>
        /// Same ButtonListControl instances, in the same order, as the children added to
        /// SwitchButton.
        /// </summary>
        private List<ButtonListControl> menuItems = new List<ButtonListControl>();
        /// <summary>
        /// Width given to each menu button, which is SwitchButton's width divided by the number of
        /// items.
        /// </summary>
        private double itemWith;

        /// <summary>
        /// Cached store, so it reaches the drug list whether ShowUserStore runs before or after the
        /// drug list is created.
        /// </summary>
        private RALTEVEX.Domain.WebService.Store intStore;
        /// <summary>
        /// Stores the ids and session data, then keeps data only if its runtime type matches one of
        /// the expected kinds. Any other object is ignored.
        /// </summary>
        public INTChatControl(long busiId, PhoneUser userInfo, INTSession session, INTQuestion question, int type, int status, object data)
        {
            this.InitializeComponent();

            this.busiId = busiId;
            this.type = type;
            intChatWindow.BusiType = type;
            this.phoneUser = userInfo;
            this.status = status;
            this.session = session;
            this.question = question;


            if (data != null && data is HistoryBusiness)
            {
                this.historyBusi = data as HistoryBusiness;
            }
            else if (data != null && data is INTQuestion)
            {
                this.intQuestion = data as INTQuestion;
            }

            // Type 0 gets the editable diagnose box, which saves on focus loss, and row 4 of the
            // patient grid is collapsed to zero height. Every other type shows the read-only
            // DiagnoseInfo instead.
            if (type == 0)
            {
                DiagnoseInfoEdit.Visibility = Visibility.Visible;
                DiagnoseInfoEdit.LostFocus += DiagnoseInfoEdit_LostFocus;
                PatientInfoRec.RowDefinitions[4].Height = new GridLength(0, GridUnitType.Pixel);
            }
            else
            {
                DiagnoseInfo.Visibility = Visibility.Visible;
            }



            // Each known type sets its own title text; a type outside 0–4 leaves the label as the
            // XAML set it.
            if (type == 0)
            {
                NickInfo.Content = "图文咨询";
            }
            else if (type == 1)
            {
                NickInfo.Content = "视频咨询用户回访";
            }
            else if (type == 2)
            {
                NickInfo.Content = "图文咨询用户回访";
            }
            else if (type == 3)
            {
                NickInfo.Content = "关注用户回访";
            }
            else if (type == 4)
            {
                // A PhoneUser passed as data is kept only for type 4 and feeds ShowReturnVisitInfo
                // and RVCall.
                if (data != null && data is PhoneUser)
                {
                    this.signUserInfo = data as PhoneUser;
                }
                NickInfo.Content = "签约用户回访";
            }


        }
        /// <summary>
        /// Builds the menu first, which also shows the user info page. It then requests the
        /// question, subscribes RVCall to the chat window and fills the panel. If any step throws,
        /// the exception is swallowed and bInit stays false, so the next Loaded event runs Init
        /// again.
        /// </summary>
        public void Init()
        {
            try
            {
                InitMenuItems();

                if (busiId > 0)
                {
                    BusinessModule.Business.GetInstance().GetINTQuestion(DoctorDmn.Instance.account, busiId, this);
                }
                intChatWindow.rvEvent += RVCall;

                ShowReturnVisitInfo();
                bInit = true;
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// After Init, reapplies the cached store when both drug controls exist, since
        /// ShowUserStore may have arrived before they were loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!bInit)
            {
                Init();
            }

            if(intStore!=null&&intDrugList!=null&&selectDrugs!=null)
            {
                intDrugList.ShowUserStore(intStore);
                selectDrugs.SetIntStore(intStore);
            }
        }

        /// <summary>
        /// Fetches the drug list from controler on first use only, so OnDrugSelected is subscribed
        /// once. The page is sized to SwitchPage, replaces whatever page is shown there, and then
        /// receives the cached store.
        /// </summary>
        public void showINTDrugList()
        {
            if (intDrugList == null)
            {
                intDrugList = controler.INTDrugList;
                intDrugList.Width = SwitchPage.ActualWidth;
                intDrugList.Height = SwitchPage.ActualHeight;
                intDrugList.ItemSelectedEvent += OnDrugSelected;
            }
            SwitchPage.Children.Clear();
            SwitchPage.Children.Add(intDrugList);

            if (intStore != null)
            {
                intDrugList.ShowUserStore(intStore);
                selectDrugs.SetIntStore(intStore);
            }
        }
        /// <summary>
        /// Builds a new page only when none exists or the old one is no longer loaded, for example
        /// after another page replaced it in SwitchPage; an already loaded page is left as it is.
        /// </summary>
        public void showUserInfoControl(PhoneUser phoneUser)
        {
            if (userInfoControl == null || !userInfoControl.IsLoaded)
            {
                userInfoControl = new UserInfoControl();
                userInfoControl.Width = SwitchPage.ActualWidth;
                userInfoControl.Height = SwitchPage.ActualHeight;
                userInfoControl.ShowUserInfo(phoneUser, null, false);
                SwitchPage.Children.Clear();
                SwitchPage.Children.Add(userInfoControl);
            }
        }

        /// <summary>
        /// Copies the token and coordinates from question, so question must already be set by the
        /// constructor or ShowQuestion before menu item 1 is chosen.
        /// </summary>
        private void ShowNearHos()
        {
            if (intNearHos == null || !intNearHos.IsLoaded)
            {
                intNearHos = controler.INTNearHospital;
                intNearHos.tokenId = question.tokenId;
                intNearHos.longitude = question.longitude;
                intNearHos.latitude = question.latitude;
                intNearHos.Width = SwitchPage.ActualWidth;
                intNearHos.Height = SwitchPage.ActualHeight;
                SwitchPage.Children.Clear();
                SwitchPage.Children.Add(intNearHos);
            }
        }

        /// <summary>
        /// Fills the patient panel for types 1–4, each from its own source, and returns early if
        /// that source is null. Type 0 is filled later by ShowQuestion.
        /// </summary>
        private void ShowReturnVisitInfo()
        {
            if (this.type == 1)
            {
                if (historyBusi == null)
                    return;

                patientName.Text = historyBusi.custName == null ? "" : historyBusi.custName;
                // Sex code "2" gives one label; any other value, including null, gives the other.
                patientSex.Text = (historyBusi.custSex == "2") ? "女" : "男";
                patientAge.Text = (historyBusi.custAge == null) ? "未知年龄" : historyBusi.custAge;
                MainInfo.Text = (historyBusi.symptom == null) ? "" : historyBusi.symptom;
                DiagnoseInfo.Text = (historyBusi.syptmFlag == null) ? "" : historyBusi.syptmFlag;

                
                // userType 0 and 1 choose between two drug requests for the same busiId; any other
                // value requests no drugs.
                if(0 == historyBusi.userType)
                {
                    BusinessModule.Business.GetInstance().GetBusinessDrugs(historyBusi.busiId, this);
                }
                else if (1 == historyBusi.userType)
                {
                    BusinessModule.Business.GetInstance().GetPCBusinessDrugs(historyBusi.busiId, this);
                }


            }
            else if (this.type == 2)
            {
                if (intQuestion == null)
                    return;

                patientName.Text = (intQuestion.patientName == null) ? "未知" : intQuestion.patientName;
                patientSex.Text = (intQuestion.patientSex == "2") ? "女" : "男";
                patientAge.Text = intQuestion.patientAge;
                Sickness.Text = intQuestion.diseaseName;
                MainInfo.Text = (intQuestion.question == null) ? "" : intQuestion.question;
                DiagnoseInfo.Text = intQuestion.diagnose == null ? "" : intQuestion.diagnose;

                // Recommended drugs are looked up by the type 2 question id, and the result goes
                // to ShowDocConusltDrugs.
                BusinessModule.Business.GetInstance().GetDocConsultRcmdDrugs(intQuestion.id, this);
            }
            else if (this.type == 3)
            {
                if (phoneUser == null)
                    return;
            
                if(string.IsNullOrEmpty(phoneUser.nickName))
                {
                    patientName.Text = "未知";
                }
                else
                {
                    patientName.Text = phoneUser.nickName;
                }
             
                patientSex.Text = BusinessModule.Business.GetInstance().GetSexStr(phoneUser.sex);
                if(string.IsNullOrEmpty(phoneUser.age))
                {
                    patientAge.Text = "未知";
                }
                else
                {
                    patientAge.Text = phoneUser.age;
                }
            }
            else if (this.type == 4)
            {
                if (signUserInfo == null)
                    return;

                patientName.Text = (signUserInfo.nickName == null) ? "未知" : signUserInfo.nickName;
          
                patientSex.Text = BusinessModule.Business.GetInstance().GetSexStr(signUserInfo.sex);
                
                patientAge.Text = (signUserInfo.age == null) ? "未知" : signUserInfo.age;
            }
           
        }

   

        /// <summary>
        /// Keeps the status this control uses for saving and for the drug menu, in step with the
        /// chat window's status changes.
        /// </summary>
        void OnStatusChanged(object sender, INTStatusArgs args)
        {
            status = Convert.ToInt32(args.status);
        }
        /// <summary>
        /// A null question is ignored. The question is stored, the store request is sent, and the
        /// chat window and selectDrugs receive the busi id, user and question.
        /// </summary>
        public void ShowQuestion(INTQuestion question)
        {
            if (question != null)
            {
                this.question = question;
                business.GetPhoneUserStore(question.appKey, this);

                // Plain assignment first replaces any earlier handlers, and then this control's
                // handler is added, so both selectDrugs and this control get each status change
                // and repeated calls do not stack handlers.
                intChatWindow.StatusChangedEvent = selectDrugs.OnStatusChanged;
                intChatWindow.StatusChangedEvent += OnStatusChanged;
                intChatWindow.loadedEvent = loadedEvent;
                intChatWindow.InitParam(busiId, phoneUser, status);
                selectDrugs.SetBusiId(busiId, phoneUser.IsZenvobex()?1:0, question.tokenId, question.appKey, question.flegId);
                intChatWindow.SetChatQuestion(question);
                // Tag holds the busi id as a boxed long.
                this.Tag = this.busiId;

                if(type == 0)
                {
                    MainInfo.Text = question.question;
                    patientName.Text = question.patientName;
                    patientAge.Text = question.patientAge;
                    patientSex.Text = BusinessModule.Business.GetInstance().GetSexStr(question.patientSex);
                    Sickness.Text = question.diseaseName;

                    // An empty or null diagnose shows the prompt through TextBoxInfo and leaves
                    // Text empty, so the prompt is not compared or saved as a diagnose.
                    if(question.diagnose == null || question.diagnose == "")
                    {
                        DiagnoseInfoEdit.TextBoxInfo = "请输入诊断信息";
                    }
                    else
                    {
                        DiagnoseInfoEdit.Text = question.diagnose;
                    }
                }

                // When RVCall has already run, its content is sent to the chat once the question
                // is shown.
                if (rvArgs != null)
                {
                     intChatWindow.SendINTMessage(rvArgs.content);
                }
            }
        }

        /// <summary>
        /// Always caches the store, but forwards it only when both the drug list and selectDrugs
        /// exist; otherwise showINTDrugList or Loaded forwards it later.
        /// </summary>
        public void ShowUserStore(RALTEVEX.Domain.WebService.Store store)
        {
            intStore = store;
            if(intDrugList != null && selectDrugs!= null)
            {
                intDrugList.ShowUserStore(store);
                selectDrugs.SetIntStore(store);
            }

        }

        /// <summary>
        /// Appends each drug name from every list to the existing text, each followed by a space,
        /// without clearing first. For example, lists [[A, B], [C]] add "A B C ". A null list does
        /// nothing.
        /// </summary>
        public void ShowDocConusltDrugs(List<RcmdDrugsList> list)
        {
            if (list == null) return;
            foreach (RcmdDrugsList l in list)
            {
                foreach (RcmdDrug d in l.drugInfos)
                {
                    DrugsInfoTB.Text += d.cnName;
                    DrugsInfoTB.Text += " ";
                }
            }
        }

        /// <summary>
        /// Appends each drug name followed by a space to DrugsInfoTB; an empty list leaves the text
        /// unchanged.
        /// </summary>
        public void ShowDrugs(List<RALTEVEX.Domain.WebService.BusinessDrug> drugs)
        {
            if(drugs.Count >0)
            {
                foreach (RALTEVEX.Domain.WebService.BusinessDrug drug in drugs)
                {
                    DrugsInfoTB.Text += drug.drugName;
                    DrugsInfoTB.Text += " ";
                }
            }
         
        }

        /// <summary>
        /// Sets the quantity to 1 before adding the drug chosen in the drug list page to
        /// selectDrugs.
        /// </summary>
        public void OnDrugSelected(object sender, DrugSelectArgs args)
        {
            args.Drug.value = 1;
            this.selectDrugs.AddDrug(args.Drug, 3, false, false, 1);
        }

        /// <summary>
        /// MenuId 0 shows user info, 1 shows nearby hospitals, and 2 shows the drug list and pushes
        /// the current status and type to selectDrugs. Afterwards the first other selected item is
        /// deselected, which is enough because only one item is kept selected. Any exception is
        /// swallowed, including the one a sender that is not a ButtonListControl would cause.
        /// </summary>
        public void OnMenuSelected(object sender, object args)
        {
            try
            {
                ButtonListControl ctrl = sender as ButtonListControl;
                int id = ctrl.MenuId;
                switch (id)
                {
                    case 0: showUserInfoControl(this.phoneUser); break;
                    case 1: ShowNearHos(); break;
                    case 2:
                        {
                            showINTDrugList();
                            selectDrugs.OnStatusChanged(this, new INTStatusArgs() { status = status, type = type });
                            break;
                        }
                }

                foreach (ButtonListControl item in menuItems)
                {
                    if (item.IsSelected && item.MenuId != ctrl.MenuId)
                    {
                        item.IsSelected = false;
                        break;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Builds the menu only while SwitchButton is empty. Item 0 is selected and its page shown
        /// at once, item 1 is added only for type 0, and item 2 is always added. Widths are split
        /// evenly: 300 pixels gives 100 each for three items, or 150 each for two.
        /// </summary>
        private void InitMenuItems()
        {
            if (SwitchButton.Children.Count == 0)
            {
                ButtonListControl item = new ButtonListControl(0, "用户信息");
                SwitchButton.Children.Add(item);
                menuItems.Add(item);
                item.IsSelected = true;
                showUserInfoControl(this.phoneUser);

                if (type == 0)
                {
                    item = new ButtonListControl(1, "附近医院");
                    SwitchButton.Children.Add(item);
                    menuItems.Add(item);
                }

                item = new ButtonListControl(2, "推荐药品");
                SwitchButton.Children.Add(item);
                menuItems.Add(item);
                itemWith = SwitchButton.ActualWidth / menuItems.Count;

                foreach (ButtonListControl listItem in menuItems)
                {
                    listItem.Width = itemWith;
                    listItem.ItemSelectedEvent += OnMenuSelected;
                }
            }
        }
        /// <summary>
        /// Refuses with a notice shown for 1.5 when status is not 0. Nothing happens without a
        /// question, and nothing is sent when the text equals the stored diagnose.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            if(status!= 0)
            {
              Controler.GetInstance().ShowNotice("业务已结束", 1.5);              
              return;
            }
      
            if (question == null)
            {
                return;
            }

            if(DiagnoseInfoEdit.Text != question.diagnose)
            {
                BusinessModule.Business.GetInstance().INTSaveDiagnose(busiId, DoctorDmn.Instance.account, DiagnoseInfoEdit.Text, this);
            }
        }

        private void DiagnoseInfo_MouseUp(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Opens the symptom selection window with OnSymptonSelected as its callback.
        /// </summary>
        private void DiagnoseInfoEdit_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            controler.LoadSymptonSelectWindow(OnSymptonSelected);
        }

        /// <summary>
        /// Skips a name already contained in the text as a substring. A non-empty text gets a comma
        /// before the new name, and the result is capped at 30 characters. For example, 25
        /// characters plus a 6-character name gives 25+6+1=32, so the joined string is cut to 30.
        /// The empty-text branch avoids a leading comma.
        /// </summary>
        public void OnSymptonSelected(object sender, DiagnosisItemSelectArgs args)
        {
            try
            {
                if (!this.DiagnoseInfoEdit.Text.Contains(args.diag.name)) 
                {
                    if (this.DiagnoseInfoEdit.Text.Length + args.diag.name.Length + 1 > 30)
                    {
                        DiagnoseInfoEdit.Text = (DiagnoseInfoEdit.Text + "," + args.diag.name).Substring(0, 30);
                    }
                    else if (this.DiagnoseInfoEdit.Text.Length == 0)
                    {
                        DiagnoseInfoEdit.Text += args.diag.name;
                    }
                    else
                    {
                        DiagnoseInfoEdit.Text += ("," + args.diag.name);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Does nothing until this control and selectDrugs are loaded. Each BusinessDrug is copied
        /// into a DrugInfo and added, and the loop stops at the first drug that AddDrug rejects, so
        /// later drugs are skipped.
        /// </summary>
        public void ShowOriginalDrugs(List<RALTEVEX.Domain.WebService.BusinessDrug> drugs, bool bCheck = false)
        {
            if (!IsLoaded || !selectDrugs.IsLoaded)
            {
                return;
            }
            foreach (RALTEVEX.Domain.WebService.BusinessDrug d in drugs)
            {
                DrugInfo info = new DrugInfo();
                info.drugid = d.drugId;
                info.chainsellid = d.chainSellId;
                info.storesellid = d.storeSellId;
                info.commonName = d.drugName;
                info.companyName = d.companyName;
                info.price = Convert.ToDouble(d.price);
                info.spec = d.spec;
                info.otc = d.otc;
                info.dosage = d.dosage;
                info.value = d.drugNum;
                info.unit = d.drugUnit;
                info.drugType = d.drugType;
                info.isAdvance = d.isAdvance;
                info.compositionArray = BusinessModule.Business.GetInstance().GetCompositions(d.compositionList);
                info.compositionList = d.compositionList;
                if (!selectDrugs.AddDrug(info, 3, false, false, 1))
                {
                    break;
                }
            }
            // With bCheck, selectDrugs is disabled and the whole list is checked against the
            // current store id.
            if (bCheck)
            {
               selectDrugs.Disable();
               business.WebCheckIsDrugsExist(StoreDmn.Instance.ID, drugs, this);
            }
            
        }

        /// <summary>
        /// Saves the diagnose when the editor loses focus and its text differs from the question's
        /// diagnose; without a question nothing is sent.
        /// </summary>
        private void DiagnoseInfoEdit_LostFocus(object sender, RoutedEventArgs e)
        {
            if (question == null)
            {
                return;
            }

            if (DiagnoseInfoEdit.Text != question.diagnose)
            {
                BusinessModule.Business.GetInstance().INTSaveDiagnose(busiId, DoctorDmn.Instance.account, DiagnoseInfoEdit.Text, this);
            }
        }


        /// <summary>
        /// Handles only RVArgs and keeps it for ShowQuestion. It builds a ReVisitParam from the
        /// source that matches type and sends it through ReturnVisit. Type 1 reads historyBusi and
        /// DoctorDmn fields, type 2 reads intQuestion with phoneUser, type 3 reads phoneUser, and
        /// type 4 reads signUserInfo. For type 0 the param is sent with no fields set.
        /// </summary>
        public void RVCall(object sender, EventArgs args)
        {
                if (args == null)
                {
                    return;
                }
                if (args is RVArgs)
                {
                    RVArgs arg = args as RVArgs;
                    this.rvArgs = arg;

                    ReVisitParam param = new ReVisitParam();
                    if (type == 1) //视频咨询回访
                    {
                        param.account = DoctorDmn.Instance.account;
                        param.docName = DoctorDmn.Instance.fullName;
                        param.appKey = historyBusi.appKey;
                        param.flegId = historyBusi.flegId;
                        // The history record's hospital id is cast to int to fit the param field.
                        param.hospitalId = (int)historyBusi.hospitalId;
                        param.hospitalName = historyBusi.hospitalName;
                        param.orignalBusiId = historyBusi.busiId;
                        param.orignalBusiType = 1;
                        param.patientSex = BusinessModule.Business.GetInstance().ConvertSex(historyBusi.custSex);
                        param.question = (historyBusi.symptom == null) ? "" : historyBusi.symptom;
                        param.userId = historyBusi.userId.ToString();
                        param.userTokenId = historyBusi.tokenId;
                        param.dpmtName = DoctorDmn.Instance.dpmtName;
                        param.title = DoctorDmn.Instance.title;
                        param.docIcon = DoctorDmn.Instance.avatar;
                        param.icon = historyBusi.avatar;
                        param.patientAge = historyBusi.custAge;
                        param.patientName = historyBusi.custName;
                    }
                    else if (type == 2)  //图文咨询回访
                    {
                        // Types 2–4 take doctor fields from the converted Doctor, whereas type 1
                        // reads DoctorDmn directly.
                        Doctor doc = DoctorDmn.Instance.ConvertToDoctor();
                        param.hospitalId = doc.hospitalId;
                        param.hospitalName = doc.cnName;
                        param.orignalBusiId = this.intQuestion.id;
                        param.orignalBusiType = 2;
                        param.title = doc.title;
                        param.account = doc.account;
                        param.dpmtName = doc.dpmtName;
                        param.userId = phoneUser.userid;
                        param.userTokenId = this.intQuestion.tokenId;
                        param.appKey = this.intQuestion.appKey;
                        param.flegId = this.intQuestion.flegId;
                        param.docIcon = doc.avatar;
                        param.icon = phoneUser.avatar;
                        param.patientSex = BusinessModule.Business.GetInstance().ConvertSex(this.intQuestion.patientSex);
                        param.question = (this.intQuestion.diagnose == null) ? "" : this.intQuestion.diagnose;
                        param.docName = doc.fullName;
                        param.patientName = this.intQuestion.patientName;
                        param.patientAge = this.intQuestion.patientAge;
                    }
                    else if (type == 3) //关注用户回访
                    {
                        Doctor doc = DoctorDmn.Instance.ConvertToDoctor();
                        param.hospitalId = doc.hospitalId;
                        param.hospitalName = doc.cnName;
                        param.orignalBusiId = this.phoneUser.revisitId;
                        // Types 3 and 4 pass their own type as the original busi type, while types
                        // 1 and 2 use the literals 1 and 2.
                        param.orignalBusiType = this.type;
                        param.title = doc.title;
                        param.account = doc.account;
                        param.dpmtName = doc.dpmtName;
                        param.userId = this.phoneUser.userid;
                        param.userTokenId = this.phoneUser.tokenId;
                        param.appKey = this.phoneUser.appKey;
                        param.flegId = this.phoneUser.flegId;
                        param.docIcon = doc.avatar;
                        param.icon = phoneUser.avatar;
                        param.patientSex = BusinessModule.Business.GetInstance().ConvertSex(this.phoneUser.sex);
                        param.question = "";
                        param.docName = doc.fullName;
                        param.patientName = this.phoneUser.nickName;
                        param.patientAge = this.phoneUser.age;
                    }
                    else if (type == 4)   //签约用户回访
                    {
                        Doctor doc = DoctorDmn.Instance.ConvertToDoctor();
                        param.hospitalId = doc.hospitalId;
                        param.hospitalName = doc.cnName;
                        param.orignalBusiId = this.signUserInfo.revisitId;
                        param.orignalBusiType = this.type;
                        param.title = doc.title;
                        param.account = doc.account;
                        param.dpmtName = doc.dpmtName;
                        param.userId = this.signUserInfo.userid;
                        param.userTokenId = this.signUserInfo.tokenId;
                        param.appKey = this.signUserInfo.appKey;
                        param.flegId = this.signUserInfo.flegId;
                        param.docIcon = doc.avatar;
                        param.icon = this.signUserInfo.avatar;
                        param.patientSex = BusinessModule.Business.GetInstance().ConvertSex(this.signUserInfo.sex);

                        param.question = "";
                        param.docName = doc.fullName;
                        param.patientName = this.signUserInfo.nickName;
                        param.patientAge = this.signUserInfo.age;
                    }

                    BusinessModule.Business.GetInstance().ReturnVisit(param,this);
                }
           
        
        }

        /// <summary>
        /// Switches this control to the new busi id with status 0 and requests its question; rvArgs
        /// is kept, so ShowQuestion then sends its content. loadedEvent is invoked with an RVArgs
        /// whose data is 0.
        /// </summary>
        public void StartRV(int busiId)
        {
            RVArgs arg = new RVArgs();
            arg.data = 0;
            this.busiId = busiId;
            this.status = 0;
            BusinessModule.Business.GetInstance().GetINTQuestion(DoctorDmn.Instance.account,busiId, this);
         
            if(loadedEvent!= null)
            {
                loadedEvent.Invoke(this, arg);
            }
            
        }

    }
    public partial class INTDockMenu : UserControl
    {
        /// <summary>
        /// Raised when a label is released, carrying that label's Tag as an integer.
        /// </summary>
        public event EventHandler<MenuItemSelectArgs> ItemSelectedEvent;

        public INTDockMenu()
        {
            this.InitializeComponent();
            this.MouseLeave += INTDockMenu_MouseLeave; 
        }

        void INTDockMenu_MouseLeave(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Hover sets an RGB(50, 127, 207) background, and Label_MouseLeave clears it back to null.
        /// </summary>
        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Label)
            {
                (sender as Label).Background = new SolidColorBrush(Color.FromRgb(50, 127, 207));
            }
        }

        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Label)
            {
                (sender as Label).Background = null;
            }
        }

        /// <summary>
        /// The label's Tag string is converted with Convert.ToInt32, so a null Tag gives 0 and
        /// non-numeric text throws. The event is raised only when it has subscribers.
        /// </summary>
        private void Label_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is Label)
            {
                int i = Convert.ToInt32((sender as Label).Tag as string);
                if (ItemSelectedEvent != null)
                {
                    MenuItemSelectArgs args = new MenuItemSelectArgs();
                    args.type = i;
                    ItemSelectedEvent(this, args);
                }
            }
        }
    }
}
