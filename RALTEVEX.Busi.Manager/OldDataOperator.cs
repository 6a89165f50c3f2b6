/*
 * Runs back-office data requests off the calling thread. A caller builds an OldCommand and passes
 * it to DataOperate, which records it in an in-flight list shared under a static lock, drops a
 * second command of the same type unless repeats are allowed, and queues DataOperateProc on the
 * thread pool. DataOperateProc calls DoDataOperate, one large switch that unpacks cmd.data for
 * each command type, calls one of the web, database or consult services and returns the content; a
 * thrown exception becomes a failure result. Every outcome reaches the sender through
 * ResultPoster, and some cases also update the UserDmn, StoreDmn or BusinessDmn singletons, send
 * Messenger messages or post PushMessage commands. RemoveDataOperate runs last in every pool run:
 * it drops the command from the list and wakes a thread blocked in WaitForDataOperate, and the
 * public wrappers at the end build store and user commands once the singleton exists and status is
 * initialised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.WebService;
using Common.Tools;
using GalaSoft.MvvmLight.Messaging;
using RALTEVEX.Domain.Common;
using RALTEVEX.Tools;
using RALTEVEX.Log;
using Newtonsoft.Json;
using RALTEVEX.Busi.Poster;
using RALTEVEX.Domain.Business;
using static BusinessModule.WebService.INTConsultWebService;
using System.Runtime.InteropServices;
using BusinessModule.WebService;

namespace RALTEVEX.Busi.Manager
{
	/// <summary>
	/// Used mostly through Instance, but there is no explicit constructor, so the implicit public
	/// one can build more objects; each object then has its own in-flight list and wait event while
	/// dataLock stays shared by all of them.
	/// </summary>
	public class OldDataOperator
	{
		/// <summary>
		/// Static, so every instance shares this one lock around the in-flight list.
		/// </summary>
		protected static object dataLock = new object();

		/// <summary>
		/// Service singletons are fetched once when the object is built, and DoDataOperate picks
		/// among them by command type. appm answers most Web-prefixed cases, dbService the
		/// DB-prefixed drug queries, and aps only the dosage lookup.
		/// </summary>
		protected APPMWebService appm = APPMWebService.GetInstance();
		protected ApsService aps = ApsService.GetInstance();
		protected RemoteDBService dbService = RemoteDBService.GetInstance();

		/// <summary>
		/// intService serves the INT-prefixed consult cases and the return-visit cases.
		/// zenvobexService is the other channel, chosen by messageType 1 in INTSendMessage and by
		/// lastTimeType 1 in INTEndConsult.
		/// </summary>
		protected INTConsultWebService intService = INTConsultWebService.GetInstance();
		protected ZenvobexService zenvobexService = ZenvobexService.GetInstance();
		protected DYService dyService = DYService.GetInstance();
		/// <summary>
		/// drugSynergyService answers only the WebGetDrugConflicts case.
		/// </summary>
		protected DrugSynergyService drugSynergyService = DrugSynergyService.GetInstance();
		/// <summary>
		/// The one service built per instance rather than fetched through GetInstance.
		/// </summary>
		protected TrainingService trainingService = new TrainingService();
		protected DisapatcherDataService disapatcherDataService = DisapatcherDataService.GetInstance();
		/// <summary>
		/// thirdPartyService answers only WebGetDrugStockForThird, whose success is a result string
		/// rather than a zero code.
		/// </summary>
		protected ThirdPartyService thirdPartyService = ThirdPartyService.GetInstance();
		private static OldDataOperator instance = null;
		/// <summary>
		/// Created lazily on first read. No lock is taken, so the null check followed by
		/// CompareExchange is what keeps a single stored object.
		/// </summary>
		public static OldDataOperator Instance
		{
			get
			{
				// A plain read, so a thread can see null and build an extra object that
				// CompareExchange then throws away.
				if (instance == null)
				{
					// Two threads racing here may each build an OldDataOperator. CompareExchange
					// keeps only the first one stored, and the other is discarded.
					System.Threading.Interlocked.CompareExchange(ref instance, new OldDataOperator(), null);
				}
				// Reads the field again after CompareExchange, so a thread that lost the race
				// still returns the winner's object.
				return instance;
			}
		}

		/// <summary>
		/// Auto-reset: one Set releases one WaitOne, and the event then returns to unsignalled. If
		/// Set happens while nobody is waiting, the event stays signalled and the next WaitOne
		/// returns at once.
		/// </summary>
		protected System.Threading.AutoResetEvent waitDataEvent = new System.Threading.AutoResetEvent(false);
		/// <summary>
		/// The one command a thread is blocked on, or null when nobody waits. It is set under
		/// dataLock in WaitForDataOperate and compared by reference wherever a finished or failed
		/// command may have to release the waiter.
		/// </summary>
		protected OldCommand waitDataCmd = null;

		/// <summary>
		/// Commands currently queued or running. This list drives the one-per-type duplicate check
		/// in DataOperate.
		/// </summary>
		private List<OldCommand> mqDataOperates = new List<OldCommand>();

		/// <summary>
		/// Splits a region tip string into free text and a drug list, where the drug list is the
		/// part between &lt;DRUG_FHT&gt; (10 chars) and &lt;/DRUG_FHT&gt; (11 chars). Example:
		/// "ab&lt;DRUG_FHT&gt;x，y&lt;/DRUG_FHT&gt;cd" gives drugs ["x","y"] and tips "abcd". Text
		/// is appended to tips, so the caller must pass in an empty string.
		/// </summary>
		private void ParseRegionTips(string originString, ref string tips, ref List<string> drugs)
		{
			// Only the first opening tag and the first closing tag are found. A second tag pair
			// after the first closing tag stays inside the text that is appended to tips.
			int StartIndex = originString.IndexOf("<DRUG_FHT>");
			int EndIndex = originString.IndexOf("</DRUG_FHT>");
			string drugStr = "";
			// Drugs are taken only when both tags exist and the closing tag comes after the
			// opening one.
			if (StartIndex >= 0 && EndIndex >= 0 && EndIndex > StartIndex)
			{
				// Example: opening tag at index 2 and closing tag at 15 gives Substring(12, 3),
				// the three characters between the tags.
				drugStr = originString.Substring(StartIndex + 10, EndIndex - StartIndex - 10);
				// Full-width commas are normalised so that both comma forms split the list.
				drugStr = drugStr.Replace("，", ",");
				// Entries are not trimmed, so "x, y" gives "x" and " y", and empty entries from
				// doubled commas stay in the list. Only the single empty entry is cleared below.
				drugs = drugStr.Split(',').ToList();
				// Empty tags produce one empty entry, which is cleared so the caller sees an empty
				// list.
				if (drugs.Count == 1 && string.IsNullOrEmpty(drugs[0]))
				{
					drugs.Clear();
				}
			}

			// When either tag is missing, the whole string becomes the tip and drugs keeps
			// whatever the caller passed in.
			if (StartIndex < 0 || EndIndex < 0)
			{
				// This path replaces tips outright, while the two paths below append to it.
				tips = originString;
				return;
			}

			// StartIndex 0 means the string opens with the tag, so there is no prefix to add.
			if (StartIndex > 0)
			{
				tips += originString.Substring(0, StartIndex);
			}

			// Text after the closing tag is kept only if at least one character follows it.
			if (EndIndex + 11 < originString.Length)
			{
				// Example: closing tag at 15 in a 30-character string copies from index 26, four
				// characters. With the tag ending the string, 26 equals the length and nothing is
				// added.
				tips += originString.Substring(EndIndex + 11, originString.Length - EndIndex - 11);
			}
		}

		/// <summary>
		/// Called exactly once per queued command, from DataOperateProc's finally block. It logs
		/// the timings, takes the command out of the in-flight list and releases a caller blocked
		/// in WaitForDataOperate on this command. An empty list means nothing is done, not even the
		/// log line.
		/// </summary>
		public void RemoveDataOperate(OldCommand cmd)
		{
			// The whole removal is held under the shared lock. DataOperate's duplicate scan
			// therefore never sees the list mid-change, and WaitForDataOperate cannot register a
			// waiter between the Remove and the waiter check.
			lock (OldDataOperator.dataLock)
			{
				try
				{
					if (this.mqDataOperates.Count > 0)
					{
						// finishtime is stamped here, after DataOperateProc has already posted the
						// result. The logged run time therefore includes the time spent posting
						// the result, not just DoDataOperate.
						cmd.finishtime = DateTime.Now;
                        CommandLog.GetLog().WriteLog(string.Format("数据操作命令{0}执行完成", cmd.type),
                                                        string.Format("请求时间 {0} ，等待耗时 {1} ms，执行耗时 {2} ms",
                                                                        cmd.reqtime, (cmd.peektime - cmd.reqtime).TotalMilliseconds, (cmd.finishtime - cmd.peektime).TotalMilliseconds));
						// List.Remove removes the first matching entry. A command that is not in
						// the list is ignored without error, and the waiter check still runs.
						this.mqDataOperates.Remove(cmd);
						// The event is set only when the finished command is the one being waited
						// for. Finishing any other command leaves the waiter blocked.
						if (cmd == waitDataCmd)
						{
							waitDataEvent.Set();
						}
					}
				}
				catch (Exception ex)
				{
					// Logging or removal errors are written to the business log and swallowed, so
					// nothing escapes DataOperateProc's finally block on the pool thread.
					BusinessLog.GetLog().WriteLog("数据线程移除命令失败," + ex.Message, ex);
				}
			}
		}

		/// <summary>
		/// Blocks the calling thread with no timeout until the given command finishes. Only one
		/// waiter is supported: while another command is being waited on, this returns at once
		/// without waiting.
		/// </summary>
		public void WaitForDataOperate(OldCommand cmd)
		{
			// The check and the assignment share the lock with RemoveDataOperate. A command that
			// finished before this point is no longer in the list, so the method returns instead
			// of waiting for a Set that will not come.
			lock (OldDataOperator.dataLock)
			{
				// Also returns at once for a command that was never queued, such as a duplicate
				// dropped by DataOperate or a type below 10000.
				if (waitDataCmd != null || !this.mqDataOperates.Contains(cmd))
					return;
				waitDataCmd = cmd;
			}
			// -1 is an infinite timeout. The thread wakes only when the waited command is removed
			// after running, or when queuing it failed.
			waitDataEvent.WaitOne(-1);
			// Cleared after waking so that another caller can register its own wait.
			waitDataCmd = null;
		}

		/// <summary>
		/// Entry point for every command. It returns true when the command was queued or its type
		/// is below 10000, and false when it was dropped as a duplicate or could not be queued.
		/// Among the wrappers below, only GetStoreExtraInfos looks at the value.
		/// </summary>
		public bool DataOperate(OldCommand cmd, bool bRepeat = false)
		{
			try
			{
				// Only command types numbered 10000 or above are queued. Any lower type returns
				// true at once without running anything or posting a result.
				if ((int)cmd.type >= 10000)
				{
					// The duplicate scan and the Add run in one lock hold, so two threads queuing
					// the same type at the same moment cannot both pass the scan.
					lock (OldDataOperator.dataLock)
					{
						// Unless bRepeat is set, at most one command of each type can be in
						// flight. A second request of the same type is dropped and returns false,
						// and its sender gets no result.
						if (!bRepeat)
						{
							// A linear scan over the commands in flight. Without bRepeat callers,
							// the list holds at most one command per type.
							foreach (OldCommand item in this.mqDataOperates)
							{
								if (item.type == cmd.type)
								{
                                    CommandLog.GetLog().WriteLog(string.Format("数据操作命令{0}因重复操作被丢弃", cmd.type));
									return false;
								}
							}
						}
						// reqtime is stamped under the lock when the command is queued. peektime
						// is set when a pool thread starts it and finishtime when it is removed,
						// so the log shows queue wait and run time as separate figures.
						this.mqDataOperates.Add(cmd);
						cmd.reqtime = DateTime.Now;
					}

					// DataOperateProc runs on a thread-pool thread. Every result, success or
					// failure, reaches the interface only through ResultPoster, never through this
					// return value.
					bool bRet = System.Threading.ThreadPool.QueueUserWorkItem(DataOperateProc, cmd);
					// A false return means DataOperateProc will never run for this command. The
					// steps below undo the Add and release any waiter, which RemoveDataOperate
					// would otherwise have done.
					if (!bRet)
					{
						mqDataOperates.Remove(cmd);
						if (cmd == waitDataCmd)
						{
							waitDataEvent.Set();
						}
		
                        // The sender still gets a failure result carrying a generic exception, the
                        // same way as a command that failed while running.
                        ResultPoster.Instance.PostResult(cmd.type, false, new Exception("线程池处理命令失败"), null, cmd.sender, cmd.userdata);
                        
						CommandLog.GetLog().WriteLog(string.Format("线程池处理{0}命令失败", cmd.type));
						return false;
					}
				}

				// Reached both for a queued command and for any type below 10000, which is never
				// queued.
				return true;
			}
			catch (Exception ex)
			{
				// Any exception while queuing also lands here, including one thrown after the Add.
				// Removing a command that is not in the list does nothing, so this cleanup holds
				// either way before the failure is posted.
				mqDataOperates.Remove(cmd);
				if (cmd == waitDataCmd)
				{
					waitDataEvent.Set();
				}

                ResultPoster.Instance.PostResult(cmd.type, false, ex, null, cmd.sender, cmd.userdata);

                CommandLog.GetLog().WriteLog("线程池处理命令失败", ex);
				return false;
			}

		}

		/// <summary>
		/// Runs one queued command on a pool thread. The result is posted before the finally block
		/// removes the command, so a new request of the same type made from inside the result
		/// handler is still treated as a duplicate. An exception from DoDataOperate is posted as a
		/// failure together with whatever content was already set.
		/// </summary>
		private void DataOperateProc(object obj)
		{
			object content = null;
			OldCommand cmd = (OldCommand)obj;
			// peektime marks when the pool thread picked up the command. RemoveDataOperate logs
			// peektime minus reqtime as the queue wait.
			cmd.peektime = DateTime.Now;

            CommandLog.GetLog().WriteLog(string.Format("数据操作命令{0}开始执行", cmd.type));

			try
			{
				content = DoDataOperate(cmd);
                // Success is posted even when content is null. Many cases below set no content,
                // and some lookups ignore their return codes.
                ResultPoster.Instance.PostResult(cmd.type, true, null, content, cmd.sender, cmd.userdata);
			}
			catch (Exception ex)
			{
				BusinessLog.GetLog().WriteLog(string.Format("数据操作命令{0}执行失败:{1}", cmd.type, ex.ToString()));
                // content is assigned only when DoDataOperate returns, so when it throws, this
                // failure post carries null.
                ResultPoster.Instance.PostResult(cmd.type, false, ex, content, cmd.sender, cmd.userdata);
			}
			finally
			{
				// Runs after the result is posted, whether DoDataOperate returned or threw.
				RemoveDataOperate(cmd);
			}
		}

		/// <summary>
		/// Runs one command synchronously on the calling thread. DataOperateProc calls it from the
		/// pool, but it is public, and a direct call skips the duplicate check, the in-flight list
		/// and result posting. Types with no case fall to default and return null.
		/// </summary>
		public object DoDataOperate(OldCommand cmd)
		{
			object content = null;
			OpCommandType cmdType = cmd.type;

			// Each case casts cmd.data to the shape its sender used, often an object[] with fixed
			// positions. A wrong shape or a wrongly boxed number throws InvalidCastException,
			// which DataOperateProc posts as a failure.
			switch (cmdType)
			{
				case OpCommandType.WebUploadMobileUserInfo:
					{
						PhoneUser user = (PhoneUser)cmd.data;
						long userId = 0;
						// userId is filled through ref. On code 0 it is written as a string into
						// both id fields of the same user object, which then becomes the content.
						// Any other code throws with the code in the message.
						int res = appm.AddPhoneUserInfo(user, ref userId);
						if (res == 0)
						{
							user.userid = user.userId = userId.ToString();
							content = user;
						}
						else
							throw new Exception(string.Format("错误码：{0}", res));
					}
					break;
				case OpCommandType.WebModifyMobileUserInfo:
					{
						PhoneUser user = (PhoneUser)cmd.data;
						// On success the content is the same object that was passed in cmd.data;
						// nothing new is read back from the service.
						int res = appm.EditPhoneUserInfo(user);
						if (res == 0)
						{
							content = user;
						}
						else
							throw new Exception(string.Format("错误码：{0}", res));
					}
					break;
				case OpCommandType.WebGetMobileUserInfo:
					{
						RALTEVEX.Domain.WebService.PhoneUser phonuser = new RALTEVEX.Domain.WebService.PhoneUser();
						string userFlag = (string)cmd.data;
						// Only -34 is acted on. Other non-zero codes are not thrown, and only a
						// null phonuser triggers the retries below.
						int ret = appm.GetPhoneUserInfo(userFlag, ref phonuser);
						// A return of -34 marks the user as banned and skips the retries. In every
						// case the user domain is then filled from whatever phonuser holds, even
						// if that is null.
						if (ret == -34) //禁用
						{
							UserDmn.Instance.IsBand = true;
						}
						else if (phonuser == null)
						{
							// A null profile is fetched up to two more times, 100 ms apart.
							int nCount = 0;
							// The return codes of the retries are not checked; only phonuser
							// turning non-null stops the loop. At worst this adds 200 ms of sleep.
							while (phonuser == null && nCount < 2)
							{
								System.Threading.Thread.Sleep(100);
								appm.GetPhoneUserInfo(userFlag, ref phonuser);
								nCount++;
							}
						}

						UserDmn.Instance.CopyFromPhoneUser(phonuser, BusinessDmn.Instance.IsAppBusiness());
						// UserFlag comes from the request, not from the service reply.
						UserDmn.Instance.UserFlag = userFlag;
						// The content is rebuilt from the domain after CopyFromPhoneUser, so it
						// reflects the domain state rather than the raw reply.
						content = UserDmn.Instance.ToPhoneUser();

						// In the Wx business the near store is not looked up. It comes from
						// wxParam when either id is set, or else from a virtual store with storeid
						// 0 and chainId 1.
						if (BusinessDmn.Instance.IsWxBusiness())
						{
							// The specified-store branch copies storeId, chainId and saleFlag from
							// wxParam. The virtual branch below uses sale flag 0.
							RALTEVEX.Domain.WebService.Store tStore = new Store();
							if (BusinessDmn.Instance.wxParam.storeId != 0 || BusinessDmn.Instance.wxParam.chainId != 0)
							{
								tStore.storeid = BusinessDmn.Instance.wxParam.storeId;
								tStore.chainId = BusinessDmn.Instance.wxParam.chainId;
								tStore.saleFlag = BusinessDmn.Instance.wxParam.saleFlag;
								tStore.cnName = "指定药店";
								tStore.type = 1;
								tStore.serviceStatus = 1;
							}
							else
							{
								tStore = new Store();
								tStore.storeid = 0;
								tStore.chainId = 1;
								tStore.saleFlag = 0;
								tStore.cnName = "虚拟药店";
								tStore.type = (int)StoreType.VIRTUAL;
								tStore.serviceStatus = 1;
							}

							// Sets the near store in the store domain. Unlike WebGetNearByStores,
							// no extra-info fetch is queued afterwards.
							StoreDmn.Instance.FromNearStore(tStore);

                            PelveNo.Instance.WriteLog(string.Format("set storeId WebGetMobileUserInfo ,storeId={0}", tStore.storeId), PelveNoTypeEnum.None);
						}
					}
					break;
				case OpCommandType.WebGetMobileUserInfoById:
					{
						// cmd.data must be a boxed long here; a boxed int would fail the unbox.
						long userId = (long)cmd.data;
						RALTEVEX.Domain.WebService.PhoneUser phoneuser = new PhoneUser();
						// The return code is ignored, so a failed lookup still posts success with
						// the object as the service left it.
						appm.GetPhoneUserInfoById(userId, ref phoneuser);
						content = phoneuser;

					}
					break;
				case OpCommandType.WebGetUsersByPhone:
					{
						// values layout: [0] offset int, [1] fetch int, [2] phone string.
						object[] values = (object[])cmd.data;
						int offset = (int)values[0];
						int fetch = (int)values[1];
						string phone = (string)values[2];
						RALTEVEX.Domain.WebService.PhoneUserList users = new PhoneUserList();
						// The return code is ignored. The content is whatever users holds after
						// the call, either the new empty list or the one the service supplied.
						appm.GetPhoneUsersByPhone(offset, fetch, phone, ref users);
						content = users;
					}
					break;
				case OpCommandType.WebGetSchedulingList: //查看排班列表
					{
						// values: [0] start and [1] end, passed on as strings without parsing.
						object[] values = (object[])cmd.data;
						string start = (string)values[0];
						string end = (string)values[1];

						List<RALTEVEX.Domain.WebService.Scheduling> sList = new List<Scheduling>();
						// The return code is ignored. The content is the list after the call,
						// empty if the service added nothing.
						appm.SchedulingList(start, end, ref sList);
						content = sList;

					}
					break;
				case OpCommandType.WebGetQueryOverTimeList: //查看加班列表
					{
						object[] values = (object[])cmd.data;
						string start = (string)values[0];
						string end = (string)values[1];

						List<OverTime> sList = new List<OverTime>();
						// Same pattern as the scheduling list, with OverTime items and no error
						// check.
						appm.QueryOverTimeList(start, end, ref sList);
						content = sList;
					}
					break;
				case OpCommandType.WebGetPcStoreInfo:
					{
						string storeId = (string)cmd.data;
						RALTEVEX.Domain.WebService.PcStore store = new PcStore();
						// Up to two attempts, 100 ms apart. Exceptions from the call are swallowed
						// and count as a failed attempt. If both attempts fail, the store is
						// filled from an empty PcStore.
						int t = 0;
						while (t < 2)
						{
							int nres = -1;
							try
							{
								// The GZT business passes 1 and every other business passes 0.
								nres = appm.GetPcStoreInfo(storeId,
									BusinessDmn.Instance.IsGZTBusiness() ? 1 : 0, ref store);
							}
							catch { }
							if (nres == 0 && store != null)
							{
								break;
							}
							++t;
							System.Threading.Thread.Sleep(100);
						}

						if (store == null)
						{
							store = new PcStore();
						}
						// Store configs already present are set aside here and written back after
						// FromPcStore, so this refresh keeps the configs from an earlier
						// WebGetStoreConfigInfo.
						List<RALTEVEX.Domain.WebService.StoreConfigRsp> configs = new List<StoreConfigRsp>();
						if (StoreDmn.Instance.PcStoreSpecial.configs != null && StoreDmn.Instance.PcStoreSpecial.configs.Count > 0)
						{
							configs = StoreDmn.Instance.PcStoreSpecial.configs;
						}
						StoreDmn.Instance.FromPcStore(store);
						// Convert.ToInt64 throws on a non-numeric storeId after FromPcStore has
						// already run. The command then posts failure, and the config write-back
						// below is skipped.
						StoreDmn.Instance.ID = Convert.ToInt64(storeId);
                        PelveNo.Instance.WriteLog(string.Format("set storeId WebGetPcStoreInfo ,storeId={0}", storeId), PelveNoTypeEnum.None);
						// Set after FromPcStore, so these values replace anything it assigned from
						// the reply.
						StoreDmn.Instance.serviceStatus = 1;
						StoreDmn.Instance.type = (int)StoreType.WHOLE;
						StoreDmn.Instance.PcStoreSpecial.configs = configs;
						// Also posts a WebGetNearByStores success with no content, so handlers
						// listening for the near-store result run after a PC store load as well.
						ResultPoster.Instance.PostResult(OpCommandType.WebGetNearByStores, true, null, null, null, null);
					}
					break;
				case OpCommandType.WebGetPcStoreName:
					{
						// The handler fills the store domain and returns nothing, so content stays
						// null and the sender only learns success or failure.
						OnGetPCStoreName(cmd);
					}
					break;
				case OpCommandType.WebGetSignUserInfo:
					{
						// values: [0] offset, [1] fetch, [2] type, [3] user flag; the return code
						// of the call is ignored.
						RALTEVEX.Domain.WebService.PhoneUserList phonuserList = new PhoneUserList();
						object[] values = (object[])cmd.data;
						int offset = (int)values[0];
						int fetch = (int)values[1];
						int type = (int)values[2];
						string userFlag = (string)values[3];
						appm.GetSignUserInfo(offset, fetch, type, userFlag, ref phonuserList);
						content = phonuserList;
					}
					break;
				case OpCommandType.WebGetSignUserInfoById:
					{
						long uid = (long)cmd.data;
						RALTEVEX.Domain.WebService.PhoneUser phoneuser = null;
						// phoneuser starts as null, so a failed call can post success with null
						// content.
						appm.GetSignUserInfoById(uid, ref phoneuser);
						content = phoneuser;
					}
					break;
				case OpCommandType.WebGetMyFans:
					{
						RALTEVEX.Domain.WebService.MyFansList myFansList = new MyFansList();
						object[] values = (object[])cmd.data;
						int offset = (int)values[0];
						int fetch = (int)values[1];
						// values: [0] offset, [1] fetch. The return code is ignored.
						appm.GetMyFans(offset, fetch, ref myFansList);
						content = myFansList;
					}
					break;
				case OpCommandType.WebGetNearByStores:
					{
						RALTEVEX.Domain.WebService.Store storeInfo = null;
						// The near store is cleared first, so a failed lookup leaves it empty
						// rather than holding the previous store.
						StoreDmn.Instance.Clear();

						string param = (string)cmd.data;
						// Order of preference: a fixed StoreId in the phone user's data, then the
						// app-key store lookup, then a location lookup by longitude and latitude.
						if (UserDmn.Instance.PhoneSpecialData.StoreId > 0)
						{
							// A fixed StoreId is used as both storeid and chainId, and no service
							// call is made on this path.
							storeInfo = new Store();
							storeInfo.storeid = UserDmn.Instance.PhoneSpecialData.StoreId;
							storeInfo.chainId = UserDmn.Instance.PhoneSpecialData.StoreId;
							storeInfo.saleFlag = 0;
							storeInfo.cnName = "指定药店";
							storeInfo.type = 1;
							storeInfo.serviceStatus = 1;
						}
						else if (UserDmn.Instance.PhoneSpecialData.AppKey == "YOUR_APP_KEY")
						{
							// The return code is ignored, and storeInfo stays null if the service
							// does not fill it.
							appm.GetPhoneUserStore(UserDmn.Instance.PhoneSpecialData.AppKey, ref storeInfo);
						}
						else
						{
							// The location comes from the longitude and latitude stored in the
							// phone user's data, not from the command.
							appm.GetNearByStore(UserDmn.Instance.UserFlag,
							  UserDmn.Instance.PhoneSpecialData.Longitude, UserDmn.Instance.PhoneSpecialData.Latitude,
							  ref storeInfo);
						}
						// The content is either the Store or null, and success is posted in both
						// cases.
						content = storeInfo;
						// storeInfo may be null here; the extra info lookup below runs only for a
						// real store.
						StoreDmn.Instance.FromNearStore(storeInfo);
                        PelveNo.Instance.WriteLog(string.Format("set storeId WebGetNearByStores ,storeId={0}", storeInfo?.storeId), PelveNoTypeEnum.None);

						if (storeInfo != null)
						{
							// Queues WebGetStoreExtraInfos as a separate command from inside this
							// pool thread. It is dropped if one is already in flight, its return
							// value is ignored, and it is skipped entirely before initialisation.
							GetStoreExtraInfos(storeInfo.storeId);
						}
					}
					break;
				case OpCommandType.WebGetPhoneUserStore:
					{
						// The string is passed as the first argument of GetPhoneUserStore, the
						// same parameter that WebGetNearByStores fills with the app key.
						string storeId = (string)cmd.data;
						RALTEVEX.Domain.WebService.Store storeInfo = new Store();
						// A non-zero code or a null store falls back to the virtual store: storeid
						// 0, chainId 1, sale flag SALE.
						if (appm.GetPhoneUserStore(storeId, ref storeInfo) != 0
							|| storeInfo == null)
						{
							storeInfo = new Store();
							storeInfo.storeid = 0;
							storeInfo.chainId = 1;
							storeInfo.saleFlag = (int)SaleType.SALE;
							storeInfo.cnName = "虚拟药店";
							storeInfo.type = (int)StoreType.VIRTUAL;
							storeInfo.serviceStatus = 1;
						}

						content = storeInfo;
					}
					break;
				case OpCommandType.WebGetHistoryBusiness:
					{
						// Any failure here, including a bad cast of args, is swallowed. The
						// command then posts success with null content.
						try
						{
							object[] args = (object[])(cmd.data);
							int nMiType = (int)(args[4]);
							enumHitoryOprateType enHitoryOprateType = (enumHitoryOprateType)(args[7]);
							RALTEVEX.Domain.WebService.HistoryBusinessList pHistoryBusinessList = new RALTEVEX.Domain.WebService.HistoryBusinessList();
							// args layout: [0],[1] strings, [2],[3] paging ints, [4] mi type, [5]
							// pres type, [6] channel type, [7] history operation type. [5] and [6]
							// are read only when [4] is 1.
							if (nMiType == 1)
							{
								int nPreType = (int)args[5];
								int nBusinessChannelType = (int)args[6];
								// Channel type goes to the deduct-type query and pres type to the
								// pres-type query. Any other operation type uses the general
								// query.
								if (enHitoryOprateType == enumHitoryOprateType.扣费状态)
								{
									appm.GetPCHistoryBusinessListByDeductType((string)args[0], (string)args[1],
										(int)args[2], (int)args[3], nBusinessChannelType, ref pHistoryBusinessList);
								}
								else if (enHitoryOprateType == enumHitoryOprateType.处方状态)
								{
									appm.GetPCHistoryBusinessListByPresType((string)args[0], (string)args[1],
										(int)args[2], (int)args[3], nPreType, ref pHistoryBusinessList);
								}
								else
								{
									// The general query takes mi type from [4] between the two
									// strings and the paging ints.
									appm.GetHistoryBusinessSafe((string)args[0], (string)args[1], (int)args[4],
									   (int)args[2], (int)args[3], ref pHistoryBusinessList);
								}
							}
							else
							{
								appm.GetHistoryBusinessSafe((string)args[0], (string)args[1], (int)args[4],
									(int)args[2], (int)args[3], ref pHistoryBusinessList);
							}

							// Assigned only after the query, so an exception swallowed above
							// leaves content null.
							content = pHistoryBusinessList;
						}
						catch { }
					}
					break;
				case OpCommandType.WebGetAuditPreses:
					{
						// args: [0] and [1] strings, [2] and [3] paging ints. The return code is
						// ignored.
						object[] args = (object[])cmd.data;
						HistoryBusinessList pList = new HistoryBusinessList();
						appm.GetAuditPresesSafe((string)args[0], (string)args[1],
							(int)args[2], (int)args[3], ref pList);
						content = pList;
					}
					break;
				case OpCommandType.WebGetPcBusinessDetail:
					{
						object[] param = (object[])cmd.data;
						HistoryBusiness pBusiness = null;
						// param: [0] business id as long, [1] string.
						if (appm.GetPcBusinessDetailsSafe((long)param[0], (string)param[1],
							ref pBusiness) != 0)
						{
							throw new Exception("WebGetHistoryBusinessDetail failed");
						}
						content = pBusiness;
					}
					break;
				case OpCommandType.WebGetHistoryBusinessDetail:
					{
						long nBusinessId = (long)cmd.data;
						RALTEVEX.Domain.WebService.HistoryBusiness pBusiness = null;
						// A non-zero code throws. A zero code with a null pBusiness posts success
						// with null content.
						if (appm.GetHistoryBusinessDetail(nBusinessId, ref pBusiness) != 0)
						{
							throw new Exception("WebGetHistoryBusinessDetail failed");
						}
						content = pBusiness;
					}
					break;
				case OpCommandType.WebGetBusinessDrugs:
					{
						// cmd.data must be a boxed long. The return code is ignored, and the drug
						// list as left by the call is the content.
						long busiId = (long)cmd.data;
						List<BusinessDrug> drugs = new List<BusinessDrug>();
						appm.GetBusinessDrugs(busiId, ref drugs);
						content = drugs;
					}
					break;
				case OpCommandType.WebGetPcBusinessDrugs:
					{
						//外网用这个接口获取药品，避免出模拟数据
						long busiId = (long)cmd.data;
						List<BusinessDrug> drugs = new List<BusinessDrug>();
						// Same shape as WebGetBusinessDrugs, but uses the PC drug call. Its return
						// code is also ignored.
						appm.GetPcBusinessDrugs(busiId, ref drugs);
						content = drugs;
					}
					break;
				case OpCommandType.WebGetMeasureDetail:
					{
						long measureId = (long)cmd.data;
						RALTEVEX.Domain.WebService.MeasureDetail pDetail = new MeasureDetail();
						appm.GetMesureDetail(measureId, ref pDetail);
						content = pDetail;
					}
					break;
				case OpCommandType.WebGetMeasureDetail2:
					{
						long measureId = (long)cmd.data;
						RALTEVEX.Domain.WebService.MeasureDetail pDetail = new MeasureDetail();
						// Differs from WebGetMeasureDetail only by calling the manual
						// measure-detail lookup.
						appm.GetManualMesureDetail(measureId, ref pDetail);
						content = pDetail;
					}
					break;
				case OpCommandType.WebGetCaseDetail:
					{
						// The return code is ignored, as it is for the consult record detail
						// below.
						long caseid = (long)cmd.data;
						RALTEVEX.Domain.WebService.CaseDetail pDetail = new CaseDetail();
						appm.GetCaseDetail(caseid, ref pDetail);
						content = pDetail;
					}
					break;
				case OpCommandType.WebGetConsultRecordDetail:
					{
						long consultid = (long)cmd.data;
						RALTEVEX.Domain.WebService.HistoryBusiness pBusiness = new HistoryBusiness();
						appm.GetConsultDetail(consultid, ref pBusiness);
						content = pBusiness;
					}
					break;
				case OpCommandType.WebGetHealthRecord:
					{
						// param: [0] user id long, [1] user flag, [2] guardian flag, [3] start
						// record, [4] fetch.
						object[] param = (object[])(cmd.data);
						long userId = (long)param[0];
						string userFlag = (string)param[1];
						string guardianFlag = (string)param[2];
						int startRecord = (int)param[3];
						int fetch = (int)param[4];
						List<RALTEVEX.Domain.WebService.HealthRecord> records
							= new List<HealthRecord>();
						appm.GetUserHealthRecord(userId, userFlag, guardianFlag, startRecord, fetch, ref records);
						content = records;

					}
					break;
				case OpCommandType.WebGetUserFlags:
					{
						List<RALTEVEX.Domain.WebService.UserTag> tags = null;
						// The return code is ignored, and tags may be null.
						appm.GetUserFlags(out tags);
						content = tags;
					}
					break;
				case OpCommandType.WebGetDiagnosises:
					{
						List<RALTEVEX.Domain.WebService.Diagnosis> tags = null;
						// A non-zero code throws. Otherwise the out value, possibly null, becomes
						// the content.
						if (appm.GetDiagnosises("", out tags) != 0)
						{
							throw new Exception("获取初步诊断数据失败");
						}
						content = tags;
					}
					break;
				case OpCommandType.WebGetUserHealthAssess:
					{
						object[] param = (object[])cmd.data;
						List<JSHealthAssess> assesses = null;
						// param: [0] long id, [1] and [2] ints. WebGetDoctorRecommand uses the
						// same layout.
						if (appm.GetUserHealthAssess((long)param[0], (int)param[1], (int)param[2], out assesses) != 0)
						{
							throw new Exception("获取健康评估数据失败");
						}
						content = assesses;
					}
					break;
				case OpCommandType.WebGetDoctorRecommand:
					{
						object[] param = (object[])cmd.data;
						List<JSDoctorRecommand> recommands = null;
						if (appm.GetDoctorRecommands((long)param[0], (int)param[1], (int)param[2], out recommands) != 0)
						{
							throw new Exception("获取医生推荐数据失败");
						}
						content = recommands;
					}
					break;
				case OpCommandType.WebGetNewTrainingCount:
					{
						string PharmacistId = (string)cmd.data;

						// The only case that uses the per-object trainingService. The content is
						// whatever the count call returns, with no code check.
						content = trainingService.GetNewTrainingCount(PharmacistId);
					}
					break;
				case OpCommandType.WebGetInitDiagTips:
					{
						List<string> diags = (List<string>)cmd.data;
						List<DiagTip> tips = new List<DiagTip>();
						if (appm.GetInitDiagTips(diags, ref tips) != 0)
						{
							throw new Exception("获取诊断高危提示数据失败");
						}
						content = tips;
					}
					break;
				case OpCommandType.WebGetInitDiagDrugTips:
					{
						object[] param = (object[])cmd.data;

						List<string> drugs = (List<string>)param[0];
						List<string> diags = (List<string>)param[1];
						List<DiagDrugTip> tips = new List<DiagDrugTip>();
						// drugs then diags, in param order, passed on in the same order.
						if (appm.GetInitDiagAndDrugTips(drugs, diags, ref tips) != 0)
						{
							throw new Exception("获取诊断高危提示数据失败");
						}
						content = tips;
					}
					break;
				case OpCommandType.WebGetPresUrl:
					{
						long tempId = (long)cmd.data;
						PresUrlVo info = null;
						// A non-zero code throws. A null info on success leaves content null.
						if (appm.GetPresUrl(tempId, ref info) != 0)
						{
							throw new Exception("获取诊断高危提示数据失败");
						}
						if (info != null)
						{
							// Example: presUrl "u", code "c" and tempId 5 give
							// "u?code=c&busiId=5". The values are inserted as they are, without
							// URL encoding.
							content = $"{info.presUrl}?code={info.code}&busiId={tempId}";
						}
					}
					break;
				case OpCommandType.DBGetCategorys:
					{
						List<DrugCategoryInfo> categories = new List<DrugCategoryInfo>();
						if (dbService.GetAllDrugCategory(ref categories) != 0)
						{
							throw new Exception("获取药品分类数据失败");
						}

						// Copied to an array, so the content is a DrugCategoryInfo array rather
						// than a list.
						content = categories.ToArray();
					}
					break;
				case OpCommandType.DBGetDrugs:
					{
						// as gives null for a missing request or one of the wrong type, instead of
						// throwing, which leads to the -1 return below.
						GetDrugsRequest req = cmd.data as GetDrugsRequest;
						RALTEVEX.Domain.WebService.Store tStore = null;
						// A missing request returns the boxed int -1 as content, which is posted
						// as a success.
						if (req == null)
							return -1;

						// -1 in either id means unset. A store is built from the request only when
						// at least one id is given.
						if (req.storeId != -1 || req.chainId != -1)
						{
							tStore = new Store();
							tStore.storeId = req.storeId;
							tStore.chainId = req.chainId;
							tStore.saleFlag = req.saleFlag;
						}
						// When bVirtual is false, the current near store replaces any store built
						// from the request ids.
						if (req.bVirtual == false)
						{
							tStore = StoreDmn.Instance.ToNearStore();
						}

						// Reached when no ids were given and bVirtual is true, or when ToNearStore
						// returned null. The fallback queries chain 1, store 0, sale flag 0.
						if (tStore == null)
						{
							tStore = new Store();
							tStore.chainId = 1;
							tStore.storeId = 0;
							tStore.saleFlag = 0;
						}

						List<DrugInfo> appContent = new List<DrugInfo>();

						// With no ids in the request, the business type picks the query. Where
						// GetSellDrug is used, sale flag 0 queries by chainId and any other flag
						// by storeid.
						if (req.storeId == -1 && req.chainId == -1)
						{
							if (BusinessDmn.Instance.IsAppBusiness())
							{
								// Example: saleFlag 0 with chainId 1 queries by 1, while saleFlag
								// 2 with storeid 7 queries by 7.
								if (dbService.GetSellDrug(tStore.saleFlag,
									req.click, tStore.saleFlag == 0 ? tStore.chainId : tStore.storeid,
									req.cateId, req.searchText,
									req.page, req.countPerPage, ref appContent, req.IsGroupByNS) != 0)
								{
									throw new Exception("获取药品详细数据失败");
								}
							}
							else if (BusinessDmn.Instance.IsWxBusiness())
							{
								// Quick-pres Wx uses the PC query, which takes both store and
								// chain ids. Other Wx paths use the same query as the App
								// business.
								if (BusinessDmn.Instance.IsWxQuickPres())
								{
									if (dbService.PcGetSellDrug(tStore.saleFlag,
								   req.click, tStore.storeid, tStore.chainId,
								   req.cateId, req.searchText,
								   req.page, req.countPerPage, ref appContent, req.IsGroupByNS) != 0)
									{
										throw new Exception("获取药品详细数据失败");
									}
								}
								else
								{
									if (dbService.GetSellDrug(tStore.saleFlag,
										req.click, tStore.saleFlag == 0 ? tStore.chainId : tStore.storeid,
										req.cateId, req.searchText,
										req.page, req.countPerPage, ref appContent, req.IsGroupByNS) != 0)
									{
										throw new Exception("获取药品详细数据失败");
									}
								}
							}
							else
							{
								// Any business that is neither App nor Wx uses the PC query.
								if (dbService.PcGetSellDrug(tStore.saleFlag,
							   req.click, tStore.storeid, tStore.chainId,
							   req.cateId, req.searchText,
							   req.page, req.countPerPage, ref appContent, req.IsGroupByNS) != 0)
								{
									throw new Exception("获取药品详细数据失败");
								}
							}
						}
						else
						{
							// With explicit ids, a non-zero storeid uses the PC query and storeid
							// 0 uses the chain or store query chosen by the sale flag.
							if (tStore.storeid != 0)
							{
								if (dbService.PcGetSellDrug(tStore.saleFlag,
								   req.click, tStore.storeid, tStore.chainId,
								   req.cateId, req.searchText,
								   req.page, req.countPerPage, ref appContent, req.IsGroupByNS) != 0)
								{
									throw new Exception("获取药品详细数据失败");
								}
							}
							else
							{
								if (dbService.GetSellDrug(tStore.saleFlag,
							   req.click, tStore.saleFlag == 0 ? tStore.chainId : tStore.storeId,
							   req.cateId, req.searchText,
							   req.page, req.countPerPage, ref appContent, req.IsGroupByNS) != 0)
								{
									throw new Exception("获取药品详细数据失败");
								}
							}
						}

						// Array content, as in DBGetCategorys.
						content = appContent.ToArray();
					}
					break;
				case OpCommandType.DBGetCommonHerb:
					{
						// param: [0] default flag int, [1] page, [2] loadNear bool, [3] store or
						// null.
						object[] param = (object[])cmd.data;
						int bDefault = (int)param[0];
						int page = (int)param[1];
						bool loadNear = (bool)param[2];
						RALTEVEX.Domain.WebService.Store tStore = (RALTEVEX.Domain.WebService.Store)param[3];

						// loadNear false ignores param[3] and uses the current near store.
						if (loadNear == false)
						{
							tStore = StoreDmn.Instance.ToNearStore();
						}

						// A missing or virtual store is replaced with storeId 1 and chainId 1
						// before querying common drugs.
						if (tStore == null || tStore.type == (int)StoreType.VIRTUAL)
						{
							tStore = new Domain.WebService.Store();
							tStore.storeId = 1;
							tStore.chainId = 1;
							tStore.saleFlag = 0;
						}

						List<DrugInfo> appContent = new List<DrugInfo>();
						// Unlike DBGetDrugs, both storeid and chainId are sent, and the sale flag
						// does not choose between them.
						if (dbService.GetCommonHerb(tStore.saleFlag, tStore.storeid, tStore.chainId, bDefault, page, ref appContent) != 0)
						{
							throw new Exception("获取药品详细数据失败");
						}

						content = appContent.ToArray();
					}
					break;
				case OpCommandType.DBGetBaseDrugs:
					{
						// Only searchText, page and countPerPage are read from the request.
						GetDrugsRequest req = cmd.data as GetDrugsRequest;

						List<DrugInfo> appContent = new List<DrugInfo>();
						if (dbService.GetBaseDrug(req.searchText, req.page, req.countPerPage, ref appContent) != 0)
						{
							throw new Exception("获取基础药品数据失败");
						}

						content = appContent.ToArray();
					}
					break;
				case OpCommandType.WebGetUserRemark:
					{
						object[] param = (object[])cmd.data;

						if (!StatusInfoDmn.Instance.isInit)
						{
							throw new Exception("尚未初始化");
						}

						List<UserRemarkVo> userRemarks = null;
						// param: [0] long, [1] string. A non-zero code throws; otherwise the list,
						// possibly null, is the content.
						if (appm.GetUserRemark((long)param[0], (string)param[1], ref userRemarks) != 0)
						{
							throw new Exception("获取用户备注失败");
						}
						content = userRemarks;

					}
					break;
				case OpCommandType.DBGetMatchDrugCommonNames:
					{
						object[] param = (object[])cmd.data;
						List<string> nameList = new List<string>();

						//fix:加延时防卡顿
						System.Threading.Thread.Sleep(300);
						// param: [0] text, [1] int. The pause above delays every lookup by 300 ms
						// on its pool thread before the query runs.
						if (dbService.GetMatchedDrugCommonNames((string)param[0], (int)param[1], ref nameList) != 0)
						{
							throw new Exception("获取联想通用名失败");
						}

						content = nameList;
					}
					break;
				case OpCommandType.WebGetDrugConflicts:
					{
						if (!StatusInfoDmn.Instance.isInit)
						{
							throw new Exception("尚未初始化");
						}

						List<Drug> drugs = (List<Drug>)cmd.data;
						List<DrugConflict> synergys = null;
						int res;

						// A non-zero code throws with the text from ErrorHandler's
						// GetWebServiceErr, not this class's method of the same name.
						res = drugSynergyService.CheckSynergy(drugs, out synergys);
						if (res != 0)
							throw new Exception(string.Format("获取药品配伍禁忌失败,{0}", ErrorHandler.GetWebServiceErr(res, "")));

						content = synergys;
					}
					break;

				case OpCommandType.WebGetDrugDosage:
					{
						if (!StatusInfoDmn.Instance.isInit)
						{
							throw new Exception("尚未初始化");
						}

						object[] param = (object[])cmd.data;
						DrugDosage dosage = null;
						string res;
						// param: [0] long, [1] to [3] ints, [4] string, [5] long. Only the string
						// "success" counts as success; any other string is put into the error
						// message.
						res = aps.GetDrugDosage((long)param[0], (int)param[1], (int)param[2],
							 (int)param[3], (string)param[4], (long)param[5], ref dosage);
						if (res != "success")
							throw new Exception(string.Format("获取药品用法用量失败,{0}", res));

						content = dosage;
					}
					break;

				case OpCommandType.WebGetPcUserCaseInfo:
					{
						if (!StatusInfoDmn.Instance.isInit)
						{
							throw new Exception("尚未初始化");
						}

						string userFlag = (string)cmd.data;
						List<UserCaseVo> vos = null;
						string res;

						// ComplianceService is fetched at call time rather than held in a field.
						// Its string result is checked in the same way as the dosage lookup.
						res = ComplianceService.GetInstance().GetUserCase(userFlag, out vos);
						if (res != "success")
							throw new Exception(string.Format("获取pc用户病历信息失败,{0}", res));

						content = vos;
					}
					break;
				case OpCommandType.WebGetStoreConfigInfo:
					{
						string storeId = (string)cmd.data;
						// result starts as an empty list, so whenever IsPresAudit holds, the
						// content is a list even if the service call failed.
						var result = new List<StoreConfigRsp>();
						// Configs are fetched only for prescription-audit business. Otherwise
						// content stays null. Any exception is swallowed, and content then holds
						// the empty list.
						if (BusinessDmn.Instance.IsPresAudit())
						{
							try
							{
								// Convert.ToInt64 throws on a non-numeric storeId, and the catch
								// below then swallows it.
								int ret = appm.GetStoreConfig(Convert.ToInt64(storeId), ref result);
								if (ret == 0)
								{
									CommandLog.GetLog().WriteLog("GetStoreConfig success");
									try
									{
										// Each config is logged as key and value joined with
										// nothing between them. Errors while logging are swallowed
										// so they cannot stop the store update below.
										foreach (var config in result)
										{
											CommandLog.GetLog().WriteLog(
												"Config: " +
												config.key + config.value);
										}
									}
									catch { }
									// An empty result leaves the existing store configs and sends
									// no message.
									if (result != null && result.Count > 0)
									{
										StoreDmn.Instance.PcStoreSpecial.configs = result;
										// Subscribers registered for the "FetchedStoreConfigs"
										// token get the same list object that was just stored in
										// the domain.
										Messenger.Default.Send(result, "FetchedStoreConfigs");
										CommandLog.GetLog().WriteLog("Send FetchedStoreConfigs ");
									}
									else
									{
										CommandLog.GetLog().WriteLog(
											$"StoreDmn.Instance.ID <= 0: { StoreDmn.Instance.ID <= 0 }");
									}
								}
								else
								{
									// A non-zero code is only logged, and the command still posts
									// success with the empty list.
									BusinessLog.GetLog().WriteLog("获取药店配置信息失败:" + GetWebServiceErr(ret));
								}
							}
							catch { }
							content = result;
						}

					}
					break;
				case OpCommandType.WebUploadBusiEvaluation:
					{
						// The cast is outside the try, so a wrong data type fails without any
						// local copy being saved.
						BusiEvaluationRequest req = (BusiEvaluationRequest)cmd.data;
						try
						{
							if (!StatusInfoDmn.Instance.isInit)
							{
								throw new Exception("尚未初始化");
							}
							// busiType 0 decides offline by the request's own type. Otherwise the
							// domain's IsOfflineBusiType decides. Only the first path also saves
							// the service type.
							if (BusinessDmn.Instance.busiType == 0)
							{
								// IsOfflineBusiness takes the request's own type, while the else
								// branch below uses the domain's IsOfflineBusiType property.
								if (BusinessDmn.Instance.IsOfflineBusiness(req.type))
								{
									if (appm.PcUploadBusiEvaluation(req.busiId, req.busiType, req.rvQuality) != 0)
									{
										throw new Exception("提交业务反馈失败");
									}

									SaveBusiServiceTypeParam param = new SaveBusiServiceTypeParam();
									param.busiId = req.busiId;
									param.serviceType = req.serviceType;

									// The result of the service-type save is not checked, so its
									// failure does not fail the command.
									appm.SaveBusiServiceType(param);
								}
								else
								{
									if (appm.UploadBusiEvaluation(req.busiId, req.busiType, req.rvQuality, req.serviceType) != 0)
									{
										throw new Exception("提交业务反馈失败");
									}
								}
							}
							else
							{
								if (BusinessDmn.Instance.IsOfflineBusiType)
								{
									if (appm.PcUploadBusiEvaluation(req.busiId, req.busiType, req.rvQuality) != 0)
									{
										throw new Exception("提交业务反馈失败");
									}

								}
								else
								{
									if (appm.UploadBusiEvaluation(req.busiId, req.busiType, req.rvQuality, req.serviceType) != 0)
									{
										throw new Exception("提交业务反馈失败");
									}

								}
							}

						}
						catch (Exception e)
						{
							// A failed upload is saved as TempEval\<busiId>.json before the error
							// is rethrown. A later failure for the same busiId overwrites the
							// file.
							if (!Directory.Exists("TempEval"))
							{
								Directory.CreateDirectory("TempEval");
							}
							// The file name is the busiId, so TempEval keeps at most one pending
							// request per business. The uninitialised case is inside the try, so
							// it is saved too.
							JsonHelper.SaveObjectToFile<BusiEvaluationRequest>(@"TempEval\" + req.busiId.ToString() + ".json", req);
							throw e;
						}
					}
					break;
				case OpCommandType.WebUploadAvDebugInfo:
					{
						// Same save-and-rethrow pattern as the evaluation upload, into
						// TempAvQuality, keyed by busiId.
						AVDebugInfoRequest req = (AVDebugInfoRequest)cmd.data;
						try
						{
							if (!StatusInfoDmn.Instance.isInit)
							{
								throw new Exception("尚未初始化");
							}
							if (appm.UploadAvDebugInfo(req.busiId, req.audioRecvTotal, req.audioSendTotal,
								req.videoRecvTotal, req.videoSendTotal, req.duringTime) != 0)
							{
								throw new Exception("提交音视频调试日志失败");
							}
						}
						catch (Exception e)
						{
							if (!Directory.Exists("TempAvQuality"))
							{
								Directory.CreateDirectory("TempAvQuality");
							}
							JsonHelper.SaveObjectToFile<AVDebugInfoRequest>(@"TempAvQuality\" + req.busiId.ToString() + ".json", req);
							throw e;
						}
					}
					break;
				case OpCommandType.WebUploadBusiReply:
					{
						BusiReplyRequest req = (BusiReplyRequest)cmd.data;
						if (!StatusInfoDmn.Instance.isInit)
						{
							throw new Exception("尚未初始化");
						}
						// No local copy is kept on failure here. On success the reply text is the
						// content.
						if (appm.UploadBusiReply(req.busiId, req.reply) != 0)
						{
							throw new Exception("提交评价回复失败");
						}
						content = req.reply;//给UI层返回要修改的回复内容
					}
					break;
				case OpCommandType.WebUploadBusiAdvice:
					{
						BusiAdviceRequest req = (BusiAdviceRequest)cmd.data;


						if (!StatusInfoDmn.Instance.isInit)
						{
							throw new Exception("尚未初始化");
						}
						// busiType 1 and busiType 9 outside quick-pres use the online upload.
						// Quick-pres 9 uses the PC upload with no local copy on failure. Every
						// other type uses the PC upload and saves the advice under TempAdvice on
						// failure.
						if (req.busiType == 1)//线上业务
						{
							if (appm.UploadBusiAdvice(req.busiId, req.advice) != 0)
							{
								throw new Exception("提交业务建议失败");
							}
						}
						else if (req.busiType == 9 && BusinessDmn.Instance.IsWxQuickPres())
						{
							if (appm.UploadPcBusiAdviceSafe(req.busiId, req.advice) != 0)
							{
								throw new Exception("提交业务建议失败");
							}
						}
						else if (req.busiType == 9)
						{
							if (appm.UploadBusiAdvice(req.busiId, req.advice) != 0)
							{
								throw new Exception("提交业务建议失败");
							}
						}
						else
						{
							try
							{
								if (appm.UploadPcBusiAdviceSafe(req.busiId, req.advice) != 0)
								{
									throw new Exception("提交业务建议失败");
								}
							}
							catch (Exception e)
							{
								try
								{
									List<string> param = new List<string>();
									param.Add(req.advice);
									if (!Directory.Exists("TempAdvice\\"))
									{
										Directory.CreateDirectory("TempAdvice\\");
									}
									// The advice is wrapped in a one-item string list before
									// saving. Errors while saving are swallowed, so the upload
									// error is the one rethrown.
									JsonHelper.SaveObjectToFile<List<string>>(@"TempAdvice\" + req.busiId.ToString() + ".json", param);
								}
								catch { }
								throw e;
							}
						}

					}
					break;
				case OpCommandType.WebUploadBusiSympton:
					{
						BusiSymptonRequest req = (BusiSymptonRequest)cmd.data;

						if (!StatusInfoDmn.Instance.isInit)
						{
							throw new Exception("尚未初始化");
						}
						// An empty symptom flag only writes a log line. Nothing is uploaded and
						// the command still posts success.
						if (!String.IsNullOrEmpty(req?.symptonFlag))
						{
							if (req.busiType == 1)//线上
							{
								if (appm.UploadBusiSympton(req.busiId, req.symptonFlag, req.sympton) != 0)
								{
									throw new Exception("提交业务症状失败");
								}
							}
							else if (req.busiType == 9 && BusinessDmn.Instance.IsWxQuickPres())
							{
								if (appm.UploadPcBusiSymptonSafe(req.busiId, req.symptonFlag, req.sympton, req.remark) != 0)
								{
									throw new Exception("提交业务症状失败");
								}
							}
							else if (req.busiType == 9)
							{
								if (appm.UploadBusiSympton(req.busiId, req.symptonFlag, req.sympton) != 0)
								{
									throw new Exception("提交业务症状失败");
								}
							}
							else
							{
								try
								{
									if (appm.UploadPcBusiSymptonSafe(req.busiId, req.symptonFlag, req.sympton, req.remark) != 0)
									{
										throw new Exception("提交业务症状失败");
									}
								}
								catch (Exception e)
								{
									try
									{
										List<string> param = new List<string>();
										param.Add(req.symptonFlag);
										param.Add(req.sympton);
										param.Add(req.remark);
										if (!Directory.Exists("TempSymton\\"))
										{
											Directory.CreateDirectory("TempSymton\\");
										}
										// Saved as [flag, sympton, remark], the order in which
										// they are passed to the PC upload.
										JsonHelper.SaveObjectToFile<List<string>>(@"TempSymton\" + req.busiId.ToString() + ".json", param);
									}
									catch { }
									throw e;
								}
							}
						}
						else
						{
							BusinessLog.GetLog().WriteLog("WebUploadBusiSympton", "诊断为空");
						}


					}
					break;
				case OpCommandType.WebUploadPcUserInfo:
					{
						// BusiSymptonRequest also carries the user fields for this upload.
						BusiSymptonRequest req = (BusiSymptonRequest)cmd.data;

						if (!StatusInfoDmn.Instance.isInit)
						{
							throw new Exception("尚未初始化");
						}
						// Allowed for offline business or the four listed business types. Any
						// other type fails without calling the service.
						if (BusinessDmn.Instance.IsOfflineBusiType
							|| req.busiType == (int)BusinessType.PRESCREEN || req.busiType == (int)BusinessType.SCREEN
							|| req.busiType == (int)BusinessType.MEDICALCHECK || req.busiType == (int)BusinessType.COUNSEL)
						{
							try
							{
								// -1 for age in months or weight is sent as 0. The saved JSON copy
								// applies the same mapping, as strings.
								if (appm.UploadPcBusiUserInfoSafe(req.busiId, req.custName, req.custSex, req.custAge,
									req.custAgeMonth == -1 ? 0 : req.custAgeMonth, req.custWeight == -1 ? 0.0 : req.custWeight,
									req.phone, req.isOwner, req.busiType == (int)BusinessType.MEDICALCHECK ? 1 : 0, req.limitPass) != 0)
								{
									throw new Exception("提交PC业务用户信息失败");
								}
							}
							catch (Exception e)
							{
								try
								{
									// The list order matches the upload arguments after busiId:
									// name, sex, age, month age, weight, phone, owner flag, check
									// flag, limitPass.
									List<string> param = new List<string>();
									param.Add(req.custName);
									param.Add(req.custSex);
									param.Add(req.custAge);
									param.Add(req.custAgeMonth == -1 ? "0" : req.custAgeMonth.ToString());
									param.Add(req.custWeight == -1 ? "0.0" : req.custWeight.ToString());
									param.Add(req.phone);
									param.Add(req.isOwner.ToString());
									// The flag is 1 only for MEDICALCHECK, matching the value sent
									// to the service.
									param.Add(req.busiType == (int)BusinessType.MEDICALCHECK ? 1.ToString() : 0.ToString());
									param.Add(req.limitPass.ToString());

									if (!Directory.Exists("TempPcUserInfo\\"))
									{
										Directory.CreateDirectory("TempPcUserInfo\\");
									}
									JsonHelper.SaveObjectToFile<List<string>>(@"TempPcUserInfo\" + req.busiId.ToString() + ".json", param);
								}
								catch { }
								throw e;
							}
						}
						else
						{
							throw new Exception("该业务不能提交用户信息");
						}

					}
					break;
				case OpCommandType.WebUploadUserInfo:
					{
						BusiSymptonRequest req = (BusiSymptonRequest)cmd.data;
						if (!StatusInfoDmn.Instance.isInit)
						{
							throw new Exception("尚未初始化");
						}
						// Only OFFLINE_WX business may save user info through this path.
						if (req.busiType == (int)BusinessType.OFFLINE_WX)
						{
							try
							{
								if (appm.UploadBusiUserInfo(req.busiId, req.custName, req.custSex, req.custAge,
									req.custAgeMonth == -1 ? 0 : req.custAgeMonth, req.custWeight == -1 ? 0.0 : req.custWeight) != 0)
								{
									throw new Exception("提交微信业务用户信息失败");
								}
							}
							catch (Exception e)
							{
								try
								{
									// Only the five fields sent by the Wx upload are saved. Phone,
									// owner and limit flags are not part of this copy.
									List<string> param = new List<string>();
									param.Add(req.custName);
									param.Add(req.custSex);
									param.Add(req.custAge);
									param.Add(req.custAgeMonth == -1 ? "0" : req.custAgeMonth.ToString());
									param.Add(req.custWeight == -1 ? "0.0" : req.custWeight.ToString());

									if (!Directory.Exists("TempUserInfo\\"))
									{
										Directory.CreateDirectory("TempUserInfo\\");
									}
									JsonHelper.SaveObjectToFile<List<string>>(@"TempUserInfo\" + req.busiId.ToString() + ".json", param);
								}
								catch { }
								throw e;
							}
						}
						else
						{
							throw new Exception("该业务不能提交用户信息");
						}
					}
					break;
				case OpCommandType.WebUploadUserTagInfo:
					{
						object[] param = (object[])cmd.data;

						if (!StatusInfoDmn.Instance.isInit)
						{
							throw new Exception("尚未初始化");
						}
						// param: [0] long, [1] string. The string is echoed back as the content.
						if (appm.UpdateTagInfo((long)param[0], (string)param[1]) != 0)
						{
							throw new Exception("提交业务症状失败");
						}
						content = param[1];
					}
					break;
				case OpCommandType.WebUploadUserRemark:
					{
						object[] param = (object[])cmd.data;

						if (!StatusInfoDmn.Instance.isInit)
						{
							throw new Exception("尚未初始化");
						}
						// param: [0] string, [1] long, [2] string, [3] int. The long at [1] is
						// echoed as the content.
						if (appm.UpdateUserRemark((string)param[0], (long)param[1], (string)param[2], (int)param[3]) != 0)
						{
							throw new Exception("提交业务症状失败");
						}

						content = param[1];
					}
					break;
				case OpCommandType.WebUploadUserHealthAssess:
					{
						JSHealthAssess assess = (JSHealthAssess)cmd.data;
						// No content on success, so callers only see the success flag. The same
						// holds for the recommendation and task uploads.
						if (appm.UploadUserHealthAssess(assess) != 0)
						{
							throw new Exception("提交健康评估失败");
						}
					}
					break;
				case OpCommandType.WebUploadDoctorRecommand:
					{
						JSDoctorRecommand recommand = (JSDoctorRecommand)cmd.data;
						if (appm.UploadDoctorRecommand(recommand) != 0)
						{
							throw new Exception("提交医生推荐失败");
						}
					}
					break;
				case OpCommandType.WebUploadHealthPlan:
					{
						JSHealthPlan plan = (JSHealthPlan)cmd.data;
						long planId = -1;
						// The new plan id from the out parameter becomes the content.
						if (appm.UploadHealthPlan(plan, out planId) != 0)
						{
							throw new Exception("提交健康计划失败");
						}
						content = planId;
					}
					break;
				case OpCommandType.WebUploadTaskInfo:
					{
						JSTaskInfo task = (JSTaskInfo)cmd.data;
						if (appm.UploadTaskInfo(task) != 0)
						{
							throw new Exception("提交任务失败");
						}
					}
					break;
				case OpCommandType.WebUploadPcLogInfo:
					{
						if (!StatusInfoDmn.Instance.isInit)
						{
							throw new Exception("尚未初始化");
						}

						PcBusiLogParam param = (PcBusiLogParam)cmd.data;
						// Checked before the upload, so a bad id is neither sent nor saved to
						// TempPcLog.
						if (param.busiId <= 0)
						{
							throw new Exception("业务id异常");
						}


						try
						{
							// A non-zero code becomes an exception, so the catch below saves the
							// request under TempPcLog before rethrowing.
							int nres = appm.SavePcBusiLog(param);
							if (nres != 0)
							{
								throw new Exception(GetWebServiceErr(nres));
							}
						}
						catch (Exception e)
						{
							if (!Directory.Exists("TempPcLog"))
							{
								Directory.CreateDirectory("TempPcLog");
							}
							JsonHelper.SaveObjectToFile<PcBusiLogParam>(@"TempPcLog\" + param.busiId.ToString() + ".json", param);
							throw e;
						}
					}
					break;
				case OpCommandType.WebUpdateWxCoupon:
					{
						if (!StatusInfoDmn.Instance.isInit)
						{
							throw new Exception("尚未初始化");
						}

						WxCouponParam param = (WxCouponParam)cmd.data;

						// -1 is the unset value for the business and coupon ids, while the user id
						// must be positive. Failing any check means no call is made.
						if (param.userId <= 0)
						{
							throw new Exception("用户id异常");
						}
						if (param.busiId == -1)
						{
							throw new Exception("业务id异常");
						}
						if (param.couponId == -1)
						{
							throw new Exception("优惠券id异常");
						}
						if (string.IsNullOrEmpty(param.couponCode))
						{
							throw new Exception("优惠券code异常");
						}

						// The failure text comes from GetWebServiceErr, so codes -45 and -46 carry
						// their coupon-specific messages.
						int nres = appm.UpdateWxCoupon(param);

						if (nres != 0)
						{
							throw new Exception(GetWebServiceErr(nres));
						}
					}
					break;
				case OpCommandType.WebSaveAppeal:
					{
						if (!StatusInfoDmn.Instance.isInit)
						{
							throw new Exception("尚未初始化");
						}

						object[] param = (object[])cmd.data;
						// param: [0] long, [1] to [3] strings. [1] is echoed as the content.
						int nres = appm.SavePresAppeal((long)param[0], (string)param[1], (string)param[2], (string)param[3]);

						if (nres != 0)
						{
							throw new Exception(GetWebServiceErr(nres));
						}

						content = param[1];
					}
					break;
			    case OpCommandType.INTGetUnreadMessages:
			        {
			            // param: [0] pharmacist id, [1] last tag id, [2] first, [3] fetch. The
			            // call takes fetch before lastTagId and first.
			            object[] param = (object[])cmd.data;

			            string PharmacistId = (string)param[0];
			            int lastTagId = (int)param[1];
			            int first = (int)param[2];
			            int fetch = (int)param[3];
			            INTSessionList sessions = new INTSessionList();
			            if (intService.GetUnreadMessages(PharmacistId, fetch, lastTagId, first, ref sessions) != 0)
			            {
			                throw new Exception("获取未读信息失败");
			            }

			            content = sessions;
			        }
			        break;
			    case OpCommandType.INTGetEndedMessages:
			        {
			            // Same layout and argument order as the unread-message case, using the
			            // ended-message call.
			            object[] param = (object[])cmd.data;

			            string PharmacistId = (string)param[0];
			            int lastTagId = (int)param[1];
			            int first = (int)param[2];
			            int fetch = (int)param[3];
			            INTSessionList sessions = new INTSessionList();
			            if (intService.GetEndMessages(PharmacistId, fetch, lastTagId, first, ref sessions) != 0)
			            {
			                throw new Exception("获取结束信息失败");
			            }

			            content = sessions;
			        }
			        break;

			    case OpCommandType.INTGetQuestion:
			        {
			            object[] param = (object[])cmd.data;

			            string PharmacistId = (string)param[0];
			            long busiId = (long)param[1];
			            INTQuestion question = new INTQuestion();
			            if (intService.GetConsultQuestion(PharmacistId, busiId, ref question) != 0)
			            {
			                throw new Exception("获取消息详情失败");
			            }

			            content = question;
			        }
			        break;
			    case OpCommandType.INTGetHistoryMsgs:
			        {
			            // param: [0] pharmacist id, [1] message id as long, [2] user flag, [3]
			            // count.
			            object[] param = (object[])cmd.data;

			            string PharmacistId = (string)param[0];
			            long messageId = (long)param[1];
			            string userFlag = (string)param[2];
			            int nCount = (int)param[3];

			            List<INTMessage> messages = new List<INTMessage>();
			            if (intService.GetConsultHistorys(PharmacistId, messageId, userFlag, nCount, ref messages) != 0)
			            {
			                throw new Exception("获取历史消息失败");
			            }

			            content = messages;
			        }
			        break;


				case OpCommandType.INTSendMessage:
					{
						// param: [0] busiId long, [1] nType, [2] text, [3] payload whose shape
						// depends on nType, [4] to [6] strings, [7] lasttime int, [8] Store or
						// null, [9] sending channel.
						object[] param = (object[])cmd.data;

						//经过这个预处理, pParam3,4,5都为 ""；pParam2有新的值
						long nBusiId = (long)param[0];
						int nType = (int)param[1];
						string pParam1 = (string)param[2];
						object oParam2 = param[3];
						string strParam2 = "";
						string pParam3 = (string)param[4];
						string pParam4 = (string)param[5];
						string pParam5 = (string)param[6];
						int lasttime = (int)param[7];
						Store store = (Store)param[8];
						// Any messageType other than 0 or 1 sends nothing; nres stays -1 and the
						// command fails.
						int messageType = (int)param[9];    // 0-呼吸 ，1-讯飞
						// nType decides how the payload becomes strParam2: 1 plain text, 2 and 7 a
						// local file path uploaded to the file server, 3 a drug list turned into
						// JSON. Any other value leaves strParam2 empty.
						switch (nType)
						{
							case 1:
								{
									strParam2 = (string)oParam2;
								}
								break;
							case 2:
								{
									// The server settings are read from NetConfig.xml on every
									// send, and a non-numeric port value throws.
									string FdfsConfigfile = ConfigHelper.GetXmlConfig("NetConfig.xml", "FileServerAddr");
									int nTrackerPort = Convert.ToInt32(ConfigHelper.GetXmlConfig("NetConfig.xml", "FileServerPort"));
									int nDownloadPort = Convert.ToInt32(ConfigHelper.GetXmlConfig("NetConfig.xml", "DownloadPort"));

									string pFile = (string)oParam2;
									// 128 bytes of unmanaged memory receive the server-side file
									// name, which is read back as an ANSI string.
									IntPtr fileName = Marshal.AllocHGlobal(128);
									int ret = BusinessModule.FdfsSdk.fdfs_upload_file(FdfsConfigfile, nTrackerPort, pFile, fileName, false);
									if (ret == 0)
									{
										strParam2 = Marshal.PtrToStringAnsi(fileName);
									}
									else
										throw new Exception("发送图片失败，上传文件服务器失败");
								}
								break;
							case 3:
								{

									// Each DrugInfo is mapped field by field into the shorter form
									// that the message carries.
									List<DrugInfo> drugs = (List<DrugInfo>)oParam2;

									List<JSSimpleDrugInfo> simpInfos = new List<JSSimpleDrugInfo>();
									foreach (DrugInfo drug in drugs)
									{
										JSSimpleDrugInfo info = new JSSimpleDrugInfo();
										info.id = drug.drugid;
										info.cnName = drug.commonName;
										// An otc value of 2 is sent as 0; other values pass
										// through unchanged.
										info.otc = drug.otc == 2 ? 0 : drug.otc;
										info.chainOnsellDrugId = drug.chainsellid;
										info.storeOnsellDrugId = drug.storesellid;
										info.spec = drug.spec;
										info.apprNumber = drug.apprcode;
										info.drugAmt = drug.price;
										info.drugCompay = drug.companyName;
										info.drugNum = drug.value;
										info.drugUnit = drug.unit;
										info.drugType = drug.drugType;
										info.drugPic = drug.picpath;
										// Without a store, each drug is tagged chain 1, and the
										// message carries store 1, a virtual store name, store
										// type 0 and pay type 3.
										info.chainId = store == null ? 1 : store.chainId;
										info.dosage = drug.dosage;
										info.isHighSale = drug.isAdvance;
										info.isRcmd = drug.rcmd;
										info.controllpinType = drug.controllpinType;
										simpInfos.Add(info);
									}
									// The serializer writes the JSON into strParam2; a false
									// return fails the send.
									if (!JsonHelper.SaveObjectToString<JSSimpleRecommendDrug>(
											new JSSimpleRecommendDrug()
											{
												storeId = store == null ? 1 : store.storeId,
												storeName = store == null ? "虚拟药店" : store.cnName,
												storeType = store == null ? 0 : store.storeType,
												payType = store == null ? 3 : store.payType,
												drugInfos = simpInfos
											}, ref strParam2))
									{
										throw new Exception("发送图文消息失败,json转换失败");
									}

								}
								break;
							case 7:
								{
									// Same upload as case 2, except that the local file is deleted
									// afterwards.
									string pFile = (string)oParam2;
									IntPtr fileName = Marshal.AllocHGlobal(128);

									string FdfsConfigfile = ConfigHelper.GetXmlConfig("NetConfig.xml", "FileServerAddr");
									int nTrackerPort = Convert.ToInt32(ConfigHelper.GetXmlConfig("NetConfig.xml", "FileServerPort"));

									int ret = BusinessModule.FdfsSdk.fdfs_upload_file(FdfsConfigfile, nTrackerPort, pFile, fileName, false);
									if (ret != 0)
									{
										throw new Exception("上传到文件服务器失败");
									}
									strParam2 = Marshal.PtrToStringAnsi(fileName);
									// The local file is deleted only after a successful upload, so
									// a failure leaves it in place.
									File.Delete(pFile);

								}
								break;
						}

						int nres = -1;
						if (messageType == 0)
						{
							// Channel 0 passes all string parameters and lasttime. Channel 1
							// passes only the text and the converted payload.
							nres = intService.SendINTMessage(nBusiId, nType,
								pParam1, strParam2, pParam3, pParam4, pParam5, lasttime);
						}
						else if (messageType == 1)
						{
							nres = zenvobexService.SendMessage(nBusiId, nType,
								pParam1, strParam2);
						}

						// A return of -42 is not treated as an error. Content is set to -42 for
						// the interface, and the sent-message callback is still posted.
						if (nres == -42) //业务已结束
						{
							content = nres;
						}
						else if (nres != 0)
						{
							throw new Exception("发送图文消息失败");
						}

						// A PushMessage with the send time, busiId and type is posted through
						// CommandPoster after a successful send and after a -42 reply.
						PushMessage item = new PushMessage();
						// Local time formatted as yyyy-MM-dd HH:mm:ss text.
						item.sendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
						item.busiId = nBusiId;
						item.type = nType;

						CommandPoster.Instance.PostCommand(CbCommandType.PushMessage, item);
					}
					break;
				case OpCommandType.INTDeleteDocMessage:
					{
						object[] param = (object[])cmd.data;

						// param: [0] message id, [1] busiId, both longs, then [2] to [5] strings.
						long nId = (long)param[0];
						long nBusiId = (long)param[1];
						string pParam1 = (string)param[2];
						string pParam3 = (string)param[3];
						string pParam4 = (string)param[4];
						string pParam5 = (string)param[5];


						int nres = intService.DeleteINTMessage(nId, nBusiId, pParam1, pParam3, pParam4, pParam5);
						if (nres != 0)
						{
							throw new Exception(GetWebServiceErr(nres));
						}
						PushMessage item = new PushMessage();
						item.sendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
						item.busiId = nBusiId;
						item.id = nId;
						// The push carries the REVOKE type and the id of the deleted message.
						item.type = (int)MessageType.REVOKE;

						CommandPoster.Instance.PostCommand(CbCommandType.PushMessage, item);
					}
					break;
				case OpCommandType.INTEndConsult:
					{
						object[] param = (object[])cmd.data;

						// param: [0] busiId, [1] to [4] strings, [5] lastTimeType. Only busiId and
						// [1] reach the Zenvobex call.
						long nBusiId = (long)param[0];
						string resgin = (string)param[1];
						string type = (string)param[2];
						string pharmacistid = (string)param[3];
						string qid = (string)param[4];
						int lastTimeType = (int)param[5];
						int nres = -1;
						// lastTimeType 0 ends the consult through the INT service and 1 ends it
						// through the Zenvobex service. Any other value calls nothing and still
						// reports success with the busiId.
						if (lastTimeType == 0)
						{
							nres = intService.EndINTConsult(nBusiId, resgin, type, pharmacistid, qid);
							if (nres != 0)
							{
								throw new Exception("结束图文咨询失败");
							}
						}
						else if (lastTimeType == 1)
						{
							nres = zenvobexService.EndCousult(nBusiId, resgin);
							if (nres != 0)
							{
								throw new Exception("结束图文咨询失败");
							}
						}

						content = nBusiId;
					}
					break;
				case OpCommandType.INTReplyEvaluation:
					{
						object[] param = (object[])cmd.data;

						long busiId = (long)param[0];
						string resgin = (string)param[1];
						string evalid = (string)param[2];
						string replyStr = (string)param[3];
						string pharmacistid = (string)param[4];
						string qid = (string)param[5];

						if (intService.ReplyEvaluation(busiId, resgin, evalid, replyStr,
							pharmacistid, qid) != 0)
						{
							throw new Exception("图文咨询回复评价失败");
						}

						PushMessage item = new PushMessage();
						item.sendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
						item.busiId = busiId;
						// Posted with the reply type, and only after the reply call succeeded.
						item.type = (int)MessageType.reply;

						CommandPoster.Instance.PostCommand(CbCommandType.PushMessage, item);
					}
					break;
				case OpCommandType.ReturnVisit:
					{
						ReVisitParam param = (ReVisitParam)cmd.data;

						int rev = -1;
						if (intService.ReVisit(param, ref rev) != 0)
						{
							throw new Exception("回访调用失败");
						}

						// rev starts at -1 and holds the service's value on success.
						content = rev;
					}
					break;
				case OpCommandType.HasReturnVisit:
					{
						object[] param = (object[])cmd.data;

						long busiId = (long)param[0];
						int reType = (int)param[1];

						object rev = null;
						if (intService.HasReVisit(busiId, reType, ref rev) != 0)
						{
							throw new Exception("含有回访接口调用失败");
						}

						content = rev;
					}
					break;
				case OpCommandType.GetReVisitId:
					{
						object[] param = (object[])cmd.data;

						string phone = (string)param[0];
						long busiId = (long)param[1];
						int reType = (int)param[2];

						// content is filled directly by ref, so on success it is whatever the
						// service wrote there.
						if (intService.GetReVisitId(phone, busiId, reType, ref content) != 0)
						{
							throw new Exception("获取回访ID接口调用失败");
						}
					}
					break;
				case OpCommandType.HasRVFromSignUserId:
					{
						object[] param = (object[])cmd.data;
						string mobilephone = (string)param[0];
						long custId = (long)param[1];
						object list = null;
						if (intService.HasRVFromSignUSer(mobilephone, custId, ref list) != 0)
						{
							throw new Exception("签约用户是否有回访接口调用失败");
						}
						content = list;
					}
					break;
				case OpCommandType.WebGetDruggistInfo:
					{
						int err = appm.DoctorCollectInfo(out CollectInfoVo collectInfoVo);
						// Retried only when the call failed and returned nothing. This gives up to
						// three calls in all, with a 100 ms pause after each retry. The final
						// object, possibly null, is posted as success.
						if (err != 0 && collectInfoVo == null)
						{
							int index = 1;
							while (index < 3 && collectInfoVo == null)
							{
								PelveNo.Instance.WriteLog(
									$"获取医生统计信息失败,{ErrorHandler.GetWebServiceErr(err, "")},重试第{index}次");
								err = appm.DoctorCollectInfo(out collectInfoVo);
								index++;
								System.Threading.Thread.Sleep(100);
							}

						}
						content = collectInfoVo;
					}
					break;
				case OpCommandType.INTSaveDiagnose:
					{
						object[] param = (object[])cmd.data;
						// param: [0] long, [1] and [2] strings. There is no content on success.
						if (intService.UploadDiagnose((long)param[0], (string)param[1], (string)param[2]) != 0)
						{
							throw new Exception("上传诊断信息失败");
						}
					}
					break;
				case OpCommandType.INTGetNearHos:
					{
						object[] param = (object[])cmd.data;
						// The param order is latitude then longitude, the same order the call
						// takes.
						double latitude = (double)param[0];
						double longitude = (double)param[1];
						List<INTNearHos> hList = new List<INTNearHos>();
						if (appm.GetNearHos(latitude, longitude, ref hList) != 0)
						{
							throw new Exception("获取附近医院失败");
						}
						content = hList;
					}
					break;
				case OpCommandType.AddRVPlan:
					{
						AddRVPlanReq rq = (AddRVPlanReq)cmd.data;
						// A failed add is not thrown. Content becomes "0" for plan type 0 and "-1"
						// otherwise, and the request itself on success. The handler must tell
						// these apart by type.
						if (intService.AddRVPlan(rq) != 0)
						{
							if (rq.type == 0)
								content = "0";
							else
								content = "-1";
						}
						else
							content = rq;
					}
					break;
				case OpCommandType.GetRVPlan:
					{
						getRVPlanReq ret = (getRVPlanReq)cmd.data;
						getRVPlanRspList getlist = null;
						if (intService.GetRVPlan(ret, ref getlist) != 0)
						{
							throw new Exception("获取回访计划失败");
						}
						content = getlist;
					}
					break;
				case OpCommandType.GetUserRevise:
					{
						List<UserRvResult> userReVisits = null;
						object[] param = (object[])cmd.data;
						// param: [0] pharmacist id, [1] area as long.
						string PharmacistId = (string)param[0];
						long area = (long)param[1];
						if (intService.GetUserRevise(PharmacistId, area, ref userReVisits) != 0)
						{
							throw new Exception("获取关注用户回访失败");
						}
						content = userReVisits;
					}
					break;
				case OpCommandType.GetConsultRcmdDrugs:
					{
						List<RcmdDrugsList> cList = null;
						long busiId = (long)cmd.data;
						if (intService.GetConsultDrugs(busiId, ref cList) != 0)
						{
							throw new Exception("获取图文推药信息失败");
						}
						content = cList;
					}
					break;
				case OpCommandType.WebGetUserDocVisitInfos:
					{
						DoctorVisitList visits = null;
						object[] param = (object[])cmd.data;
						// param: [0] page size long, [1] store id long, [2] user flag, [3] page,
						// [4] list selector.
						long pageElements = (long)param[0];
						long storeId = (long)param[1];
						string userFlag = (string)param[2];
						int page = (int)param[3];
						int allListNum = (int)param[4];

						//未分页数，0待分配、1已分配、2已上门、3最近一周
						if (appm.GetUserDoctorVisitInfos(pageElements, storeId, userFlag,
							page, allListNum, ref visits) != 0)
						{
							throw new Exception("获取上门服务信息失败");
						}
						content = visits;
					}
					break;
				case OpCommandType.WebGetContracts:
					{
						List<ContractVo> list = null;
						if (appm.GetContracts(ref list) != 0)
						{
							throw new Exception("获取合约列表失败");
						}
						content = list;
					}
					break;
				case OpCommandType.WebGetArticleTypes:
					{
						List<ArticleTypeVo> types = null;
						if (appm.GetArticleTypes(ref types) != 0)
						{
							throw new Exception("获取文章类型失败");
						}
						content = types;
					}
					break;
				case OpCommandType.WebGetArticles:
					{
						List<ArticleVo> articles = null;
						object[] param = (object[])cmd.data;
						// param: [0] type id long, [1] search text, [2] page, [3] page size.
						long typeId = (long)param[0];
						string searchText = (string)param[1];
						int page = (int)param[2];
						int pageNum = (int)param[3];
						if (appm.GetArticles(typeId, searchText, page, pageNum, ref articles) != 0)
						{
							throw new Exception("获取文章列表失败");
						}
						content = articles;
					}
					break;
				case OpCommandType.WebGetKeywordDrugs:
					{
						object[] param = (object[])cmd.data;
						// param: [0] keyword, [1] list of drug names.
						string keyWord = (string)param[0];
						List<string> drugNames = (List<string>)param[1];
						List<KeywordDrug> keywordDrugs = new List<KeywordDrug>();
						if (appm.GetKeyWordDrugs(keyWord, drugNames, ref keywordDrugs) != 0)
						{
							throw new Exception("获取关键字药品失败");
						}
						content = keywordDrugs;
					}
					break;
				case OpCommandType.WebGetFirstKeywordDrugs:
					{
						object[] param = (object[])cmd.data;
						// storeId is a string here, unlike the long store ids of most other cases.
						string storeId = (string)param[0];
						List<string> drugNames = (List<string>)param[1];
						DBDrugInfo drug = null;
						if (appm.GetFirstKeyWordDrugs(storeId, drugNames, ref drug) != 0)
						{
							throw new Exception("获取关键字药品失败");
						}
						content = drug;
					}
					break;
				case OpCommandType.WebGetCoDrugs:
					{
						object[] param = (object[])cmd.data;
						// param: [0] drug id and [1] business id, both longs.
						long drugid = (long)param[0];
						long bussId = (long)param[1];
						List<DBDrugInfo> drugs = new List<DBDrugInfo>();
						if (appm.GetCooperateDrugs(drugid, bussId, ref drugs) != 0)
						{
							throw new Exception("获取关键字药品失败");
						}
						content = drugs;
					}
					break;
				case OpCommandType.WebGetPresTemplates:
					{
						long relationId = (long)cmd.data;
						List<PresTemplateVo> templates = new List<PresTemplateVo>();
						if (appm.GetPresTemplates(relationId, ref templates) != 0)
						{
							throw new Exception("获取处方模板失败");
						}
						content = templates;
					}
					break;
				case OpCommandType.WebGetSchedules:
					{
						List<Schedule> schedules = new List<Schedule>();
						// data is an object[] whose first item is the phone number. No other item
						// is read.
						string phoneNum = (string)(((object[])cmd.data)[0]);

						if (appm.GetScheduleList(phoneNum, ref schedules) != 0)
						{
							throw new Exception("获取排班列表失败");
						}
						content = schedules;
					}
					break;
				case OpCommandType.WebGetDrugInfoForThird:
					{
						object[] param = (object[])cmd.data;
						// param: [0] store id and [1] chain id as longs, [2] sale flag int, [3]
						// list of drug ids.
						long storeId = (long)param[0];
						long chainId = (long)param[1];
						int nSaleFlag = (int)param[2];
						List<long> drugIds = (List<long>)param[3];
						System.Diagnostics.Trace.WriteLine("WebGetDrugInfoForThird step1");
						List<DBDrugInfo> drugInfos = new List<DBDrugInfo>();
						if (appm.QueryDrugInfoForThird(storeId, chainId, nSaleFlag, drugIds, ref drugInfos) != 0)
						{
							throw new Exception("获取关键字药品失败");
						}
						System.Diagnostics.Trace.WriteLine("WebGetDrugInfoForThird step2");
						content = drugInfos;
					}
					break;
				case OpCommandType.WebGetDrugStockForThird:
					{
						// param: [0] store id, [1] WxDrug list, [2] approval numbers, [3]
						// authorization text, [4] pres id.
						object[] param = (object[])cmd.data;
						long drugstore = (long)param[0];
						List<WxDrug> drugs = (List<WxDrug>)param[1];
						List<WxDrug> results = new List<WxDrug>();
						List<string> approvalNumbers = (List<string>)param[2];
						string authorization = (string)param[3];
						long presId = (long)param[4];

						// The stock query runs only with approval numbers or a positive presId;
						// otherwise an empty list is returned. Only the result "C00010000" counts
						// as success.
						if ((approvalNumbers != null && approvalNumbers.Count > 0) || presId > 0)
						{
							string ret = thirdPartyService.GetDrugStock(presId, approvalNumbers, drugs, drugstore, authorization, ref results);
							if (ret != "C00010000")
							{
								throw new Exception($"查询第三方库存失败，错误码：{ret}");
							}
						}

						content = results;
					}
					break;
				case OpCommandType.WebGetDoctorLoginType:
					{
						object[] param = (object[])cmd.data;
						// as string gives null for a non-string item, which the empty check below
						// treats like an empty id.
						string hisId = param[0] as string;
						int type = -1;

						// An empty hisId skips the call and returns type -1.
						if (!string.IsNullOrEmpty(hisId))
						{
							int nres = appm.GetDoctorLoginType(hisId, ref type);
							if (nres != 0)
							{
								throw new Exception($"查询医生登录方式失败，错误码：{GetWebServiceErr(nres)}");
							}
						}

						content = type;
					}
					break;
				case OpCommandType.WebAddSchedule:
					{
						object[] param = (object[])cmd.data;
						string phoneNum = (string)param[0];
						List<Schedule> schedules = (List<Schedule>)param[1];

						if (appm.AddOrUpdateSchedule(phoneNum, schedules) != 0)
						{
							throw new Exception("添加或修改排班列表失败");
						}
					}
					break;
				case OpCommandType.WebUpdatePassword:
					{
						object[] param = (object[])cmd.data;
						// The param order is old password, new password, pharmacist id, while the
						// call takes the pharmacist id first.
						string oldPassword = (string)param[0];
						string newPassword = (string)param[1];
						string PharmacistId = (string)param[2];

						int result = appm.UpdatePassword(PharmacistId, oldPassword, newPassword);
						if (result != 0)
						{
							throw new Exception($"修改密码失败,{GetWebServiceErr(result)}");
						}
					}
					break;
				case OpCommandType.WebApplyForSign:
					{
						List<long> customerIds = (List<long>)cmd.data;

						// The code is turned into readable text by GetWebServiceErr before it is
						// thrown. The black-list save below does the same.
						int nres = appm.ApplyForSign(customerIds);
						if (nres != 0)
						{
							throw new Exception($"签名失败,{GetWebServiceErr(nres)}");
						}
					}
					break;
				case OpCommandType.WebSaveBlackList:
					{
						string remark = (string)cmd.data;
						int nres = appm.SaveBlackList(remark);
						if (nres != 0)
						{
							throw new Exception($"添加黑名单失败,{GetWebServiceErr(nres)}");
						}
					}
					break;
				case OpCommandType.WebGetAppointments:
					{
						ApptOrderList list = new ApptOrderList();
						object[] param = (object[])cmd.data;
						string PharmacistId = (string)param[0];
						string date = (string)param[1];
						// The offset comes from param[4] and the fetch count from param[2]. This
						// is not the order the call takes them in.
						int nOffset = (int)param[4];
						int nFetch = (int)param[2];
						int banId = (int)param[3];
						if (appm.GetAppointmentList(PharmacistId, date, nOffset, nFetch, banId, ref list) != 0)
						{
							throw new Exception("获取预约列表失败");
						}
						content = list;
					}
					break;
				case OpCommandType.WebGetRealConsults:
					{
						ApptOrderList list = new ApptOrderList();
						object[] param = (object[])cmd.data;
						// param: [0] store id, [1] pharmacist id, [2] date, [3] offset, [4] fetch.
						string storeId = (string)param[0];
						string PharmacistId = (string)param[1];
						string date = (string)param[2];
						int offset = (int)param[3];
						int fetch = (int)param[4];
						if (appm.GetRealConsultList(storeId, PharmacistId, date, offset, fetch, ref list) != 0)
						{
							throw new Exception("获取排班列表失败");
						}
						content = list;
					}
					break;
				case OpCommandType.WebGetPharFingers:
					{
						List<FingerVO> fList = new List<FingerVO>();
						string date = (string)cmd.data;
						if (appm.GetPharFingers(date, ref fList) != 0)
						{
							throw new Exception("获取排班列表失败");
						}
						content = fList;
					}
					break;
				case OpCommandType.WebGetDrugPartners:
					{
						DrugPartnerList dpList = new DrugPartnerList();
						object[] param = (object[])cmd.data;
						string PharmacistId = (string)param[0];
						int offset = (int)param[1];
						int fetch = (int)param[2];
						if (appm.GetDrugPartners(PharmacistId, offset, fetch, ref dpList) != 0)
						{
							throw new Exception("获取用药搭档列表失败");
						}
						content = dpList;
					}
					break;
				case OpCommandType.WebGetUnAnalyzedReports:
					{
						DYReportList dyList = new DYReportList();
						object[] param = (object[])cmd.data;
						string storeId = (string)param[0];
						int start = (int)param[1];
						int fetch = (int)param[2];
						if (appm.GetUnAnalyzedReports(storeId, start, fetch, ref dyList) != 0)
						{
							throw new Exception("获取未出报告列表失败");
						}
						content = dyList;
					}
					break;
				case OpCommandType.WebGetSignBusinesses:
					{
						HistoryBusinessList pList = new HistoryBusinessList();
						object[] param = (object[])cmd.data;
						string PharmacistId = (string)param[0];
						int start = (int)param[1];
						int fetch = (int)param[2];
						int ret = appm.GetBusiSignList(PharmacistId, start, fetch, ref pList);
						if (ret != 0)
						{
							throw new Exception($"获取签名业务列表失败：{GetWebServiceErr(ret)}");
						}
						content = pList;
					}
					break;
				case OpCommandType.WebGetStoreExtraInfos:
					{
						AgeCondition condition = new AgeCondition();
						// Queued by GetStoreExtraInfos, which WebGetNearByStores calls once a
						// store is found.
						long storeId = (long)cmd.data;
						// The age limits and the region tips are fetched independently. A failure
						// in one does not stop the other, and neither failure reaches the sender.
						try
						{
							int ret = appm.GetAgeCondition(storeId, ref condition);
							if (ret == 0)
							{

								// The limits are applied only while a store id of 0 or more is
								// set.
								if (StoreDmn.Instance.ID >= 0 && condition != null)
								{

									StoreDmn.Instance.NearStoreSpecial.ageMax = condition.ageMax;
									StoreDmn.Instance.NearStoreSpecial.ageMin = condition.ageMin;
									StoreDmn.Instance.NearStoreSpecial.overAgePushDrug = condition.canPushDrug;
								}
							}
							else
							{
								BusinessLog.GetLog().WriteLog("获取药店处方年龄限制数据列表失败:" + GetWebServiceErr(ret));
							}
						}
						catch { }

						try
						{
							string regionTips = "";
							// The reply may hold a drug section between DRUG_FHT tags, which
							// ParseRegionTips separates from the text.
							int res = appm.GetRegionTips(storeId, ref regionTips);
							if (res == 0)
							{
								PelveNo.Instance.WriteLog($"GetRegionTips success regionTips:{regionTips}");
								if (StoreDmn.Instance.ID >= 0 && !string.IsNullOrEmpty(regionTips))
								{
									string realTips = "";
									List<string> drugs = new List<string>();
									ParseRegionTips(regionTips, ref realTips, ref drugs);
									StoreDmn.Instance.NearStoreSpecial.regionTips = realTips;

									if (drugs != null && drugs.Count > 0)
									{
										// The drug names go to subscribers of "OnRegionBanDrugs"
										// only when at least one was parsed.
										Messenger.Default.Send(drugs, "OnRegionBanDrugs");
									}

									// A blank tip text is not shown, but the send is logged either
									// way.
									if (!string.IsNullOrWhiteSpace(realTips))
									{
										Messenger.Default.Send(realTips, "ShowRegionTips");
									}
									PelveNo.Instance.WriteLog($"Send ShowRegionTips regionTips:{realTips}");
								}
							}
							else
							{
								BusinessLog.GetLog().WriteLog("获取行政区域提示信息失败:" + GetWebServiceErr(res));
							}

						}
						catch { }

					}
					break;
				case OpCommandType.WebGetDoctorIncomeInfo:
					{
						object[] param = (object[])cmd.data;
						string pharmacistId = (string)param[0];
						string time = (string)param[1];

						IncomeSumaryInfo pIncomeInfo = new IncomeSumaryInfo();
						int ret = appm.GetCurrentMonthExpectedIncome(pharmacistId, time, ref pIncomeInfo);
						if (ret != 0)
						{
							throw new Exception(string.Format("获取医生收入信息失败:{0}", GetWebServiceErr(ret)));
						}

						content = pIncomeInfo;

					}
					break;
				case OpCommandType.WebGetDoctorCurrentMonthPresCount:
					{
						object[] param = (object[])cmd.data;

						CurrentMonthPresInfo pPresInfo = new CurrentMonthPresInfo();
						int ret = appm.GetCurrentMonthPresCount(ref pPresInfo);
						if (ret != 0)
						{
							throw new Exception(string.Format("获取医生当月处方数量信息失败:{0}", GetWebServiceErr(ret)));
						}
						content = pPresInfo;
					}
					break;
				case OpCommandType.WebUploadDocVisitInfo:
					{
						object[] param = (object[])cmd.data;
						// param: [0] store id long, [1] DoctorVisit.
						long storeId = (long)param[0];
						DoctorVisit info = (DoctorVisit)param[1];

						if (appm.AddDoctorVisitInfo(storeId, info) != 0)
						{
							throw new Exception($"添加上门服务信息失败");
						}
					}
					break;
				case OpCommandType.WebModifyDocVisitInfo:
					{
						object[] param = (object[])cmd.data;
						long storeId = (long)param[0];
						long visitId = (long)param[1];
						DoctorVisit info = (DoctorVisit)param[2];

						// The call takes the visit id before the store id, the reverse of the
						// param order.
						if (appm.EditDoctorVisitInfo(visitId, storeId, info) != 0)
						{
							throw new Exception($"添加上门服务信息失败");
						}
					}
					break;
				case OpCommandType.WebUploadDocVisitAdvice:
					{
						object[] param = (object[])cmd.data;
						long visitId = (long)param[0];
						string advice = (string)param[1];

						if (appm.AddDoctorVisitAdvice(visitId, advice) != 0)
						{
							throw new Exception($"添加上门服务信息失败");
						}
					}
					break;
				case OpCommandType.DocVisitReplyEval:
					{
						object[] param = (object[])cmd.data;
						long visitId = (long)param[0];
						string reply = (string)param[1];

						if (appm.DocVisitReplyEval(visitId, reply) != 0)
						{
							throw new Exception($"上门服务评价失败");
						}
					}
					break;
				case OpCommandType.WebConfirmPay:
					{
						object[] param = (object[])cmd.data;
						long busiId = (long)param[0];
						long storeId = (long)param[1];
						long phoneUserId = (long)param[2];
						int NetType = (int)param[3];
						int businessType = (int)param[4];
						string phoneUserFlag = (string)param[5];

						// param: [0] busiId, [1] store id and [2] phone user id as longs, [3] net
						// type, [4] business type, [5] user flag.
						int ret = appm.ConfirmPaySafe(busiId, storeId, phoneUserId, NetType, businessType, phoneUserFlag);
						if (ret != 0)
						{
							// -14 means the fee was already charged and -15 that the user was
							// refunded. Each gets its own message so the interface can tell them
							// apart.
							if (ret == -14)
							{
								throw new Exception("重复扣费");
							}
							else if (ret == -15)
							{
								throw new Exception("用户已退款，无法扣费");
							}
							else
							{
								throw new Exception("确认收费失败");
							}
						}

						// The pending video pay id is cleared only after a confirmed charge.
						BusinessDmn.Instance.videoPayId = 0;
					}
					break;
				case OpCommandType.WebPushUserMessage:
					{
						// param: [0] user flag, [1] user id, [2] store id and [3] busiId as longs,
						// [4] action code.
						object[] param = (object[])cmd.data;
						string userFlag = (string)param[0];
						long userId = (long)param[1];
						long storeId = (long)param[2];
						long busiId = (long)param[3];
						int action = (int)param[4];

						if (appm.PushUserMessage(userFlag, userId, storeId, busiId, action) != 0)
						{
							throw new Exception($"推送用户消息失败");
						}

						// For a real user, actions 2 and 3 call the user back and send heartbeat
						// 1, while action 4 frees the pharmacist and sends heartbeat 0. Both are
						// skipped while the pharmacist is paused or waiting to pause.
						if (userId != 0 && (action == 2 || action == 3))
						{
							if (!StatusInfoDmn.Instance.isPharPause && !StatusInfoDmn.Instance.isPharWaitPause)
							{
								BusinessModule.ConsultSDK.PharmacistCallbackPhoneUser(userFlag);
								appm.Heart(1);
							}
						}
						if (userId != 0 && action == 4 && !StatusInfoDmn.Instance.isPharPause && !StatusInfoDmn.Instance.isPharWaitPause)
						{
							BusinessModule.ConsultSDK.PharmacistFree();
							appm.Heart(0);
						}
					}
					break;
				case OpCommandType.WebCheckIsDrugsExiest:
					{
						object[] param = (object[])cmd.data;
						long busiId = (long)param[0];
						List<BusinessDrug> drugs = (List<BusinessDrug>)param[1];

						List<BusinessDrug> invalidDrugs = new List<BusinessDrug>();
						// The content is the invalidDrugs list as the service left it.
						if (appm.CheckIsDrugsExist(busiId, drugs, ref invalidDrugs) != 0)
						{
							throw new Exception($"验证药品是否有效失败");
						}
						content = invalidDrugs;
					}
					break;
				case OpCommandType.INTGetDailyMessages:
					{
						List<DailyMessageVo> messages = null;
						string PharmacistId = (string)cmd.data;
						if (intService.GetDailyMessages(PharmacistId, ref messages) != 0)
						{
							throw new Exception($"获取日常用语失败");
						}
						content = messages;
					}
					break;
				case OpCommandType.INTAddDailyMessage:
					{
						DailyMessageVo info = (DailyMessageVo)cmd.data;
						if (intService.AddDailyMessage(info) != 0)
						{
							throw new Exception($"获取日常用语失败");
						}
						// The content is set to null explicitly, so the sender only sees success
						// or failure. The edit and delete cases below do the same.
						content = null;
					}
					break;
				case OpCommandType.INTEditDailyMessage:
					{
						DailyMessageVo info = (DailyMessageVo)cmd.data;
						if (intService.EditDailyMessage(info) != 0)
						{
							throw new Exception($"获取日常用语失败");
						}
						content = null;
					}
					break;
				case OpCommandType.INTDeleteDailyMessage:
					{
						DailyMessageVo info = (DailyMessageVo)cmd.data;
						if (intService.DeleteDailyMessage(info) != 0)
						{
							throw new Exception($"获取日常用语失败");
						}
						content = null;
					}
					break;
				case OpCommandType.WebAddOvertime:
					{
						List<OverTime> list = (List<OverTime>)cmd.data;
						// On success the list that was sent is echoed back as the content.
						int nres = appm.addOvertime(list);
						if (nres != 0)
						{
							throw new Exception($"添加报班列表失败：{GetWebServiceErr(nres)}");
						}
						content = list;
					}
					break;
				case OpCommandType.WebUpdateOvertime:
					{

						object[] param = (object[])cmd.data;
						// param: [0] id, [1] reason, [2] type, passed to the call in the same
						// order.
						int id = (int)param[0];
						string reason = (string)param[1];
						int type = (int)param[2];
						updateOvertimeParam update = new updateOvertimeParam();
						int nres = appm.updateOvertime(id, reason, type);
						if (nres != 0)
						{
							throw new Exception($"修改报班列表失败：{GetWebServiceErr(nres)}");
						}
					}
					break;
				case OpCommandType.WebDeleteOvertime:
					{
						List<OverTime> list = (List<OverTime>)cmd.data;
						int nres = appm.deleteOvertime(list);
						if (nres != 0)
						{
							throw new Exception($"删除报班列表失败：{GetWebServiceErr(nres)}");
						}
						content = list;
					}
					break;
				case OpCommandType.WebConfirmPcUserCasePic:
					{
						object[] param = (object[])cmd.data;
						long id = (long)param[0];
						int confirmed = (int)param[1];
						string time = (string)param[2];
						string reason = (string)param[3];
						updateOvertimeParam update = new updateOvertimeParam();
						// param: [0] id long, [1] confirm flag int, [2] time, [3] reason. The
						// confirm flag is echoed as the content on success.
						string res = ComplianceService.GetInstance().ConfirmPic(id, confirmed, time, reason);
						if (res != "success")
						{
							throw new Exception($"确认病历图片失败：{res}");
						}
						content = confirmed;
					}
					break;

				case OpCommandType.GetDoctorPermissionList:
					{
						string hisId = (string)cmd.data;
						List<int> list = new List<int>();
						// The error message carries the raw code rather than text from
						// GetWebServiceErr, as in the two cases below.
						int ret = appm.GetDoctorPermissionList(hisId, ref list);
						if (ret != 0)
						{
							throw new Exception("获取医生平台权限失败 res==" + ret);
						}
						content = list;
					}
					break;
				case OpCommandType.GetAliPlatformUrl:
					{
						string platformUrl = null;
						int ret = appm.GetAliPlatformUrl(ref platformUrl);
						if (ret != 0)
						{
							throw new Exception("获取阿里平台地址失败 res==" + ret);
						}
						content = platformUrl;
					}
					break;
				case OpCommandType.GetTmallPresLimit:
					{
						// as gives null for a wrong data type, and that null is passed on to the
						// service.
						TmallPresCheckParam param = cmd.data as TmallPresCheckParam;
						List<HtmlRiskInfo> results = null;
						int ret = appm.GetTmallPresLimit(param, ref results);
						if (ret != 0)
						{
							throw new Exception("获取阿里处方风险数据失败 res==" + ret);
						}
						content = results;
					}
					break;
				// Any type without a case returns null and is posted as success with no work done.
				default:
					break;
			}

			return content;
		}

		/// <summary>
		/// Same two-attempt load as the WebGetPcStoreInfo case, without the forced status and type
		/// fields and without the extra WebGetNearByStores post.
		/// </summary>
		private void OnGetPCStoreName(OldCommand cmd)
		{
			string storeId = (string)cmd.data;
			RALTEVEX.Domain.WebService.PcStore store = new PcStore();
			int t = 0;
			while (t < 2)
			{
				int nres = -1;
				try
				{
					nres = appm.GetPcStoreInfo(storeId,
						BusinessDmn.Instance.IsGZTBusiness() ? 1 : 0, ref store);
				}
				catch { }
				if (nres == 0 && store != null)
				{
					break;
				}
				++t;
				System.Threading.Thread.Sleep(100);
			}

			if (store == null)
			{
				store = new PcStore();
			}

			// Unlike the WebGetPcStoreInfo case, the id is set before FromPcStore, and the store
			// configs are not preserved.
			StoreDmn.Instance.ID = Convert.ToInt64(storeId);
			StoreDmn.Instance.FromPcStore(store);
            PelveNo.Instance.WriteLog(string.Format("set storeId OnGetPCStoreName ,storeId={0}", storeId), PelveNoTypeEnum.None);
		}

		/// <summary>
		/// Codes that are not listed give an empty string.
		/// </summary>
		private string GetIntServiceErr(int nres)
		{
			// -42 here means the business has ended, the code that INTSendMessage does not treat
			// as an error. GetWebServiceErr maps the same code to a different text.
			string strErr = "";

			switch (nres)
			{
				case 0:
					strErr = "操作成功";
					break;
				case -42:
					strErr = "业务已结束";
					break;
				case -43:
					strErr = "发送已超过两分钟";
					break;

			}
			return strErr;
		}


		/// <summary>
		/// Maps a back-office return code to a message. errorMessage replaces the text only for
		/// codes that are not listed. Example: code -99 with errorMessage "x" gives "x", while code
		/// -5 always gives its fixed text.
		/// </summary>
		internal static string GetWebServiceErr(int nres, string errorMessage = "")
		{
			// Example: code -14 has no case here and falls to the default branch, giving the
			// unknown-code text followed by -14.
			string strErr = "";
			switch (nres)
			{
				case 0:
					strErr = "操作成功";
					break;
				case -1:
					strErr = "出现一般错误";
					break;
				case -2:
					strErr = "用户名或密码错误";
					break;
				case -3:
					strErr = "参数错误";
					break;
				case -4:
					strErr = "重复登录";
					break;
				case -5:
					strErr = "没有结果";
					break;
				case -6:
					strErr = "登录异常";
					break;
				case -7:
					strErr = "药剂师医生不存在";
					break;
				case -8:
					strErr = "业务不存在";
					break;
				case -9:
					strErr = "没有查到信息";
					break;
				case -10:
					strErr = "访问hds医院表相关服务接口失败";
					break;
				case -11:
					strErr = "电话号码已经存在，不能新建用户";
					break;
				case -12:
					strErr = "用户不存在";
					break;
				case -13:
					strErr = "用户所使用的卷无效";
					break;
				case -16:
					strErr = "用户不支持账号密码登录";
					break;
				case -17:
					strErr = "用户不支持指纹登录";
					break;
				case -31:
					strErr = "新密码不能与原密码相同";
					break;
				case -34:
					strErr = "该用户已被禁用";
					break;
				case -999:
					strErr = "系统异常";
					break;
				case -36:
					strErr = "每周加班时间不能低于2小时";
					break;
				case -37:
					strErr = "每小时工位数不能超过设置工位数";
					break;
				case -38:
					strErr = "报班与正常上班/短班冲突";
					break;
				case -39:
					strErr = "应提前24小时取消报班";
					break;
				case -40:
					strErr = "一个月最多只有3次修改排班的机会";
					break;
				case -41:
					strErr = "只能在星期五报班";
					break;
				case -42:
					strErr = "无报班权限,请联系管理员";
					break;
				case -44:
					strErr = "当前客户端版本过低";
					break;
				case -45:
					strErr = "优惠券已失效";
					break;
				case -46:
					strErr = "优惠券使用次数不足";
					break;
				case -47:
					strErr = "业务已绑定该手机号";
					break;
				case -49:
					strErr = "该账号不是连锁药剂师";
					break;
				default:
					strErr = "未知错误:" + nres.ToString();
					break;
			}

			// The unknown-code prefix is also how the override is detected, because only texts
			// built by the default branch contain it.
			string tmpErr = "未知错误:";
			int index = tmpErr.Length;
			try
			{
				if (!string.IsNullOrEmpty(errorMessage))
				{
					if (strErr.Contains(tmpErr))
					{
						strErr = errorMessage;
					}
				}
			}
			catch
			{
				strErr = tmpErr;
			}

			return strErr;
		}

		/// <summary>
		/// Queues the age-limit and region-tip fetch. Returns -1 when a fetch of the same type is
		/// already in flight, and ERROR_SYSTEM before initialisation.
		/// </summary>
		public int GetStoreExtraInfos(long storeId, object sender = null)
		{
			// instance is the static singleton field, so this check fails until Instance has been
			// read once, even when the method is called on another object.
			if (instance == null || !StatusInfoDmn.Instance.isInit)
			{
				return (int)ErrorCode.ERROR_SYSTEM;
			}

			OldCommand cmd = new OldCommand();
			cmd.type = OpCommandType.WebGetStoreExtraInfos;
			cmd.sender = sender;
			cmd.data = storeId;
			if (!DataOperate(cmd))
				return -1;

			return 0;
		}

		/// <summary>
		/// Returns 0 even when the command is dropped as a duplicate.
		/// </summary>
		public int GetNearByStore()
		{
			// No sender is set, so the near-store result is posted with a null sender.
			if (instance == null || !StatusInfoDmn.Instance.isInit)
			{
				return (int)ErrorCode.ERROR_SYSTEM;
			}
			OldCommand cmd = new OldCommand();
			cmd.type = OpCommandType.WebGetNearByStores;
			DataOperate(cmd);

			return 0;
		}

		public int WebGetMobileUserInfo(string userId)
		{
			if (instance == null || !StatusInfoDmn.Instance.isInit)
			{
				return (int)ErrorCode.ERROR_SYSTEM;
			}

			OldCommand cmd = new OldCommand();
			cmd.type = OpCommandType.WebGetMobileUserInfo;
			// The argument goes into cmd.data, which the WebGetMobileUserInfo case reads as the
			// user flag string.
			cmd.data = userId;
			DataOperate(cmd);
			return 0;
		}

		public int WebGetPcStoreInfo(string storeId)
		{
			if (instance == null || !StatusInfoDmn.Instance.isInit)
			{
				return (int)ErrorCode.ERROR_SYSTEM;
			}

			OldCommand cmd = new OldCommand();
			cmd.type = OpCommandType.WebGetPcStoreInfo;
			cmd.data = storeId;
			// bRepeat is true, so repeated store loads are never dropped as duplicates, and
			// several may run at once.
			DataOperate(cmd, true);

			return 0;
		}

		public int WebGetPcStoreName(string storeId)
		{
			if (instance == null || !StatusInfoDmn.Instance.isInit)
			{
				return (int)ErrorCode.ERROR_SYSTEM;
			}
			OldCommand cmd = new OldCommand();
			cmd.type = OpCommandType.WebGetPcStoreName;
			cmd.data = storeId;
			// bRepeat is true, as for the store info load, so name loads are never dropped as
			// duplicates.
			DataOperate(cmd, true);

			return 0;
		}

		public int WebGetStoreConfigInfo(string storeId)
		{
			if (instance == null || !StatusInfoDmn.Instance.isInit)
			{
				return (int)ErrorCode.ERROR_SYSTEM;
			}
			OldCommand cmd = new OldCommand();
			cmd.type = OpCommandType.WebGetStoreConfigInfo;
			cmd.data = storeId;
			// bRepeat is true, so several config fetches can overlap, each replacing the domain
			// configs when it gets a non-empty result.
			DataOperate(cmd, true);

			return 0;
		}
	}
}
