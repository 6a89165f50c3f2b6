/*
 * Base herb drug records for a list of drug ids are looked up through the remote database service.
 * A missing or empty id list skips the remote call and yields an empty list with a false return. A
 * nonzero status from the service throws.
 */
using System;
using System.Collections.Generic;
using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using BusinessModule.WebService;
using RALTEVEX.Domain.WebService;

namespace RALTEVEX.DataCommand
{
    class GetBaseDrugByIdsCmd:AbstractCommand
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
            List<DBDrugChineseHerbInfo> lstDrugsInfo = new List<DBDrugChineseHerbInfo>();
            //取出请求参数
            List<int> drugids = simpleRequest.paras["drugIdList"] as List<int>;
            // The ids must be stored as List<int> under drugIdList; any other type fails the
            // as-cast and, like an empty list, takes the else branch.
            if (drugids!=null && drugids.Count>0)
            {
                int iRet = RemoteDBService.GetInstance().GetBaseDrugByIds(drugids, ref lstDrugsInfo);
                if (iRet != 0)
                {
                    throw new Exception("获取业务签名状态失败," + iRet);
                }

                rsp.data = lstDrugsInfo;
                respone = rsp;
                return true;
            }
            else
            {
                // The caller still receives a response holding the empty list even though DoWork
                // reports false.
                rsp.data = lstDrugsInfo;
                respone = rsp;
                return false;
            }
            
        }
    }
}
