namespace RALTEVEX.Domain.Command
{
    /// <summary>
    /// 命令响应结果的标记接口。调用方按命令返回的类型(通常是SimpleRespone)转换后读取。
    /// </summary>
    public interface ICommandRespone
    {
    }
}
