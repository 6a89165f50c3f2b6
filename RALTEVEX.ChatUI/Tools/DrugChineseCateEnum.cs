namespace RALTEVEX.Tools
{
    /// <summary>
    /// 处方药品大类：西药(中成药)/中药饮片
    /// </summary>
    public enum DrugChineseCateEnum : int
    {
        DRUG_WEST = 0,
        DRUG_CHINESE_HERB = 1,
    }
}
