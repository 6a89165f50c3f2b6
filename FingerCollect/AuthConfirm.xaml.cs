/*
 * Runs a fingerprint login check in a window, with a background worker thread that takes numbered
 * tasks from a shared queue whenever the UI thread signals an event. Task 1 reads a finger from
 * the device, and task 2 compares it with every stored user fingerprint. After each task the
 * worker posts a UI callback to the dispatcher, and that callback updates the images and message
 * and queues the next task. A failed read or match queues task 1 again, so the window keeps asking
 * until a match is found or the user closes it. A match or a close stops and joins the worker and
 * records the result for IsValid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Drawing.Imaging;
using System.Text;

namespace FingerCollect
{
    public partial class AuthConfirm : Window
    {
        /// <summary>
        /// Signature for the UI callbacks that the worker posts through Dispatcher.BeginInvoke,
        /// since controls can only be touched on the UI thread.
        /// </summary>
        private delegate void DoTask();

        private Thread workThread;
        
        private bool bDoWork = false;

        /// <summary>
        /// Auto-reset signal that wakes the worker after a task is queued; each Set releases one
        /// wait and then resets itself.
        /// </summary>
        private AutoResetEvent autoEvent = new AutoResetEvent(false);

        /// <summary>
        /// Loop condition for the worker; cleared together with a final autoEvent.Set so that the
        /// thread returns from WaitOne and can be joined.
        /// </summary>
        private bool bRunWorkThread = true;

        /// <summary>
        /// FIFO of task codes (1 = read finger, 2 = match finger), shared by both threads and only
        /// touched inside lock (ArrTask).
        /// </summary>
        private List<int> ArrTask = new List<int>();

        private bool br1 = false;

        private const int FINGER_X = 152;
        private const int FINGER_Y = 200;

        private int nMatchRes = -1;

        private const int TZ_SIZE = 344;
        private byte[] fingerImageByte1 = new byte[30400];

        private FingerVO[] AllUserFinger;
        private string sAccount = "";

        private Business m_busi;

        public AuthConfirm()
        {
            InitializeComponent();
            workThread = new Thread(DoWork);
            workThread.IsBackground = true;
            workThread.Start();
        }

        /// <summary>
        /// Worker loop: waits for a signal, then drains the queue in order before waiting again.
        /// The exit flag is checked right after waking because shutdown wakes the thread with the
        /// same event.
        /// </summary>
        public void DoWork()
        {
            while (bRunWorkThread)
            {
                autoEvent.WaitOne();
                if (!bRunWorkThread)
                {
                    return;
                }
                bDoWork = true;

                while (true)
                {
                    int nTask;
                    lock (ArrTask)
                    {
                        if (ArrTask.Count == 0)
                        {
                            break;
                        }
                        // The head is only peeked here and removed after the task finishes, so the
                        // queue is not empty while a task runs. The lock is not held during the
                        // task, so the UI thread can still append entries.
                        nTask = ArrTask[0];
                    }
                    switch (nTask)
                    {
                        case 1:
                            DoWork_1();
                            break;
                        case 2:
                            DoWork_2();
                            break;
                    }
                    lock (ArrTask) { ArrTask.RemoveAt(0); }
                }
                bDoWork = false;
            }
        }

        /// <summary>
        /// Must be called before the window loads, because the first queued task uses m_busi on the
        /// worker thread.
        /// </summary>
        public void SetBusiness(ref Business busi)
        {
            m_busi = busi;
        }

        private void DoWork_1()
        {
            // Runs on the worker and can wait on the device; closeBtn_Click calls CancelRead to
            // end that wait.
            br1 = m_busi.FingerSdk.GetFingerForLogin();
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DoTask(ShowWork1UI));
        }

        private void DoWork_2()
        {
            // Compares against each stored user in order and stops at the first match. An empty
            // list leaves nMatchRes at -1, which ShowWork2UI treats as failure.
            AllUserFinger = m_busi.GetUserFingerInfo();
            for(int i=0;i<AllUserFinger.Length;i++)
            {
                // Turns the stored finger code string back into bytes with the system default code
                // page, the same encoding Fingercollection uses when it turns the mixed code into
                // a string.
                byte[] bytes = System.Text.Encoding.Default.GetBytes(AllUserFinger[i].fingerNo);
                if (bytes != null && m_busi.FingerSdk.MatchFingers(bytes))
                {
                    sAccount = AllUserFinger[i].account;
                    nMatchRes = 0;
                    break;
                }
            }
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DoTask(ShowWork2UI));
        }

        /// <summary>
        /// Runs on the UI thread. On a good read it queues task 2 to match; otherwise it queues
        /// task 1 again to retry the read.
        /// </summary>
        private void ShowWork1UI()
        {
            if (true == br1)
            {
                onePrint.Visibility = Visibility.Visible;
                onePrinting.Visibility = Visibility.Hidden;
                ok1.Visibility = Visibility.Hidden;
                err1.Visibility = Visibility.Hidden;

                LabMes.Content = "正在验证指纹！";

                lock (ArrTask) { ArrTask.Add(2); }
                // If the worker is still draining, it picks up the new task in the same pass, and
                // the leftover signal only causes one empty pass later.
                autoEvent.Set();
            }
            else
            {
                LabMes.Content = "采集失败，请重新采集！";
                onePrint.Visibility = Visibility.Hidden;
                onePrinting.Visibility = Visibility.Visible;
                ok1.Visibility = Visibility.Hidden;
                err1.Visibility = Visibility.Hidden;
                lock (ArrTask) { ArrTask.Add(1); }
                autoEvent.Set();
            }
        }

        private void ShowWork2UI()
        {
            if (0 == nMatchRes)
            {
                onePrint.Visibility = Visibility.Visible;
                onePrinting.Visibility = Visibility.Hidden;
                ok1.Visibility = Visibility.Visible;
                err1.Visibility = Visibility.Hidden;

                LabMes.Content = "验证成功！"+sAccount + "可以登录";

                // Marks the login as valid for IsValid and resets the match state. It then stops
                // the worker: the flag plus Set makes DoWork return, and Join waits for that.
                bValid = true;
                nMatchRes = -1;
                sAccount = "";
                bRunWorkThread = false;
                autoEvent.Set();
                workThread.Join();
                workThread = null;
            }
            else
            {
                LabMes.Content = "验证失败，该指纹未注册！";
                onePrint.Visibility = Visibility.Hidden;
                onePrinting.Visibility = Visibility.Visible;
                err1.Visibility = Visibility.Visible;
                ok1.Visibility = Visibility.Hidden;
                lock (ArrTask) { ArrTask.Add(1); }
                // An unmatched finger sends the window back to reading, which gives an endless
                // retry loop until a match or a close.
                autoEvent.Set();
            }
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            // Cancels any device read that is waiting, so the worker can finish its task and reach
            // the exit check before Join.
            m_busi.FingerSdk.CancelRead();
            bValid = false;
            if (workThread != null)
            {
                bRunWorkThread = false;
                autoEvent.Set();
                workThread.Join();
                workThread = null;
            }
            Close();
            
            
        }

        /// <summary>
        /// Starts the first read as soon as the window is shown.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            lock (ArrTask) { ArrTask.Add(1); }
            autoEvent.Set();
        }

        /// <summary>
        /// Set to true only by a successful match and to false on close; callers read it through
        /// IsValid after the window is gone.
        /// </summary>
        bool bValid=false;
        public bool IsValid()
        {
            return bValid;
        }
    }
}
