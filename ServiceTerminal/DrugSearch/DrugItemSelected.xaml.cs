/*
 * Shows one chosen drug as a row with its name, spec, price, quantity stepper and, in some
 * business modes, a dosage editor, and it writes the user's edits back into the shared DrugInfo.
 * Quantity edits all pass through Number_TextChanged, which caps the count at maxCount, recomputes
 * the shown price, stores drugInfo.value and raises ItemChangeNumberEvent. Reaching zero raises
 * ItemDeletedEvent, after a confirmation first when the drug was user-selected. In the new dosage
 * mode, Business.GetDrugDosage is called with the control itself, and ShowDrugDosage applies a
 * result, recording it in the originIntelli and originTrade fields. RefreshUsage and
 * UsageMethod_TextChanged compare those fields with the current dosage to decide whether to
 * request again. Dosage text changes write drugInfo.dosage and raise ItemChangeDosageEvent; menus
 * for dosage fields come from the owner through ShowDosageMenuAction and HideDosageMenuAction.
 */
using BusinessModule;
using BusinessModule.WebService;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// DrugItemSelected.xaml 的交互逻辑
    /// </summary>
    public partial class DrugItemSelected : UserControl
    {
        /// <summary>
        /// The same DrugInfo object the owner passed in; this control writes value, dosage, unit
        /// and price back into it, so the owner sees edits without copying.
        /// </summary>
        private DrugInfo drugInfo;

        public DrugInfo DrugInfo
        {
            get { return drugInfo; }
            set { drugInfo = value; }
        }


        /// <summary>
        /// Lets an owner raise the quantity from code; passing null event args is fine because
        /// BtnAdd_Click never reads them.
        /// </summary>
        public void AddValue()
        {
            BtnAdd_Click(this, null);
        }
        /// <summary>
        /// Shared singleton used here for notices, errors, yes/no choices and the drug detail
        /// window.
        /// </summary>
        Controler controler = Controler.GetInstance();
        /// <summary>
        /// Sets the counter label to SelectDrugs.tempCount + 1. Each loop pass overwrites the
        /// label, so only the last one counts, e.g. tempCount 2 shows 3. A negative tempCount runs
        /// no pass and leaves the label unchanged.
        /// </summary>
        public void SetDrugCount()
        {
            for (int i = 0; i <= SelectDrugs.tempCount; i++)
            {
                DrugCounts.Content = i + 1;
            }

        }
        /// <summary>
        /// Business mode code; Loaded enables dosage editing only for 2, 3, 5 and 9, and -1 matches
        /// none of them.
        /// </summary>
        private int busiType = -1;
        /// <summary>
        /// Upper bound for the quantity, enforced in Number_TextChanged; the constructor replaces
        /// it from drug.limit.
        /// </summary>
        private int maxCount = 9999;
        private int useageMaxNumber = 99;


        private int dosageType;
        private bool autoSelect;
        /// <summary>
        /// When true, bringing the quantity to zero asks the user to confirm before the row is
        /// deleted.
        /// </summary>
        private bool userSelect;
        //是否新版用药管理系统
        private bool bNewDosage = false;
        // 默认用法
        private List<string> defaultUsages = new List<string>() { "口服","含服","嚼服","外用","注射"};

        //智能用法类型
        private int originIntelliType = -1;
        //智能用法
        private string originIntelliDosage = "";
        //处方系统返回用法
        private string originTradeDosage = "";

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="drug"></param>
        public DrugItemSelected(DrugInfo drug, int busiType, bool autoSelect, int value, bool userSelect = false, bool readOnly = false)
        {
            // Must run first, because SetDrugCount and the readOnly branch touch named XAML
            // elements.
            InitializeComponent();

            this.drugInfo = drug;
            // A non-positive limit means no specific cap, e.g. limit 0 gives 9999 while limit 5
            // gives 5.
            this.maxCount = drug.limit <= 0 ? 9999 : drug.limit;
            this.busiType = busiType;
            this.autoSelect = autoSelect;
            this.userSelect = userSelect;
            SetDrugCount();

            // Read-only rows cannot change quantity or be selected; BtnSelect is Hidden rather
            // than Collapsed, so it keeps its layout space.
            if (readOnly)
            {
                BtnAdd.Visibility = Visibility.Collapsed;
                BtnSelect.Visibility = Visibility.Hidden;
                BtnSub.Visibility = Visibility.Collapsed;
                Number.IsEnabled = false;
            }
        }

        /// <summary>
        /// Set to true after ShowDrugDosage applies a successful result; Loaded then shows the
        /// free-text DosageEdit instead of requesting a dosage again.
        /// </summary>
        private bool bShowDosage = false;
        // 刷新用法
        public void RefreshUsage(int type)
        {
            if (!bNewDosage)
            {
                return;
            }
            if (type == 0)
            {
                if (tbUsageMethod.Text == "按体重")
                {
                    return;
                }
            }
            else if (type == 1)
            {
                if (tbUsageMethod.Text == "按年龄")
                {
                    return;
                }
            }
            // If the dosage text no longer equals the last value supplied by the trade system or
            // by the smart dosage, the user has edited it, so the refresh stops rather than
            // overwrite that edit.
            if (tbUsageMethod.Text == "自定义")
            {
                if (!string.IsNullOrEmpty(originTradeDosage) && !(this.DrugInfo.dosage == originTradeDosage))
                {
                    return;
                }
            }
            else if (!string.IsNullOrEmpty(originIntelliDosage) && !(this.DrugInfo.dosage == originIntelliDosage))
            {
                return;
            }

            // Needs a patient name. An age of 0 months or a weight that truncates to 0 is sent as
            // -1, e.g. weight 0.4 becomes 0 and then -1, while 62.7 becomes 62.
            if (!String.IsNullOrEmpty(PatientDmn.Instance.CustName))
            {
                Business.GetInstance().GetDrugDosage(this.drugInfo.drugid, type, PatientDmn.Instance.AgeObj.AgeMonth == 0 ? -1 : PatientDmn.Instance.AgeObj.AgeMonth,
                (int)PatientDmn.Instance.Weight == 0 ? -1 : (int)PatientDmn.Instance.Weight,
                BusinessDmn.Instance.ftId, (long)PatientDmn.Instance.inquiryDmnData.FirstDiagnosisID,
                this);
            }
        }

        /// <summary>
        /// Selection path for the button and for double click. Prescription drugs (otc 0) are
        /// refused unless the business is PC, Android PC or GZT, or the "NotOtcAvilable" config is
        /// "1". If reading the config throws, strNotOtc stays "" and the refusal applies.
        /// </summary>
        private void BtnSelect_Click(object sender, RoutedEventArgs e)
        {
            string strNotOtc = "";
            try
            {
                strNotOtc = ConfigHelper.GetXmlConfig("FunctionConfig.xml", "NotOtcAvilable");
            }
            catch (Exception) { }
            if (!(BusinessDmn.Instance.IsPcBusiness()
                || BusinessDmn.Instance.IsAndroidPcBusiness()) && BusinessDmn.Instance.IsGZTBusiness() == false && strNotOtc.Trim() != "1" && drugInfo.otc == 0)
            {
                controler.ShowNotice("此药品为处方类药品，暂时无法选择", 1.5);
                return;
            }
            // Hands the drug to whoever subscribed; nothing else happens here on selection.
            if (this.ItemSelectedEvent != null)
            {
                DrugSelectArgs arg = new DrugSelectArgs();
                arg.Drug = drugInfo;
                this.ItemSelectedEvent(sender, arg);
            }
        }

        /// <summary>
        /// Maps drugType codes 1 to 4 to a one-letter label; any other code gives an empty string.
        /// It is used together with GetDrugTypeColor.
        /// </summary>
        private string GetDrugTypeString(int type)
        {
            string str = "";
            switch (type)
            {
                case 1:
                    {
                        str = "K";
                        break;
                    }
                case 2:
                    {
                        str = "S";
                        break;
                    }
                case 3:
                    {
                        str = "P";
                        break;
                    }
                case 4:
                    {
                        str = "X";
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            return str;
        }
        /// <summary>
        /// Same codes as GetDrugTypeString, mapped to a label colour; unknown codes stay black.
        /// </summary>
        private Brush GetDrugTypeColor(int type)
        {
            Brush brush = Brushes.Black;
            switch (type)
            {
                case 1:
                    {
                        brush = Brushes.DarkGreen;
                        break;
                    }
                case 2:
                    {
                        brush = Brushes.Red;
                        break;
                    }
                case 3:
                    {
                        brush = Brushes.Green;
                        break;
                    }
                case 4:
                    {
                        brush = Brushes.Orange;
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            return brush;
        }
        // 组合获取药品提示
        private string GetDrugDiagNotice(string drugTips, string diag)
        {
            try
            {
                string[] arrTemp = drugTips.Split('\n');

                // 判断是否是西药
                if (string.IsNullOrEmpty(diag))
                {
                    if (arrTemp != null && arrTemp.Length > 0)
                    {
                        return arrTemp[0];
                    }
                    return "";
                }

                foreach (string tip in arrTemp)
                {
                    string[] diagTemp = null;
                    // Lines of two characters or fewer have nothing left after trimming both ends,
                    // so they are skipped rather than split.
                    if (tip.Length > 2)
                    {
                        diagTemp = tip.Substring(1, tip.Length - 2).Split('|');
                    }
                    if (diagTemp != null && diagTemp.Length == 2 && diagTemp[0] == diag)
                    {
                        return diagTemp[1];
                    }
                }

                if (arrTemp != null && arrTemp.Length > 0)
                {
                    return arrTemp[0];
                }
                return "";
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Fills the row from drugInfo once the control is loaded. In the doctor modes it also
        /// builds the dosage area; any exception is logged and the rest of the setup is skipped.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null != drugInfo)
                {
                    this.DrugName.Text = drugInfo.commonName?.Trim();
                    if (drugInfo.spec != null && drugInfo.spec.Length > 0)
                        DrugName.Text = DrugName.Text + "(" + drugInfo.spec + ")";
                    // otc 0 and otc 2 each get their own name colour; every other value shares a
                    // third colour.
                    switch (drugInfo.otc)
                    {
                        case 0:
                            DrugName.Foreground = new SolidColorBrush(Color.FromRgb(216, 1, 16));
                            break;
                        case 2:
                            DrugName.Foreground = Brushes.Orange;
                            break;
                        default:
                            DrugName.Foreground = new SolidColorBrush(Color.FromRgb(39, 106, 176));
                            break;
                    }
                    this.Factory.Text = drugInfo.companyName;
                    // A zero price hides the price label and shows the NoStore marker instead, the
                    // same display NotExist produces.
                    if (drugInfo.price != 0d)
                    {
                        this.Price.Content = string.Format("{0:C2}", drugInfo.price);
                    }
                    else
                    {
                        drugInfo.price = 0d;
                        this.Price.Visibility = Visibility.Collapsed;
                        this.NoStore.Visibility = Visibility.Visible;
                    }
                    // An empty or null dosage is shown as "无".
                    this.Dosage.Text = (null == drugInfo.dosage || drugInfo.dosage.Length == 0) ? "无" : drugInfo.dosage;
                    if (drugInfo.drugType != 0)
                    {
                        this.DrugType.Visibility = Visibility.Visible;
                        this.DrugType.Content = GetDrugTypeString(drugInfo.drugType);
                        this.DrugType.Foreground = GetDrugTypeColor(drugInfo.drugType);
                    }
                    // The select button is collapsed after loading, so in this state selecting
                    // goes through UserControl_MouseDoubleClick.
                    Operate.Visibility = Visibility.Visible;
                    BtnSelect.Visibility = Visibility.Collapsed;
                    Price.VerticalContentAlignment = VerticalAlignment.Center;
                    Operate.Visibility = Visibility.Visible;
                    // If this text differs from the current text it fires Number_TextChanged,
                    // which caps the value, updates the price and raises ItemChangeNumberEvent. A
                    // stored value of 0 on a user-selected drug triggers the delete confirmation
                    // here.
                    Number.Text = drugInfo.value.ToString();

                    if (busiType == 2 || busiType == 5 || busiType == 3 || busiType == 9)
                    {
                        // 管理系统可编辑药品
                        if (DoctorDmn.Instance.IsDoctor)
                        {
                            // Prefills the free-text editor only once and keeps at most 100
                            // characters, e.g. a 130-character dosage is cut to its first 100.
                            if (DosageEdit.Text.Trim().Length == 0 && drugInfo.dosage != null)
                            {
                                DosageEdit.Text = drugInfo.dosage.Length > 100 ? drugInfo.dosage.Substring(0, 100) : drugInfo.dosage;
                            }

                            // 读取用法配置
                            try
                            {
                                // Reads the new dosage mode switch; a missing or unreadable config
                                // leaves bNewDosage at false.
                                bNewDosage = "1" == ConfigHelper.GetXmlConfig("DosageConfig.xml", "NewDosage");
                            }
                            catch
                            {

                            }

                            DosageEditRd.Height = new GridLength(1, GridUnitType.Star);

                            if (bNewDosage)
                            {
                                if (!bShowDosage)
                                {
                                    // DTP business skips the dosage request but still shows the
                                    // dosage grid.
                                    if (!BusinessDmn.Instance.IsDtpBusiness())
                                    {
                                        Business.GetInstance().GetDrugDosage(this.drugInfo.drugid, dosageType, PatientDmn.Instance.AgeObj.AgeMonth == 0 ? -1 : PatientDmn.Instance.AgeObj.AgeMonth,
                                            (int)PatientDmn.Instance.Weight == 0 ? -1 : (int)PatientDmn.Instance.Weight,
                                            BusinessDmn.Instance.ftId, (long)PatientDmn.Instance.inquiryDmnData.FirstDiagnosisID,
                                            this);
                                    }
                                    DosageGrid.Visibility = Visibility.Visible;
                                    DosageEdit.Visibility = Visibility.Collapsed;
                                }
                                else
                                {
                                    DosageEdit.Visibility = Visibility.Visible;
                                    DosageGrid.Visibility = Visibility.Collapsed;
                                    // Copies the editor text into the model, so drugInfo.dosage
                                    // matches what the user sees.
                                    this.DrugInfo.dosage = DosageEdit.Text;
                                }

                                // Fixed unit choices. Setting SelectedIndex or SelectedValue fires
                                // DrugUnit_SelectionChanged, which writes the selected unit back
                                // into drugInfo.unit.
                                DrugUnit.Items.Add("盒");
                                DrugUnit.Items.Add("瓶");
                                DrugUnit.Items.Add("板");
                                DrugUnit.Items.Add("片");
                                DrugUnit.Items.Add("支");
                                DrugUnit.Items.Add("袋");
                                DrugUnit.Items.Add("克");

                                if (string.IsNullOrEmpty(drugInfo.unit))
                                {
                                    DrugUnit.SelectedIndex = 0;
                                }
                                else
                                {
                                    DrugUnit.SelectedValue = drugInfo.unit;
                                }

                                DrugUnit.Visibility = Visibility.Visible;
                                Grid.SetColumnSpan(DrugArea, 1);
                            }
                            else
                            {
                                // Old mode shows the read-only Dosage text and gives its row all
                                // the space by collapsing the edit row to 0 pixels.
                                Dosage.Visibility = Visibility.Visible;
                                DosageEditRd.Height = new GridLength(0, GridUnitType.Pixel);
                                DosageRd.Height = new GridLength(1, GridUnitType.Star);
                            }
                            
                            // With no notice, the row shrinks to 80 and bdRoot spans both grid
                            // rows; Button_Click applies this same layout when the notice is
                            // dismissed.
                            if (string.IsNullOrEmpty(this.drugInfo.notice))
                            {
                                this.Height = 80;
                                Grid.SetRow(bdRoot, 0);
                                Grid.SetRowSpan(bdRoot, 2);
                                gridNotice.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                // The tooltip is set only when the tip does not fit, so short tips
                                // show no tooltip.
                                tbDrugTip.Text = GetDrugDiagNotice(this.DrugInfo.notice, PatientDmn.Instance.inquiryDmnData.FirstDiagnosisString);
                                if (IsTextTrimmed(tbDrugTip))
                                {
                                    tbDrugTip.ToolTip = tbDrugTip.Text;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Measures the text with the TextBlock's own font and compares the result with its Width.
        /// If Width is unset (NaN), the comparison is false and no tooltip is added. Any measuring
        /// error returns true, which favours showing the tooltip.
        /// </summary>
        private bool IsTextTrimmed(TextBlock textBlock)
        {
            try
            {
                Typeface typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
                FormattedText formattedText = new FormattedText(textBlock.Text,System.Threading.Thread.CurrentThread.CurrentCulture, textBlock.FlowDirection,typeface,textBlock.FontSize, textBlock.Foreground);
                return formattedText.Width > textBlock.Width;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// 解析旧版用法
        /// </summary>
        /// <returns></returns>
        private string[] ParseDosageRate(string rate)
        {
            try
            {
                // 长度小于4肯定不符合标准
                if (rate.Length < 4)
                {
                    return null;
                }

                string[] arr = new string[2];
                int idxOne = rate.IndexOf('日');
                int idxSec = rate.IndexOf('次');
                if (idxOne == -1 || idxSec == -1)
                {
                    return null;
                }
                arr[0] = rate.Substring(0, idxOne);
                arr[1] = rate.Substring(idxOne + 1, idxSec - idxOne - 1);

                return arr;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Applies a dosage result and resets the smart-dosage markers first. On failure or an
        /// empty presUsage it shows the error, switches the method to "自定义" and restores oldDosage
        /// as the trade dosage. On success it records the smart dosage and its type.
        /// </summary>
        public void ShowDrugDosage(bool result, Exception error, DrugDosage dosage)
        {
            try
            {
                originIntelliType = -1;
                originIntelliDosage = "";

                if (!result)
                {
                    controler.ShowError(error == null ? null : error.Message, 1.5);

                    // 切换成自定义
                    if (tbUsageMethod.Text != "自定义")
                    {
                        // Changing this text fires UsageMethod_TextChanged, which also restores
                        // oldDosage; the lines below then set the same values directly.
                        tbUsageMethod.Text = "自定义";
                    }
                    originTradeDosage = DrugInfo.oldDosage;
                    DrugInfo.dosage = DrugInfo.oldDosage;
                    DosageEditOld.Text = DrugInfo.oldDosage;
                    DosageEditOld.ToolTip = DrugInfo.oldDosage;
                    return;
                }
                if (dosage == null || string.IsNullOrEmpty(dosage.presUsage))
                {
                    controler.ShowError(error == null ? null : error.Message, 1.5);

                    // 切换成自定义
                    if (tbUsageMethod.Text != "自定义")
                    {
                        tbUsageMethod.Text = "自定义";
                    }
                    originTradeDosage = DrugInfo.oldDosage;
                    DrugInfo.dosage = DrugInfo.oldDosage;
                    DosageEditOld.Text = DrugInfo.oldDosage;
                    DosageEditOld.ToolTip = DrugInfo.oldDosage;
                    return;
                }
                DrugInfo.dosage = dosage.presUsage;
                // Setting DosageEditOld.Text fires DosageEditOld_TextChanged, which stores the
                // dosage again and raises ItemChangeDosageEvent for the owner.
                DosageEditOld.Text = dosage.presUsage;
                DosageEditOld.ToolTip = dosage.presUsage;
                originTradeDosage = "";

                // Recorded before the method text changes, because UsageMethod_TextChanged
                // compares this type with the chosen method to decide whether to send another
                // request.
                originIntelliType = dosage.type;
                originIntelliDosage = dosage.presUsage;
                tbUsageMethod.Text = (dosage.type == 0 ? "按年龄" : "按体重");

                bShowDosage = true;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Lowers the quantity by one. Going from 1 to 0 deletes the row through ItemDeletedEvent;
        /// user-selected drugs ask first, with a different prompt for DTP business. Declining
        /// resets the quantity to 1. Non-integer text deletes the row at once.
        /// </summary>
        private void BtnSub_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (Validate.IsInteger(Number.Text))
                {
                    int val = Convert.ToInt32(Number.Text) - 1;
                    if (val <= 0)
                    {
                        if (userSelect)
                        {
                            string tip = "此为用户自主选择药品，确定要删除吗？";
                            if(BusinessDmn.Instance.IsDtpBusiness())
                            {
                                tip = "此为DTP药品，删除后无法再找回，确定要删除吗？";
                            }

                            if (!controler.ShowChoice(tip))
                            {
                                Number.Text = "1";
                                return;
                            }
                        }
                        ItemDeletedEvent?.Invoke(this, null);
                        return;
                    }
                    else
                    {
                        // Setting the text runs Number_TextChanged, which stores the value and
                        // updates the price, e.g. 3 becomes "2" and price becomes 2 × unit price.
                        Number.Text = val.ToString();
                    }
                }
                else
                {
                    ItemDeletedEvent?.Invoke(this, null);
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Raises the quantity by one and leaves the cap to Number_TextChanged, e.g. with maxCount
        /// 5, "5" becomes "6" and is then set back to "5" with a notice. Non-numeric text makes
        /// Convert throw, and the error is only logged.
        /// </summary>
        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Number.Text = (Convert.ToInt32(Number.Text) + 1).ToString();
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// Central quantity handler. Text that is not an integer is ignored, so drugInfo.value
        /// keeps its last accepted number. Values over maxCount are capped. Zero on a user-selected
        /// drug needs confirmation. Then the shown price becomes count × unit price, e.g. 3 × 12.5
        /// gives 37.50 formatted as currency in the current culture.
        /// </summary>
        private void Number_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (Validate.IsInteger(Number.Text?.Trim()))
                {
                    if (Convert.ToInt32(Number.Text?.Trim()) > maxCount)
                    {
                        controler.ShowNotice(string.Format("此药品限推数量为{0}，不能选择更多了。", maxCount), 1.5);
                        // Assigning Text runs this handler again with the capped value; the caret
                        // is then moved to the end of the corrected text.
                        Number.Text = maxCount.ToString();
                        Number.SelectionStart = Number.Text.Length;
                    }
                    else if (Convert.ToInt32(Number.Text?.Trim()) == 0 && userSelect)
                    {
                        string str = "此为用户自主选择药品，确定要删除吗？";
                        if (BusinessDmn.Instance.IsDtpBusiness())
                        {
                            str = "此为DTP药品，删除后无法再找回，确定要删除吗？";
                        }

                        if (!controler.ShowChoice(str))
                        {
                            // Declining sets the text to "1", which runs this handler again and
                            // stores 1, so the row is kept.
                            Number.Text = "1";
                            return;
                        }
                    }

                    this.Price.Content = string.Format("{0:C2}", Convert.ToInt32(Number.Text?.Trim()) * drugInfo?.price);
                    drugInfo.value = (Convert.ToInt32(Number.Text?.Trim()));
                    this.ItemChangeNumberEvent?.Invoke(sender, null);

                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// On leaving the box, a stored value of 0 or less deletes the row. Otherwise the text is
        /// restored to the last accepted value, e.g. leaving "abc" while the value is 3 shows "3"
        /// again.
        /// </summary>
        private void Number_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (drugInfo.value <= 0)
                {
                    ItemDeletedEvent?.Invoke(this, null);
                    return;

                }
                if (this.Number.Text != this.drugInfo.value.ToString() && drugInfo.value > 0)
                {
                    this.Number.Text = this.drugInfo.value.ToString();
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void DrugName_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            (sender as TextBlock).Cursor = Cursors.Hand;
            // Same hover highlight as UserControl_MouseEnter; UserControl_MouseLeave clears it.
            this.Layout.Background = new SolidColorBrush(Color.FromRgb(220, 224, 226));
        }

        /// <summary>
        /// 药品详情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DrugName_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens the detail window for this drug id, but DTP business only shows a notice.
            if (drugInfo != null)
            {
                if (BusinessDmn.Instance.IsDtpBusiness())
                {
                    controler.ShowNotice("DTP药品暂时无法查看药品详情", 1.5);
                    return;
                }
                controler.LoadDrugDtailWindow(drugInfo.drugid, null);
            }
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double click runs the same prescription check and selection event as the select
            // button.
            BtnSelect_Click(this, null);
        }

        private void UserControl_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Layout.Background = new SolidColorBrush(Color.FromRgb(220, 224, 226));
        }

        private void UserControl_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            this.Layout.Background = null;
        }

        private void DrugUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps drugInfo.unit in step with the combo box; an item that is not a string gives
            // null.
            drugInfo.unit = DrugUnit.SelectedItem as string;
        }

        /// <summary>
        /// Sets the model first; the selection change that follows writes the same unit back.
        /// </summary>
        public void SetUnit(string unit)
        {
            drugInfo.unit = unit;
            DrugUnit.SelectedValue = drugInfo.unit;
        }

        private bool isExist = true;
        /// <summary>
        /// NotExist sets this to false; nothing in this control sets it back to true.
        /// </summary>
        public bool IsExist
        {
            get { return isExist; }
            set { isExist = value; }
        }

        /// <summary>
        /// Marks the drug as unavailable by zeroing its price and showing NoStore in place of the
        /// price; any exception is swallowed.
        /// </summary>
        public void NotExist()
        {
            try
            {
                drugInfo.price = 0.00;
                IsExist = false;
                Price.Visibility = Visibility.Collapsed;
                NoStore.Visibility = Visibility.Visible;
            }
            catch
            {
            }
        }

        public void SetDrugConflict()
        {
            // Hidden rather than Collapsed in SetDrugNotConflict, so showing or hiding the border
            // does not shift the layout.
            ConflictBorder.Visibility = Visibility.Visible;
        }

        public void SetDrugNotConflict()
        {
            ConflictBorder.Visibility = Visibility.Hidden;
        }
        #region 事件处理
        /// <summary>
        /// 选中事件
        /// </summary>
        public EventHandler<DrugSelectArgs> ItemSelectedEvent;

        /// <summary>
        /// 药品数量修改事件
        /// </summary>
        public EventHandler ItemChangeNumberEvent;

        /// <summary>
        /// 药物用法修改事件
        /// </summary>
        public EventHandler ItemChangeDosageEvent;
        #endregion

        /// <summary>
        /// 药物删除事件
        /// </summary>
        public EventHandler ItemDeletedEvent;

        /// <summary>
        /// Supplied by the owner to open a choice menu anchored at a dosage field;
        /// Dosage_MouseEnter passes the field and its options.
        /// </summary>
        public Action<UIElement, List<string>> ShowDosageMenuAction;
        public Action<UIElement> HideDosageMenuAction;

        #region 通知控制
        /// <summary>
        /// Dismisses the notice by applying the same compact layout Loaded uses when there is no
        /// notice.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Height = 80;
            Grid.SetRow(bdRoot, 0);
            Grid.SetRowSpan(bdRoot, 2);
            gridNotice.Visibility = Visibility.Hidden;
        }
        #endregion

        #region 用法备注输入判断
        /// <summary>
        /// Day and times fields accept only integers; any other text is cleared, and empty text is
        /// left alone.
        /// </summary>
        private void tbDayOrTimes_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox tb = sender as TextBox;
                // 是否为空
                if (!string.IsNullOrEmpty(tb.Text))
                {
                    // 不为空判断是否为整数
                    if (!Validate.IsInteger(tb.Text))
                    {
                        tb.Text = "";
                        return;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes the gray placeholder words "用法" and "用量" when their fields gain focus, telling
        /// fields apart by element name. Dosage_LostFocus puts the placeholder back if the field is
        /// left empty.
        /// </summary>
        private void Dosage_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }
            switch (tb.Name)
            {
                case "cbUsage":
                    if (tb.Text == "用法")
                    {
                        tb.Text = "";
                        tb.Foreground = new SolidColorBrush(Color.FromRgb(39, 106, 176));
                    }
                    break;
                case "tbDosage":
                    if (tb.Text == "用量")
                    {
                        tb.Text = "";
                        tb.Foreground = new SolidColorBrush(Color.FromRgb(39, 106, 176));
                    }
                    break;
                default:
                    break;
            }
        }

        private void Dosage_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }
            switch (tb.Name)
            {
                case "cbUsage":
                    if (tb.Text == "")
                    {
                        tb.Text = "用法";
                        tb.ToolTip = "";
                        tb.Foreground = Brushes.DarkGray;
                    }
                    break;
                case "tbDosage":
                    if (tb.Text == "")
                    {
                        tb.Text = "用量";
                        tb.ToolTip = "";
                        tb.Foreground = Brushes.DarkGray;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Chooses the menu options by field name. cbUsage uses a List&lt;string&gt; stored in its
        /// Tag, falling back to defaultUsages when Tag is null. A Tag of another type passes null
        /// to the owner.
        /// </summary>
        private void Dosage_MouseEnter(object sender, MouseEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
            {
                return;
            }
            switch (tb.Name)
            {
                case "tbUsageMethod":
                    ShowDosageMenuAction?.Invoke(tb, new List<string>(){"按年龄","按体重","自定义"});
                    break;
                case "cbUsage":
                    ShowDosageMenuAction?.Invoke(tb, tb.Tag == null ? defaultUsages : tb.Tag as List<string>);
                    break;
                case "tbDay":
                case "tbTimes":
                    ShowDosageMenuAction?.Invoke(tb, new List<string>() { " 1 ", " 2 ", " 3 ", " 4 ", " 5 " });
                    break;
                default:
                    break;
            }
        }

        private void Dosage_MouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                // Exceptions from the owner's hide action, or a sender that is not a UIElement,
                // are swallowed.
                HideDosageMenuAction?.Invoke((UIElement)sender);
            }
            catch { }
        }
        #endregion

        #region 用药备注
        /// <summary>
        /// Puts back the gray remark placeholder when the field is left empty; tbTips_GotFocus
        /// removes it again.
        /// </summary>
        private void tbTips_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb.Text == "")
            {
                tb.Text = "请输入用药备注";
                tb.Foreground = Brushes.DarkGray;
            }
        }

        private void tbTips_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb.Text == "请输入用药备注")
            {
                tb.Text = "";
                tb.Foreground = Brushes.Black;
            }
        }
        #endregion

        /// <summary>
        /// Handles a change of dosage method. "自定义" clears the smart markers and restores
        /// oldDosage. "按年龄" and "按体重" request a new smart dosage unless one of that type is already
        /// applied. Each needs a positive age or weight, and the values are sent without the -1
        /// substitution used in RefreshUsage.
        /// </summary>
        private void UsageMethod_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox tb = sender as TextBox;
                if (tb.Text == "自定义")
                {
                    originIntelliType = -1;
                    originIntelliDosage = "";
                    originTradeDosage = DrugInfo.oldDosage;
                    DosageEditOld.Text = DrugInfo.oldDosage;
                }
                else if (tb.Text == "按年龄")
                {
                    if(originIntelliType == (int)DrugDosageType.DrugDosageAge)
                    {
                        return;
                    }

                    if (null != drugInfo)
                    {
                        if (PatientDmn.Instance.AgeObj.AgeMonth <= 0)
                        {
                            controler.ShowNotice("请输入年龄", 1.5);
                            return;
                        }

                        Business.GetInstance().GetDrugDosage(this.drugInfo.drugid, (int)DrugDosageType.DrugDosageAge, PatientDmn.Instance.AgeObj.AgeMonth,
                            (int)PatientDmn.Instance.Weight,
                            BusinessDmn.Instance.ftId, (long)PatientDmn.Instance.inquiryDmnData.FirstDiagnosisID,
                            this);
                    }
                }
                else if(tb.Text == "按体重")
                {
                    if (originIntelliType == (int)DrugDosageType.DrugDosageWeight)
                    {
                        return;
                    }

                    if (null != drugInfo)
                    {
                        if (PatientDmn.Instance.Weight <= 0)
                        {
                            controler.ShowNotice("请输入体重", 1.5);
                            return;
                        }

                        Business.GetInstance().GetDrugDosage(this.drugInfo.drugid, (int)DrugDosageType.DrugDosageWeight, PatientDmn.Instance.AgeObj.AgeMonth,
                            (int)PatientDmn.Instance.Weight,
                            BusinessDmn.Instance.ftId, (long)PatientDmn.Instance.inquiryDmnData.FirstDiagnosisID,
                            this);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Free-text editor: every keystroke replaces drugInfo.dosage and notifies the owner
        /// through ItemChangeDosageEvent.
        /// </summary>
        private void DosageEdit_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox tb = sender as TextBox;
                drugInfo.dosage = tb.Text;
                this.ItemChangeDosageEvent?.Invoke(this, null);
            }
            catch { }
        }

        /// <summary>
        /// Editor used in the new dosage mode; it is also set from code in ShowDrugDosage and
        /// UsageMethod_TextChanged, so those changes notify the owner too.
        /// </summary>
        private void DosageEditOld_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                TextBox tb = sender as TextBox;
                drugInfo.dosage = tb.Text;
                this.ItemChangeDosageEvent?.Invoke(this, null);
            }
            catch { }
        }
    }
}
