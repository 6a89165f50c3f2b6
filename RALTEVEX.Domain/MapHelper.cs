using System;
using System.Collections.Generic;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;

namespace RALTEVEX.Domain
{
    /// <summary>
    /// 药品数据在接口类型(DBDrugInfo, BusinessDrug)、客户端类型(DrugInfo)和界面类型(DrugItem)之间的转换
    /// </summary>
    public static class MapHelper
    {
        /// <summary>
        /// 客户端药品转成界面药品; 数量不变
        /// </summary>
        public static void MapDrugInfoToDrugItem(DrugInfo item, DrugItem drug)
        {
            // Assigning through DrugItem's properties raises a change event for each field whose
            // value differs.
            drug.Id = item.drugid;
            drug.chainSelld = item.chainsellid;
            drug.storeSelld = item.storesellid;
            drug.CompanyName = item.companyName;
            drug.Name = item.commonName;
            drug.Specification = item.spec;
            drug.Price = item.price;
            // isAdvance becomes true only for the value 1; any other number, such as 2, maps to
            // false.
            drug.IsAdvance = item.isAdvance == 1;
            drug.Otc = item.otc;
            drug.DrugType = item.drugType;
            drug.Dosage = item.dosage;
            drug.compositionList = item.compositionList;
            drug.notice = item.notice;
            drug.apprNumber = item.apprcode;
            // The limit is copied as given, with no restricted-drug lookup, unlike the other
            // mappings into DrugItem.
            drug.limit = item.limit;
            drug.IsChineseHerb = item.isChineseHerb;
            drug.batch = item.batch;
        }

        /// <summary>
        /// 药品库的药品转成界面药品; 数量不变, 价格或otc不是数字时记为0
        /// </summary>
        public static void MapDBDrugInfoToDrugItem(DBDrugInfo item, DrugItem drug)
        {
            drug.Id = item.id;
            drug.chainSelld = item.chainSellId;
            drug.storeSelld = item.storeSellId;
            drug.CompanyName = item.companyName;
            drug.Name = item.commonName;
            drug.Specification = item.spec;
            drug.Price = ToDouble(item.price);
            // The otc text is parsed as a number and truncated: "1" gives 1, "abc" gives 0.
            drug.Otc = (int)ToDouble(item.otc);
            drug.DrugType = GetDrugType(item.controllpinType, item.rcmdDrug, item.drugType);
            drug.IsAdvance = item.isHighSale == 1;
            drug.Dosage = CutDosage(item.dosage);
            drug.apprNumber = item.apprNumber;
            drug.compositionList = item.compositionList;
            drug.notice = item.drugTips;
            drug.IsChineseHerb = item.isChineseHerb;
            // The item's current limit is the fallback, so a drug not on the restricted list keeps
            // whatever limit it already had.
            drug.limit = GetLimit(item.id, drug.limit);
        }

        /// <summary>
        /// 历史业务中的药品转成界面药品, 带上当时的数量和单位
        /// </summary>
        public static void MapBusinessDrugToDrugItem(BusinessDrug item, DrugItem drug)
        {
            drug.Id = item.drugId;
            drug.chainSelld = item.chainSellId;
            drug.storeSelld = item.storeSellId;
            drug.Name = item.drugName;
            drug.CompanyName = item.companyName;
            drug.Specification = item.spec;
            drug.Price = ToDouble(item.price);
            drug.Otc = item.otc;
            drug.DrugType = item.drugType;
            drug.IsAdvance = item.isAdvance == 1;
            drug.Dosage = item.dosage;
            // Only this mapping into DrugItem sets Number and Unit.
            drug.Number = item.drugNum;
            drug.Unit = item.drugUnit;
            drug.compositionList = item.compositionList;
            drug.notice = item.drugTips;
            drug.IsChineseHerb = item.isChineseHerb;
            drug.limit = GetLimit(item.drugId, drug.limit);
        }

        /// <summary>
        /// 药品库的药品逐个转成客户端药品, 加到drugInfos后面(与RemoteDBService取药品时的转换相同)
        /// </summary>
        public static void MapDbDrugsToDrugInfos(List<DrugInfo> drugInfos, List<DBDrugInfo> dbDrugs)
        {
            // A null list on either side adds nothing and throws nothing.
            if (drugInfos == null || dbDrugs == null)
            {
                return;
            }
            foreach (DBDrugInfo info in dbDrugs)
            {
                DrugInfo item = new DrugInfo();
                item.drugid = info.id;
                // BusinessDmn derives the composition array from the same text that is stored in
                // compositionList.
                item.compositionArray = BusinessDmn.Instance.GetCompositions(info.compositionList);
                item.compositionList = info.compositionList;
                item.chainsellid = info.chainSellId;
                item.storesellid = info.storeSellId;
                item.showName = info.showName;
                item.commonName = info.commonName;
                item.companyName = info.companyName;
                item.picpath = info.pictureUrl;
                item.spec = info.spec;
                item.price = ToDouble(info.price);
                item.rcmd = info.rcmdDrug;
                item.controllpinType = info.controllpinType;
                item.drugType = GetDrugType(info.controllpinType, info.rcmdDrug, info.drugType);
                item.isAdvance = info.isHighSale;
                item.dosage = CutDosage(info.dosage);
                // oldDosage starts equal to the already shortened dosage.
                item.oldDosage = item.dosage;
                item.apprcode = info.apprNumber;
                item.isLocalDrug = info.isLocalDrug;
                item.isChineseHerb = info.isChineseHerb;
                item.notice = info.drugTips;
                item.otc = (int)ToDouble(info.otc);
                item.limit = GetLimit(info.id, item.limit);
                // Items are appended, so any entries already in drugInfos stay in front.
                drugInfos.Add(item);
            }
        }

        /// <summary>
        /// 界面药品转成客户端药品(上传处方, 配伍禁忌检查用)。isChangeDosage为true时带上界面上的用法用量,
        /// 为false时drugInfo的用法用量不变
        /// </summary>
        public static void MapDrugItemToDrugInfo(DrugItem drug, DrugInfo drugInfo, bool isChangeDosage)
        {
            drugInfo.drugid = drug.Id;
            drugInfo.chainsellid = drug.chainSelld;
            drugInfo.storesellid = drug.storeSelld;
            drugInfo.commonName = drug.Name;
            // showName is set to the common name, because DrugItem holds only one name.
            drugInfo.showName = drug.Name;
            drugInfo.companyName = drug.CompanyName;
            drugInfo.spec = drug.Specification;
            drugInfo.price = drug.Price;
            // The cast drops any fraction: a Number of 2.7 is sent as 2.
            drugInfo.num = (int)drug.Number;
            drugInfo.unit = drug.Unit;
            drugInfo.otc = drug.Otc;
            drugInfo.drugType = drug.DrugType;
            drugInfo.isAdvance = drug.IsAdvance ? 1 : 0;
            drugInfo.limit = drug.limit;
            drugInfo.apprcode = drug.apprNumber;
            drugInfo.compositionList = drug.compositionList;
            // compositionArray is rebuilt from the drug's composition text rather than taken from
            // the item.
            drugInfo.compositionArray = BusinessDmn.Instance.GetCompositions(drug.compositionList);
            drugInfo.notice = drug.notice;
            drugInfo.batch = drug.batch;
            drugInfo.isChineseHerb = drug.IsChineseHerb;
            if (isChangeDosage)
            {
                drugInfo.dosage = drug.Dosage;
            }
        }

        /// <summary>
        /// 药品类型: 在制品(controllpinType为1)记为1, 否则推荐药品(rcmdDrug为1)记为2, 否则取接口给的类型
        /// </summary>
        private static int GetDrugType(int controllpinType, int rcmdDrug, int drugType)
        {
            // The order of the checks sets precedence: controllpinType 1 with rcmdDrug 1 still
            // yields 1, and rcmdDrug 1 with drugType 5 yields 2.
            if (controllpinType == 1)
            {
                return 1;
            }
            if (rcmdDrug == 1)
            {
                return 2;
            }
            return drugType;
        }

        /// <summary>
        /// 用法用量最多保留100个字
        /// </summary>
        private static string CutDosage(string dosage)
        {
            // A null dosage gives null back, because the null-conditional length compares as
            // false; a 150-character text becomes its first 100 characters.
            return (dosage?.Length > 100) ? dosage.Substring(0, 100) : dosage;
        }

        private static double ToDouble(string value)
        {
            double result;
            // Parses with the current culture's number format; null or non-numeric text gives 0
            // rather than an error.
            return double.TryParse(value, out result) ? result : 0;
        }

        /// <summary>
        /// 限购药品的限推数量; 不在限购列表中时返回原值
        /// </summary>
        private static int GetLimit(long drugId, int limit)
        {
            // Scans the whole list in order and returns the first entry with the same drug id, so
            // a later duplicate entry is never used.
            foreach (RestrictedDrug res in systemDmn.Instance.restrictedDrugs)
            {
                if (drugId == res.drugId)
                {
                    return res.limitedNum;
                }
            }
            return limit;
        }
    }
}
