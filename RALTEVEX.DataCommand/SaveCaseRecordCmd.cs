/*
 * Saves a case record together with its patient info through the web service, after cleaning the
 * patient's identity and phone fields. An ID number or phone that fails its format check is
 * blanked rather than rejected. The save goes ahead only when at least one of the two checks
 * passes. A nonzero code from the service becomes an exception, and on success the response is
 * left as the caller passed it.
 */
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Utility;
using System;

namespace RALTEVEX.DataCommand
{
    class SaveCaseRecordCmd : Command.AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            //requestparms:{		
            //         caseRecord:
            //         caseInfo:
            //	},
            if (!Domain.StatusInfoDmn.Instance.isInit)
            {
                return false;
            }
            var paras = request as SimpleRequest;
            if (paras == null)
            {
                return false;
            }
            CaseRecord record = paras.paras["caseRecord"] as CaseRecord;
            CaseInfo info = paras.paras["caseInfo"] as CaseInfo;
            if (!string.IsNullOrEmpty(info.identity)
                && !RALTEVEX.Utility.IDCardNoCheckImp.CheckIDCardNo(info.identity)
                )
            {
                info.identity = "";
            }

            if (!string.IsNullOrEmpty(info.phone)
                && !RALTEVEX.Utility.IDCardNoCheckImp.CheckPhoneNo(info.phone)
                )
            {
                info.phone = "";
            }

            // This runs after the blanking above, so a field cleared there is checked again in its
            // emptied form. The request is refused only when neither check passes.
            if(!RALTEVEX.Utility.IDCardNoCheckImp.CheckIDCardNo(info.identity)
                && !RALTEVEX.Utility.IDCardNoCheckImp.CheckPhoneNo(info.phone)
                )
            {
                throw new Exception("电子病历的身份证号与手机号格式都不正确！");
            }

            int code = BusinessModule.WebService.APPMWebService.GetInstance().SaveCaseRecordAndInfo(record, info);
            if (code != 0)
            {
                throw new Exception("保存病历信息失败" + code);
            }

            return true;
        }
    }
}
