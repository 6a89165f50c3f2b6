/*
 * Shows one voice message as a play button that swaps to an inline mini player while the audio
 * plays. Loading opens the MP3 at the given URL once and labels the control with its length.
 * Clicking play starts playback, and the end or error handler swaps the button back; an error also
 * shows a notice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace WorkStation.UI.INTConsult
{
    /// <summary>
    /// AudioMsg.xaml 的交互逻辑
    /// </summary>
    public partial class AudioMsg : UserControl
    {
        private bool bPlay = false;
        private string audioUrl;
        public AudioMsg(string audioUrl)
        {
            InitializeComponent();
            this.audioUrl = audioUrl;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A player that already exists means the control was loaded before, so the
                // handlers are not attached again and the file is not reopened.
                if (miniPlayer.player != null)
                {
                    return;
                }
                miniPlayer.Mp3MediaEnded += PlayEnded;
                miniPlayer.Mp3MediaError += PlayError;
                miniPlayer.OpenMp3(audioUrl);
                miniPlayer.player.MediaOpened += (Sender, E) =>
                {
                    // The length is rounded to whole seconds and followed by a double quote, so
                    // 12.6 seconds shows as 13".
                    title.Text = string.Format("{0:0}", miniPlayer.player.NaturalDuration.TimeSpan.TotalSeconds) + "\"";
                };
            }
            catch { }
        }


        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                bPlay = true;
                btnPlay.Visibility = Visibility.Hidden;
                miniPlayer.Visibility = Visibility.Visible;
                miniPlayer.PlayMp3();
            }
            catch { }
        }

        private void PlayEnded(object sender, object data)
        {
            bPlay = false;
            btnPlay.Visibility = Visibility.Visible;
            miniPlayer.Visibility = Visibility.Hidden;
        }

        private void PlayError(object sender, object data)
        {
            bPlay = false;
            btnPlay.Visibility = Visibility.Visible;
            miniPlayer.Visibility = Visibility.Hidden;
            Controler.GetInstance().ShowError("播放音频失败", 1.5);
        }
    }
}
