using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RALTEVEX.ChatUI.Models
{
    /// <summary>
    /// 处方审核申诉可选的理由(Config\Data\AppealOptionConfig.xml)
    /// </summary>
    [Serializable, XmlRoot("AppealOptionConfig")]
    public class AppealOptionConfig
    {
        [XmlArray("Options")]
        [XmlArrayItem("Option")]
        public List<string> Options { get; set; }
    }
}
