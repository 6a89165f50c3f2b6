/*
 * Keeps the chosen drug partner as an on-screen item in ListArea. It mirrors every addition and
 * removal into the shared Business instance, so the screen list and the business-side selection
 * stay in step. AddPartner creates a DrugPartnerSelectedItem and subscribes OnItemDeleted to that
 * item's delete action. Reset, the clear button and OnItemDeleted undo an addition by removing the
 * partner from both sides. The recommend button only raises SendPartnerAction for whoever assigned
 * it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace WorkStation.UI.DrugPartner
{
    /// <summary>
    /// SelectPartners.xaml 的交互逻辑
    /// </summary>
    public partial class SelectPartners : UserControl
    {
        #region 成员变量

        BusinessModule.Business business = BusinessModule.Business.GetInstance();

        /// <summary>
        /// Each entry's partner has been passed to business.AddDrugPartner, so it must be removed
        /// from business before the entry is dropped from this list.
        /// </summary>
        List<DrugPartnerSelectedItem> selectPartners = new List<DrugPartnerSelectedItem>();

        #endregion

        #region  构造函数==

        public SelectPartners()
        {
            InitializeComponent();
        }

        public void Reset()
        {
            // Partners are removed from business while the list still holds them; clearing the
            // list first would leave them registered with nothing left to remove them.
            foreach (var partner in selectPartners)
            {
                business.RemoveDrugPartner(partner.partner);
            }
            selectPartners.Clear();

            ListArea.Children.Clear();
        }

        #endregion

        #region 内部使用函数==

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                foreach (var partner in selectPartners)
                {
                    business.RemoveDrugPartner(partner.partner);
                }
                selectPartners.Clear();
                ListArea.Children.Clear();
            }
            catch
            {

            }
        }

        private void BtnRecommand_Click(object sender, RoutedEventArgs e)
        {
            if (SendPartnerAction!=null)
            {
                SendPartnerAction();
            }
        }
        public Action SendPartnerAction;
        #endregion

        public void AddPartner(RALTEVEX.Domain.WebService.DrugPartner partner)
        {
            // At most one partner can be held: a second call shows a notice and returns, leaving
            // the current selection unchanged.
            if (selectPartners.Count>0)
            {
                Controler.GetInstance().ShowNotice("只能选择一个药品搭档", 1.5);
                return;
            }
            foreach (var selectpartner in selectPartners)
            {
                if (selectpartner.partner.code == partner.code)
                    return;
            }
            DrugPartnerSelectedItem item = new DrugPartnerSelectedItem(partner);
            // This lets the item's own delete action call OnItemDeleted, which removes it from the
            // list, the panel and business together.
            item.ItemDeletedAction += OnItemDeleted;
            ListArea.Children.Add(item);
            selectPartners.Add(item);

            business.AddDrugPartner(partner);
        }

        public void OnItemDeleted(DrugPartnerSelectedItem item)
        {
            selectPartners.Remove(item);
            ListArea.Children.Remove(item);

            business.RemoveDrugPartner(item.partner);
        }

       
    }
}
