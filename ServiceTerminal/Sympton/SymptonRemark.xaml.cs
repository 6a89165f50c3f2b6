/*
 * Edits the remark of one Diagnosis: SetDiag or the Diag property supplies the object, and Save
 * writes the trimmed text back onto that same object and raises SymptonItemRemarkAddedEvent. Both
 * Save and Cancel hide the control by setting its height to 0.
 */
using System.Windows;
using System.Windows.Controls;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using RALTEVEX.Trade.OldWebService;

namespace WorkStation.UI.Sympton
{
    /// <summary>
    /// SymptonRemark.xaml 的交互逻辑
    /// </summary>
    public partial class SymptonRemark : UserControl
    {
        Diagnosis diag;

        public event System.EventHandler SymptonItemRemarkAddedEvent;

        public Diagnosis Diag
        {
            get
            {
                return diag;
            }

            set
            {
                diag = value;
            }
        }

        public SymptonRemark()
        {
            InitializeComponent();
        }

        public void SetDiag(Diagnosis diag)
        {
            this.diag = diag;
            tbRemark.Text = diag?.remark;
            tbDiagName.Text = diag?.name;
        }

        void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.tbRemark.Text = "";
            this.Height = 0;
        }

        void Save_Click(object sender, RoutedEventArgs e)
        {
            string remark = this.tbRemark.Text.Trim();
            // A remark containing '|' or ':' is refused with a notice, and nothing is changed.
            if (remark.IndexOf('|') != -1 || remark.IndexOf(':') != -1)
            {
                Controler.GetInstance().ShowNotice("备注中不能含有\":\"、\"|\"等特殊字符。", 1.5);
                return;
            }
            // A diagnosis must have been set beforehand. Listeners receive null event args and
            // read the new remark from the diagnosis itself.
            this.diag.remark = remark;
            SymptonItemRemarkAddedEvent?.Invoke(this, null);
            this.Height = 0;
            this.tbRemark.Text = "";

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            tbRemark.Text = diag?.remark;
            tbDiagName.Text = diag?.name;
        }
    }
}
