/*
 * Shows one drug as a row, either in a search-result list (type 0) or in a prescription list (type
 * 1), and reports what the user does to its owner through three events. The constructor sets the
 * mode and the quantity limit. UserControl_Loaded then fills the labels, colours and row layout
 * from the DrugInfo. Later handlers keep that same DrugInfo in step with the screen:
 * Number_TextChanged stores the quantity in drugInfo.value, and DrugUnit_SelectionChanged stores
 * the unit. In result mode, BtnSelect_Click checks the business type and prescription status
 * before it raises ItemSelectedEvent. In prescription mode, the plus and minus buttons and the
 * quantity box change the count, which is capped at maxCount; a count that reaches zero raises
 * ItemDeletedEvent, and the row never removes itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RALTEVEX.Domain.Common;
using BusinessModule.WebService;
using Common.Tools;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain;

using Controller;

namespace WorkStation.UI.DrugSearch
{
    /// <summary>
    /// DrugItem.xaml 的交互逻辑
    /// </summary>
    public partial class DrugItem : UserControl
    {
        /// <summary>
        /// 行单击事件
        /// </summary>
        public event EventHandler<DrugSelectArgs> ItemSelectedEvent;

        /// <summary>
        /// Raised by Number_TextChanged after a valid quantity has been stored in drugInfo.value
        /// and the price label recomputed; the sender is the quantity box and the arguments are
        /// null.
        /// </summary>
        public event EventHandler ItemChangeNumberEvent;

        /// <summary>
        /// Raised with this row and null arguments in three cases: the minus button would take the
        /// count to zero, the quantity text is not an integer at that click, or focus leaves while
        /// drugInfo.value is zero or below.
        /// </summary>
        public event EventHandler ItemDeletedEvent;

        /// <summary>
        /// 药品信息
        /// </summary>
        DrugInfo drugInfo;

        /// <summary>
        /// 药品剂型
        /// </summary>
        int dosageType;

        /// <summary>
        /// 药品列表界面类型
        /// 0：药品查询结果列表，1：处方药品列表
        /// </summary>
        int type;

        /// <summary>
        /// 是否自动加一
        /// </summary>
        bool autoSelect;

        /// <summary>
        /// 药品对象
        /// </summary>
        public DrugInfo DrugInfo
        {
            // Returns the same instance given to the constructor, so the edits this row makes to
            // value, unit and price are seen by whoever holds it.
            get { return drugInfo; }
        }

        /// <summary>
        /// 数量加一
        /// </summary>
        public void AddValue()
        {
            // Passing null event arguments is fine because BtnAdd_Click never reads them.
            BtnAdd_Click(this, null);
        }

        /// <summary>
        /// 设置药品序号
        /// </summary>
        public void SetDrugCount()
        {
            // Only the last pass of the loop survives, so the label ends up showing
            // SelectDrugs.tempCount + 1: for tempCount 2 it writes 1, 2, 3 and leaves 3. A
            // negative tempCount skips the loop and leaves the label as it was.
            for (int i = 0; i <= SelectDrugs.tempCount; i++)
            {
                DrugCounts.Content = i + 1;
            }
        }

        /// <summary>
        /// 控制器
        /// </summary>
        Controler controler = Controler.GetInstance();

        /// <summary>
        /// 处方类型
        /// </summary>
        int busiType = -1;

        /// <summary>
        /// 药品最大个数,限推数量
        /// </summary>
        private int maxCount = 9999;

        /// <summary>
        /// 用法用量最大个数
        /// </summary>
        private int useageMaxNumber = 99;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="drug">药品</param>
        /// <param name="type">界面类型，0：药品查询结果列表，1：处方药品列表</param>
        /// <param name="autoSelect">是否自动加一</param>
        /// <param name="readOnly">只读</param>
        public DrugItem(DrugInfo drug, int type, int busiType, bool autoSelect, bool readOnly = false)
        {
            InitializeComponent();

            drugInfo = drug;
            // A limit of zero or below counts as no limit and falls back to 9999; a limit of 5
            // caps the quantity at 5.
            maxCount = drug.limit <= 0 ? 9999 : drug.limit;
            this.type = type;
            this.busiType = busiType;
            this.autoSelect = autoSelect;

            SetDrugCount();

            // Result lists hide Til and stretch DrugArea across columns 0 to 2, so the drug text
            // fills the row.
            if (type == 0)
            {
                Til.Visibility = Visibility.Hidden;
                Grid.SetColumn(DrugArea, 0);
                Grid.SetColumnSpan(DrugArea, 3);
            }

            // Read-only rows keep the display but remove every way to select or change the
            // quantity: the add, select and minus buttons go, and the quantity box is disabled.
            if (readOnly)
            {
                BtnAdd.Visibility = Visibility.Collapsed;
                BtnSelect.Visibility = Visibility.Hidden;
                BtnSub.Visibility = Visibility.Collapsed;
                Number.IsEnabled = false;
            }
        }

        /// <summary>
        /// 选择按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSelect_Click(object sender, RoutedEventArgs e)
        {

            string otc = "";
            try
            {
                // If reading this setting fails, otc stays empty, which the check below treats
                // like any value other than "1".
                otc = ConfigHelper.GetXmlConfig("FunctionConfig.xml", "NotOtcAvilable");
            }
            catch (Exception ex)
            {
            }

            // This check uses the global BusinessDmn business type, not the busiType given to this
            // row. A drug with otc 0 is refused unless the business is one of the three listed
            // types or the trimmed setting is "1".
            if (BusinessDmn.Instance.busiType != (int)BusiType.OTC咨询
                && BusinessDmn.Instance.busiType != (int)BusiType.处方及补方 && BusinessDmn.Instance.busiType != (int)BusiType.科外处方及别家处方 && otc.Trim() != "1" && drugInfo.otc == 0)
            {
                controler.ShowNotice("此药品为处方类药品，暂时无法选择", 1.5);
                return;
            }

            // This refusal applies to every drug, prescription or not, whenever the secondary
            // business type matches.
            if(BusinessDmn.Instance.secBusinessType == (int)PCBusiType.饮片切制)
            {
                controler.ShowNotice(String.Format("{0}业务不能推荐该药品!", PCBusiTypeDic.Instance[9]), 1.5);
                return;
            }

            // The sender passed on is whatever called this handler: the button, or this row when
            // the call comes from a double-click.
            if (ItemSelectedEvent != null)
            {
                DrugSelectArgs args = new DrugSelectArgs();
                args.Drug = drugInfo;
                ItemSelectedEvent(sender, args);
            }
        }

        /// <summary>
        /// 药品类型转换
        /// </summary>
        /// <param name="type">药品类型</param>
        /// <returns></returns>
        private string GetDrugTypeString(int type)
        {
            string result = "";
            // Codes 1 to 4 map to one letter each, and any other code returns an empty string;
            // GetDrugTypeColor uses the same codes.
            switch (type)
            {
                case 1:
                    result = "K";
                    break;
                case 2:
                    result = "S";
                    break;
                case 3:
                    result = "P";
                    break;
                case 4:
                    result = "X";
                    break;
            }
            return result;
        }

        /// <summary>
        /// 药品类型颜色设置
        /// </summary>
        /// <param name="type">药品类型</param>
        /// <returns></returns>
        private Brush GetDrugTypeColor(int type)
        {
            // Codes outside 1 to 4 stay black, so an unknown code still gets a visible colour.
            Brush result = Brushes.Black;
            switch (type)
            {
                case 1:
                    result = Brushes.DarkGreen;
                    break;
                case 2:
                    result = Brushes.Red;
                    break;
                case 3:
                    result = Brushes.Green;
                    break;
                case 4:
                    result = Brushes.Orange;
                    break;
            }

            return result;
        }

        /// <summary>
        /// 加载药品信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (drugInfo != null)
                {
                    DrugName.Text = drugInfo.commonName == null ? "" : drugInfo.commonName.Trim();

                    if (drugInfo.spec != null && drugInfo.spec.Length > 0)
                    {
                        // In result mode the spec has its own label; in prescription mode that
                        // label is hidden and the spec is appended to the name in parentheses.
                        if (type == 0)
                        {
                            Spec.Content = drugInfo.spec;
                        }
                        else
                        {
                            Spec.Visibility = Visibility.Hidden;
                            DrugName.Text += "(" + drugInfo.spec + ")";
                        }
                    }
                    #region 药品名称颜色
                    // The name colour follows otc: 0 is red, 2 is orange, and 1 or any other value
                    // is the same blue.
                    switch (drugInfo.otc)
                    {
                        case 0:
                            //处方药
                            DrugName.Foreground = new SolidColorBrush(Color.FromRgb((byte)216, (byte)1, (byte)16));
                            break;
                        case 1:
                            DrugName.Foreground = new SolidColorBrush(Color.FromRgb((byte)39, (byte)106, (byte)176));
                            break;
                        case 2:
                            //OTC乙
                            DrugName.Foreground = Brushes.Orange;
                            break;
                        default:
                            DrugName.Foreground = new SolidColorBrush(Color.FromRgb((byte)39, (byte)106, (byte)176));
                            break;
                    }
                    #endregion

                    Factory.Text = drugInfo.companyName;
                    // A price of exactly zero is treated as out of stock: the price label is
                    // hidden and NoStore is shown, the same display NotExist produces.
                    if (drugInfo.price != 0)
                    {
                        Price.Content = string.Format("{0:C2}", drugInfo.price);     // C表示货币格式，2表示保留2位小数
                    }
                    else
                    {
                        drugInfo.price = 0;
                        Price.Visibility = Visibility.Hidden;
                        NoStore.Visibility = Visibility.Visible;
                    }

                    Spec.Content = drugInfo.spec;
                    Dosage.Text = !string.IsNullOrEmpty(drugInfo.dosage) ? drugInfo.dosage : "无";
                    // A non-zero drugType shows its letter and colour. A non-zero isAdvance then
                    // replaces the letter with "A" but keeps that colour, or the label's existing
                    // foreground when drugType is 0.
                    if (drugInfo.drugType != 0)
                    {
                        DrugType.Visibility = Visibility.Visible;
                        DrugType.Content = GetDrugTypeString(drugInfo.drugType);
                        DrugType.Foreground = GetDrugTypeColor(drugInfo.drugType);
                    }

                    if (drugInfo.isAdvance != 0)
                    {
                        DrugType.Visibility = Visibility.Visible;
                        DrugType.Content = "A";
                    }

                    // Result mode shows the select button and the spec row, and gives the dosage
                    // editing row no height.
                    if (type == 0)
                    {
                        Operate.Visibility = Visibility.Hidden;
                        BtnSelect.Visibility = Visibility.Visible;

                        SpecRd.Height = new GridLength(1, GridUnitType.Star);
                        DosageEditRd.Height = new GridLength(0, GridUnitType.Pixel);
                    }
                    else
                    {
                        Operate.Visibility = Visibility.Visible;
                        // Writing Number.Text here is what starts the price and value bookkeeping
                        // in Number_TextChanged, provided that handler is attached to this box.
                        Number.Text = drugInfo.value.ToString();
                        BtnSelect.Visibility = Visibility.Hidden;
                        Price.VerticalContentAlignment = VerticalAlignment.Center;
                        Operate.Visibility = Visibility.Visible;

                        //膏方,饮片加工
                        if ((busiType == (int)BusiType.膏方制剂 || busiType == (int)BusiType.颗粒剂及浓缩丸 || busiType == (int)BusiType.饮片切制)
                            && DoctorDmn.Instance.IsDoctor)
                        {
                            SpecRd.Height = new GridLength(0, GridUnitType.Pixel);
                            DosageEditRd.Height = new GridLength(1, GridUnitType.Star);
                            DrugUnit.Items.Add("盒");
                            DrugUnit.Items.Add("瓶");
                            DrugUnit.Items.Add("板");
                            DrugUnit.Items.Add("片");
                            DrugUnit.Items.Add("支");
                            DrugUnit.Items.Add("袋");
                            DrugUnit.Items.Add("克");

                            // With no stored unit, the first entry is selected, and
                            // DrugUnit_SelectionChanged, when it runs, copies that entry into
                            // drugInfo.unit.
                            if (string.IsNullOrEmpty(drugInfo.unit))
                                DrugUnit.SelectedIndex = 0;
                            else
                                DrugUnit.SelectedValue = drugInfo.unit;
                            DrugUnit.Visibility = Visibility.Visible;
                            Grid.SetColumnSpan(DrugArea, 1);
                        }
                        else
                        {
                            Dosage.Visibility = Visibility.Visible;
                            SpecRd.Height = new GridLength(0, GridUnitType.Pixel);
                            DosageRd.Height = new GridLength(1, GridUnitType.Star);
                        }
                    }

                    //显示说明
                    if (string.IsNullOrEmpty(drugInfo.notice) || type == 0)
                    {
                        Height = 64;
                        Grid.SetRow(bdRoot, 0);
                        Grid.SetRowSpan(bdRoot, 2);
                        gridNotice.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(DrugInfo.notice))
                        {
                            tbDrugTip.Text = DrugInfo.notice;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An error while filling the row is logged, and the row stays partly filled
                // instead of failing to load.
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 解析用量用法
        /// </summary>
        /// <param name="rate"></param>
        /// <returns></returns>
        private string[] ParseDosageRate(string rate)
        {
            try
            {
                // Returns null for text shorter than four characters or missing either marker
                // character. Through the catch, it also returns null for null input or for a '次'
                // that comes before '日'. For "10日2次", indexDay is 2, so the first part is "10",
                // and the second part is the single character between positions 2 and 4, "2".
                if (rate.Length < 4) return null;

                string[] dosage = new string[2];

                int indexDay = rate.IndexOf('日');
                int indexTimes = rate.IndexOf('次');

                if (indexDay == -1 || indexTimes == -1) return null;

                dosage[0] = rate.Substring(0, indexDay);
                dosage[1] = rate.Substring(indexDay + 1, indexTimes - indexDay - 1);

                return dosage;

            }
            catch (Exception e)
            {
                return null;
            }
        }

        public void ShowDrugDosage(bool result, Exception error, DrugDosage dosage)
        {
            try
            {
                // Only a failed result is acted on: the error message, or null when no exception
                // was given, is shown for 1.5 seconds.
                if (!result)
                {
                    Controler.GetInstance().ShowError(error == null ? null : error.Message, 1.5);
                    return;
                }
            }
            catch (Exception e)
            {
                UILog.GetLog().WriteLog(e.ToString());
            }
        }


        /// <summary>
        /// 减按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSub_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Text that is not an integer is treated as a request to delete, not as an error.
                // For "1" the count would become 0, so the row asks to be deleted and the text
                // stays "1".
                if (Validate.IsInteger(Number.Text))
                {
                    int count = Convert.ToInt32(Number.Text) - 1;
                    if (count <= 0)
                    {
                        ItemDeletedEvent?.Invoke(this, null);
                    }
                    else
                    {
                        Number.Text = count.ToString();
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
        /// 加按钮点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnAdd_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Non-numeric or empty text makes Convert.ToInt32 throw; the error is logged and
                // the text is left unchanged. There is no upper bound here; the cap is applied in
                // Number_TextChanged.
                Number.Text = (Convert.ToInt32(Number.Text) + 1).ToString();
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 数量改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Number_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Non-integer text is ignored, so drugInfo.value keeps its last good number, which
                // Number_LostFocus later puts back into the box.
                if (Validate.IsInteger(Number.Text.Trim()))
                {
                    // With maxCount 5 and "8" typed, the notice appears and the text becomes "5"
                    // with the caret at its end, so the stored value and the price below both use
                    // 5.
                    if (Convert.ToInt32(Number.Text.Trim()) > maxCount)
                    {
                        controler.ShowNotice($"此药品限推数量为{maxCount}，不能选择更多了。", 1.5);
                        Number.Text = maxCount.ToString();
                        Number.SelectionStart = Number.Text.Length;
                    }

                    // The price label shows the line total: 3 units at 12.5 show as 37.50, in the
                    // current culture's currency format.
                    Price.Content = string.Format("{0:C2}", Convert.ToDouble(Number.Text) * drugInfo.price);
                    drugInfo.value = Convert.ToInt32(Number.Text);

                    if (ItemChangeNumberEvent != null)
                    {
                        ItemChangeNumberEvent(sender, null);
                    }
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void Number_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // A typed "0" passes Number_TextChanged as an integer and is stored, so leaving
                // the box afterwards raises ItemDeletedEvent.
                if (drugInfo.value <= 0)
                {
                    ItemDeletedEvent?.Invoke(this, null);
                }
                else
                {
                    // Otherwise, text that never parsed, such as letters or an empty box, is
                    // replaced with the last stored count.
                    if (Number.Text != drugInfo.value.ToString() && drugInfo.value > 0)
                    {
                        Number.Text = drugInfo.value.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        /// <summary>
        /// 药品名称鼠标经过
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DrugName_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as TextBlock).Cursor = Cursors.Hand;
            Layout.Background = new SolidColorBrush(Color.FromRgb((byte)220, (byte)224, (byte)226));
        }

        /// <summary>
        /// 药品名称单击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DrugName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (drugInfo != null)
            {
                // Only the drug id is passed; a row without drug data does nothing.
                controler.LoadDrugDtailWindow(drugInfo.drugid, null);
            }
        }

        /// <summary>
        /// 用户控件双击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click runs the same checks as the select button, with this row as the
            // sender.
            BtnSelect_Click(this, null);
        }

        /// <summary>
        /// 用户控件鼠标经过
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // The highlight set here and in DrugName_MouseEnter is cleared only by
            // UserControl_MouseLeave.
            Layout.Background = new SolidColorBrush(Color.FromRgb((byte)220, (byte)224, (byte)226));
        }

        /// <summary>
        /// 用户控件鼠标离开
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            Layout.Background = null;
        }

        private void DrugUnit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps drugInfo.unit equal to the picked entry; a null selection stores null.
            drugInfo.unit = DrugUnit.SelectedItem as string;
        }

        public void SetUnit(string unit)
        {
            // The unit is stored before the list is asked to select it; the selection handler may
            // then overwrite it with whichever entry ends up selected.
            drugInfo.unit = unit;
            DrugUnit.SelectedValue = drugInfo.unit;
        }


        /// <summary>
        /// 设置无库存
        /// </summary>
        public void NotExist()
        {
            try
            {
                // A zero price also makes the totals that Number_TextChanged computes for this row
                // show zero.
                drugInfo.price = 0;
                Price.Visibility = Visibility.Hidden;
                NoStore.Visibility = Visibility.Visible;
            }
            catch
            {

            }
        }

        public void SetDrugConflict()
        {
            // ConflictBorder flags the row; SetDrugNotConflict hides it again, and neither method
            // touches the drug data.
            ConflictBorder.Visibility = Visibility.Visible;
        }

        public void SetDrugNotConflict()
        {
            ConflictBorder.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 收起说明
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Collapses the notice the same way UserControl_Loaded does when there is none;
            // nothing here expands it again.
            Height = 64;
            Grid.SetRow(bdRoot, 0);
            Grid.SetRowSpan(bdRoot, 2);
            gridNotice.Visibility = Visibility.Collapsed;
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// 每日服药次数和用量失去焦点事件的处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbDayOrTimes_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                TextBox txtBox = sender as TextBox;
                // Shared by several boxes through sender. An empty box is allowed, and any
                // non-integer text is cleared.
                if (!string.IsNullOrEmpty(txtBox.Text) && !Validate.IsInteger(txtBox.Text))
                {
                    txtBox.Text = "";
                }
            }
            catch
            { }
        }
    }
}
