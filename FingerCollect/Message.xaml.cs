/*
 * A message dialog that shows text and records whether the user pressed OK (flag true) or Cancel
 * (flag false). Depending on bClose it either closes or only hides, and a hidden dialog can be
 * shown again after SetMsg.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Runtime.Serialization.Json;
using System.Drawing.Imaging;

namespace FingerCollect
{
    public partial class Message : Window
    {
        /// <summary>
        /// When false, the buttons only hide the window, so the same instance can be shown again.
        /// </summary>
        public bool bClose = true;
        public Message(string Mes)
        {
            InitializeComponent();

            mes.Content = Mes;
        }

        public void SetMsg(string Mes)
        {
            mes.Content = Mes;
        }

        public bool flag = false;

        /// <summary>
        /// Clears the text and sets flag before closing, so the caller reads the choice after the
        /// window is dismissed.
        /// </summary>
        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            mes.Content = "";
            flag = true;
            if (bClose)
            {
                Close();
            }
            else Hide();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            mes.Content = "";
            flag = false;
            if (bClose)
            {
                Close();
            }
            else Hide();
        }
    }
}
