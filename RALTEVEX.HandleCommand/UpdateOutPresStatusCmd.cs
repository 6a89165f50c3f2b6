/*
 * Records a pharmacist's review result for a prescription: it reads the values from a
 * SimpleRequest's paras and updates the status through FastPresService. It then reports the result
 * to ConsultSDK as a pipe-joined string and writes a regulator log entry. Any exception, such as a
 * status or busiId of the wrong type, is logged to both PelveNo and RegulatorLog and rethrown, so
 * callers see an exception rather than false.
 */
using BusinessModule;
using Common.Tools;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Log;
using RALTEVEX.Trade.OldWebService;
using System;

namespace RALTEVEX.HandleCommand
{
    class UpdateOutPresStatusCmd : AbstractCommand
    {
        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="request"></param>
        /// <param name="respone"></param>
        /// <returns></returns>
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            try
            {
                if (!Domain.StatusInfoDmn.Instance.isInit)
                {
                    throw new Exception("尚未初始化");
                }
                SimpleRequest srq = request as SimpleRequest;
                if (srq == null)
                {
                    throw new Exception("请求参数为空");
                }
                // status must be a boxed int and busiId a boxed long; any other type throws
                // InvalidCastException here, before the update runs.
                PelveNo.Instance.WriteLog(string.Format("FastPresService.GetInstance().UpdateStatus({0}, {1}, {2}, {3}, {4},  {5});",
                    (int)srq.paras["status"], srq.paras["pharAcct"] as string, srq.paras["pharName"] as string,
                    srq.paras["reason"] as string, (long)srq.paras["busiId"], srq.paras["fastBusiId"] as string), PelveNoTypeEnum.None);
                if (!FastPresService.GetInstance().UpdateStatus(
                    (int)srq.paras["status"],
                    srq.paras["pharAcct"] as string,
                    srq.paras["pharName"] as string,
                    srq.paras["reason"] as string,
                    (long)srq.paras["busiId"],
                    srq.paras["fastBusiId"] as string
                 ))
                {
                    throw new Exception("更新处方审核状态失败");
                }

                // The message is url|url|status|reason, with url appearing twice; url "a", status
                // 1 and reason "ok" give "a|a|1|ok". The SDK's return value is not checked.
                ConsultSDK.PharmacistPrescriptionCheckResult(
                   srq.paras["url"] as string
                   + "|"
                   + srq.paras["url"]
                   + "|"
                   + ((int)srq.paras["status"]).ToString()
                   + "|"
                   + srq.paras["reason"]
                    );

                // Only status 1 is logged as passed; every other value counts as not passed.
                string strState = ((int)srq.paras["status"] == 1) ? "通过" : "不通过";
                // The regulator entry uses the account and busiId held by DoctorDmn and
                // BusinessDmn, not the busiId from the request.
                RegulatorLog.GetLog().WriteLog(string.Format("账号\"{0}\"审核处方成功，业务id：{1} ，审核结果：{2}。",
                Domain.DoctorDmn.Instance.account, Domain.BusinessDmn.Instance.busiId,
                    strState));
                return true;
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(ex.ToString(), PelveNoTypeEnum.None);
                RegulatorLog.GetLog().WriteLog(string.Format("账号\"{0}\"审核处方失败，业务id：{1} ，失败原因：{2}。", Domain.DoctorDmn.Instance.account, Domain.BusinessDmn.Instance.busiId, ex.Message));
                throw ex;
            }
        }
    }
}
