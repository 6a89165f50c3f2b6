/*
 * Start and end commands for the pharmacist's C-mode business, backed by FastPresService. The
 * receive command notifies the dispatch service and then loads the FastPresDetail for
 * paras["busiId"]. The end command clears the shared StatusInfoDmn flags, uploads the
 * authorization status with retries, reports an end code chosen by the outcome, and always calls
 * PharmacistFree. Both throw when StatusInfoDmn.Instance.isInit is false.
 */
using System;

using RALTEVEX.Command;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using BusinessModule;

using RALTEVEX.Trade.OldWebService;
using RALTEVEX.Log;

using RALTEVEX.Busi.Manager;

using Common.Tools;

namespace RALTEVEX.HandleCommand
{
    /// <summary>
    /// C模式药师接收业务命令
    /// </summary>
    public class ModeCReceiveTaskCmd : AbstractCommand
    {
        override protected bool DoWork(RALTEVEX.Domain.Command.ICommandRequest request, ref RALTEVEX.Domain.Command.ICommandRespone respone)
        {
            if (!StatusInfoDmn.Instance.isInit)
            {
                throw new Exception("尚未初始化", null);
            }
            var simpleReq = request as SimpleRequest;
            if (simpleReq == null)
                return false;

            // Must be a boxed long. It is read before the dispatch notification, so a bad value
            // fails without calling PharmacistReceiveTask.
            long busiId = (long)simpleReq.paras["busiId"];

            //业务药师开始，通知调度服务
            int retValue = ConsultSDK.PharmacistReceiveTask("0", "");
            if (retValue != 0)
            {
                throw new Exception("调用调度服务接口开始业务失败", null);
            }

            //获取业务
            var info = new FastPresDetail();
            // A lookup failure throws after the dispatch service has already been told the task
            // started.
            if (!FastPresService.GetInstance().GetBusiDetail(busiId, ref info))
            {
                throw new Exception("获取C模式处方业务数据失败");
            }

            var rsp = new SimpleRespone();
            rsp.data = info;
            respone = rsp;
            return true;
        }
    }

    /// <summary>
    /// C模式药师业务结束命令
    /// </summary>
    public class ModeCEndTaskCmd : AbstractCommand
    {
        /// <summary>
        /// The flags are reset before the request is checked. The finally block reports -1 after a
        /// successful approved upload, 0 after any other successful upload, and 2 for early returns
        /// or exceptions. PharmacistFree is called last in every case.
        /// </summary>
        protected override bool DoWork(RALTEVEX.Domain.Command.ICommandRequest request, ref RALTEVEX.Domain.Command.ICommandRespone respone)
        {
            bool success = false;
            bool isApprove = false;//审核是否通过
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                {
                    throw new Exception("尚未初始化", null);
                }

                //关闭手势识别功能
                if (BusinessModule.LightSdk.GetInstance().IsLighting)
                    BusinessModule.LightSdk.GetInstance().StopLight();
                //取消接业务的通知框
                StatusInfoDmn.Instance.isAssign = false;
                //重置是否是业务中状态
                StatusInfoDmn.Instance.IsInBusiness = false;

                var simpleReq = request as SimpleRequest;
                if (simpleReq == null)
                {
                    return success;
                }
                var param = simpleReq.data as FastPresAuthParam;
                // 0 is the approval the consult window sends (2 is its rejection); approval ends with code -1.
                if (param.status == 0)//业务医生鉴权
                    isApprove = true;
                //业务医生鉴权上传
                try
                {
                    // Makes at most three calls. A false result is retried once after 100 ms, and
                    // an exception from either of those calls leads to one more attempt in the
                    // catch, whose own exception propagates.
                    success = FastPresService.GetInstance().UpdateDocStatus(param);
                    if (!success)
                    {
                        System.Threading.Thread.Sleep(100);
                        success = FastPresService.GetInstance().UpdateDocStatus(param);
                    }
                }
                catch
                {
                    success = FastPresService.GetInstance().UpdateDocStatus(param);
                }
                // A final false becomes an exception, and the finally block then reports code 2.
                if (!success)
                {
                    throw new Exception("保存C模式处方业务数据失败");
                }
                return success;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (success)
                {
                    if (isApprove)
                        ConsultSDK.PharmacistEndTask(-1);//业务药师审核通过，业务结束，通知调度服务
                    else
                        ConsultSDK.PharmacistEndTask(0);//业务药师业务结束，通知调度服务
                }
                else
                {
                    ConsultSDK.PharmacistEndTask(2);//处理异常，业务结束，通知调度服务
                }

                //药师的业务结束，挂起C模式
                ConsultSDK.PharmacistFree();
            }
        }
    }
}
