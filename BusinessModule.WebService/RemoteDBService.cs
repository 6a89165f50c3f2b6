/*
 * Client for a remote drug-database HTTP API. Each call reloads WebDBUrl from NetConfig.xml,
 * appends an endpoint name and posts a parameter object through HttpWebService.PostHttpData2. It
 * then unwraps the DBResult envelope, returning resultCode as an int and handing result back
 * through a ref parameter. The paged drug searches turn each DBDrugInfo into a DrugInfo and then
 * send a second request to the matching count endpoint with the same filters. The page number and
 * that total are stored on the first returned element. When StoreDmn.Instance.IsUseCommonDrugs is
 * set, the caller's type and store filters are replaced by type 0 and the virtual chain id.
 */
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using System;
using System.Collections.Generic;
using Common.Tools;
using RALTEVEX.Domain;

namespace BusinessModule.WebService
{
	public class RemoteDBService
	{
		/// <summary>
		/// Created lazily by GetInstance on its first call; every later call returns the same
		/// object.
		/// </summary>
		private static RemoteDBService instance = null;
		private HttpWebService web = new HttpWebService();
		/// <summary>
		/// Public, but every request method overwrites it from NetConfig.xml before use, so a value
		/// assigned from outside does not last until the next call.
		/// </summary>
		public string sBaseUrl = "";
		public static RemoteDBService GetInstance()
		{
			if (RemoteDBService.instance == null)
			{
				RemoteDBService.instance = new RemoteDBService();
			}
			return RemoteDBService.instance;
		}
		/// <summary>
		/// Appends to the caller's list without clearing it. An empty id string maps to 0, so
		/// cateId "12" with supId "" gives cateid 12 and supid 0.
		/// </summary>
		public int GetAllDrugCategory(ref List<DrugCategoryInfo> drugCategorys)
		{
			try
			{
				CommandLog.GetLog().WriteLog("Call RemoteDBService GetAllDrugCategory");
				sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "WebDBUrl");
				string serverUrl = sBaseUrl + "getAllDrugCategory";
				DBResult<List<DBDrugCategoryInfo>> netReslt = null;
				// The type arguments are written out because a null body argument gives the
				// compiler nothing to infer TParam from.
				web.PostHttpData2<object, DBResult<List<DBDrugCategoryInfo>>>(serverUrl, null, ref netReslt, 15000);
				List<DBDrugCategoryInfo> list = netReslt.result;
				if (list != null)
				{
					foreach (DBDrugCategoryInfo info in list)
					{
						DrugCategoryInfo item = new DrugCategoryInfo();
						item.cateid = (info.cateId.Length > 0) ? Convert.ToInt64(info.cateId) : 0L;
						item.supid = (info.supId.Length > 0) ? Convert.ToInt64(info.supId) : 0L;
						item.cnname = info.cnName;
						drugCategorys.Add(item);
					}
				}
				return Convert.ToInt32(netReslt.resultCode);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// sellId is sent as storeId. In this method chainId is set only in common-drugs mode.
		/// </summary>
		public int GetSellDrug(int type, int click, long sellId, long cateId, string text, int page, int rows, ref List<DrugInfo> drugs, bool IsGroupByNS = false)
		{
			try
			{
				CommandLog.GetLog().WriteLog("Call RemoteDBService GetSellDrug");
				sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "WebDBUrl");
				string serverUrl = sBaseUrl + "searchSellDrug";
				DrugParam drugParam = new DrugParam();
				// Common-drugs mode ignores the caller's type and sellId and queries the virtual
				// chain instead.
				if (StoreDmn.Instance.IsUseCommonDrugs)
				{
					drugParam.type = 0;
					drugParam.chainId = StoreDmn.Instance.VirtChainId;
				}
				else
				{
					drugParam.type = type;
					drugParam.storeId = sellId;
				}
				drugParam.click = click;
				drugParam.cateGoryId = cateId;
				drugParam.text = text;
				drugParam.groupByNameAndSpec = IsGroupByNS;
				drugParam.page = page;
				drugParam.rows = rows;
				DBResult<List<DBDrugInfo>> netReslt = null;
				web.PostHttpData2(serverUrl, drugParam, ref netReslt, 15000);
				List<DBDrugInfo> list = netReslt.result;
				if (list != null)
				{
					MapDbDrugsToDrugs(drugs, list);
				}
				// Only a non-empty result carries paging data. drugs[0] gets the requested page
				// and the total from a second request with the same filters but no page or rows.
				// That request's result code is ignored.
				if ((drugs != null) && (drugs.Count > 0))
				{
					drugs[0].currentpage = page;
					int num = 0;
					GetSellDrugCount(type, click, sellId, cateId, text, ref num, IsGroupByNS);
					drugs[0].num = num;
				}
				return Convert.ToInt32(netReslt.resultCode);
			}
			catch (System.Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Same flow as GetSellDrug, but it calls searchDrug and sends both storeId and chainId.
		/// The per-drug mapping is written inline and matches MapDbDrugsToDrugs.
		/// </summary>
		public int PcGetSellDrug(int type, int click, long storeId, long chainId, long cateId, string text, int page,
		int rows, ref List<DrugInfo> drugs, bool IsGroupByNS = false)
		{
			try
			{
				CommandLog.GetLog().WriteLog("Call RemoteDBService PcGetSellDrug");
				sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "WebDBUrl");
				string serverUrl = sBaseUrl + "searchDrug";
				DrugParam drugParam = new DrugParam();
				if (StoreDmn.Instance.IsUseCommonDrugs)
				{
					drugParam.type = 0;
					drugParam.chainId = StoreDmn.Instance.VirtChainId;
				}
				else
				{
					drugParam.type = type;
					drugParam.storeId = storeId;
					drugParam.chainId = chainId;
				}
				drugParam.click = click;
				drugParam.cateGoryId = cateId;
				drugParam.text = text;
				drugParam.groupByNameAndSpec = IsGroupByNS;
				drugParam.page = page;
				drugParam.rows = rows;
				DBResult<List<DBDrugInfo>> netReslt = null;
				web.PostHttpData2(serverUrl, drugParam, ref netReslt, 15000);
				List<DBDrugInfo> list = netReslt.result;
				if (list != null)
				{
					foreach (DBDrugInfo info in list)
					{
						DrugInfo item = new DrugInfo();
						item.drugid = info.id;
						item.compositionArray = BusinessDmn.Instance.GetCompositions(info.compositionList);
						item.compositionList = info.compositionList;
						item.chainsellid = info.chainSellId;
						item.storesellid = info.storeSellId;
						item.showName = info.showName;
						item.commonName = info.commonName;
						item.companyName = info.companyName;
						item.picpath = info.pictureUrl;
						item.spec = info.spec;
						item.price = (info.price?.Length > 0) ? Convert.ToDouble(info.price) : 0.0;
						item.rcmd = info.rcmdDrug;
						item.controllpinType = info.controllpinType;
						// drugType precedence: controllpinType 1 gives 1, otherwise rcmdDrug 1
						// gives 2, otherwise the server's drugType is used. A drug with both flags
						// set to 1 gets 1.
						if (info.controllpinType == 1)
						{
							item.drugType = 1;
						}
						else if (info.rcmdDrug == 1)
						{
							item.drugType = 2;
						}
						else
						{
							item.drugType = info.drugType;
						}
						item.isAdvance = info.isHighSale;
						// Dosage is cut to its first 100 characters. oldDosage keeps that cut
						// copy, not the full server text.
						item.dosage = (info.dosage?.Length > 100) ? info.dosage.Substring(0, 100) : info.dosage;
						item.oldDosage = item.dosage;
						item.apprcode = info.apprNumber;
						item.isLocalDrug = info.isLocalDrug;
						item.isChineseHerb = info.isChineseHerb;
						// A value that cannot be converted leaves otc at its default instead of
						// failing the whole list.
						try
						{
							item.otc = Convert.ToInt32(info.otc);
						}
						catch { }
						// limit comes from the first restricted entry with the same drug id. Any
						// exception during the scan is swallowed and leaves limit unset.
						try
						{
							foreach (RestrictedDrug res in systemDmn.Instance.restrictedDrugs)
							{
								if (item.drugid == res.drugId)
								{
									item.limit = res.limitedNum;
									break;
								}
							}
						}
						catch { }
						// notice is set only when the server sent non-empty tips.
						if (!string.IsNullOrEmpty(info.drugTips))
						{
							item.notice = info.drugTips;
						}
						drugs.Add(item);
					}
				}
				if ((drugs != null) && (drugs.Count > 0))
				{
					drugs[0].currentpage = page;
					int num = 0;
					PcGetSellDrugCount(type, click, storeId, chainId, cateId, text, ref num, IsGroupByNS);
					drugs[0].num = num;
				}
				return Convert.ToInt32(netReslt.resultCode);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Herb listing with no click, category or text filter. Common-drugs mode overrides type,
		/// store and chain just as in the drug searches.
		/// </summary>
		public int GetCommonHerb(int type, long storeId, long chainId, int page, int rows, ref List<DrugInfo> drugs)
		{
			try
			{
				CommandLog.GetLog().WriteLog("Call RemoteDBService PcCommonHerb");
				sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "WebDBUrl");
				string serverUrl = sBaseUrl + "getCommonHerb";
				DrugParam drugParam = new DrugParam();
				if (StoreDmn.Instance.IsUseCommonDrugs)
				{
					drugParam.type = 0;
					drugParam.chainId = StoreDmn.Instance.VirtChainId;
				}
				else
				{
					drugParam.type = type;
					drugParam.storeId = storeId;
					drugParam.chainId = chainId;
				}
				drugParam.page = page;
				drugParam.rows = rows;
				DBResult<List<DBDrugInfo>> netReslt = null;
				web.PostHttpData2(serverUrl, drugParam, ref netReslt, 15000);
				List<DBDrugInfo> list = netReslt.result;
				if (list != null)
				{
					foreach (DBDrugInfo info in list)
					{
						DrugInfo item = new DrugInfo();
						item.drugid = info.id;
						item.compositionArray = BusinessDmn.Instance.GetCompositions(info.compositionList);
						item.compositionList = info.compositionList;
						item.chainsellid = info.chainSellId;
						item.storesellid = info.storeSellId;
						item.showName = info.showName;
						item.commonName = info.commonName;
						item.companyName = info.companyName;
						item.picpath = info.pictureUrl;
						item.spec = info.spec;
						item.price = (info.price?.Length > 0) ? Convert.ToDouble(info.price) : 0.0;
						item.rcmd = info.rcmdDrug;
						item.controllpinType = info.controllpinType;
						if (info.controllpinType == 1)
						{
							item.drugType = 1;
						}
						else if (info.rcmdDrug == 1)
						{
							item.drugType = 2;
						}
						else
						{
							item.drugType = info.drugType;
						}
						item.isAdvance = info.isHighSale;
						item.dosage = (info.dosage?.Length > 100) ? info.dosage.Substring(0, 100) : info.dosage;
						item.oldDosage = item.dosage;
						item.apprcode = info.apprNumber;
						item.isLocalDrug = info.isLocalDrug;
						// Here tips are copied unconditionally, including null or empty values,
						// unlike the other mappings.
						item.notice = info.drugTips;
						item.isChineseHerb = info.isChineseHerb;
						try
						{
							item.otc = Convert.ToInt32(info.otc);
						}
						catch { }
						try
						{
							foreach (RestrictedDrug res in systemDmn.Instance.restrictedDrugs)
							{
								if (item.drugid == res.drugId)
								{
									item.limit = res.limitedNum;
									break;
								}
							}
						}
						catch { }
						drugs.Add(item);
					}
				}
				if ((drugs != null) && (drugs.Count > 0))
				{
					drugs[0].currentpage = page;
					int num = 0;
					// The count request is sent without page or rows, so it returns the full
					// total.
					GetCommonHerbCount(type, storeId, chainId, ref num);
					drugs[0].num = num;
				}
				return Convert.ToInt32(netReslt.resultCode);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Replaces the caller's list with the server's list, which may be null. Existing contents
		/// are not merged.
		/// </summary>
		public int GetMatchedDrugCommonNames(string keyword, int limit, ref List<string> matchNames)
		{
			try
			{
				CommandLog.GetLog().WriteLog("Call RemoteDBService GetMatchedDrugCommonNames");
				sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "WebDBUrl");
				string serverUrl = sBaseUrl + "getMatchedDrugCommonNames";
				MatchParam MatchParam = new MatchParam();
				MatchParam.keyword = keyword;
				MatchParam.limit = limit;
				DBResult<List<string>> netReslt = null;
				web.PostHttpData2(serverUrl, MatchParam, ref netReslt, 15000);
				matchNames = netReslt.result;
				return Convert.ToInt32(netReslt.resultCode);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Searches the base catalogue by keyword only. There is no common-drugs override and no
		/// try/catch, so exceptions propagate unchanged.
		/// </summary>
		public int GetBaseDrug(string keyword, int page, int rows, ref List<DrugInfo> drugs)
		{
			CommandLog.GetLog().WriteLog("Call RemoteDBService GetBaseDrug");
			sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "WebDBUrl");
			string serverUrl = sBaseUrl + "searchBaseDrug";
			DrugParam drugParam = new DrugParam();
			drugParam.text = keyword;
			drugParam.page = page;
			drugParam.rows = rows;
			DBResult<List<DBDrugInfo>> netReslt = null;
			web.PostHttpData2(serverUrl, drugParam, ref netReslt, 15000);
			List<DBDrugInfo> list = netReslt.result;
			if (list != null)
			{
				foreach (DBDrugInfo info in list)
				{
					DrugInfo item = new DrugInfo();
					item.drugid = info.id;
					item.compositionArray = BusinessDmn.Instance.GetCompositions(info.compositionList);
					item.compositionList = info.compositionList;
					item.chainsellid = info.chainSellId;
					item.storesellid = info.storeSellId;
					item.showName = info.showName;
					item.commonName = info.commonName;
					item.companyName = info.companyName;
					item.picpath = info.pictureUrl;
					item.spec = info.spec;
					item.price = (info.price?.Length > 0) ? Convert.ToDouble(info.price) : 0.0;
					item.rcmd = info.rcmdDrug;
					item.controllpinType = info.controllpinType;
					if (info.controllpinType == 1)
					{
						item.drugType = 1;
					}
					else if (info.rcmdDrug == 1)
					{
						item.drugType = 2;
					}
					else
					{
						item.drugType = info.drugType;
					}
					item.isAdvance = info.isHighSale;
					item.dosage = (info.dosage?.Length > 100) ? info.dosage.Substring(0, 100) : info.dosage;
					item.oldDosage = item.dosage;
					item.apprcode = info.apprNumber;
					item.isLocalDrug = info.isLocalDrug;
					item.isChineseHerb = info.isChineseHerb;
					try
					{
						item.otc = Convert.ToInt32(info.otc);
					}
					catch { }
					if (!string.IsNullOrEmpty(info.drugTips))
					{
						item.notice = info.drugTips;
					}
					drugs.Add(item);
				}
				// This check sits inside the non-null branch, so no count request is made when the
				// server returns no list.
				if ((drugs != null) && (drugs.Count > 0))
				{
					drugs[0].currentpage = page;
					int num = 0;
					GetBaseDrugCount(keyword, ref num);
					drugs[0].num = num;
				}
			}
			return Convert.ToInt32(netReslt.resultCode);
		}
		/// <summary>
		/// Sends the id list in one request and replaces drugList with the server's result as is.
		/// </summary>
		public int GetBaseDrugByIds(List<int> drugIdList, ref List<DBDrugChineseHerbInfo> drugList)
		{
			try
			{
				CommandLog.GetLog().WriteLog("Call RemoteDBService GetBaseDrugCount");
				sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "WebDBUrl");
				string serverUrl = sBaseUrl + "searchBaseDrugByIds";
				GetDrugChineseHerbReq req = new GetDrugChineseHerbReq();
				req.drugIds = drugIdList;
				DBResult<List<DBDrugChineseHerbInfo>> netReslt = null;
				web.PostHttpData2(serverUrl, req, ref netReslt, 15000);
				drugList = netReslt.result;
				return Convert.ToInt32(netReslt.resultCode);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Builds the same filter as GetSellDrug minus page and rows, so the total matches the
		/// listed results. Writes the total into count.
		/// </summary>
		private int GetSellDrugCount(int type, int click, long sellId, long cateId, string text, ref int count, bool IsGroupByNS = false)
		{
			try
			{
				CommandLog.GetLog().WriteLog("Call RemoteDBService GetSellDrugCount");
				sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "WebDBUrl");
				string serverUrl = sBaseUrl + "searchSellDrugCount";
				DrugParam drugParam = new DrugParam();
				if (StoreDmn.Instance.IsUseCommonDrugs)
				{
					drugParam.type = 0;
					drugParam.chainId = StoreDmn.Instance.VirtChainId;
				}
				else
				{
					drugParam.type = type;
					drugParam.storeId = sellId;
				}
				drugParam.click = click;
				drugParam.cateGoryId = cateId;
				drugParam.text = text;
				drugParam.groupByNameAndSpec = IsGroupByNS;
				DBResult<int> netReslt = null;
				web.PostHttpData2(serverUrl, drugParam, ref netReslt, 15000);
				count = netReslt.result;
				return Convert.ToInt32(netReslt.resultCode);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Shared mapping used by GetSellDrug. It appends one DrugInfo per server record to drugs
		/// and applies the same price, drugType, dosage, otc and limit rules described above.
		/// </summary>
		private static void MapDbDrugsToDrugs(List<DrugInfo> drugs, List<DBDrugInfo> dbDrugs)
		{
			foreach (DBDrugInfo info in dbDrugs)
			{
				DrugInfo item = new DrugInfo();
				item.drugid = info.id;
				item.compositionArray = BusinessDmn.Instance.GetCompositions(info.compositionList);
				item.compositionList = info.compositionList;
				item.chainsellid = info.chainSellId;
				item.storesellid = info.storeSellId;
				item.showName = info.showName;
				item.commonName = info.commonName;
				item.companyName = info.companyName;
				item.picpath = info.pictureUrl;
				item.spec = info.spec;
				item.price = (info.price?.Length > 0) ? Convert.ToDouble(info.price) : 0.0;
				item.rcmd = info.rcmdDrug;
				item.controllpinType = info.controllpinType;
				if (info.controllpinType == 1)
				{
					item.drugType = 1;
				}
				else if (info.rcmdDrug == 1)
				{
					item.drugType = 2;
				}
				else
				{
					item.drugType = info.drugType;
				}
				item.isAdvance = info.isHighSale;
				item.dosage = (info.dosage?.Length > 100) ? info.dosage.Substring(0, 100) : info.dosage;
				item.oldDosage = item.dosage;
				item.apprcode = info.apprNumber;
				item.isLocalDrug = info.isLocalDrug;
				item.isChineseHerb = info.isChineseHerb;
				try
				{
					item.otc = Convert.ToInt32(info.otc);
				}
				catch { }
				try
				{
					foreach (RestrictedDrug res in systemDmn.Instance.restrictedDrugs)
					{
						if (item.drugid == res.drugId)
						{
							item.limit = res.limitedNum;
							break;
						}
					}
				}
				catch { }
				if (!string.IsNullOrEmpty(info.drugTips))
				{
					item.notice = info.drugTips;
				}
				drugs.Add(item);
			}
		}
		/// <summary>
		/// Count companion of PcGetSellDrug. The filters must stay in step with it or the stored
		/// total will not match the listed page.
		/// </summary>
		private int PcGetSellDrugCount(int type, int click, long storeId, long chainId, long cateId, string text, ref int count, bool IsGroupByNS = false)
		{
			try
			{
				CommandLog.GetLog().WriteLog("Call RemoteDBService PcGetSellDrugCount");
				sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "WebDBUrl");
				string serverUrl = sBaseUrl + "searchDrugCount";
				DrugParam drugParam = new DrugParam();
				if (StoreDmn.Instance.IsUseCommonDrugs)
				{
					drugParam.type = 0;
					drugParam.chainId = StoreDmn.Instance.VirtChainId;
				}
				else
				{
					drugParam.type = type;
					drugParam.storeId = storeId;
					drugParam.chainId = chainId;
				}
				drugParam.click = click;
				drugParam.cateGoryId = cateId;
				drugParam.text = text;
				drugParam.groupByNameAndSpec = IsGroupByNS;
				DBResult<int> netReslt = null;
				web.PostHttpData2(serverUrl, drugParam, ref netReslt, 15000);
				count = netReslt.result;
				return Convert.ToInt32(netReslt.resultCode);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Count companion of GetCommonHerb, using only type, store and chain, with the same
		/// common-drugs override.
		/// </summary>
		private int GetCommonHerbCount(int type, long storeId, long chainId, ref int count)
		{
			try
			{
				CommandLog.GetLog().WriteLog("Call RemoteDBService PcGetSellDrugCount");
				sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "WebDBUrl");
				string serverUrl = sBaseUrl + "getCommonHerbCount";
				DrugParam drugParam = new DrugParam();
				if (StoreDmn.Instance.IsUseCommonDrugs)
				{
					drugParam.type = 0;
					drugParam.chainId = StoreDmn.Instance.VirtChainId;
				}
				else
				{
					drugParam.type = type;
					drugParam.storeId = storeId;
					drugParam.chainId = chainId;
				}
				DBResult<int> netReslt = null;
				web.PostHttpData2(serverUrl, drugParam, ref netReslt, 15000);
				count = netReslt.result;
				return Convert.ToInt32(netReslt.resultCode);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		/// <summary>
		/// Count companion of GetBaseDrug. Only the keyword is sent, with no page or rows.
		/// </summary>
		private int GetBaseDrugCount(string keyword, ref int count)
		{
			try
			{
				CommandLog.GetLog().WriteLog("Call RemoteDBService GetBaseDrugCount");
				sBaseUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "WebDBUrl");
				string serverUrl = sBaseUrl + "searchBaseDrugCount";
				DrugParam drugParam = new DrugParam();
				drugParam.text = keyword;
				DBResult<int> netReslt = null;
				web.PostHttpData2(serverUrl, drugParam, ref netReslt, 15000);
				count = netReslt.result;
				return Convert.ToInt32(netReslt.resultCode);
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
	}
}
