/*
 * Records a consultation's patient details and up to three diagnoses in a WPF user control, and
 * pushes each edit into the Business singleton as it happens. Diagnoses come from three places: a
 * keyword search over systemDmn's sorted diagnosis list, a selection window, or SetSympton. Each
 * one becomes a SymptonItem in DiagnosisesArea, and GetTotalDiagnosis rebuilds the combined
 * allDiagnosis string and symptonId after every add, delete or remark change. Age, sex, weight,
 * phone and owner are re-derived from their boxes and sent through SetWxUser when busiType is 9,
 * or SetPcUser otherwise; age and weight changes are also signalled after a delay. Callers set the
 * business context with SetBusiParam first, because CheckInput, the save paths and the layout
 * methods all read busiId and busiType.
 */
namespace WorkStation.UI.Sympton
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using BusinessModule;
    using global::Common.Tools;
    using RALTEVEX.Busi.Manager;
    using RALTEVEX.Domain;
    using RALTEVEX.Domain.Business;
    using RALTEVEX.Domain.WebService;
    using RALTEVEX.Log;
    using RALTEVEX.Tools;
    using PixelLab.Wpf;

    public partial class SymptonRecordControl : UserControl
    {
        /// <summary>
        /// Counts every child of DiagnosisesArea, not only SymptonItems, so any child makes this
        /// true.
        /// </summary>
        public bool HasDiag()
        {
            return DiagnosisesArea.Children.Count != 0;
        }

        /// <summary>
        /// Sex code taken from the checked radio button's Tag. "0" means none has been chosen, and
        /// CheckInput rejects that for the business types that require patient data.
        /// </summary>
        private string userSex = "0";

        /// <summary>
        /// Age text with a unit suffix appended. The change handlers rebuild it from UserAge and
        /// AgeType and pass it to SetWxUser or SetPcUser.
        /// </summary>
        private string userAge = "";

        /// <summary>
        /// Receives the drug list that a SymptonItem reports through OnSymptonDrugSelected.
        /// </summary>
        public Action<List<DBDrugInfo>> symptonDrugsSelected;

        public string StrSymptonFlag
        {
            get
            {
                return this.symptonFlag;
            }

            set
            {
                symptonFlag = value;
            }
        }

        /// <summary>
        /// Holds the main appeal text only in offline mode; Descripton_TextChanged writes it only
        /// while bOffline is set.
        /// </summary>
        public string StrSympton
        {
            get
            {
                return this.sympton;
            }

            set
            {
                sympton = value;
            }
        }

        /// <summary>
        /// Trimmed advice text, written by Advice_TextChanged.
        /// </summary>
        public string StrAdvice
        {
            get
            {
                return this.advice;
            }

            set
            {
                advice = value;
            }
        }

        private string symptonFlag = "";

        /// <summary>
        /// Id of the first SymptonItem whose Diag.id converts to a long. It is -1 when no item
        /// exists or no id converts. GetTotalDiagnosis sets it.
        /// </summary>
        private long symptonId = -1;
        
        /// <summary>
        /// Combined diagnosis text built by GetTotalDiagnosis. CheckInput treats an empty value as
        /// no diagnosis entered.
        /// </summary>
        private string allDiagnosis = "";

        private long storeId = -1;

        /// <summary>
        /// Copied onto each SymptonItem when the item is created. Delegates are immutable, so
        /// assigning this field later does not reach items already in DiagnosisesArea.
        /// </summary>
        public Action<List<PresTemplateVo>> PresTemplateVoAction;

        /// <summary>
        /// When 0, both save paths also call Business.SetSympton before uploading.
        /// </summary>
        private int type;
        private long busiId;

        /// <summary>
        /// Business type. 9 routes user edits to SetWxUser and locks phone and owner. 2 and 7 keep
        /// the patient fields editable on load. 2, 5, 7 and 9 make CheckInput demand name, sex and
        /// age.
        /// </summary>
        private int busiType;

        /// <summary>
        /// Owner flag parsed from cbOwner's selected Tag and passed to SetPcUser; Reset sets it
        /// back to 1.
        /// </summary>
        private int isOwner = 1;

        private string sympton = "";
        
        private string advice = "";

        /// <summary>
        /// Milliseconds that the age and weight notifications wait before firing, so a burst of
        /// edits yields one notification.
        /// </summary>
        private int delay = 1000;

        private int changeType = -1;
        /// <summary>
        /// Age in months; -1 when the age box is empty.
        /// </summary>
        private int userAgeMonth;
        public Action AgeChanged;
        /// <summary>
        /// Weight parsed from tbWeight; -1 when the text is not a number.
        /// </summary>
        private double userWeight;
        public Action WeightChanged;

        private object sender;

        /// <summary>
        /// Set by SetOfflineMode. It makes the main appeal handler keep text locally and stops the
        /// remark and allergy handlers from calling Business.
        /// </summary>
        private bool bOffline ;
        /// <summary>
        /// Matches runs of CJK unified ideographs. The search uses it to choose name matching over
        /// pinyin matching.
        /// </summary>
        private Regex cn = new Regex("[\u4e00-\u9fa5]+");

        /// <summary>
        /// Raised with this control as sender and null args after main appeal, keyword and advice
        /// edits.
        /// </summary>
        public EventHandler ContentChangeEvent;

        public SymptonRecordControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 业务信息
        /// </summary>
        public void SetBusiParam(long busiId,int busiType,int type=0, object sender = null)
        {
            // type defaults to 0, which makes the save paths also call SetSympton; sender is only
            // stored.
            this.busiId = busiId;
            this.busiType = busiType;
            this.type = type;
            this.sender = sender;
        }
        /// <summary>
        /// 病症记录
        /// </summary>
        /// <param name="keyword">病症信息</param>
        /// <param name="content">症状描述</param>
        public void SetSympton(string keyword,string content)
        {
            // Each parsed diagnosis becomes a SymptonItem wired to the same delete, edit, drug,
            // remark and template handlers used by the search and window paths. Unlike those
            // paths, this one has no three-item limit or name check, and it uses the Diagnosis
            // objects as returned rather than cloning them.
            List<Diagnosis> diagList = DiagnosisHelper.GetDiagnosisesFromString(keyword);
            foreach (Diagnosis diag in diagList)
            {
                SymptonItem item = new SymptonItem(diag,StoreDmn.Instance.ID);
                item.HorizontalAlignment = HorizontalAlignment.Stretch;
                item.ItemDeleteEvent += SymptonItemDeleteEvent;
                item.ItemEditEvent += SymptonItemEditEvent;
                item.ItemDrugSelectedAction = OnSymptonDrugSelected;
                item.SymptonItemRemarkAddedEvent += SymptonItemRemarkAddedEvent;
                item.PresTemplateVoAction += this.PresTemplateVoAction;
                DiagnosisesArea.Children.Add(item);
            }
            // Runs before MainAppeal is filled, so the appeal text sent to Business with the
            // diagnoses is whatever MainAppeal held beforehand.
            GetTotalDiagnosis();
            MainAppeal.Text = content;
        }

        public void OnSymptonDrugSelected(string remarks,List<DBDrugInfo> drugs)
        {
            // The dispatcher call lets this run from a non-UI thread. An empty remarks string
            // leaves the current remark unchanged. The drug list is forwarded on the caller's
            // thread.
            this.Dispatcher.Invoke(()=> {
                if (!string.IsNullOrEmpty(remarks))
                { Remark.Text = remarks; }
            });
            symptonDrugsSelected?.Invoke(drugs);
        }
        /// <summary>
        /// 用户信息
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="userSex"></param>
        /// <param name="monthAge"></param>
        /// <param name="weight"></param>
        public void SetUserInfo(string userName, string userSex, int monthAge, double weight, string lastBusiTime = "", string userPhone = "", int isOwner = -1)
        {
            // Sex codes other than the four tested values leave both radio buttons as they were.
            // Checking one raises Rb_Checked, which pushes the user data.
            try
            {
                this.PhoneNumber.Text = userPhone;
                if (userSex == "1" || userSex == "S00030001")
                {
                    RbMale.IsChecked = true;
                }
                else if(userSex == "2" || userSex == "S00030002")
                {
                    RbFemale.IsChecked = true;
                }

                if(monthAge >= 0)
                {
                    // Whole years are shown when the month count divides by 12. For example, 24
                    // months shows 2 with index 0, and 30 months shows 30 with index 1.
                    UserAge.Text = monthAge % 12 == 0 ? (monthAge / 12).ToString() : monthAge.ToString();
                    if(monthAge % 12 == 0)
                    {
                        AgeType.SelectedIndex = 0;
                    }
                    else
                    {
                        AgeType.SelectedIndex = 1;
                    }
                }
                else
                {
                    // A negative age leaves UserAge untouched and only selects index 0.
                    AgeType.SelectedIndex = 0;
                }

                // -1 means no weight. Any other value is shown with one decimal, so 62 appears as
                // 62.0.
                if(weight != -1)
                { 
                    this.tbWeight.Text =string.Format("{0:0.0}",weight);
                }
                // isOwner 0 selects index 1 and 1 selects index 0. Any other value is used as the
                // index itself, so the default -1 clears the selection.
                switch (isOwner)
                {
                    case 0:
                        this.cbOwner.SelectedIndex = 1;
                        break;
                    case 1:
                        this.cbOwner.SelectedIndex = 0;
                        break;
                    default:
                        this.cbOwner.SelectedIndex = isOwner;
                        break;
                }
                this.UserName.Text = userName;
                // Called directly with null args so the filled fields are converted and pushed to
                // Business once. This also evaluates the age colour and schedules the delayed
                // notifications.
                UserName_TextChanged(null, null);
            }
            catch
            {

            }
            finally
            {
                // Runs even after an exception. For businesses that are not Wx businesses, the
                // title turns red and names lastBusiTime when that is non-empty.
                if (!BusinessDmn.Instance.IsWxBusiness())
                {
                    Title.Foreground = Brushes.Red;
                    if(lastBusiTime != null && lastBusiTime.Length > 0)
                    {
                        Title.Content = string.Format("【快速处方】以下是用户{0}的咨询记录,可以修改",lastBusiTime);
                    }
                    else
                    {
                        Title.Content = "【快速处方】以下是用户上次的咨询记录,可以修改";
                    }
                }
            }
        }

        public void SetRecordInfo(string advice,string guoms,string remark)
        {
            try
            {
                // Exceptions are swallowed, so a failure part-way leaves the boxes before it
                // already set.
                this.Advice.Text = advice;
                this.Guoms.Text = guoms;
                this.Remark.Text = remark;
            }
            catch
            {

            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Business types 2 and 7 keep the patient fields editable and default to male. Every
            // other type locks name, sex and age on load.
            if (busiType == 2 || busiType == 7)
            {
                RbMale.IsChecked = true;
                return;
            }
            UserName.IsEnabled = false;
            RbFemale.IsEnabled = false;
            RbMale.IsEnabled = false;
            UserAge.IsEnabled = false;
        }

        public void SetOfflineMode(long storeId)
        {
            try
            {
                // Hides the patient grid and lets the record grid span rows 1 to 3. It collapses
                // the record grid's own rows 2 to 4 and hides the save button.
                this.GridUser.Visibility = Visibility.Collapsed;
                Grid.SetRow(this.GridRecord, 1);
                Grid.SetRowSpan(this.GridRecord, 3);
                BtnSave.Visibility = Visibility.Hidden;
                this.GridRecord.RowDefinitions[2] = new RowDefinition { Height = new GridLength(0) };
                this.GridRecord.RowDefinitions[3] = new RowDefinition { Height = new GridLength(0) };
                this.GridRecord.RowDefinitions[4] = new RowDefinition { Height = new GridLength(0) };
                this.storeId = storeId;
                // With bOffline set, Descripton_TextChanged stores text in sympton, and the Remark
                // and Guoms handlers stop calling Business.
                this.bOffline = true;

                // The search dropdown is moved and shortened to fit the collapsed layout.
                this.symptonAssociation.Margin = new Thickness(26, 295, 34, 0);
                this.symptonAssociation.MaxHeight = 61;

            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Checks in a fixed order and stops at the first failure. On failure it shows a 1.5-second
        /// notice and returns false.
        /// </summary>
        public bool CheckInput()
        {
            if(busiId <= 0)
            {
                Controler.GetInstance().ShowNotice("数据异常,没有业务id", 1.5);
                return false;
            }
            // Patient fields are checked only for business types 2, 5, 7 and 9. Other types skip
            // straight to the diagnosis and allergy checks.
            if (busiType == 2 || busiType == 5 || busiType == 7 || busiType == 9)
            {
                if (UserName.Text.Length == 0)
                {
                    Controler.GetInstance().ShowNotice("请输入姓名", 1.5);
                    return false;
                }

                // userSex is set by Rb_Checked, so checking RbMale or RbFemale is what satisfies
                // this check.
                if (string.IsNullOrEmpty(this.userSex) || this.userSex == "0")
                {
                    Controler.GetInstance().ShowNotice("请选择性别", 1.5);
                    return false;
                }
                if (UserAge.Text.Length == 0)
                {
                    Controler.GetInstance().ShowNotice("请输入年龄", 1.5);
                    return false;
                }
                if(!IsNumberic(UserAge.Text.NarrowToSmall()))
                {
                    Controler.GetInstance().ShowNotice("年龄必须为数字", 1.5);
                    return false;
                }
                // The limit counts the raw text. For example, 12.5 (four characters) passes and
                // 100.5 (five) fails.
                if (UserAge.Text.Length > 4)
                {
                    Controler.GetInstance().ShowNotice("年龄长度超过限制", 1.5);
                    return false;
                }
                // Age is converted to months with the tag rule: tag "1" keeps the number as
                // months, and any other tag multiplies by 12, truncating. So 201 years gives 2412
                // months, above the 2400 cap, while 2400 with tag "1" passes.
                if((int)(Convert.ToDouble(UserAge.Text.Trim().NarrowToSmall()) * (((ComboBoxItem)AgeType.SelectedItem).Tag.ToString() == "1"? 1:12)) > 2400)
                {
                    Controler.GetInstance().ShowNotice("输入的年龄不合理", 1.5);
                    return false;
                }
                // Weight is optional. When present, it must parse, be at most five characters long
                // and not exceed 500.
                if(tbWeight.Text.Length != 0)
                {
                    if (!IsNumberic(tbWeight.Text.NarrowToSmall()))
                    {
                        Controler.GetInstance().ShowNotice("体重必须为数字", 1.5);
                        return false;
                    }
                    if (tbWeight.Text.Length > 5)
                    {
                        Controler.GetInstance().ShowNotice("体重长度超过限制", 1.5);
                        return false;
                    }
                    if(Convert.ToDouble(tbWeight.Text.Trim().NarrowToSmall()) > 500)
                    {
                        Controler.GetInstance().ShowNotice("输入的体重不合理", 1.5);
                        return false;
                    }
                }
                
            }
            // allDiagnosis is only filled by GetTotalDiagnosis, so at least one diagnosis item
            // must exist.
            if (string.IsNullOrEmpty(allDiagnosis))
            {
                Controler.GetInstance().ShowNotice("请输入初步诊断", 1.5);
                return false;
            }
            // Allergy history is required only while Guoms is enabled; DisableUserInfo turns it
            // off.
            if (Guoms.IsEnabled && Guoms.Text.Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入过敏史", 1.5);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uploads run only after CheckInput passes, in this order: sympton, then advice if
        /// non-empty, then user info. The user info is read from PatientDmn, not from this
        /// control's fields.
        /// </summary>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!CheckInput())
                {
                    return;
                }

                if(type == 0)
                {
                    Business.GetInstance().SetSympton(symptonId, allDiagnosis, MainAppeal.Text.Trim());
                }
                Business.GetInstance().UploadBusiSympton(this.busiId, this.busiType,allDiagnosis,MainAppeal.Text.Trim(), this);
                if(Advice.Text.Trim().Length > 0)
                {
                    Business.GetInstance().UploadBusiAdvice(this.busiId, this.busiType, Advice.Text.Trim(), this);
                }

                Business.GetInstance().UploadUserInfo(this.busiId,this.busiType,
                    PatientDmn.Instance.CustName,PatientDmn.Instance.Sex, PatientDmn.Instance.AgeObj.DisplayAge,
                    PatientDmn.Instance.AgeObj.AgeMonth, PatientDmn.Instance.Weight,this);

                // The button stays disabled until ShowResult runs. If an upload throws first, this
                // line is never reached and the button stays enabled.
                BtnSave.IsEnabled = false;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Follows the same sequence as BtnSave_Click, with two differences: bCheck can skip
        /// validation, and the sympton and advice uploads get null instead of this control. The
        /// save button's state is not touched.
        /// </summary>
        public bool SaveInfo(bool bCheck)
        {
            try
            {
                if(bCheck && !CheckInput())
                {
                    return false;
                }

                if (type == 0)
                {
                    Business.GetInstance().SetSympton(symptonId, allDiagnosis, MainAppeal.Text.Trim());
                }
                Business.GetInstance().UploadBusiSympton(this.busiId, this.busiType, allDiagnosis, MainAppeal.Text.Trim(), null);
                if (Advice.Text.Trim().Length > 0)
                {
                    Business.GetInstance().UploadBusiAdvice(this.busiId, this.busiType, Advice.Text.Trim(), null);
                }

                Business.GetInstance().UploadUserInfo(this.busiId, this.busiType,
                    PatientDmn.Instance.CustName, PatientDmn.Instance.Sex, PatientDmn.Instance.AgeObj.DisplayAge,
                    PatientDmn.Instance.AgeObj.AgeMonth, PatientDmn.Instance.Weight, this);

                return true;
            }
            catch (Exception)
            {
                return true;
            }
        }

        /// <summary>
        /// Re-enables the save button, then shows either a success notice or the exception's
        /// message.
        /// </summary>
        public void ShowResult(bool br, Exception ex)
        {
            try
            {
                BtnSave.IsEnabled = true;
                if (br)
                {
                    Controler.GetInstance().ShowNotice("保存成功", 1.5);
                }
                else
                {
                    Controler.GetInstance().ShowNotice(ex.Message, 1.5);
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Returns the control to an empty record. The business id, cached age, sex, weight and
        /// store id go back to their unset values, every diagnosis item is removed, and every box
        /// and radio button is cleared. busiType, type and bOffline are left unchanged.
        /// </summary>
        public void Reset()
        {
            busiId = 0;
            userAge = "";
            userAgeMonth = -1;
            this.userSex = "0";
            userWeight = -1;
            storeId = -1;
            SymptonItem.i = 0;
            allDiagnosis = "";
            tbSearchDiagnosis.Text = "";
            // Each item's diagnosis remark is blanked before removal, as SymptonItemDeleteEvent
            // does for a single item.
            foreach (UIElement element in DiagnosisesArea.Children)
            {
                if (element is SymptonItem)
                {
                    (element as SymptonItem).Diag.remark = "";
                }
            }
            // allDiagnosis was cleared directly above; GetTotalDiagnosis is not called, so no
            // SetSympton call is made from here.
            DiagnosisesArea.Children.Clear();
            UserName.Text = "";
            UserAge.Text = "";
            AgeType.SelectedIndex = 0;
            PhoneNumber.Text = "";
            cbOwner.SelectedIndex = 0;
            isOwner = 1;
            tbWeight.Text = "";
            MainAppeal.Text = "";
            Descripton.Text = "";
            Advice.Text = "";
            RbMale.IsChecked = false;
            RbFemale.IsChecked = false;
            Remark.Text = "";
            Guoms.Text = "";
            Title.Content = "患者信息记录";
        }
        /// <summary>
        /// Guards the one-time wiring in UserControl_Loaded. WPF raises Loaded each time the
        /// control re-enters the visual tree, and without this flag each time would add duplicate
        /// handlers.
        /// </summary>
        bool bInit = false;

        /// <summary>
        /// Hooks the dropdown's selection and paging events and the shared remark popup's event,
        /// once only.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!bInit)
                {
                    symptonAssociation.ItemSelectedEvent += SymptonAssociation_ItemSelectedEvent;
                    symptonAssociation.GetOtherItems += SymptonAssociation_GetOtherItems;
                    symptonRemark.SymptonItemRemarkAddedEvent += SymptonItemRemarkAddedEvent; 
                    bInit = true;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Builds allDiagnosis from each item as its name, then ":" and the remark when the remark
        /// is non-empty, with "|" between items. For example, item A with remark r followed by item
        /// B gives "A:r|B". The result always goes to Business.SetSympton; an empty area sends -1
        /// and an empty string.
        /// </summary>
        public void GetTotalDiagnosis()
        {
            allDiagnosis = "";
            symptonId = -1;
            if (DiagnosisesArea.Children == null || DiagnosisesArea.Children.Count == 0)
            {
                Business.GetInstance().SetSympton(symptonId, allDiagnosis, MainAppeal.Text.Trim());
                return;
            }
            for(int i = 0; i< DiagnosisesArea.Children.Count;i++)
            {
                UIElement element = DiagnosisesArea.Children[i];
                if (element is SymptonItem)
                {
                    SymptonItem item = element as SymptonItem;
                    allDiagnosis += item.Diag.name;

                    // An id that fails to convert is skipped, and the next item's id is tried.
                    if (symptonId == -1)
                    {
                        try
                        {
                            symptonId = Convert.ToInt64(item.Diag.id);
                        }
                        catch { }
                    }

                    if (!string.IsNullOrEmpty(item.Diag.remark))
                    {
                        allDiagnosis = allDiagnosis + ":" + item.Diag.remark;
                    }
                    // The separator test compares the index against the total child count, so it
                    // relies on every child being a SymptonItem.
                    if (i != DiagnosisesArea.Children.Count - 1)
                    {
                        allDiagnosis += "|";
                    }
                }
            }
            Business.GetInstance().SetSympton(symptonId, allDiagnosis, MainAppeal.Text.Trim());
        }

        /// <summary>
        /// The shared symptonRemark popup identifies its diagnosis by id, so the matching item is
        /// looked up and refreshed. An item that raises the event refreshes itself. Either way, the
        /// combined text is rebuilt afterwards.
        /// </summary>
        private void SymptonItemRemarkAddedEvent(object sender, EventArgs e)
        {
            if (sender is SymptonRemark)
            {
                SymptonRemark remark = sender as SymptonRemark;
                foreach (UIElement element in DiagnosisesArea.Children)
                {
                    if (element is SymptonItem)
                    {
                        SymptonItem item = element as SymptonItem;
                        if (item.Diag.id == remark.Diag.id)
                        {
                            item.RefreshInfo();
                            break;
                        }
                    }
                }
            }
            else if (sender is SymptonItem)
            {
                (sender as SymptonItem).RefreshInfo();
            }
            GetTotalDiagnosis();
        }

        /// <summary>
        /// The dropdown closes and the search box clears before the checks run, so even a rejected
        /// pick resets the search.
        /// </summary>
        private void SymptonAssociation_ItemSelectedEvent(object sender, DiagnosisItemSelectArgs e)
        {
            symptonAssociation.Height = 0;
            tbSearchDiagnosis.Text = "";
            // A count above 2 means three diagnoses already exist, which is the limit.
            if (DiagnosisesArea.Children.Count > 2)
            {
                Controler.GetInstance().ShowNotice("最多只能选择三种诊断信息", 1.5);
                return;
            }
            foreach (UIElement element in DiagnosisesArea.Children)
            {
                // Duplicates are detected by name, not by id.
                if (element is SymptonItem && (element as SymptonItem).Diag.name == e.diag.name)
                {
                    Controler.GetInstance().ShowNotice("诊断信息已存在", 1.5);
                    return;
                }
            }

            // The diagnosis is cloned so that a remark set on the item does not change the entry
            // in the shared search list.
            SymptonItem item = new SymptonItem(e.diag.Clone() as Diagnosis,StoreDmn.Instance.ID);
            item.HorizontalAlignment = HorizontalAlignment.Stretch;
            item.ItemDeleteEvent += SymptonItemDeleteEvent;
            item.ItemEditEvent += SymptonItemEditEvent;
            item.ItemDrugSelectedAction = OnSymptonDrugSelected;
            item.SymptonItemRemarkAddedEvent += SymptonItemRemarkAddedEvent;
            item.PresTemplateVoAction+= this.PresTemplateVoAction;
            DiagnosisesArea.Children.Add(item);
            GetTotalDiagnosis();
        }

        /// <summary>
        /// Opens the shared remark popup near the item's AddRemark element. The point (10,0) on
        /// that element is mapped into this control's coordinates and offset by -136 and -123. For
        /// example, a mapped point of (300, 400) gives a margin of (164, 277).
        /// </summary>
        private void SymptonItemEditEvent(object sender, EventArgs e)
        {
            if (sender is SymptonItem)
            {
                SymptonItem item = sender as SymptonItem;
                Point pt = item.AddRemark.TranslatePoint(new Point(10, 0), this);
                symptonRemark.Margin = new Thickness(pt.X - 136, pt.Y - 123, 0, 0);
                symptonRemark.Height = 130;
                symptonRemark.Opacity = 1;
                symptonRemark.SetDiag(item.Diag);
            }
        }

        /// <summary>
        /// Clears the remark on the diagnosis, removes the item, then rebuilds the combined text.
        /// </summary>
        private void SymptonItemDeleteEvent(object sender, EventArgs e)
        {
            if (sender is SymptonItem)
            {
                SymptonItem item = sender as SymptonItem;
                item.Diag.remark = "";
                DiagnosisesArea.Children.Remove(item);
                GetTotalDiagnosis();
            }
        }

        /// <summary>
        /// 启用患者控件
        /// </summary>
        public void EnableUserInfo()
        {
            // Unlocks the patient fields and rebuilds the record grid rows, but phone and owner
            // stay locked for business type 9. Rows are replaced with new RowDefinition objects
            // rather than edited.
            CommandLog.GetLog().WriteLog("EnableUserInfo", "busiType :" + busiType.ToString());

            UserName.IsEnabled = true;
            RbFemale.IsEnabled = true;
            RbMale.IsEnabled = true;
            UserAge.IsEnabled = true;
            tbWeight.IsEnabled = true;
            if (busiType == 9)
            {
                PhoneNumber.IsEnabled = false;
                cbOwner.IsEnabled = false;
            }
            else
            {
                PhoneNumber.IsEnabled = true;
                cbOwner.IsEnabled = true;
            }
            GridRecord.RowDefinitions[1] = new RowDefinition { Height = new GridLength(94, GridUnitType.Pixel) };

            GridRecord.RowDefinitions[3] = new RowDefinition { Height = new GridLength(1.2, GridUnitType.Star) };

            // Type 9 shows row 2 and hides row 4; other types do the reverse.
            if (busiType != 9)
            {
                GridRecord.RowDefinitions[2] = new RowDefinition { Height = new GridLength(0) };
                GridRecord.RowDefinitions[4] = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
            }
            else
            {
                GridRecord.RowDefinitions[2] = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
                GridRecord.RowDefinitions[4] = new RowDefinition { Height = new GridLength(0) };
            }
            Remark.IsEnabled = true;
            Guoms.IsEnabled = true;

            // The dropdown is repositioned and given more height to match this layout.
            symptonAssociation.Margin = new Thickness(26, 173, 34, 0);
            symptonAssociation.MaxHeight = 183;

            GridRecord.InvalidateVisual();

        }
        /// <summary>
        /// 禁用患者控件
        /// </summary>
        public void DisableUserInfo()
        {
            // Locks every patient field plus Remark and Guoms. Once Guoms is disabled, CheckInput
            // no longer requires allergy history. Rows 3 and 4 collapse, and rows 1 and 2 share
            // the space.
            CommandLog.GetLog().WriteLog("DisableUserInfo", "busiType :" + busiType.ToString());

            UserName.IsEnabled = false;
            RbFemale.IsEnabled = false;
            RbMale.IsEnabled = false;
            UserAge.IsEnabled = false;
            tbWeight.IsEnabled = false;
            PhoneNumber.IsEnabled = false;
            cbOwner.IsEnabled = false;
            GridRecord.RowDefinitions[1] = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
            
            GridRecord.RowDefinitions[2] = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
            GridRecord.RowDefinitions[3] = new RowDefinition { Height = new GridLength(0) };
            GridRecord.RowDefinitions[4] = new RowDefinition { Height = new GridLength(0) };
            symptonAssociation.Margin = new Thickness(26, 206, 34, 0);
            symptonAssociation.MaxHeight = 150;
            Remark.IsEnabled = false;
            Guoms.IsEnabled = false;

            GridRecord.InvalidateVisual();

        }

        /// <summary>
        /// The radio button's Tag becomes the sex code. Age is sent from the cached userAge and
        /// userAgeMonth, while weight is re-read from tbWeight.
        /// </summary>
        private void Rb_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                RadioButton rb = sender as RadioButton;
                userSex = rb.Tag as string;
                string weight = tbWeight.Text.NarrowToSmall();
                if (IsNumberic(weight))
                {
                    userWeight = Convert.ToDouble(weight);
                }
                else
                {
                    userWeight = -1;
                }
                if (busiType == 9)
                {
                    Business.GetInstance().SetWxUser(UserName.Text, userSex, userAge, userAgeMonth, userWeight, Guoms.Text);
                }
                else
                {
                    Business.GetInstance().SetPcUser(UserName.Text, userSex, userAge, userAgeMonth, userWeight,PhoneNumber.Text,isOwner);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Recomputes age and weight from their boxes, whatever triggered the call, and pushes the
        /// user to Business. When those values change, it schedules delayed AgeChanged and
        /// WeightChanged calls.
        /// </summary>
        private void UserName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                bool changeAge = false;
                if (UserAge.Text.Trim().Length != 0)
                {
                    string tmp = UserAge.Text.Trim().NarrowToSmall();
                    string tmp1 = ((ComboBoxItem)AgeType.SelectedItem).Tag.ToString();
                    userAge = tmp + (tmp1 == "1" ? "月" : "岁");
                    // Months are truncated after scaling: 2.5 with a non-month tag gives 30, and 7
                    // with tag "1" gives 7. A result of zero is not stored, so userAgeMonth keeps
                    // its previous value.
                    int newMonth = (int)(Convert.ToDouble(tmp) * (tmp1 == "1" ? 1 : 12));
                    if (this.userAgeMonth != newMonth && newMonth > 0)
                    {
                        this.userAgeMonth = newMonth;
                        changeAge = true;
                    }
                }
                else
                {
                    userAge = "";
                    userAgeMonth = -1;
                }
                #region 修改年龄颜色
                // The age is compared in whole years (months / 12, truncated). It turns red below
                // ageMin or at or above ageMax, and a bound of -1 disables that side. For example,
                // with 30 months and ageMin 3, 30 / 12 = 2 is under the limit.
                if ((StoreDmn.Instance.NearStoreSpecial.ageMin != -1 && userAgeMonth / 12 < StoreDmn.Instance.NearStoreSpecial.ageMin) || (StoreDmn.Instance.NearStoreSpecial.ageMax != -1 && userAgeMonth / 12 >= StoreDmn.Instance.NearStoreSpecial.ageMax))
                {
                    UserAge.Foreground = Brushes.Red;
                }
                else
                {
                    UserAge.Foreground = Brushes.Black;
                } 
                #endregion
                string weight = tbWeight.Text.NarrowToSmall();
                bool change2 = false;
                if (IsNumberic(weight))
                {
                    double newWeight = Convert.ToDouble(weight);
                    if (this.userWeight != newWeight)
                    {
                        this.userWeight = newWeight;
                        change2 = true;
                    }   
                }
                else
                {
                    userWeight = -1;
                }
                if (busiType == 9)
                {
                    Business.GetInstance().SetWxUser(UserName.Text, userSex, userAge, userAgeMonth, userWeight, Guoms.Text);
                }
                else
                {
                    Business.GetInstance().SetPcUser(UserName.Text, userSex, userAge, userAgeMonth, userWeight,PhoneNumber.Text,isOwner);
                }
                // Any pending age notification is cancelled. A new task then waits delay
                // milliseconds and, on the UI thread, fires AgeChanged only if no later change
                // cancelled it. Typing 2 and then 25 within a second therefore yields one call.
                if (changeAge && userAgeMonth > 0)
                {
                    if (ctsAge != null)
                    {
                        if (ctsAge.Token.CanBeCanceled)
                        {
                            ctsAge.Cancel();
                        }
                    }
                    ctsAge = new CancellationTokenSource();
                    new Task(() => {
                        CancellationToken ct = ctsAge.Token;
                        Thread.Sleep(delay);
                        this.Dispatcher.Invoke(()=> {
                            if (!ct.IsCancellationRequested)
                            {
                                AgeChanged?.Invoke();
                                Console.WriteLine("++++++++++++++++++ AgeChanged?.Invoke(changeType) Age：" + userAge);
                            }
                        });
                    }, ctsAge.Token).Start();
                }
                // Weight uses the same delay scheme with its own token source, so age and weight
                // notifications never cancel each other.
                if (change2 && userWeight > 0)
                {
                    if (ctsWeight != null)
                    {
                        if (ctsWeight.Token.CanBeCanceled)
                        {
                            ctsWeight.Cancel();
                        }
                    }
                    ctsWeight = new CancellationTokenSource();
                    new Task(() => {
                        CancellationToken ct = ctsWeight.Token;
                        Thread.Sleep(delay);
                        this.Dispatcher.Invoke(()=> {
                            if (!ct.IsCancellationRequested)
                            {
                                WeightChanged?.Invoke();
                                Console.WriteLine("++++++++++++++++++ WeightChanged?.Invoke(changeType) Weight：" + userWeight.ToString());
                            }
                        });
                    }, ctsWeight.Token).Start();
                }
            }
            catch
            {

            }
        }
        CancellationTokenSource ctsAge;
        CancellationTokenSource ctsWeight;
        /// <summary>
        /// Uses MainAppeal's text whichever box raised the event. Offline, the text is kept in
        /// sympton; online, it is sent to Business with the current diagnoses, untrimmed, unlike
        /// the save paths.
        /// </summary>
        private void Descripton_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (bOffline)
            {
                sympton = MainAppeal.Text;
            }
            else
            {
                Business.GetInstance().SetSympton(symptonId, allDiagnosis, MainAppeal.Text);
            }
            if (ContentChangeEvent != null )
            {
                ContentChangeEvent(this,null);
            }
        }

        private void Keyword_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                BusinessModule.Business.GetInstance();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Callback for the window opened by SelectDiagnosis_Click. It applies the same three-item
        /// limit, name check and clone as the dropdown path, but leaves the search box and dropdown
        /// as they are.
        /// </summary>
        public void OnSymptonSelected(object sender, DiagnosisItemSelectArgs args)
        {
            try
            { 
                if (DiagnosisesArea.Children.Count > 2)
                {
                    Controler.GetInstance().ShowNotice("最多只能选择三种诊断信息", 1.5);
                    return;
                }
                foreach (UIElement element in DiagnosisesArea.Children)
                {
                    if (element is SymptonItem && (element as SymptonItem).Diag.name == args.diag.name)
                    {
                        Controler.GetInstance().ShowNotice("诊断信息已存在", 1.5);
                        return;
                    }
                }

                SymptonItem item = new SymptonItem(args.diag.Clone() as Diagnosis,StoreDmn.Instance.ID);
                item.HorizontalAlignment = HorizontalAlignment.Stretch;
                item.ItemDeleteEvent += SymptonItemDeleteEvent;
                item.ItemEditEvent += SymptonItemEditEvent;
                item.ItemDrugSelectedAction = OnSymptonDrugSelected;
                item.SymptonItemRemarkAddedEvent += SymptonItemRemarkAddedEvent;
                   
                item.PresTemplateVoAction+= this.PresTemplateVoAction;
                DiagnosisesArea.Children.Add(item);
                GetTotalDiagnosis();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Only forwards the change through ContentChangeEvent; nothing is stored.
        /// </summary>
        private void Keyword_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (ContentChangeEvent != null)
                {
                    ContentChangeEvent(this, null);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Stores the trimmed advice for StrAdvice, sends it to Business, and raises
        /// ContentChangeEvent.
        /// </summary>
        private void Advice_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                advice = Advice.Text.Trim();
                Business.GetInstance().SetAdvice(advice);
                if (ContentChangeEvent != null)
                {
                    ContentChangeEvent(this, null);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Remark text reaches Business only when not offline; Guoms_TextChanged follows the same
        /// rule.
        /// </summary>
        private void Rmark_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!bOffline)
            {
                Business.GetInstance().SetRemark(Remark.Text);
            }
        }

        private void Guoms_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!bOffline)
            {
                Business.GetInstance().SetGuomus(Guoms.Text);
            }
        }

        /// <summary>
        /// Cancels any paste that is not a string, or whose text IsNumberic rejects after
        /// NarrowToSmall, so only numeric text can be pasted.
        /// </summary>
        private void UserName_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string result = (string)e.DataObject.GetData(typeof(string));
                if (!IsNumberic((result.NarrowToSmall())))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                e.CancelCommand();
            }
        }

        /// <summary>
        /// Space is stopped at the key level; the PreviewTextInput filter below handles the other
        /// characters.
        /// </summary>
        private void UserName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Blocks any input whose text contains a character other than a digit or '.'. Char.IsDigit
        /// accepts any Unicode decimal digit, not only ASCII 0 to 9.
        /// </summary>
        private void UserName_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Text))
            {
                e.Handled = true;
            }
            String str = e.Text;
            for(int i = 0; i < str.Length; i ++)
            {
                char converstr = str[i];
                if (!Char.IsDigit(converstr) && converstr != '.')
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Re-derives age and weight after the unit changes and pushes the user. Unlike
        /// UserName_TextChanged, it stores the month count even when that count is zero, and it
        /// schedules no AgeChanged call.
        /// </summary>
        private void AgeType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                if (UserAge.Text.Trim().Length != 0)
                {
                    string tmp = UserAge.Text.Trim().NarrowToSmall();
                    string tmp1 = ((ComboBoxItem)AgeType.SelectedItem).Tag.ToString();
                    userAge = tmp + (tmp1 == "1" ? "月" : "岁");
                    userAgeMonth = (int)(Convert.ToDouble(tmp) * (tmp1 == "1"? 1:12));
                }
                else
                {
                    userAge = "";
                    userAgeMonth = -1;
                }
                string weight = tbWeight.Text.NarrowToSmall();
                if (IsNumberic(weight))
                {
                    userWeight = Convert.ToDouble(weight);
                }
                else
                {
                    userWeight = -1;
                }
                if (busiType == 9)
                {
                    Business.GetInstance().SetWxUser(UserName.Text, userSex, userAge, userAgeMonth, userWeight, Guoms.Text);
                }
                else
                {
                    Business.GetInstance().SetPcUser(UserName.Text, userSex, userAge, userAgeMonth, userWeight, PhoneNumber?.Text, isOwner);
                }
                // When StoreDmn has a positive ID, the colour update and the age-limit notice are
                // both skipped.
                if (StoreDmn.Instance.ID > 0)
                {
                    return;
                }
                #region 修改年龄颜色
                if ((StoreDmn.Instance.NearStoreSpecial.ageMin != -1 && userAgeMonth / 12 < StoreDmn.Instance.NearStoreSpecial.ageMin) || (StoreDmn.Instance.NearStoreSpecial.ageMax != -1 && userAgeMonth / 12 >= StoreDmn.Instance.NearStoreSpecial.ageMax))
                {
                    UserAge.Foreground = Brushes.Red;
                }
                else
                {
                    UserAge.Foreground = Brushes.Black;
                }
                // The notice wording depends on which bounds are set: both, only ageMin, or only
                // ageMax. The notice must be closed by hand.
                if (!string.IsNullOrEmpty(UserAge?.Text) && UserAge.Foreground == Brushes.Red)
                {
                    if (StoreDmn.Instance.NearStoreSpecial.ageMin != -1 && StoreDmn.Instance.NearStoreSpecial.ageMax != -1)
                    {
                        Controler.GetInstance().ShowManuualCloseNotice("该药店所属区域处方年龄限制为\n" + StoreDmn.Instance.NearStoreSpecial.ageMin + "岁至" + StoreDmn.Instance.NearStoreSpecial.ageMax + "岁(不含)。", false);
                    }
                    else if(StoreDmn.Instance.NearStoreSpecial.ageMin != -1)
                    {
                        Controler.GetInstance().ShowManuualCloseNotice("该药店所属区域处方年龄限制为\n不小于" + StoreDmn.Instance.NearStoreSpecial.ageMin + "岁。", false);
                    }
                    else if (StoreDmn.Instance.NearStoreSpecial.ageMax != -1)
                    {
                        Controler.GetInstance().ShowManuualCloseNotice("该药店所属区域处方年龄限制为\n不大于" + StoreDmn.Instance.NearStoreSpecial.ageMax + "岁。", false);
                    }
                } 
                #endregion
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            } 
        }

        public static bool IsNumberic(string value)
        {
            try
            {
                if (value == null || value.Length == 0)
                {
                    return false;
                }
                Convert.ToDouble(value);
                return true;
            }
            catch { }

            return false;
        }
        /// <summary>
        /// Resume positions for the four search passes. They are kept between calls while cachkey
        /// is unchanged, so the dropdown can page through further matches.
        /// </summary>
        int cachidx1, cachidx2, cachidx3, cachidx4 = 0;
        string cachkey = "";
        /// <summary>
        /// Adds at most 20 matches per call. Chinese keywords are matched on name and others on
        /// pinyin. The passes run in order: exact, prefix, contained but not at the start, then
        /// either a similarity score (names) or the full spelling (pinyin). Later passes skip
        /// entries already collected in this call, and entries with short ids are ignored.
        /// </summary>
        private void tbSearchDiagnosis_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(tbSearchDiagnosis.Text.Trim()))
                {
                    string keyword = tbSearchDiagnosis.Text.Trim().ToLower();
                    //缓存关键字，不重新搜索太久
                    if (keyword != cachkey)
                    {
                        // A new keyword resets all cursors and empties the dropdown, while the
                        // same keyword continues from where the last call stopped.
                        cachkey = keyword;
                        cachidx1 = cachidx2 = cachidx3 = cachidx4 = 0;
                        symptonAssociation.ClearItems();
                    }
                    List<Diagnosis> diagList = new List<Diagnosis>();
                    List<Diagnosis> diags = RALTEVEX.Domain.systemDmn.Instance.diagnosisSorted;
                    if (cn.IsMatch(keyword))
                    {
                        //名称，全字匹配
                        for (int i = cachidx1 ;i < diags?.Count; i++, cachidx1++)
                        {

                            Diagnosis diag = diags[i];
                            if (diag.name.Length >= keyword.Length && diag.id.Length > 3 && diag.name == keyword)
                            {
                                diagList.Add(diag);
                                // On reaching 20, the cursor is set just past this match so the
                                // next page starts after it. Otherwise the loop header moves the
                                // cursor with i to the end of the list.
                                if (diagList.Count >= 20) { cachidx1 = i + 1; break; }
                            }
                        }

                        //名称，前缀匹配
                        if (diagList.Count < 20)
                        {
                            for (int i = cachidx2;i < diags?.Count;i++, cachidx2++)
                            {

                                Diagnosis diag = diags[i];
                                if (diag.name.Length >= keyword.Length && diag.id.Length > 3 && diag.name.Substring(0,keyword.Length) == keyword && !diagList.Contains(diag))
                                {
                                    diagList.Add(diag);
                                    if (diagList.Count >= 20) { cachidx2 = i + 1; break; }
                                }
                            }


                            //名称，包含
                            if (diagList.Count < 20)
                            {
                                for (int i = cachidx3; i < diags?.Count; i++, cachidx3++)
                                {

                                    Diagnosis diag = diags[i];

                                    // IndexOf > 0 means contained but not at the start, since
                                    // matches at the start were collected by the prefix pass.
                                    if (diag.name.Length >= keyword.Length && diag.id.Length > 3 && diag.name.IndexOf(keyword,0) > 0 && !diagList.Contains(diag))
                                    {
                                        diagList.Add(diag);
                                        if (diagList.Count >= 20) { cachidx3= i + 1; break; }
                                    }
                                }


                                //按输入字符顺序匹配
                                if (diagList.Count < 20)
                                {
                                    for (int i = cachidx4; i < diags?.Count; i++, cachidx4++)
                                    {

                                        Diagnosis diag = diags[i];
                                        // Entries whose GetSimilarIndex score against the keyword
                                        // is at least 0.8 count as matches.
                                        if (diag.name.Length >= keyword.Length && diag.id.Length > 3 && DiagnosisHelper.GetSimilarIndex(keyword, diag.name) >= 0.8 && !diagList.Contains(diag))
                                        {
                                            diagList.Add(diag);
                                            if (diagList.Count >= 20) { cachidx4 = i + 1; break; }
                                        }
                                    }

                                    // Fewer than 20 after every pass means the list is exhausted.
                                    // The cache is cleared so that
                                    // SymptonAssociation_GetOtherItems requests no more.
                                    if (diagList.Count < 20) { cachkey = ""; cachidx1 = cachidx2 = cachidx3 = cachidx4 = 0; }
                                }
                            }
                        }
                    }
                    else
                    {
                        ////拼音，全字匹配
                        for (int i = cachidx1; i < diags?.Count; i++, cachidx1++)
                        {

                            Diagnosis diag = diags[i];
                            if (diag.pinyin.Length >= keyword.Length && diag.id.Length > 3 && diag.pinyin == keyword)
                            {
                                diagList.Add(diag);
                                if (diagList.Count >= 20) { cachidx1 = i + 1; break; }
                            }
                        }

                        //拼音，前缀匹配
                        if (diagList.Count < 20)
                        {
                            for (int i = cachidx2; i < diags?.Count; i++, cachidx2++)
                            {

                                Diagnosis diag = diags[i];
                                if (diag.pinyin.Length >= keyword.Length && diag.id.Length > 3 && diag.pinyin.Substring(0, keyword.Length) == keyword && !diagList.Contains(diag))
                                {
                                    diagList.Add(diag);
                                    if (diagList.Count >= 20) { cachidx2 = i + 1; break; }
                                }

                            }

                            //拼音，包含
                            if (diagList.Count < 20)
                            {
                                for (int i = cachidx3; i < diags?.Count; i++, cachidx3++)
                                {

                                    Diagnosis diag = diags[i];
                                    if (diag.pinyin.Length >= keyword.Length && diag.id.Length > 3 && diag.pinyin.IndexOf(keyword, 0) > 0 && !diagList.Contains(diag))
                                    {
                                        diagList.Add(diag);
                                        if (diagList.Count >= 20) { cachidx3 = i + 1; break; }
                                    }

                                }

                                //全拼，包含
                                if (diagList.Count < 20)
                                {
                                    for (int i = cachidx4; i < diags?.Count; i++, cachidx4++)
                                    {

                                        Diagnosis diag = diags[i];
                                        // Spaces are removed from the full spelling so that a
                                        // keyword typed without spaces can match across syllables.
                                        string allspell = diag.allspell.Replace(" ", "");
                                        if (allspell.Length >= keyword?.Length && diag.id.Length >= 3 && allspell.IndexOf(keyword) >= 0 && !diagList.Contains(diag))
                                        {
                                            diagList.Add(diag);
                                            if (diagList.Count >= 20) { cachidx4 = i + 1; break; }
                                        }
                                    }


                                    if (diagList.Count < 20) { cachkey = ""; cachidx1 = cachidx2 = cachidx3 = cachidx4 = 0; }
                                }
                            }
                        }
                    }
                   

                    // Matches are appended to what the dropdown already shows, and an empty page
                    // hides the dropdown by setting its height to 0.
                    if (diagList.Count > 0)
                    {
                        symptonAssociation.AppendItems(diagList);
                    }
                    else
                    {
                        symptonAssociation.Height = 0;
                    }
                }
                else
                {
                    symptonAssociation.Height = 0;
                }
            }
            catch
            {
                
            }
          

            
        }

        /// <summary>
        /// Paging request from the dropdown. It re-runs the search with the same keyword,
        /// continuing from the cached cursors, and does nothing once cachkey has been cleared.
        /// </summary>
        private void SymptonAssociation_GetOtherItems(object sender, EventArgs e)
        {

            try
            {
                if (!string.IsNullOrEmpty(cachkey))
                {
                    this.tbSearchDiagnosis_TextChanged(this, null);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Up and Down move the dropdown's highlighted entry, and Return picks it.
        /// </summary>
        private void tbSearchDiagnosis_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Down)
            {
                symptonAssociation.ReadyToSelect++;
            }else if(e.Key == Key.Up)
            {
                symptonAssociation.ReadyToSelect--;
            }else if(e.Key == Key.Return)
            {
                symptonAssociation.SelectReadyToSelect();
            }
        }

        /// <summary>
        /// Opens the diagnosis selection window; picks come back through OnSymptonSelected.
        /// </summary>
        private void SelectDiagnosis_Click(object sender, RoutedEventArgs e)
        {
            Controler.GetInstance().LoadSymptonSelectWindow(OnSymptonSelected);
        }

        /// <summary>
        /// Reads the owner flag from the selected item's Tag, which must parse as an integer, and
        /// pushes the user with age and weight re-derived from their boxes.
        /// </summary>
        private void cbOwner_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (UserAge.Text.Trim().Length != 0)
            {
                string tmp = UserAge.Text.Trim().NarrowToSmall();
                string tmp1 = ((ComboBoxItem)AgeType.SelectedItem).Tag.ToString();
                userAge = tmp + (tmp1 == "1" ? "月" : "岁");
                userAgeMonth = (int)(Convert.ToDouble(tmp) * (tmp1 == "1" ? 1 : 12));
            }
            else
            {
                userAge = "";
                userAgeMonth = -1;
            }
            string weight = tbWeight.Text.NarrowToSmall();
            if (IsNumberic(weight))
            {
                userWeight = Convert.ToDouble(weight);
            }
            else
            {
                userWeight = -1;
            }
            ListBoxItem item = cbOwner.SelectedItem as ListBoxItem;
            isOwner = Convert.ToInt32(item.Tag as string);
            if (busiType == 9)
            {
                Business.GetInstance().SetWxUser(UserName.Text, userSex, userAge, userAgeMonth, userWeight, Guoms.Text);
            }
            else
            {
                Business.GetInstance().SetPcUser(UserName.Text, userSex, userAge, userAgeMonth, userWeight, PhoneNumber.Text, isOwner);
            }
        }

        /// <summary>
        /// Shows the age-limit notice when the age box is red and non-empty, unless StoreDmn has a
        /// positive ID.
        /// </summary>
        private void UserAge_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(UserAge?.Text) && UserAge.Foreground == Brushes.Red)
            {
                if (StoreDmn.Instance.ID > 0)
                {
                    return;
                }

                if (StoreDmn.Instance.NearStoreSpecial.ageMin != -1 && StoreDmn.Instance.NearStoreSpecial.ageMax != -1)
                {
                    Controler.GetInstance().ShowManuualCloseNotice("该药店所属区域处方年龄限制为\n" + StoreDmn.Instance.NearStoreSpecial.ageMin + "岁至" + StoreDmn.Instance.NearStoreSpecial.ageMax + "岁(不含)。", false);
                }
                else if (StoreDmn.Instance.NearStoreSpecial.ageMin != -1)
                {
                    Controler.GetInstance().ShowManuualCloseNotice("该药店所属区域处方年龄限制为\n不小于" + StoreDmn.Instance.NearStoreSpecial.ageMin + "岁。", false);
                }
                else if (StoreDmn.Instance.NearStoreSpecial.ageMax != -1)
                {
                    Controler.GetInstance().ShowManuualCloseNotice("该药店所属区域处方年龄限制为\n不大于" + StoreDmn.Instance.NearStoreSpecial.ageMax + "岁(不含)。", false);
                }
            }
        }

        private void UserAge_TextChanged(object sender, TextChangedEventArgs e)
        {
           
        }

        private void UserAge_Pasting(object sender, DataObjectPastingEventArgs e)
        {
        }
    }
}
