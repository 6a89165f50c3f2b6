/*
 * Holds one chat line of the consultation view: its text, a numeric Type and a time.
 */
namespace RALTEVEX.ChatUI.ViewModels
{
    using System;

    /// <summary>
    /// 问诊聊天消息
    /// </summary>
    public class CMessage
    {
        public DateTime MessageTime
        {
            get;
            set;
        }
        public string Message
        {
            get;
            set;
        }
        public int Type
        {
            get;
            set;
        }
    }
}
