/*
 * Converts each drug of a consultation prescription between the service record FastPresDrug and
 * the submit parameter FastPresAuthDrugParam, and holds it in between as a bindable item.
 * FromCDrugList runs CopyFrom on each record. CopyFrom parses the semicolon-joined dosage text
 * into Usage, Frequency, DosageValue, DosageUnit and Remark through HandleDosage. ToCDrugParams
 * runs CopyTo, which joins those fields back into one dosage string through RebuildDosage.
 * ToCTradDrugParams instead puts one shared dosage string on every drug. The choice lists for
 * usage, frequency and units come from an XML file that the static constructor reads once and all
 * instances share.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using RALTEVEX.Trade.OldWebService;
using RALTEVEX.Utility;
using GalaSoft.MvvmLight;

namespace RALTEVEX.ChatUI.ViewModels
{
    using global::Common.Tools;
    using RALTEVEX.Domain;

    /// <summary>
    /// 智能问诊药品项
    /// </summary>
    public class CDrugItem : ObservableObject
    {
        /// <summary>
        /// 问诊1药品ID,询诊2这个字段为表b_group_mb
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// 询诊1药品SEQID,询诊2这个字段为表b_group_cd
        /// </summary>
        public long SeqId { get; set; }
        /// <summary>
        /// 药品名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string Spec { get; set; }
        /// <summary>
        /// 用法-内服
        /// </summary>
        public string Usage { get; set; }
        /// <summary>
        /// 单次剂量数
        /// </summary>
        public string DosageValue { get; set; }
        /// <summary>
        /// 单次剂量 单位
        /// </summary>
        public string DosageUnit { get; set; }
        /// <summary>
        /// 频次
        /// </summary>
        public string Frequency { get; set; }
        /// <summary>
        /// 次数
        /// </summary>
        public string Times { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 天数
        /// </summary>
        public int Days { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public double Number { get; set; }
        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 是否处方药
        /// </summary>
        public bool Rx { get; set; }

        // 这个字段是页面显示用的
        private bool isRevisablity = false;
        /// <summary>
        /// Raises a change notification on every set, even when the value does not change.
        /// </summary>
        public bool IsRevisablity
        {
            get { return isRevisablity; }
            set
            {
                isRevisablity = value;
                RaisePropertyChanged(() => IsRevisablity);
            }
        }

        /// <summary>
        /// Runs once, before the type is first used. The deserialized configuration sits in the
        /// static cModeUsage field, so every item's list properties return the same list objects.
        /// </summary>
        static CDrugItem()
        {
            cModeUsage = XmlConvert.DeserializeFromXml<CModeUsageConfig>(AppDirectory.GetBaseDir(true) + "Config\\Data\\CModeUsageCfg.xml");
        }


        /// <summary>
        /// These four properties hand out the shared configured lists directly, so a change to one
        /// list shows in every item.
        /// </summary>
        public List<string> UsageList
        {
            get { return cModeUsage.Usages; }
        }
        public List<string> FrequencyList
        {
            get { return cModeUsage.Frequencies; }
        }
        public List<string> DosageUnitList
        {
            get { return cModeUsage.DosageUnitList; }
        }
        public List<string> TradDosageUnitList
        {
            get { return cModeUsage.TradDosageUnit; }
        }

        // dosage="内服;1次1袋;一日三次;5-7天用完;[1遍/1次]"
        // dosage="口服;10ml/次;3次/日;饭后服用;;tid;5.5天"
        private void HandleDosage(string dosage)
        {
            CommandLog.GetLog().WriteLog("HandleDosage", dosage);
            // A null or empty dosage leaves all parsed fields as they were.
            if (string.IsNullOrEmpty(dosage))
            {
                return;
            }
            string[] strs = dosage.Split(';');
            // 三个分号没分开
            if (strs == null || strs.Length < 3)
            {
                // Falls back to spaces when the text has fewer than three semicolon-separated
                // parts. If spaces also give fewer than three parts, no field is set.
                strs = dosage.Split(' ');
                if (strs == null || strs.Length < 3)
                {
                    return;
                }
            }
            // 分割字符数组中第一个字符串为用法
            Usage = strs[0];
            // 分割字符数组中的第二个字符串为次数，剂量单位，剂量数
            // 如 1次1袋:次1 袋 1; 1次2粒:次2 粒 2; 1次20ml:次20 ml 20; 1次30mg:次30 mg 30
            Frequency = strs[2];

            // For "1次1袋" the marker is at index 1, and the text after it, "1袋", is the dose. When
            // 次 is absent, IndexOf gives -1 and the whole part is taken.
            int index = strs[1].IndexOf("次");
            string doseStr = strs?[1].Substring(index + 1, strs[1].Length - index - 1);
            // "10ml/次": the dose precedes the marker
            if (string.IsNullOrEmpty(doseStr) && index > 0)
            {
                // For "10ml/次" nothing follows the marker at index 5, so the text before it is
                // used. That text is "10ml/", and the trailing slash is removed.
                doseStr = strs[1].Substring(0, index).TrimEnd('/');
            }
            // Keeps only digits, '.', parentheses and '|' from the dose text, so "1袋" gives "1"
            // and "10ml" gives "10".
            string dose = Regex.Replace(doseStr, @"[^((0-9)|.)]+", "");

            DosageValue = dose;
            // Splits the dose text on every character of the number and takes the last piece as
            // the unit. "10ml" split on '1' and '0' gives "", "", "ml", so DosageUnit becomes
            // "ml".
            string[] array = doseStr.Split(dose.ToCharArray());
            if (array != null && array.Length != 0)
            {
                DosageUnit = array[array.Length - 1];
            }
            // Only the fourth part is kept as Remark, for example "5-7天用完". Any later parts, such
            // as "[1遍/1次]", are dropped.
            if (strs != null && strs.Length >= 4)
            {
                Remark = strs[3];
            }
        }

        /// <summary>
        /// Checks Usage, DosageValue, DosageUnit and Frequency in that order, then joins them as
        /// "Usage;1次ValueUnit;Frequency;Remark", for example "内服;1次1袋;一日三次;5-7天用完". A null Remark
        /// becomes an empty last part. With isReject true, a missing field yields an empty string;
        /// otherwise the exception with the Chinese message reaches the caller.
        /// </summary>
        public string RebuildDosage(bool isReject)
        {
            try
            {
                if (string.IsNullOrEmpty(Usage))
                {
                    throw new Exception("药品用法不能为空");
                }
                if (string.IsNullOrEmpty(DosageValue))
                {
                    throw new Exception("单次剂量不能为空");
                }
                if (string.IsNullOrEmpty(DosageUnit))
                {
                    throw new Exception("剂量单位不能为空");
                }
                if (string.IsNullOrEmpty(Frequency))
                {
                    throw new Exception("使用频次不能为空");
                }

                string dosage = $"{Usage};1次{DosageValue}{DosageUnit};{Frequency};{Remark}";
                return dosage;

            }
            catch (Exception ex)
            {
                if (isReject)
                {
                    return "";
                }
                throw ex;
            }
        }
        /// <summary>
        /// A null record leaves the item untouched. drugId goes to Id and the record's id goes to
        /// SeqId. An unparsable drugNum gives Number 0, and Rx is true only when otc is 0.
        /// </summary>
        public void CopyFrom(FastPresDrug fastDrug)
        {
            if (fastDrug == null)
            {
                return;
            }
            this.Id = fastDrug.drugId;
            this.SeqId = fastDrug.id;
            this.Name = fastDrug.drugName;
            this.Spec = fastDrug.spec;
            double number;
            double.TryParse(fastDrug.drugNum, out number);
            this.Number = number;
            this.Unit = fastDrug.drugUnit;
            this.Rx = (fastDrug.otc == 0);
            HandleDosage(fastDrug.dosage);

            }

        /// <summary>
        /// Creates the parameter when the caller passes null. Only SeqId, the current business id,
        /// Number, Unit and the rebuilt dosage are written. With isReject false, a missing dosage
        /// field throws before dosage is assigned.
        /// </summary>
        public void CopyTo(ref FastPresAuthDrugParam fastDrug, bool isReject =false)
        {
            if (fastDrug == null)
            {
                fastDrug = new FastPresAuthDrugParam();
            }
            fastDrug.id = this.SeqId;
            fastDrug.busiId = BusinessDmn.Instance.ExternalPlatformBusiId;
            fastDrug.drugNum = this.Number;
            fastDrug.drugUnit = this.Unit;
            fastDrug.dosage = RebuildDosage(isReject);
        }
        /// <summary>
        /// Works like CopyTo, except that the caller's dosage text is used as given and this item's
        /// own dosage fields are neither checked nor rebuilt.
        /// </summary>
        public void TradCopyTo(ref FastPresAuthDrugParam fastDrug, string tradDosage)
        {
            if (fastDrug == null)
            {
                fastDrug = new FastPresAuthDrugParam();
            }
            fastDrug.id = this.SeqId;
            fastDrug.busiId = BusinessDmn.Instance.ExternalPlatformBusiId;
            fastDrug.drugNum = this.Number;
            fastDrug.drugUnit = this.Unit;
            fastDrug.dosage = tradDosage;
        }

        /// <summary>
        /// Returns null for a null list. A null element still adds a blank item, because CopyFrom
        /// returns early on null.
        /// </summary>
        public static List<CDrugItem> FromCDrugList(List<FastPresDrug> cDrugs)
        {
            if (cDrugs == null)
            {
                return null;
            }
            List<CDrugItem> drugs = new List<CDrugItem>();
            foreach (FastPresDrug fastDrug in cDrugs)
            {
                CDrugItem drug = new CDrugItem();
                drug.CopyFrom(fastDrug);

                drugs.Add(drug);
            }
            return drugs;
        }

        /// <summary>
        /// An item with a missing dosage field makes this method throw unless isReject is true, so
        /// no partial list comes back in that case.
        /// </summary>
        public static List<FastPresAuthDrugParam> ToCDrugParams(List<CDrugItem> drugs, bool isReject=false)
        {
            if (drugs == null)
            {
                return null;
            }
            List<FastPresAuthDrugParam> cdrugs = new List<FastPresAuthDrugParam>();
            foreach (CDrugItem drug in drugs)
            {
                FastPresAuthDrugParam cdrug = new FastPresAuthDrugParam();
                drug.CopyTo(ref cdrug, isReject);

                cdrugs.Add(cdrug);
            }
            return cdrugs;
        }

        /// <summary>
        /// Every drug receives the same tradDosage string.
        /// </summary>
        public static List<FastPresAuthDrugParam> ToCTradDrugParams(List<CDrugItem> drugs, string tradDosage)
        {
            if (drugs == null)
            {
                return null;
            }
            List<FastPresAuthDrugParam> cdrugs = new List<FastPresAuthDrugParam>();
            foreach (CDrugItem drug in drugs)
            {
                FastPresAuthDrugParam cdrug = new FastPresAuthDrugParam();
                drug.TradCopyTo(ref cdrug, tradDosage);

                cdrugs.Add(cdrug);
            }
            return cdrugs;
        }


        /// <summary>
        /// Filled by the static constructor and read by the list properties above.
        /// </summary>
        private static CModeUsageConfig cModeUsage;

        /// <summary>
        /// Shape of the usage configuration file. The root element is CModeUsage, and each XmlArray
        /// name is the wrapper element of one string list.
        /// </summary>
        [Serializable]
        [XmlRoot("CModeUsage")]
        public class CModeUsageConfig
        {
            [XmlArray("Usage")]
            public List<string> Usages { get; set; }
            [XmlArray("Frequency")]
            public List<string> Frequencies { get; set; }
            [XmlArray("DosageUnit")]
            public List<string> DosageUnitList { get; set; }
            [XmlArray("TradDosageUnit")]
            public List<string> TradDosageUnit { get; set; }

        }
    }
}
