/*
 * Shows one chosen drug partner by name, with its functions as the tooltip; the delete button
 * raises ItemDeletedAction with this item so its owner can remove it.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WorkStation.UI.DrugPartner
{
    /// <summary>
    /// DrugPartnerSelectedItem.xaml 的交互逻辑
    /// 已选的药品搭档，点击删除时通知SelectPartners
    /// </summary>
    public partial class DrugPartnerSelectedItem : UserControl
    {
        public event Action<DrugPartnerSelectedItem> ItemDeletedAction;

        /// <summary>
        /// Kept so the owner can tell which partner this item shows.
        /// </summary>
        public RALTEVEX.Domain.WebService.DrugPartner partner;

        public DrugPartnerSelectedItem(RALTEVEX.Domain.WebService.DrugPartner partner)
        {
            InitializeComponent();
            this.partner = partner;
            // partner is read directly, so it must not be null.
            PartnerName.Text = partner.name;
            PartnerName.ToolTip = partner.functions;
        }

        private void BtnDelete_Click(object sender, RoutedEventArgs e)
        {
            ItemDeletedAction?.Invoke(this);
        }
    }
}
