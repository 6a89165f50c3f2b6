using RALTEVEX.Busi.Manager;

namespace RALTEVEX.Tools
{
    /// <summary>
    /// 把web服务的返回码转成提示文字, 用OldDataOperator中的对照表
    /// </summary>
    public static class ErrorHandler
    {
        /// <summary>
        /// errorMessage defaults to empty when the caller has no server text.
        /// </summary>
        public static string GetWebServiceErr(int nres, string errorMessage = "")
        {
            return OldDataOperator.GetWebServiceErr(nres, errorMessage);
        }
    }
}
