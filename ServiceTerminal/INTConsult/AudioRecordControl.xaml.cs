/*
 * Records a voice message of up to one minute, then sends or discards it. Loading starts recording
 * to a time-stamped MP3 under TempRecorder and starts a 200 ms timer. The recorder's callback
 * stores the latest level in volum, and each tick draws one bar from that level and widens the
 * progress area. Send, cancel and unload all stop the timer and the recorder: send hands the file
 * and question data on, while cancel, or an unload before the recording has ended, deletes the
 * file. SetBusiId and SetQuestion must be called before sending, because their values go into the
 * message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// AudioRecordControl.xaml 的交互逻辑
    /// </summary>
    public partial class AudioRecordControl : UserControl
    {
        private string audioFile = "";
        private long busiId = -1;
        private int channel = 0;
        private BusinessModule.WebService.INTConsultWebService.INTQuestion question;
        private DateTime startTime;
        System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Latest level from the recorder. It starts at -96, and the callback only replaces it with
        /// levels strictly between -96 and 0.
        /// </summary>
        private int volum = -96;
        /// <summary>
        /// Recording limit in milliseconds, which is one minute. At 200 ms per tick this gives 300
        /// bars, matching the ActualWidth / 300 bar width.
        /// </summary>
        private double maxMiniSec = 1000 * 60;
        private bool bEnd = false;
        public EventHandler<CommonEvent> RecordEnded;
        public delegate void ShowVolumTask(int volum);
        BusinessModule.VolumCallback volumCallback;
        TimeSpan duration = new TimeSpan(0);
        public AudioRecordControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            volumCallback = new BusinessModule.VolumCallback(VolumCallback);
            if (!System.IO.Directory.Exists("TempRecorder"))
            {
                System.IO.Directory.CreateDirectory("TempRecorder");
            }
            // The file name is the current time as a file time, so recordings started at different
            // moments get different files.
            audioFile = AppDomain.CurrentDomain.BaseDirectory + string.Format("TempRecorder\\{0}.mp3", DateTime.Now.ToFileTime());
            BusinessModule.Business.GetInstance().StartAudioRecord(audioFile, volumCallback, new IntPtr());
            startTime = DateTime.Now;
            timer.Interval = new TimeSpan(0, 0, 0, 0, 200);
            timer.Tick += Timer_Tick;
            timer.Start();
        }
        double oldSec = 0;
        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                this.Dispatcher.Invoke(new ShowVolumTask(ShowVolum), volum);
            }
            catch { }
        }
        public delegate void ShowRecTime(double sec);
        private void ShowVolum(int volum)
        {
            try
            {
                // The level is clamped to -60..0, shifted to 0..60 and halved to give the bar
                // height, with a minimum of 1. For example, -30 gives 15, and -96 or -70 gives 1.
                if (volum < -60)
                {
                    volum = -60;
                }
                if (volum > 0)
                {
                    volum = 0;
                }
                volum += 60;
                var scale = ActualWidth / 300;
                StackPanel sp = new StackPanel();
                sp.Height = volum / 2 == 0 ? 1 : volum / 2;
                sp.Width = scale;
                sp.Background = new SolidColorBrush(Color.FromArgb(255, 52, 152, 219));
                spWave.Children.Add(sp);
                TimeSpan ts = DateTime.Now - startTime;

                // Past the limit, the recording is sent as if the send button were pressed, and
                // the width animation is skipped for this tick.
                if (ts.TotalMilliseconds > maxMiniSec)
                {
                    btnSend_Click(this, null);
                    return;
                }
                // Both animated widths are fractions of the full width by elapsed time, so halfway
                // through the minute the area is half the control's width.
                var startWidth = ActualWidth * (oldSec / maxMiniSec);
                var endWidth = ActualWidth * (ts.TotalMilliseconds / maxMiniSec);
                DoubleAnimation animation = new DoubleAnimation(startWidth, endWidth, new Duration(new TimeSpan(0, 0, 0, 0, 200)));
                bgRec.BeginAnimation(WidthProperty, animation);
                spWave.BeginAnimation(WidthProperty, animation);
                oldSec = ts.TotalMilliseconds;
            }
            catch { }
        }
        private void VolumCallback(int volum, IntPtr userData)
        {
            if (volum != this.volum)
            {
                if (volum > -96 && volum < 0)
                {
                    this.volum = volum;
                }
            }
        }

        public void SetBusiId(long busiId, int channel)
        {
            this.busiId = busiId;
            this.channel = channel;
        }

        public void SetQuestion(BusinessModule.WebService.INTConsultWebService.INTQuestion question)
        {
            try
            {
                this.question = question;
            }
            catch { }
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            timer.Stop();
            BusinessModule.Business.GetInstance().StopAudioRecord();
            // The length sent is whole seconds of the last tick's elapsed time. The cast truncates
            // oldSec before dividing, so 12345.6 ms becomes 12.
            BusinessModule.Business.GetInstance().SendINTMessage(busiId, 7, audioFile, question.tokenId, question.appKey, question.flegId, (int)oldSec / 1000, null, channel, this);
            RecordEnded?.Invoke(this, null);
            // Marks the recording as finished, so a later unload does not stop the recorder again
            // or delete the file.
            bEnd = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            timer.Stop();
            BusinessModule.Business.GetInstance().StopAudioRecord();
            System.IO.File.Delete(audioFile);
            RecordEnded?.Invoke(this, null);
            bEnd = true;
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (!bEnd)
            {
                timer.Stop();
                BusinessModule.Business.GetInstance().StopAudioRecord();
                System.IO.File.Delete(audioFile);
            }
        }
    }
}
