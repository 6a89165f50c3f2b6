/*
 * Runs a fingerprint check for the signed-in account. On load it picks a reader from the device
 * config and reads a finger on a background thread. It then asks the server for that account's
 * stored fingerprints and compares each one with the finger just read. A mismatch or an empty list
 * starts another read, while a read failure only shows a message. Flag turns true just before the
 * window closes on a match, so callers read it after the window has closed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using Common.Tools;
using Finger;
using RALTEVEX.Domain;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;

namespace RALTEVEX.CommonUI.Views
{
    /// <summary>
    /// FingerAuthWindow.xaml 的交互逻辑
    /// 审方前的指纹再验证：读取指纹，取当前药师绑定的指纹比对，通过后 Flag 为 true 并关闭
    /// </summary>
    public partial class FingerAuthWindow : Window
    {
        /// <summary>
        /// 验证是否通过
        /// </summary>
        public bool Flag { get; private set; }

        private FingerSdk mFingerSdk;
        private Thread userFingerThread;

        public FingerAuthWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Reset on every load, so the result stays false unless a match happens while the
            // window is shown this time.
            Flag = false;
            GetUserFinger();
        }

        private void GetUserFinger()
        {
            if (mFingerSdk == null)
            {
                // 与登录一致：DeviceConfig FingerDevice 为1用 WE 指纹仪，否则 ZZ
                if (ConfigHelper.GetXmlConfig("DeviceConfig.xml", "FingerDevice") == "1")
                {
                    mFingerSdk = new WEFingerSdk();
                }
                else
                {
                    mFingerSdk = new ZZFingerSdk();
                }
            }
            // A read still in progress is left alone, so repeated calls never run two readers at
            // once.
            if (userFingerThread == null || !userFingerThread.IsAlive)
            {
                userFingerThread = new Thread(GetUserFingerFunc);
                userFingerThread.IsBackground = true;
                userFingerThread.Start();
            }
        }

        private void GetUserFingerFunc()
        {
            if (mFingerSdk.GetFingerForLogin())
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // 结果经 Controler.OperateResultCall 回到 OnFingersReturn
                    tipText.Text = "正在验证...";
                    BusinessModule.Business.GetInstance().WebGetPharFingers(DoctorDmn.Instance.account, this);
                }));
            }
            else
            {
                PelveNo.Instance.WriteLog("FingerAuthWindow 读取指纹失败", PelveNoTypeEnum.None);
                this.Dispatcher.BeginInvoke(new Action(() => { tipText.Text = "读取指纹失败，请检查指纹仪"; }));
            }
        }

        /// <summary>
        /// 药师指纹返回
        /// </summary>
        public void OnFingersReturn(List<FingerVO> fingers)
        {
            if (fingers == null || fingers.Count == 0)
            {
                tipText.Text = "该用户无指纹或获取失败";
                GetUserFinger();
                return;
            }
            foreach (FingerVO item in fingers)
            {
                // Stored fingerprint text is turned into bytes with the system's default code page
                // before matching; the first stored print that matches ends the check.
                if (mFingerSdk.MatchFingers(Encoding.Default.GetBytes(item.fingerNo)))
                {
                    Flag = true;
                    this.Close();
                    return;
                }
            }
            tipText.Text = "指纹不匹配";
            GetUserFinger();
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stops a pending read when the window closes, whether through a match, the cancel
            // button or the title bar.
            mFingerSdk?.CancelRead();
        }
    }
}
