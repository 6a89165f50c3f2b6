/*
 * Code-behind for the WPF patient-information panel. It reacts to two messenger notifications: a
 * new task, and server-supplied age and weight. It restricts what can be typed or pasted into the
 * age and weight boxes, colours the age red when it falls outside limits, and opens the electronic
 * record window. Saving walks the visual tree and forces each TextBox binding, except the weight
 * box, to write back to its source. Any validation error lowers a shared success flag, while the
 * age-over-limit error is treated specially depending on the near store's overAgePushDrug setting.
 * The ValidationRule classes at the end reject empty or whitespace-only text, and reject phone
 * numbers that IDCardNoCheckImp.CheckPhoneNo refuses.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using RALTEVEX.Utility;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Common.Tools;

namespace RALTEVEX.UCtrl
{
    /// <summary>
    /// 病人信息控件
    /// </summary>
	public partial class PatientInfoControl : UserControl
	{
        /// <summary>
        /// Set only by AgeCheckLimit, when the age box reports the age-over-limit error and the
        /// near store's overAgePushDrug is 0. Save clears it before each pass, so after
        /// SaveDrugCheck it describes the latest save only.
        /// </summary>
        private Boolean isAgeLimit = false;

        /// <summary>
        /// 病人信息控件
        /// </summary>
        public PatientInfoControl()
        {
            this.InitializeComponent();
            ScrollViewerScrollHelper.UseTheScrollViewerScrolling(tdControl);
            // The handler is keyed by the "NewTask" token and marshals all control access through
            // CheckBeginInvokeOnUI, because the notification need not arrive on the UI thread.
            Messenger.Default.Register<BusinessInfoDmn>(this, "NewTask", (busiData) =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    PelveNo.Instance.WriteLog("NewTask 年龄颜色 set Foreground black!", PelveNoTypeEnum.None);
                    // Restores the normal age colour, the same one AgeTextBox_TextChanged uses.
                    // This undoes any red left by the previous task's age checks.
                    AgeTextBox.Foreground = new SolidColorBrush(Color.FromRgb(21, 41, 62));
                    // For the Wx, Wx prescription and App business kinds the remark field is
                    // relabelled as a suggestion with a matching tooltip. Every other kind gets
                    // the remark label.
                    if (BusinessDmn.Instance.IsWxBusiness() || BusinessDmn.Instance.IsWxPres() || BusinessDmn.Instance.IsAppBusiness())
                    {
                        RemarkTb.Text = "建议";
                        remarksControl.SetToolTip("如有建议请记录");
                    }
                    else
                    {
                        RemarkTb.Text = "备注";
                        remarksControl.SetToolTip("如有备注请记录");
                    }
                    // The previous task's record window is closed and replaced with a fresh
                    // instance, so nothing from the prior patient stays open. EMRButton_Click
                    // later reuses this instance.
                    if (electronicMedicalRecord != null)
                    {
                        electronicMedicalRecord.Close();
                    }
                    electronicMedicalRecord = new ElectronicMedicalRecordWindow();
                    // A non-empty ID card number starts the asynchronous case lookup.
                    // PreCheckCaseInfo still checks the number's format before calling the
                    // service.
                    if (!string.IsNullOrEmpty(PatientDmn.Instance.IDCardNo))
                    {
                        PreCheckCaseInfo(PatientDmn.Instance.IDCardNo);
                    }
                    if (RALTEVEX.Domain.BusinessDmn.Instance.IsMentalConsult())
                    {
                        RALTEVEX.Domain.PatientInfoDmn.Instance.IsHospitalDiagnose = false;
                    }
                });
            });
            // Server-supplied age and weight are announced with the "OnGetAgeAndWeightByCode"
            // token. The handler then checks, off the UI thread, that the boxes actually show
            // them.
            Messenger.Default.Register<object>(this, "OnGetAgeAndWeightByCode", CheckAndValidateAgeTextboxAndWeightTextbox);
        }

        /// <summary>
        /// 子线程循环执行 检查AgeTextbox、WeightTextbox控件赋值语句是否生效
        /// </summary>
        /// <param name="busiData"></param>
        private void CheckAndValidateAgeTextboxAndWeightTextbox(object busiData)
        {
            //服务器下发处方成功后，比较界面处方年龄与服务器下发的是否一致，仅当前在途业务有效
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                // flag is set inside the synchronous Dispatcher.Invoke and read after it returns
                // on the pool thread. Invoke waits for the UI delegate to finish, so the read sees
                // that attempt's value.
                bool flag = false;
                // Up to 15 attempts with a 200 ms sleep after each failed one. The loop stops
                // early when the business is no longer in progress or when an attempt succeeds;
                // after the last failed attempt it just ends without further action.
                for (int i = 15; i > 0; i--)
                {
                    if (!StatusInfoDmn.Instance.IsInBusiness)
                    {
                        return;
                    }
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        // While the control is not loaded, an attempt does nothing but still
                        // counts down. When loaded, the mismatch is logged and retried only if
                        // both the age text and the weight text differ from PatientInfoDmn (weight
                        // compared via Weight.ToString()); if either one matches, the attempt
                        // succeeds.
                        if (this.IsLoaded)
                        {
                            //比较页面数据与服务器下发数据是否一致，不一致考虑表达式不生效，重新验证
                            if ((this.AgeTextBox.Text != PatientInfoDmn.Instance.Age) && (this.WeightTextBox.Text != PatientInfoDmn.Instance.Weight.ToString()))
                            {
                                PelveNo.Instance.WriteLog(
                                    string.Format("PatientInfoDmn age={0}, weight={1}", PatientInfoDmn.Instance.Age, PatientInfoDmn.Instance.Weight), 
                                    PelveNoTypeEnum.None);
                                PelveNo.Instance.WriteLog(
                                    string.Format("CheckAgeAndWeight age={0}, weight={1}", this.AgeTextBox?.Text, this.WeightTextBox?.Text),
                                    PelveNoTypeEnum.None);
                            }
                            else
                            {
                                flag = true;//符合要求，直接退出
                                // Non-empty boxes are pushed to their binding sources so their
                                // validation rules run on the new values. The flag returned by
                                // UpdateTextBoxDataSource is not used here.
                                if (string.IsNullOrEmpty(this.AgeTextBox?.Text?.Trim()) == false)
                                {
                                    this.UpdateTextBoxDataSource(this.AgeTextBox, true);
                                }
                                if (string.IsNullOrEmpty(this.WeightTextBox?.Text?.Trim()) == false)
                                {
                                    this.UpdateTextBoxDataSource(this.WeightTextBox, true);
                                }
                            }
                        }
                    }));
                    if (flag)
                    {
                        return;
                    }
                    Thread.Sleep(200);//200毫秒，15次时间范围为0.2秒-3.2秒
                }
            }, null);
        }

        /// <summary>
        /// 预查询是否已经诊断过（20天/次)
        /// </summary>
        /// <param name="idNumber">病人身份证号</param>
        private void PreCheckCaseInfo(string idNumber)
        {
            // Only numbers accepted by IDCardNoCheckImp.CheckIDCardNo are stored and looked up.
            // Any other value leaves IdNumber and the patient data unchanged.
            if (IDCardNoCheckImp.CheckIDCardNo(idNumber))
            {
                PatientInfoDmn.Instance.IdNumber = idNumber;//此时可能Sex/Age还未出来，为了先找到id给出提示，先补上以前的信息

                // The service receives the ID card number under the "identity" parameter.
                SimpleRequest request = new SimpleRequest();
                request.paras.Add("identity", idNumber);
                //非隔断操作
                BusinessWrapper.AsyncExecute("GetCaseInfoByIDCard", request, (rsp, result, error) =>
                {
                    // A failed call is ignored, as is a response whose data is not a CaseInfo,
                    // because the as-cast then yields null.
                    if (result)
                    {
                        CaseInfo caseInfo = (rsp as SimpleRespone).data as CaseInfo;
                        if (caseInfo != null)
                        {
                            // FromCaseInfo takes a CaseBaseInfo, so the returned CaseInfo is
                            // wrapped before PatientInfoDmn is refreshed from it.
                            CaseBaseInfo caseBaseInfo = new CaseBaseInfo();
                            caseBaseInfo.caseInfo = caseInfo;
                            PelveNo.Instance.WriteLog(string.Format("PreCheckCaseInfo GetCaseInfoByIDCard调用成功,id:{0}",caseInfo.id), PelveNoTypeEnum.None);
                            PatientInfoDmn.Instance.FromCaseInfo(caseBaseInfo);//此时应该刷新病人信息
                        }
                    }
                });
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #region 处方备注
        /// <summary>
        /// Checking the box replaces Remark with the checkbox caption, overwriting any remark
        /// already typed.
        /// </summary>
        private void remarkCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            PatientInfoDmn.Instance.Remark = remarkCheckBox.Content.ToString();
        }

        /// <summary>
        /// Unchecking clears Remark only while it still equals the caption, so a remark edited
        /// after checking is kept.
        /// </summary>
        private void remarkCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (String.Equals(PatientInfoDmn.Instance.Remark, remarkCheckBox.Content.ToString()))
            {
                PatientInfoDmn.Instance.Remark = "";
            }
        }
        #endregion

        #region save data
        /// <summary>
        /// Depth-first walk that revalidates each TextBox it finds except WeightTextBox; a
        /// TextBox's own visual children are not searched further. One flag is threaded through
        /// every call, and UpdateTextBoxDataSource can only turn it false. Once any box fails, the
        /// whole walk reports false.
        /// </summary>
        public void EnumVisual(DependencyObject obj, ref bool flag)
        {
            for (int i = 0; i <= VisualTreeHelper.GetChildrenCount(obj) - 1; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is TextBox)
                {
                    TextBox tb = child as TextBox;
                    //体重删除万级单位
                    if (tb == WeightTextBox)
                    {
                        continue;
                    }
                    flag = UpdateTextBoxDataSource(tb, flag);
                }
                else if (child != null)
                {
                    EnumVisual(child, ref flag);
                }
            }
        }

        
        /// <summary>
        /// Forces the box's plain binding, or failing that its multi-binding, to write the current
        /// text to its source so validation runs now. Returns the incoming flag, which
        /// AgeCheckLimit may lower when an error remains. A box with neither binding returns flag
        /// unchanged.
        /// </summary>
        private bool UpdateTextBoxDataSource(TextBox textBox, bool flag)
        {
            BindingExpression bindingExpression = null;
            MultiBindingExpression multiExpression = null;
            bindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
            if (bindingExpression != null)
            {
                // UpdateSource must run before HasError is read, so the error reflects the text
                // just pushed rather than an earlier state.
                bindingExpression.UpdateSource();

                if (bindingExpression.HasError)
                {
                    string strErr = bindingExpression.ValidationError.ErrorContent.ToString();
                    flag = AgeCheckLimit(textBox, strErr, flag);
                }
                // Returning here means a box with a plain binding never also has a multi-binding
                // looked up.
                return flag;
            }

            multiExpression = BindingOperations.GetMultiBindingExpression(textBox, TextBox.TextProperty);
            if (multiExpression != null)
            {
                multiExpression.UpdateSource();
                if (multiExpression.HasError)
                {
                    string strErr = multiExpression.ValidationError.ErrorContent.ToString();
                    flag = AgeCheckLimit(textBox, strErr, flag);
                }
            }
            return flag;
        }

        /// <summary>
        /// 检查年龄限制
        /// </summary>
        /// <param name="textBox"></param>
        /// <param name="strErr"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        private bool AgeCheckLimit(TextBox textBox, string strErr, bool flag)
        {
            //Age 专项输入检查
            if (textBox.Name == "AgeTextBox")
            {
                // Only the age box's exact age-over-limit error text is treated specially. With
                // overAgePushDrug equal to 0 it sets isAgeLimit and fails the save; otherwise the
                // flag comes back unchanged and the save can still pass. Example: over-limit text
                // with overAgePushDrug 1 returns the flag as given.
                if (strErr == "年龄超限")
                {
                    if (StoreDmn.Instance.NearStoreSpecial.overAgePushDrug == 0)
                    {
                        isAgeLimit = true;//记录设置标志，后面定制提示
                        flag = false;
                    }
                }
                else
                {
                    // Any other validation error on the age box fails the save.
                    flag = false;
                }
            }
            else
            {
                // A validation error on any box other than age always fails the save.
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// isAgeLimit is reset before the walk so a limit hit from an earlier save cannot linger.
        /// The result is true only if no visited box lowered the flag.
        /// </summary>
        public bool Save()
        {
            bool flag = true;
            isAgeLimit = false;//重置标志
            this.EnumVisual(this, ref flag);
            return flag;
        }

        /// <summary>
        /// Index 0 holds the save result and index 1 the age-limit marker, both as boxed bools, so
        /// a caller can tell a blocked over-age save from other failures. Example: an over-limit
        /// age with overAgePushDrug 0 and no other errors gives {false, true]; an error on another
        /// box alone gives {false, false}.
        /// </summary>
        public object[] SaveDrugCheck()
        {
            object[] objArr = new object[2];
            bool flag = this.Save();
            objArr[0] = flag;
            objArr[1] = isAgeLimit;
            return objArr;
        }
        #endregion

        #region AgeTextbox/WeightTextbox 输入校验
        /// <summary>
        /// A paste goes through only if it is string data whose NarrowToSmall form passes
        /// ConvertHelper.IsNumberic; any other format or text cancels it. The converted text serves
        /// only the check, because e.DataObject is not changed, so the clipboard text is inserted
        /// as it was.
        /// </summary>
        private void TextBox_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(String)))
            {
                String text = e.DataObject.GetData(typeof(String)) as String;
                text = Common.Tools.ConvertHelper.NarrowToSmall(text);
                if (!ConvertHelper.IsNumberic(text))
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
        /// Composed text is accepted only when every character is a digit or a period; empty text
        /// is swallowed as well. char.IsDigit also accepts non-ASCII decimal digits.
        /// </summary>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Text))
            {
                e.Handled = true;
                return;
            }
            string text = e.Text;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (!char.IsDigit(c) && c != '.')
                {
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Blocks Space, any key pressed with a modifier held, and any key rejected by
        /// IsKeyIsValidate. The plain key, the IME-processed key and the system key are each tried,
        /// so a key routed through an IME still passes when its underlying key is allowed.
        /// </summary>
        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //Space
            if (e.Key == Key.Space)
            {
                e.Handled = true;
                return;
            }

            //SHIFT
            if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
            {
                e.Handled = true;
                return;
            }

            if (!IsKeyIsValidate(e.Key) && !IsKeyIsValidate(e.ImeProcessedKey) && !IsKeyIsValidate(e.SystemKey))
            {
                e.Handled = true;
                return;
            }
        }

        /// <summary>
        /// Allow-list of keys: top-row and numeric-pad digits, Backspace, the numeric-pad decimal,
        /// the main-keyboard period, and the Left and Right arrows. Every other key returns false.
        /// </summary>
        private bool IsKeyIsValidate(Key key)
        {
            //D0~D9
            //NumPad0~NumPad9
            if ((key >= Key.D0 && key <= Key.D9) ||
                (key >= Key.NumPad0 && key <= Key.NumPad9))
            {
                return true;
            }

            //BackSpace  小键盘.
            //Left <-
            //Right ->
            //OemPeriod 主键盘.
            if (key == Key.Back ||
                key == Key.Decimal ||
                key == Key.Left ||
                key == Key.Right || 
                key == Key.OemPeriod)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 病人年龄失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AgeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the age box refreshes both the age and weight sources, and the returned
            // flags are not used. The store range check below runs only once the near store is
            // known and the box holds non-empty text.
            bool flag = true;
            this.UpdateTextBoxDataSource(this.AgeTextBox, flag);
            this.UpdateTextBoxDataSource(this.WeightTextBox, true);

            //判断当前药店是否配置专项分类
            if (StoreDmn.Instance.ToNearStore() == null)
            {
                return;
            }
            TextBox tb = e.Source as TextBox;
            if (tb == null)
            {
                return;
            }

            // Convert.ToInt32 throws on text that is not a whole number, such as one containing a
            // period. The empty catch then skips the range check, leaving the colour as it was.
            try
            {
                if (string.IsNullOrEmpty(tb.Text))
                    return;

                int age = Convert.ToInt32(tb.Text);
                // The check compares whole years from GetAgeMonth: ageMin is inclusive, ageMax is
                // exclusive, and -1 turns either bound off. Example: ageMin 18, ageMax 60 and 720
                // months gives 60 years, which is not below 60, so the box turns red.
                int ageMonth = PatientDmn.Instance.AgeObj.GetAgeMonth(tb.Text);
                //专项分类年龄限制
                if ((StoreDmn.Instance.NearStoreSpecial.ageMin != -1 && ageMonth / 12 < StoreDmn.Instance.NearStoreSpecial.ageMin) ||
                    (StoreDmn.Instance.NearStoreSpecial.ageMax != -1 && ageMonth / 12 >= StoreDmn.Instance.NearStoreSpecial.ageMax))
                {
                    PelveNo.Instance.WriteLog(
                            string.Format("AgeTextBox_LostFocus ageMonth={0}, set Foreground red!", ageMonth),
                            PelveNoTypeEnum.None);
                    // The red stays until AgeTextBox_TextChanged resets it after a store ID is
                    // known, or until the next NewTask.
                    tb.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));
                    // The notice names both bounds, only the minimum, or only the maximum,
                    // depending on which limits are not -1. It is sent with the
                    // ShowManuualCloseNotice token.
                    if (StoreDmn.Instance.NearStoreSpecial.ageMin != -1 && StoreDmn.Instance.NearStoreSpecial.ageMax != -1)
                    {
                        Messenger.Default.Send(string.Format("该药店所属区域处方年龄限制为\n{0}岁至{1}岁(不含)。",
                            StoreDmn.Instance.NearStoreSpecial.ageMin, StoreDmn.Instance.NearStoreSpecial.ageMax), "ShowManuualCloseNotice");
                    }
                    else if (StoreDmn.Instance.NearStoreSpecial.ageMin != -1)
                    {
                        Messenger.Default.Send(string.Format("该药店所属区域处方年龄限制为\n不小于{0}岁。", StoreDmn.Instance.NearStoreSpecial.ageMin),
                            "ShowManuualCloseNotice");
                    }
                    else if (StoreDmn.Instance.NearStoreSpecial.ageMax != -1)
                    {
                        Messenger.Default.Send(string.Format("该药店所属区域处方年龄限制为\n不大于{0}岁(不含)。", StoreDmn.Instance.NearStoreSpecial.ageMax),
                            "ShowManuualCloseNotice");
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 病人年龄改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AgeTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every edit. An age whose GetAgeMonth is 1200 or more, that is 100 years,
            // turns red whatever the store is. Otherwise the normal colour comes back, but only
            // once StoreDmn.ID is no longer below 0. Example: with ID still -1 and a lower age, a
            // red colour set earlier is left in place.
            TextBox tb = e.Source as TextBox;
            if (tb == null)
            {
                return;
            }
            int ageMonth = PatientDmn.Instance.AgeObj.GetAgeMonth(tb.Text);
            //年龄超限
            if (ageMonth >= 1200)
            {
                PelveNo.Instance.WriteLog(
                        string.Format("AgeTextBox_TextChanged ageMonth={0}, set Foreground red!", ageMonth),
                        PelveNoTypeEnum.None);
                tb.Foreground = new SolidColorBrush(Color.FromRgb(255, 0, 0));//真挚处方提示下方，不建议在标题框里增多提示，信息窗体那里提示一下病人信息
                return;
            }

            if (StoreDmn.Instance.ID < 0)
            {
                //尚未获取
                return;
            }
            //正常恢复，有可能默认提示文字变为红色
            PelveNo.Instance.WriteLog(
                string.Format("AgeTextBox_TextChanged ageMonth={0}, set Foreground black!", ageMonth),
                PelveNoTypeEnum.None);
            tb.Foreground = new SolidColorBrush(Color.FromRgb(21, 41, 62));
        }
        #endregion

        #region 身份证号和备注验证
        /// <summary>
        /// Every key is swallowed, so the sex box cannot be typed into and only shows its bound
        /// SexChinese text.
        /// </summary>
        private void sexTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
        }
        #endregion

        #region 前端药师差错记录
        /// <summary>
        /// 过敏史"否认"图标，获得文本框焦点后清空原有文本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        

        private void AllergicHistoryText_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focusing the allergy box clears AllergicHistory while the box shows the 否认 text, so
            // the user starts from an empty field.
            if (AllergicHistoryText.Text == "否认")
            {
                PatientInfoDmn.Instance.AllergicHistory = "";
            }
        }
        #endregion

        #region 性别变更
        /// <summary>
        /// 性别变更
        /// </summary>
        /// <reference>
        /// PatientInfoControl.xaml
        ///      <TextBox x:Name="sexTextBox" Text="{Binding PatientInfo.SexChinese}" Style="{StaticResource PatientInfo_TextBox_SexStyle}" TextChanged="sexTextBox_TextChanged"/>  
        /// </reference>
        private void sexTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each sex change is copied to PresInfoChecker. A non-empty DiagSexTips afterwards is
            // broadcast with the ShowSexOrDiagnosisError token.
            PresInfoChecker.Instance.Sex = sexTextBox?.Text;

            if (!string.IsNullOrEmpty(PresInfoChecker.Instance.DiagSexTips))
            {
                //提示，故意保证层次，UCtrl也参与Dmn判断
                Messenger.Default.Send(PresInfoChecker.Instance.DiagSexTips, "ShowSexOrDiagnosisError");
            }
        }

        #endregion
        private void IsSignMINCDCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking clears the MINCD combo selection; an index of -1 means no item is
            // selected.
            this.MINCD_comboBox.SelectedIndex = -1;
        }

        private void IsSignMINCDCheckBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        
        /// <summary>
        /// One record window is shared across clicks; the NewTask handler closes it and creates a
        /// new one for each task.
        /// </summary>
        private ElectronicMedicalRecordWindow electronicMedicalRecord = new ElectronicMedicalRecordWindow();

        

        #region 电子病历
        /// <summary>
        /// 电子病历查看
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EMRButton_Click(object sender, RoutedEventArgs e)
        {
            // Viewing is allowed while a business is in progress or waiting to end. Otherwise a
            // notice is sent and any open window is hidden.
            if ((!StatusInfoDmn.Instance.IsInBusiness) && (!StatusInfoDmn.Instance.isWaitToEnd))
            {
                Messenger.Default.Send("业务已结束，无法查看病历详情", "ShowNotice");
                electronicMedicalRecord?.Hide();
                return;
            }
            //执行查询
            if (electronicMedicalRecord == null)
            {
                electronicMedicalRecord = new ElectronicMedicalRecordWindow();
            }
            // A window that is already visible is only brought to the front. A hidden one is first
            // reloaded: by ID number and phone when either exists, or with empty identifiers for
            // offline, Wx quick-prescription and B-mode app business. Every other case is refused
            // with a notice.
            if (electronicMedicalRecord.Visibility != System.Windows.Visibility.Visible)
            {
                if (!string.IsNullOrEmpty(RALTEVEX.Domain.PatientInfoDmn.Instance.IdNumber) || !string.IsNullOrEmpty(RALTEVEX.Domain.PatientInfoDmn.Instance.Phone))
                {
                    electronicMedicalRecord.Clear();
                    electronicMedicalRecord.SetIdNumber(RALTEVEX.Domain.PatientInfoDmn.Instance.IdNumber, RALTEVEX.Domain.PatientInfoDmn.Instance.Phone);
                }
                else if (RALTEVEX.Domain.BusinessDmn.Instance.IsOfflineBusiness() ||
                    RALTEVEX.Domain.BusinessDmn.Instance.IsWxQuickPres() ||
                    RALTEVEX.Domain.BusinessDmn.Instance.IsBModeAppBusiness())
                {
                    electronicMedicalRecord.Clear();
                    electronicMedicalRecord.SetIdNumber("", "");
                }
                else
                {
                    Messenger.Default.Send("医药电商业务无法查询病历信息", "ShowNotice");

                    electronicMedicalRecord?.Hide();
                    return;
                }
                electronicMedicalRecord.Show();
            }
            // Brings the record window to the front through its native handle, whether it was just
            // shown or was already open.
            Common.Tools.WindowsApi.SetForegroundWindow(new System.Windows.Interop.WindowInteropHelper(electronicMedicalRecord).Handle);
        }

        #endregion

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
        }
    }

    /// <summary>
    /// 处方信息验证
    /// </summary>
    public class ValidationRule_NotEmptyStr : ValidationRule
    {
        /// <summary>
        /// 处方信息验证
        /// </summary>
        /// <param name="value"></param>
        /// <param name="cultureInfo"></param>
        /// <returns></returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A null or non-string value counts as empty; whitespace-only text gets its own
            // message.
            string str = value as string;
            if (string.IsNullOrEmpty(str))
            {
                return new ValidationResult(false, "不能为空");
            }
            if (string.IsNullOrEmpty(str.Trim()))
            {
                return new ValidationResult(false, "不能为空格");
            }
            return ValidationResult.ValidResult;
        }
    }
    /// <summary>
    /// Same empty and whitespace checks as ValidationRule_NotEmptyStr, plus a side effect on
    /// PatientInfoDmn on every run.
    /// </summary>
    public class ValidationRule_Name : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            //快速开处方：“全名”验证可以通过
            if (PatientInfoDmn.Instance.IsQuickPrescription)
            {
                // A true IsQuickPrescription or IsRealName is copied into its Last property and
                // then cleared. So only the first validation after either flag is set sees it
                // true; later runs leave both Last values untouched.
                PatientInfoDmn.Instance.LastIsQuickPrescription = PatientInfoDmn.Instance.IsQuickPrescription;
                PatientInfoDmn.Instance.IsQuickPrescription = false;
            }
            if (PatientInfoDmn.Instance.IsRealName)
            {
                PatientInfoDmn.Instance.LastIsRealName = PatientInfoDmn.Instance.IsRealName;//可以修改
                PatientInfoDmn.Instance.IsRealName = false;
            }

            string str = value as string;
            if (string.IsNullOrEmpty(str))
            {
                return new ValidationResult(false, "不能为空");
            }
            if (string.IsNullOrEmpty(str.Trim()))
            {
                return new ValidationResult(false, "不能为空格");
            }
            return ValidationResult.ValidResult;
        }
    }

    /// <summary>
    /// 手机号码验证    
    /// </summary>
    public class ValidationRule_phoneNo : ValidationRule
    {
        /// <summary>
        /// When IsPhoneNeedValidation is set, an empty value fails; when it is not, an empty value
        /// passes. A non-empty value must satisfy IDCardNoCheckImp.CheckPhoneNo in both modes.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string str = value as string;
            //为空，并需要验证
            if (PatientInfoDmn.Instance.IsPhoneNeedValidation)
            {
                if (string.IsNullOrEmpty(str))
                {
                    return new ValidationResult(false, "不能为空");
                }
                return CheckPhoneNo(str);
            }
            else
            {
                //可以为空
                if (string.IsNullOrEmpty(str))
                {
                    return ValidationResult.ValidResult;
                }
                return CheckPhoneNo(str);
            }
        }

        /// <summary>
        /// Shared by both branches of Validate; turns the boolean phone check into a valid result
        /// or the invalid-input message.
        /// </summary>
        private static ValidationResult CheckPhoneNo(string str)
        {
            if (IDCardNoCheckImp.CheckPhoneNo(str))
            {
                return ValidationResult.ValidResult;
            }
            else
            {
                return new ValidationResult(false, "输入不正确");
            }
        }
    }
}
