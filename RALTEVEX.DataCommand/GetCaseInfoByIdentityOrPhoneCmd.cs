/*
 * A patient's CaseInfo is fetched from the APPM web service by identity number, phone number or
 * both, taken from the request's paras. It throws when both are null or empty or when the service
 * reports a nonzero status, and otherwise returns the filled CaseInfo.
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
    public class GetCaseInfoByIdentityOrPhoneCmd : AbstractCommand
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

            string identity = simpleRequest.paras["identity"] as string;
            string phone = simpleRequest.paras["phone"] as string;
            CaseInfo info = new CaseInfo();

            // One non-empty value is enough: for example, identity null with phone set passes, and
            // the service is called with a null identity.
            if (string.IsNullOrEmpty(identity) && string.IsNullOrEmpty(phone))
            {
                throw new Exception("获取患者信息,身份证号和手机号不能都为空");
            }

            int iRet = APPMWebService.GetInstance().GetCaseInfoByIdentityOrPhone(identity, phone, ref info);

            if (iRet != 0)
            {
                throw new Exception("获取患者信息失败," + iRet);
            }

            rsp.data = info;
            respone = rsp;

            return true;
        }
    }
}
