/*
 * Collects a patient, a diagnosis and a drug list from HTML fragments in two prescription layouts,
 * then turns the drugs into recipe entries, names or JSON. Each Parse method loads one fragment
 * with HtmlAgilityPack and reads nodes by absolute paths from the fragment root. It fills the
 * shared user, disease and drugs properties, creating each object the first time a value arrives,
 * so repeated calls on one instance build up a single record. Parsers that catch exceptions log
 * them and leave earlier data in place. ParseDrugFromHtmlCyvaria returns its drug instead of
 * storing it, and ToRecipDrugs and ToDrugNames read the drugs list afterwards.
 */
using Common.Tools;
using RALTEVEX.Trade.OldWebService;
using HtmlAgilityPack;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WorkStation.UI.Common
{
    public class HtmlPresInfo
    {
        public HtmlUserInfo user { get; set; }

        public HtmlDiseaseInfo disease { get; set; }

        public List<HtmlDrugInfo> drugs { get; set; }

        /// <summary>
        /// 阿里处方单解析用户信息
        /// </summary>
        /// <param name="html">阿里处方html信息</param>
        public void ParseUserFromAli(string html)
        {
            // Expects a fragment whose root span holds the label as its first child and the value
            // as its second. One call sets at most one user field, chosen by the trimmed label
            // ending in an ASCII colon, and an unknown label only creates an empty user. A missing
            // span or second child throws before user is touched, and the error is logged.
            try
            {
                HtmlAgilityPack.HtmlDocument hDoc = new HtmlAgilityPack.HtmlDocument();
                hDoc.LoadHtml(html);
                HtmlNode spanNode = hDoc.DocumentNode.SelectSingleNode("/span");
                string key = spanNode.FirstChild.InnerText;
                string val = spanNode.ChildNodes[1].InnerText;
                if (user == null)
                {
                    user = new HtmlUserInfo();
                }
                switch (key?.Trim())
                {
                    case "姓名:":
                        user.Name = val?.Trim();
                        break;
                    case "性别:":
                        user.Sex = val?.Trim();
                        break;
                    case "年龄:":
                        user.Age = val?.Trim();
                        break;
                    case "备孕、妊娠、哺乳:":
                        user.Pregnant = val?.Trim();
                        break;
                    case "肝功能异常:":
                        user.Liver = val?.Trim();
                        break;
                    case "肾功能异常:":
                        user.Kidney = val?.Trim();
                        break;
                    case "过敏史:":
                        user.Allergy = val?.Trim();
                        break;
                    case "既往史:":
                        user.History = val?.Trim();
                        break;
                    case "家族史:":
                        user.Family = val?.Trim();
                        break;
                }
            }
            catch (Exception ex)
            {
                BusinessLog.GetLog().WriteLog("ParseUserFrom", ex.ToString());
            }
        }

        /// <summary>
        /// Reads the label from the root span and the value from the first child of the root div.
        /// The disease object is created before the label is matched, so even an unrecognised label
        /// leaves disease non-null.
        /// </summary>
        public void ParseDiseaseFromAli(string html)
        {
            try
            {
                HtmlAgilityPack.HtmlDocument hDoc = new HtmlAgilityPack.HtmlDocument();
                hDoc.LoadHtml(html);
                
                HtmlAgilityPack.HtmlNode spanNode = hDoc.DocumentNode.SelectSingleNode("/span");
                HtmlAgilityPack.HtmlNode divNode = hDoc.DocumentNode.SelectSingleNode("/div");
                string key = spanNode.FirstChild.InnerText;
                string val = divNode.FirstChild.InnerText;
                if (disease == null)
                {
                    disease = new HtmlDiseaseInfo();
                }
                switch (key?.Trim())
                {
                    case "主诉:":
                        disease.MainAppeal = val?.Trim();
                        break;
                    case "现病史:":
                        disease.Current = val?.Trim();
                        break;
                    case "主诊断:":
                        // A blank diagnosis sets the list to null rather than to an empty list;
                        // otherwise this single trimmed value replaces any earlier diagnoses.
                        disease.Diagnosis = string.IsNullOrEmpty(val?.Trim()) ? null : new List<string> { val?.Trim() };
                        break;
                }
            }
            catch (Exception ex)
            {
                BusinessLog.GetLog().WriteLog("ParseDiseaseFrom", ex.ToString());
            }
            finally
            {
                // Disease is still null here only when no earlier call created it and this call
                // threw before creating it, for example on a fragment with no root span or div;
                // the whole fragment is then written to the user log.
                if (disease == null)
                {
                    UserLog.GetLog().WriteLog($"解析疾病为空，Html:{html}");
                }
            }
        }

        public void ParseDrugListFromHtmlAli(string html)
        {
            try
            {
                HtmlAgilityPack.HtmlDocument hDoc = new HtmlAgilityPack.HtmlDocument();
                hDoc.LoadHtml(html);
                // SelectNodes returns null when no root tbody row matches, which makes Count throw
                // and gets logged. The second row is taken as the data row, and the first is
                // skipped.
                HtmlAgilityPack.HtmlNodeCollection tbodyNodes = hDoc.DocumentNode.SelectNodes("/tbody/tr");
                if (tbodyNodes.Count < 2)
                {
                    return;
                }
                var nodeValues = new List<string>();
                // Blank cells are dropped, so the positions used below count only non-blank cells.
                foreach (var td in tbodyNodes[1].ChildNodes)
                {
                    if (td.InnerText.Trim() == "")
                    {
                        continue;
                    }
                    nodeValues.Add(td.InnerText.Trim());
                }
                // The list is created before the nine-value check, so a short row can still leave
                // drugs as an empty list. Each call adds at most one drug.
                if (drugs == null)
                {
                    drugs = new List<HtmlDrugInfo>();
                }
                HtmlDrugInfo drug = new HtmlDrugInfo();
                // Positions 0 and 5 are skipped. With nine values v0 to v8: name is v1, spec v2,
                // dosage v3, frequency v4, usage v6, number v7 and unit v8. Values after v8 are
                // ignored.
                var index = 1;
                if(nodeValues.Count < 9)
                {
                    return;
                }
                drug.DrugName = nodeValues[index++];
                drug.Spec = nodeValues[index++];
                drug.Dosage = nodeValues[index++];
                drug.Frequency = nodeValues[index++];
                index++;
                drug.Usage = nodeValues[index++];
                drug.Number = nodeValues[index++];
                drug.Unit = nodeValues[index];
                drugs.Add(drug);
            }
            catch (Exception ex)
            {
                BusinessLog.GetLog().WriteLog("ParseDrugListFromHtml", ex.ToString());
            }
            
        }

        /// <summary>
        /// Requires drugs to be non-null, because the loop over it sits outside the per-item try. A
        /// Number that is not a plain integer, such as "2 boxes" or null, makes TryParse set num to
        /// 0, while "3" gives 3. Unit and Days are not carried over.
        /// </summary>
        public List<RecipeDrug> ToRecipDrugs()
        {
            List<RecipeDrug> list = new List<RecipeDrug>();
            foreach(var drug in drugs)
            {
                try
                {
                    int num = 0;
                    int.TryParse(drug.Number, out num);
                    list.Add(new RecipeDrug
                    {
                        drugName = drug.DrugName,
                        specs = drug.Spec,
                        dosage = drug.Dosage,
                        usage = drug.Usage,
                        frequency = drug.Frequency,
                        num = num
                    });
                }
                catch { }
            }
            return list;
        }

        /// <summary>
        /// Also requires drugs to be non-null. Each drug gives one entry, a null DrugName included,
        /// while a null drug throws inside the try and is skipped.
        /// </summary>
        public List<string> ToDrugNames()
        {
            List<string> drugNames = new List<string>();
            foreach (var drug in drugs)
            {
                try
                {
                    drugNames.Add(drug.DrugName);
                }
                catch { }
            }
            return drugNames;
        }

        /// <summary>
        /// 美团诊所处方单解析用户基本信息
        /// </summary>
        /// <param name="html">美团html信息</param>
        public void ParseUserBasicFromCyvaria(string html)
        {
            // Labels here end in a full-width colon, unlike the Ali labels, and user is created
            // only once some span matches. When there is no root span, SelectNodes yields null,
            // the loop throws and the error is logged.
            try
            {
                HtmlAgilityPack.HtmlDocument hDoc = new HtmlAgilityPack.HtmlDocument();
                hDoc.LoadHtml(html);
                // Each span's text is matched by prefix against the full-width-colon labels.
                HtmlAgilityPack.HtmlNodeCollection spanNodes = hDoc.DocumentNode.SelectNodes("/span");
                foreach (var spanNode in spanNodes)
                {
                    string content = spanNode.InnerText.Trim();
                    // A span matching no label is skipped, and later spans are still read.
                    if (content.StartsWith("姓名：", StringComparison.Ordinal))
                    {
                        if (user == null)
                        {
                            user = new HtmlUserInfo();
                        }
                        // Replace removes every occurrence of the label, not only the prefix, so a
                        // value that repeats the label text loses that text too.
                        user.Name = content.Replace("姓名：", "");
                    }
                    else if (content.StartsWith("性别：", StringComparison.Ordinal))
                    {
                        if (user == null)
                        {
                            user = new HtmlUserInfo();
                        }
                        user.Sex = content.Replace("性别：", "");
                    }
                    else if (content.StartsWith("年龄：", StringComparison.Ordinal))
                    {
                        if (user == null)
                        {
                            user = new HtmlUserInfo();
                        }
                        user.Age = content.Replace("年龄：", "");
                    }
                    else if (content.StartsWith("体重：", StringComparison.Ordinal))
                    {
                        if (user == null)
                        {
                            user = new HtmlUserInfo();
                        }
                        user.Weight = content.Replace("体重：", "");
                    }
                    else if (content.StartsWith("肝功能：", StringComparison.Ordinal))
                    {
                        if (user == null)
                        {
                            user = new HtmlUserInfo();
                        }
                        user.Liver = content.Replace("肝功能：", "");
                    }
                    else if (content.StartsWith("肾功能：", StringComparison.Ordinal))
                    {
                        if (user == null)
                        {
                            user = new HtmlUserInfo();
                        }
                        user.Kidney = content.Replace("肾功能：", "");
                    }
                    else if (content.StartsWith("妊娠哺乳：", StringComparison.Ordinal))
                    {
                        if (user == null)
                        {
                            user = new HtmlUserInfo();
                        }
                        user.Pregnant = content.Replace("妊娠哺乳：", "");
                    }
                }
            }
            catch (Exception ex)
            {
                BusinessLog.GetLog().WriteLog("ParseUserFrom", ex.ToString());
            }
        }

        /// <summary>
        /// 美团诊所处方单解析用户其他信息
        /// </summary>
        /// <param name="html">美团html信息</param>
        public void ParseUserExtraFromCyvaria(string html)
        {
            // This method has no catch, so an exception from loading or reading reaches the
            // caller. A fragment without root p elements simply returns.
            HtmlAgilityPack.HtmlDocument hDoc = new HtmlAgilityPack.HtmlDocument();
            hDoc.LoadHtml(html);
            HtmlAgilityPack.HtmlNodeCollection pNodes = hDoc.DocumentNode.SelectNodes("/p");
            if (pNodes == null)
            {
                return;
            }
            foreach (var pNode in pNodes)
            {
                string content = pNode.InnerText.Trim();
                if (content.StartsWith("过敏史：", StringComparison.Ordinal))
                {
                    if (user == null)
                    {
                        user = new HtmlUserInfo();
                    }
                    user.Allergy = content.Replace("过敏史：", "");
                }
                else if (content.StartsWith("其他病史：", StringComparison.Ordinal))
                {
                    if (user == null)
                    {
                        user = new HtmlUserInfo();
                    }
                    user.History = content.Replace("其他病史：", "");
                }
                else if (content.StartsWith("家族病史：", StringComparison.Ordinal))
                {
                    if (user == null)
                    {
                        user = new HtmlUserInfo();
                    }
                    user.Family = content.Replace("家族病史：", "");
                }
            }
        }

        /// <summary>
        /// 美团诊所处方单解析疾病信息
        /// </summary>
        /// <param name="html">美团html信息</param>
        public void ParseDiseaseFromCyvaria(string html)
        {
            try
            {
                HtmlAgilityPack.HtmlDocument hDoc = new HtmlAgilityPack.HtmlDocument();
                hDoc.LoadHtml(html);

                HtmlAgilityPack.HtmlNode labelNode = hDoc.DocumentNode.SelectSingleNode("/label");
                string content = labelNode.InnerText.Trim();
                // The label must start with the four characters tested. A trimmed label shorter
                // than four characters makes Substring throw, and a missing label node throws as
                // well; both are logged.
                if (!string.IsNullOrEmpty(content) && content.Length > 0 && content.Substring(0, 4) == "诊断结果")
                {
                    // Only divs exactly five levels below the root are read, and the trimmed text
                    // of each one becomes one diagnosis entry.
                    HtmlAgilityPack.HtmlNodeCollection divNodes = hDoc.DocumentNode.SelectNodes("/div/div/div/div/div");
                    // Diagnosis is created only together with a new disease, so a disease from an
                    // earlier call keeps its list and each call appends to it, with no
                    // deduplication. If that existing list is null, Add throws and the error is
                    // logged.
                    if (disease == null)
                    {
                        disease = new HtmlDiseaseInfo();
                        disease.Diagnosis = new List<string>();
                    }
                    if (divNodes != null && divNodes.Count > 0)
                    {
                        foreach (var divNode in divNodes)
                        {
                            disease.Diagnosis.Add(divNode?.InnerText?.Trim());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BusinessLog.GetLog().WriteLog("ParseDiseaseFrom", ex.ToString());
            }
        }

        /// <summary>
        /// 美团诊所 解析药品单条信息
        /// </summary>
        /// <param name="html">美团单条药品html信息</param>
        /// <returns>药品数据</returns>
        public HtmlDrugInfo ParseDrugFromHtmlCyvaria(string html)
        {
            // The name comes from the p and the spec from the span inside the root div's div. Text
            // up to the last ']' is dropped only when that bracket is past position 0. Example:
            // "[A]Med 10mg" with spec "10mg" is cut at index 2 to "Med 10mg", and removing the
            // spec leaves "Med " with a trailing space. The drug is returned rather than added to
            // drugs, and null means parsing threw.
            try
            {
                HtmlAgilityPack.HtmlDocument hDoc = new HtmlAgilityPack.HtmlDocument();
                hDoc.LoadHtml(html);
                string nameString = hDoc.DocumentNode.SelectSingleNode("/div/div/p").InnerText;
                string specString = hDoc.DocumentNode.SelectSingleNode("/div/div/span").InnerText;
                int ind = nameString.LastIndexOf("]");
                if (ind > 0)
                {
                    nameString = nameString.Substring(ind + 1, nameString.Length - ind - 1);
                }
                string name = string.IsNullOrEmpty(specString) ? nameString : nameString.Replace(specString, "");

                return new HtmlDrugInfo
                {
                    DrugName = name,
                    Spec = specString,
                };
            }
            catch (Exception ex)
            {
                BusinessLog.GetLog().WriteLog("ParseDrugListFromHtml", ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Returns null, not "[]", when no drug list exists; an empty list serializes as [].
        /// </summary>
        public string DrugListString()
        {
            if (drugs == null)
                return null;
            return Newtonsoft.Json.JsonConvert.SerializeObject(drugs);
        }

        /// <summary>
        /// Serializes user, disease and drugs under those lower-case property names with
        /// Newtonsoft's default settings, so null properties appear as null.
        /// </summary>
        public string ToJsonString()
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }
    }

    /// <summary>
    /// Disease details from the parsers. The Ali parser sets MainAppeal, Current or a one-item
    /// Diagnosis, while the other layout only appends to Diagnosis.
    /// </summary>
    public class HtmlDiseaseInfo
    {
        public string MainAppeal { get; set; }

        public string Current { get; set; }

        public List<string> Diagnosis { get; set; }
    }

    public class HtmlDrugInfo
    {
        public string DrugName { get; set; }

        public string Spec { get; set; }

        public string Dosage { get; set; }

        public string Usage { get; set; }

        public string Frequency { get; set; }

        public string Number { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// None of the parsers here set Days, and ToRecipDrugs does not copy it.
        /// </summary>
        public string Days { get; set; }
    }
}
