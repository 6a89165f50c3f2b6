using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RALTEVEX.ChatUI.Models
{
    /// <summary>
    /// 审方申诉选项配置 Config\Data\AppealOptionConfig.xml
    /// </summary>
    [Serializable, XmlRoot("AppealOptionConfig")]
    public class AppealOptionConfig
    {
        [XmlArray("Options")]
        [XmlArrayItem("Option")]
        public List<string> Options { get; set; }
    }
}
