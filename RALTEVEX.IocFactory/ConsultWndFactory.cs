/*
 * Loads two XML config files once, when the singleton is built, into a tree of para, subPara,
 * consultItem and subBusinessType objects plus a list of strategy command types, then answers
 * lookups against them. Most getters resolve a key and subKey pair through GetSubOrDefault, which
 * falls back from an exact subPara to the key's defaultSubPara or to the global defaultPara. They
 * return zero, an empty string or null when nothing resolves. GetInstance resolves a consultItem
 * the same way and builds the object through InstanceFactory. Load errors are logged, not thrown,
 * so lookups see whatever was read before a failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RALTEVEX.Utility;
using RALTEVEX.Log;

namespace RALTEVEX.IocFactory
{
    public class ConsultWndFactory
    {
        // xml相关
        private const string strFactoryFileName = "ConsultFunctionCfg.xml"; // 配置findoc会诊界面的文件名
        private const string strFactoryPath = "Config\\Function\\";         // 配置findoc会诊界面的文件路径
        /// <summary>
        /// Set by each reader to the base directory plus strFactoryPath; both config files are read
        /// from this folder.
        /// </summary>
        private string strFullFactoryPath = "";
        private List<para> paras = new List<para>();
        /// <summary>
        /// Global fallback taken from the first top-level defaultPara element; stays null when the
        /// file has none.
        /// </summary>
        private subPara defaultPara;


        // 策略会诊命令
        private List<string> useStrategyCommands = new List<string>();

        private static ConsultWndFactory _Instance;
        public static ConsultWndFactory Instance
        {
            get
            {
                if (_Instance == null)
                {
                    // If two threads race, the constructor, and so the file reads, can run more
                    // than once, but only the first stored instance is kept.
                    System.Threading.Interlocked.CompareExchange(ref _Instance, new ConsultWndFactory(), null);
                }
                return _Instance;
            }
        }

        private ConsultWndFactory()
        {
            try
            {
                // ReadFactoryCfg runs first, so if it throws, the strategy command list is never
                // read; the instance keeps any paras that were added before the failure.
                ReadFactoryCfg();
                ReadStrategyCommandsCfg();
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog(this.GetType().FullName + " error: " + ex.ToString(), PelveNoTypeEnum.None);
            }
        }


        #region 读取会诊界面配置
        private void ReadFactoryCfg()
        {
            string baseDir = AppDirectory.GetBaseDir(true);
            strFullFactoryPath = baseDir + strFactoryPath;
            string filePath = strFullFactoryPath + strFactoryFileName;
            // Expected layout: a syspara root holding para elements, each with subPara and
            // optional defaultSubPara children, plus an optional top-level defaultPara.
            XDocument xDoc = XmlDeal.GetXDocument(filePath);
            XElement rootElement = XmlDeal.GetXElement(xDoc, "syspara");

            // para节点 遍历子女节点
            IEnumerable<XElement> elements = rootElement.Elements("para");
            foreach (XElement element in elements)
            {
                para p = new para();
                Reflex.InstanceAnalyze.Instance.SetXmlInstance(element, p);

                // subPara节点
                IEnumerable<XElement> subElements = element.Elements("subPara");
                foreach (XElement suE in subElements)
                {
                    subPara sub = new subPara();
                    Reflex.InstanceAnalyze.Instance.SetXmlInstance(suE, sub);
                    this.GetItemList(suE, sub);
                    p.SubParas.Add(sub);
                }
				
				// defaultSub节点
                IEnumerable<XElement> defaultSubElements = element.Elements("defaultSubPara");
                // defaultSub starts as an empty subPara and is replaced only when a defaultSubPara
                // element exists. Every parsed para therefore has a non-null defaultSubPara;
                // without the element it has a null name and zero numeric fields.
                subPara defaultSub = new subPara();
                this.GetDefaultItems(defaultSubElements, ref defaultSub);
                p.defaultSubPara = defaultSub;
				
                paras.Add(p);
            }

            // defaultPara 节点
            IEnumerable<XElement> defaultElements = rootElement.Elements("defaultPara");
            // defaultPara stays null when no defaultPara element exists, and the getters check for
            // that null.
            this.GetDefaultItems(defaultElements, ref defaultPara);
        }

        private void ReadStrategyCommandsCfg()
        {
            string baseDir = AppDirectory.GetBaseDir(true);
            strFullFactoryPath = baseDir + strFactoryPath;
            string filePath = strFullFactoryPath + "UseStrategyCommandsCfg.xml";
            XDocument xDoc = XmlDeal.GetXDocument(filePath);
            XElement rootElement = XmlDeal.GetXElement(xDoc, "CommandParas");

            // para节点 遍历子女节点
            IEnumerable<XElement> elements = rootElement.Elements("command");
            foreach (XElement element in elements)
            {
                // Value is read from the attribute directly, so a command element without cmdType
                // throws; the constructor catches and logs it, and later commands stay unread.
                string cmd = element.Attribute("cmdType").Value;
                useStrategyCommands.Add(cmd);
            }
        }

        /// <summary>
        /// 读取默认配置item，不包括其他节点
        /// </summary>
        /// <param name="defaultXemt"></param>
        /// <param name="defaultPara"></param>
        private void GetDefaultItems(IEnumerable<XElement> defaultXemt, ref subPara defaultPara)
        {
            if (defaultXemt != null)
            {
                // Only the first element is used and further siblings are ignored; with no
                // element, the ref argument keeps the value it came in with.
                XElement defaultElement = defaultXemt.FirstOrDefault();
                if (defaultElement!= null)     // defaultSubPara 节点
                {
                    // A fresh object replaces the caller's, so the incoming instance is never
                    // filled in place.
                    defaultPara = new subPara();
                    Reflex.InstanceAnalyze.Instance.SetXmlInstance(defaultElement, defaultPara);
                    this.GetItemList(defaultElement, defaultPara);
                }
            }
        }

        // item节点与subBusiType节点
        private void GetItemList(XElement element, subPara sub)
        {
            // item节点
            foreach (XElement itemElement in element.Elements("item"))
            {
                // Items and business types are appended in document order, and the lookups return
                // the first match, so with duplicate names the earlier element wins.
                consultItem item = new consultItem();
                Reflex.InstanceAnalyze.Instance.SetXmlInstance(itemElement, item);
                sub.ConsultItems.Add(item);
            }

            // subBusiType节点
            foreach (XElement subBusiElement in element.Elements("subBusinessType"))
            {
                subBusinessType subBusiType = new subBusinessType();
                Reflex.InstanceAnalyze.Instance.SetXmlInstance(subBusiElement, subBusiType);
                sub.SubBusiTypes.Add(subBusiType);
            }
        }
        #endregion

        public bool IsUseStrategy(string strCmdType)
        {
            // Exact, case-sensitive match against the cmdType values from
            // UseStrategyCommandsCfg.xml; always false if that file failed to load.
            if (useStrategyCommands.Contains(strCmdType))
            {
                return true;
            }
            return false;
        }

		public string GetParaName(string key)
        {
            // Only the key is matched here, with no subKey step. With no matching para the global
            // default's name is used, and an empty string when there is no global default either.
            para p = paras.Find(delegate(para paraInfo)
            {   // 找到符合匹配key
                return paraInfo.key == key;
            });
            if (p != null)
            {   
                return p.name;
            }
            else
            {   // 返回默认配置
                return (defaultPara != null) ? defaultPara.name : "";
            }			
        }

        public string GetSubParaName(string key, string subKey, string subBusiType = null)
        {
            subPara sub = GetSubOrDefault(key, subKey);
            if (sub != null)
            {   // 找到了匹配的subKey
                // A business type name replaces the subPara name only when subBusiType is
                // non-empty and a matching type exists. Otherwise the resolved subPara's own name
                // is returned, which is null for an empty defaultSubPara.
                if (!string.IsNullOrEmpty(subBusiType))
                {   // 有配置子业务
                    subBusinessType subBusi = sub.GetBusinessType(subBusiType);
                    if (subBusi != null)
                    {
                        return subBusi.name;
                    }
                }
                return sub.name;
            }
            // An empty string means neither a para nor a global default applied.
            return "";
        }

        public string GetSubParaBusinessTypeColor(string key, string subKey)
        {
            subPara sub = GetSubOrDefault(key, subKey);
            if (sub != null)
            {
                return sub.bussinessTypeColor;
            }
            return "";
        }

        public bool IsMiroVioBusi(string key, string subKey)
        {
            // Fixed check that ignores the loaded config: true only when key is exactly "2" and
            // subKey is exactly "10".
            if (key == "2" && subKey == "10")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取会诊界面窗口类型, 193上集中会诊, 194周知会诊, 0没找到配置
        /// </summary>
        /// <param name="key">收费类型</param>
        /// <param name="subKey">病人业务类型</param>
        /// <param name="doctorType">// doctorType 医生类型,会诊传1 </param>
        /// <returns></returns>
        public int GetWndType(string key, string subKey, int? doctorType = 1)
        {
            int wndType;
            // doctorType is a nullable int, so null or any value other than 1 gives 0 without
            // looking at config. Example: GetWndType("k", "s") uses the default of 1 and returns
            // the resolved subPara's type, or 0 if nothing resolves.
            if (doctorType == 1)
            {
                subPara sub = GetSubOrDefault(key, subKey);
                wndType = (sub != null) ? sub.type : 0;
            }
            else
            {
                wndType = 0;
            }
            return wndType;
        }

        /// <summary>
        /// Resolution order: the first para with a matching key, then its subPara with a matching
        /// subKey, else its defaultSubPara; the global defaultPara applies only when no para has
        /// the key. Example: key "A" exists but subKey "x" does not, so A's defaultSubPara is
        /// returned, possibly an empty one, not defaultPara. Null comes back only when nothing
        /// applies.
        /// </summary>
        private subPara GetSubOrDefault(string key, string subKey) 
        {
            subPara sub = null;
            para p = paras.Find(delegate(para paraInfo)
            {   // 找到符合匹配key
                return paraInfo.key == key;
            });
            if (p != null)
            {   // 走subPara节点
                // The indexer returns null when no subPara matches, which sends the lookup to the
                // para's default.
                subPara inPara = p[subKey];
                if (inPara != null)
                {   // 匹配subKey找到
                    sub = inPara;
                }
                else if (p.defaultSubPara != null)
                {   // 走匹配key的defaultPara
                    sub = p.defaultSubPara;
                }
            }
            else if (defaultPara != null)
            {   // 走默认配置 defaultPara节点
                sub = defaultPara;
            }
            return sub;
        }

        public int GetThirdDrugType(string key, string subKey)
        {
            subPara sub = GetSubOrDefault(key, subKey);
            return (sub != null) ? sub.thirdDrugType : 0;
        }

        public string GetSoundMsgFile(string key, string subKey, string subBusiType = null)
        {
            subPara sub = GetSubOrDefault(key, subKey);
            if (sub == null)
            {
                // Null, not an empty string, when nothing resolves, unlike the name getters.
                return null;
            }
            string soundMsgFile = sub.soundMsgFile;
            // Unlike GetSubParaName, this lookup also runs for a null subBusiType, which matches
            // an entry whose type is null. A matching entry's soundMsgFile replaces the subPara's
            // value even when it is null.
            subBusinessType subBusi = sub.GetBusinessType(subBusiType);
            if (subBusi != null)
            {   
                soundMsgFile = subBusi.soundMsgFile;
            }
            return soundMsgFile;
        }

        public int GetIsNeedShowBusiTypeDiag(string key, string subKey)
        {
            subPara sub = GetSubOrDefault(key, subKey);
            return (sub != null) ? sub.isNeedShowBusiTypeDiag : 0;
        }

        public bool GetIsPhoneNeedCheck(string key, string subKey)
        {
            subPara sub = GetSubOrDefault(key, subKey);
            // Only a stored value of exactly 1 counts as true.
            return (sub != null && sub.isPhoneNeedCheck == 1) ? true :false;
        }

        public object GetInstance(string instanceName, string key, string subKey, bool isNew = false)
        {
            // The global default item is the starting point and is kept as it is when key is empty
            // or matches no para.
            consultItem item = (defaultPara != null) ? defaultPara[instanceName] : null;
            if (!string.IsNullOrEmpty(key))
            {
                para p = paras.Find(delegate(para paraInfo)
                {
                    return paraInfo.key == key;
                });

                // Once a para matches, its result replaces the global default even when that
                // result is null, so an instance name missing from the para does not fall back to
                // defaultPara. An empty or unmatched subKey both use the para's defaultSubPara,
                // which is non-null for every para read from config.
                if (p != null)
                {
                    if (string.IsNullOrEmpty(subKey))
                    {
                        item = p.defaultSubPara[instanceName];
                    }
                    else 
                    {
                        subPara sub = p[subKey];
                        if (sub != null)
                        {
                            item = sub[instanceName];
                        }
                        else 
                        {
                            item = p.defaultSubPara[instanceName];
                        }
                    }
                }
            }

            if (item == null)
            {
                return null;
            }
            // The item's className, filePath and assembleName go to InstanceFactory, and isNew is
            // passed through unchanged.
            return Reflex.InstanceFactory.Instance.CreateInstance(item.className, item.filePath, item.assembleName, isNew);
        }
    }

    /// <summary>
    /// One para element: its key and name, its subPara children in document order, and the
    /// defaultSubPara used when no subKey matches.
    /// </summary>
    internal class para
    {
        public List<subPara> SubParas
        {
            get { return subParas; }
            set { subParas = value; }
        }
        private List<subPara> subParas = new List<subPara>();

        /// <summary>
        /// Ordinal, case-sensitive key match that returns the first match or null.
        /// </summary>
        public subPara this[string key]
        {
            get
            {
                if (subParas == null)
                    return null;

                return subParas.Find(delegate(subPara paraInfo)
                {
                    return string.Equals(paraInfo.key, key);
                });
            }
        }

        public string key { get; set; }
        public string name { get; set; }
        public subPara defaultSubPara { get; set; }
    }

    /// <summary>
    /// One subPara or default element: its scalar settings plus its item and business type
    /// children, read by the ConsultWndFactory getters.
    /// </summary>
    internal class subPara
    {
        public List<consultItem> ConsultItems
        {
            get { return consultItems; }
            set { consultItems = value; }
        }
        private List<consultItem> consultItems = new List<consultItem>();

        public List<subBusinessType> SubBusiTypes
        {
            get { return subBusiTypes; }
            set { subBusiTypes = value; }
        }
        private List<subBusinessType> subBusiTypes = new List<subBusinessType>();

        /// <summary>
        /// string.Equals treats two nulls as equal, so a null strType finds a business type whose
        /// type is null.
        /// </summary>
        public subBusinessType GetBusinessType(string strType)
        {
            if (subBusiTypes == null)
                return null;

            return subBusiTypes.Find(delegate(subBusinessType paraInfo)
            {
                return string.Equals(paraInfo.type, strType);
            });
        }

        /// <summary>
        /// Matches on instanceName and returns the first match or null.
        /// </summary>
        public consultItem this[string name]
        {
            get
            {
                if (consultItems == null)
                    return null;

                return consultItems.Find(delegate(consultItem paraInfo)
                {
                    return string.Equals(paraInfo.instanceName, name);
                });
            }
        }

        public string key { get; set; }
        public string name { get; set; }
        public int type { get; set; }
        public int thirdDrugType { get; set; }
        public int isPhoneNeedCheck { get; set; }
        public string bussinessTypeColor { get; set; }
        public string soundMsgFile { get; set; }
        public int isNeedShowBusiTypeDiag { get; set; }
    }

    /// <summary>
    /// Where to build one object: ConsultWndFactory.GetInstance passes className, filePath and
    /// assembleName to InstanceFactory.CreateInstance.
    /// </summary>
    internal class consultItem
    {
        public string instanceName { get; set; }
        public string className { get; set; }
        public string assembleName { get; set; }
        public string filePath { get; set; }
    }

    internal class subBusinessType
    {
        public string type { get; set; }
        public string name { get; set; }
        public string soundMsgFile { get; set; }
    }
}
