/*
 * Shows a prescription page in an embedded WinForms WebBrowser and lets the user adopt or reject
 * it. ShowElectPres starts a business session through a web service, builds the page address and
 * navigates to it. Adopt_MouseUp and UnAdopt_MouseUp capture the browser through SaveBitmap, which
 * fills the shared jpegBitmapEncoder field, run face or fingerprint checks by login type, then
 * have SaveImage write the JPEG and queue an AuthElectPres request whose reply goes to
 * AuthElectPresResultCallBack. The isHandling flag blocks a second click while a request is
 * pending. SetFreeAndHideWnd, reached on success, close, disconnect or the EndHisBusiness message,
 * clears the page, hides the window and sends the end-of-business requests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows;
using BusinessModule;
using BusinessModule.WebService;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Busi.Manager.Poster;
using RALTEVEX.ChatUI;
using RALTEVEX.CommonUI.Views;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using Common.Tools;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System.Windows.Input;
using Application = System.Windows.Forms.Application;
using MessageBox = System.Windows.Forms.MessageBox;

namespace WorkStation.UI.ElectPres
{
    /// <summary>
    /// HisElectPresWindow.xaml 的交互逻辑
    /// </summary>
    public partial class HisElectPresWindow : Window
    {
        /// <summary>
        /// MaxFailTimes and ResetFailLimit bound the totalFailContinuously counter in SaveBitmap;
        /// BrowserCaptureRetryTimes extra captures are tried, BrowserCaptureSleepInterval
        /// milliseconds apart.
        /// </summary>
        private const int MaxFailTimes = 3;
        private const int BrowserCaptureRetryTimes = 2;
        private const int BrowserCaptureSleepInterval = 50;
        private const int ResetFailLimit = 6;

        /// <summary>
        /// auditId is the prescription id passed in as busiId, separate from _businessId, the
        /// session id the web service returns; requests carry both.
        /// </summary>
        private long auditId = -1;
        private string presUrl = "";
        /// <summary>
        /// isHandling is true while an AuthElectPres request is outstanding and makes the adopt and
        /// reject handlers return early with a notice; the reply callback clears it.
        /// </summary>
        private bool isHandling = false;

        private Business business = Business.GetInstance();
        private string storeId = "", storeName = "";
        private string hisCode = "";
        private string lastManualRefreshUrl = "";
        private bool autoRefresh = false;
        private DateTime showElectPresTime = DateTime.MaxValue;
        FingerAuthWindow fingerWindow = null;
        private System.Windows.Forms.WebBrowser browser = null;
        /// <summary>
        /// Setting the URL also switches the view: an empty value shows the close button, hides the
        /// browser host and starts the loading ring, while a non-empty one hides the close button
        /// and shows the page. The updates go through the dispatcher so the setter can be called
        /// from any thread; tbUrl reads the field when the queued action runs, so it shows
        /// whichever URL is current by then, and errors there are swallowed.
        /// </summary>
        public string PresUrl
        {
            get{ return presUrl; }
            set
            {
                presUrl = value;
                if (string.IsNullOrEmpty(presUrl))
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(new Action(() => {
                        try
                        {
                            BtnClose.Visibility = Visibility.Visible;
                            Html.Visibility = Visibility.Collapsed;
                            loadRing.IsActive = true;
                            tbUrl.Text = "电子处方接收中，请稍等...";
                        }
                        catch { }
                    }));
                   
                }
                else
                {
        
                    DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                    {
                        try
                        {
                            BtnClose.Visibility = Visibility.Hidden;
                            Html.Visibility = Visibility.Visible;
                            loadRing.IsActive = false;
                            tbUrl.Text = presUrl;
                        }
                        catch { }
                    }));
                }
            }
        }
        /// <summary>
        /// Read from the AuthNeedFinger entry of FunctionConfig.xml; a value of 1 asks for a
        /// fingerprint check when the login type is none of 1, 2 or 3.
        /// </summary>
        private int needFinger = 0;

        public HisElectPresWindow()
        {
            InitializeComponent();
            try
            {
                // If the config read or the conversion throws, the EndHisBusiness registration
                // after it is skipped too, while Disconnect is still registered outside the try.
                needFinger = Convert.ToInt32(ConfigHelper.GetXmlConfig("FunctionConfig.xml", "AuthNeedFinger"));
                Messenger.Default.Register<Action>(this, "EndHisBusiness", OnEndHisBusiness);
            }
            catch { }
            Messenger.Default.Register<object>(this, "Disconnect", OnDisconnect);
        }

        public  void OnLeave() {
            // Queued to the dispatcher so the caller need not be on the UI thread.
            Dispatcher.BeginInvoke(new Action(() => {
                SetFreeAndHideWnd();
                PelveNo.Instance.WriteLog("OnLeave HisElectPresWindow close!", PelveNoTypeEnum.None);

            }));
        }

        public void OnDisconnect(object obj)
         {
            DispatcherHelper.CheckBeginInvokeOnUI(new Action(() => {
                SetFreeAndHideWnd();
                PelveNo.Instance.WriteLog("OnDisconnect HisElectPresWindow close!", PelveNoTypeEnum.None);
            }));
        }
        private void OnEndHisBusiness(Action callback)
        {
            try
            {
                // SetFreeAndHideWnd only queues its work, so the hide may not have run when the
                // callback is invoked after the 300 ms pause; the finally invokes the callback
                // even when the hide step throws.
                SetFreeAndHideWnd();
                Thread.Sleep(300);
            }
            catch { }
            finally
            {
                if (callback != null)
                    callback();
            }
           
        }

        private bool bRefreshed = false;
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Covers a window that loads before ShowElectPres has set a URL, by showing the
            // waiting state.
            if (string.IsNullOrEmpty(PresUrl))
            {
                loadRing.IsActive = true;
                tbUrl.Text = "电子处方接收中，请稍等...";
            }
           
        }
        long _businessId;
        /// <summary>
        /// 对外公布的接口：显示处方截图窗口 in His
        /// </summary>
        /// <param name="paras"></param>
        public void  ShowElectPres(Dictionary<string, object> paras)
        {
                try
                {

                    auditId = (long)paras["busiId"];
                    storeId = (string)paras["storeId"];
                    hisCode = (string)paras["code"];
                    storeName = (string)paras["storeName"];
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (!string.IsNullOrEmpty(storeName))
                        {
                            this.wndTitleText.Text = string.Format("历史电子处方——{0}", storeName);
                        }
                    }));
                    
                    
                    PCStartBusiResult business = null;
                // business is filled through ref; any result other than SUCCESS becomes an
                // exception whose message includes the mapped web-service error.
                var result = APPMWebService.GetInstance().PcStartBusinessSafe(storeId, DoctorDmn.Instance.fullName, LocalMemoryTempData.HospitalID, 0, 0, ref business);
                           
                    if (result != (int)FTHResultCode.SUCCESS)
                        throw new Exception("启动业务失败," + ErrorHandler.GetWebServiceErr(result));
                    // busiType is set to 2 for this flow and SetFreeAndHideWnd sets it back to 0.
                    BusinessDmn.Instance.busiType = 2;
                    _businessId = business.busiId;
                    BusinessDmn.Instance.busiId = _businessId;
                    // Clears any pending flag from an earlier prescription, so the new one can be
                    // adopted or rejected at once.
                    isHandling = false;
                    // Setting PresUrl here switches the view to the page before the navigation
                    // below is queued.
                    PresUrl = string.Format("{0}?code={1}&busiId={2}",
                      (string)paras["presUrl"], hisCode, auditId.ToString());

                DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                {
                       // The browser is created on first use and reused for later prescriptions;
                       // Refresh uses the same pattern.
                       if (browser == null)
                        {
                            browser = new System.Windows.Forms.WebBrowser();
                            Html.Child = browser;
                        }
                        browser.Navigate(presUrl);
                        showElectPresTime = DateTime.Now;
                  }));

                }
                catch (Exception ex)
                {
                    SetFreeAndHideWnd();
                    throw ex;
                }
          
        }

        int continuouslyManualRefreshCount = 0;
        public void Refresh()
        {
            try{
                // Navigates only when PresUrl differs from the empty string; any exception,
                // including one from the browser, is swallowed.
                if ( PresUrl != "")
                {
                    if (browser == null)
                    {
                        browser = new System.Windows.Forms.WebBrowser();
                        Html.Child = browser;
                    }
                    browser.Navigate(PresUrl);
                }
               
            }
            catch{}
        }

        //-------事件处理----
        private void BorderRefresh_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Refresh();
        }
        /// <summary>
        /// Counts failed capture retries across SaveBitmap calls; see the trace there.
        /// </summary>
        int totalFailContinuously = 0;

        /// <summary>
        /// 采纳
        /// </summary>
        private void Adopt_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ignores the click while a request is outstanding, and before a prescription address
            // exists.
            if (isHandling)
            {
               Controler.GetInstance().ShowNotice("处理中请稍后", 1.5);
                return;
            }

            if (string.IsNullOrEmpty(this.presUrl))
            {
                Controler.GetInstance().ShowNotice("电子处方接收中请稍后", 1.5);
                return;
            }

            try
            {
                // The path depends only on auditId, so a later capture for the same prescription
                // replaces the earlier file; BaseDirectory ends with a separator, placing
                // TempElectPres directly under the program directory.
                string timeStr = string.Format("{0}TempElectPres\\2_{1}.jpg", AppDomain.CurrentDomain.BaseDirectory, auditId);
                // opType 1 is adoption, matching the request below. SaveBitmap logs and swallows
                // its own errors, so a failed capture shows here only through the encoder check
                // further down.
                SaveBitmap(timeStr, 1, "");

                bool result = false;
                // The login type picks the checks: 2 face, 3 face then fingerprint, 1 fingerprint,
                // and any other type fingerprint only when needFinger is 1. A failed check drops
                // the encoder and returns without sending a request.
                if (DoctorDmn.Instance.loginType == 2)
                {
                    CommandLog.GetLog().WriteLog("HisElectPresWindow Controler.GetInstance().ShowFaceReCompare");
                    Controler.GetInstance().ShowFaceReCompare(ref result, "审方面部验证");
                    if (!result)
                    { //destroy encoder
                        DestroyEncoder();
                        return;
                    }
                }
                else if (DoctorDmn.Instance.loginType == 3)
                {
                    CommandLog.GetLog().WriteLog("HisElectPresWindow Controler.GetInstance().ShowFaceReCompare");
                    Controler.GetInstance().ShowFaceReCompare(ref result, "审方面部验证");
                    if (!result)
                    { //destroy encoder
                        DestroyEncoder();
                        return;
                    }
                    Controler.GetInstance().ShowFingerAuth(ref result);
                    if (!result)
                    { //destroy encoder
                        DestroyEncoder();
                        return;
                    }
                }
                else if (DoctorDmn.Instance.loginType == 1)
                {
                    Controler.GetInstance().ShowFingerAuth(ref result);
                    if (!result)
                    { //destroy encoder
                        DestroyEncoder();
                        return;
                    }
                }
                else if (needFinger == 1)
                {
                    Controler.GetInstance().ShowFingerAuth(ref result);
                    if (!result)
                    { //destroy encoder
                        DestroyEncoder();
                        return;
                    }
                }

                // isHandling is set before the file write and cleared again if the write fails, so
                // a failed save leaves the buttons usable.
                if ( jpegBitmapEncoder != null)
                {
                    isHandling = true;
                    if (SaveImage(timeStr))
                    {
                        SimpleRequest request = new SimpleRequest();
                        request.paras["auditId"] = auditId;
                        request.paras["busiId"] = _businessId.ToString();
                        request.paras["opType"] = 1;
                        request.paras["reason"] = "";
                        // The reply arrives later in AuthElectPresResultCallBack, which clears
                        // isHandling and shows the outcome.
                        BusinessWrapper.AsyncSerialExecute("AuthElectPres", request, AuthElectPresResultCallBack);
                    }
                    else
                    {
                        isHandling = false;
                        RALTEVEX.Log.PelveNo.Instance.WriteLog("HisElectPresWindow Adopt_MouseUp SaveImage==false", PelveNoTypeEnum.None);
                    }
                }
                else
                {
                    RALTEVEX.Log.PelveNo.Instance.WriteLog("HisElectPresWindow  Adopt_MouseUp IsHaveContent==false||jpegBitmapEncoder==null", PelveNoTypeEnum.None);
                }
            }
            finally
            {
                // The encoder is released on every path; when a request was queued, SaveImage has
                // already written the file.
                DestroyEncoder();
            }


            
        }

        private void AuthElectPresResultCallBack(ICommandRespone rsp, bool result, Exception error)
        {
            // Clears the flag first so the user can act again whatever the outcome.
            isHandling = false;
            // When rsp is not a SimpleRespone or its data is not an AuthPictureResponse, response
            // is null.
            var response = ((rsp as SimpleRespone)?.data as AuthPictureResponse);

            if (response != null)
            {
                ShowAuthResult(result, error, response.type, response.reason);
            }
            else
            {
                RALTEVEX.Log.PelveNo.Instance.WriteLog("HisElectPresWindow  AuthElectPresResultCallBack 可能是因为超时等原因 没有创建返回对象，提示用户", PelveNoTypeEnum.None);

                // A blank response stands in so the call is reported as a failure, and
                // ShowAuthResult then shows error's message.
                response = new AuthPictureResponse();
                ShowAuthResult(false, error, response.type, response.reason);
            }

            isHandling = false;
        }

        /// <summary>
        /// 不采纳
        /// </summary>
        private void UnAdopt_MouseUp(object sender, MouseButtonEventArgs e)
        {

            // Same guards as adoption, then the reason dialog; only a confirmed dialog leads to
            // capture, identity checks and an opType 2 request carrying the entered reason.
            if (isHandling)
            {
                Controler.GetInstance().ShowNotice("处理中请稍后", 1.5);
                return;
            }

            if (string.IsNullOrEmpty(this.presUrl))
            {
                Controler.GetInstance().ShowNotice("电子处方接收中请稍后", 1.5);
                return;
            }

            bool result = false;
            string reason = "";
            // result and reason are filled through ref; result is then reused for the identity
            // checks below.
            Controler.GetInstance().ShowUnadoptReason(ref result, ref reason, this);
            if (result)
            {
                try
                {
                    string timeStr = string.Format("{0}TempElectPres\\2_{1}.jpg", AppDomain.CurrentDomain.BaseDirectory, auditId);
                    // opType 2 and the entered reason are passed on to the image composition step.
                    SaveBitmap(timeStr, 2, reason);

                    // Same login-type checks as adoption: 2 face, 3 face then fingerprint, 1
                    // fingerprint, and otherwise fingerprint only when needFinger is 1.
                    if (DoctorDmn.Instance.loginType == 2)
                    {
                        CommandLog.GetLog().WriteLog("HisElectPresWindow Controler.GetInstance().ShowFaceReCompare");
                        Controler.GetInstance().ShowFaceReCompare(ref result, "审方面部验证");
                        if (!result)
                        { //destroy encoder
                            DestroyEncoder();
                            return;
                        }
                    }
                    else if (DoctorDmn.Instance.loginType == 3)
                    {
                        CommandLog.GetLog().WriteLog("HisElectPresWindow Controler.GetInstance().ShowFaceReCompare");
                        Controler.GetInstance().ShowFaceReCompare(ref result, "审方面部验证");
                        if (!result)
                        { //destroy encoder
                            DestroyEncoder();
                            return;
                        }
                        Controler.GetInstance().ShowFingerAuth(ref result);
                        if (!result)
                        { //destroy encoder
                            DestroyEncoder();
                            return;
                        }
                    }
                    else if (DoctorDmn.Instance.loginType == 1)
                    {
                        Controler.GetInstance().ShowFingerAuth(ref result);
                        if (!result)
                        { //destroy encoder
                            DestroyEncoder();
                            return;
                        }
                    }
                    else if (needFinger == 1)
                    {
                        Controler.GetInstance().ShowFingerAuth(ref result);
                        if (!result)
                        { //destroy encoder
                            DestroyEncoder();
                            return;
                        }
                    }


                    if (jpegBitmapEncoder != null)
                    {
                        if (SaveImage(timeStr))
                        {
                            SimpleRequest request = new SimpleRequest();
                            request.paras["auditId"] = auditId;
                            request.paras["busiId"] = _businessId.ToString();
                            request.paras["opType"] = 2;
                            request.paras["reason"] = reason;
                            BusinessWrapper.AsyncSerialExecute("AuthElectPres", request, AuthElectPresResultCallBack);
                            // Here isHandling is set only after the request is queued, and stays
                            // false when the save fails.
                            isHandling = true;
                        }
                        else
                        {
                            RALTEVEX.Log.PelveNo.Instance.WriteLog("HisElectPresWindow UnAdopt_MouseUp SaveImage==false", PelveNoTypeEnum.None);
                        }
                    }
                    else
                    {
                        RALTEVEX.Log.PelveNo.Instance.WriteLog("HisElectPresWindow  UnAdopt_MouseUp IsHaveContent==false||jpegBitmapEncoder==null", PelveNoTypeEnum.None);
                    }
                }
                finally
                {
                    DestroyEncoder();
                }
            }
        }

        /// <summary>
        /// Writes the encoder's frames to fileName and returns true only when Save and Flush both
        /// succeed; any exception, including a null encoder, is logged and gives false. The stream
        /// is disposed on every path.
        /// </summary>
        public bool SaveImage(string fileName)
        {
            bool imageSaveFailed = false;

            FileStream fs = null;

            try
            {
                // Create truncates an existing file, so no old trailing bytes remain.
                fs = File.Create(fileName);

                jpegBitmapEncoder.Save(fs);
                fs.Flush();
                imageSaveFailed = true;
            }
            catch (Exception ex)
            {
                global::Common.Tools.BusinessLog.GetLog().WriteLog("HisElectPresWindow SaveImage() 保存处方截图失败：" + ex.ToString());
            }
            finally
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
            }

            return imageSaveFailed;
        }

        /// <summary>
        /// Clearing Frames before dropping the reference releases the captured frame; the
        /// null-conditional check lets this run when the encoder is already null.
        /// </summary>
        private void DestroyEncoder()
        {
            if (jpegBitmapEncoder?.Frames != null)
            {
                jpegBitmapEncoder.Frames.Clear();
            }

            jpegBitmapEncoder = null;
        }

        /// <summary>
        /// On success an evaluation is uploaded for this session and the window is hidden, and
        /// upload errors are logged without stopping the hide. On failure error's message is shown
        /// for 1.5 seconds; errors in either branch are logged by the outer catch.
        /// </summary>
        public void ShowAuthResult(bool bSuc, Exception error, int result, string reason)
        {
            try
            {
                if (bSuc)
                {
                    string objContent = "处方审核";
                    try
                    {
                        business.UploadBusiEvaluation(_businessId, BusinessDmn.Instance.busiType, objContent, "无","",this);
                    }
                    catch (Exception ex)
                    {
                        UILog.GetLog().WriteLog(ex.ToString());
                    }
                    SetFreeAndHideWnd();
                }
                else
                {
                    Controler.GetInstance().ShowError(error.Message, 1.5);
                }
            }
            catch (Exception e)
            {
                UILog.GetLog().WriteLog(e.ToString());
            }
        }

        /// <summary>
        /// 隐藏窗口，释放资源
        /// </summary>
        private void SetFreeAndHideWnd()
        {
            // All work is queued to the dispatcher, so callers on any thread return at once and
            // the reset runs later on the UI thread. Clearing PresUrl switches back to the waiting
            // view before Hide, and about:blank unloads the page while the browser is kept for
            // reuse.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    PresUrl = "";
                    if (browser != null) {
                        browser.Navigate("about:blank");
                    }

                    jpegBitmapEncoder = null;
                   
                    // Closes any open fingerprint dialog so it does not outlive the hidden window.
                    Controler.GetInstance().CloseFingerAuth();
                   
                    Hide();
                   
                    BusinessDmn.Instance.busiType =0;
                    //此调用不可以丢弃，需要提示平台业务已经被终止
                    SimpleRequest request = new SimpleRequest();
                    request.paras["curBusiId"] = _businessId;
                    request.paras["auditBusiId"] = auditId;
                    // EndAuditBusiness is queued without a callback, so its outcome is not checked
                    // here.
                    BusinessWrapper.AsyncSerialExecute("EndAuditBusiness", request, null);

                    // Only this reply ends the flow: the callback runs for any result, clears
                    // isInHisBusiness and broadcasts HisPresFinallyEnd.
                    BusinessWrapper.AsyncSerialExecute("SetFreeFromHisPres", null, ((rsp, result, error) => {
                        business.statusdata.isInHisBusiness = false;
                        Messenger.Default.Send<ResultEventArgs>(null, "HisPresFinallyEnd");
                    }));
                    
                }
                catch { }
            }));
            
        }

        /// <summary>
        /// Captures the browser into a bitmap, retries when it is empty, then composes it through
        /// ImageHelper into jpegBitmapEncoder without writing a file. Every error is logged and
        /// swallowed, so callers must look at the encoder afterwards.
        /// </summary>
        private void SaveBitmap(string fileName, int opType, string reason)
        {
            try
            {
                DateTime begin = DateTime.Now;
                Bitmap bitmap = ImageHelper.GetBrowserImage(browser);

                // Retries run only while the counter is below MaxFailTimes, and each failed retry
                // raises it. Trace from 0: an empty capture with two empty retries leaves 2; the
                // next empty call retries again and reaches 4; the next one skips retries, resets
                // the counter to 0 in the else branch and fails, so retries resume after that.
                if (!ImageHelper.IsPictureHasContent(bitmap) && totalFailContinuously < MaxFailTimes)
                {
                    for (int index = 0; index < BrowserCaptureRetryTimes; index++)
                    {
                        BusinessLog.GetLog().WriteLog(string.Format("浏览器截图失败，重试第{0}次", index + 1));
                        bitmap = ImageHelper.GetBrowserImage(browser);
                        if (ImageHelper.IsPictureHasContent(bitmap))
                        {
                            break;
                        }

                        totalFailContinuously++;
                        Thread.Sleep(BrowserCaptureSleepInterval);
                    }
                }
                else if (totalFailContinuously < ResetFailLimit)
                {
                    totalFailContinuously = 0;
                }

                // An empty capture after any retries is disposed and turned into an exception for
                // the catch below to log.
                if (!ImageHelper.IsPictureHasContent(bitmap))
                {
                    bitmap?.Dispose();
                    throw new Exception("浏览器截图为空");
                }

               TimeSpan ts1 = DateTime.Now - begin;
                UserLog.GetLog().WriteLog(string.Format("浏览器截图完成，耗时 {0} ms", ts1.TotalMilliseconds));

                begin = DateTime.Now;
                
                // The encoder is filled through ref. The bitmap is disposed once composition
                // returns, whether or not it succeeded.
                bool result = ImageHelper.CombinePictureNotWrite(bitmap, opType, DoctorDmn.Instance.fullName, reason, fileName, ref jpegBitmapEncoder);
                ts1 = DateTime.Now - begin;
                UserLog.GetLog().WriteLog(string.Format("叠加图片完成，耗时 {0} ms", ts1.TotalMilliseconds));

                bitmap.Dispose();

                if (!result)
                {
                    throw new Exception("叠加图片失败");
                }
            }
            catch (Exception ex)
            {
                global::Common.Tools.BusinessLog.GetLog().WriteLog("保存处方截图失败：" + ex.ToString());
            }

        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Only a confirmed choice ends the session; declining leaves the window and the
            // session open.
            if (Controler.GetInstance().ShowChoice("是否确定要取消此次审核？"))
            {
                SetFreeAndHideWnd();
            }
        }

        public void OnUserCancel()
        {

        }

        //创建 JPEG 位图编码器。
        //编码成 JPEG 之前，图像线条参差而且边缘周围会出现类似大理石花纹的图样。
        //图像显示方式的技术改善了位图的质量。 此转换会导致数据丢失，以减小图像大小。 
        //此转换（由 Quality 属性设置其程度）是有损的原因。
        private System.Windows.Media.Imaging.JpegBitmapEncoder jpegBitmapEncoder;
    }
}
