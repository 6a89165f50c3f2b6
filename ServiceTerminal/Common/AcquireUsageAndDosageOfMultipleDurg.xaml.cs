/*
 * A thin view over its view model. The host supplies GetDrugInfoFromHtml, which the Get button
 * invokes and which calls GetDrugInfos with drugs read from the page. GetDrugInfos stores those
 * parameters on the view model and starts GetDrugs. OnGetUsageSuccess and PromptMessage forward
 * straight to the view model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RALTEVEX.Trade.OldWebService;
using WorkStation.ViewModel;

namespace WorkStation.UI.Common
{
    /// <summary>
    /// AcquireUsageAndDosageOfMultipleDurg.xaml 的交互逻辑
    /// 处方审核面板中获取网页多个药品的用法用量(AcquireUsageAndDosageOfMultipleDurgViewModel)
    /// </summary>
    public partial class AcquireUsageAndDosageOfMultipleDurg : UserControl
    {
        private AcquireUsageAndDosageOfMultipleDurgViewModel viewModel = new AcquireUsageAndDosageOfMultipleDurgViewModel();

        /// <summary>
        /// 点击获取时由宿主从网页读取药品并调用GetDrugInfos
        /// </summary>
        public Action GetDrugInfoFromHtml;

        /// <summary>
        /// 获取用法用量成功回调
        /// </summary>
        public Action<List<DrugUsageElemData>> OnGetUsageSuccess
        {
            // The callback is stored on the view model, not on this control.
            get { return viewModel.OnGetUsageSuccess; }
            set { viewModel.OnGetUsageSuccess = value; }
        }

        public string PromptMessage
        {
            get { return viewModel.PromptString; }
            set { viewModel.PromptString = value; }
        }

        public AcquireUsageAndDosageOfMultipleDurg()
        {
            InitializeComponent();
            // The XAML bindings read drugs and the prompt from this view model.
            DataContext = viewModel;
        }

        public void Clear()
        {
            // DrugParams is left as it was; only the shown drugs and the prompt are reset.
            viewModel.Drugs = null;
            viewModel.PromptString = "";
        }

        public void GetDrugInfos(List<DrugUsageElemParam> drugParams)
        {
            viewModel.DrugParams = drugParams;
            viewModel.GetDrugs();
        }

        private void BtnGet_Click(object sender, RoutedEventArgs e)
        {
            // Without a host handler, the button does nothing.
            GetDrugInfoFromHtml?.Invoke();
        }
    }
}
