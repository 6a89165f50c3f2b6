/*
 * XmlSerializer target for the dosage-usage config file; each item under TradDosageUnit is read as
 * a string element.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace RALTEVEX.Domain.WebService
{
    /// <summary>
    /// Config\Data\DosageUsageCfg.xml, 登录时读入systemDmn.WesternDrugUsageCfg。
    /// XmlArray的名字是外层节点, 其子节点是列表项。
    /// </summary>
    [Serializable]
    [XmlRoot("DosageUsage")]
    public class WesternUsageConfig
    {
        [XmlArray("TradDosageUnit")]
        public List<string> TradDosageUnit { get; set; }
    }
}
