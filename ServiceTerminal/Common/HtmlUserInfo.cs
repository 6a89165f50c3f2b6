namespace WorkStation.UI.Common
{
    /// <summary>
    /// 从第三方问诊网页解析出的患者信息(与HtmlDiseaseInfo、HtmlDrugInfo一起组成HtmlPresInfo)
    /// </summary>
    public class HtmlUserInfo
    {
        public string Name { get; set; }

        public string Sex { get; set; }

        public string Age { get; set; }

        public string Weight { get; set; }

        /// <summary>
        /// 是否怀孕
        /// </summary>
        public string Pregnant { get; set; }

        /// <summary>
        /// 肝功能
        /// </summary>
        public string Liver { get; set; }

        /// <summary>
        /// 肾功能
        /// </summary>
        public string Kidney { get; set; }

        /// <summary>
        /// 过敏史
        /// </summary>
        public string Allergy { get; set; }

        /// <summary>
        /// 既往史
        /// </summary>
        public string History { get; set; }

        /// <summary>
        /// 家族史
        /// </summary>
        public string Family { get; set; }
    }
}
