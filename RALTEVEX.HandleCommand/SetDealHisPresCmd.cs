using System;
using RALTEVEX.Command;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain;
using BusinessModule;
using RALTEVEX.Busi.Manager;
using RALTEVEX.Log;

namespace RALTEVEX.HandleCommand
{
    /// <summary>
    /// 设置药师处理历史业务的处方
    /// </summary>
    public class SetDealHisPresCmd : AbstractCommand
    {
        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="request"></param>
        /// <param name="respone"></param>
        /// <returns></returns>
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            // Without initialization this command throws rather than returning false, so the
            // caller sees a failure distinct from a refused state change.
            if (!Domain.StatusInfoDmn.Instance.isInit)
            {
                throw new Exception("尚未初始化");
            }

            // The state change is only requested when the business layer allows it; otherwise
            // nothing is sent and false is returned.
            if (Domain.BusinessDataMng.Instance.IsCanSetHisPresState())
            {
                int iRet = ConsultSDK.PharmacistSetReview(true);
                // Only a return of 0 counts as success, as for every call of the SDK; any other
                // value is logged and reported as false.
                if (iRet == 0)
                {
                    PelveNo.Instance.WriteLog("设置处理历史业务状态 PharmacistSetReview(true) 调用成功!", PelveNoTypeEnum.None);
                    return true;
                }
                else
                {
                    PelveNo.Instance.WriteLog(string.Format("设置处理历史业务状态 PharmacistSetReview(true) 调用失败! iRet={0}", iRet), PelveNoTypeEnum.None);
                    return false;
                }

            }
            else
            {
                PelveNo.Instance.WriteLog("当前正在业务中/排队人数大于0/正在等待业务结束/已经暂离或者离开，不能设置处理历史业务状态!", PelveNoTypeEnum.None);
                return false;
            }
        }
    }
}
