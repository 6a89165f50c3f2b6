/*
 * Client for the quick drug-purchase server. Requests go to paths under a base URL read from
 * FastPresConfig.xml, and success means the reply's string resultCode equals "0". One
 * HttpWebService per instance serves every call, and GetInstance hands out a single lazily created
 * instance. UpdateStatus and UpdateDocStatus post audit outcomes, GetBusiDetail fetches an order,
 * and SendMessage posts openId, busiId and custName to applet/sendMsg.ft.
 */
using BusinessModule.WebService;
using Common.Tools;
using System;
using System.Collections.Generic;

namespace RALTEVEX.Trade.OldWebService
{
    /// <summary>
    /// 快速购药
    /// </summary>
    public class FastPresService
    {
        static FastPresService instance;


        public static FastPresService GetInstance()
        {
            if (instance == null)
            {
                instance = new FastPresService();
            }
            return instance;
        }

        /// <summary>
        /// 服务器的URL
        /// </summary>
        public string sBaseUrl = ConfigHelper.GetXmlConfig("FastPresConfig.xml", "ServerUrl");
        HttpWebService web = new HttpWebService();
        /// <summary>
        /// The base URL and web client come from field initializers, so the configuration file is
        /// read each time an instance is constructed; paths are concatenated, so the base needs a
        /// trailing slash.
        /// </summary>
        public FastPresService()
        {

        }
        /// <summary>
        /// 向公众号服务器发送消息
        /// </summary>
        /// <param name="openId"></param>
        /// <param name="busiId"></param>
        /// <param name="custName"></param>
        /// <returns></returns>
        public bool SendMessage(string openId, long busiId, string custName)
        {
            string sUrl = sBaseUrl + "applet/sendMsg.ft";
            FastPresRequest req = new FastPresRequest();
            req.openId = openId;
            req.busiId = busiId;
            req.custName = custName;
            RALTEVEX.Domain.WebService.Result<Object> oRes = null;
            web.PostHttpData<FastPresRequest, RALTEVEX.Domain.WebService.Result<Object>>(sUrl, req, ref oRes, 15000);
            // A null oRes makes this comparison false, as does any resultCode other than the exact
            // string "0".
            return oRes?.resultCode == "0";
        }
        /// <summary>
        /// 买药更新订单信息
        /// </summary>
        /// <param name="status"></param>
        /// <param name="pharAcct"></param>
        /// <param name="pharName"></param>
        /// <param name="reason"></param>
        /// <param name="busiId"></param>
        /// <param name="fastBusiId"></param>
        /// <returns></returns>
        public bool UpdateStatus(int status, string pharAcct, string pharName, string reason, long busiId, string fastBusiId)
        {
            string sUrl = sBaseUrl + "inside/updateStatus.ft";

            FastPresUpdateRequest req = new FastPresUpdateRequest();
            req.status = status;
            req.pharmAcct = pharAcct;
            req.pharmName = pharName;
            // Names differ between parameters and request: reason goes to result, the numeric
            // busiId to pcBusiId, and the string fastBusiId to busiId.
            req.result = reason;
            req.pcBusiId = busiId;
            req.busiId = fastBusiId;
            RALTEVEX.Domain.WebService.Result<Object> oRes = null;
            web.PostHttpData<FastPresUpdateRequest, RALTEVEX.Domain.WebService.Result<Object>>(sUrl, req, ref oRes, 15000);
            return oRes?.resultCode == "0";
        }
        public bool GetBusiDetail(long busiId, ref FastPresDetail detail)
        {
            string sUrl = sBaseUrl + string.Format("inside/busiDetail.ft?busiId={0}", busiId);
            RALTEVEX.Domain.WebService.Result<FastPresDetail> oRes = null;
            // The only GET call here: busiId goes in the query string and no body is sent.
            web.GetHttpData<RALTEVEX.Domain.WebService.Result<FastPresDetail>>(sUrl, ref oRes, 15000);
            detail = oRes?.result;
            return oRes?.resultCode == "0";
        }
        /// <summary>
        /// 更新医生、药师审核状态
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public bool UpdateDocStatus(FastPresAuthParam param)
        {
            string sUrl = sBaseUrl + "inside/updateDocStatus.ft";
            RALTEVEX.Domain.WebService.Result<Object> oRes = null;
            web.PostHttpData<FastPresAuthParam, RALTEVEX.Domain.WebService.Result<Object>>(sUrl, param, ref oRes, 15000);
            return oRes?.resultCode == "0";
        }

        /// <summary>
        /// Converts drug rows into audit parameters, tagging every row with the same busiId; a null
        /// input gives null, not an empty list.
        /// </summary>
        private List<FastPresAuthDrugParam> FastPresDrugsToDrugsParam(List<FastPresDrug> drugs, long busiId)
        {
            if (drugs == null)
                return null;
            List<FastPresAuthDrugParam> drugsParam = new List<FastPresAuthDrugParam>();
            foreach (FastPresDrug drug in drugs)
            {
                Double drugNum = 0;
                // TryParse leaves 0 when the text does not parse, so "2.5" becomes 2.5 while "" or
                // "abc" become 0; parsing follows the current culture's number format.
                Double.TryParse(drug.drugNum, out drugNum);
                FastPresAuthDrugParam p = new FastPresAuthDrugParam()
                {
                    busiId = busiId,
                    id = drug.drugId,
                    dosage = drug.dosage,
                    drugNum = drugNum,
                    drugUnit = drug.drugUnit
                };
                drugsParam.Add(p);
            }
            return drugsParam;
        }

    }
}
