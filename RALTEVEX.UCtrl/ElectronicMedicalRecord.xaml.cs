using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RALTEVEX.Busi.Manager;

namespace RALTEVEX.UCtrl
{
    /// <summary>
    /// ElectronicMedicalRecord.xaml 的交互逻辑
    /// 电子病历录入控件：患者基本信息、体征、主诉等；保存、取消、查看处方由宿主窗口处理
    /// </summary>
    public partial class ElectronicMedicalRecord : UserControl
    {
        public ElectronicMedicalRecord()
        {
            InitializeComponent();
        }

        #region 事件
        /// <summary>
        /// These are registered as bubbling events owned by this control, so an ancestor such as
        /// the host window can handle them by name without a direct reference.
        /// </summary>
        public static readonly RoutedEvent MedicalRecordClickEvent = EventManager.RegisterRoutedEvent("MedicalRecordClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ElectronicMedicalRecord));
        public static readonly RoutedEvent MedicalRecordInputIDEvent = EventManager.RegisterRoutedEvent("MedicalRecordInputID", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ElectronicMedicalRecord));
        public static readonly RoutedEvent OnCancleEvent = EventManager.RegisterRoutedEvent("OnCancle", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ElectronicMedicalRecord));
        public static readonly RoutedEvent OnSaveEvent = EventManager.RegisterRoutedEvent("OnSave", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ElectronicMedicalRecord));

        /// <summary>
        /// 查看处方
        /// </summary>
        public event RoutedEventHandler MedicalRecordClick
        {
            add { this.AddHandler(MedicalRecordClickEvent, value); }
            remove { this.RemoveHandler(MedicalRecordClickEvent, value); }
        }

        /// <summary>
        /// 身份证号/手机号回车，参数为 MyRoutedEventArgs，myObj 为含 identity、phone 的字典
        /// </summary>
        public event RoutedEventHandler MedicalRecordInputID
        {
            add { this.AddHandler(MedicalRecordInputIDEvent, value); }
            remove { this.RemoveHandler(MedicalRecordInputIDEvent, value); }
        }

        public event RoutedEventHandler OnCancle
        {
            add { this.AddHandler(OnCancleEvent, value); }
            remove { this.RemoveHandler(OnCancleEvent, value); }
        }

        public event RoutedEventHandler OnSave
        {
            add { this.AddHandler(OnSaveEvent, value); }
            remove { this.RemoveHandler(OnSaveEvent, value); }
        }
        #endregion

        #region 病历字段
        public string CustName { get { return CustNameText.Text; } set { CustNameText.Text = value; } }

        /// <summary>
        /// 性别 0未选 1男 2女
        /// </summary>
        public int Sex
        {
            // The combo index is the value itself. With nothing selected (-1) the getter reports
            // 0, and the setter maps anything other than 1 or 2 to index 0.
            get { return SexCombo.SelectedIndex < 0 ? 0 : SexCombo.SelectedIndex; }
            set { SexCombo.SelectedIndex = (value == 1 || value == 2) ? value : 0; }
        }

        /// <summary>
        /// Setting 0 writes "0" to the box, which reads back as 0, the same as an empty box.
        /// </summary>
        public double Age { get { return ToDouble(AgeText.Text); } set { AgeText.Text = value.ToString(); } }

        /// <summary>
        /// 年龄单位 岁/月
        /// </summary>
        public string AgeUnit
        {
            get { return (AgeUnitCombo.SelectedItem as ComboBoxItem)?.Content as string; }
            set
            {
                // The selection is cleared first, so a unit that matches no item leaves nothing
                // selected, and the getter then returns null. Every item must be a ComboBoxItem,
                // or the loop throws InvalidCastException.
                AgeUnitCombo.SelectedIndex = -1;
                foreach (ComboBoxItem item in AgeUnitCombo.Items)
                {
                    if (string.Equals(item.Content as string, value))
                    {
                        AgeUnitCombo.SelectedItem = item;
                    }
                }
            }
        }

        public string IdNumber { get { return IdNumberText.Text; } set { IdNumberText.Text = value; } }
        public string Nation { get { return NationText.Text; } set { NationText.Text = value; } }
        public string Address { get { return AddressText.Text; } set { AddressText.Text = value; } }
        public string BloodType { get { return BloodTypeText.Text; } set { BloodTypeText.Text = value; } }
        public string Phone { get { return PhoneText.Text; } set { PhoneText.Text = value; } }
        public string Profession { get { return ProfessionText.Text; } set { ProfessionText.Text = value; } }
        public string MaritalStatus { get { return MaritalStatusText.Text; } set { MaritalStatusText.Text = value; } }
        public string Allergy { get { return AllergyText.Text; } set { AllergyText.Text = value; } }
        public string PasyMedicalHistory { get { return PasyMedicalHistoryText.Text; } set { PasyMedicalHistoryText.Text = value; } }
        public string FamilyMedicalHistory { get { return FamilyMedicalHistoryText.Text; } set { FamilyMedicalHistoryText.Text = value; } }
        public double BodyTemperature { get { return ToDouble(BodyTemperatureText.Text); } set { BodyTemperatureText.Text = value.ToString(); } }
        public string HeatRate { get { return HeatRateText.Text; } set { HeatRateText.Text = value; } }
        public double Weight { get { return ToDouble(WeightText.Text); } set { WeightText.Text = value.ToString(); } }
        /// <summary>
        /// The cast truncates, so "120.7" reads as 120.
        /// </summary>
        public int SystolicPressure { get { return (int)ToDouble(SystolicPressureText.Text); } set { SystolicPressureText.Text = value.ToString(); } }
        public int DiastolicPressure { get { return (int)ToDouble(DiastolicPressureText.Text); } set { DiastolicPressureText.Text = value.ToString(); } }
        public string MainSuit { get { return MainSuitText.Text; } set { MainSuitText.Text = value; } }
        public string CurrentMedicalHistory { get { return CurrentMedicalHistoryText.Text; } set { CurrentMedicalHistoryText.Text = value; } }
        public string Remark { get { return RemarkText.Text; } set { RemarkText.Text = value; } }
        public string Diagnose { get { return DiagnoseText.Text; } set { DiagnoseText.Text = value; } }

        // 非数字按0处理（0即未填）
        private static double ToDouble(string text)
        {
            double d = 0;
            // Parses with the current culture after ConvertHelper.NarrowToSmall and trimming. On
            // failure TryParse sets d to 0, so "abc" and "" both read as 0.
            double.TryParse(Common.Tools.ConvertHelper.NarrowToSmall(text ?? "").Trim(), out d);
            return d;
        }
        #endregion

        /// <summary>
        /// 月龄：单位为岁时乘12
        /// </summary>
        public int GetAgeMonth()
        {
            // Any unit other than 岁, including no selection, treats Age as months. Example: 1.5 岁
            // gives 18, while 2.9 月 gives 2 because the cast truncates.
            return (int)("岁".Equals(this.AgeUnit) ? this.Age * 12 : this.Age);
        }

        /// <summary>
        /// 按各项验证规则检查输入；checkResult 返回未通过的项目名称
        /// </summary>
        public bool CheckInput(ref string checkResult)
        {
            List<string> errors = new List<string>();
            // Every rule runs even after a failure, so all failing names are collected; two
            // failures give "姓名、手机号".
            Check(new ValidationRule_NotEmptyStr(), CustName, "姓名", errors);
            Check(new ValidationRule_Sex(), Sex, "性别", errors);
            // 先验证单位，年龄规则按该单位换算月龄
            if (Check(new ValidationRule_AgeUnit(), AgeUnit, "年龄单位", errors))
            {
                // Age is passed as the parsed double, so a non-numeric age reaches the rule as 0.
                Check(new ValidationRule_Age_Electronic(), Age, "年龄", errors);
            }
            Check(new ValidationRule_IdNumber(), IdNumber, "身份证号", errors);
            Check(new ValidationRule_phoneNo(), Phone, "手机号", errors);
            // These rules receive the raw box text rather than the parsed number, so non-numeric
            // text reaches the rule instead of becoming 0.
            Check(new ValidationRule_BodyTemperature(), BodyTemperatureText.Text, "体温", errors);
            Check(new ValidationRule_HeatRate(), HeatRate, "心率", errors);
            Check(new ValidationRule_Weight_Electronic(), WeightText.Text, "体重", errors);
            Check(new ValidationRule_SystolicPressure(), SystolicPressureText.Text, "高压", errors);
            Check(new ValidationRule_DiastolicPressure(), DiastolicPressureText.Text, "低压", errors);
            checkResult = string.Join("、", errors);
            return errors.Count == 0;
        }

        private static bool Check(ValidationRule rule, object value, string name, List<string> errors)
        {
            bool valid;
            try
            {
                // Only FormatException is turned into a failure; any other exception from a rule
                // propagates out of CheckInput.
                valid = rule.Validate(value, CultureInfo.CurrentCulture).IsValid;
            }
            catch (FormatException)
            {
                // 规则对非数字直接转换，格式错误按未通过处理
                valid = false;
            }
            if (!valid)
            {
                errors.Add(name);
            }
            // The return value lets CheckInput make the age check depend on the unit check.
            return valid;
        }

        /// <summary>
        /// 窗口隐藏时回到顶部，下次打开从头显示
        /// </summary>
        public void OnHide()
        {
            this.scrollViewer.ScrollToTop();
        }

        private void InputID_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter raises the lookup; other keys are left to the text box as usual.
            if (e.Key != Key.Enter)
            {
                return;
            }
            MyRoutedEventArgs args = new MyRoutedEventArgs();
            args.RoutedEvent = MedicalRecordInputIDEvent;
            // Both values are trimmed, and the handler reads them from the dictionary under these
            // two keys.
            args.myObj = new Dictionary<string, string>() { { "identity", IdNumber?.Trim() }, { "phone", Phone?.Trim() } };
            this.RaiseEvent(args);
        }

        private void BtnMedicalRecord_Click(object sender, RoutedEventArgs e)
        {
            // The control itself is the event Source, so handlers can cast Source back to
            // ElectronicMedicalRecord to read its fields.
            this.RaiseEvent(new RoutedEventArgs(MedicalRecordClickEvent, this));
        }

        private void BtnCancle_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(OnCancleEvent, this));
        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(OnSaveEvent, this));
        }
    }
}
