/*
 * Two handlers that wrap picture-authorization inputs from paras into AuthPicture OldCommands for
 * OldCmmandExecutor. Both copy the request sender into the response. AuthPicPresCmd routes by
 * opType between authorizing a picture and uploading an unauthorized one. PCAuthPicPresCmd always
 * authorizes and returns the stored file id. Both return false without a response when
 * initialization is missing or the request is not a SimpleRequest.
 */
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
    class AuthPicPresCmd : AbstractCommand
    {
        override protected bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!StatusInfoDmn.Instance.isInit)
                return false;

            SimpleRequest simpleReq = request as SimpleRequest;
            if (simpleReq == null)
                return false;

            SimpleRespone rsp = new SimpleRespone();
            rsp.sender = simpleReq.sender;
            AuthPictureRequest auth = new AuthPictureRequest();
            auth.opType = (int)simpleReq.paras["opType"];
            auth.reason = simpleReq.paras["reason"] as string;
            auth.origPic = simpleReq.paras["origPic"] as string;
            auth.localFile = simpleReq.paras["localFile"] as string;
            PelveNo.Instance.WriteLog(string.Format("AuthPicPresCmd auth.opType:{0},  auth.reason:{1}, auth.origPic:{2}, auth.localFile:{3}", auth.opType, auth.reason,
                                                    auth.origPic, auth.localFile), PelveNoTypeEnum.None);

            OldCommand cmd = new OldCommand();
            cmd.type = OpCommandType.AuthPicture;
            cmd.data = auth;

            object _respone = null;
            bool retVal = false;
            // opType 0 goes to HandleUploadUnAuthPicture and leaves rsp.data null. Any other value
            // goes to HandleAuthPicture2, whose response object is passed back.
            if (auth.opType != 0)
            {
                retVal = OldCmmandExecutor.Instance.HandleAuthPicture2(cmd, ref _respone);
                rsp.data = _respone; //php诊断二期功能把诊断内容写到respone中
            }
            else
                retVal = OldCmmandExecutor.Instance.HandleUploadUnAuthPicture(cmd, ref _respone);

            respone = rsp;
            return retVal;
        }
    }

    /// <summary>
    /// Calls HandleAuthPicture rather than HandleAuthPicture2, so opType does not affect routing
    /// here.
    /// </summary>
    internal class PCAuthPicPresCmd : AbstractCommand
    {
        protected override bool DoWork(ICommandRequest request, ref ICommandRespone respone)
        {
            if (!StatusInfoDmn.Instance.isInit)
            {
                return false;
            }
            var simpleReq = request as SimpleRequest;
            if (simpleReq == null)
            {
                return false;
            }
            var rsp = new SimpleRespone();
            rsp.sender = simpleReq.sender;
            var auth = new AuthPictureRequest();
            auth.opType = (int)simpleReq.paras["opType"];
            auth.reason = simpleReq.paras["reason"] as string;
            auth.origPic = simpleReq.paras["origPic"] as string;
            auth.localFile = simpleReq.paras["localFile"] as string;
            var picId = simpleReq.paras["picId"] as string;
            // Packs the local file path and the picture id separated by a newline, for example
            // "a.jpg\nid7". A null part concatenates as an empty string.
            auth.picId = auth.localFile + '\n' + picId;

            PelveNo.Instance.WriteLog(string.Format("PCAuthPicPresCmd auth.opType:{0},  auth.reason:{1}, auth.origPic:{2}, auth.picId:{3}", auth.opType, auth.reason,
                                                    auth.origPic, auth.picId), PelveNoTypeEnum.None);

            var cmd = new OldCommand();
            cmd.type = OpCommandType.AuthPicture;
            cmd.data = auth;

            object _respone = null;
            var retVal = OldCmmandExecutor.Instance.HandleAuthPicture(cmd, ref _respone);
            // rsp.data is set only when the executor returns an AuthPictureResponse. Otherwise it
            // stays null, and retVal is still returned.
            var picAuthRsp = _respone as AuthPictureResponse;
            if (picAuthRsp != null)
            {
                rsp.data = picAuthRsp.fullFileId;
            }
            respone = rsp;
            return retVal;
        }
    }
}
