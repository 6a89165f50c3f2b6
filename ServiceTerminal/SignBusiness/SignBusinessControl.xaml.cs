/*
 * One row of the sign-up business list, showing a HistoryBusiness with a check box that the list
 * reads through IsChecked. On first load it requests the business's drugs. These come back through
 * ShowBusinessDrugs and are shown as one joined line.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.SignBusiness
{
    /// <summary>
    /// SignBusinessControl.xaml 的交互逻辑
    /// 签约业务列表中的一条业务，加载时获取业务药品(GetPCBusinessDrugs)
    /// </summary>
    public partial class SignBusinessControl : UserControl
    {
        public HistoryBusiness Business { get; private set; }

        private bool bInit = false;

        public bool IsChecked
        {
            // An indeterminate (null) check state counts as unchecked.
            get { return cbSelect.IsChecked == true; }
        }

        public SignBusinessControl(HistoryBusiness busi)
        {
            InitializeComponent();
            this.Business = busi;
            UserName.Text = string.IsNullOrEmpty(busi.custName) ? busi.userName : busi.custName;
            Symptom.Text = busi.symptom;
            BusiTime.Text = busi.startTime;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (bInit)
            {
                return;
            }
            bInit = true;
            // Fully qualified because inside this class the name Business refers to the property,
            // not the Business class.
            BusinessModule.Business.GetInstance().GetPCBusinessDrugs(Business.busiId, this);
        }

        public void ShowBusinessDrugs(List<BusinessDrug> drugs)
        {
            if (drugs == null)
            {
                return;
            }
            List<string> names = new List<string>();
            foreach (BusinessDrug drug in drugs)
            {
                names.Add(drug.drugName);
            }
            // For example, two drugs A and B show as "A、B". An empty list gives an empty line,
            // while null leaves the text as it was.
            Drugs.Text = string.Join("、", names);
        }
    }
}
