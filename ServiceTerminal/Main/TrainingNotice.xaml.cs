/*
 * Asks whether to go to training now and records the answer in Flag before closing. Go Now sets
 * true, while Next Time and the close button set false.
 */
namespace WorkStation.UI.Main
{
    using System.Windows;

    public partial class TrainingNotice : Window
    {
        private bool flag;

        public bool Flag
        {
            get
            {
                return this.flag;
            }
            set
            {
                this.flag = value;
            }
        }

        public TrainingNotice()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Closing the window is treated the same as choosing Next Time.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Flag = false;
            base.Close();
        }

        private void GoNow_Click(object sender, RoutedEventArgs e)
        {
            this.Flag = true;
            base.Close();
        }

        private void NextTime_Click(object sender, RoutedEventArgs e)
        {
            this.Flag = false;
            base.Close();
        }
    }
}
