/*
 * Reads a business ID from the request, asks the APPM web service to fill a BusiSignVo, and wraps
 * it in a SimpleRespone. DoWork returns false and leaves the response untouched when StatusInfoDmn
 * is not initialised or the request is not a SimpleRequest.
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
    /// Reads the signature status of one business record.
    /// </summary>
    class GetBusiSignStatusCmd : AbstractCommand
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

            // The "busiId" entry read below must be a boxed long; a boxed int or a missing key
            // throws instead of returning false.
            SimpleRespone rsp = new SimpleRespone();
            //取出请求参数
            long busiId = (long)simpleRequest.paras["busiId"];
            BusiSignVo busiSign = new BusiSignVo();
            // The service fills busiSign through ref, and only a return code of 0 counts as
            // success.
            int iRet = APPMWebService.GetInstance().GetBusiSignStatus(busiId, ref busiSign);

            // A non-zero code throws, so no response is set on failure.
            if (iRet != 0)
            {
                throw new Exception("获取业务签名状态失败," + iRet);
            }

            rsp.data = busiSign;
            respone = rsp;
            return true;
        }
    }
}
