/*
 * Searches drug partners by keyword with paging and lets the doctor pick them. Query sends the
 * trimmed keyword, page and page size with the control itself to Business.WebGetDrugPartners, and
 * ShowPartners fills the list and records the total used for paging. Double-clicking adds the
 * selected partner to selectPartners, and the detail button opens the partner's url through
 * Controler.LoadPartnerDtailWindow.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BusinessModule;

namespace WorkStation.UI.DrugPartner
{
    /// <summary>
    /// DrugPartnerList.xaml 的交互逻辑
    /// 按关键字查询药品搭档(WebGetDrugPartners)，双击选为推荐的搭档(selectPartners)，查看详情打开详情页
    /// </summary>
    public partial class DrugPartnerList : UserControl
    {
        /// <summary>
        /// 1-based page number; rows is the page size and total the server's count, which bounds
        /// Next.
        /// </summary>
        private int page = 1;
        private int rows = 20;
        private int total = 0;

        public DrugPartnerList()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            page = 1;
            Query();
        }

        private void Query()
        {
            // The keyword is read on every call, so Prev and Next use whatever text is in the box
            // now, not the text that was last searched.
            Business.GetInstance().WebGetDrugPartners(tbKeyword.Text.Trim(), page, rows, this);
        }

        public void ShowPartners(RALTEVEX.Domain.WebService.DrugPartnerList partners)
        {
            PartnerList.Items.Clear();
            // On a null result the list is empty but total and the page label keep their old
            // values.
            if (partners == null || partners.result == null)
            {
                return;
            }
            total = partners.num;
            foreach (RALTEVEX.Domain.WebService.DrugPartner partner in partners.result)
            {
                PartnerList.Items.Add(partner);
            }
            // Ceiling division: total 20 with rows 20 gives (20 + 19) / 20 = 1 page; total 21
            // gives 2.
            PageInfo.Content = string.Format("{0}/{1}", page, Math.Max(1, (total + rows - 1) / rows));
        }

        private void PartnerList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            RALTEVEX.Domain.WebService.DrugPartner partner = PartnerList.SelectedItem as RALTEVEX.Domain.WebService.DrugPartner;
            if (partner != null)
            {
                selectPartners.AddPartner(partner);
            }
        }

        private void BtnDetail_Click(object sender, RoutedEventArgs e)
        {
            RALTEVEX.Domain.WebService.DrugPartner partner = PartnerList.SelectedItem as RALTEVEX.Domain.WebService.DrugPartner;
            // A partner with no url opens nothing.
            if (partner != null && !string.IsNullOrEmpty(partner.url))
            {
                Controler.GetInstance().LoadPartnerDtailWindow(partner.url);
            }
        }

        private void BtnSearch_Click(object sender, RoutedEventArgs e)
        {
            // A new search always starts from page 1.
            page = 1;
            Query();
        }

        private void BtnPrev_Click(object sender, RoutedEventArgs e)
        {
            if (page > 1)
            {
                page--;
                Query();
            }
        }

        private void BtnNext_Click(object sender, RoutedEventArgs e)
        {
            if (page * rows < total)
            {
                page++;
                Query();
            }
        }
    }
}
