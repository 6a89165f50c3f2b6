/*
 * Carries the command name, request and callback of one AsyncExecute call as the thread-pool state
 * object, which the work item casts back to read them.
 */
using RALTEVEX.Domain.Command;
using System;

namespace RALTEVEX.Busi.Manager
{
    class CmdAsyncEvent
    {
        public string strType;
        public ICommandRequest request;
        public Action<ICommandRespone, Boolean, Exception> callback;
        public CmdAsyncEvent(string type, ICommandRequest cmdRequest, Action<ICommandRespone, Boolean, Exception> callbackpara)
        {
            strType = type;
            request = cmdRequest;
            callback = callbackpara;
        }
    }
}
