/*
 * Uploads the results of a finished session (recommended drugs and drug partners, pictures, and a
 * recording) to remote services, reading all inputs from shared singletons such as BusinessDmn,
 * PatientDmn, StoreDmn and StatusInfoDmn. Each handler first requires
 * StatusInfoDmn.Instance.isInit, builds requests from that shared state, and treats any nonzero
 * result from the appm calls as failure, raised as an exception. On failure data is kept for
 * later: save methods are called for recommendations and partners, local pictures are copied to a
 * TempPres folder, and an unsent recording is renamed with its business type and id.
 * BusinessDmn.Instance.endStatus is advanced to 2, 4 and 5 along the way, each value also posted
 * through CommandPoster.
 */
using BusinessModule;
using BusinessModule.WebService;
using Common.Tools;
using RALTEVEX.Busi.Poster;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using RALTEVEX.Trade.OldWebService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace RALTEVEX.Busi.Manager
{
	public partial class OldCmmandExecutor
	{
		/// <summary>
		/// Sets endStatus to 2 and posts it before any check, so the status is announced even when
		/// the method then throws. Returns true without uploading when there are neither posted
		/// drugs nor drug partners; otherwise it checks the store and patient data, uploads the
		/// drugs through the endpoint for the business kind, then uploads the partners. Every
		/// failure surfaces as an exception, never as a false return.
		/// </summary>
		public bool HandleUploadRecommandResult(OldCommand cmd, ref object response)
		{
			PelveNo.Instance.WriteLog("Set BusinessInfoDmn.Instance.endStatus = 2", PelveNoTypeEnum.None);
			BusinessDmn.Instance.endStatus = 2;
			PelveNo.Instance.WriteLog($"HandleUploadRecommandResult busiId={BusinessDmn.Instance.busiId}", PelveNoTypeEnum.None);
			CommandPoster.Instance.PostCommand(CbCommandType.EndBusinessStatus, 2);
			try
			{
				if (!StatusInfoDmn.Instance.isInit)
				{
					PelveNo.Instance.WriteLog("HandleUploadRecommandResult  尚未初始化", PelveNoTypeEnum.None);
					throw new Exception("尚未初始化");
				}
				// Both sources must be empty for the early return; a session with only partners
				// skips the drug block below and goes straight to AddDrugPartners.
				if ((BusinessDmn.Instance.postedDrugs == null || BusinessDmn.Instance.postedDrugs.Length == 0) && (BusinessDmn.Instance.drugPartners == null || BusinessDmn.Instance.drugPartners.Count == 0))
				{
					PelveNo.Instance.WriteLog("HandleUploadRecommandResult  无推荐药品", PelveNoTypeEnum.None);
					return true;
				}
				// A negative StoreDmn.Instance.ID means no store is located, and every request
				// below carries the store id.
				if (StoreDmn.Instance.ID < 0)
				{
					PelveNo.Instance.WriteLog("HandleUploadRecommandResult  没有定位药店", PelveNoTypeEnum.None);
					throw new Exception("没有定位药店");
				}
				// Patient fields are read once here and shared by the integrity check and every
				// request branch; the ?. reads yield null allergy and diagnosis text when
				// inquiryDmnData is null.
				string custName = PatientDmn.Instance.CustName;
				string sex = PatientDmn.Instance.Sex;
				string allergyHistory = PatientDmn.Instance.inquiryDmnData?.AllergicHistory;
				int custMonthAge = PatientDmn.Instance.AgeObj.AgeMonth;
				string symptom = PatientDmn.Instance.inquiryDmnData?.TentativeDiagnosisString;
				try
				{
					PelveNo.Instance.WriteLog("HandleUploadRecommandResult  开始检查处方要素", PelveNoTypeEnum.None);
					PatientDmn.Instance.CheckPatientIntegrity(custName, sex, allergyHistory, custMonthAge, symptom);
				}
				catch (Exception ex7)
				{
					PelveNo.Instance.WriteLog($"HandleUploadRecommandResult  error={ex7.Message}", PelveNoTypeEnum.None);
					throw new Exception(ex7.Message);
				}
				if (BusinessDmn.Instance.postedDrugs != null && BusinessDmn.Instance.postedDrugs.Length != 0)
				{
					// Each DrugInfo yields two records: a DrugDetail for the standard uploads, and
					// a DTP_DrugDetail that starts as a Copyto copy of it and adds approval
					// number, name, company, picture and price. Only the DTP branch sends list2.
					List<DrugDetail> list = new List<DrugDetail>();
					List<DTP_DrugDetail> list2 = new List<DTP_DrugDetail>();
					DrugInfo[] postedDrugs = BusinessDmn.Instance.postedDrugs;
					foreach (DrugInfo drugInfo in postedDrugs)
					{
						DrugDetail drugDetail = new DrugDetail();
						drugDetail.drugId = drugInfo.drugid;
						drugDetail.chainSellId = drugInfo.chainsellid;
						drugDetail.storeSellId = drugInfo.storesellid;
						drugDetail.drugNum = drugInfo.value;
						drugDetail.dosage = drugInfo.dosage;
						drugDetail.spec = drugInfo.spec;
						drugDetail.drugUnit = drugInfo.unit;
						drugDetail.batch = drugInfo.batch;
						list.Add(drugDetail);
						DTP_DrugDetail dTP_DrugDetail = new DTP_DrugDetail();
						drugDetail.Copyto(ref dTP_DrugDetail);
						dTP_DrugDetail.apprNumber = drugInfo.apprcode;
						dTP_DrugDetail.drugName = drugInfo.commonName;
						dTP_DrugDetail.drugCompay = drugInfo.companyName;
						dTP_DrugDetail.drugPic = drugInfo.picpath;
						dTP_DrugDetail.price = drugInfo.price;
						list2.Add(dTP_DrugDetail);
					}
					// num starts at -1, so a business matching none of the branches below ends
					// with -1 and is reported through the same path as a missing drug.
					int num = -1;
					// Branches are tested in order App, Wx, offline, B-mode App, so a business
					// satisfying several predicates takes the first one.
					if (BusinessDmn.Instance.IsAppBusiness())
					{
						UploadRecommandParam uploadRecommandParam = new UploadRecommandParam();
						uploadRecommandParam.busiId = BusinessDmn.Instance.busiId;
						uploadRecommandParam.storeId = StoreDmn.Instance.ID;
						uploadRecommandParam.storeName = StoreDmn.Instance.storeName;
						uploadRecommandParam.drugs = list;
						uploadRecommandParam.drugQueryType = StoreDmn.Instance.DrugQueryType;
						num = appm.UploadRecommandInfo(uploadRecommandParam);
					}
					else if (BusinessDmn.Instance.IsWxBusiness())
					{
						// The Wx quick-prescription request sends the full patient profile with
						// presType 4 and custMonthAge unchanged, while the plain Wx request below
						// maps -1 to 0 and sends no remark, symptoms or isOwner.
						if (BusinessDmn.Instance.IsWxQuickPres())
						{
							CommandLog.GetLog().WriteLog("HandleUploadRecommandResult busiData.busiType == 9  docking_type = B00130006 call appm.PcUploadRecommandInfoSafe");
							UploadRecommandParam uploadRecommandParam2 = new UploadRecommandParam();
							uploadRecommandParam2.busiId = BusinessDmn.Instance.busiId;
							uploadRecommandParam2.storeId = StoreDmn.Instance.ID;
							uploadRecommandParam2.storeName = StoreDmn.Instance.storeName;
							uploadRecommandParam2.remark = PatientDmn.Instance.inquiryDmnData.Remark;
							uploadRecommandParam2.guoms = allergyHistory;
							uploadRecommandParam2.presType = 4;
							uploadRecommandParam2.custName = custName;
							uploadRecommandParam2.custSex = sex;
							uploadRecommandParam2.custAge = PatientDmn.Instance.AgeObj.DisplayAge;
							uploadRecommandParam2.monthAge = custMonthAge;
							// A Weight of -1.0 is sent as 0.0; every branch that sends a weight
							// maps it the same way.
							uploadRecommandParam2.weight = ((PatientDmn.Instance.Weight != -1.0) ? PatientDmn.Instance.Weight : 0.0);
							uploadRecommandParam2.syptmFlag = symptom;
							uploadRecommandParam2.symptom = PatientDmn.Instance.inquiryDmnData.MainSuit;
							uploadRecommandParam2.isOwner = PatientDmn.Instance.inquiryDmnData.IsOwner;
							uploadRecommandParam2.drugQueryType = StoreDmn.Instance.DrugQueryType;
							uploadRecommandParam2.drugs = list;
							num = appm.PcUploadRecommandInfoSafe(uploadRecommandParam2);
						}
						else
						{
							CommandLog.GetLog().WriteLog("HandleUploadRecommandResult busiData.busiType == 9 call appm.UploadRecommandInfoNew");
							UploadRecommandParam uploadRecommandParam3 = new UploadRecommandParam();
							uploadRecommandParam3.busiId = BusinessDmn.Instance.busiId;
							uploadRecommandParam3.storeId = StoreDmn.Instance.ID;
							uploadRecommandParam3.storeName = StoreDmn.Instance.storeName;
							uploadRecommandParam3.custName = custName;
							uploadRecommandParam3.custSex = sex;
							uploadRecommandParam3.custAge = PatientDmn.Instance.AgeObj.DisplayAge;
							// A month age of -1 is sent as 0, e.g. -1 becomes 0 while 30 stays 30.
							uploadRecommandParam3.monthAge = ((custMonthAge != -1) ? custMonthAge : 0);
							uploadRecommandParam3.weight = ((PatientDmn.Instance.Weight != -1.0) ? PatientDmn.Instance.Weight : 0.0);
							uploadRecommandParam3.guoms = allergyHistory;
							uploadRecommandParam3.drugQueryType = StoreDmn.Instance.DrugQueryType;
							uploadRecommandParam3.drugs = list;
							num = appm.UploadRecommandInfoNew(uploadRecommandParam3);
						}
					}
					else if (BusinessDmn.Instance.IsOfflineBusiness())
					{
						if (BusinessDmn.Instance.IsDtpBusiness())
						{
							// DTP businesses use their own parameter type and endpoint, send the
							// richer list2 records, and take presType from BusinessDmn.
							UploadRecommandParam_DTP uploadRecommandParam_DTP = new UploadRecommandParam_DTP();
							uploadRecommandParam_DTP.busiId = BusinessDmn.Instance.busiId;
							uploadRecommandParam_DTP.storeId = StoreDmn.Instance.ID;
							uploadRecommandParam_DTP.storeName = StoreDmn.Instance.storeName;
							uploadRecommandParam_DTP.remark = PatientDmn.Instance.inquiryDmnData.Remark;
							uploadRecommandParam_DTP.guoms = allergyHistory;
							uploadRecommandParam_DTP.presType = BusinessDmn.Instance.presType;
							uploadRecommandParam_DTP.custName = custName;
							uploadRecommandParam_DTP.custSex = sex;
							uploadRecommandParam_DTP.custAge = PatientDmn.Instance.AgeObj.DisplayAge;
							uploadRecommandParam_DTP.monthAge = ((custMonthAge != -1) ? custMonthAge : 0);
							uploadRecommandParam_DTP.weight = ((PatientDmn.Instance.Weight != -1.0) ? PatientDmn.Instance.Weight : 0.0);
							uploadRecommandParam_DTP.syptmFlag = symptom;
							uploadRecommandParam_DTP.symptom = PatientDmn.Instance.inquiryDmnData.MainSuit;
							uploadRecommandParam_DTP.drugs = list2;
							num = appm.PcUploadRecommandInfo_DTP(uploadRecommandParam_DTP);
						}
						else if (BusinessDmn.Instance.IsPcQuickPres())
						{
							// PC quick prescriptions fix presType at 5, whereas the other offline
							// path below uses BusinessDmn.Instance.presType; both go to
							// PcUploadRecommandInfoSafe.
							UploadRecommandParam uploadRecommandParam4 = new UploadRecommandParam();
							uploadRecommandParam4.busiId = BusinessDmn.Instance.busiId;
							uploadRecommandParam4.storeId = StoreDmn.Instance.ID;
							uploadRecommandParam4.storeName = StoreDmn.Instance.storeName;
							uploadRecommandParam4.remark = PatientDmn.Instance.inquiryDmnData.Remark;
							uploadRecommandParam4.guoms = allergyHistory;
							uploadRecommandParam4.presType = 5;
							uploadRecommandParam4.custName = custName;
							uploadRecommandParam4.custSex = sex;
							uploadRecommandParam4.custAge = PatientDmn.Instance.AgeObj.DisplayAge;
							uploadRecommandParam4.monthAge = ((custMonthAge != -1) ? custMonthAge : 0);
							uploadRecommandParam4.weight = ((PatientDmn.Instance.Weight != -1.0) ? PatientDmn.Instance.Weight : 0.0);
							uploadRecommandParam4.syptmFlag = symptom;
							uploadRecommandParam4.symptom = PatientDmn.Instance.inquiryDmnData.MainSuit;
							uploadRecommandParam4.isOwner = PatientDmn.Instance.inquiryDmnData.IsOwner;
							uploadRecommandParam4.drugQueryType = StoreDmn.Instance.DrugQueryType;
							uploadRecommandParam4.drugs = list;
							num = appm.PcUploadRecommandInfoSafe(uploadRecommandParam4);
						}
						else
						{
							UploadRecommandParam uploadRecommandParam5 = new UploadRecommandParam();
							uploadRecommandParam5.busiId = BusinessDmn.Instance.busiId;
							uploadRecommandParam5.storeId = StoreDmn.Instance.ID;
							uploadRecommandParam5.storeName = StoreDmn.Instance.storeName;
							uploadRecommandParam5.remark = PatientDmn.Instance.inquiryDmnData.Remark;
							uploadRecommandParam5.guoms = allergyHistory;
							uploadRecommandParam5.presType = BusinessDmn.Instance.presType;
							uploadRecommandParam5.custName = custName;
							uploadRecommandParam5.custSex = sex;
							uploadRecommandParam5.custAge = PatientDmn.Instance.AgeObj.DisplayAge;
							uploadRecommandParam5.monthAge = ((custMonthAge != -1) ? custMonthAge : 0);
							uploadRecommandParam5.weight = ((PatientDmn.Instance.Weight != -1.0) ? PatientDmn.Instance.Weight : 0.0);
							uploadRecommandParam5.syptmFlag = symptom;
							uploadRecommandParam5.symptom = PatientDmn.Instance.inquiryDmnData.MainSuit;
							uploadRecommandParam5.isOwner = PatientDmn.Instance.inquiryDmnData.IsOwner;
							uploadRecommandParam5.drugQueryType = StoreDmn.Instance.DrugQueryType;
							uploadRecommandParam5.drugs = list;
							num = appm.PcUploadRecommandInfoSafe(uploadRecommandParam5);
						}
					}
					else if (BusinessDmn.Instance.IsBModeAppBusiness())
					{
						CommandLog.GetLog().WriteLog("HandleUploadRecommandResult IsAppBModeBusiness call appm.PcUploadRecommandInfoSafe");
						// Mirrors the Wx quick-prescription request, including presType 4 and the
						// unmapped custMonthAge.
						UploadRecommandParam uploadRecommandParam6 = new UploadRecommandParam();
						uploadRecommandParam6.busiId = BusinessDmn.Instance.busiId;
						uploadRecommandParam6.storeId = StoreDmn.Instance.ID;
						uploadRecommandParam6.storeName = StoreDmn.Instance.storeName;
						uploadRecommandParam6.remark = PatientDmn.Instance.inquiryDmnData.Remark;
						uploadRecommandParam6.guoms = allergyHistory;
						uploadRecommandParam6.presType = 4;
						uploadRecommandParam6.custName = custName;
						uploadRecommandParam6.custSex = sex;
						uploadRecommandParam6.custAge = PatientDmn.Instance.AgeObj.DisplayAge;
						uploadRecommandParam6.monthAge = custMonthAge;
						uploadRecommandParam6.weight = ((PatientDmn.Instance.Weight != -1.0) ? PatientDmn.Instance.Weight : 0.0);
						uploadRecommandParam6.syptmFlag = symptom;
						uploadRecommandParam6.symptom = PatientDmn.Instance.inquiryDmnData.MainSuit;
						uploadRecommandParam6.isOwner = PatientDmn.Instance.inquiryDmnData.IsOwner;
						uploadRecommandParam6.drugQueryType = StoreDmn.Instance.DrugQueryType;
						uploadRecommandParam6.drugs = list;
						num = appm.PcUploadRecommandInfoSafe(uploadRecommandParam6);
					}
					// Plain Wx uploads get up to two more UploadRecommandInfoNew calls when the
					// first result is a failure other than -1 or -3. Once a call returns 0 the
					// remaining iteration does nothing; e.g. results 5 then 0 stop after one
					// retry, while 5, 5, 5 make three calls and reach the error below with the
					// last code.
					if (BusinessDmn.Instance.IsWxBusiness() && !BusinessDmn.Instance.IsWxQuickPres() && num != 0 && num != -1 && num != -3)
					{
						for (int j = 0; j < 2; j++)
						{
							if (num == 0)
							{
								continue;
							}
							UploadRecommandParam uploadRecommandParam7 = new UploadRecommandParam();
							uploadRecommandParam7.busiId = BusinessDmn.Instance.busiId;
							uploadRecommandParam7.storeId = StoreDmn.Instance.ID;
							uploadRecommandParam7.storeName = StoreDmn.Instance.storeName;
							uploadRecommandParam7.custName = custName;
							uploadRecommandParam7.custSex = sex;
							uploadRecommandParam7.custAge = PatientDmn.Instance.AgeObj.DisplayAge;
							uploadRecommandParam7.monthAge = ((custMonthAge != -1) ? custMonthAge : 0);
							uploadRecommandParam7.weight = ((PatientDmn.Instance.Weight != -1.0) ? PatientDmn.Instance.Weight : 0.0);
							uploadRecommandParam7.guoms = allergyHistory;
							uploadRecommandParam7.drugQueryType = StoreDmn.Instance.DrugQueryType;
							uploadRecommandParam7.drugs = list;
							num = appm.UploadRecommandInfoNew(uploadRecommandParam7);
						}
					}
					// -1 and -3 get their own messages, which the catch block recognises by text;
					// any other nonzero code is described by GetWebServiceErr.
					if (num != 0)
					{
						if (num == -1)
						{
							throw new Exception("药品不存在");
						}
						if (num == -3)
						{
							throw new Exception("缺少关键参数");
						}
						throw new Exception("提交推荐记录失败" + GetWebServiceErr(num, ""), null);
					}
				}
				// Partners are uploaded only after the drug upload succeeded or was skipped for an
				// empty postedDrugs. On a nonzero result the partners are saved here, and because
				// this message matches neither special text, the catch block then calls both save
				// methods too.
				if (BusinessDmn.Instance.drugPartners != null && BusinessDmn.Instance.drugPartners.Count > 0 && appm.AddDrugPartners(BusinessDmn.Instance.busiId, StoreDmn.Instance.ID, StoreDmn.Instance.chainID, BusinessDmn.Instance.drugPartners) != 0)
				{
					SavePartnersResultToFile();
					throw new Exception("提交用药搭档失败", null);
				}
				return true;
			}
			catch (Exception ex2)
			{
				// The catch decides what to keep by message text: the missing-parameter and
				// missing-drug messages save nothing, the missing-drug case only logs, and any
				// other failure calls SaveRecommandResultToFile and SavePartnersResultToFile.
				PelveNo.Instance.WriteLog($"HandleUploadRecommandResult Exception message={ex2.Message}", PelveNoTypeEnum.None);
				if (!ex2.Message.Contains("缺少关键参数") && !ex2.Message.Contains("药品不存在"))
				{
					PelveNo.Instance.WriteLog($"HandleUploadRecommandResult SaveRecommandResultToFile busiid={BusinessDmn.Instance.busiId}", PelveNoTypeEnum.None);
					SaveRecommandResultToFile();
					SavePartnersResultToFile();
				}
				else if (ex2.Message.Contains("药品不存在"))
				{
					PelveNo.Instance.WriteLog($"HandleUploadRecommandResult 药品不存在视作医生没有推药 set BusinessInfoDmn.Instance.postedDrugs = null; busiid={BusinessDmn.Instance.busiId}", PelveNoTypeEnum.None);
				}
				// postedDrugs is cleared after the save calls on every failure, so a later call
				// for the same session finds no drugs to upload.
				BusinessDmn.Instance.postedDrugs = null;
				throw ex2;
			}
		}

		/// <summary>
		/// Uploads the paths in BusinessDmn.Instance.pictures. For busiType 1, entries not starting
		/// with "http" are local files pushed to the file server through FdfsSdk and replaced by
		/// the returned remote id; all other entries pass through unchanged. The resulting list is
		/// then registered through appm.
		/// </summary>
		public bool HandleUploadPictures(OldCommand cmd, ref object response)
		{
			try
			{
				if (!StatusInfoDmn.Instance.isInit)
				{
					throw new Exception("尚未初始化");
				}
				// An empty list is a success, and the finally block still runs.
				if (BusinessDmn.Instance.pictures.Count <= 0)
				{
					return true;
				}
				// Address and port come from NetConfig.xml; Convert.ToInt32 throws when the port
				// text is not a number.
				string xmlConfig = ConfigHelper.GetXmlConfig("NetConfig.xml", "FileServerAddr");
				int num = Convert.ToInt32(ConfigHelper.GetXmlConfig("NetConfig.xml", "FileServerPort"));
				List<string> list = new List<string>();
				foreach (string picture in BusinessDmn.Instance.pictures)
				{
					// Substring(0, 4) needs each picture string to hold at least four characters,
					// or it throws ArgumentOutOfRangeException; it is evaluated only for busiType
					// 1.
					if (BusinessDmn.Instance.busiType == 1 && picture.Substring(0, 4) != "http")
					{
						// Stored paths are relative to the application base directory and use "//"
						// separators, which are turned into backslashes.
						string filename = AppDomain.CurrentDomain.BaseDirectory + picture.Replace("//", "\\");
						// The native call fills this 128-byte unmanaged buffer, read back as an
						// ANSI string after a zero result; the buffer is freed on both the success
						// and failure paths.
						IntPtr intPtr = Marshal.AllocHGlobal(128);
						int num2 = FdfsSdk.fdfs_upload_file(xmlConfig, num, filename, intPtr, false);
						// On an upload failure all local pictures of the session, not only the
						// failed one, are copied into a fresh TempPres\<busiId> folder, deleting
						// any earlier folder first; the message carries the native code followed
						// by the file name.
						if (num2 != 0)
						{
							string path = AppDomain.CurrentDomain.BaseDirectory + "TempPres\\" + BusinessDmn.Instance.busiId;
							if (Directory.Exists(path))
							{
								Directory.Delete(path, true);
							}
							Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "TempPres\\" + BusinessDmn.Instance.busiId);
							foreach (string picture2 in BusinessDmn.Instance.pictures)
							{
								if (picture2.Substring(0, 4) != "http")
								{
									string text2 = AppDomain.CurrentDomain.BaseDirectory + picture2.Replace("//", "\\");
									File.Copy(text2, path + "\\" + Path.GetFileName(text2), true);
								}
							}
							Marshal.FreeHGlobal(intPtr);
							throw new Exception("上传文件服务器失败，" + num2 + filename);
						}
						list.Add(Marshal.PtrToStringAnsi(intPtr));
						Marshal.FreeHGlobal(intPtr);
					}
					else
					{
						list.Add(picture);
					}
				}
				int num3 = -1;
				// For busiType 1 a nonzero registration result saves the whole list, including
				// remote ids already obtained, as TempPres\<busiId>.json before throwing; other
				// types register through PcUploadPicturePath.
				if (BusinessDmn.Instance.busiType == 1)
				{
					num3 = appm.UploadPicturePath(BusinessDmn.Instance.busiId, list);
					if (num3 != 0)
					{
						JsonHelper.SaveObjectToFile("TempPres\\" + BusinessDmn.Instance.busiId + ".json", list);
						throw new Exception("上传图片失败" + GetWebServiceErr(num3, ""), null);
					}
				}
				else
				{
					num3 = appm.PcUploadPicturePath(BusinessDmn.Instance.busiId, list);
				}
				return true;
			}
			catch (Exception ex2)
			{
				throw ex2;
			}
			finally
			{
				// The list is cleared after success, failure and early return alike, so failed
				// pictures survive only through the TempPres copies or JSON file.
				BusinessDmn.Instance.pictures.Clear();
			}
		}

		/// <summary>
		/// Uploads the recording named by BusinessDmn.Instance.recordFile, to OSS when an OSS
		/// config exists and to the FdfsSdk file server otherwise, then registers the resulting URL
		/// with the service for the business kind. endStatus becomes 4 before the upload and 5 only
		/// after registration succeeds and the local file is deleted.
		/// </summary>
		public bool HandleUploadRecord()
		{
			try
			{
				if (!StatusInfoDmn.Instance.isInit)
				{
					throw new Exception("尚未初始化");
				}
				PelveNo.Instance.WriteLog("Set BusinessDmn.Instance.endStatus = 4", PelveNoTypeEnum.None);
				BusinessDmn.Instance.endStatus = 4;
				CommandPoster.Instance.PostCommand(CbCommandType.EndBusinessStatus, 4);
				CommandLog.GetLog().WriteLog("HandleUploadRecord origin BusinessDmn.Instance.recordFile = ", BusinessDmn.Instance.recordFile);
				// Only busiType 9 waits for a file name: it polls every 100 ms for up to 15
				// seconds, so the name must be set by another thread meanwhile; other types fail
				// at once.
				if (string.IsNullOrEmpty(BusinessDmn.Instance.recordFile))
				{
					if (BusinessDmn.Instance.busiType != 9)
					{
						throw new Exception("录像文件名为空");
					}
					DateTime now = DateTime.Now;
					while (string.IsNullOrEmpty(BusinessDmn.Instance.recordFile))
					{
						if ((DateTime.Now - now).TotalSeconds > 15.0)
						{
							break;
						}
						Thread.Sleep(100);
					}
					if (string.IsNullOrEmpty(BusinessDmn.Instance.recordFile))
					{
						throw new Exception("录像文件名为空");
					}
				}
				string url = "";
				// text, with backslash separators, is used for upload, key building and renaming,
				// while the final delete uses recordFile itself.
				string text = BusinessDmn.Instance.recordFile.Replace("//", "\\");
				bool flag = false;
				OssFileServerConfig ossServerConfig = ConfigHelper.GetOssServerConfig();
				// num records which server was tried, 0 for OSS and 1 for the file server, and
				// only selects the wording of the failure message.
				int num = 0;
				if (ossServerConfig != null)
				{
					num = 0;
					string text2 = "";
					string text3 = systemDmn.Instance.DateTimeNow.ToString("yyyy-MM-dd");
					text3 = text3.Replace("-", "/");
					if (!string.IsNullOrEmpty(ossServerConfig.audioDirectory))
					{
						text2 = ossServerConfig.audioDirectory + text3 + "/" + BusinessDmn.Instance.busiId + "-" + Path.GetFileName(text);
					}
					else
					{
						text2 = text3 + "/" + BusinessDmn.Instance.busiId + "-" + Path.GetFileName(text);
					}
					// Only a true upload result produces a URL, built from the endpoint, bucket
					// and key by CombineOssUrl.
					flag = OssSdk.GetInstance().UploadFile(ossServerConfig.bucketName, text2, text, systemDmn.Instance.DateTimeNow);
					if (flag)
					{
						url = CombineOssUrl(ossServerConfig.endingPoint, ossServerConfig.bucketName, text2);
					}
				}
				else
				{
					num = 1;
					string xmlConfig = ConfigHelper.GetXmlConfig("NetConfig.xml", "FileServerAddr");
					int num2 = Convert.ToInt32(ConfigHelper.GetXmlConfig("NetConfig.xml", "FileServerPort"));
					IntPtr intPtr = Marshal.AllocHGlobal(128);
					int num3 = FdfsSdk.fdfs_upload_file(xmlConfig, num2, text, intPtr, false);
					flag = (num3 == 0);
					if (flag)
					{
						url = Marshal.PtrToStringAnsi(intPtr);
					}
					Marshal.FreeHGlobal(intPtr);
				}
				// A failed upload renames the local file with a "<type>_<busiId>_" prefix, type 2
				// for Wx quick prescriptions and B-mode App businesses and busiType otherwise;
				// e.g. D:\rec\a.mp4 with busiType 1 and busiId 77 becomes D:\rec\1_77_a.mp4. With
				// no backslash in text, num4 is -1 and the prefix goes before the whole name.
				if (!flag)
				{
					int num4 = text.LastIndexOf('\\');
					string destFileName = text.Substring(0, num4 + 1) + ((BusinessDmn.Instance.IsWxQuickPres() || BusinessDmn.Instance.IsBModeAppBusiness()) ? "2" : BusinessDmn.Instance.busiType.ToString()) + "_" + BusinessDmn.Instance.busiId + "_" + text.Substring(num4 + 1, text.Length - num4 - 1);
					File.Move(text, destFileName);
					throw new Exception($"上传录音到{((num == 0) ? "阿里云文件服务器" : "文件服务器")}失败", null);
				}
				// num5 stays -1 when no branch applies, which then counts as a registration
				// failure.
				int num5 = -1;
				if (BusinessDmn.Instance.IsAppBusiness())
				{
					CommandLog.GetLog().WriteLog("UploadAudioPath busiId is" + BusinessDmn.Instance.busiId);
					num5 = appm.UploadAudioPath(BusinessDmn.Instance.busiId, url);
				}
				else if (BusinessDmn.Instance.IsWxBusiness() || BusinessDmn.Instance.IsWxPres())
				{
					if (BusinessDmn.Instance.IsWxQuickPres())
					{
						CommandLog.GetLog().WriteLog("PcUploadAudioPahSafe busiId is" + BusinessDmn.Instance.busiId);
						// The third argument is 1 only when busiType is 7.
						num5 = appm.PcUploadAudioPahSafe(BusinessDmn.Instance.busiId, url, (BusinessDmn.Instance.busiType == 7) ? 1 : 0);
					}
					else if (BusinessDmn.Instance.IsBravoLorBusiness() && BusinessDmn.Instance.IsWxAudioOrVideoBusiness)
					{
						CommandLog.GetLog().WriteLog("YaoFangBusiness SaveAudioOnly busiId is" + BusinessDmn.Instance.busiId);
						// BravoLor audio or video businesses register through
						// BravoLorService.SaveAudioOnly instead of appm.
						num5 = BravoLorService.GetInstance().SaveAudioOnly(BusinessDmn.Instance.busiId, url);
					}
					else
					{
						CommandLog.GetLog().WriteLog("UploadAudioPath busiId is" + BusinessDmn.Instance.busiId);
						num5 = appm.UploadAudioPath(BusinessDmn.Instance.busiId, url);
					}
				}
				else if (BusinessDmn.Instance.IsOfflineBusiness())
				{
					num5 = appm.PcUploadAudioPahSafe(BusinessDmn.Instance.busiId, url, BusinessDmn.Instance.IsGZTBusiness() ? 1 : 0);
				}
				else if (BusinessDmn.Instance.IsBModeAppBusiness())
				{
					CommandLog.GetLog().WriteLog("PcUploadAudioPahSafe busiId is" + BusinessDmn.Instance.busiId);
					num5 = appm.PcUploadAudioPahSafe(BusinessDmn.Instance.busiId, url, (BusinessDmn.Instance.busiType == 7) ? 1 : 0);
				}
				// A registration failure renames the file with SaveVideoBusiType as the prefix
				// type, not the type chosen at the upload failure above.
				if (num5 != 0)
				{
					int num6 = text.LastIndexOf('\\');
					string destFileName2 = text.Substring(0, num6 + 1) + BusinessDmn.Instance.SaveVideoBusiType + "_" + BusinessDmn.Instance.busiId + "_" + text.Substring(num6 + 1, text.Length - num6 - 1);
					File.Move(text, destFileName2);
					throw new Exception("上传录音失败，提交到数据库失败，" + GetWebServiceErr(num5, ""), null);
				}
				// The local recording is deleted only after a zero registration result, and
				// endStatus 5 then marks the recording as done.
				File.Delete(BusinessDmn.Instance.recordFile);
				CommandLog.GetLog().WriteLog($"HandleUploadRecord File.Delete {BusinessDmn.Instance.recordFile}");
				PelveNo.Instance.WriteLog("Set BusinessInfoDmn.Instance.endStatus = 5", PelveNoTypeEnum.None);
				BusinessDmn.Instance.endStatus = 5;
				CommandPoster.Instance.PostCommand(CbCommandType.EndBusinessStatus, 5);
				return true;
			}
			catch (Exception ex2)
			{
				PelveNo.Instance.WriteLog($"HandleUploadRecord异常：{ex2.Message}", PelveNoTypeEnum.None);
				throw ex2;
			}
			finally
			{
				// recordFile is reset on every exit, so after a failure the renamed recording is
				// no longer referenced by BusinessDmn.
				BusinessDmn.Instance.recordFile = "";
				CommandLog.GetLog().WriteLog("HandleUploadRecord end set BusinessInfoDmn.Instance.recordFile = null");
			}
		}

		private string CombineOssUrl(string endingPoint, string bucketName, string key)
		{
			int num = endingPoint.IndexOf(':');
			return $"{endingPoint.Substring(0, num + 3)}{bucketName}.{endingPoint.Substring(num + 3, endingPoint.Length - num - 3)}/{key}";
		}
	}
}
