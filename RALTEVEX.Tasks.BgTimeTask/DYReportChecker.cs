/*
 * Runs a polling thread for doctors who analyse reports. While such a doctor is logged in, it asks
 * the web service for the count of unanalysed reports and posts that count as a ReportNum command.
 * StartCheck creates the thread once, and DoCheck loops until bCheck is cleared. StopCheck clears
 * the flag, signals the event to cut the wait short, and joins the thread.
 */
using BusinessModule.WebService;
using Common.Tools;
using RALTEVEX.Busi.Poster;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using RALTEVEX.Tools;
using System;
using System.Threading;

namespace RALTEVEX.Tasks.BgTimeTask
{
    /// <summary>
    /// 登录后定时查询待分析的健康报告数量，通过 ReportNum 交给首页显示未读标记。
    /// Only doctors that analyse reports (isAnalyzesReport == 1) have the report menu, so only
    /// they are asked for.
    /// </summary>
    public class DYReportChecker
    {
        protected Thread thCheckThread;
        private bool bCheck = true;
        private AutoResetEvent autoEvent = new AutoResetEvent(false);
        private int waitTime = 60;//60秒一次

        public void StartCheck()
        {
            try
            {
                if (thCheckThread == null)
                {
                    // The thread is a foreground thread, so it keeps the process alive until
                    // StopCheck ends the loop.
                    thCheckThread = new Thread(DoCheck);
                    thCheckThread.Start();
                    PelveNo.Instance.WriteLog("DYReportChecker 线程启动", PelveNoTypeEnum.None);
                }
            }
            catch (Exception err)
            {
                BusinessLog.GetLog().WriteLog("启动报告检测线程失败", err);
            }
        }

        public void StopCheck()
        {
            try
            {
                // thCheckThread is not reset here, so a later StartCheck does not start a new
                // loop.
                bCheck = false;
                autoEvent.Set();
                thCheckThread.Join();
                PelveNo.Instance.WriteLog("DYReportChecker 线程停止", PelveNoTypeEnum.None);
            }
            catch (Exception err)
            {
                BusinessLog.GetLog().WriteLog("停止报告检测线程失败", err);
            }
        }

        public void DoCheck()
        {
            while (bCheck)
            {
                try
                {
                    if (StatusInfoDmn.Instance.isLogin && DoctorDmn.Instance.isAnalyzesReport == 1)
                    {
                        //查询待分析报告，只取总数
                        DYReportList reportList = null;
                        // Page 1 with a page size of 1 keeps the response small; only
                        // reportList.num, the total, is used.
                        int iRet = APPMWebService.GetInstance().GetUnAnalyzedReports(DoctorDmn.Instance.account, 1, 1, ref reportList);
                        if (iRet == 0 && reportList != null)
                        {
                            CommandPoster.Instance.PostCommand(CbCommandType.ReportNum, reportList.num);
                        }
                        else
                        {
                            BusinessLog.GetLog().WriteLog("获取待分析报告数量失败" + ErrorHandler.GetWebServiceErr(iRet));
                        }
                    }
                }
                catch (Exception err)
                {
                    BusinessLog.GetLog().WriteLog("获取待分析报告数量失败", err);
                }

                // Waits up to waitTime seconds (60 000 ms) between checks, including after a
                // skipped or failed check. The Set call in StopCheck ends the wait early.
                autoEvent.WaitOne(1000 * waitTime);
            }
        }
    }
}
