/*
 * Runs the terminal's client commands. ExecuteCommand sends each OldCommand, by its type, to a
 * HandleXxx method, and turns any thrown exception into a false result plus the error
 * out-parameter. The Init path prepares the working and temp directories, registers the SDK
 * callbacks and loads cached JSON and XML reference data into systemDmn. It then checks, replaces
 * and restarts the separate Updater.exe. Shared state lives in the StatusInfoDmn and systemDmn
 * singletons, and the callback delegates are held in fields of the one instance reached through
 * Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Threading;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using Common.Tools;
using RALTEVEX.Busi.Manager.Command;
using RALTEVEX.Tools;
using BusinessModule;
using Newtonsoft.Json;
using RALTEVEX.Busi.Poster;
using System.IO.Compression;
using Microsoft.Win32;
using System.Net;
using System.Drawing.Imaging;
using RALTEVEX.Busi.Manager.Exceptions;
using GalaSoft.MvvmLight.Messaging;
using System.Diagnostics;
using System.Windows;

namespace RALTEVEX.Busi.Manager
{
	public partial class OldCmmandExecutor
	{
		#region Htttpcallback
		/// <summary>
		/// Created in HandleInit and kept in fields, so the delegate objects stay referenced after
		/// HandleInit returns while the SDKs hold them as callbacks.
		/// </summary>
		BusinessModule.DataCallBack2 servercall;
		BusinessModule.LogCallBack2 logcall;
		BusinessModule.DruggistCMSCallback cmscall;
		BusinessModule.AgoraCall agoracall;
		#endregion

		#region voice

		FileStream fsAudio;
		#endregion

		private static OldCmmandExecutor instance;
		private System.Windows.Window authorizationQrcodeWindow;

		/// <summary>
		/// Returns false for a null command, for NextDoc and for any type with no case here,
		/// because result starts false and only a handler sets it.
		/// </summary>
		public bool ExecuteCommand(OldCommand cmd, ref object response, ref Exception error)
		{
			if (cmd != null)
			{
				bool result = false;
				// The start is logged before dispatch, so a command that throws still shows a
				// start entry followed by the failure entry.
				CommandLog.GetLog().WriteLog(string.Format("工作命令{0}开始执行", cmd.type.ToString()));
				try
				{
					#region   

					switch (cmd.type)
					{
						case OpCommandType.Init:
							{
								result = HandleInit(cmd, ref response);
								break;
							}
						case OpCommandType.Login:
							{
								result = HandleLogin(cmd, ref response);
								break;
							}
						case OpCommandType.Reconnect:
							{
								result = HandleReconnect(cmd, ref response);
								break;
							}
						case OpCommandType.Logout:
							{
								result = HandleLogout(cmd, ref response);
								break;
							}
						case OpCommandType.Heart:
							{
								result = HandleHeart(cmd, ref response);
								break;
							}
						case OpCommandType.Leave:
							{
								result = HandleLeave(cmd, ref response);
								break;
							}
						case OpCommandType.Back:
							{
								result = HandleBack(cmd, ref response);
								break;
							}
						case OpCommandType.Pause:
							{
								result = HandlePause(cmd, ref response);
								break;
							}
						case OpCommandType.Resume:
							{
								result = HandleResume(cmd, ref response);
								break;
							}
						case OpCommandType.ReceiveTask:
							{
								result = HandleReceiveTask(cmd, ref response);
								break;
							}
						case OpCommandType.EndBusiness:
							{
								result = HandleEndBusiness(cmd, ref response);
								break;
							}
						case OpCommandType.ReceiveTalk:
							{
								result = HandleReceiveTalk(cmd, ref response);
								break;
							}
						case OpCommandType.OpenVideo:
							{
								result = HandleOpenVideo(cmd, ref response);
								break;
							}
						case OpCommandType.CloseVideo:
							{
								result = HandleCloseVideo(cmd, ref response);
								break;
							}
						case OpCommandType.EndTalk:
							{
								result = HandleEndTalk(cmd, ref response);
								break;
							}
						case OpCommandType.RecommandDurg:
							{
								result = HandleRecommandDrug(cmd, ref response);
								break;
							}
						case OpCommandType.RealTimeSendPresInfo:
							{
								result = HandleRealTimePresInfo(cmd, ref response);
								break;
							}
						case OpCommandType.UploadRecommandResult:
							{
								result = HandleUploadRecommandResult(cmd, ref response);
								break;
							}
						case OpCommandType.UploadPictures:
							{
								result = HandleUploadPictures(cmd, ref response);
								break;
							}
						case OpCommandType.UploadRecord:
							{
								result = HandleUploadRecord();
								break;
							}
						case OpCommandType.AuthPicture:
							{
								result = HandleAuthPicture(cmd, ref response);
								break;
							}
						case OpCommandType.MaskUser:
							{
								result = HandleMaskUser(cmd, ref response);
								break;
							}
						case OpCommandType.AuthElectPres:
							{
								result = HandleAuthElectPres(cmd, ref response);
								break;
							}
						case OpCommandType.NoticeAuthResult:
							{
								result = HandleNoticeAuthResult(cmd, ref response);
								break;
							}
						case OpCommandType.FinallyEnd:
							{
								result = HandleFinallyEnd(cmd, ref response);
								break;
							}
						case OpCommandType.WebUploadOfflineBusiness:
							{
								result = HandleSaveOfflineBusiness(cmd, ref response);
								break;
							}
						case OpCommandType.WebUPloadBusinessDrugs:
							{
								result = HandleUploadBusinessDrugs(cmd, ref response);
								break;
							}
						case OpCommandType.SendGroupMessage:
							{
								result = HandleSendGroupMessage(cmd, ref response);
								break;
							}
						// NextDoc is accepted but does nothing, so the caller gets false.
						case OpCommandType.NextDoc:
							{
								break;
							}
						case OpCommandType.RefreshUDP:
							{
								result = HandleRefreshUDP(cmd, ref response);
								break;
							}
					}
					#endregion

				}
				catch (Exception ex)
				{
					// The exception goes back through the ref parameter, not as a throw, so
					// callers must check both the return value and error.
					error = ex;
					// A failure while writing the log is swallowed, so the original exception is
					// still the one reported.
					try
					{
						BusinessLog.GetLog().WriteLog(string.Format("工作命令{0}执行失败，{1}。", cmd.type.ToString(), ex.ToString()));
					}
					catch { }
					return false;
				}
				return result;
			}
			return false;
		}
		#region 初始化数据

		public static OldCmmandExecutor Instance
		{
			get
			{
				// If two threads race past the null check, CompareExchange stores only the first
				// new object and the other is discarded, so both callers get the same instance.
				if (instance == null)
				{
					System.Threading.Interlocked.CompareExchange(ref instance, new OldCmmandExecutor(), null);
				}
				return instance;
			}
		}

		/// <summary>
		/// Empties picDir of files matching the extension, or creates picDir when it is missing.
		/// With ext ".jpg" the search pattern is "*.jpg".
		/// </summary>
		private void ResetDir(string picDir, string ext = "")
		{
			if (Directory.Exists(picDir))
			{
				string[] filePathList = Directory.GetFiles(picDir, "*" + ext);
				foreach (string filepath in filePathList)
				{
					if (File.Exists(filepath))
					{
						FileAttributes fileAttr = File.GetAttributes(filepath);
						// The attribute value is compared as a whole: a file whose attributes are
						// exactly Hidden, Directory or System is kept, and a file with any other
						// combination is deleted.
						switch (fileAttr)
						{
							case FileAttributes.Hidden:
								continue;
							case FileAttributes.Directory:
								continue;
						}
						if (fileAttr != FileAttributes.System)
							File.Delete(filepath);
					}
				}
			}
			else
			{
				Directory.CreateDirectory(picDir);
			}
		}

		private void ClearLogs()
		{
			List<string> pathList = new List<string>();
		}

		/// <summary>
		/// Errors are logged and not rethrown, so HandleInit goes on even if a temp folder cannot
		/// be created.
		/// </summary>
		private void CreateDir(string picDir)
		{
			try
			{
				CommandLog.GetLog().WriteLog("CreateDir:" + picDir);
				if (!Directory.Exists(picDir) && (Directory.CreateDirectory(picDir) == null))
				{
					throw new Exception(string.Format("创建临时文件夹{0}失败", picDir));
				}
			}
			catch (Exception ex)
			{
				BusinessLog.GetLog().WriteLog(ex.ToString());
			}
		}

		/// <summary>
		/// Always ends by launching Updater.exe from the base directory. If one is already running,
		/// the first process named Updater is killed before the new start.
		/// </summary>
		public void StartUpdater(string lastDocAcct)
		{
			try
			{
				var procs = System.Diagnostics.Process.GetProcesses();
				string pName = "Updater";
				bool isExist = false;
				for (int i = 0; i < procs.Length; i++)
				{
					if (procs[i].ProcessName == pName)
					{
						isExist = true;
						break;
					}
				}
				if (!isExist)
				{
					// The account is stripped of quotes and trailing backslashes, then wrapped in
					// quotes. For example, ab"c\ becomes "abc", and an empty account adds no
					// argument.
					string accountArg = string.IsNullOrEmpty(lastDocAcct) ? string.Empty : "\"" + lastDocAcct.Replace("\"", string.Empty).TrimEnd('\\') + "\"";
					Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater.exe"), string.Format("ServiceTerminal.exe 5 0 {0}", accountArg));
				}
				else
				{
					KillUpdater();
					string accountArg = string.IsNullOrEmpty(lastDocAcct) ? string.Empty : "\"" + lastDocAcct.Replace("\"", string.Empty).TrimEnd('\\') + "\"";
					Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater.exe"), string.Format("ServiceTerminal.exe 5 0 {0}", accountArg));
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Throws ProgramUpdateFailureException when either config value is empty. UpdateUpdater
		/// restores the backup and rethrows it, so HandleInit fails.
		/// </summary>
		private static void CheckUpdateConfig()
		{
			string updateUrl = ConfigHelper.GetXmlConfig("NetConfig.xml", "AppmUrl") + "phar!getClientVersion.ft";
			string currentVersion = ConfigHelper.GetXmlConfig("UpdateConfig.xml", "CurrentVersion");
			if (string.IsNullOrEmpty(updateUrl) || string.IsNullOrEmpty(currentVersion))
			{
				throw new ProgramUpdateFailureException("初始化失败，升级配置信息丢失");
			}
		}

		/// <summary>
		/// Kills only the first process named Updater and waits up to 10 seconds for it to exit.
		/// Any error is ignored, so callers go on even if the kill failed.
		/// </summary>
		protected void KillUpdater()
		{
			try
			{
				var procs = System.Diagnostics.Process.GetProcesses();
				string pName = "Updater";
				for (int i = 0; i < procs.Length; i++)
				{
					var item = procs[i];
					if (item.ProcessName == pName)
					{
						item.Kill();
						item.WaitForExit(10000);
						break;
					}
				}
			}
			catch (Exception ex)
			{
			}
		}

		/// <summary>
		/// Compares the local Updater.exe version with the latest one the server reports for "6",
		/// and replaces the local file only when the server's version is newer.
		/// </summary>
		private void UpdateUpdater(string lastDocAcct)
		{
			try
			{
				CheckUpdateConfig();
				RALTEVEX.Domain.WebService.Version SoftVersion = null;
				int ret = appm.GetLatestVersion("6", ref SoftVersion);
				CommandLog.GetLog().WriteLog("UpdateUpdater getversion");
				if (ret == 0 && SoftVersion != null)
				{
					CommandLog.GetLog().WriteLog(String.Format("UpdateUpdater version:{0} fileurl:{1}", SoftVersion.version, SoftVersion.fileUrl));
					// A local version equal to or newer than the remote one returns early, but the
					// finally block below still restarts the updater.
					if (VersionHelper.VersionCompare(VersionHelper.GetFileVersion("Updater.exe"), SoftVersion.version) >= 0)
					{
						CommandLog.GetLog().WriteLog(string.Format("UpdateUpdater localversion:{0} remoteversion:{1} return", VersionHelper.GetFileVersion("Updater.exe"), SoftVersion.version));
						return;
					}
					KillUpdater();
					CommandLog.GetLog().WriteLog("KillUpdater");
					// The relative names here resolve against the current directory, which
					// SetWorkDir may have changed. The running copy is renamed to Updaterback.exe
					// so it can be restored if the download fails.
					if (File.Exists("Updater.exe"))
					{
						File.Move("Updater.exe", "Updaterback.exe");
					}
					CommandLog.GetLog().WriteLog("BackupUpdater");
					try
					{
						HttpDownload httpdl = new HttpDownload();
						CommandLog.GetLog().WriteLog("DownloadUpdater Start");
						bool result = httpdl.DownloadFile(SoftVersion.fileUrl, AppDomain.CurrentDomain.BaseDirectory + "Updater.exe", true);
						CommandLog.GetLog().WriteLog(String.Format("DownloadUpdater End result {0}", result));
						// When the download fails, any partial file is removed and the backup is
						// renamed back, leaving the old updater in place.
						if (!result)
						{
							BusinessLog.GetLog().WriteLog("升级Updater失败", "下载文件失败");
							if (File.Exists("Updater.exe"))
							{
								File.Delete("Updater.exe");
							}
							File.Move("Updaterback.exe", "Updater.exe");
							return;
						}
					}
					catch (Exception ex)
					{
						BusinessLog.GetLog().WriteLog("升级Updater失败", ex);
						if (File.Exists("Updater.exe"))
						{
							File.Delete("Updater.exe");
						}
						File.Move("Updaterback.exe", "Updater.exe");
						return;
					}
					// The backup is deleted only after a successful download.
					File.Delete("Updaterback.exe");
				}
			}
			catch (ProgramUpdateFailureException ex)
			{
				BusinessLog.GetLog().WriteLog("升级Updater失败,程序不能启动  string.IsNullOrEmpty(updateUrl) || string.IsNullOrEmpty(currentVersion) ", ex);
				UpdateFileMoveBack();
				throw ex;
			}
			catch (Exception ex)
			{
				BusinessLog.GetLog().WriteLog("升级Updater失败", ex);
				UpdateFileMoveBack();
				return;
			}
			finally
			{
				KillUpdater();
				StartUpdater(lastDocAcct);
			}
		}

		/// <summary>
		/// Puts the backup back as Updater.exe, replacing any partly downloaded file. Does nothing
		/// when no backup exists.
		/// </summary>
		private void UpdateFileMoveBack()
		{
			if (File.Exists("Updaterback.exe"))
			{
				if (File.Exists("Updater.exe"))
				{
					File.Delete("Updater.exe");
				}
				File.Move("Updaterback.exe", "Updater.exe");
			}
		}

		/// <summary>
		/// Sets the process's current directory to the folder of the path stored in HKCR\Webshell
		/// "URL Protocol". A value like X\Y.exe makes X the current directory. Returns false if the
		/// key or value is missing or empty, or on any exception.
		/// </summary>
		public bool SetWorkDir()
		{
			try
			{
				RegistryKey webshell = Registry.ClassesRoot.OpenSubKey("Webshell", false);
				if (webshell == null)
				{
					return false;
				}
				else
				{
					object path = webshell.GetValue("URL Protocol");
					if (path == null)
					{
						return false;
					}
					else
					{
						CommandLog.GetLog().WriteLog("URL_Protocol", Convert.ToString(path));
						string url = Convert.ToString(path);
						if (string.IsNullOrEmpty(url))
						{
							return false;
						}
						Directory.SetCurrentDirectory(Path.GetDirectoryName(url));
						return true;
					}
				}
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Writes uVersion as a DWORD for ServiceTerminal.exe under FEATURE_BROWSER_EMULATION, only
		/// when the stored value differs. The key is opened for writing, so a missing key or a lack
		/// of rights gives false.
		/// </summary>
		public bool SetWebBroserVersion(uint uVersion)
		{
			try
			{
				const string InternetFeatureBrowserRender = @"SOFTWARE\Wow6432Node\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
				RegistryKey key = Registry.LocalMachine.OpenSubKey(InternetFeatureBrowserRender, true);
				if (key == null)
				{
					return false;
				}
				else
				{
					if (Convert.ToUInt32(key.GetValue("ServiceTerminal.exe")) != uVersion)
					{
						key.SetValue("ServiceTerminal.exe", uVersion, RegistryValueKind.DWord);
					}
					return true;
				}
			}
			catch (Exception ex)
			{
				return false;
			}

		}

		public bool HandleInit(OldCommand cmd, ref object response)
		{
			try
			{
				// A repeated Init returns true at once without redoing any setup.
				if (StatusInfoDmn.Instance.isInit)
				{
					return true;
				}
				SetWorkDir();
				CreateDir("TempRecommand");
				CreateDir("TempMp3");
				CreateDir("TempVideo");
				CreateDir("TempBusi");
				CreateDir("TempElectPres");
				CreateDir("TempPartner");
				CreateDir("AgoraLog");
				// TempPres and TempPcPres are emptied of .jpg files on every start, while the
				// folders above are only created when absent.
				ResetDir("TempPres", ".jpg");
				ResetDir("TempPcPres", ".jpg");
				servercall = new BusinessModule.DataCallBack2(ServerCommandHandler.Instance.DisaptcherServerHandleFunc);
				logcall = new BusinessModule.LogCallBack2(ServerCommandHandler.Instance.DispatcherLogHandleFunc);
				cmscall = new BusinessModule.DruggistCMSCallback(ServerCommandHandler.Instance.CMSHandleFunc);
				agoracall = new BusinessModule.AgoraCall(OnAgoraSdkCallback);
				ConsultSDK.ConsultSetLogMsgCallback(logcall, IntPtr.Zero);
				AgoraSdk.SetMessageCallback(agoracall);
				CommandLog.GetLog().WriteLog("AgoraSdk.SetMessageCallback");
				

				if (LightSdk.GetInstance().InitLight())
				{
					LightSdk.GetInstance().StartLightThread();
				}

				string agoralogfile = AppDomain.CurrentDomain.BaseDirectory + "AgoraLog\\" + DateTime.Now.ToString("yyyyMMdd") + ".txt";

				SetWebBroserVersion(10000);

				// Raises the per-host limit on concurrent HTTP connections used by the .NET HTTP
				// classes to 50.
				System.Net.ServicePointManager.DefaultConnectionLimit = 50;
				// The flag is set before the cached data is loaded, so a later failure in this
				// method still leaves Init marked done.
				StatusInfoDmn.Instance.isInit = true;

				//获取账户信息
				string docAcct = "";
				try
				{
					string docFile = AppDomain.CurrentDomain.BaseDirectory + "doctor.json";
					if (File.Exists(docFile))
					{
						Doctor doctor = null;
						Common.Tools.JsonHelper.ReadObjectFromFile<Doctor>(docFile, ref doctor);
						if (doctor != null)
						{
							docAcct = doctor.account;
							StatusInfoDmn.Instance.lastLoginType = doctor.loginType;
							// Tells listeners registered with the "SwitchLoginMethod" token which
							// login method was used last.
							Messenger.Default.Send<int>(StatusInfoDmn.Instance.lastLoginType, "SwitchLoginMethod");
						}
					}
				
					// The IP lookup shares the try block with the doctor read, so an exception
					// reading doctor.json also skips the IP lookup.
					BusinessModule.WebService.IP138Service.IPInfo Info = new BusinessModule.WebService.IP138Service.IPInfo();
					BusinessModule.WebService.IP138Service.GetInstance().GetIpInfo(ref Info);
					{
						systemDmn.Instance.netip = Info.netip;
						systemDmn.Instance.netaddr = Info.netaddr;
						systemDmn.Instance.netname = Info.netname;
					}
				}
				catch (Exception ex)
				{
					BusinessLog.GetLog().WriteLog(ex.ToString());
				}

				//获取常用诊断
				try
				{
					List<Diagnosis> dtList = null;
					string diagnosisPath = AppDomain.CurrentDomain.BaseDirectory + "diagnosis.json";
					if (File.Exists(diagnosisPath))
					{
						JsonHelper.ReadObjectFromFile<List<Diagnosis>>(diagnosisPath, ref dtList);
					}
					if (dtList == null)
					{
						dtList = new List<Diagnosis>();
					}
					systemDmn.Instance.diagnosis = dtList;

					// diagnosis keeps the file order, while diagnosisSorted holds clones ordered
					// by name length ascending. For example, "AB" and "A" become "A", "AB", and
					// List.Sort may reorder names of equal length.
					systemDmn.Instance.diagnosisSorted = new List<Diagnosis>();
					foreach (Diagnosis sd in dtList)
						systemDmn.Instance.diagnosisSorted.Add(sd.Clone() as Diagnosis);

					systemDmn.Instance.diagnosisSorted.Sort((Diagnosis d1, Diagnosis d2) => { return d1.name.Length - d2.name.Length; });
				}
				catch (Exception ex)
				{
					BusinessLog.GetLog().WriteLog(ex.ToString());
				}

				try
				{
					Dictionary<string, List<Diagnosis>> dics = null;
					string mipath = AppDomain.CurrentDomain.BaseDirectory + "MIAreaDiagnosis.json";
					if (File.Exists(mipath))
					{
						JsonHelper.ReadObjectFromFile<Dictionary<string, List<Diagnosis>>>(mipath, ref dics);
					}
					if (dics == null)
					{
						dics = new Dictionary<string, List<Diagnosis>>();
					}

					foreach (var kp in dics)
					{
						var di = kp.Value;
						// Only lists with more than one entry are sorted by name length, and null
						// lists are kept as they are.
						if (di != null && di.Count > 1)
							di.Sort((Diagnosis d1, Diagnosis d2) => { return d1.name.Length - d2.name.Length; });
					}

					// The whole dictionary is swapped in under MIAreaDiagLock, so readers that
					// take the same lock see either the old map or the new one.
					lock (systemDmn.MIAreaDiagLock)
					{
						systemDmn.Instance.MIAreaDiagnosisDic = dics;
					}
				}
				catch (Exception ex)
				{
					BusinessLog.GetLog().WriteLog(ex.ToString());
				}

				//获取限制药物
				try
				{
					List<RestrictedDrug> resDrugs = null;
					string restrictedDrugPath = AppDomain.CurrentDomain.BaseDirectory + "restricteddrugs.json";
					if (File.Exists(restrictedDrugPath))
					{
						JsonHelper.ReadObjectFromFile<List<RestrictedDrug>>(restrictedDrugPath, ref resDrugs);
					}
					if (resDrugs == null)
					{
						resDrugs = new List<RestrictedDrug>();
					}
					systemDmn.Instance.restrictedDrugs = resDrugs;
				}
				catch (Exception ex)
				{
					BusinessLog.GetLog().WriteLog(ex.ToString());
				}

				//获取常用备注
				try
				{
					List<RemarkCach> remarkInfos = null;
					string RemarkPath = AppDomain.CurrentDomain.BaseDirectory + "remarks.json";
					if (File.Exists(RemarkPath))
					{
						JsonHelper.ReadObjectFromFile<List<RemarkCach>>(RemarkPath, ref remarkInfos);
					}
					if (remarkInfos == null)
					{
						remarkInfos = new List<RemarkCach>();
					}
					systemDmn.Instance.remarks = remarkInfos;
					// Remarks are ordered by useTimes descending, so counts 5 and 9 are listed as
					// 9, then 5.
					systemDmn.Instance.remarks.Sort((RemarkCach d1, RemarkCach d2) => { return d2.useTimes - d1.useTimes; });
				}
				catch (Exception ex)
				{
					BusinessLog.GetLog().WriteLog(ex.ToString());
				}

				//获取心理诊断信息
				try
				{
					MentalInfo ment = null;
					string mentalPath = AppDomain.CurrentDomain.BaseDirectory + "mentalinfo.json";
					if (File.Exists(mentalPath))
					{
						JsonHelper.ReadObjectFromFile<MentalInfo>(mentalPath, ref ment);
					}
					if (ment == null)
					{
						ment = new MentalInfo();
					}
					systemDmn.Instance.mentalInfo = ment;
				}
				catch (Exception ex)
				{
					BusinessLog.GetLog().WriteLog(ex.ToString());
				}

				try
				{
					string wdosageusagePath = RALTEVEX.Utility.AppDirectory.GetBaseDir(true) + @"Config\Data\DosageUsageCfg.xml";
					systemDmn.Instance.WesternDrugUsageCfg = RALTEVEX.Utility.XmlConvert.DeserializeFromXml<WesternUsageConfig>(wdosageusagePath);
				}
				catch (Exception ex)
				{
					BusinessLog.GetLog().WriteLog(ex.ToString());
				}

				systemDmn.Instance.MISoundMsgFile = FunctionConfigHelper.GetValue("MISoundMsgFile");
				// The value is trimmed, and a null setting stays null.
				systemDmn.Instance.MISoundMsgFile = systemDmn.Instance.MISoundMsgFile?.Trim();

				// Runs last, after the data loads. A ProgramUpdateFailureException from it
				// propagates out of HandleInit to ExecuteCommand, which logs it and returns false.
				UpdateUpdater(docAcct);
				return true;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		#endregion 
    }
}
