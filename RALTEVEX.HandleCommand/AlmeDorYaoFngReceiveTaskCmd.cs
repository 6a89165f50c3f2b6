/*
 * Four command handlers for the BravoLor prescription business. The receive command loads the
 * business detail and then tells the dispatch service that the pharmacist has started. The
 * drug-instruction command returns a URL from BravoLorService. The end command resets the shared
 * StatusInfoDmn flags, uploads the doctor prescription status with retries, and reports an end
 * code to the dispatch service. The audit command saves the pharmacist's audit result, forwards it
 * to the dispatch service and writes a regulator log line. All four require
 * StatusInfoDmn.Instance.isInit and read their inputs from a SimpleRequest, either from paras keys
 * or from its data object.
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
    /// 药方药师接收业务命令
    /// </summary>
    public class BravoLorReceiveTaskCmd : AbstractCommand
    {
        /// <summary>
        /// The detail is fetched before the dispatch service is notified, so a failed lookup throws
        /// before PharmacistReceiveTask is called. Both failures are exceptions, while a request
        /// that is not a SimpleRequest returns false and leaves respone unset.
        /// </summary>
        override protected bool DoWork(RALTEVEX.Domain.Command.ICommandRequest request, ref RALTEVEX.Domain.Command.ICommandRespone respone)
        {
            if (!StatusInfoDmn.Instance.isInit)
            {
                throw new Exception("尚未初始化", null);
            }
            var simpleReq = request as SimpleRequest;
            if (simpleReq == null)
                return false;
            // The value must be a boxed long. The unboxing cast throws for a boxed int such as 5,
            // and throws for null.
            long busiId = (long)simpleReq.paras["busiId"];
            //获取业务
            var info = new BravoLorPresInfo();
            if (!BravoLorService.GetInstance().GetBusiDetail(busiId, ref info))
            {
                throw new Exception("获取药房网处方业务数据失败");
            }
            //业务药师开始，通知调度服务
            int retValue = ConsultSDK.PharmacistReceiveTask("0", "");
            if (retValue != 0)
            {
                throw new Exception("调用调度服务接口开始药房网业务失败", null);
            }
            var rsp = new SimpleRespone();
            // On success the response carries the BravoLorPresInfo that GetBusiDetail filled in.
            rsp.data = info;
            respone = rsp;
            return true;
        }
    }

    /// <summary>
    /// 获取西药药品详情
    /// </summary>
    public class YaoFangGetDrugInstructCmd : AbstractCommand
    {
        /// <summary>
        /// Returns false without assigning respone when the request is not a SimpleRequest or its
        /// data is not a GetDrugInstructReq. Otherwise it returns the service result, and the
        /// response holds the URL, which stays null if the service leaves it unset.
        /// </summary>
        protected override bool DoWork(RALTEVEX.Domain.Command.ICommandRequest request, ref RALTEVEX.Domain.Command.ICommandRespone respone)
        {
            bool success = false;
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                {
                    throw new Exception("尚未初始化", null);
                }

                var simpleReq = request as SimpleRequest;
                if (simpleReq == null)
                    return success;
                var param = simpleReq.data as GetDrugInstructReq;
                if (param == null)
                    return success;

                string url = null;
                success = BravoLorService.GetInstance().GetDrugInstruct(param, ref url);
                var rsp = new SimpleRespone();
                rsp.data = url;
                respone = rsp;
                return success;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }

    /// <summary>
    /// 药方药师业务结束命令
    /// </summary>
    public class BravoLorEndTaskCmd : AbstractCommand
    {
        /// <summary>
        /// The light session and the assign and in-business flags are reset before the request is
        /// checked, so they are cleared even for invalid input. The finally block always reports to
        /// the dispatch service. It sends -1 or 0 after a successful upload, and 2 after early
        /// false returns or any exception.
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
                var doctorPres = simpleReq.data as BravoLorDoctorPres;
                if (doctorPres == null)
                {
                    return success;
                }
                // rpStatus 2 selects end code -1 in the finally block. Any other status ends with
                // 0 once the upload succeeds.
                if (doctorPres.rpStatus == 2)
                    isApprove = true;
                //医生医嘱审核-状态上传
                try
                {
                    // Makes at most three calls. A false result is retried once after 100 ms, and
                    // an exception from either of those calls leads to one more call in the catch,
                    // whose own exception propagates with success still false.
                    success = BravoLorService.GetInstance().UpdateDoctorPres(doctorPres);
                    if (!success)
                    {
                        System.Threading.Thread.Sleep(100);
                        success = BravoLorService.GetInstance().UpdateDoctorPres(doctorPres);
                    }
                }
                catch
                {
                    success = BravoLorService.GetInstance().UpdateDoctorPres(doctorPres);
                }
                // A final false becomes an exception, so a valid request ends either in true or in
                // a thrown error.
                if (!success)
                {
                    throw new Exception("保存药房网处方业务数据失败");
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
            }
        }
    }

    /// <summary>
    /// 药房审核处方
    /// </summary>
    public class RHYaoFangPharUpdatePresCmd : AbstractCommand
    {
        /// <summary>
        /// id must be a boxed long and rpStatus a boxed int, while the string keys become null if
        /// absent or not strings. Any failure is written to both logs with
        /// BusinessDmn.Instance.originBusiId and then rethrown.
        /// </summary>
        protected override bool DoWork(RALTEVEX.Domain.Command.ICommandRequest request, ref RALTEVEX.Domain.Command.ICommandRespone respone)
        {
            try
            {
                if(!StatusInfoDmn.Instance.isInit)
                {
                    throw new Exception("尚未初始化");
                }
                var simpleReq = request as SimpleRequest;
                if(simpleReq == null)
                {
                    throw new Exception("请求参数为空");
                }

                var param = new BravoLorPharAuditPres();
                param.id = (long)simpleReq.paras["id"];
                param.pharmacistAccount = simpleReq.paras["pharmacistAccount"] as string;
                param.pharmacistName = simpleReq.paras["pharmacistName"] as string;
                param.rpStatus = (int)simpleReq.paras["rpStatus"];
                param.notPassReason = simpleReq.paras["reason"] as string;
                PelveNo.Instance.WriteLog(string.Format("BravoLorService UpdatePharPres id:{0},rpStatus:{1}, Account:{2}, reason:{3};", param.id,
                                            param.rpStatus, param.pharmacistAccount, param.notPassReason), PelveNoTypeEnum.None);

                // The dispatch service is told only after the save succeeds. Its message joins
                // url, id, rpStatus and reason with '|', so url "u", id 42, rpStatus 3 and a null
                // reason give "u|42|3|".
                if (!BravoLorService.GetInstance().UpdatePharPres(param))
                {
                    throw new Exception("更新药房网处方审核状态失败");
                }

                //药师审核处方，通知调度服务
                ConsultSDK.PharmacistPrescriptionCheckResult((simpleReq.paras["url"] as string) +
                    '|' + simpleReq.paras["id"] + '|' + ((int)simpleReq.paras["rpStatus"]).ToString() + '|' + simpleReq.paras["reason"]);

                // rpStatus 3 is logged as passed, and every other value as not passed.
                string result = param.rpStatus == 3 ? "通过" : "不通过";
                RegulatorLog.GetLog().WriteLog(string.Format("账号\"{0}\"审核处方成功，业务id：{1} ，审核结果：{2}。", DoctorDmn.Instance.account, param.id, result));

                return true;
            }
            catch (Exception e)
            {
                PelveNo.Instance.WriteLog(e.ToString(), PelveNoTypeEnum.None);
                RegulatorLog.GetLog().WriteLog(string.Format("账号\"{0}\"审核处方失败，业务id：{1} ，失败原因：{2}。",
                                                DoctorDmn.Instance.account, Domain.BusinessDmn.Instance.originBusiId, e.Message));
                throw e;
            }
        }
    }
}
