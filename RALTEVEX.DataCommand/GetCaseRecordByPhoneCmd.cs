/*
 * Case record items for a PhoneParam sent as the request's data are fetched through the APPM web
 * service's phone lookup. Failed initialisation, a null request or data, and a nonzero service
 * status each throw rather than return false.
 */
#region namespace

using System;
using System.Collections.Generic;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using BusinessModule.WebService;

#endregion
namespace RALTEVEX.DataCommand
{
    public class GetCaseRecordByPhoneCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (BusinessDataMng.Instance.IsInit()==false)
            {
                throw new Exception("获取电子处方病历记录失败 未初始化");
            }

            SimpleRequest simpleRequest = request as SimpleRequest;
            if (simpleRequest?.data == null)
            {
                throw new Exception("获取电子处方病历记录失败 GetCaseRecordByPhoneCmd simpleRequest?.data == null");
            }

            PhoneParam phone = simpleRequest.data as PhoneParam;

            List<CaseRecordItem> rsp = null;
            int iRet = APPMWebService.GetInstance().GetCaseRecordByPhone(phone, ref rsp);

            if (iRet != 0)
            {
                throw new Exception("获取电子处方病历记录失败 "+iRet);
            }

            SimpleRespone simpleRespone = new SimpleRespone();
            simpleRespone.data = rsp;
            respone = simpleRespone;

            return true;
        }
    }
}
