/*
 * Holds one operation: its OpCommandType, untyped data, sender and user payloads, a busicount and
 * a canceled flag. It also has three timestamps, each DateTime.MinValue until set.
 */
using System;

namespace RALTEVEX.Domain.Command
{
    public class OldCommand
    {
        public OpCommandType type;

        public object data;
        public object sender;
        public object userdata;
        public int busicount;

        public DateTime reqtime = DateTime.MinValue;
        public DateTime peektime = DateTime.MinValue;
        public DateTime finishtime = DateTime.MinValue;
        public bool canceled;
    }
}
