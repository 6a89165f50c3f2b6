/*
 * Returns the pharmacist to the free state in the dispatch service when BusinessDataMng allows it.
 * It calls PharmacistSetReview(false) up to three times, returning true on the first zero result
 * or false after three nonzero ones. When the free state is not allowed, a waiting pause with a
 * zero wait count is completed through FinallyPause, the leave and pause flags are logged, and the
 * command returns true.
 */
using System;

using RALTEVEX.Command;

using RALTEVEX.Log;

using Common.Tools;

using RALTEVEX.Domain;


using BusinessModule;

namespace RALTEVEX.HandleCommand
{
    /// <summary>
    /// 药师状态设为空闲命令SetFreeFormHisPresc
    /// </summary>
    public class SetFreeFromHisPresCmd : AbstractCommand
    {
        protected override bool DoWork(RALTEVEX.Domain.Command.ICommandRequest request, ref RALTEVEX.Domain.Command.ICommandRespone respone)
        {
            if (!StatusInfoDmn.Instance.isInit)
            {
                throw new Exception("尚未初始化", null);
            }

            if (BusinessDataMng.Instance.IsCanSetHisFreeState())
            {
                // The attempts run back to back with no delay. For example, results 1 then 0 stop
                // after the second call and return true.
                for (int i = 0;i < 3;i++)
                {
                    var retVal = ConsultSDK.PharmacistSetReview(false);
                    if (0 == retVal)
                    {
                        PelveNo.Instance.WriteLog("设置恢复空闲状态 PharmacistSetReview(false) 调用成功!", PelveNoTypeEnum.None);
                        return true;
                    }
                }
                PelveNo.Instance.WriteLog("设置恢复空闲状态 PharmacistSetReview(false) 调用失败!", PelveNoTypeEnum.None);
                return false;
            }
            else
            {
                // FinallyPause runs only when a pause is waiting and BusinessDmn.Instance.waitNum
                // is exactly zero.
                if (BusinessDataMng.Instance.IsWaitPause() && BusinessDmn.Instance.waitNum == 0)
                {
                    BusinessDataMng.Instance.FinallyPause();
                }
                PelveNo.Instance.WriteLog(string.Format("设置恢复空闲状态，但当前IsLeave：{0}、IsPause：{1}、IsWaitPause：{2}，不再调用PharmacistSetReview！", 
                            BusinessDataMng.Instance.IsLeave(), BusinessDataMng.Instance.IsPause(), BusinessDataMng.Instance.IsWaitPause()), PelveNoTypeEnum.None);
            }
            return true;
        }
    }
}
