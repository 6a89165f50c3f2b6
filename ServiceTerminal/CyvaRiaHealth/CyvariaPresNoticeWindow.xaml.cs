/*
 * Floating notice window that shows how many prescriptions are pending and a countdown for the
 * earliest one. ShowPresList drops entries whose deadline, dateTime plus countDown seconds, has
 * passed, then sorts the rest by time. When the list differs from the one shown, it stores the
 * list, shows the window at a saved position and starts a 250 ms timer that refreshes the
 * countdown. An empty or fully expired list resets and hides the window. Releasing a drag clamps
 * the window into the work area and saves its position to a JSON file beside the executable.
 */
using RALTEVEX.Domain;
using RALTEVEX.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace WorkStation.UI.CyvaRiaHealth
{
    /// <summary>
    /// CyvariaPresNoticeWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CyvariaPresNoticeWindow : Window
    {
        DispatcherTimer watchTimer = new DispatcherTimer();

        /// <summary>
        /// Kept oldest first by ShowPresList; WatchTimer_Tick treats its first entry as the most
        /// urgent.
        /// </summary>
        List<CyvariaPres> currentPreses = new List<CyvariaPres>();

        /// <summary>
        /// Seconds each entry stays live after its dateTime; read once from config, default 600.
        /// </summary>
        int countDown = FunctionConfigHelper.GetIntValueOrDefault("CyvaRiaCountDownNumber", 600);

        string fileName = AppDomain.CurrentDomain.BaseDirectory + "cyvariaNoticePos.json";
        public CyvariaPresNoticeWindow()
        {
            InitializeComponent();
            watchTimer.Tick += WatchTimer_Tick;
            watchTimer.Interval = new TimeSpan(0, 0, 0, 0, 250);
        }
        /// <summary>
        /// A count difference returns early. Otherwise the JSON comparison flags any change of id,
        /// dateTime or order, unlike Equals, which looks only at id.
        /// </summary>
        bool HasListChanged(List<CyvariaPres> newList)
        {
            if (newList.Count != currentPreses.Count)
            {
                return true;
            }
            else
            {
                return JsonConvert.SerializeObject(newList) != JsonConvert.SerializeObject(currentPreses);
            }
        }
        public void ShowPresList(List<CyvariaPres> list)
        {
            if (list?.Count > 0)
            {
                var newList = new List<CyvariaPres>();
                foreach (CyvariaPres pres in list)
                {
                    // Example: dateTime 10:00:00, countDown 600 and now 10:09:59 leave 1 s, so the
                    // entry is kept; at 10:10:00 the result is 0 and it is dropped.
                    if ((pres.dateTime.AddSeconds(countDown) - systemDmn.Instance.DateTimeNow).TotalSeconds <= 0)
                    {
                        continue;
                    }
                    newList.Add(pres);
                }
                list = newList;

                if (list.Count > 0)
                {
                    // Ascending by dateTime, so the first entry has the nearest deadline.
                    list.Sort((d1, d2) => (int)(d1.dateTime - d2.dateTime).TotalMilliseconds);
                    if (HasListChanged(list))   //具有改变
                    {
                        currentPreses = list;
                        global::Common.Tools.UserLog.GetLog().WriteLog($"美团处方业务变化，当前业务数量{currentPreses.Count}条，通知界面提示。");

                        if (!this.IsVisible)
                        {
                            // The saved position is applied only when the window goes from hidden
                            // to shown; a visible window is not moved.
                            var pos = GetStartedPos();
                            this.Left = pos.X;
                            this.Top = pos.Y;
                            this.Show();
                        }

                        lbCount.Content = currentPreses.Count.ToString();
                        if (!watchTimer.IsEnabled)
                        {
                            watchTimer.Start();
                        }
                    }
                }
                else
                {
                    Reset();
                    this.Hide();
                    global::Common.Tools.UserLog.GetLog().WriteLog($"美团处方业务变化，目前已没有处方，通知界面隐藏。");
                }
            }
            else
            {
                Reset();
                this.Hide();
                global::Common.Tools.UserLog.GetLog().WriteLog($"美团处方业务变化，目前已没有处方，通知界面隐藏。");
            }
        }

        void Reset()
        {
            currentPreses.Clear();
            lbCount.Content = "0";
            lbCountDown.Content = "";
            watchTimer.Stop();
        }

        /// <summary>
        /// Example: 125 seconds left shows "02:05". At zero the label keeps its last value until
        /// ShowPresList drops the entry.
        /// </summary>
        private void WatchTimer_Tick(object sender, EventArgs e)
        {
            if (currentPreses.Count == 0)
            {
                Reset();
                this.Hide();
                return;
            }

            TimeSpan ts = currentPreses.First().dateTime.AddSeconds(countDown) - systemDmn.Instance.DateTimeNow;
            if (ts.TotalSeconds > 0)
            {
                lbCountDown.Content = $"{(int)ts.TotalSeconds / 60:00}:{(int)ts.TotalSeconds % 60:00}";
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        /// <summary>
        /// Keeps the top-left corner non-negative and the bottom-right edge within the work area's
        /// width and height, then saves the position.
        /// </summary>
        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (Top < 0)
            {
                Top = 0;
            }
            if (Left < 0)
            {
                Left = 0;
            }
            var rect = SystemParameters.WorkArea;
            if (Top > rect.Height - this.ActualHeight)
            {
                Top = rect.Height - this.ActualHeight;
            }
            if (Left > rect.Width - this.ActualWidth)
            {
                Left = rect.Width - this.ActualWidth;
            }
            SaveCurrentPos();
        }
        /// <summary>
        /// Deletes any previous file and writes a JSON object holding left and top.
        /// </summary>
        void SaveCurrentPos()
        {
            var obj = new JObject();
            obj["left"] = Left;
            obj["top"] = Top;
            if (System.IO.File.Exists(fileName))
            {
                System.IO.File.Delete(fileName);
            }
            var content = JsonConvert.SerializeObject(obj);
            System.IO.FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create);
            var data = Encoding.UTF8.GetBytes(content);
            fs.Write(data, 0, content.Length);
            fs.Close();
            fs.Dispose();

        }
        /// <summary>
        /// Uses Width and Height rather than the actual sizes because the window is not shown yet.
        /// Saved positions are pulled back only at the right and bottom edges. With no file it
        /// starts bottom-left, for example with a work area height of 1040 and Height 200, Y is
        /// 840.
        /// </summary>
        Point GetStartedPos()
        {
            var rect = SystemParameters.WorkArea;
            if (System.IO.File.Exists(fileName))
            {
                System.IO.FileStream fs = System.IO.File.OpenRead(fileName);
                var data = new byte[fs.Length];
                fs.Read(data, 0, (int)fs.Length);
                fs.Close();
                fs.Dispose();
                JObject obj = JsonConvert.DeserializeObject(Encoding.UTF8.GetString(data)) as JObject;
                Point point = new Point();
                point.X = (double)obj["left"];
                point.Y = (double)obj["top"];
                if (point.X > rect.Width - this.Width)
                {
                    point.X = rect.Width - this.Width;
                }
                if (point.Y > rect.Height - this.Height)
                {
                    point.Y = rect.Height - this.Height;
                }
                return point;
            }
            else
            {
                return new Point() { X = 0, Y = rect.Height - this.Height };
            }
        }
    }
}
