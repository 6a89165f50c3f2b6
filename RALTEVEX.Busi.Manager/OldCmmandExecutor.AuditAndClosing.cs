/*
 * Handles pharmacist commands for prescription review and for closing a business. Each handler
 * casts the OldCommand data to the request type it expects, checks the shared singleton state in
 * StatusInfoDmn and BusinessDmn, calls the web service wrapper appm and the ConsultSDK
 * notifications, and returns its result through the ref response while returning true. Failures
 * are raised as exceptions, and the review handlers log both success and failure to RegulatorLog
 * before rethrowing. The picture review paths stamp the image with ImageHelper.CombinePicture,
 * then upload it to object storage when ossFileConfig is set, or otherwise to the Fdfs server
 * named in NetConfig.xml, and pass the resulting URL to the service. HandleFinallyEnd closes a
 * business by resetting the shared business, patient and store state, so handlers that read busiId
 * or busiType after it see the reset values.
 */
using BusinessModule;
using Common.Tools;
using RALTEVEX.Busi.Poster;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace RALTEVEX.Busi.Manager
{
    public partial class OldCmmandExecutor
    {
        /// <summary>
        /// 审核图片
        /// </summary>
        /// <remarks>遇到异常抛出异常Exception</remarks>
        /// <param name="cmd"></param>
        /// <param name="response"></param>
        public bool HandleAuthPicture(OldCommand cmd, ref object response)
        {
            // The whole body sits in one try, so every failure, including a cast error, a missing
            // second line in picId or a non-numeric id, is written to RegulatorLog with the
            // current account and busiId before it is rethrown.
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                {
                    throw new Exception("尚未初始化");
                }

                ///定义response
                AuthPictureResponse r = new AuthPictureResponse();
                // response is set before any check, and because it is passed by ref the caller
                // already holds this object when a later step throws; at that point only picId may
                // have been filled.
                response = r;
                AuthPictureRequest param = (AuthPictureRequest)cmd.data;

                // picId carries two values separated by a newline. The first is the picture given
                // to CombinePicture and echoed back as picId, and the second is parsed as a 64-bit
                // id for the status update and the result notice. For example "a.jpg\n42" gives
                // split[0] "a.jpg" and split[1] "42"; without a newline, reading split[1] later
                // throws IndexOutOfRangeException.
                string[] split = param.picId.Split(new char[] { '\n' } );

                r.picId = split[0];

                //判断业务状态，如果为空闲状态就不要审核了
                if (!StatusInfoDmn.Instance.IsInBusiness)
                {
                    throw new Exception("业务已结束，不能审核图片");
                }

                // Only these three business kinds are accepted, so a business that passes the
                // in-business check can still be rejected here before any image work starts.
                if (!BusinessDmn.Instance.IsPcBusiness() && !BusinessDmn.Instance.IsGZTBusiness() && !BusinessDmn.Instance.IsPCPaperNoVideoPres())
                {
                    throw new Exception("该业务不能审核图片");
                }

                //添加图章和签名
                string comPicPath = "";
                // CombinePicture writes the path of the stamped image into comPicPath; that file,
                // not the original, is the one uploaded and returned in the response.
                if (!ImageHelper.CombinePicture(split[0], param.opType, DoctorDmn.Instance.fullName, ref comPicPath))
                {
                    throw new Exception("叠加图片失败");
                }
                    //上传图片
                string archiveFilePath = "";

                // With ossFileConfig present the object storage branch is used; otherwise the file
                // goes to the Fdfs server, whose address and ports are read from NetConfig.xml on
                // every call.
                if (ossFileConfig != null)
                {
                    DateTime dtNow = systemDmn.Instance.DateTimeNow;
                    // Replacing the dashes turns the date into a yyyy/MM/dd folder path, so files
                    // are grouped by day under the directory.
                    string dayFolder = dtNow.ToString("yyyy-MM-dd").Replace("-", "/");
                    // The directory is concatenated without a separator, so a configured
                    // picPresDirectory needs its own trailing slash; the fallback already ends
                    // with one.
                    string directory = string.IsNullOrEmpty(ossFileConfig.picPresDirectory) ? "foreign-pictures/" : ossFileConfig.picPresDirectory;
                    // ToFileTime gives the time as a count of 100-nanosecond ticks, so the key
                    // looks like foreign-pictures/yyyy/MM/dd/<ticks>.jpg.
                    string objectKey = directory + dayFolder + "/" + dtNow.ToFileTime().ToString() + ".jpg";
                    if (!OssSdk.GetInstance().UploadFile(ossFileConfig.bucketName, objectKey, comPicPath, dtNow))
                    {
                        throw new Exception("上传叠加后图片失败");
                    }
                    // CombineOssUrl builds the stored URL from the endpoint, the bucket and the
                    // key, and this URL is what the service and the notice receive.
                    archiveFilePath = CombineOssUrl(ossFileConfig.endingPoint, ossFileConfig.bucketName, objectKey);
                }
                else
                {
                    string serverAddr = ConfigHelper.GetXmlConfig("NetConfig.xml", "FileServerAddr");
                    // Convert.ToInt32 throws if a port setting is missing or not a number, and
                    // that failure reaches the catch below like any other.
                    int serverPort = Convert.ToInt32(ConfigHelper.GetXmlConfig("NetConfig.xml", "FileServerPort"));
                    int downloadPort = Convert.ToInt32(ConfigHelper.GetXmlConfig("NetConfig.xml", "DownloadPort"));
                    // A 128-byte unmanaged buffer receives the file id, which fdfs_upload_file
                    // writes as an ANSI string; any non-zero return code counts as failure.
                    IntPtr fileIdBuffer = Marshal.AllocHGlobal(128);
                    if (FdfsSdk.fdfs_upload_file(serverAddr, serverPort, comPicPath, fileIdBuffer, false) != 0)
                    {
                        throw new Exception("上传叠加后图片失败");
                    }
                    string fileId = Marshal.PtrToStringAnsi(fileIdBuffer);
                    archiveFilePath = "http://" + serverAddr + ":" + downloadPort.ToString() + "/" + fileId;
                }

                //审核图片
                int nr = -1;

                // Only when IsPCPaperNoVideoPres holds is the current doctor account passed to the
                // status update; the other accepted kinds pass null.
                if (BusinessDmn.Instance.IsPCPaperNoVideoPres())
                {
                    nr = appm.UpdatePcAutilPicStatus(Convert.ToInt64(split[1]), param.opType, param.reason, archiveFilePath, DoctorDmn.Instance.account);
                }
                else
                {
                    nr = appm.UpdatePcAutilPicStatus(Convert.ToInt64(split[1]), param.opType, param.reason, archiveFilePath, null);
                }
                // Any non-zero code counts as failure here, whereas HandleAuthElectPres also
                // accepts -29.
                if (nr != 0)
                {
                    throw new Exception("审核图片失败", null);
                }

                // The result goes out as one pipe-separated string of id, URL, opType and reason;
                // with id 42, opType 1 and reason ok it reads 42|<url>|1|ok.
                ConsultSDK.PharmacistPrescriptionCheckResult(split[1] + "|" + archiveFilePath + "|" + param.opType.ToString() + "|" + param.reason);

                //写审核信息到response
                r.comPicPath = comPicPath;
                r.type = param.opType;
                r.reason = param.reason;
				// fullFileId holds the public URL, while comPicPath stays the local stamped file.
				r.fullFileId = archiveFilePath;

                // Only opType 1 is logged as passed; every other value, including 0 or a negative
                // one, is logged as not passed.
                string opName = param.opType == 1 ? "通过" : "不通过";
                RegulatorLog.GetLog().WriteLog(string.Format("账号\"{0}\"审核处方成功，业务id：{1} ，审核结果：{2}。",
                   DoctorDmn.Instance.account, BusinessDmn.Instance.busiId, opName));
            }
            catch(Exception ex)
            {
                RegulatorLog.GetLog().WriteLog(string.Format("账号\"{0}\"审核处方失败，业务id：{1} ，失败原因：{2}。",
                  DoctorDmn.Instance.account, BusinessDmn.Instance.busiId, ex.Message));

                // Rethrowing keeps failure reporting exception-based; the true return is reached
                // only on success.
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// Takes the picture from param.localFile, skips the business-kind check, and records the
        /// review with SavePcAuthPics against the current busiId together with origPic. On success
        /// response becomes only the archive URL string; on failure response keeps whatever the
        /// caller passed in.
        /// </summary>
        public bool HandleAuthPicture2(OldCommand cmd, ref object response)
        {
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                {
                    throw new Exception("尚未初始化");
                }

                AuthPictureRequest param = (AuthPictureRequest)cmd.data;
                //判断业务状态，如果为空闲状态就不要审核了
                if (!StatusInfoDmn.Instance.IsInBusiness)
                {
                    throw new Exception("业务已结束，不能审核图片");
                }

                //添加图章和签名
                string comPicPath = "";

                // The stamp uses the current doctor's fullName, so DoctorDmn must already hold the
                // reviewer.
                if (!ImageHelper.CombinePicture(param.localFile, param.opType, DoctorDmn.Instance.fullName, ref comPicPath))
                {
                    throw new Exception("叠加图片失败");
                }
                //上传图片
                string archiveFilePath = "";

                // The upload follows the same rules as HandleAuthPicture: a day folder, a
                // tick-based key, and the Fdfs fallback when ossFileConfig is null.
                if (ossFileConfig != null)
                {
                    DateTime dtNow = systemDmn.Instance.DateTimeNow;
                    string dayFolder = dtNow.ToString("yyyy-MM-dd").Replace("-", "/");
                    string directory = string.IsNullOrEmpty(ossFileConfig.picPresDirectory) ? "foreign-pictures/" : ossFileConfig.picPresDirectory;
                    string objectKey = directory + dayFolder + "/" + dtNow.ToFileTime().ToString() + ".jpg";
                    if (!OssSdk.GetInstance().UploadFile(ossFileConfig.bucketName, objectKey, comPicPath, dtNow))
                    {
                        throw new Exception("上传叠加后图片失败");
                    }
                    archiveFilePath = CombineOssUrl(ossFileConfig.endingPoint, ossFileConfig.bucketName, objectKey);
                }
                else
                {
                    string serverAddr = ConfigHelper.GetXmlConfig("NetConfig.xml", "FileServerAddr");
                    int serverPort = Convert.ToInt32(ConfigHelper.GetXmlConfig("NetConfig.xml", "FileServerPort"));
                    int downloadPort = Convert.ToInt32(ConfigHelper.GetXmlConfig("NetConfig.xml", "DownloadPort"));
                    IntPtr fileIdBuffer = Marshal.AllocHGlobal(128);
                    if (FdfsSdk.fdfs_upload_file(serverAddr, serverPort, comPicPath, fileIdBuffer, false) != 0)
                    {
                        throw new Exception("上传叠加后图片失败");
                    }
                    string fileId = Marshal.PtrToStringAnsi(fileIdBuffer);
                    archiveFilePath = "http://" + serverAddr + ":" + downloadPort.ToString() + "/" + fileId;
                }

                //审核图片
                int nr = appm.SavePcAuthPics(BusinessDmn.Instance.busiId, param.opType, param.reason,param.origPic,archiveFilePath);
                // A non-zero code aborts before response is assigned, so the caller never receives
                // a URL for a review the service did not save.
                if (nr != 0)
                {
                    throw new Exception("审核图片失败", null);
                }

                //写审核信息到response
                response = archiveFilePath;

                // As in HandleAuthPicture, only opType 1 is logged as passed.
                string opName = param.opType == 1 ? "通过" : "不通过";
                RegulatorLog.GetLog().WriteLog(string.Format("账号\"{0}\"审核处方成功，业务id：{1} ，审核结果：{2}。",
                   DoctorDmn.Instance.account, BusinessDmn.Instance.busiId, opName));
            }
            catch (Exception ex)
            {
                RegulatorLog.GetLog().WriteLog(string.Format("账号\"{0}\"审核处方失败，业务id：{1} ，失败原因：{2}。",
                  DoctorDmn.Instance.account, BusinessDmn.Instance.busiId, ex.Message));

                throw ex;
            }

            return true;
        }

        /// <summary>
        /// 上传处方图片(草方图片)
        /// </summary>
        /// <remarks>遇到异常抛出异常Exception</remarks>
        /// <param name="cmd"></param>
        /// <param name="response"></param>
        public bool HandleUploadUnAuthPicture(OldCommand cmd, ref object response)
        {
            try
            {

                // Only initialisation is checked; there is no in-business or business-kind check,
                // so the record is saved against whatever busiId is current.
                if (!StatusInfoDmn.Instance.isInit)
                {
                    throw new Exception("尚未初始化");
                }

                AuthPictureRequest param = (AuthPictureRequest)cmd.data;

                //上传图片
                int nr = appm.SavePcAuthPics(BusinessDmn.Instance.busiId, param.opType, "", param.origPic, "");
                // The original picture is saved with an empty reason and an empty archive path,
                // since nothing has been stamped or uploaded yet; response is never set.
                if (nr != 0)
                {
                    throw new Exception("保存未审核图片失败", null);
                }
            }
            catch (Exception ex)
            {
                // Errors are rethrown without the RegulatorLog entry that the review handlers
                // write.
                throw ex;
            }

            return true;
        }


        /// <summary>
        /// 审核电子处方
        /// </summary>
        /// <remarks>遇到异常抛出异常Exception</remarks>
        /// <param name="cmd"></param>
        /// <param name="response"></param>
        public bool HandleAuthElectPres(OldCommand cmd, ref object response)
        {
            // The request is cast outside the try, so a wrong data type throws without the failure
            // log and without the empty response the catch assigns.
            AuthPictureRequest request = (AuthPictureRequest)cmd.data;
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                {
                    throw new Exception("尚未初始化");
                }

                //PC问诊判断当前业务状态，如果为空闲状态就不要审核了
                if (!StatusInfoDmn.Instance.IsInBusiness && !StatusInfoDmn.Instance.isInHisBusiness)
                {
                    throw new Exception("业务已结束，不能审核处方");
                }

                // The in-business check above also passes when only isInHisBusiness is set, and
                // this kind check adds IsWxBusiness and IsWxPres to the PC and GZT kinds.
                if (!BusinessDmn.Instance.IsPcBusiness() && !BusinessDmn.Instance.IsGZTBusiness() && !BusinessDmn.Instance.IsWxBusiness() && !BusinessDmn.Instance.IsWxPres())
                {
                    throw new Exception("该业务不能审核处方");
                }

                int nr = -1;

                // IsWxPres without IsWxQuickPres goes to AuthOnlineElecPres, which also receives
                // the reviewer account and name. Every other accepted kind, quick Wx prescriptions
                // included, goes to AuthElecPresSafe, which needs picId to parse as a 64-bit
                // number.
                if (BusinessDmn.Instance.IsWxPres() && !BusinessDmn.Instance.IsWxQuickPres())
                {
                    //微信处方处理方式 (微信处方和帐期微信处方类型一样,不区分类型 账期处方需要审核账号重新回传)
                    nr = appm.AuthOnlineElecPres(request.auditId, request.opType, request.reason, DoctorDmn.Instance?.account, DoctorDmn.Instance?.fullName);
                }
                else
                {
                    //原处理方式
                    nr = appm.AuthElecPresSafe(request.auditId, Convert.ToInt64(request.picId), request.opType, request.reason);
                }
                //审核处方的处理结果
                if (nr != 0 && nr != -29)
                {
                    // Both 0 and -29 count as success, here and in the later upload; any other
                    // code is turned into text by GetWebServiceErr and reported.
                    throw new Exception("审核处方失败" + GetWebServiceErr(nr));
                }
                // The notice has blank id and URL fields, so only opType and reason carry values.
                ConsultSDK.PharmacistPrescriptionCheckResult(" | |" + request.opType.ToString() + "|" + request.reason);

                AuthPictureResponse authPictureResponse = new AuthPictureResponse();
                authPictureResponse.picId = request.picId;
                authPictureResponse.type = request.opType;
                authPictureResponse.reason = request.reason;
                // response is filled only after the review succeeds; the catch below assigns an
                // empty AuthPictureResponse instead, so once the request cast has passed the
                // caller always gets an object of this type.
                response = authPictureResponse;

                //若微信订单来源方是B00130006，则按电子处方处理
                string dockingType = BusinessDmn.Instance.wxParam?.docking_type;
                // tempbusiType is worked out before the task starts, so later resets of busiType
                // and wxParam in HandleFinallyEnd cannot change the file name or the upload call
                // the task uses. busiType 10 with this docking type becomes 2 and goes to
                // UploadElecPres, while busiType 10 with any other docking type stays 10 and goes
                // to UploadOnlineElecPres.
                int tempbusiType = (BusinessDmn.Instance.busiType == 10)
                   && dockingType == "B00130006" ? 2 : BusinessDmn.Instance.busiType;
                // The screenshot upload runs on a separate task that is started but not awaited.
                // The handler returns and logs success before the upload finishes, and the task
                // catches its own errors, so none reach the caller. When ossFileConfig is null the
                // task does nothing.
                System.Threading.Tasks.Task task = new System.Threading.Tasks.Task(() =>
                {
                    if (ossFileConfig != null)
                    {
                        string path = "";
                        try
                        {
                            DateTime dtNow = systemDmn.Instance.DateTimeNow;
                            string todaty = dtNow.ToString("yyyy-MM-dd");
                            todaty = todaty.Replace("-", "/");
                            if (!string.IsNullOrEmpty(ossFileConfig.presDirectory))
                            {
                                // Unlike the picture keys, this name includes the auditId, for
                                // example presDirectory + yyyy/MM/dd/123_<ticks>.jpg for auditId
                                // 123; presDirectory again needs its own trailing slash.
                                path = ossFileConfig.presDirectory + todaty + "/" + request.auditId.ToString() + "_" + dtNow.ToFileTime().ToString() + ".jpg";
                            }
                            else
                            {
                                // Without presDirectory the key starts directly with the day
                                // folder.
                                path = todaty + "/" + request.auditId.ToString() + "_" + dtNow.ToFileTime().ToString() + ".jpg";
                            }
                            // The source file is expected at
                            // TempElectPres\{tempbusiType}_{auditId}.jpg under the application
                            // base directory, for example TempElectPres\2_123.jpg. It is deleted
                            // only after a successful upload, so a failed upload leaves it on
                            // disk.
                            if (OssSdk.GetInstance().UploadFile(ossFileConfig.bucketName, path, AppDomain.CurrentDomain.BaseDirectory + "TempElectPres\\" + tempbusiType + "_" + request.auditId + ".jpg", dtNow))
                            {
                                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "TempElectPres\\" + tempbusiType + "_" + request.auditId + ".jpg");
                                //判断当前是微信还是pc业务
                                int nr1 = -1;
                                // tempbusiType is still 10 only when busiType was 10 and the
                                // docking type differed, so only those records use the online
                                // upload call.
                                if (tempbusiType == 10)
                                {
                                    nr1 = appm.UploadOnlineElecPres(request.auditId, CombineOssUrl(ossFileConfig.endingPoint, ossFileConfig.bucketName, path));
                                    CommandLog.GetLog().WriteLog($"UploadOnlineElecPres nr = {nr1}");
                                }
                                else
                                {
                                    nr1 = appm.UploadElecPres(request.auditId, CombineOssUrl(ossFileConfig.endingPoint, ossFileConfig.bucketName, path));
                                }
                                // The same 0 and -29 rule as the review applies; any other code
                                // saves the auditId, the type and the URL through
                                // SaveElectPresPicResultToFile.
                                if (nr1 != 0 && nr1 != -29)
                                {
                                    //记录上传电子处方结果，等待webservice启动后再上传
                                    SaveElectPresPicResultToFile(request.auditId, tempbusiType, CombineOssUrl(ossFileConfig.endingPoint, ossFileConfig.bucketName, path));
                                }
                                else
                                {
                                    CommandLog.GetLog().WriteLog($"业务结束上传电子处方截图成功,busiId {request.auditId}");
                                }
                            }
                            else
                            {
                                // A failed storage upload is only logged; nothing is saved because
                                // no stored URL exists.
                                BusinessLog.GetLog().WriteLog("上传电子处方截图失败", "文件服务器错误");
                            }
                        }
                        catch (Exception err)
                        {
                            //记录上传电子处方结果，等待webservice启动后再上传
                            if (!string.IsNullOrEmpty(path))
                            {
                                // path is non-empty only once the key has been built. An exception
                                // before that point saves nothing, while one after it saves the
                                // URL even if the file never reached storage.
                                SaveElectPresPicResultToFile(request.auditId, tempbusiType, CombineOssUrl(ossFileConfig.endingPoint, ossFileConfig.bucketName, path));
                            }
                            BusinessLog.GetLog().WriteLog("上传电子处方截图失败", err.ToString());
                        }
                    }
                });
                // The task reference is not kept, so its completion and outcome are never observed
                // by this handler.
                task.Start();
                //审核成功
                string opName = request.opType == 1 ? "通过" : "不通过";
                RegulatorLog.GetLog().WriteLog(string.Format("账号\"{0}\"审核处方成功，业务id：{1} ，审核结果：{2}。",
                    DoctorDmn.Instance.account, BusinessDmn.Instance.busiId, opName));
            }
            catch (Exception ex)
            {
                AuthPictureResponse authPictureResponse = new AuthPictureResponse();
                // An empty response replaces any earlier value, so the caller never sees a partly
                // filled result for a failed review.
                response = authPictureResponse;
                RegulatorLog.GetLog().WriteLog(string.Format("账号\"{0}\"审核处方失败，业务id：{1} ，失败原因：{2}。",
                    DoctorDmn.Instance.account, BusinessDmn.Instance.busiId, ex.Message));
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// 处方图片审核后通知brain
        /// </summary>
        /// <remarks>遇到异常抛出异常Exception</remarks>
        /// <param name="cmd"></param>
        /// <param name="response"></param>
        public bool HandleNoticeAuthResult(OldCommand cmd, ref object response)
        {
            AuthPictureRequest request = (AuthPictureRequest)cmd.data;
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                {
                    throw new Exception("尚未初始化");
                }

                // Only the result notice is sent, with blank id and URL fields; business state is
                // not checked, no web service is called and response is never set.
                ConsultSDK.PharmacistPrescriptionCheckResult(" | |" + request.opType.ToString() + "|" + request.reason);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// 最终结单
        /// </summary>
        /// <remarks>遇到异常抛出异常Exception</remarks>
        /// <param name="cmd"></param>
        /// <param name="response"></param>
        public bool HandleFinallyEnd(OldCommand cmd, ref object response)
        {
            // The finally block below runs on every path, including when the init check throws, so
            // business state is reset and EndBusinessStatus 6 is posted even when the method then
            // rethrows.
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                {
                    throw new Exception("尚未初始化");
                }

                //结单流程结束，清理标志位                
                StatusInfoDmn.Instance.isWaitToEnd = false;

                // Presence is reported only while logged in: a leaving pharmacist is reported
                // through PharmacistToLeave, and otherwise a heartbeat is sent and PharmacistFree
                // follows.
                if (StatusInfoDmn.Instance.isLogin)
                {
                    if (!StatusInfoDmn.Instance.isPharLeave)
                    {
                        // Heart gets 2 while a pause is requested or active, and 0 otherwise; its
                        // return value is not checked.
                        if (StatusInfoDmn.Instance.isPharWaitPause || StatusInfoDmn.Instance.isPharPause)
                        {
                            appm.Heart(2);
                        }
                        else
                        {
                            appm.Heart(0);
                        }

                        ConsultSDK.PharmacistFree();
                        CommandLog.GetLog().WriteLog(" ConsultSDK.PharmacistFree();");

                    }
                    else
                    {
                        ConsultSDK.PharmacistToLeave();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                //清除业务信息
                CommandLog.GetLog().WriteLog("finallyend set busiId -1");
                // From here on, handlers that log BusinessDmn.Instance.busiId, such as the review
                // failure paths, report -1.
                BusinessDmn.Instance.busiId = -1;
                BusinessDmn.Instance.ExternalPlatformBusiId = -1;
            
                // Patient and store data are cleared before the business fields, and
                // PatientInfoDmn and PresInfoChecker after them, so the status is posted only
                // after every clear call has returned.
                PatientDmn.Instance.Clear();
                StoreDmn.Instance.ClearEx();

                PelveNo.Instance.WriteLog("Set BusinessDmn.Instance.endStatus = 6", PelveNoTypeEnum.None);
                // endStatus 6 and the EndBusinessStatus value 6 are set together at the end of
                // cleanup; keep them in step.
                BusinessDmn.Instance.endStatus = 6;
                // presType goes back to 1 rather than 0; the remaining fields go back to false,
                // empty, zero or null.
                BusinessDmn.Instance.presType = 1;
                BusinessDmn.Instance.isTaiji = false;
                BusinessDmn.Instance.taijiIsNormal = false;
                BusinessDmn.Instance.ftId = "";
                BusinessDmn.Instance.secBusinessType = SecondBusiTypeEnu.None;
                BusinessDmn.Instance.postedDrugs = null;
                BusinessDmn.Instance.dtpDrugs = null;
                BusinessDmn.Instance.drugPartners = null;
                BusinessDmn.Instance.isAgJoining = false;
                BusinessDmn.Instance.isAgJoininged = false;
                BusinessDmn.Instance.subBusinessType = 0;
                BusinessDmn.Instance.isAgCancelJoin = false;
                BusinessDmn.Instance.wxParam = null;
                BusinessDmn.Instance.couponId = 0;
                BusinessDmn.Instance.couponCode = "";
                BusinessDmn.Instance.busiType = 0;
                BusinessDmn.Instance.onlyPictureType = "";
                BusinessDmn.Instance.zenvobexChatType = 0;

                PatientInfoDmn.Instance.Clear();
                PresInfoChecker.Instance.Clear();

                CommandPoster.Instance.PostCommand(CbCommandType.EndBusinessStatus, 6);

            }

            return true;
        }

        /// <summary>
        /// 玩码患者基本信息
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public bool HandleMaskUser(OldCommand cmd, ref object response)
        {
            try
            {
                if (!StatusInfoDmn.Instance.isInit)
                {
                    throw new Exception("尚未初始化");
                }

                // The as cast yields null for any non-string data, so a wrong type and an empty
                // string end in the same error.
                string user = cmd.data as string;
                if (user == null || user.Length == 0)
                {
                    throw new Exception("用户数据异常");
                }

                // The same string that was just checked is passed on.
                ConsultSDK.PharmacistReportUser((string)cmd.data);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }

        /// <summary>
        /// 离线保存夜间单
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public bool HandleSaveOfflineBusiness(OldCommand cmd, ref object response)
        {
            try
            {
                // data is an object array in a fixed order: PhoneUser, first reason, symptom
                // description, advice, a List of DrugInfo and busiId. Elements past the sixth are
                // ignored, and a wrong element type throws InvalidCastException. Unlike the other
                // handlers, this one has no isInit check.
                object[] datas = (object[])cmd.data;
                if (datas.Length < 6)
                {
                    throw new Exception("命令参数异常");
                }

                PhoneUser user = (PhoneUser)datas[0];
                // The doctor snapshot supplies the name for a new record, and the store id and
                // name for the recommendation.
                Doctor doctor = DoctorDmn.Instance.ConvertToDoctor();
                string fstReason = (string)datas[1];
                string descSymptom = (string)datas[2];
                string advice = (string)datas[3];
                List<DrugInfo> drugInfos = (List<DrugInfo>)datas[4];
                // Unboxing needs a boxed long, so a boxed int here throws even though its value
                // would fit.
                long busiId = (long)datas[5];

                int nr = -1;

                // -1 means no record exists yet: StartBusiness creates one and writes its id back
                // through the ref argument, and EndBusiness then marks it finished straight away.
                // Any other busiId is used as given.
                if (busiId == -1)
                {
                    //创建业务记录
                    nr = appm.StartBusiness(user.phoneNum, 0, 0, doctor.fullName, ref busiId, 0, 0, user.status, 1, 0, null);
                    if (nr != 0)
                    {
                        throw new Exception("启动业务失败，错误码：" + nr);
                    }

                    //设置业务结束状态
                    nr = appm.EndBusiness(busiId, "0", "0", "", fstReason, descSymptom, 0, "", PatientDmn.Instance.inquiryDmnData.IntHospitalDiagnose);
                    // EndBusiness also reads the diagnosis from the shared PatientDmn inquiry
                    // data, so that data must be non-null, not only the command data.
                    if (nr != 0)
                    {
                        throw new Exception("记录症状失败，错误码：" + nr);
                    }
                }

                //记录症状
                nr = appm.UploadBusiSympton(busiId, fstReason, descSymptom);
                // The symptoms are uploaded on both paths, including directly after a new record
                // has been created and ended.
                if (nr != 0)
                {
                    throw new Exception("记录症状失败，错误码：" + nr);
                }

                //记录药师建议
                if (advice != null && advice.Length > 0)
                {
                    // Advice is optional; a null or empty string skips this call.
                    nr = appm.UploadBusiAdvice(busiId, advice);
                    if (nr != 0)
                    {
                        throw new Exception("记录建议失败，错误码：" + nr);
                    }
                }

                //上传推荐记录
                List<DrugDetail> drugDetails = new List<DrugDetail>();
                // A null drug list throws here; an empty list only leads to no recommendation
                // upload.
                foreach (DrugInfo drugInfo in drugInfos)
                {
                    DrugDetail detail = new DrugDetail();
                    detail.drugId = drugInfo.drugid;
                    detail.chainSellId = drugInfo.chainsellid;
                    detail.storeSellId = drugInfo.storesellid;
                    // DrugInfo.value becomes the quantity drugNum; the fields are copied one by
                    // one with no conversion.
                    detail.drugNum = drugInfo.value;
                    detail.dosage = drugInfo.dosage;
                    detail.spec = drugInfo.spec;
                    detail.drugUnit = drugInfo.unit;

                    drugDetails.Add(detail);
                }

                if (drugDetails.Count > 0)
                {
                    UploadRecommandParam recommandParam = new UploadRecommandParam();
                    recommandParam.busiId = busiId;
                    recommandParam.storeId = doctor.storeId;
                    recommandParam.storeName = doctor.storeName;
                    recommandParam.drugs = drugDetails;
                    // drugQueryType comes from the shared StoreDmn, not from the command.
                    recommandParam.drugQueryType = StoreDmn.Instance.DrugQueryType;

                    nr = appm.UploadRecommandInfo(recommandParam);
                    if (nr != 0)
                    {
                        throw new Exception("提交推荐记录失败，" + GetWebServiceErr(nr), null);
                    }
                }

                // response is set only when every step has succeeded, and then holds the new id or
                // the one passed in. A failure stops the sequence at that step, and earlier
                // service calls are not reversed by this method.
                response = busiId;
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return true;
        }

    }
}
