/*
 * Lists the .txt logs in the RegulatorLog folder under the application base directory whose names
 * are eight-character numbers, largest number first, and opens the chosen one. The
 * IsVisibleChanged handler calls Window_Loaded so the list is rebuilt each time the window is
 * shown. A double click or the select button hides the window and passes the full path to
 * Process.Start. Closing is turned into hiding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WorkStation.UI.About
{

    /// <summary>
    /// LogSelectWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LogSelectWindow : Window
    {
        public LogSelectWindow()
        {
            InitializeComponent();
            IsVisibleChanged += (s, args) =>
            {
                // NewValue is true only when the window becomes visible, so hiding it does not
                // rebuild the list.
                if ((bool)args.NewValue)
                {
                    Window_Loaded(s, new RoutedEventArgs());
                }
            };
        }

        private bool IsNumberic(string value)
        {
            try
            {
                if (value == null || value.Length == 0)
                    return false;
                Convert.ToDouble(value);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when the folder is missing or any step throws, and an empty list when
        /// nothing matches.
        /// </summary>
        private List<string> GetFiles(string dir, string ext = "")
        {
            try
            {
                List<string> result = new List<string>();
                if (!Directory.Exists(dir))
                {
                    return null;
                }
                foreach (var file in Directory.GetFiles(dir))
                {
                    // An empty ext keeps every file; otherwise the file's extension must occur
                    // somewhere in ext.
                    if (string.IsNullOrEmpty(ext) ||
                        ext.IndexOf(Path.GetExtension(file)) != -1)
                    {
                        string fileName = Path.GetFileNameWithoutExtension(file);
                        if (fileName.Length == 8 && IsNumberic(fileName))
                        {
                            result.Add(file);
                        }
                    }
                }
                // Sorts in descending order. For 10000002 and 10000001, the comparer returns
                // 10000001 - 10000002 = -1, so 10000002 comes first.
                result.Sort((file1, file2) =>
                {
                    return Convert.ToInt32(Path.GetFileNameWithoutExtension(file2))
                        - Convert.ToInt32(Path.GetFileNameWithoutExtension(file1));
                });
                return result;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Runs on Loaded and again each time the window becomes visible, and the list is cleared
        /// first so entries are not duplicated.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            listLogFiles.Items.Clear();
            string logPath = AppDomain.CurrentDomain.BaseDirectory + "RegulatorLog";
            List<string> logFiles = GetFiles(logPath, ".txt");
            if (logFiles == null)
            {
                return;
            }
            foreach (var item in logFiles)
            {
                ListBoxItem listBoxItem = new ListBoxItem();
                listBoxItem.Content = Path.GetFileNameWithoutExtension(item);
                // Content shows only the number, while Tag keeps the full path that both open
                // handlers read back.
                listBoxItem.Tag = item;
                listLogFiles.Items.Add(listBoxItem);
            }
        }

        private void ListLogFiles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var selItem = listLogFiles.SelectedItem as ListBoxItem;
            if (selItem == null)
            {
                return;
            }
            string filePath = selItem.Tag as string;
            this.Hide();
            System.Diagnostics.Process.Start(filePath);
        }

        private void BtnSelect_Click(object sender, RoutedEventArgs e)
        {
            // This follows the same steps as the double-click handler and does nothing when no
            // item is selected.
            var selItem = listLogFiles.SelectedItem as ListBoxItem;
            if (selItem == null)
            {
                return;
            }
            string filePath = selItem.Tag as string;
            this.Hide();
            System.Diagnostics.Process.Start(filePath);
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.Hide();
            // Cancelling keeps the instance alive, because a closed WPF window cannot be shown
            // again and AboutPage calls Show on its cached reference.
            e.Cancel = true;
        }
    }
}
