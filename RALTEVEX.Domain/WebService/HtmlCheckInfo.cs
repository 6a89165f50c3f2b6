namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// Result of one check item; result is 0 for no problem and 1 for a problem.
    /// </summary>
    public class HtmlCheckInfo
    {
        /// <summary>
        /// 类型
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 0:无问题,1,有问题
        /// </summary>
        public int result { get; set; }

        //描述
        public string description { get; set; }

        /// <summary>
        /// 建议
        /// </summary>
        public string tips { get; set; }
    }
}
