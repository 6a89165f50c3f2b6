using RALTEVEX.Domain;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using System.Timers;

namespace RALTEVEX.ChatUI.ViewModels
{
    /// <summary>
    /// 视频区状态：最近一次视频错误、对讲时长(秒)、是否在对讲中
    /// </summary>
    public class VideoViewModel : ViewModelBase
    {
        private Timer talkTimer;

        public VideoViewModel()
        {
            Messenger.Default.Register<string>(this, "VideoShowErrorInfo", (errorInfo) =>
            {
                VideoErrorInfo = errorInfo;
            });
            Messenger.Default.Register<BusinessInfoDmn>(this, "NewTask", (busiData) =>
            {
                VideoErrorInfo = "";
                ConsultTime = 0;
            });

            // 对讲中每秒累计一次问诊时长
            talkTimer = new Timer(1000);
            talkTimer.Elapsed += (s, e) =>
            {
                if (IsInTalking)
                {
                    ConsultTime++;
                }
            };
            talkTimer.Start();
        }

        private string videoErrorInfo = "";
        public string VideoErrorInfo
        {
            get { return videoErrorInfo; }
            set { Set(ref videoErrorInfo, value); }
        }

        private int consultTime;
        public int ConsultTime
        {
            get { return consultTime; }
            set { Set(ref consultTime, value); }
        }

        public bool IsInTalking
        {
            get { return StatusInfoDmn.Instance.IsTalk(); }
        }
    }
}
