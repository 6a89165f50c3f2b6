/*
 * Holds the texts, image path, percentage and grid visibility that the video prompt window binds
 * to.
 */
using GalaSoft.MvvmLight;
using System.Windows;

namespace RALTEVEX.CommonUI.Views.PromptWnd
{
    public class VideoPromptMode : ObservableObject
    {
        private string _imageSrc;
        public string ImageSrc
        {
            get { return _imageSrc; }
            set
            {
                _imageSrc = value;
                // Every assignment raises PropertyChanged, even when the new value equals the old
                // one.
                RaisePropertyChanged(() => ImageSrc);
            }
        }

        private string _mainInfo;
        public string MainInfo
        {
            get { return _mainInfo; }
            set { _mainInfo = value; RaisePropertyChanged(() => MainInfo); }
        }

        private string _subInfo;
        public string SubInfo
        {
            get { return _subInfo; }
            set { _subInfo = value; RaisePropertyChanged(() => SubInfo); }
        }

        /// <summary>
        /// The percentage as text, "0" to "100", written both on the UI thread and from the
        /// window's progress loop.
        /// </summary>
        private string _rate;
        public string Rate
        {
            get { return _rate; }
            set { _rate = value; RaisePropertyChanged(() => Rate); }
        }

        private string _rateBeforeLable;
        public string RateBeforeLable
        {
            get { return _rateBeforeLable; }
            set { _rateBeforeLable = value; RaisePropertyChanged(() => RateBeforeLable); }
        }

        /// <summary>
        /// Hidden, not Collapsed, so the grid keeps its layout space; the window resets it to
        /// Hidden on each show and only status 4 makes it visible.
        /// </summary>
        private Visibility _rateGridVisible = Visibility.Hidden;
        public Visibility RateGridVisible
        {
            get { return _rateGridVisible; }
            set { _rateGridVisible = value; RaisePropertyChanged(() => RateGridVisible); }
        }
    }
}
