namespace BusinessModule.WebService
{
    /// <summary>
    /// 智能用法用量的计算方式(DrugDosage.type, 请求GetDrugDosage的type): 0 按年龄, 1 按体重
    /// </summary>
    public enum DrugDosageType
    {
        /// <summary>
        /// 按年龄
        /// </summary>
        DrugDosageAge = 0,
        /// <summary>
        /// 按体重
        /// </summary>
        DrugDosageWeight = 1,
    }
}
