namespace RALTEVEX.Domain
{
    /// <summary>
    /// 问诊类型
    /// </summary>
    public enum DiagnosisType : int
    {
        /// <summary>
        /// 微问诊
        /// </summary>
        MicroInquiry = 0,
        /// <summary>
        /// 山东医保
        /// </summary>
        ShandongMedicalInsurance = 1,
    }
}
