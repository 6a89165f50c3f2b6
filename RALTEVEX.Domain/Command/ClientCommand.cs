/*
 * Plain request and response objects that carry the arguments for client operations such as ending
 * a business, starting a talk session, rating, replying, reporting symptoms and handling pictures.
 * Each class only holds public fields with initial values. Strings mostly start as "" and most ids
 * start at -1, so a newly created object has no null in those fields.
 */
using System;
using System.Drawing;

namespace RALTEVEX.Domain.Command
{
    public class EndBusinessRequest
    {
        public string symptonKey = "";
        public string sympton = "";
    }

    /// <summary>
    /// Settings for one audio/video session. The local and remote window handles start as
    /// IntPtr.Zero, the two Rectangle areas start empty, and every numeric setting stays 0 until it
    /// is assigned.
    /// </summary>
    public class TalkRequest
    {
        public IntPtr localscreen = IntPtr.Zero;
        public IntPtr remotescreen = IntPtr.Zero;
        public int videoindex;
        public Rectangle localrect;
        public Rectangle remoterect;
        public int bitrates;
        public int videotranstype;
        public int talkangle;
        public int cutwidth;
        public int cutheight;
        public bool havevideo;
        public string audiotype = "";
    }

    public class BusiEvaluationRequest
    {
        public int type;
        public Int64 busiId = -1;
        public string busiType = "";
        public string rvQuality = "";
        public string serviceType = "";
    }

    public class AVDebugInfoRequest
    {
        public Int64 busiId = -1;
        public Int64 audioRecvTotal;
        public Int64 audioSendTotal;
        public Int64 videoRecvTotal;
        public Int64 videoSendTotal;
        public int duringTime;
    }

    public class BusiReplyRequest
    {
        public Int64 busiId = -1;
        public string reply = "";
    }

    public class BusiAdviceRequest
    {
        public int busiType;
        public Int64 busiId = -1;
        public string advice = "";
    }

    /// <summary>
    /// Only busiId, symptonFlag and sympton get initial values here. custName, custSex, custAge,
    /// remark and phone stay null unless assigned, so code that reads them must handle null.
    /// </summary>
    public class BusiSymptonRequest
    {
        public Int64 busiId = -1;
        public string symptonFlag = "";
        public string sympton = "";
        public int busiType;
        public string custName;
        public string custSex;
        public string custAge;
        public string remark;
        public double custWeight;
        public int custAgeMonth;
        public int type = 0;//申请类型（0:新增1:添加流转院内 2:添加流转院外 3:添加团队服务 4.放弃流转患者）
        public string phone;
        public int isOwner = 0;//是否所有者 0：普通 1：所有者
        public int limitPass;
    }

    public class PictureRequest
    {
        public Int64 picId = -1;
        public string picUrl = "";
        //存放位置类型
        public string location = "";
    }

    /// <summary>
    /// picId is a string here, while PictureRequest keeps its picId as an Int64. opType starts at
    /// -1, which is neither of the two listed values, until a caller sets it.
    /// </summary>
    public class AuthPictureRequest
    {
        public Int64 auditId = -1;
        public string picId = "";
        //0：发送对方 1：发送自己
        public int opType = -1;
        public string reason = "";
        //对方上传影像压缩后的路径
        public string localFile = "";
        public object picPresInfo = null;
        public string origPic = "";
    }

    /// <summary>
    /// type starts at -1, which is none of the four listed operation codes, so a response whose
    /// type was never set differs from any real choice.
    /// </summary>
    public class AuthPictureResponse
    {
        public string picId = "";
        //处方在本地的绝对路径
        public string comPicPath = "";
        //操作类型 0：是 1：否 2：看原图 3：重做
        public int type = -1;
        public string reason = "";
        public string fullFileId = "";
    }
}
