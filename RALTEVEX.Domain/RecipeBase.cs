namespace RALTEVEX.Domain
{
    /// <summary>
    /// 处方的公共定义
    /// </summary>
    public class RecipeBase
    {
        /// <summary>
        /// 图片处方的审核状态
        /// </summary>
        public enum AuthStateEnum : int
        {
            /// <summary>
            /// 待审核
            /// </summary>
            WaitAuth = 0,
            /// <summary>
            /// 审核通过
            /// </summary>
            NomalAuth = 1,
            /// <summary>
            /// 审核不通过
            /// </summary>
            AbnomalAuth = 2,
        }
    }
}
