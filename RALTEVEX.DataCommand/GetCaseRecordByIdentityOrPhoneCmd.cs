/*
 * A list of case record items is fetched from the APPM web service using a PhoneParam carried as
 * the request's data. Each failed precondition and any nonzero service status throws an exception
 * instead of returning false.
 */
#region namespace

using System;
using System.Collections.Generic;
using BusinessModule.WebService;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;

#endregion
namespace RALTEVEX.DataCommand
{
    public class GetCaseRecordByIdentityOrPhoneCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsInit())
            {
                throw new Exception("GetCaseRecordByIdentityOrPhoneCmd 获取电子处方病历记录失败 未初始化");
            }

            SimpleRequest simpleRequest = request as SimpleRequest;
            if (simpleRequest?.data == null)
            {
                throw new Exception("获取电子处方病历记录失败 GetCaseRecordByIdentityOrPhoneCmd simpleRequest?.data == null");
            }

            // If data holds some other type, this is null and is still passed to the service.
            PhoneParam phone = simpleRequest.data as PhoneParam;

            // Starts null; the service fills it through the ref parameter.
            List<CaseRecordItem> rsp = null;
            int iRet = APPMWebService.GetInstance().GetCaseRecordByIdentityOrPhone(phone, ref rsp);

            if (iRet != 0)
            {
                throw new Exception("GetCaseRecordByIdentityOrPhoneCmd 获取电子处方病历记录失败 " + iRet);
            }

            SimpleRespone simpleRespone = new SimpleRespone();
            // The list is returned as the service left it, and stays null if the service never
            // assigned the ref argument.
            simpleRespone.data = rsp;
            respone = simpleRespone;

            return true;
        }
    }
}
