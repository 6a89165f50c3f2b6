/*
 * A plain event payload with public fields and no logic of its own; the poster fills every field
 * and handlers read them directly.
 */
using System;
using RALTEVEX.Domain.Command;

namespace RALTEVEX.Domain
{
    /// <summary>
    /// 命令执行结果, 由ResultPoster发给界面。type, data, sender, userdata与OldCommand的同名字段对应,
    /// result和error是执行器的返回值和异常。
    /// </summary>
    public class ResultEventArgs : EventArgs
    {
        public OpCommandType type;
        public bool result;
        public Exception error;
        public object data;
        public object sender;
        public object userdata;
    }
}
