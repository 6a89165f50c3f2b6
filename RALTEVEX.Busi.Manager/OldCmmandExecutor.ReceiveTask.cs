/*
 * Starts a pharmacist's consultation business, then brings up its dispatch and media connection.
 * It checks initialisation and picks one start path by business kind (app, offline PC, WX, B-mode
 * app or mini-program). Each path calls `appm` or a partner service to get a business id (and
 * sometimes a code). It then calls `ConsultSDK.PharmacistReceiveTask` with a small JSON payload
 * and stores the id in `BusinessDmn`. Last, it either joins an Agora channel and waits on
 * `agChannelEvent`, or opens a UDP connection. All state is read from and written to shared
 * singletons (`BusinessDmn`, `UserDmn`, `StoreDmn`, `DoctorDmn`, `StatusInfoDmn`), so their fields
 * must be filled before this runs.
 */
using System;
using System.Linq;
using System.Timers;
using BusinessModule;
using Common.Tools;
using RALTEVEX.Busi.Poster;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Trade.OldWebService;
using Model.Delivery;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RALTEVEX.Busi.Manager
{
    public partial class OldCmmandExecutor
    {
        /// <summary>
        /// Returns true on success and never returns false; every failure is raised as an exception
        /// carrying a message for the caller. The `response` argument is not touched here.
        /// </summary>
        public bool HandleReceiveTask(OldCommand cmd, ref object response)
        {
            try
            {
                // Nothing below may run before initialisation, because every branch reads the
                // shared domain singletons.
                if (!StatusInfoDmn.Instance.isInit) throw new Exception("尚未初始化");

                // Both start with -1 so that a branch that never assigns them fails a later check:
                // `busiId` is caught by the `<= 0` test, and `result` is caught by the success
                // checks in the branches that test it.
                long busiId = -1;
                int result = -1;
                // The doctor's full name from this object is sent with every start call.
                Doctor doc = DoctorDmn.Instance.ConvertToDoctor();
                // This is set before any service call, so an exception anywhere below leaves the
                // end status at 0.
                BusinessDmn.Instance.endStatus = 0;//非正常结束状态
                if (BusinessDmn.Instance.IsAppBusiness())
                {
                    // The app path needs the user's flag, so a missing user id stops the start
                    // early.
                    if (UserDmn.Instance.ID == null) throw new Exception("获取用户信息失败");
                    int startType = 0;
                    long orderId = -1;
                    startType = BusinessDmn.Instance.startType;
                    // The order id sent to the server depends on how the business was started:
                    // measure and external-order starts share `measureId`, and treat starts use
                    // `treatId`. Any other start type keeps -1.
                    if(startType == (int)StartType.Measure || startType == (int)StartType.ExtOrder)
                    {
                        orderId = BusinessDmn.Instance.measureId;
                    }
                    else if(startType == (int)StartType.Treat)
                    {
                        orderId = BusinessDmn.Instance.treatId;
                    }
                    else if (startType == (int)(StartType.ViewCheck))
                    {
                        // `checkId` is either a bare number or a URL-like string. Any parse error
                        // (null, non-numeric, or beyond int range) is swallowed, and `orderId`
                        // stays -1.
                        try
                        {
                            // A string with no "http" in it is treated as the id itself. For
                            // example, "4521" gives `orderId` 4521.
                            if (BusinessDmn.Instance.checkId.LastIndexOf("http") == -1)
                            {
                                orderId = Convert.ToInt32(BusinessDmn.Instance.checkId);
                            }
                            else
                            {
                                // The string is split on '&', and the first piece containing
                                // "reportId=" supplies the id.
                                string[] args = BusinessDmn.Instance.checkId.Split('&');
                                foreach (string str in args)
                                {
                                    if (str.Contains("reportId="))
                                    {
                                        // The 9 skipped characters are the length of "reportId=".
                                        // For example, the piece "reportId=88" has IndexOf 0, so
                                        // Substring(9) gives "88" and `orderId` becomes 88.
                                        orderId = Convert.ToInt32(str.Substring(str.IndexOf("reportId=") + 9));
                                        break;
                                    }
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    // 调度参数
                    DateTime startBusinessBegin = DateTime.Now;
                    // On success, `busiId` is filled through the ref argument. The pay id and
                    // appointment id come from `BusinessDmn` as they were set before this call.
                    result = appm.StartBusiness(
                        UserDmn.Instance.UserFlag,
                        BusinessDmn.Instance.videoPayId,
                        BusinessDmn.Instance.videoApptId,
                        doc.fullName,
                        ref busiId,
                        startType,
                        orderId,
                        UserDmn.Instance.PhoneSpecialData.Status);
                    
                    // The elapsed time is logged in milliseconds for each remote start call.
                    CommandLog.GetLog().WriteLog(String.Format("appm.StartBusiness finished time used {0}", (DateTime.Now - startBusinessBegin).TotalMilliseconds));
                    // `GetWebServiceErr` turns the numeric result into text that is appended to
                    // the failure message.
                    if (result != (int)Result.Suc) throw new Exception("启动业务失败," + GetWebServiceErr(result, ""));

                    // A successful result with id 0 is still treated as a failed start.
                    if (busiId == 0) throw new Exception("启动业务失败,没有获取到业务id");
                }
                else if (BusinessDmn.Instance.IsOfflineBusiness())
                {
                    // The offline path starts the business under the pharmacy's id, so a negative
                    // store id is rejected.
                    if (StoreDmn.Instance.ID < 0) throw new Exception("获取咨询药店信息失败");

                    UserLog.GetLog().WriteLog(string.Format("PcStartBusiness hospitalId {0}", new object[]
                    {
                        BusinessDmn.Instance.hospitalId,
                    }));

                    // `busiResult` is filled by `PcStartBusinessSafe` and carries both the
                    // business id and the `code` used later in the dispatch payload.
                    PCStartBusiResult busiResult = null;
                    DateTime startBusinessBegin = DateTime.Now;
                    // Each offline sub-kind passes a different business type to the same call.
                    // Quick prescription passes the literal 5.
                    if (BusinessDmn.Instance.IsPcQuickPres())
                    {
                        result = appm.PcStartBusinessSafe(StoreDmn.Instance.ID.ToString(), doc.fullName,
                        BusinessDmn.Instance.hospitalId, 5, BusinessDmn.Instance.videoPayId, ref busiResult);

                    }
                    else if (BusinessDmn.Instance.IsPCOutPres())
                    {
                        result = appm.PcStartBusinessSafe(StoreDmn.Instance.ID.ToString(), doc.fullName,
                        BusinessDmn.Instance.hospitalId, (int)(PCBusiType.ViewPresOut), BusinessDmn.Instance.videoPayId, ref busiResult);
                    }
                    else if (BusinessDmn.Instance.IsShanDongSBBusiness())
                    {
                        // The ShanDong path starts like a normal view-prescription business. It
                        // then links the medical-insurance flow id to the new business id.
                        result = appm.PcStartBusinessSafe(StoreDmn.Instance.ID.ToString(), doc.fullName,
                        BusinessDmn.Instance.hospitalId, (int)(PCBusiType.ViewPres), BusinessDmn.Instance.videoPayId, ref busiResult);

                        // The binding runs only when both the insurance data and the start result
                        // exist. Otherwise the two values are logged, and the start still goes on
                        // to the result check below.
                        if (BusinessDmn.Instance.medicalInsuranceBusinessData != null && busiResult != null)
                        {
                            appm.BindSBBusi(busiResult.busiId, BusinessDmn.Instance.medicalInsuranceBusinessData.flowId);
                        }
                        else
                        {
                            CommandLog.GetLog().WriteLog(string.Format("医保业务,绑定flowid（医保id）到 busiId,未执行， flowId=({0}) or busiId=({1})",
                                BusinessDmn.Instance.medicalInsuranceBusinessData?.flowId,
                                busiResult?.busiId));
                        }
                    }
                    else
                    {
                        // The business type is `ViewPrint` when the stored busiType equals
                        // `OperateLog`, and `ViewPres` otherwise.
                        result = appm.PcStartBusinessSafe(StoreDmn.Instance.ID.ToString(), doc.fullName,
                        BusinessDmn.Instance.hospitalId, (int)(BusinessDmn.Instance.busiType == (int)(PCBusiType.OperateLog)? PCBusiType.ViewPrint : PCBusiType.ViewPres), BusinessDmn.Instance.videoPayId, ref busiResult);

                    }

                    CommandLog.GetLog().WriteLog(String.Format("appm.PcStartBusinessSafe finished time used {0}", (DateTime.Now - startBusinessBegin).TotalMilliseconds));
                    // Only after this check is `busiResult` read for its id and code.
                    if (result != (int)Result.Suc) throw new Exception("启动业务失败," + GetWebServiceErr(result, ""));
                    // 调度参数
                    busiId = busiResult.busiId;

                    // The code is kept in `BusinessDmn` because the non-WX dispatch payload reads
                    // it from there.
                    BusinessDmn.Instance.code = busiResult.code;
                }
                else if (BusinessDmn.Instance.IsWxBusiness())
                {
                    // This WX branch gets its business id from the partner prescription service
                    // instead of `appm`.
                    if (BusinessDmn.Instance.IsBravoLorBusiness() && BusinessDmn.Instance.IsWxAudioOrVideoBusiness)
                    {
                        YaoFangAddPresRes data = null;
                        // If `wxParam.data` is missing or not a `WxYaoFangPresReq`, nothing is
                        // called. `busiId` stays -1 and the `busiId <= 0` check below rejects the
                        // start.
                        WxYaoFangPresReq param = BusinessDmn.Instance.wxParam?.data as WxYaoFangPresReq;
                        if (param != null)
                        {
                            string message = "";
                            // On failure, the service's own message is used in the exception
                            // instead of `GetWebServiceErr`.
                            result = BravoLorService.GetInstance().AddDoctorPres(param, ref data, ref message);
                            if (result != (int)Result.Suc) throw new Exception("启动业务失败," + message);

                            // A busiId that is missing or not numeric parses to 0, which is not
                            // above 0, so busiId is set to -1 and the later busiId check
                            // rejects it.
                            long.TryParse(data?.busiId, out busiId);

                            // Only a positive id is stored. In that case the request's medicine
                            // list is replaced by the one the service returned.
                            if (busiId > 0)
                            {
                                BusinessDmn.Instance.busiId = busiId;
                                param.medicines = data?.medicines;
                            }
                            else
                            {
                                BusinessDmn.Instance.busiId = -1;
                                busiId = -1;
                            }
                        }
                    }
                    else
                    {
                        // A user id is required only when the business is marked as carrying user
                        // info.
                        if (BusinessDmn.Instance.HasUserInfo && UserDmn.Instance.ID == null) throw new Exception("获取用户信息失败");
                        DateTime startBusinessBegin = DateTime.Now;
                        // A WX quick prescription starts through the PC start call, with the WX
                        // store id and a video pay id of 0. The id and code are read from
                        // `pcBusiResult` right after the call.
                        if (BusinessDmn.Instance.IsWxQuickPres())
                        {
                            PCStartBusiResult pcBusiResult = null;
                            result = appm.PcStartBusinessSafe(BusinessDmn.Instance.wxParam.storeId.ToString(), doc.fullName,
                               BusinessDmn.Instance.hospitalId, (int)PCBusiType.WxQuickPres, 0, ref pcBusiResult);
                            busiId = pcBusiResult.busiId;
                            BusinessDmn.Instance.code = pcBusiResult.code;
                        }
                        else
                        {
                            // Other WX businesses use the long `StartBusiness` overload. It sends
                            // the coupon and consult type from `wxParam`, with the four middle
                            // numeric arguments set to 0.
                            result = appm.StartBusiness(
                            UserDmn.Instance.UserFlag, BusinessDmn.Instance.videoPayId, BusinessDmn.Instance.videoApptId, doc?.fullName, ref busiId, 0, 0, 0, 0,
                            BusinessDmn.Instance.wxParam?.actCouponId,
                            BusinessDmn.Instance.wxParam?.couponCode,
                            BusinessDmn.Instance.wxParam?.consultType);
                        }

                        CommandLog.GetLog().WriteLog(String.Format("appm.StartBusiness finished time used {0}", (DateTime.Now - startBusinessBegin).TotalMilliseconds));
                        if (result != (int)Result.Suc) throw new Exception("启动业务失败," + GetWebServiceErr(result, ""));

                        if (busiId == 0) throw new Exception("启动业务失败,没有获取到业务id");
                        // Third-party order details are attached only to the `StartBusiness` path,
                        // after the result and id checks have passed.
                        if (!BusinessDmn.Instance.IsWxQuickPres())
                        {
                            startBusinessBegin = DateTime.Now;
                            appm.AddThirdBusiness(busiId,
                                BusinessDmn.Instance.wxParam.orderId,
                            BusinessDmn.Instance.wxParam.chainId,
                            BusinessDmn.Instance.wxParam.storeId,
                            BusinessDmn.Instance.wxParam.source);
                            CommandLog.GetLog().WriteLog(String.Format("appm.AddThirdBusiness finished time used {0}", (DateTime.Now - startBusinessBegin).TotalMilliseconds));
                        }
                    }
                }
                else if (BusinessDmn.Instance.IsBModeAppBusiness())
                {
                    // The store id is checked here, but the start call below uses the WX
                    // parameters' store id.
                    if (StoreDmn.Instance.ID < 0) throw new Exception("获取咨询药店信息失败");

                    UserLog.GetLog().WriteLog(string.Format("PcStartBusiness hospitalId {0}", new object[]
                    {
                        BusinessDmn.Instance.hospitalId,
                    }));

                    // The B-mode app path always uses the `WxQuickPres` type with a video pay id
                    // of 0.
                    PCStartBusiResult busiResult = null;
                    DateTime startBusinessBegin = DateTime.Now;
                    result = appm.PcStartBusinessSafe(BusinessDmn.Instance.wxParam.storeId.ToString(), doc.fullName,
                        BusinessDmn.Instance.hospitalId, (int)(PCBusiType.WxQuickPres), 0, ref busiResult);
                    CommandLog.GetLog().WriteLog(String.Format("appm.PcStartBusinessSafe finished time used {0}", (DateTime.Now - startBusinessBegin).TotalMilliseconds));
                    if (result != (int)Result.Suc) throw new Exception("启动业务失败," + GetWebServiceErr(result, ""));
                    // 调度参数
                    busiId = busiResult.busiId;

                    // The code is kept for the dispatch payload, as in the offline path.
                    BusinessDmn.Instance.code = busiResult.code;
                    
                }
                else if (BusinessDmn.Instance.IsWxPres())//小程序
                {
                    DateTime startBusinessBegin = DateTime.Now;
                    // The mini-program kind is picked by the string `onlyPictureType`. The values
                    // "2" to "6" each have a branch, and any other value, including null, falls to
                    // the final else.
                    if (BusinessDmn.Instance.onlyPictureType == "2")
                    {
                        PCStartBusiResult busiResult = null;
                        // This branch reads the store id from `picBusinessInfo` rather than from
                        // `StoreDmn` or `wxParam`.
                        result = appm.PcStartBusinessSafe(BusinessDmn.Instance.picBusinessInfo.storeId.ToString(), doc.fullName,
                        BusinessDmn.Instance.hospitalId, 2, 0, ref busiResult);
                        busiId = busiResult.busiId;
                        BusinessDmn.Instance.code = busiResult.code;

                        CommandLog.GetLog().WriteLog(String.Format("appm.PcStartBusinessSafe finished time used {0}", (DateTime.Now - startBusinessBegin).TotalMilliseconds));
                    }
                    else if (BusinessDmn.Instance.onlyPictureType == "3")//门店小程序
                    {
                        PCStartBusiResult pcBusiResult = null;
                        // This branch starts under the `StoreDmn` id with business type 6.
                        result = appm.PcStartBusinessSafe(StoreDmn.Instance.ID.ToString(), doc.fullName,
                        BusinessDmn.Instance.hospitalId, 6, 0, ref pcBusiResult);
                        busiId = pcBusiResult.busiId;
                        BusinessDmn.Instance.code = pcBusiResult.code;

                        CommandLog.GetLog().WriteLog(String.Format("C模式小程序审方业务 onlyPictureType=3, appm.PcStartBusinessSafe finished time used {0}", (DateTime.Now - startBusinessBegin).TotalMilliseconds));
                    }
                    else if (BusinessDmn.Instance.onlyPictureType == "4")//2.8 B模式医生小程序
                    {
                        PCStartBusiResult busiResult = null;
                        // This branch uses the WX store id with the `ViewPres` type.
                        result = appm.PcStartBusinessSafe(BusinessDmn.Instance.wxParam.storeId.ToString(), doc.fullName,
                        BusinessDmn.Instance.hospitalId, (int)PCBusiType.ViewPres, 0, ref busiResult);
                        busiId = busiResult.busiId;
                        BusinessDmn.Instance.code = busiResult.code;

                        CommandLog.GetLog().WriteLog(String.Format("appm.PcStartBusinessSafe finished time used {0}", (DateTime.Now - startBusinessBegin).TotalMilliseconds));
                    }else if (BusinessDmn.Instance.onlyPictureType == "5")//药房网小程序
                    {
                        // No start call is made here: the existing `originBusiId` is reused, and
                        // `result` is forced to success so the checks below pass on the id alone.
                        busiId = BusinessDmn.Instance.originBusiId;
                        result = (int)Result.Suc;

                        CommandLog.GetLog().WriteLog(String.Format("药房网审方业务 onlyPictureType=5"));
                    }
                    else if (BusinessDmn.Instance.onlyPictureType == "6")// 门店小程序2
                    {
                        // As with "5", `originBusiId` is reused without a start call. This branch
                        // also writes it to `BusinessDmn.busiId` straight away.
                        BusinessDmn.Instance.busiId = BusinessDmn.Instance.originBusiId;
                        busiId = BusinessDmn.Instance.busiId;
                        result = (int)Result.Suc;

                        CommandLog.GetLog().WriteLog(String.Format("PC纸质处方无视频审方业务 onlyPictureType=6, 业务ID：{0}", busiId));
                    }
                    else
                    {
                        // Any other value, including null, goes through the WX-style quick or
                        // normal start.
                        if (BusinessDmn.Instance.HasUserInfo && UserDmn.Instance.ID == null) throw new Exception("获取用户信息失败");
                        if (BusinessDmn.Instance.IsWxQuickPres())
                        {
                            PCStartBusiResult pcBusiResult = null;
                            result = appm.PcStartBusinessSafe(BusinessDmn.Instance.wxParam.storeId.ToString(), doc.fullName,
                               BusinessDmn.Instance.hospitalId, (int)PCBusiType.ViewPres, 0, ref pcBusiResult);
                            busiId = pcBusiResult.busiId;
                            BusinessDmn.Instance.code = pcBusiResult.code;
                            CommandLog.GetLog().WriteLog(String.Format("appm.PcStartBusinessSafe finished time used {0}", (DateTime.Now - startBusinessBegin).TotalMilliseconds));
                        }
                        else
                        {
                            // This call passes -1 for both the video pay id and the appointment
                            // id, and 0 for the four trailing numbers.
                            result = appm.StartBusiness(
                           UserDmn.Instance.UserFlag, -1, -1, doc?.fullName, ref busiId, 0, 0, 0, 0);
                            CommandLog.GetLog().WriteLog(String.Format("appm.StartBusiness finished time used {0}", (DateTime.Now - startBusinessBegin).TotalMilliseconds));
                            // 第三方订单参数
                            if (!string.IsNullOrEmpty(BusinessDmn.Instance.wxParam.source))
                            {
                                startBusinessBegin = DateTime.Now;
                                // The third-party link is sent with an empty order id, and only
                                // when a source is set.
                                appm.AddThirdBusiness(busiId, "",
                                BusinessDmn.Instance.wxParam.chainId,
                                BusinessDmn.Instance.wxParam.storeId,
                                BusinessDmn.Instance.wxParam.source);
                                CommandLog.GetLog().WriteLog(String.Format("appm.AddThirdBusiness finished time used {0}", (DateTime.Now - startBusinessBegin).TotalMilliseconds));
                            }
                        }
                    }

                    // This check covers every mini-program branch. For "5" and "6" it passes
                    // because `result` was forced to success.
                    if (result != (int)Result.Suc) throw new Exception("启动业务失败," + GetWebServiceErr(result, ""));

                    // An `originBusiId` of 0 under "5" or "6" fails here.
                    if (busiId == 0) throw new Exception("启动业务失败,没有获取到业务id");
                }

                // 如果是暂停或停办离岗则结束离岗，讲后台状态修改成接受派药中
                if (StatusInfoDmn.Instance.isPharWaitPause || StatusInfoDmn.Instance.isPharPause)
                {
                    // This runs only after a business has started, so a failed start leaves the
                    // pause state as it was.
                    appm.Heart((int)Result_PharStatus.WaitAppointment);
                }

                // Some branches only assign busiId when the service returns a positive id (for
                // example the AlmeDor path resets to -1). This catches any branch that still leaves
                // it negative or 0 before dispatch is started.
                if (busiId <= 0) throw new Exception("启动业务失败,数据服务异常");

                // 设置调度参数
                string jsonStr = "";
                // WX businesses, and Zenvobex businesses with chat type 1, use an Agora channel.
                // Their payload carries a new channel id instead of the code.
                if (BusinessDmn.Instance.IsWxBusiness() || (BusinessDmn.Instance.IsZenvobexBusiness() && BusinessDmn.Instance.zenvobexChatType == 1))
                {
                    // The channel id is built from the doctor's account and
                    // `DateTime.Now.ToFileTime()`, so repeated starts by one account get distinct
                    // ids. The same id is later passed to `JoinChannel`.
                    BusinessDmn.Instance.agChannelId = "wwz_ch_" + DoctorDmn.Instance.account + "_" + DateTime.Now.ToFileTime();
                    dynamic param = new JObject();
                    param["busiId"] = busiId;
                    param["channelId"] = BusinessDmn.Instance.agChannelId;

                    jsonStr = JsonConvert.SerializeObject(param, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
                }
                else
                {
                    dynamic param = new JObject();
                    param["busiId"] = busiId;
                    // `code` is set here only by the PC start paths. The `StartBusiness` paths
                    // leave whatever value `BusinessDmn` already held.
                    param["code"] = BusinessDmn.Instance.code;
                    jsonStr = JsonConvert.SerializeObject(param, new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii });
                }

                // The channel id is logged with the payload. On the non-Agora path it holds
                // whatever value it had before.
                BusinessLog.GetLog().WriteLog(string.Format("agChannelId:{0}，jsonStr：{1}", BusinessDmn.Instance.agChannelId, jsonStr));
                // 启动调度服务
                result = ConsultSDK.PharmacistReceiveTask(busiId.ToString(), jsonStr);
                // If dispatch fails, the exception leaves `BusinessDmn.busiId` and the business
                // flags unset (only the "6" path has already stored the id).
                if (result != (int)Result.Suc) throw new Exception("调度服务异常");
                CommandLog.GetLog().WriteLog("HandleReceiveTask PharmacistReceiveTask finish");

                // 设置业务id
                CommandLog.GetLog().WriteLog("HandleReceiveTask set busiid " + busiId.ToString());
                // The id and the in-business flags are set only after dispatch succeeds, and
                // before the media connection is attempted.
                BusinessDmn.Instance.busiId = busiId;
                StatusInfoDmn.Instance.IsInBusiness = true;
                StatusInfoDmn.Instance.isAssign = false;

                if (BusinessDmn.Instance.IsWxBusiness() || (BusinessDmn.Instance.IsZenvobexBusiness() && BusinessDmn.Instance.zenvobexChatType == 1))
                {
                    // A return value other than 0, such as -2, raises an exception inside the try.
                    // The catch then rewraps it, so the final message contains the inner
                    // exception's full text.
                    int? iJoinRet = -1;
                    try
                    {
                        iJoinRet = AgoraSdk.JoinChannel(BusinessDmn.Instance.agChannelId);
                        CommandLog.GetLog().WriteLog($"AgoraSdk.JoinChannel {BusinessDmn.Instance.agChannelId}; iJoinRet={iJoinRet}");

                        if (iJoinRet != 0) throw new Exception($"声网加入通道失败,返回值：{iJoinRet}");
                    }
                    catch (Exception e1)
                    {
                        throw new Exception("声网加入通道失败" + e1.ToString());
                    }
                    // `isAgJoining` marks the wait in progress. On timeout it is reset to false,
                    // and on success it stays true alongside `isAgJoininged`.
                    BusinessDmn.Instance.isAgJoining = true;
                    CommandLog.GetLog().WriteLog("isAgJoining = true");
                    // This waits at most 20 * 1000 ms, that is 20 seconds, for `agChannelEvent` to
                    // be signalled. Only the signal counts as a confirmed join.
                    if (!agChannelEvent.WaitOne(20 * 1000))
                    {
                        //注意：JoinChannel失败为以下三个情况之一：
                        //+App ID 无效导致 JoinChannel 报错。
                        //+ Token 无效导致 JoinChannel 报错。
                        //+有 channelname 相同在加入通道过程中不会抛出异常，只会在 onError 回调里抛出异常，详情参见 onError。

                        //此说明：JoinChannel成功并不代表真正加入通道，详情看函数说明：只有收到 onJoinChannelSuccess 才代表加入通道成功。

                        BusinessDmn.Instance.isAgJoining = false;
                        CommandLog.GetLog().WriteLog("AgJoin 声网加入通道失败，等待消息超时!");
                        throw new Exception("声网加入通道失败，等待超时!");
                    }
                    // From here on the channel is treated as joined.
                    BusinessDmn.Instance.isAgJoininged = true;
                    CommandLog.GetLog().WriteLog("isAgJoininged = true");
                }
                else
                {
                    // 建立网络链接
                    ConsultSDK.PharmacistCreateUdpConnection();
                    // Non-Agora businesses get a UDP connection instead of a channel. This call's
                    // outcome is not inspected.
                    CommandLog.GetLog().WriteLog("HandleReceiveTask PharmacistCreateUdpConnection finish");
                }

                //启动位置检测
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<object>(null, "StartLocationChecker");

                // Reaching this log means dispatch and the media setup both succeeded.
                CommandLog.GetLog().WriteLog("HandleReceiveTask finish");

                // Picture-only businesses also write a regulator log naming the account and the
                // stored business id.
                if (BusinessDmn.Instance.onlyPicture)
                {
                    RegulatorLog.GetLog().WriteLog(String.Format("账号\"{0}\"开始审核处方，业务id {1} 。", DoctorDmn.Instance.account, BusinessDmn.Instance.busiId));
                }
                return true;
            }
            catch (Exception e)
            {
                // Every failure reaches the caller as an exception, so a caller never sees false.
                throw e;
            }
            finally
            {
                // The light is stopped whether the start succeeded or failed.
                try
                {
                    // Any exception from `StopLight` is swallowed, so it cannot replace the
                    // original exception or the true return value.
                    LightSdk.GetInstance().StopLight();
                }
                catch
                {}
            }
        }
    }
}
