/*
 * Fills a floating window with one label per diagnosis name and sizes the window to fit the list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using RALTEVEX.Domain.WebService;

namespace WorkStation.UI.Sympton
{
    /// <summary>
    /// SymptonFloatWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SymptonFloatWindow : Window
    {
        public SymptonFloatWindow()
        {
            InitializeComponent();
        }

        public void ShowItems(List<Diagnosis> diags)
        {
            // A null or empty list returns early, so labels from an earlier call stay shown and
            // the height is unchanged.
            if (diags == null || diags.Count == 0)
            {
                return;
            }

            this.ListArea.Children.Clear();
            foreach (Diagnosis diag in diags)
            {
                Label label = new Label();
                label.Padding = new Thickness(1);
                label.Height = 20;
                label.Width = ListArea.ActualWidth;
                label.Content = diag.name;
                this.ListArea.Children.Add(label);
            }

            // Each row is 20 high plus 20 extra, so three diagnoses give a height of 80.
            this.Height = (diags.Count) * 20 + 20;
        }
    }
}
