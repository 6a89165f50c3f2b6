/*
 * Start and end commands for the business served by ELeMePresService. The receive command tells
 * the dispatch service the pharmacist has started, then loads the business for the logged-in
 * DoctorDmn account. The end command clears the shared StatusInfoDmn flags, reports end code 0,
 * saves the prescription if one was sent, and calls PharmacistFree in its finally block. Both
 * throw when StatusInfoDmn.Instance.isInit is false.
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
using RALTEVEX.Domain.Common;

namespace RALTEVEX.HandleCommand
{
    /// <summary>
    /// 饿了么药师接收业务命令
    /// </summary>
    public class ElemeReceiveTaskCmd : AbstractCommand
    {
        /// <summary>
        /// The dispatch service is notified before the lookup, so a lookup failure throws after
        /// PharmacistReceiveTask has already returned 0. The request itself is never read.
        /// </summary>
        override protected bool DoWork(RALTEVEX.Domain.Command.ICommandRequest request, ref RALTEVEX.Domain.Command.ICommandRespone respone)
        {
            if (!StatusInfoDmn.Instance.isInit)
            {
                throw new Exception("尚未初始化", null);
            }

            //业务药师开始，通知调度服务
            int retValue = ConsultSDK.PharmacistReceiveTask("0", "");
            if (retValue != 0)
            {
                throw new Exception("调用调度服务接口开始业务失败", null);
            }
            //获取业务
            var info = new ELeMeGetBusiInfoRsp();
            retValue = BusinessModule.WebService.ELeMePresService.GetInstance().getBusinessInfo(DoctorDmn.Instance.account, ref info);
            if (retValue != 0)
            {
                throw new Exception(string.Format("获取饿了么业务数据失败，错误码：{0}。", retValue), null);
            }
            var simpleRsp = new SimpleRespone();
            simpleRsp.data = info;
            respone = simpleRsp;
            return true;
        }
    }

    /// <summary>
    /// 饿了么药师业务结束命令
    /// </summary>
    public class ElemeEndTaskCmd : AbstractCommand
    {
        /// <summary>
        /// End code 0 is sent before the save, so the dispatch service sees the end even if saving
        /// then fails. Request data that is not an ELeMeSavePresReq skips the save and returns
        /// true.
        /// </summary>
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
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
                //业务药师业务结束，通知调度服务
                BusinessModule.ConsultSDK.PharmacistEndTask(0);

                //保存药方信息到his
                var req = (request as SimpleRequest)?.data as ELeMeSavePresReq;
                if (req != null)
                {
                    string errMsg = "";
                    // Any nonzero return code becomes an exception.
                    var retValue = BusinessModule.WebService.ELeMePresService.GetInstance().SavePrescription(req, ref errMsg);
                    if(retValue != 0)
                    {
                        throw new Exception("保存饿了么业务数据失败", null);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                ConsultSDK.PharmacistFree();
            }
        }
    }
}
