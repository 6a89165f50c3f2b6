/*
 * Plays one audio URL at a time through a WPF MediaPlayer and draws playback progress as a ring
 * arc. A one-second timer started in the constructor polls the player's position for as long as
 * the control exists. OpenMp3 replaces the player and PlayMp3 starts it. Natural end of playback,
 * a click on the rectangle and StopPlay each stop the player and raise Mp3MediaEnded, while a load
 * failure raises Mp3MediaError.
 */
namespace ServiceTerminal.HistoryBusiness {
    using System;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// miniplayer.xaml 的交互逻辑
    /// </summary>
    public partial class MiniPlayer : UserControl {
        public event EventHandler Mp3MediaEnded;
        public event EventHandler Mp3MediaError;

        private System.Windows.Threading.DispatcherTimer PosTimer;
        public System.Windows.Media.MediaPlayer player;
        public MiniPlayer() {
            InitializeComponent();
            PosTimer = new System.Windows.Threading.DispatcherTimer();
            PosTimer.Tick += new EventHandler(ShowPositonTimerFunc);
            PosTimer.Interval = new TimeSpan(0, 0, 1);
            PosTimer.Start();
        }

        public void ShowPositonTimerFunc(object sender, EventArgs e) {
            try {
                if (player != null) {
                    // Before media is open, NaturalDuration has no TimeSpan and reading it throws,
                    // so the empty catch skips that tick; at 30 s of 120 s, percent is 25.
                    double percent = player.Position.TotalMilliseconds * 100 / player.NaturalDuration.TimeSpan.TotalMilliseconds;
                    this.ShowPercent(percent);
                }
            } catch { }
        }

        public void Reset() {
            ProgressRing.EndAngle = 0;
        }

        public void ShowPercent(double percent) {
            // Maps 0–100 percent onto 0–360 degrees; 25 percent gives an end angle of 90.
            ProgressRing.EndAngle = percent / 100 * 360;

            string s = string.Format("{0:0.0}%", percent);
        }

        public void OpenMp3(string mp3Url) {
            try {
                // Each call creates a new player after stopping and detaching the previous one.
                if (this.player != null) {
                    // Detaching the handlers means the replaced player no longer raises this
                    // control's events.
                    this.player.MediaEnded -= new EventHandler(player_MediaEnded);
                    this.player.MediaFailed -= new EventHandler<ExceptionEventArgs>(player_MediaFailed);
                    this.player.Stop();
                    this.player.Close();
                }
                this.player = new MediaPlayer();
                // Only absolute URIs are accepted; a relative or malformed string throws, and the
                // empty catch leaves the new player unopened.
                player.Open(new Uri(mp3Url, UriKind.Absolute));
                player.MediaEnded += new EventHandler(player_MediaEnded);
                player.MediaFailed += new EventHandler<ExceptionEventArgs>(player_MediaFailed);
            } catch {
            }
        }

        public void PlayMp3() {
            try {
                player.Play();
            } catch (Exception) {
            }
        }

        public void StopPlay() {
            try {
                if (player != null) {
                    player.Stop();
                }
                // StopPlay raises Mp3MediaEnded as well, so listeners get the same event for a
                // user stop as for a natural end.
                if (Mp3MediaEnded != null)
                    this.Mp3MediaEnded(this, null);
            } catch { }
        }

        private void player_MediaEnded(object sender, object data) {
            if (player != null) {
                player.Stop();
            }
            if (this.Mp3MediaEnded != null)
                this.Mp3MediaEnded(this, null);
        }

        private void player_MediaFailed(object sender, object data) {
            if (this.Mp3MediaError != null)
                this.Mp3MediaError(this, null);
        }

        private void Rectangle_MouseUp(object sender, MouseButtonEventArgs e) {
            this.StopPlay();
        }
    }
}
