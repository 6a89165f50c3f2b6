/*
 * Holds one picture's URLs, id and list index for data binding; setting AuthState or IsSelected
 * raises PropertyChanged so bound views refresh, and each IsSelected assignment is also logged.
 */
using System.ComponentModel;
using Common.Tools;


namespace RALTEVEX.ChatUI.Models
{
    public class PicPresInfo : INotifyPropertyChanged
    {
        public int index { get; set; }
        public string PresUrl { get; set;} = "";
        public string ModityPresUrl { get; set; } = "";
        public string PicId { get; set; } = "";

        /// <summary>
        /// Writing this field directly raises no PropertyChanged event; only the AuthState setter
        /// does.
        /// </summary>
        public int authState = 0;
        public int AuthState
        {
            set
            {
                authState = value;
                NotifyPropertyChanged("AuthState");
            }
            get
            {
                return authState;
            }

        }
        private bool isSelected = false;
        public bool IsSelected {
            set {

                // The event fires and the log is written even when the new value equals the old
                // one.
                isSelected = value;
                UILog.GetLog().WriteLog(string.Format("PicPresInfo IsSelected Changed index: {0}, isSelected: {1}",index, isSelected));

                NotifyPropertyChanged("IsSelected");
            }
            get
            {
                return isSelected;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            // With no subscribers this does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
    }
}
