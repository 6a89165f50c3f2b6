/*
 * Fetches a health-check report link for a mobile number from the web service and returns it as
 * the response data. It has two failure paths: an uninitialised state or a request that is not a
 * SimpleRequest returns false, while an empty link throws.
 */
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using System;

using BusinessModule.WebService;

namespace RALTEVEX.DataCommand
{
    /// <summary>
    /// 获取有云体检报告链接
    /// </summary>
    public class GetYouYunOpenUrlCmd : Command.AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!BusinessDataMng.Instance.IsInit())
            {
                return false;
            }

            SimpleRequest paras = request as SimpleRequest;
            if (paras == null)
            {
                return false;
            }
            SimpleRespone simpleRespone = new SimpleRespone();

            string mobile = paras.paras["mobile"] as string;

            string url = "";
            // The link comes back through the ref argument. It starts empty so the check below can
            // tell that nothing was filled in.
            APPMWebService.GetInstance().GetYouYunOpenUrl(mobile, ref url);
            if (string.IsNullOrEmpty(url))
            {
                throw new Exception("获取体检报告失败");
            }
            simpleRespone.data = url;
            respone = simpleRespone;
            return true;
        }
    }
}
