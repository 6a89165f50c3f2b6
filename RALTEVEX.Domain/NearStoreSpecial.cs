namespace RALTEVEX.Domain
{
    public class NearStoreSpecial
    {
        /// <summary>
        /// 门店类型（0-自营，1-加盟，2-前置仓）
        /// </summary>
        public int storeType { get; set; }

        /// <summary>
        /// 支付类型（0-微信支付，1-支付宝支付，2-近场返回扫码支付）
        /// </summary>
        public int payType { get; set; }

        /// <summary>
        /// 年龄最大值，-1-不限制 大于0表示具体年龄
        /// </summary>
        public int ageMax = -1;

        /// <summary>
        /// 年龄最小值，-1-不限制 大于0表示具体年龄
        /// </summary>
        public int ageMin = -1;

        /// <summary>
        /// 配送范围内提示信息，为空表示不存在或者获取到
        /// </summary>
        public string regionTips = "";

        /// <summary>
        /// Bit flags: 0x0001 drug sharing, 0x0002 health pre-medication; values can be combined.
        /// </summary>
        public int overAgePushDrug = 0;  //0x0001，药品分享  0x0002，健康前药
    }
}
