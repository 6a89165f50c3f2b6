namespace RALTEVEX.Domain.Command
{
    /// <summary>
    /// 命令请求参数的标记接口。命令按自己的请求类型(SimpleRequest, GetDrugsRequest, ...)转换后读取。
    /// </summary>
    public interface ICommandRequest
    {
    }
}
