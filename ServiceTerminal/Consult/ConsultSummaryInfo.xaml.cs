/*
 * Fills a summary panel with income and prescription counts from one service result, or reports
 * the error when the request failed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.Consult
{
    /// <summary>
    /// ConsultSummaryInfo.xaml 的交互逻辑
    /// </summary>
    public partial class ConsultSummaryInfo : UserControl
    {
        public ConsultSummaryInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When result is true, info must be non-null, because every label reads from it. When
        /// result is false, error's message is shown instead and info is not touched.
        /// </summary>
        public void ShowSummaryInfo(bool result,Exception error,IncomeSumaryInfo info)
        {
            if(result)
            {
                // Shows income net of deductions in the current culture's currency format with two
                // decimals, e.g. totalIncome 100 and deductMoney 15 give 85.00.
                lbIncome.Content = string.Format("{0:C2}", info.totalIncome - info.deductMoney);
                // Valid count is total prescriptions minus invalid ones, e.g. 40 and 3 give 37.
                lbValidCount.Content = (info.presCount - info.invalidPresCount).ToString();
                lbPresCount.Content = info.presCount;
                lbDeductCount.Content = info.deductCount;
                lbDeductAmount.Content = string.Format("{0:C2}", info.deductMoney);
                lbUnvalidCount.Content = info.invalidPresCount;
            }
            else
            {
                Controler.GetInstance().ShowError(error.Message, 1.5);
            }

        }
    }
}
