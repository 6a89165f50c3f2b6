namespace RALTEVEX.Domain.Common
{
    /// <summary>
    /// 业务带来的药品的取法, 按位组合(ConsultWndFactory.GetThirdDrugType的返回值)
    /// </summary>
    public enum DrugShowType : int
    {
        /// <summary>
        /// 按药品编号从药品库取
        /// </summary>
        DB_DRUG = 1,
        /// <summary>
        /// 按第三方在售编号取
        /// </summary>
        THIRD_SELL_ID = 2,
    }
}
