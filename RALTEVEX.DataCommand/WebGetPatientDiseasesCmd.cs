/*
 * Fetches a patient's chronic-disease diagnoses from the social-insurance web service by ID card
 * number and returns the list as response data. Like SaveCaseRecordCmd, it checks StatusInfoDmn
 * rather than BusinessDataMng. Unlike the other handlers, it throws on a request that is not a
 * SimpleRequest. Every exception raised inside is written to the business log and then rethrown.
 */
using System;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using System.Collections.Generic;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Log;

namespace RALTEVEX.DataCommand
{
    internal class WebGetPatientDiseasesCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone response)
        {
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                {
                    return false;
                }
                SimpleRequest paras = request as SimpleRequest;
                if (!(request is SimpleRequest))
                {
                    throw new Exception("社保业务获取用户慢病诊断失败，请求参数为空");
                }
                string idCardNo = paras.paras["idCardNo"].ToString();

                var diseases = new List<SdybDisease>();
                // The list starts empty and is filled through the ref argument. Any nonzero result
                // counts as failure and becomes an exception carrying the code.
                var result = BusinessModule.WebService.APPMWebService.GetInstance().GetSdybPatientDisease(idCardNo, ref diseases);
                if(result != 0)
                {
                    throw new Exception($"社保业务获取用户慢病诊断失败，错误码：{result}。");
                }

                response = new SimpleRespone();
                ((SimpleRespone)response).data = diseases;

               return true;
            }
            catch(Exception ex)
            {
                PelveNo.Instance.WriteLog(ex.ToString(), PelveNoTypeEnum.businessLog);
                throw ex;
            }
        }
    }
}
