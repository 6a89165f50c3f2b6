namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// Not a data contract, so it carries no serialization attributes; riskType uses 1 to 3 as
    /// noted.
    /// </summary>
    public class HtmlRiskInfo
    {
        /// <summary>
        /// 说明
        /// </summary>
        public string risk { get; set; }

        /// <summary>
        /// 风险等级(1:绿色 2:橙色 3:红色)
        /// </summary>
        public int riskType { get; set; }

        /// <summary>
        /// 问题
        /// </summary>
        public string problem { get; set; }

        /// <summary>
        /// 建议
        /// </summary>
        public string tips { get; set; }
    }
}
