/*
 * Runs a dialog that records a symptom diagnosis for one business record. The caller configures it
 * with SetBusiParam and can prefill it with SetSympton, SetAdvice and SetUser. The user then
 * builds up to three diagnosis items, either from the search box suggestions or from a selection
 * window, and Save uploads the symptom, the advice and, for some business types, the user details
 * through BusinessModule.Business. Each add, delete or remark change rebuilds the allDiagnosis
 * string from the SymptonItem children of DiagnosisesArea, and CheckInput, the upload and
 * ShowResult all read that string. The search box pages through systemDmn.Instance.diagnosisSorted
 * twenty matches at a time and keeps its scan position in the cach fields. ShowResult re-enables
 * Save and then either passes the values to a ConsultControl owner and closes, or shows the error.
 */
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using RALTEVEX.ExtDpd;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using Common.Tools;
using RALTEVEX.Utility;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WorkStation.UI.Consult;

namespace WorkStation.UI.Sympton
{
    /// <summary>
    /// SymptonRecord.xaml   症状诊断
    /// </summary>
    public partial class SymptonRecord : Window
    {
        /// <summary>
        /// 业务ID
        /// </summary>
        long busiId = 0;
        /// <summary>
        /// Business type code from SetBusiParam. Types 2, 7 and 9 show the user area, and Save
        /// uploads user details only for them.
        /// </summary>
        int busiType = 0;
        /// <summary>
        /// Owner object passed to SetBusiParam. ShowResult forwards the saved values to it only
        /// when it is a ConsultControl.
        /// </summary>
        object sender;

        /// <summary>
        /// 要上传的年龄信息
        /// </summary>
        string userAge = "";

        /// <summary>
        /// 要上传的年龄换算出的月龄
        /// </summary>
        int userAgeMonth = 0;

        /// <summary>
        /// 要上传的体重信息
        /// </summary>
        double userWeight = 0.0;

        /// <summary>
        /// 要上传的主要症状信息
        /// </summary>
        string allDiagnosis = "";
        /// <summary>
        /// Owner flag sent on upload. Save reads it from the Tag of the selected cbOwner item, and
        /// Reset sets it back to 1.
        /// </summary>
        int isOwner = 1;

        /// <summary>
        /// Sex code taken from the Tag of whichever radio button was last checked. It stays empty
        /// if neither was checked.
        /// </summary>
        string userSex = "";

        /// <summary>
        /// Set once the Loaded handler has subscribed to the child controls' events.
        /// </summary>
        bool bInit = false;

        /// <summary>
        /// Matches one or more characters in the CJK ideograph range. IsMatch is true if any such
        /// character appears anywhere, so text that mixes letters and Chinese is searched by name,
        /// not by pinyin.
        /// </summary>
        Regex cn = new Regex(@"[一-龥]+");

        /// <summary>
        /// Lowercased search text whose scan is still in progress. It is empty when no further page
        /// can be fetched, which SymptonAssociation_GetOtherItems checks before asking for more.
        /// </summary>
        string cachkey = "";

        /// <summary>
        /// Index in diagnosisSorted where each of the four search stages resumes on the next page.
        /// Stages 1 to 3 compare exact, prefix and inner matches, and stage 4 compares the
        /// space-free allspell text.
        /// </summary>
        int cachidx1 = 0;
        int cachidx2 = 0;
        int cachidx3 = 0;
        int cachidx4 = 0;


        public SymptonRecord()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the business context and resizes the window for its type. The two layouts differ
        /// by 84 pixels in both window height (504 against 420) and the suggestion list's top
        /// margin (282 against 198). This keeps the list directly under the search box whether or
        /// not the user area is shown.
        /// </summary>
        public void SetBusiParam(long busiId, int busiType,object sender = null)
        {
            this.busiId = busiId;

            this.sender = sender;

            this.busiType = busiType;

            //业务类型，0--预约挂号，1--当面留症，2--当面问诊，3--扫描挂号，4--二次诊疗，7--提前预约
            if (busiType == 2 || busiType == 7 || busiType==9)
            {
                UserArea.Visibility = Visibility.Visible;

                this.Height = 504;

                this.symptonAssociation.Margin = new Thickness(7, 282, 39, 0);

                this.symptonAssociation.MaxHeight = 212;
            }
            else
            {
                UserArea.Visibility = Visibility.Collapsed;

                this.Height = 420;

                this.symptonAssociation.Margin = new Thickness(7, 198, 39, 0);

                this.symptonAssociation.MaxHeight = 212;
            }
        }

        /// <summary>
        /// 设置症状信息
        /// </summary>
        /// <param name="keyword"></param>
        /// <param name="content"></param>
        public void SetSympton(string keyword, string content)
        {
            // Prefills the diagnosis items from keyword. Existing items are discarded first, so
            // calling this twice does not accumulate entries.
            DiagnosisesArea.Children.Clear();

            List<Diagnosis> lstDiag = DiagnosisHelper.GetDiagnosisesFromString(keyword);

            foreach (Diagnosis diag in lstDiag)
            {
                // Each item gets delete, edit and remark handlers so that every later change flows
                // back into allDiagnosis.
                SymptonItem item = new SymptonItem(diag);

                item.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

                item.ItemDeleteEvent += new EventHandler(this.SymptonItemDeleteEvent);

                item.ItemEditEvent += new EventHandler(this.SymptonItemEditEvent);

                item.SymptonItemRemarkAddedEvent += new System.EventHandler(this.SymptonItemRemarkAddedEvent);

                DiagnosisesArea.Children.Add(item);
            }

            // Rebuilds allDiagnosis so it matches the items just added before any save or
            // validation reads it.
            GetTotalDiagnosis();

            Descripton.Text = content;
        }

        /// <summary>
        /// 获取所有诊断信息
        /// </summary>
        /// <returns></returns>
        public void GetTotalDiagnosis()
        {
            // Builds "name[:remark]|name..." from the SymptonItem children in display order. For
            // example, items A with remark "x" and B without a remark give "A:x|B". It stays empty
            // when there are no children.
            allDiagnosis = "";
            if (DiagnosisesArea.Children == null || DiagnosisesArea.Children.Count == 0)
            {
                return;
            }
            for (int i = 0;i<DiagnosisesArea.Children.Count;++i)
            {
                UIElement ui = DiagnosisesArea.Children[i];
                if (ui is SymptonItem)
                {
                    SymptonItem item = ui as SymptonItem;

                    allDiagnosis += item.Diag.name;
                    if (!string.IsNullOrEmpty(item.Diag.remark))
                    {
                        allDiagnosis += ":" + item.Diag.remark;
                    }
                    // The separator is decided by position among all children, not only among
                    // SymptonItems. A trailing child of another type would therefore leave a
                    // trailing "|" after the last item.
                    if (i!= DiagnosisesArea.Children.Count-1)
                    {
                        allDiagnosis += "|";
                    }
                }
            }
        }
        /// <summary>
        /// 设置医生建议
        /// </summary>
        /// <param name="advice"></param>
        public void SetAdvice(string advice)
        {
            Advice.Text = advice;
        }

        /// <summary>
        /// Fills the user area from stored values. The sex code is "2" for the female button and
        /// "1" for the male button, and any other code leaves both buttons unchanged.
        /// </summary>
        public void SetUser(string userName, string userSex, int monthAge, double weight, string phone, int isOwner)
        {
            UserName.Text = userName;

            if (userSex == "2")
            {
                RbFemale.IsChecked = true;
            }
            else if (userSex == "1")
            {
                RbMale.IsChecked = true;
            }

            // Whole years are shown in years, and any other value is shown as raw months. For
            // example, 24 gives "2" with index 0, 30 gives "30" with index 1, and 0 gives "0" with
            // index 0.
            UserAge.Text = (monthAge % 12 == 0) ? (monthAge / 12).ToString() : (monthAge).ToString();
            if (monthAge % 12 == 0)
            {
                AgeType.SelectedIndex = 0;
            }
            else
            {
                AgeType.SelectedIndex = 1;
            }
            UserWeight.Text = string.Format("{0:0.0}", weight);
            // Maps the stored owner flag to a list position: 0 selects index 1 and 1 selects index
            // 0. Any other value is used directly as the index.
            switch (isOwner)
            {
                case 0:
                    cbOwner.SelectedIndex = 1;
                    break;//寄养
                case 1:
                    cbOwner.SelectedIndex = 0;
                    break;//主人
                default:
                    cbOwner.SelectedIndex = isOwner;
                    break;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            // Loaded can fire more than once for a window, so the flag stops these handlers from
            // being attached twice. A second subscription would run each selection or paging
            // request twice.
            if (!bInit)
            {
                symptonAssociation.ItemSelectedEvent += SymptonAssociation_ItemSelectedEvent;
                symptonAssociation.GetOtherItems += SymptonAssociation_GetOtherItems;

                symptonRemark.SymptonItemRemarkAddedEvent += SymptonItemRemarkAddedEvent;

                bInit = true;
            }
        }

        /// <summary>
        /// 症状添加了备注后触发
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SymptonItemRemarkAddedEvent(object sender, EventArgs e)
        {
            if (sender is SymptonRemark)
            {
                SymptonRemark remark = sender as SymptonRemark;
                foreach (UIElement ui in DiagnosisesArea.Children)
                {
                    if (ui is SymptonItem)
                    {
                        SymptonItem item = ui as SymptonItem;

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
            //给出的所有诊断信息
            GetTotalDiagnosis();
        }

        /// <summary>
        /// 症状名称被被选中
        /// </summary>
        private void SymptonAssociation_ItemSelectedEvent(object sender, DiagnosisItemSelectArgs e)
        {
            // Hides the suggestion list and clears the search text first, so both happen even when
            // the selection is rejected below.
            symptonAssociation.Height = 0;
            tbSearchDiagnosis.Text = "";
            // The count covers all children. A fourth item is refused once three are present.
            if (DiagnosisesArea.Children.Count>2)
            {
                Controler.GetInstance().ShowNotice("最多只能选择三种诊断信息", 1.5);
                return;
            }

            // Duplicates are detected here by diagnosis name, while OnSymptonSelected compares
            // ids.
            foreach (UIElement ui in DiagnosisesArea.Children)
            {
                if (ui is SymptonItem)
                {
                    if ((ui as SymptonItem).Diag.name == e.diag.name)
                    {
                        Controler.GetInstance().ShowNotice("诊断信息已存在", 1.5);
                        return;
                    }
                }
            }

            // The new item is given the result of Clone rather than the selected list entry.
            // Remark edits and the clearing done on delete and Reset therefore act on that object.
            SymptonItem byItem = new SymptonItem(e.diag.Clone() as Diagnosis);

            byItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

            byItem.ItemDeleteEvent += new EventHandler(this.SymptonItemDeleteEvent);

            byItem.ItemEditEvent += new EventHandler(this.SymptonItemEditEvent);

            byItem.SymptonItemRemarkAddedEvent += new System.EventHandler(this.SymptonItemRemarkAddedEvent);

            DiagnosisesArea.Children.Add(byItem);

            //给出的所有诊断信息
            GetTotalDiagnosis();
        }

        /// <summary>
        /// 对某个症状进行编辑
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SymptonItemEditEvent(object sender, EventArgs e)
        {
            if (sender is SymptonItem)
            {
                SymptonItem item = sender as SymptonItem;

                Point p = item.AddRemark.TranslatePoint(new Point(10, 0), this);

                symptonRemark.Margin = new Thickness(p.X - 136, p.Y - 123,0,0);

                symptonRemark.Height = 130;

                symptonRemark.Opacity = 1;

                // The popup gets the item's own Diag, so a remark saved there is visible to the
                // item when it refreshes.
                symptonRemark.SetDiag(item.Diag);
            }
        }
        /// <summary>
        /// 删除某个症状
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SymptonItemDeleteEvent(object sender, EventArgs e)
        {
            if (sender is SymptonItem)
            {
                SymptonItem item = sender as SymptonItem;
                
                //清空诊断备注
                item.Diag.remark = "";

                DiagnosisesArea.Children.Remove(item);

                //给出的所有诊断信息
                GetTotalDiagnosis();
            }
        }

        /// <summary>
        /// 窗口关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        
        /// <summary>
        /// 检查输入是否合法
        /// </summary>
        /// <returns></returns>
        public bool CheckInput()
        {
            //主诉
            if (Descripton.Text.Trim().Length <= 0)
            {
                Controler.GetInstance().ShowNotice("请填写主诉", 1.5);
                return false;
            }

            //医生建议
            if (Advice.Text.Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入医生建议", 1.5);
                return false;
            }

            //初步诊断
            if (allDiagnosis.Length == 0)
            {
                Controler.GetInstance().ShowNotice("请输入初步诊断", 1.5);
                return false;
            }

            if (this.UserAge.Text.Length != 0 && !IsNumberic(ConvertHelper.NarrowToSmall(UserAge.Text)))
            {
                Controler.GetInstance().ShowNotice("年龄必须为数字", 1.5);
                return false;
            }

            if (this.UserAge.Text.Length > 4)
            {
                Controler.GetInstance().ShowNotice("年龄长度超过限制", 1.5);

                return false;
            }

            // Converts the age to months using the AgeType Tag: "1" multiplies by 1, and any other
            // tag multiplies by 12. Results above 2400 months are rejected. For example, "1.5"
            // with a non-"1" tag gives 18, and "201" gives 2412, which fails.
            if (this.UserAge.Text.Trim().Length != 0 && Convert.ToInt32(Convert.ToDouble(ConvertHelper.NarrowToSmall(UserAge.Text.Trim())) * ((((ComboBoxItem)AgeType.SelectedItem).Tag.ToString() == "1") ? 1 : 12)) > 2400)
            {
                Controler.GetInstance().ShowNotice("输入的年龄不合理", 1.5);
                return false;
            }
           

                if (this.UserAge.Text.Length != 0 && !IsNumberic(ConvertHelper.NarrowToSmall(UserAge.Text)))
                {
                    Controler.GetInstance().ShowNotice("年龄必须为数字", 1.5);
                    return false;
                }


            if (this.UserWeight.Text.Length != 0 && !IsNumberic(ConvertHelper.NarrowToSmall(UserWeight.Text)))
            {
                Controler.GetInstance().ShowNotice("体重必须为数字", 1.5);
                return false;
            }

            // The five-character limit counts the raw text, so "123.5" fits and "1234.5" is
            // refused before the range check.
            if (this.UserWeight.Text.Length > 5)
            {
                Controler.GetInstance().ShowNotice("体重长度超过限制", 1.5);

                return false;
            }

            // Weight over 500 kg is rejected. Like the age check, an empty box is not parsed.
            if (this.UserWeight.Text.Trim().Length != 0 && Convert.ToDouble(ConvertHelper.NarrowToSmall(UserWeight.Text.Trim())) > 500)
            {
                Controler.GetInstance().ShowNotice("输入的体重不合理", 1.5);
                return false;
            }

            return true;
        }


        /// <summary>
        /// 保存症状信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            // Validates and then starts the uploads, passing this window to each call. Save is
            // disabled afterwards and ShowResult enables it again. Any exception thrown here is
            // swallowed, leaving the button enabled and showing no notice.
            try
            {
            if (!CheckInput())
            {
                return;
            }

            BusinessModule.Business.GetInstance().UploadBusiSympton(this.busiId, busiType, allDiagnosis, Descripton.Text.Trim(), this);

            if (Advice.Text.Trim().Length > 0)
            {
                BusinessModule.Business.GetInstance().UploadBusiAdvice(this.busiId,busiType, Advice.Text.Trim(), this);
            }

            if (busiType == 2 || busiType == 7|| busiType == 9)
            {
                // The age string keeps the typed text plus a unit, and userAgeMonth holds the
                // converted months. For example, "3" with a non-"1" tag gives "3岁" and 36. An
                // empty box leaves both at their previous values.
                if (UserAge.Text.Trim().Length != 0)
                {
                    var ageType = ((ComboBoxItem)AgeType.SelectedItem).Tag.ToString();
                    userAge = (UserAge.Text.Trim() + (ageType == "1" ? "月" : "岁"));
                    userAgeMonth = Convert.ToInt32(Convert.ToDouble(ConvertHelper.NarrowToSmall(UserAge.Text.Trim())) * ((ageType == "1") ? 1 : 12));
                }
                // Weight is stored only if it parses, otherwise the earlier value is kept.
                // CheckInput has already refused non-numeric weights, so in practice only an empty
                // box skips this.
                string sWeight = ConvertHelper.NarrowToSmall(UserWeight.Text);
                if (IsNumberic(sWeight))
                {
                    userWeight = Convert.ToDouble(sWeight);
                }
                  // Reads the owner flag from the selected cbOwner item's Tag. A missing selection
                  // or a non-numeric Tag throws, and the catch below absorbs the exception.
                  isOwner = Convert.ToInt32((this.cbOwner.SelectedItem as System.Windows.Controls.ListBoxItem).Tag as string);
                // Type 9 uses UploadUserInfo without the owner flag. Types 2 and 7 use
                // UploadPcUserInfo, passing 1 in the flag after isOwner only for type 7.
                if (busiType == 9)
                {
                  
                    BusinessModule.Business.GetInstance().UploadUserInfo(this.busiId, busiType, UserName.Text, userSex, userAge, userAgeMonth, userWeight, this);
                }
                else
                {
                    BusinessModule.Business.GetInstance().UploadPcUserInfo(busiId, busiType, UserName.Text, userSex, userAge, userAgeMonth, userWeight, "", isOwner, busiType == 7 ? 1 : 0, -1, this);
                }
            }

            this.BtnSave.IsEnabled = false;
            }
            catch(Exception)
            {
            }
            return;
        }

        /// <summary>
        /// 保存操作的结果展示
        /// </summary>
        /// <param name="br"></param>
        /// <param name="ex"></param>
        public void ShowResult(bool br, Exception ex)
        {
            try
            {
                this.BtnSave.IsEnabled = true;
                if (br)
                {
                    if(sender is ConsultControl)
                    (sender as ConsultControl).ShowInfo(allDiagnosis, Descripton.Text.Trim(), Advice.Text.Trim(), UserName.Text.Trim(), userAge, userSex, string.Format("{0:0.0}",userWeight), "",  this.isOwner.ToString()); 


                    this.Close();
                }
                else
                {
                    Controler.GetInstance().ShowNotice(ex.Message, 1.5);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Clears the name, age, diagnoses, complaint, advice and owner selection and sets busiId
        /// to 0. Sex, weight and the stored age and weight values are left as they were. Item
        /// remarks are emptied before the items are dropped, as in SymptonItemDeleteEvent.
        /// </summary>
        public void Reset()
        {
            this.UserName.Text = "";

            this.UserAge.Text = "";

            this.allDiagnosis = "";

            this.cbOwner.SelectedIndex = 0;
            this.isOwner = 1;

            foreach (UIElement ui in DiagnosisesArea.Children)
            {
                if (ui is SymptonItem)
                {
                    (ui as SymptonItem).Diag.remark = "";
                }
            }

            DiagnosisesArea.Children.Clear();

            this.Descripton.Text = "";

            this.Advice.Text = "";

            busiId = 0;
        }

        private void Rb_Checked(object sender, RoutedEventArgs e)
        {
            // Runs for whichever sex radio button becomes checked. Its Tag becomes the sex code
            // sent on upload.
            RadioButton rb = sender as RadioButton;

            //2--女 1--男
            userSex = rb.Tag as string;
        }

        private void Keyword_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the external diagnosis selection window, which reports picks through
            // OnSymptonSelected.
            Controler.GetInstance().LoadSymptonSelectWindow(new EventHandler<DiagnosisItemSelectArgs>(OnSymptonSelected));
        }

        /// <summary>
        /// Adds a diagnosis picked in the selection window. It refuses a fourth item and any item
        /// whose id is already present, then wires and adds the item the same way as
        /// SymptonAssociation_ItemSelectedEvent. Exceptions are ignored.
        /// </summary>
        public void OnSymptonSelected(object sender, DiagnosisItemSelectArgs args)
        {
            try
            {
                if (DiagnosisesArea.Children.Count>2)
                {
                    Controler.GetInstance().ShowNotice("最多只能选择三种诊断信息", 1.5);
                    return;
                }
                foreach (UIElement ui in DiagnosisesArea.Children)
                {
                    if (ui is SymptonItem)
                    {
                        if ((ui as SymptonItem).Diag.id == args.diag.id)
                        {
                            Controler.GetInstance().ShowNotice("诊断信息已存在", 1.5);
                            return;
                        }
                    }
                }

                SymptonItem byItem = new SymptonItem(args.diag.Clone() as Diagnosis);

                byItem.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

                byItem.ItemDeleteEvent += new EventHandler(this.SymptonItemDeleteEvent);

                byItem.ItemEditEvent += new EventHandler(this.SymptonItemEditEvent);

                byItem.SymptonItemRemarkAddedEvent += new System.EventHandler(this.SymptonItemRemarkAddedEvent);

                DiagnosisesArea.Children.Add(byItem);

                //给出的所有诊断信息
                GetTotalDiagnosis();
            }
            catch
            {

            }
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    //这段代码实现了鼠标拖拽
                    this.DragMove();
                }
            }
            catch (Exception)
            {

            }
        }

        private void Keyword_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Accepts a paste into the attached box only when the pasted text is numeric after
        /// NarrowToSmall. Non-text data is always refused.
        /// </summary>
        private void UserName_Pasting(object sender,System.Windows.DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                if (!IsNumberic(global::Common.Tools.ConvertHelper. NarrowToSmall((string)e.DataObject.GetData(typeof(String)))))
                    e.CancelCommand();
            }
            else
            {
                e.CancelCommand();
            }
        }

        private void UserName_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Space is stopped at the key level, in addition to the character check in the
            // PreviewTextInput handler below.
            if(e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rejects typed input that is empty or contains any character other than a digit or '.'.
        /// Several dots can still be typed one at a time, which is why CheckInput parses the value
        /// again.
        /// </summary>
        private void UserName_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Text))
            {
                e.Handled = true;
            }

            var ss = e.Text;
          
            for (int i = 0; i < ss.Length; i++)
            {
                var item = ss[i];
                if (char.IsDigit(item) || item == '.')
                {

                }
                else
                {
                    e.Handled = true;
                }
            }
            
         
        }

            /// <summary>
            /// Fills the suggestion list for the search text, at most 20 matches per call. Chinese
            /// text is compared against name: exact, then prefix, then occurrence after the first
            /// character. Other text goes through the same three steps against pinyin, plus a
            /// fourth that looks for the text anywhere in allspell with spaces removed. Each stage
            /// resumes from its cachidx value, which reaches the end of the list after a full scan
            /// or points past the last match that filled the page.
            /// </summary>
            private void tbSearchDiagnosis_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(tbSearchDiagnosis.Text.Trim()))
                {
                    string text = tbSearchDiagnosis.Text.Trim().ToLower();
                    {
                        // New text restarts every stage from the beginning and empties the list.
                        // The same text, as in a call from SymptonAssociation_GetOtherItems, keeps
                        // the positions and appends the next page.
                        if (text != cachkey)
                        {
                            cachkey = text;
                            cachidx1 = 0;
                            cachidx2 = 0;
                            cachidx3 = 0;
                            cachidx4 = 0;
                            symptonAssociation.ClearItems();
                        }
                    }

                    List<Diagnosis> lstSymptons = new List<Diagnosis>();
                    List<Diagnosis> lstTotalSymp = systemDmn.Instance.diagnosisSorted;

                    if (cn.IsMatch(text))
                    {
                        for (int i = cachidx1; i < lstTotalSymp?.Count; i++)
                        {
                            Diagnosis symp = lstTotalSymp[i];
                            if (symp.name.Length >= text.Length)
                            {
                                if (symp.id.Length > 3)
                                {
                                    if (symp.name == text)
                                    {
                                        lstSymptons.Add(symp);
                                        if (lstSymptons.Count >= 20)
                                        {
                                            // After a break, i + 1 makes the next page resume just
                                            // past the twentieth match. The increment below is
                                            // skipped on that pass, so the position is not
                                            // advanced twice.
                                            cachidx1 = i+1;
                                            break;
                                        }
                                    }
                                }
                            }
                            // Moves the saved position forward one entry for each entry examined.
                            // A stage that runs to the end leaves its index at Count, so later
                            // pages skip that stage entirely.
                            cachidx1++;
                        }

                        // Later stages run only while the page still has room. For example, 3
                        // exact and 17 prefix matches fill the page, and stage 3 starts on the
                        // next request.
                        if (lstSymptons.Count < (20))
                        {
                            for (int i = cachidx2; i < lstTotalSymp?.Count; i++)
                            {
                                Diagnosis symp = lstTotalSymp[i];
                                if (symp.name.Length >= text.Length)
                                {
                                    if (symp.id.Length > 3)
                                    {
                                        if (symp.name.Substring(0, text.Length) == text)
                                        {
                                            if (!lstSymptons.Contains(symp))
                                            {
                                                lstSymptons.Add(symp);
                                                if (lstSymptons.Count >= 20)
                                                {
                                                    cachidx2 = i+1;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                cachidx2++;
                            }
                            if (lstSymptons.Count < 20)
                            {
                                for (int i = cachidx3; i < lstTotalSymp?.Count; i++)
                                {
                                    Diagnosis symp = lstTotalSymp[i];
                                    if (symp.name.Length >= text.Length)
                                    {
                                        if (symp.id.Length > 3)
                                        {
                                            // A result greater than 0 leaves out text found at
                                            // position 0, because those entries are prefix matches
                                            // and stage 2 already covers them.
                                            if (symp.name.IndexOf(text, 0) > 0)
                                            {
                                                if (!lstSymptons.Contains(symp))
                                                {
                                                    lstSymptons.Add(symp);
                                                    if (lstSymptons.Count >= 20)
                                                    {
                                                        cachidx3 = i+1;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    cachidx3++;
                                }
                                // Fewer than 20 results means every stage reached the end of the
                                // list. Clearing the key and indexes stops further paging, and the
                                // next request starts a fresh scan.
                                if (lstSymptons.Count < 20)
                                {
                                    cachkey = "";

                                    cachidx1 = 0;
                                    cachidx2 = 0;
                                    cachidx3 = 0;
                                    cachidx4 = 0;
                                }
                            }
                        }
                    }
                    else
                    {

                        for (int i = cachidx1; i < lstTotalSymp?.Count; i++)
                        {
                            Diagnosis symp = lstTotalSymp[i];
                            if (symp.pinyin.Length >= text.Length)
                            {
                                if (symp.id.Length > 3)
                                {
                                    if (symp.pinyin == text)
                                    {
                                        lstSymptons.Add(symp);
                                        if (lstSymptons.Count >= 20)
                                        {
                                            cachidx1 = i+1;
                                            break;
                                        }
                                    }
                                }
                            }
                            cachidx1++;
                        }

                        if (lstSymptons.Count < (20))
                        {
                            for (int i = cachidx2; i < lstTotalSymp?.Count; i++)
                            {
                                Diagnosis symp = lstTotalSymp[i];
                                if (symp.pinyin.Length >= text.Length)
                                {
                                    if (symp.id.Length > 3)
                                    {
                                        if (symp.pinyin.Substring(0, text.Length) == text)
                                        {
                                            if (!lstSymptons.Contains(symp))
                                            {
                                                lstSymptons.Add(symp);
                                                if (lstSymptons.Count >= 20)
                                                {
                                                    cachidx2 = i + 1;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                cachidx2++;
                            }
                            if (lstSymptons.Count < 20)
                            {
                                for (int i = cachidx3; i < lstTotalSymp?.Count; i++)
                                {
                                    Diagnosis symp = lstTotalSymp[i];
                                    if (symp.pinyin.Length >= text.Length)
                                    {
                                        if (symp.id.Length > 3)
                                        {
                                            if (symp.pinyin.IndexOf(text, 0) > 0)
                                            {
                                                if (!lstSymptons.Contains(symp))
                                                {
                                                    lstSymptons.Add(symp);
                                                    if (lstSymptons.Count >= 20)
                                                    {
                                                        cachidx3 = i + 1;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    cachidx3++;
                                }
                                if (lstSymptons.Count < 20)
                                {
                                    for (int i = cachidx4; i < lstTotalSymp?.Count; i++)
                                    {
                                        Diagnosis symp = lstTotalSymp[i];
                                        // Stage 4 compares against allspell with its spaces
                                        // removed, so typed text can match across syllable
                                        // boundaries. Unlike the other stages it accepts ids of
                                        // exactly three characters.
                                        string py4 = symp.allspell.Replace(" ", "");
                                        if (py4.Length >= text.Length)
                                        {
                                            if (symp.id.Length >= 3)
                                            {
                                                int idx = py4.IndexOf(text);
                                                if (idx >= 0)
                                                {
                                                    if (!lstSymptons.Contains(symp))
                                                    {
                                                        lstSymptons.Add(symp);
                                                        if (lstSymptons.Count >= 20)
                                                        {
                                                            cachidx4 = i + 1;
                                                            break;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        cachidx4++;
                                    }
                                    if (lstSymptons.Count < 20)
                                    {
                                        cachkey = "";

                                        cachidx1 = 0;
                                        cachidx2 = 0;
                                        cachidx3 = 0;
                                        cachidx4 = 0;
                                    }
                                }
                            }
                        }
                    }

                    // Results are appended to what the list already shows. An empty page hides the
                    // list only through the height setting.
                    if (lstSymptons.Count > 0)
                    {
                        symptonAssociation.AppendItems(lstSymptons);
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
        /// Raised by the suggestion list when it wants more items. It re-runs the search with the
        /// unchanged text, which continues from the saved positions, and only does so while a scan
        /// is still in progress.
        /// </summary>
        private void SymptonAssociation_GetOtherItems(object sender, EventArgs e)
        {
            try
            {
                if (!string.IsNullOrEmpty(cachkey))
                {
                    tbSearchDiagnosis_TextChanged(this, null);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Arrow keys move the highlighted suggestion and Return selects it. Selection goes through
        /// SymptonAssociation_ItemSelectedEvent.
        /// </summary>
        private void tbSearchDiagnosis_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down)
            {
                symptonAssociation.ReadyToSelect++;
            }
            else if (e.Key == Key.Up)
            {
                symptonAssociation.ReadyToSelect--;
            }
            else if (e.Key == Key.Return)
            {
                symptonAssociation.SelectReadyToSelect();
            }
        }

        private void SelectDiagnosis_Click(object sender, RoutedEventArgs e)
        {
            Controler.GetInstance().LoadSymptonSelectWindow(new EventHandler<DiagnosisItemSelectArgs>(OnSymptonSelected));
        }

        public static bool IsNumberic(string value)
        {
            try
            {
                if (value == null || value.Length == 0)
                    return false;
                Convert.ToDouble(value);

                return true;
            }
            catch
            {

                return false;
            }
        }

        private void BtnSign_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
