using System;

namespace RALTEVEX.Domain.Common
{
    /// <summary>
    /// 服务端推送的事件, 由CommandPoster发给界面: type为回调命令类型, data为随事件带来的数据。
    /// </summary>
    public class ServerEventArgs : EventArgs
    {
        public CbCommandType type;
        public object data;
    }
}
