/*
 * Shows one diagnosis as a row with its name, a remark, delete and remark buttons, a pending
 * checkbox and a quick-prescription button. When it is built with a store id and IsDtpBusiness
 * reports false, it requests the related drugs for the diagnosis id. ShowCoDrugs takes the result
 * and passes it on through ItemDrugSelectedAction. ShowPresTemplates stores the templates and
 * shows the quick-prescription button. While the static counter i is 0, it also forwards the
 * templates and asks for first-keyword drugs for each one, and ShowFirstKeyWordDrugs passes those
 * on the same way. The counter is shared by every instance: it rises on each non-empty template
 * display and falls when an item holding templates is deleted.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.Sympton
{
    /// <summary>
    /// SymptonItem.xaml 的交互逻辑
    /// </summary>
    public partial class SymptonItem : UserControl
    {
        /// <summary>
        /// ItemEditEvent and ItemDeleteEvent are raised with this control as sender and null
        /// arguments.
        /// </summary>
        public event EventHandler ItemEditEvent;

        public event EventHandler ItemDeleteEvent;

        public event EventHandler SymptonItemRemarkAddedEvent;

        public Action<List<DBDrugInfo>> DrugSelectedEvent;

        /// <summary>
        /// Both web result handlers call this with an empty string as the first argument.
        /// </summary>
        public Action<string,List<DBDrugInfo>> ItemDrugSelectedAction;

        public Action<List<PresTemplateVo>> PresTemplateVoAction;

        /// <summary>
        /// Null means no store. The row then collapses FastPres when it loads and makes no
        /// related-drug request.
        /// </summary>
        private long? storeId;

        /// <summary>
        /// Static, so every SymptonItem shares it. Only an item that sees 0 forwards its templates
        /// and sends the per-template requests.
        /// </summary>
        public static int i = 0;

        Diagnosis diag;

        public Diagnosis Diag
        {
            get { return diag; }
            set { diag = value; }
        }

        List<PresTemplateVo> preses;

        List<Diagnosis> diags;

        public void ShowPresTemplates(List<PresTemplateVo> preses)
        {
            // A null or empty list returns early without storing anything or touching the counter.
            if (preses == null || preses.Count == 0)
            {
                return;
            }
            this.preses = preses;
            // Narrows the content to one column to make room for FastPres. Loaded does the reverse
            // when there is no store.
            spContent.SetValue(Grid.ColumnSpanProperty, 1);
            FastPres.Visibility = System.Windows.Visibility.Visible;
            // The first item with templates sees 0, forwards them and raises the counter to 1.
            // Later items see 1, only show the button, and raise it further.
            if (i == 0)
            {
                if (PresTemplateVoAction != null)
                {
                    PresTemplateVoAction(preses);
                }
                foreach (var item in preses)
                {
                    ListBoxItem li = new ListBoxItem();
                    li.Tag = item.Clone() as PresTemplateVo;
                    li.Content = item.templateName;
                    // One request per template, keyed by its drugName. A null storeId formats as
                    // an empty string.
                    BusinessModule.Business.GetInstance().WebGetFirstKeywordDrugs(storeId.ToString(), item.drugName, this, null);
                }
            }
            i++;
        }

        public SymptonItem(Diagnosis diag,long? storeId = null)
        {
            this.InitializeComponent();

            // storeId must be set before any load, because Loaded reads it to decide whether
            // FastPres is shown.
            this.diag = diag;
            this.storeId = storeId;
            if (storeId.HasValue && !RALTEVEX.Domain.BusinessDmn.Instance.IsDtpBusiness())
            {  //只有在有门店的情况下，才会去进行查询涉及的药品
                BusinessModule.Business.GetInstance().WebGetCoDrugs(storeId.Value, Convert.ToInt64(diag.id), this);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Same label logic as RefreshInfo. A non-empty remark gets the "注：" prefix, and an
            // empty one blanks the label.
            lbSympton.Content = diag.name;
            if (!string.IsNullOrEmpty(diag.remark))
            {
                lbRemark.Content = "注：" + diag.remark;
            }
            else
            {
                lbRemark.Content = "";
            }
            if (!storeId.HasValue)//只是为了让没有门店的适用
            {
                spContent.SetValue(Grid.ColumnSpanProperty, 2);
                FastPres.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 删除症候点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeleteThis_Click(object sender, RoutedEventArgs e)
        {
            if (ItemDeleteEvent != null)
            {
                ItemDeleteEvent(this, null);
            }
            // preses is only stored when non-empty, so this decrement matches the increment in
            // ShowPresTemplates.
            if (preses != null && preses.Count != 0)
            {
                i--;
            }
        }


        /// <summary>
        /// 添加备注
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddRemark_Click(object sender, RoutedEventArgs e)
        {
            if (null != ItemEditEvent)
            {
                ItemEditEvent(this, null);
            }
        }

        public void RefreshInfo()
        {
            // Runs the update synchronously on the UI thread, so it can be called from other
            // threads. Errors inside are caught there.
            this.Dispatcher.Invoke(new Action(() => 
            {
                try
                {
                    lbSympton.Content = diag.name;
                    if (!string.IsNullOrEmpty(diag.remark))
                    {
                        lbRemark.Content = "注：" + diag.remark;
                    }
                    else
                    {
                        lbRemark.Content = "";
                    }
                }
                catch (Exception)
                {
                }
            }));
           
        }

        private void WaitDiag_Click(object sender, RoutedEventArgs e)
        {
            if (WaitDiag.IsChecked == true)
            {
                // Checking sets the remark to "待诊" only when the remark is empty. Otherwise the
                // box is unchecked at once and the existing remark is kept.
                if (string.IsNullOrEmpty(diag.remark))
                {
                    diag.remark = "待诊";
                    if (SymptonItemRemarkAddedEvent != null)
                    {
                        SymptonItemRemarkAddedEvent(this, null);
                    }
                }
                else
                {
                    WaitDiag.IsChecked = false;
                }
            }
            else
            {
                // Unchecking clears the remark only if it is exactly "待诊", so a remark typed by
                // hand survives. The event fires only when the remark has changed.
                if (diag.remark == "待诊")
                {
                    diag.remark = "";
                    if (SymptonItemRemarkAddedEvent != null)
                    {
                        SymptonItemRemarkAddedEvent(this, null);
                    }
                }
            }
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-clicking and FastPres both pass the stored templates, which are null if none
            // were ever shown.
            PresTemplateVoAction?.Invoke(preses);
        }

        private void FastPres_Click(object sender, RoutedEventArgs e)
        {
            PresTemplateVoAction?.Invoke(preses);
        }

        public List<Diagnosis> Diags { get => diags; set => diags = value; }

        /// <summary>
        /// On success a non-null drug is wrapped in a one-element list, and a null drug is ignored.
        /// On failure the error message is shown with 1.5 as the second argument, and a null error
        /// gives a null message.
        /// </summary>
        public void ShowFirstKeyWordDrugs(bool result, Exception error, DBDrugInfo drugs)
        {
            try
            {
                if (result)
                {
                    if (drugs != null)
                    {
                        ItemDrugSelectedAction?.Invoke("", new List<DBDrugInfo>() { drugs });
                    }
                }
                else
                {
                    Controler.GetInstance().ShowError(error?.Message, 1.5);
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Same pattern as ShowFirstKeyWordDrugs, except that the list is forwarded as it is.
        /// </summary>
        public void ShowCoDrugs(bool result, Exception error, List<DBDrugInfo> drugs)
        {
            try
            {

                if (result)
                {
                    if (drugs != null)
                    {
                        ItemDrugSelectedAction?.Invoke("", drugs);
                    }
                }
                else
                {
                    Controler.GetInstance().ShowError(error?.Message, 1.5);
                }
            }
            catch (System.Exception ex)
            {
            }
        }
    }
}
