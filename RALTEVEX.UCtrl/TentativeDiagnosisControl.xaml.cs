/*
 * Edits the tentative diagnoses of the current patient, held in the shared
 * PatientInfoDmn.Instance.TentativeDiagnosisList. It uses the same search box, suggestion list and
 * Tag-based keyboard cursor as SearchDiagnosisCtrl, but a pick goes through
 * AddToTentativeDiagnosisList. That method rejects duplicate names, mental-health diagnoses that
 * fail the doctor-scope or consult-type check, and entries beyond three. Each accepted diagnosis
 * may start an asynchronous co-drug request, whose results are broadcast as "CooperateDrugsAdd". A
 * popup edits a per-diagnosis remark, and messages clear the input or close the popup; a converter
 * at the top turns a status string into a bool.
 */
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;
using System.Collections.ObjectModel;
using RALTEVEX.Tools;

namespace RALTEVEX.UCtrl
{
    #region 转换器
    // 是否可以修改诊断信息 转换器
    public class IsBoolToStringConvert : IValueConverter
    {

        /// <summary>
        /// Gives true only for the exact status text "待诊"; any other string, or null, gives false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //  如果是待诊状态，返回true
            if (string.Equals((string)value, "待诊"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxes the value as a bool; false maps to an empty string, not back to the original
            // status.
            if ((bool)value == true)
            {
                return "待诊";
            }
            else
            {
                return "";
            }
        }
    }
    #endregion

    /// <summary>
    /// TentativeDiagnosisControl.xaml 的交互逻辑
    /// </summary>
    public partial class TentativeDiagnosisControl : UserControl
    {
        public TentativeDiagnosisControl()
        {
            InitializeComponent();

            // Text box bindings resolve against this control.
            this.tdInputTextBox.DataContext = this;
            // The remark popup starts closed and opens only from tdRemarkBtn_Click.
            this.remarkPopup.IsOpen = false;

            Messenger.Default.Register<object>(this, "PatientInfoClear", PatientInfoClear);

            // An "EndBusiness" message closes the remark popup on the UI thread, leaving any
            // unsaved remark unwritten.
            Messenger.Default.Register<ResultEventArgs>(this, "EndBusiness", EndBusiness);
        }

        public string InputText { get; set; }

        RALTEVEX.Tools.DiagnosisHelper diagnosisHelper = new DiagnosisHelper();

        private void EndBusiness(ResultEventArgs eventArgs)
        {
            Dispatcher.BeginInvoke((Action)(() => {
                remarkPopup.IsOpen = false;
            }));
        }

        private void PatientInfoClear(object obj)
        {
            // Clears the input on the UI thread: Text is set to null, pushed to the bound source,
            // then left as an empty string.
            Dispatcher.BeginInvoke((Action)(() => { this.tdInputTextBox.Text = null; InputTextUpdateSrc(this.tdInputTextBox);  this.tdInputTextBox.Text = ""; }));
        }

        /// <summary>
        /// Same flow as the search control, but the pick goes into the shared list through
        /// AddToTentativeDiagnosisList, and the input is cleared whether or not that call accepts
        /// it.
        /// </summary>
        private void selectingListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ObservableCollection<TentativeDiagnosis> tDList = new ObservableCollection<TentativeDiagnosis>();
            if (this.selectingListBox.SelectedItem is Diagnosis sD)
            {
                var tD = new TentativeDiagnosis();
                tD.DiagnosisName = sD.name;
                tD.DiagnosisID = sD.id;
                tD.sex = sD.sex;

                tDList.Add(tD);

                foreach (var item in PatientInfoDmn.Instance.TentativeDiagnosisList)
                {
                    tDList.Add(item);
                }

                if (this.selectingListBox.SelectedItem != null)
                {
                    // The return value is ignored; duplicates, failed mental-health checks and the
                    // three-entry limit are reported by that method through Messenger notices.
                    this.AddToTentativeDiagnosisList(tD);

                    this.InputTextUpdateSrc(tdInputTextBox);
                }
            }

            this.tdInputTextBox.Text = "";
            this.selectingListBox.ItemsSource = null;
        }

        private void PopTDSelectingList()
        {
            string text = this.tdInputTextBox.Text.Trim();
            if (!string.IsNullOrEmpty(text))
            {
                this.selectingListBox.ItemsSource = diagnosisHelper.GetDiagnoses(text);
                // Generates containers now so that the first match can be tagged as the cursor.
                this.selectingListBox.UpdateLayout();

                var fstListItem = this.selectingListBox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                if (fstListItem != null)
                {
                    fstListItem.Tag = "1";
                }
            }
            else
            {
                this.selectingListBox.ItemsSource = null;
            }
        }

        /// <summary>
        /// Moves the Tag "1" cursor to the hovered container and clears the mark on all others.
        /// </summary>
        private void selectingListItemBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            foreach (var item in this.selectingListBox.Items)
            {
                if (this.selectingListBox.ItemContainerGenerator.ContainerFromItem(item) is ListBoxItem lbi)
                {
                    if (lbi.IsMouseOver)
                    {
                        lbi.Tag = "1";
                    }
                    else
                    {
                        lbi.Tag = null;
                    }
                }
            }
        }

        private void selectingListBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Up/Down move the Tag "1" cursor and are ignored past either end; Return selects the
            // marked index and so runs SelectionChanged.
            int preSelectIndex = this.GetCurrentReadySelectIndex();
            if (e.Key == Key.Down)
            {
                preSelectIndex = preSelectIndex + 1;
                this.SetCurrentReadySelectIndex(preSelectIndex);
                return;
            }
            if (e.Key == Key.Up)
            {
                preSelectIndex = preSelectIndex - 1;
                this.SetCurrentReadySelectIndex(preSelectIndex);
                return;
            }
            if (e.Key == Key.Return)
            {
                this.selectingListBox.SelectedIndex = preSelectIndex;
            }
        }

        /// <summary>
        /// Returns the first tagged index, or 0 when none is tagged.
        /// </summary>
        private int GetCurrentReadySelectIndex()
        {
            for (int i = 0; i < this.selectingListBox.Items.Count; i++)
            {
                if (this.selectingListBox.ItemContainerGenerator.ContainerFromIndex(i) is ListBoxItem lbi && (string)lbi.Tag == "1")
                {
                    return i;
                }
            }
            return 0;
        }

        private void SetCurrentReadySelectIndex(int index)
        {
            // Out-of-range indexes return before any existing mark is cleared.
            if (index < 0 || index > this.selectingListBox.Items.Count - 1)
            {
                return;
            }

            for (int i = 0; i < this.selectingListBox.Items.Count; i++)
            {
                if (this.selectingListBox.ItemContainerGenerator.ContainerFromIndex(i) is ListBoxItem lbi && (string)lbi.Tag == "1")
                {
                    lbi.Tag = null;
                }
            }

            var selectedListBoxItem = this.selectingListBox.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
            if (selectedListBoxItem != null)
            {
                selectedListBoxItem.Tag = "1";
            }
        }

        /// <summary>
        /// Pushes the box's Text to its bound source if it has a Text binding.
        /// </summary>
        private void InputTextUpdateSrc(TextBox textBox)
        {
            BindingExpression be = null;
            be = textBox.GetBindingExpression(TextBox.TextProperty);
            if (be != null)
            {
                be.UpdateSource();
            }
        }

        private void tdInputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            this.PopTDSelectingList();
        }

        private void tdInputTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Keeps the list while the pointer is over it, so a click on an item can still select
            // it.
            if (!this.selectingListBox.IsMouseOver)
            {
                this.selectingListBox.ItemsSource = null;
            }
        }

        private void tdInputTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.PopTDSelectingList();
        }

        // 是否有重复的诊断名称
        // 重复返回True,否则返回False
        bool IsTDListContain(string strName)
        {
            // Names are compared with string.Equals, so matching is exact and case-sensitive; ids
            // are not compared.
            bool bResult = false;

            foreach (var item in PatientInfoDmn.Instance.TentativeDiagnosisList)
            {
                if (string.Equals(item.DiagnosisName, strName))
                {
                    bResult = true;
                    break;
                }
            }
            return bResult;
        }

        // 精神科诊断设定
        // 如果诊断包含精神科，检查以下几个内容
        // 检查1 ： 当前医师的执业范围必须包含精神科，否则提示 ‘所选诊断为精神科疾病，超出执业范围’
        // 检查2 ： 对于普通患者咨询，不能选择精神科疾病作为诊断，如发生，则提示 ‘普通患者咨询，不能为其诊断精神类疾病’
        private string CheckMentalDiagnosis(string initId)
        {
            // Any exception, such as a DiagnosisID that Convert.ToInt64 cannot parse, returns an
            // empty string, which callers treat as passing. A null mentalInfo or initDiagId also
            // passes.
            try
            {
                // 诊断如果是精神科范围，判断当前执业医师的执业范围是否包含精神科
                MentalInfo mental = systemDmn.Instance.mentalInfo;
                if (mental != null && mental.initDiagId?.Contains(Convert.ToInt64(initId)) == true)
                {
                    // Practice scope is checked before consult type, so a doctor without
                    // mental-health scope gets the first message even for a mental-health consult.
                    if(DoctorDmn.Instance.IsMental() == false)
                    {
                        return "所选诊断为精神科疾病，超出执业范围";
                    }

                    if (BusinessDmn.Instance.IsMentalConsult() == false)
                    {
                        return "普通患者咨询，不能为其诊断精神类疾病";
                    }
                }
                return "";
            }
            catch
            {
                return "";
            }
        }

        // 添加到诊断信息集合
        // 添加成功返回 True, 否则（重复、精神科检查未通过或超过限制个数）返回False
        bool AddToTentativeDiagnosisList(TentativeDiagnosis d)
        {
            // Checks run in order: duplicate name, mental-health rules, then count. Each failure
            // sends its own notice ("ShowNotice" or "ShowNewManuualCloseNotice") and stops the
            // add.
            if (d == null) return false;

            if (IsTDListContain(d.DiagnosisName))
            {
                Messenger.Default.Send("诊断信息已存在", "ShowNotice");
                return false;
            }

            // 精神科诊断设定
            string resultText = CheckMentalDiagnosis(d.DiagnosisID);
            if (!string.IsNullOrEmpty(resultText))
            {
                Messenger.Default.Send(resultText, "ShowNewManuualCloseNotice");
                return false;
            }

            // This path adds only while fewer than three are held: with two entries a third is
            // accepted, and with three the limit notice is sent.
            if (PatientInfoDmn.Instance.TentativeDiagnosisList.Count < 3)
            {
                // The request is started before AddList runs; its callback runs whenever
                // AsyncExecute delivers the response.
                TryCallWebGetCoDrugs(d);

                PatientInfoDmn.Instance.AddList(d);
                return true;
            }
            else
            {
                Messenger.Default.Send("最多只能选择三种诊断信息", "ShowNotice");
                return false;
            }
        }

        // 调用二线库药品切换功能
        void TryCallWebGetCoDrugs(TentativeDiagnosis d)
        {
            // A request is sent only when StoreDmn.Instance.ID is at least 0, IsDtpBusiness is
            // false and IsMInsuranceBusiness is false.
            if (StoreDmn.Instance.ID >= 0    // 加盟药店
                && !BusinessDmn.Instance.IsDtpBusiness()
                && !BusinessDmn.Instance.IsMInsuranceBusiness)  // 门特干预不走二线切换
            {
                SimpleRequest reqCoDrugs = new SimpleRequest();
                long?         storeId    = StoreDmn.Instance.ID;
                reqCoDrugs.paras.Add("storeId", storeId);
                // DiagnosisID is parsed to long here, outside the callback's try, so a non-numeric
                // id throws out of this method and out of AddToTentativeDiagnosisList before
                // AddList runs.
                reqCoDrugs.paras.Add("initId", Convert.ToInt64(d.DiagnosisID));
                RALTEVEX.Busi.Manager.BusinessWrapper.AsyncExecute(
                    "WebGetCoDrugs",
                    reqCoDrugs,
                    (rsp, result, error) =>
                {
                    try
                    {
                        // On success, response.data is expected to be a List<DBDrugInfo>; any
                        // other type, or an empty list, sends nothing.
                        SimpleRespone response = rsp as SimpleRespone;
                        if (result)
                        {
                            List<DBDrugInfo> drugs = response.data as List<DBDrugInfo>;
                            if (drugs != null && drugs.Count > 0)
                            {
                                List<DrugItem> coDrugs = new List<DrugItem>();
                                foreach (DBDrugInfo item in drugs)
                                {
                                    // Each drug is mapped with quantity 1. The list then goes
                                    // through
                                    // ShanDongMedicalInsuranceHelper.CheckSDMIDrugAndRemove before
                                    // it is broadcast.
                                    DrugItem drug = new DrugItem();
                                    drug.Number = 1;
                                    MapHelper.MapDBDrugInfoToDrugItem(item, drug);
                                    coDrugs.Add(drug);
                                }
                                ShanDongMedicalInsuranceHelper.CheckSDMIDrugAndRemove(coDrugs);
                                Messenger.Default.Send(coDrugs, "CooperateDrugsAdd");
                            }
                        }
                        else
                        {
                            // On failure, the error's message is shown if present, otherwise a
                            // fixed text, through "ShowSysMessage".
                            if (error != null && error.Message != null)
                            {
                                Messenger.Default.Send(error.Message, "ShowSysMessage");
                            }
                            else
                            {
                                Messenger.Default.Send("获取药品失败", "ShowSysMessage");
                            }
                        }
                    }
                    catch (Exception ex) { PelveNo.Instance.WriteLog("TentativeDiagnosisControl TryCallWebGetCoDrugs ", ex); }
                });
            }
        }


        private void deleteBtn_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext, read through e.Source, is the row's TentativeDiagnosis;
            // any other DataContext is ignored.
            if (((FrameworkElement)e.Source).DataContext is TentativeDiagnosis d)
            {
                PatientInfoDmn.Instance.RemoveList(d);

                this.InputTextUpdateSrc(tdInputTextBox);
            }
        }

        private void addBtn_Click(object sender, RoutedEventArgs e)
        {
            // Opens TDTableWindow modally, then reads the pick from the shared
            // TDTableWindowViewMode.Instance; a valid pick goes through the same checks as a list
            // selection.
            var parentWindow = Window.GetWindow(this);
            TDTableWindow tableDlg = new TDTableWindow();
            tableDlg.ShowDialog();
            if (TDTableWindowViewMode.Instance.SelectedSickness != null && !string.IsNullOrEmpty(TDTableWindowViewMode.Instance.SelectedSickness.name))
            {
                var tD = new TentativeDiagnosis();
                tD.DiagnosisName = TDTableWindowViewMode.Instance.SelectedSickness.name;
                tD.DiagnosisID = TDTableWindowViewMode.Instance.SelectedSickness.id;
                tD.sex = TDTableWindowViewMode.Instance.SelectedSickness.sex;

                AddToTentativeDiagnosisList(tD);

                this.InputTextUpdateSrc(tdInputTextBox);
            }
        }

        private void tdRemarkBtn_Click(object sender, RoutedEventArgs e)
        {
            // Resetting to null first makes the popup's bindings refresh even when the same
            // diagnosis is opened twice, since assigning an unchanged DataContext raises no
            // change.
            remarkPopup.DataContext = null;
            remarkPopup.DataContext = ((FrameworkElement)e.Source).DataContext;

            // Pushes the remark box's current text to its bound source before the popup shows.
            InputTextUpdateSrc(inputTdRemarkText);

            remarkPopup.IsOpen = true;
        }

        private void btnSaveRemark_Click(object sender, RoutedEventArgs e)
        {
            // The save button inherits the popup's DataContext, which is the diagnosis set in
            // tdRemarkBtn_Click. The trimmed text is written straight to it, and the popup closes
            // either way.
            if (((FrameworkElement)e.Source).DataContext is TentativeDiagnosis d)
            {
                d.DiagnosisRemart = inputTdRemarkText.Text.Trim();
            }
            remarkPopup.IsOpen = false;
        }

        private void btnCancelRemark_Click(object sender, RoutedEventArgs e)
        {
            remarkPopup.IsOpen = false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Makes the popup grid 5 units wider than tdGrid and its border as wide as tdGrid; for
            // example, tdGrid at 300 gives 305 and 300. This runs once on load, so later resizes
            // of tdGrid are not followed.
            this.FTPopupGrid.Width = this.tdGrid.ActualWidth + 5;
            this.FTPopupBorder.Width = this.FTPopupGrid.Width - 5;
        }

    }
}
