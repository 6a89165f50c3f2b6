using System;
using System.Windows;
using RALTEVEX.Domain;
using RALTEVEX.ExtDpd.SDK;
using RALTEVEX.Log;

namespace RALTEVEX.ChatUI.Views
{
    /// <summary>
    /// FaceVeryfyWindow.xaml 的交互逻辑
    /// 审方前的人脸再验证：用当前药师账号做人脸比对，通过后 flag 为 true 并关闭
    /// </summary>
    public partial class FaceVeryfyWindow : Window
    {
        /// <summary>
        /// 验证是否通过
        /// </summary>
        public bool flag { get; private set; }

        public FaceVeryfyWindow(string title = "")
        {
            InitializeComponent();
            if (!string.IsNullOrEmpty(title))
            {
                this.titleText.Text = title;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            flag = false;
            FTFaceImp.faceOprateResult += FaceOprateResultEvent;
            int ret = FTFaceImp.StartFaceComparison(remote.Handle, DoctorDmn.Instance.account);
            if (ret != 0)
            {
                PelveNo.Instance.WriteLog($"FaceVeryfyWindow StartFaceComparison ret:{ret}", PelveNoTypeEnum.None);
                tipText.Text = "打开摄像头失败";
            }
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            FTFaceImp.faceOprateResult -= FaceOprateResultEvent;
            FTFaceImp.Stop();
        }

        private void FaceOprateResultEvent(int opType, bool result, string strErr)
        {
            // 2为人脸比对回调，回调不在UI线程
            if (opType != 2)
            {
                return;
            }
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (result)
                {
                    flag = true;
                    FTFaceImp.Stop();
                    this.Close();
                }
                else
                {
                    tipText.Text = strErr;
                }
            }));
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
