/*
 * Pushes patient data to the business backend: binds the current business to the patient's phone
 * when its type pair requires a phone check, and sends the patient's case record asynchronously,
 * logging only failures.
 */
using BusinessModule.WebService;
using Common.Tools;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using System;

namespace RALTEVEX.Busi.Manager
{
	public partial class OldCmmandExecutor
	{
		private void BindBusiByPhone()
		{
			// Both primary and secondary business types decide whether binding runs.
			bool b=IocFactory.ConsultWndFactory.Instance.GetIsPhoneNeedCheck(BusinessDmn.Instance.busiType.ToString(), BusinessDmn.Instance.secBusinessType.ToString());
			if (b)
			{
				string phone = RALTEVEX.Domain.PatientDmn.Instance.Phone;
				if (!string.IsNullOrEmpty(phone))
				{
					var iRet = appm.BindBusinessByPhone(BusinessDmn.Instance.busiId, phone);
					// Only a zero return is logged; any other result passes silently.
					if (iRet == 0)
					{
						PelveNo.Instance.WriteLog($"BindBusinessByPhone {phone} 成功");
					}
				}
				else
				{
					PelveNo.Instance.WriteLog("BindBusinessByPhone phone为空, 失败。");
				}
			}
			
		}

		/// <summary>
		/// 保存用户病历信息
		/// </summary>
		private void SaveCaseInfo()
		{
			SimpleRequest rq = new SimpleRequest();
			var caseInfo = PatientDmn.Instance.ToCaseInfo();
			// If ToCaseInfo returns null, both keys are still added with null values.
			rq.paras.Add("caseRecord", caseInfo?.caseRecord);
			rq.paras.Add("caseInfo", caseInfo?.caseInfo);
			BusinessWrapper.AsyncExecute("SaveCaseRecord", rq, (ICommandRespone rsp, bool result, Exception error) => {
				if (!result)
				{
					BusinessLog.GetLog().WriteLog($"保存用户病历失败", error?.Message);
				}
			});
		}
	}
}
