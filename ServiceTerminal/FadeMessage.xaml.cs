/*
 * Shows a short message window that colours itself by MessageType, stays up for a set time, then
 * fades out and hides. ShowMessage sets the text and colours, shows the window with a brief
 * opacity animation, zeroes the tick counter and restarts tmProgress; Window_Loaded attaches
 * TimerCall and sets the 100 ms interval. TimerCall runs on the timer's thread, counts ticks, and
 * once the count passes duringTime times ten it sends a 300 ms fade to the UI thread and stops the
 * timer. Because the window is hidden rather than closed, ShowMessage can reuse it.
 */
using Common.Tools;
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using RALTEVEX.Domain;
using RALTEVEX.Log;

namespace WorkStation.UI
{
    /// <summary>
    /// FadeMessage.xaml 的交互逻辑
    /// </summary>
    public partial class FadeMessage : Window
    {
        /// <summary>
        /// Ticks every 100 ms once Window_Loaded sets it up; its Elapsed handler runs off the UI
        /// thread, which is why TimerCall goes through the Dispatcher.
        /// </summary>
        System.Timers.Timer tmProgress = new System.Timers.Timer();
        MessageType type;
        string message = "";
        double duringTime = 1.5;
        /// <summary>
        /// Ticks counted since the last ShowMessage; with a 100 ms interval each tick is a tenth of
        /// a second, matching the duringTime * 10 threshold.
        /// </summary>
        int second = 0;

        public FadeMessage(string message, MessageType type = MessageType.Notice, double duringTime = 1.5)
        {
            InitializeComponent();
            this.type = type;
            this.message = message;
            this.duringTime = duringTime;
        }

        public void TimerCall(object sender, ElapsedEventArgs e)
        {
            try
            {
                // Tick n sees second = n - 1, so for duringTime 1.5 the threshold is 15 and the
                // fade starts on tick 17, about 1.7 s after the timer starts.
                if (second > (duringTime * 10))
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                       
                        try
                        {
                            // Fades opacity from 1 to 0 in 300 ms and hides only when the
                            // animation completes, so the window stays visible during the fade.
                            DoubleAnimation doubleAnimation = new DoubleAnimation(1, 0, new Duration(new TimeSpan(0, 0, 0, 0, 300)));
                            doubleAnimation.Completed += (o, a) =>
                            {
                                this.Hide();
                            };
                            this.BeginAnimation(Window.OpacityProperty, doubleAnimation);
                            tmProgress.Stop();
                        }
                        catch
                        {
                        }
                    }));
                }
                second++;
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            } 
        }

        public void ShowMessage(string message, MessageType type = MessageType.Notice, double duringTime = 1.5)
        {
            try
            {
                this.duringTime = duringTime;
                this.type = type;
                this.message = message;
                if (MessageType.Warning == type)
                {
                    lbMessage.Foreground = Brushes.Black;
                    bdBackground.Background = Brushes.Orange;
                }
                else if (MessageType.Error == type)
                {
                    lbMessage.Foreground = Brushes.White;
                    bdBackground.Background = Brushes.Red;
                }
                else
                {
                    lbMessage.Foreground = Brushes.White;
                    bdBackground.Background = Brushes.Black;
                }
                tbMessage.Text = message;
                this.Show();

                DoubleAnimation doubleAnimation = new DoubleAnimation(0.9, 1, new Duration(new TimeSpan(0, 0, 0, 0, 50)));
                // Starting a new animation on OpacityProperty replaces any fade-out still running,
                // so a message shown during a fade comes back to full opacity.
                this.BeginAnimation(Window.OpacityProperty, doubleAnimation);

                // Zeroing the counter before restarting the timer gives each new message its full
                // duringTime.
                second = 0;
                if (tmProgress.Enabled)
                {
                    tmProgress.Stop();
                }

                tmProgress.Start();
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {


                if (MessageType.Warning == type)
                {
                    lbMessage.Foreground = Brushes.Black;
                    bdBackground.Background = Brushes.DarkOrange;
                }
                else if (MessageType.Error == type)
                {
                    lbMessage.Foreground = Brushes.White;
                    bdBackground.Background = Brushes.DarkRed;
                }
                else
                {
                    lbMessage.Foreground = Brushes.White;
                    bdBackground.Background = Brushes.Black;
                }
                tbMessage.Text = message;
                // Attaching the handler here rather than in ShowMessage keeps repeated ShowMessage
                // calls from subscribing TimerCall more than once.
                tmProgress.Elapsed += TimerCall;
                tmProgress.Interval = 100;
                tmProgress.Start();
            }
            catch (Exception ex)
            {
                UILog.GetLog().WriteLog(ex.ToString());
            }
        }
    }
}
