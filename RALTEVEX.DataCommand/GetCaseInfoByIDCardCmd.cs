/*
 * A patient's CaseInfo is fetched from the APPM web service by the identity string in the
 * request's paras. A nonzero status code throws; otherwise the CaseInfo is returned in a
 * SimpleRespone.
 */
#region namespace

using System;
using BusinessModule.WebService;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;

#endregion
namespace RALTEVEX.DataCommand
{
    public class GetCaseInfoByIDCardCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            #region Check
            if (StatusInfoDmn.Instance.isInit == false)
            {
                return false;
            }
            SimpleRequest simpleRequest = request as SimpleRequest;
            if (simpleRequest == null)
            {
                return false;
            }
            #endregion

            SimpleRespone rsp = new SimpleRespone();

            // A missing or non-string identity becomes null and is passed to the service as is, so
            // the service's status code decides the outcome.
            string identity = simpleRequest.paras["identity"] as string;
            CaseInfo info = new CaseInfo();

            int iRet = APPMWebService.GetInstance().GetCaseInfoByIdentity(identity, ref info);

            if (iRet != 0)
            {
                throw new Exception("根据患者身份证号获取患者信息失败," + iRet);
            }

            rsp.data = info;
            respone = rsp;

            return true;
        }
    }
}
