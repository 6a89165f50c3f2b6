/*
 * Shows the recommended drugs in a chat message; ShowDrugs clears the area and adds one
 * INTDrugRecommandItem per drug, so a null list leaves it empty.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using RALTEVEX.Domain.Common;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// INTDrugRecommand.xaml 的交互逻辑
    /// 聊天消息中的药品推荐，每个药品一个INTDrugRecommandItem
    /// </summary>
    public partial class INTDrugRecommand : UserControl
    {
        public INTDrugRecommand()
        {
            InitializeComponent();
        }

        public void ShowDrugs(List<JSSimpleDrugInfo> drugs)
        {
            // Clearing first makes each call replace the drugs rather than append.
            DrugArea.Children.Clear();
            if (drugs == null)
            {
                return;
            }
            foreach (JSSimpleDrugInfo drug in drugs)
            {
                DrugArea.Children.Add(new INTDrugRecommandItem(drug));
            }
        }
    }
}
