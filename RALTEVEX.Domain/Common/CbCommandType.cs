using Common;

namespace RALTEVEX.Domain.Common
{
    /// <summary>
    /// 操作命令类型枚举
    /// </summary>
    public enum CbCommandType : int
    {
        /// <summary>
        /// 任务分配
        /// </summary>
        NewTask = 0x00000000,
        /// <summary>
        /// 请求视频
        /// </summary>
        RequestTalk = 0x00000001,
        /// <summary>
        /// 请求视频授权
        /// </summary>
        RequsetAuth = 0x00000002,
        /// <summary>
        /// 中断视频语音
        /// </summary>
        EndTalk = 0x00000003,
        /// <summary>
        /// 中断视频授权
        /// </summary>
        EndAuth = 0x00000004,
        /// <summary>
        /// 用户位置变更
        /// </summary>
        UserPositon = 0x00000005,
        /// <summary>
        /// 显示图片
        /// </summary>
        ShowPic = 0x00000006,
        /// <summary>
        /// 图片接收开始
        /// </summary>
        RecvPicStart = 0x00000007,
        /// <summary>
        /// 图片接收进度
        /// </summary>
        RecvPicPercent = 0x00000008,
        /// <summary>
        /// 图片接受结束
        /// </summary>
        RecvPicFinish = 0x00000009,
        /// <summary>
        /// 任务完成
        /// </summary>
        TaskFinish = 0x0000000A,
        /// <summary>
        /// 用户取消
        /// </summary>
        UserCancel = 0x0000000B,
        /// <summary>
        /// 用户开启视频
        /// </summary>
        OpenVideo = 0x0000000C,
        /// <summary>
        /// 用户关闭视频
        /// </summary>
        CloseVideo = 0x0000000D,
        /// <summary>
        /// 药师离开状态
        /// </summary>
        PharmacistLeave = 0x000000E,
        /// <summary>
        /// 断开连接
        /// </summary>
        DisConnect = 0x0000000F,
        /// <summary>
        /// 业务回话
        /// </summary>
        ReConnect = 0x00000010,
        /// <summary>
        /// 用户超时位置
        /// </summary>
        UserPositonTimeOut=0x00000011,
        /// <summary>
        /// avu debug info
        /// </summary>
        AvDebugInfo =0x00000012,
        /// <summary>
        /// 主动推送消息
        /// </summary>
        PushMessage =0x00000013, 
        /// <summary>
        /// 药师前台不在此处
        /// </summary>
        NotHere=0x00000014,
        /// <summary>
        /// 前台上传电子处方单
        /// </summary>
        ElecPres=0x00000015,
        /// <summary>
        /// 排队人数
        /// </summary>
        WaitNum=0x00000016,
        /// <summary>
        /// 拒绝预约电话
        /// </summary>
        RefuseApptCall=0x00000017,
        /// <summary>
        /// 保存会话临时会话数据
        /// </summary>
        SaveCurrentInfo = 0x00000018,
        /// <summary>
        /// 汇报排队情况
        /// </summary>
        ReportNum=0x00000019,
        /// <summary>
        /// 视频的码率和丢包率
        /// </summary>
        AVBitrats = 0x000001A,
        /// <summary>
        /// UDP刷新成功
        /// </summary>
        RefreshUDPFinish = 0x000001B,
        /// <summary>
        /// 业务结束状态
        /// </summary>
        EndBusinessStatus = 0x000001C,
        /// <summary>
        /// 断开链接导致登录失败
        /// </summary>
        DisServerLoginFailed = 0x0000001D,
        /// <summary>
        /// PC业务关键步骤日志
        /// </summary>
        PCBusiLogInfo=0x0001E,
        /// <summary>
        /// PC 创建会话器完成或结束
        /// </summary>
        CreateRtcRoomStatus=0x0001F
    }
}
