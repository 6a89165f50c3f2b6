/*
 * Logs the exact SendMessage call it is about to make, then makes it with openId, busiId and
 * custName read from the request's paras.
 */
using System;

using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Trade.OldWebService;
using RALTEVEX.Busi.Manager;

using Common.Tools;

using RALTEVEX.Domain.Command;

using RALTEVEX.Log;

namespace RALTEVEX.HandleCommand
{
    /// <summary>
    /// 通知处方审核结果
    /// </summary>
    class NoticePicPresesResultCmd : AbstractCommand
    {
        /// <summary>
        /// Sends the review result message for a business. Every exception, including a bad cast of
        /// "busiId", is logged and turned into false.
        /// </summary>
        override protected bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            try
            {
                // When the station is not initialised, false is returned without writing any log
                // entry.
                if (!StatusInfoDmn.Instance.isInit)
                    return false;

                SimpleRequest simpleReq = request as SimpleRequest;
                if (simpleReq == null)
                    return false;

                // busiId is unboxed here first, so a missing or non-long value throws before any
                // message is sent.
                PelveNo.Instance.WriteLog(string.Format("FastPresService.GetInstance().SendMessage({0}, {1}, {2});", 
                                    simpleReq.paras["openId"] as string, (long)simpleReq.paras["busiId"], simpleReq.paras["custName"] as string), PelveNoTypeEnum.None);

                FastPresService.GetInstance().SendMessage(
                                    simpleReq.paras["openId"] as string, (long)simpleReq.paras["busiId"], simpleReq.paras["custName"] as string);
                // True only means SendMessage did not throw; any value it returns is not checked.
                return true;
            }
            catch (Exception e)
            {
                PelveNo.Instance.WriteLog(e.ToString(), PelveNoTypeEnum.None);
                return false;
            }
        }
    }
}
