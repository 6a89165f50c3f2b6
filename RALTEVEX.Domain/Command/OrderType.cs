namespace RALTEVEX.Domain.Command
{
    /// <summary>
    /// 取药品列表的排序方式(GetDrugsRequest.click)
    /// </summary>
    public enum OrderType : int
    {
        /// <summary>
        /// 只取点击量大于0的药品(常用药品)
        /// </summary>
        ASK = 1,
    }
}
