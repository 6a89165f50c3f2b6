/*
 * Runs the quick prescription window in three columns. FirstList lists the diagnosis's
 * prescription templates, SecList shows a PresTemplate section for each drug name of the chosen
 * template, and SelectDrugList holds the drugs picked so far. SetInitId resets and refills the
 * window only when initId or storeId differs, using either the given templates or a Business
 * request. Section drug lists are fetched when a section opens and cached by name in
 * templateDrugsMap, while ShowFirstKeywordDrugs adds single looked-up drugs straight to the
 * selection. OK hands the remark text and the selected drugs to DrugSelectedEvent and hides the
 * window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace WorkStation.UI.Sympton
{
    /// <summary>
    /// QuickPres.xaml 的交互逻辑
    /// </summary>

    /// <summary>
    /// 快速处方页面
    /// </summary>
    public partial class QuickPres : Window
    {
        /// <summary>
        /// Receives the remark box text and the selected drugs, in display order, when OK is
        /// pressed.
        /// </summary>
        public Action<string,List<RALTEVEX.Domain.WebService.DBDrugInfo>> DrugSelectedEvent;

        //存储的是处方模板的所有信息
        List<RALTEVEX.Domain.WebService.PresTemplateVo> preses = null;

        //传入的initId
        long initId = 0;

        //传入的storeId
        long storeId = 0;

        //第一列的每个元素都对应一个诊断的处方模板名称，这里使用字典存储每个诊断模板名称对应的具体模板内容
        Dictionary<string, List<RALTEVEX.Domain.WebService.KeywordDrug>> templateDrugsMap = new Dictionary<string, List<RALTEVEX.Domain.WebService.KeywordDrug>>();
        
        //病历备注
        string remarks = "";

        public QuickPres()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Clears the ids as well, so the next SetInitId call rebuilds even for the same diagnosis
        /// and store.
        /// </summary>
        public void Reset()
        {
            initId = 0;
            storeId = 0;
            preses = null;
            remarks = "";
            tbRemark.Text = "";
            FirstList.Items.Clear();
            templateDrugsMap?.Clear();
            SecList.Children.Clear();
            SelectDrugList.Children.Clear();
        }

        /// <summary>
        /// 设置出现快速处方窗口的时候，就会进来，初始化诊断id，诊断具体某种快速处方
        /// </summary>
        /// <param name="initId"></param>
        /// <param name="preses">根据initId获取到的处方信息 </param>
        public void SetInitId(long initId,long storeId, List<RALTEVEX.Domain.WebService.PresTemplateVo> preses)
        {
            // A call with the same initId and storeId keeps the current lists, selections and
            // remark untouched.
            if (this.initId != initId || this.storeId != storeId)
            {
                Reset();
                this.initId = initId;
                this.storeId = storeId;
                this.preses = preses;
                if (preses == null)
                {
                    // With no templates given, they are requested through Business with this
                    // window passed along; nothing is shown here.
                    BusinessModule.Business.GetInstance().WebGetPresTemplates(this.initId, this, null);
                }
                else
                {
                    //这是已经有了处方数据，直接显示出来
                    ShowPresTemplates(preses);
                }
            }
        }

        /// <summary>
        /// 显示处方模板数据
        /// 在设置initId即整个快捷处方的时候
        /// </summary>
        /// <param name="preses">处方一共有多少个处方模板</param>
        public void ShowPresTemplates(List < RALTEVEX.Domain.WebService.PresTemplateVo> preses)
        {
            try
            {
                if (preses == null || preses.Count == 0)
                {
                    WorkStation.Controler.GetInstance().ShowNotice("该诊断没有快速处方模板,请联系管理员添加", 3);
                    return;
                }
                foreach(RALTEVEX.Domain.WebService.PresTemplateVo templateVo in preses)
                {
                    //第一列的List添加项目
                    ListBoxItem item = new ListBoxItem();
                    item.Tag = templateVo.Clone() as RALTEVEX.Domain.WebService.PresTemplateVo;
                    item.Content = templateVo.templateName;
                    FirstList.Items.Add(item);

                    //在第一列的List中，获取到第一个列表项目，并且让第一列List的项目被选中，
                    if (FirstList.Items.Count == 1)
                    {
                        // Selecting the first row raises FirstList_SelectionChanged, which fills
                        // SecList for that template.
                        item.IsSelected = true;
                    }

                    //这里调用中间件的服务，获取处方模板名称类似的处方内容，并将其显示到第二列的输出面板中
                    //FirstList中，每个元素都对应一个处方模板名称，具体PresTemplateVo元素中的多个处方drug，输出到SecList第二列中
                    BusinessModule.Business.GetInstance().WebGetFirstKeywordDrugs(storeId.ToString(), templateVo.drugName, this, null);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Adds a looked-up drug to the selection through OnDrugSelected. A successful null result
        /// is ignored, and a failure shows the error message for 1.5 seconds.
        /// </summary>
        public void ShowFirstKeywordDrugs(bool result,Exception error,RALTEVEX.Domain.WebService.DBDrugInfo drug)
        {
            try
            {
                if (result)
                {
                    if (drug != null)
                    {
                        OnDrugSelected(drug);
                    }
                }
                else
                {
                    WorkStation.Controler.GetInstance().ShowError(error?.Message, 1.5);
                }
            }
            catch { }
        }

        /// <summary>
        /// Routes a reply back to the section that asked, since userdata carries the PresTemplate
        /// passed by OnPresTemplateExpand. Only successful results are cached, so after a failure
        /// the next expansion requests the list again.
        /// </summary>
        public void ShowKeywordDrugs(bool result, Exception error, object userdata, List<RALTEVEX.Domain.WebService.KeywordDrug> drugs)
        {
            if (userdata != null && userdata is PresTemplate)
            {
                PresTemplate template = userdata as PresTemplate;

                if (result)
                {
                    // The indexer overwrites an entry already present; this can happen when
                    // two requests for the same name both return.
                    templateDrugsMap[template.templateName] = drugs;
                }

                template.SetDrugs(result, error, drugs);
            }
        }

        public void OnPresTemplateExpand(PresTemplate template)
        {
            // A cached name is answered at once as a success, without a request.
            if (templateDrugsMap.Keys.Contains(template.templateName))
            {
                template.SetDrugs(true, null, templateDrugsMap[template.templateName]);
                return;
            }

            // The section itself travels as userdata so that ShowKeywordDrugs can find it.
            BusinessModule.Business.GetInstance().WebGetKeywordDrugs(storeId.ToString(), new List<string>() { template.templateName }, this, template);
        }

        /// <summary>
        /// Adds a drug to SelectDrugList unless a row already there matches on a nonzero
        /// chainSellId or a nonzero storeSellId. For example, an existing drug with chainSellId 5
        /// blocks a new one with chainSellId 5, while two drugs whose ids are all 0 never match, so
        /// both are added.
        /// </summary>
        private void OnDrugSelected(RALTEVEX.Domain.WebService.DBDrugInfo drug)
        {
            try
            {
                bool found = false;
                foreach (var item in SelectDrugList.Children)
                {
                    if (item is SymptonDrugItem)
                    {
                        SymptonDrugItem temp = item as SymptonDrugItem;

                        if((temp.drug.chainSellId != 0 && temp.drug.chainSellId == drug.chainSellId) || (temp.drug.storeSellId != 0 && temp.drug.storeSellId==drug.storeSellId))
                        {
                            found = true;
                            break;
                        }
                    }
                }

                if (!found)
                {
                    // Mode 1 rows carry a delete handler that removes them through OnDrugDeleted.
                    SymptonDrugItem item = new SymptonDrugItem(drug, 1);
                    item.Margin = new Thickness(0, 0, 0, 0);
                    item.itemDeletedAction += OnDrugDeleted;
                    SelectDrugList.Children.Add(item);
                }
                
            }
            catch
            {

            }
        }

        /// <summary>
        /// 当用户点击已经被选中处方框中的列表控件x字，进入这个函数，重新载入已经被选中的处方申列表内容
        /// </summary>
        /// <param name="drugItem"></param>
        public void OnDrugDeleted(SymptonDrugItem drugItem)
        {
            // Dispatcher.Invoke runs the removal on the window's UI thread, so this handler may be
            // called from another thread.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    SelectDrugList.Children.Remove(drugItem);
                }
                catch
                {

                }
            });
        }

        /// <summary>
        /// 追加备注变更委托
        ///  
        /// </summary>
        private void OnRemarkChanged()
        {
            // Rebuilds the remark from the selected drugs' presMatters. Null, empty and the
            // literal 无 are skipped, and a remark already contained anywhere in the text is
            // dropped: with AB first, a later A is not added. Remarks x, y, x give x,y.
            List<RALTEVEX.Domain.WebService.DBDrugInfo> drugs = GetSelectDrugs();
            this.remarks = "";
            foreach (RALTEVEX.Domain.WebService.DBDrugInfo info in drugs)
            {
                string remark = info.presMatters;
                if (remark != null && remark.Length > 0 && remark != "无" && !remarks.Contains(remark))
                {
                    if (remarks.Length > 0)
                    {
                        remarks += "," + remark;
                        continue;
                    }
                    remarks += remark;
                }
            }

            // Only the box is cut to the first 50 characters; the remarks field keeps the full
            // joined text.
            if (remarks.Length > 50)
            {
                tbRemark.Text = remarks.Substring(0, 50);
                return;
            }

            tbRemark.Text = remarks;
        }

        /// <summary>
        /// 展示整个模板输出的fun
        /// </summary>
        /// <param name="drugs"></param>
        private void ShowTemplateDrugs(List<RALTEVEX.Domain.WebService.DBDrugInfo> drugs)
        {
            if (drugs == null || drugs.Count==0) return;

            foreach (RALTEVEX.Domain.WebService.DBDrugInfo drug in drugs)
            {
                SymptonDrugItem item = new SymptonDrugItem(drug,0);
                item.Margin = new Thickness(0, 0, 0, 0);
                item.itemSelectedAction += OnDrugSelected;
                item.itemDeletedAction += OnDrugDeleted;
                SecList.Children.Add(item);
            }
        }

        /// <summary>
        /// 显示处方模板第一项清单列表
        ///  用户选择某一项，就执行清空第二列
        ///  然后添加第二列中的内容与第一列相应的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FirstList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Choosing a template replaces every section in SecList with one PresTemplate per drug
            // name; a name equal to the first one gets autoLoad set.
            if(e.AddedItems.Count > 0)
            {
                SecList.Children.Clear();
                //Tag存储的是初诊处方模板名称的
                RALTEVEX.Domain.WebService.PresTemplateVo presTemplateVo = (e.AddedItems[0] as ListBoxItem).Tag as RALTEVEX.Domain.WebService.PresTemplateVo;

                //当用户点击第一列，将该模板名称相关处方显示出来。
                foreach (string str in presTemplateVo.drugName)
                {
                    //drugName对应了具体的多个处方模板名称内容
                    PresTemplate templateControler = new PresTemplate(str, storeId, (str == presTemplateVo.drugName.First())?true:false);                       
                    // Width is copied from the column's current ActualWidth at build time.
                    templateControler.Width = SecList.ActualWidth;
                    // Handlers are attached before the section is added, so its rows pick up
                    // drugSelected when they are built.
                    templateControler.drugSelected += OnDrugSelected;
                    templateControler.itemExpanded += OnPresTemplateExpand;

                    templateControler.remarkChanged += OnRemarkChanged;
                    SecList.Children.Add(templateControler);
                }
            }
        }

        /// <summary>
        /// 鼠标按下
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // DragMove is called only while the left button is down, and any exception it
                    // throws is swallowed.
                    this.DragMove();
                }
            }
            catch (Exception)
            {

            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Hiding keeps all state, so a later SetInitId with the same ids shows it again
            // unchanged.
            Hide();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            DrugSelectedEvent?.Invoke(tbRemark.Text, GetSelectDrugs());

            Hide();
        }


        /// <summary>
        /// 获取已经被选择的药品
        /// </summary>
        /// <returns></returns>
        public List<RALTEVEX.Domain.WebService.DBDrugInfo> GetSelectDrugs()
        {
            // Collects drugs in display order, skipping children that are not SymptonDrugItem or
            // that have no drug.
            List<RALTEVEX.Domain.WebService.DBDrugInfo> drugs = new List<RALTEVEX.Domain.WebService.DBDrugInfo>();

            foreach (var item in SelectDrugList.Children)
            {
                if (item is SymptonDrugItem)
                {
                    SymptonDrugItem temp = item as SymptonDrugItem;
                    if (temp.drug != null)
                    {
                        drugs.Add(temp.drug);
                    }
                }
            }

            return drugs;
        }
    }
}
