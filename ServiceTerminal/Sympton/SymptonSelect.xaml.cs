/*
 * A WPF window that lets the user pick a diagnosis from a two-level list and confirm it with a
 * remark. On load, it reads the shared diagnosis list and fills the first list with top-level
 * entries. Picking one fills the second list with its children. Picking a child sets selectDiag,
 * which the remark box and the wait-diagnosis checkbox then edit. Confirming raises
 * SymptonSelectedEvent, sets Flag to true and closes the window, so the caller can read Flag after
 * the window closes.
 */
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WorkStation.UI.Sympton
{
    /// <summary>
    /// SymptonSelect.xaml 的交互逻辑
    /// </summary>
    public partial class SymptonSelect : Window
    {
        /// <summary>
        /// Raised only by BtnOk_Click, and only when a diagnosis is selected and its remark passes
        /// validation.
        /// </summary>
        public System.EventHandler<DiagnosisItemSelectArgs> SymptonSelectedEvent;
        /// <summary>
        /// The object stored in the chosen second-list item's Tag; remark edits are written onto
        /// it.
        /// </summary>
        private Diagnosis selectDiag;

        /// <summary>
        /// True only when the window was closed through the add or OK button; the close button sets
        /// it to false.
        /// </summary>
        private bool flag = false;
        public bool Flag
        {
            get { return flag; }
            set { flag = value; }
        }

        private List<Diagnosis> userDiags = new List<Diagnosis>();
        public SymptonSelect()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lists only the direct children of parentDiag: entries whose id is the parent id plus
        /// exactly three characters. For example, with parent "001", "001002" is shown, while
        /// "001002003" is too deep and "002001" has the wrong prefix.
        /// </summary>
        private void ShowSecondList(Diagnosis parentDiag)
        {
            this.SecList.Items.Clear();

            foreach (Diagnosis diagnosis in this.userDiags)
            {
                if (diagnosis.id.Length == (parentDiag.id.Length + 3) && diagnosis.id.Substring(0, parentDiag.id.Length) == parentDiag.id)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.Tag = diagnosis.Clone() as Diagnosis;
                    item.Content = diagnosis.name;
                    this.SecList.Items.Add(item);
                }
            }
        }

        private void FirstList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Diagnosis diag = (e.AddedItems[0] as ListBoxItem).Tag as Diagnosis;
            this.ShowSecondList(diag);
        }

        /// <summary>
        /// Top-level entries are those with ids of at most three characters.
        /// </summary>
        public void ShowDiagnosis()
        {
            foreach (Diagnosis diagnosis in this.userDiags)
            {
                if (diagnosis.id.Length <= 3)
                {
                    ListBoxItem item = new ListBoxItem();
                    item.Tag = diagnosis.Clone() as Diagnosis;
                    item.Content = diagnosis.name;
                    this.FirstList.Items.Add(item);
                    // Selecting the first added item raises FirstList_SelectionChanged, so the
                    // second list is filled as soon as the window opens.
                    if (this.FirstList.Items.Count == 1)
                    {
                        item.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Closes with Flag true whenever the diagnosis text box is not blank, without raising
        /// SymptonSelectedEvent.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            if (this.tbDiag.Text.Trim().Length == 0)
            {
                Controler.GetInstance().ShowNotice("诊断不能为空", 1.5);
                return;
            }
            this.flag = true;
            this.Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.flag = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded from the shared domain instance each time the window loads; ShowDiagnosis
            // relies on this list being set first.
            this.userDiags = RALTEVEX.Domain.systemDmn.Instance.diagnosis;
            ShowDiagnosis();
        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    this.DragMove();
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void SecList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (e.AddedItems.Count > 0)
                {
                    ListBoxItem item = (ListBoxItem)e.AddedItems[0];
                    if (item != null)
                    {
                        // selectDiag is set before the remark box is cleared, so the TextChanged
                        // handler writes the empty remark onto the newly chosen diagnosis.
                        this.selectDiag = item.Tag as Diagnosis;
                        this.tbDiag.Text = this.selectDiag.name;
                        this.tbRemark.Text = "";
                        this.WaitDiag.IsChecked = false;                    
                    }
                }
            }
            catch { }
        }

        private void SecList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A double-click confirms the currently selected child as if OK had been pressed.
                this.selectDiag = (this.SecList.SelectedItems[0] as ListBoxItem).Tag as Diagnosis;
                this.BtnOk_Click(null, null);
            }
            catch { }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.selectDiag==null)
                {
                    Controler.GetInstance().ShowNotice("诊断不能为空", 1.5);
                    return;
                }

                string remark = this.tbRemark.Text.Trim();

                // Remarks containing '|' or ':' are rejected before the event is raised.
                if (remark.IndexOf('|') != -1 || remark.IndexOf(':') != -1)
                {
                    Controler.GetInstance().ShowNotice("备注中不能含有\":\"、\"|\"等特殊字符。", 1.5);
                    return;
                }

                if (this.SymptonSelectedEvent != null)
                {
                    DiagnosisItemSelectArgs args = new DiagnosisItemSelectArgs();
                    args.diag = selectDiag;
                    this.SymptonSelectedEvent(this, args);
                }
                // Flag is set after subscribers have handled the event.
                this.flag = true;
                this.Close();
            }
            catch { }
        }

        private void tbRemark_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps the selected diagnosis's remark in step with the trimmed text as the user
            // types; nothing is stored when no diagnosis is selected.
            if(this.selectDiag!=null)
            this.selectDiag.remark = this.tbRemark.Text.Trim();
        }

        //勾选常规诊断的待诊选项 自动在备注框输入 "待诊"    
        private void WaitDiag_Click(object sender, RoutedEventArgs e)
        {
            if(this.WaitDiag.IsChecked.Value)
            {
                // The wait text is filled in only when the remark is blank; otherwise the box is
                // unchecked again so a typed remark is never overwritten.
                if(string.IsNullOrEmpty(this.tbRemark.Text.Trim()))
                {
                    this.tbRemark.Text = "待诊";
                }
                else
                {
                    this.WaitDiag.IsChecked = false;
                }                
            }
            else
            {
                // Unchecking clears the remark only if it still holds exactly the wait text.
                if(this.tbRemark.Text.Trim()== "待诊")
                {
                    this.tbRemark.Text = "";
                }
            }
        }
    }
}
