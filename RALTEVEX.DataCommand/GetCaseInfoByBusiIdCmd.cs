/*
 * Checks StatusInfoDmn readiness and the request type, reads a business ID, and asks the APPM web
 * service to fill a CaseBaseInfo, which becomes the SimpleRespone data. If either check fails, it
 * returns false without touching the response.
 */
using System;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using BusinessModule.WebService;
using RALTEVEX.Domain.WebService;

namespace RALTEVEX.DataCommand
{
    /// <summary>
    /// Loads base case information for one business ID.
    /// </summary>
    class GetCaseInfoByBusiIdCmd : AbstractCommand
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

            // The "busiId" entry below is unboxed straight to long, so a boxed int or a missing
            // key throws.
            SimpleRespone rsp = new SimpleRespone();
            //取出请求参数
            long busiId = (long)simpleRequest.paras["busiId"];
            CaseBaseInfo info = new CaseBaseInfo();

            // info starts as an empty CaseBaseInfo, and the service fills it through ref before
            // the return code is checked.
            int iRet = APPMWebService.GetInstance().GetCaseInfoByBusiId(busiId,ref info);

            // Any non-zero code throws with the code appended and leaves the response unset.
            if (iRet != 0)
            {
                throw new Exception("获取体检报告失败," + iRet);
            }

            rsp.data = info;
            respone = rsp;
            return true;
        }
    }
}
