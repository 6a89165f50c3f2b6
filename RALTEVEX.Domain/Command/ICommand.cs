using System;
using RALTEVEX.Domain.Command;

namespace RALTEVEX.Command
{
    /// <summary>
    /// 按名称由CommandIocFactory创建、由BusinessWrapper/CommandWorker执行的命令
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// 执行命令。返回false表示失败, 出现异常时异常放在error中。
        /// </summary>
        bool Execute(ICommandRequest request, ref ICommandRespone respone, ref Exception error);
    }
}
