/*
 * Enrolls one finger for an account through three separate captures. The user starts each capture
 * with its button, and the buttons are enabled one after another so the captures run in order 1,
 * 2, 3. A background worker runs the queued capture tasks and posts UI callbacks to the
 * dispatcher. A successful third capture queues a mix task on its own. The mix task combines the
 * captures, uploads a cleaned image to OSS object storage, then sends the mixed finger code and
 * image URL through Business. Full success sets flag, stops the worker and hides the window. Any
 * failure resets the screen to the first capture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Web;

namespace FingerCollect
{
    public partial class Fingercollection : Window
    {
        private delegate void DoTask();
        private delegate void EventFingercollection();


        /// <summary>
        /// Background thread that runs the queued tasks; set to null once it has been joined, so
        /// shutdown runs only once.
        /// </summary>
        private Thread workThread;
        /// <summary>
        /// True while the worker is draining the queue; the button handlers check it so that a new
        /// capture cannot be queued while one is running.
        /// </summary>
        private bool bDoWork = false;
        private Finger.FingerSdk mFingerSdk = null;
        private AutoResetEvent autoEvent = new AutoResetEvent(false);

        private bool bRunWorkThread = true;

        /// <summary>
        /// FIFO of task codes (1–3 = captures, 4 = mix and upload), shared by both threads and only
        /// touched inside lock (ArrTask).
        /// </summary>
        private List<int> ArrTask = new List<int>();
        bool br1 = false;
        bool br2 = false;
        bool br3 = false;
        /// <summary>
        /// Results of the last attempts, written by the worker and read by the UI callback that the
        /// same task posts afterwards.
        /// </summary>
        bool brMix = false;
        
        private string fingeracct = "";

        /// <summary>
        /// 0 when the image upload returned a URL, 1 otherwise.
        /// </summary>
        private int UpdateImageState = 0;
        /// <summary>
        /// Status returned by Business.UploadUserFinger; 0 means success.
        /// </summary>
        private int UpdateState = 0;

        /// <summary>
        /// Public result for the caller: true only after the finger record upload returned 0.
        /// </summary>
        public bool flag = false;
        private string tempavc1;
        
        private Business m_busi;
        private int fingerno = 0;
      
        /// <summary>
        /// Stores the business object, the SDK, the account and the finger number used in the
        /// upload path and the record. It then starts the worker, which waits until a capture
        /// button queues a task.
        /// </summary>
        public Fingercollection(ref Business bussiness, Finger.FingerSdk fingerSdk, string fingeracct,int FingerNo)
        {
            m_busi = bussiness;
            fingerno = FingerNo;
            this.fingeracct = fingeracct;
            InitializeComponent();
            onePrint.IsEnabled = true;
            collectionbtn1.IsEnabled = true;
          
            mFingerSdk = fingerSdk;
            workThread = new Thread( DoWork);
            workThread.IsBackground = true;
            workThread.Start(); 
        }

        /// <summary>
        /// Same queue-draining loop as the login window. The head task is peeked, run with the lock
        /// released, then removed, and the exit flag is checked after each wake so that shutdown
        /// can reuse the event.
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
                        case 3:
                            DoWork_3();
                            break;
                        case 4:
                            DoWork_4();
                            break;
                    }
                    lock (ArrTask) { ArrTask.RemoveAt(0); }
                }
                bDoWork = false;
            }
        }

        public void ChangMes(string str)
        {
            LabMes.Content = str;
        }

        private void DoWork_1()
        {
            br1 = false;
            // Blocking device read for the first capture; its result is stored in br1 for the UI
            // callback.
            br1 = mFingerSdk.GetFingerForCollect1();
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DoTask(ShowWork1UI));
        }

        /// <summary>
        /// On success it locks step 1 and unlocks only step 2. On failure the buttons stay as they
        /// are, so step 1 can be retried.
        /// </summary>
        private void ShowWork1UI()
        {
            onePrint.Visibility = Visibility.Visible;
            onePrinting.Visibility = Visibility.Hidden;
            if (br1 == true)
            {
                ok1.Visibility = Visibility.Visible;
                ChangMes("请点击采集指纹2，进行第二次采集");
                onePrint.IsEnabled = false;
                collectionbtn1.IsEnabled = false;

                twoPrint.IsEnabled = true;
                collectionbtn2.IsEnabled = true;

                threePrint.IsEnabled = false;
                collectionbtn3.IsEnabled = false;
               
            }
            else
            {
                ChangMes("指纹1，采集失败!");
                ok1.Visibility = Visibility.Hidden;
            }
        }

        private void DoWork_2()
        {
            br2 = false;
            br2 = mFingerSdk.GetFingerForCollect2();
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DoTask(ShowWork2UI));
        }

        /// <summary>
        /// Same pattern for the second capture: success moves the enabled buttons on to step 3, and
        /// failure leaves step 2 available.
        /// </summary>
        private void ShowWork2UI()
        {
            twoPrint.Visibility = Visibility.Visible;
            twoPrinting.Visibility = Visibility.Hidden;
            if (br2 == true)
            {

                ok2.Visibility = Visibility.Visible;
                ChangMes("请点击采集指纹3，进行第三次采集");
                onePrint.IsEnabled = false;
                collectionbtn1.IsEnabled = false;

                twoPrint.IsEnabled = false;
                collectionbtn2.IsEnabled = false;

                threePrint.IsEnabled = true;
                collectionbtn3.IsEnabled = true;
               
            }
            else
            {
                ok2.Visibility = Visibility.Hidden;
                ChangMes("指纹2，采集失败!");
            }
        }

        private void  DoWork_3()
        {
            br3 = false;
            br3 = mFingerSdk.GetFingerForCollect3();
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DoTask(ShowWork3UI));
        }

        /// <summary>
        /// No button is needed after the third capture. Success queues task 4 directly, and failure
        /// leaves step 3 enabled for a retry.
        /// </summary>
        private void ShowWork3UI()
        {
            threePrint.Visibility = Visibility.Visible;
            threePrinting.Visibility  = Visibility.Hidden;
            if (br3 == true)
            {
               
                ok3.Visibility = Visibility.Visible;

                lock (ArrTask) { ArrTask.Add(4); }
                autoEvent.Set();
            }
            else
            {
                ok3.Visibility = Visibility.Hidden;
                ChangMes("指纹3，采集失败!");
            }
        }

        /// <summary>
        /// Makes the light pixels of the device bitmap transparent, saves them as a PNG, and
        /// uploads that PNG to OSS. It returns the object URL, or null if the upload fails.
        /// </summary>
        private string UploadFingerPic(string bitmapFile)
        {
            
            Bitmap bmpImage = new Bitmap(bitmapFile);
            

            // Each call turns one gray shade (i,i,i) transparent. The range 192–255 covers light
            // gray through white, so only the darker ridge pixels stay opaque.
            for (int i = 192; i < 256; i++)
            {
                bmpImage.MakeTransparent(

                    System.Drawing.Color.FromArgb(i, i, i)

                    );
            }

            // The fixed temp PNG in the base directory is deleted before saving and again after
            // the upload, whatever the upload result.
            string destFilePath = AppDomain.CurrentDomain.BaseDirectory + "tempFingerImage.png";
            if (System.IO.File.Exists(destFilePath))
            {
                System.IO.File.Delete(destFilePath);
            }
            bmpImage.Save(destFilePath, System.Drawing.Imaging.ImageFormat.Png);
            bmpImage.Dispose();

            string ossUploadPath = "";
            string date = System.DateTime.Now.ToString("yyyyMMdd");
            // Object key in the form fingerPic/account-finger-yyyyMMdd.png; for account u1 and
            // finger 2 this gives fingerPic/u1-2-yyyyMMdd.png with the current date filled in.
            ossUploadPath = "fingerPic/" + fingeracct + "-"+ fingerno.ToString() + "-" + date + ".png";
            bool bRsu = OssSdk.GetInstance().UploadFile(ossUploadPath, destFilePath, System.DateTime.Now);

            if(System.IO.File.Exists(destFilePath))
            {
                System.IO.File.Delete(destFilePath);
            }
               
            
            

            if (bRsu == true)
            {
                
                return OssSdk.GetInstance().CombineOssUrl(ossUploadPath);
            }
            return null;
        }

        /// <summary>
        /// Mix and upload task on the worker. Each path ends by posting ShowWork4UI, which reads
        /// brMix, UpdateImageState and UpdateState to choose the outcome.
        /// </summary>
        private void DoWork_4()
        {
     
            brMix = mFingerSdk.MixCollectFingers();
            if (brMix == true)
            {
                // The SDK writes the mixed image to this temp BMP, and UploadFingerPic then reads
                // it back.
                string imgPath = AppDomain.CurrentDomain.BaseDirectory + "tempFingerImage.bmp";
                mFingerSdk.SaveBitmap(imgPath);
                string result = UploadFingerPic(imgPath);
                // An error while deleting the temp BMP is ignored, so the upload result still
                // counts.
                try
                {
                    if (System.IO.File.Exists(imgPath))
                    {
                        System.IO.File.Delete(imgPath);
                    }
                }
                catch
                {
                    
                }

                if (String.IsNullOrEmpty(result) == true)
                {
                    UpdateImageState = 1;
                }
                else
                {
                    UpdateImageState = 0;
                }

                // The record is only uploaded after the image upload succeeded. A failed image
                // upload leaves UpdateState unchanged and is reported first.
                if(UpdateImageState == 0)
                {
                    tempavc1 = System.Text.Encoding.Default.GetString(mFingerSdk.GetMixedFingerCode());
                    FingerVO fingerVO = new FingerVO();
                    fingerVO.account = fingeracct;
                    // The mixed finger code bytes are stored as a string in the system default
                    // code page; AuthConfirm turns it back into bytes with the same encoding
                    // before matching.
                    fingerVO.fingerNo = System.Text.Encoding.Default.GetString(mFingerSdk.GetMixedFingerCode());
                    fingerVO.finger = fingerno;
                    fingerVO.fingerPic = result;

                    try
                    {
                        UpdateState = m_busi.UploadUserFinger(fingerVO);
                        if(UpdateState == 0)
                        {
                            flag = true;
                        }
                        this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DoTask(ShowWork4UI));

                    }
                    catch (Exception)
                    {
                        throw;
                    }

                }
                else
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DoTask(ShowWork4UI));
                }

            }
            else
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new DoTask(ShowWork4UI));
            }

        }

        /// <summary>
        /// Resets the screen to step 1, then reports the first failure in the order mix, image
        /// upload, record upload. If all three passed, it stops the worker and hides the window
        /// instead of closing it, so the caller can still read flag.
        /// </summary>
        private void ShowWork4UI()
        {
            ok1.Visibility = Visibility.Hidden;
            ok2.Visibility = Visibility.Hidden;
            ok3.Visibility = Visibility.Hidden;

            onePrint.IsEnabled = true;
            collectionbtn1.IsEnabled = true;

            twoPrint.IsEnabled = false;
            collectionbtn2.IsEnabled = false;

            threePrint.IsEnabled = false;
            collectionbtn3.IsEnabled = false;
            if (brMix == false)
            {
                ChangMes("指纹合成失败，请重新采集");
            }
            else if (UpdateImageState != 0)
            {
                ChangMes("指纹图片上传失败，请重新采集");
            }
            else if (UpdateState != 0)
            {
                ChangMes("指纹信息上传失败，请重新采集");
            }
            else
            {
                
                // Clearing the flag and signaling lets DoWork return; Join then waits on the UI
                // thread for the worker to finish its current pass.
                if (workThread != null)
                {
                    bRunWorkThread = false;
                    autoEvent.Set();
                    workThread.Join();
                    workThread = null;
                }
                Hide();
            }
        }

        /// <summary>
        /// Starts capture 1 only when the worker is idle; otherwise it shows a busy message.
        /// </summary>
        private void collectionbtn1_Click(object sender, RoutedEventArgs e)
        {
            if (bDoWork == false)
            {
                onePrint.Visibility = Visibility.Hidden;
                onePrinting.Visibility = Visibility.Visible;
                ok1.Visibility = Visibility.Hidden;

                lock (ArrTask) { ArrTask.Add(1); }
                autoEvent.Set();
            }
            else
            {
                ChangMes("正在采集指纹");
            }
        }

        private void collectionbtn2_Click(object sender, RoutedEventArgs e)
        {
            if (bDoWork == false)
            {
                twoPrint.Visibility = Visibility.Hidden;
                twoPrinting.Visibility = Visibility.Visible;
                ok2.Visibility = Visibility.Hidden;

                lock (ArrTask) { ArrTask.Add(2); }
                autoEvent.Set();
            }
            else
            {
                ChangMes("正在采集指纹");
            }
        }

        private void collectionbtn3_Click(object sender, RoutedEventArgs e)
        {
            if (bDoWork == false)
            {
                threePrint.Visibility = Visibility.Hidden;
                threePrinting.Visibility = Visibility.Visible;
                ok3.Visibility = Visibility.Hidden;

                lock (ArrTask) { ArrTask.Add(3); }
                autoEvent.Set();
            }
            else
            {
                ChangMes("正在采集指纹");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ChangMes("请点击采集指纹1,采集第一个指纹");
        }

        /// <summary>
        /// Cancels a pending read on Business's SDK instance so the worker can reach its exit
        /// check. Then it joins the worker and closes the window.
        /// </summary>
        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            m_busi.FingerSdk.CancelRead();
            if (workThread != null)
            {
                bRunWorkThread = false;
                autoEvent.Set();
                workThread.Join();
                workThread = null;
            }
            
            Close();
        }

        private void onePrinting_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {

        }
    }

    
}
