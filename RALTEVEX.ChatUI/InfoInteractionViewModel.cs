/*
 * Keeps the consultation's shared information list filled, in response to messages from elsewhere
 * in the app: prompts, reports, errors, uploaded pictures and drug cards. The constructor
 * subscribes one handler per Messenger token. Each handler builds an item and adds it to
 * BusinessDmn.Instance.InformationItems inside BusinessDataMng's write lock. ShowRequestTalk fills
 * the opening items once per consultation, guarded by isReciveReq, and the "NewTask" handler
 * clears the list and resets that flag. Drug cards come either straight from BusinessDmn's DTP
 * drugs or from the "WebGetDrugInfoForThird" call in AddDrugsToWorkArea, whose results are matched
 * back to the requested drugs before being published as "DtpDrugAdd" and shown as a card.
 */
using RALTEVEX.Busi.Manager;
using RALTEVEX.CommonUI;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Business;
using RALTEVEX.Domain.Command;
using RALTEVEX.Domain.Common;
using RALTEVEX.Domain.WebService;
using RALTEVEX.IocFactory;
using RALTEVEX.Log;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RALTEVEX.ChatUI
{
    public class InfoInteractionViewModel : ViewModelBase
    {
        /// <summary>
        /// The collection belongs to the BusinessDmn singleton, so every instance of this view
        /// model reads and writes the same list; writes here go through ExcuteWriteLockAction.
        /// </summary>
        public ObservableCollection<object> InformationItems { get { return BusinessDmn.Instance.InformationItems; } }

        BusinessModule.Business business = BusinessModule.Business.GetInstance();

        /// <summary>
        /// Static, so it is shared by all instances; it keeps two picture arrivals from both
        /// reading the same old upload items and each producing its own merged item.
        /// </summary>
        protected static object recvPicLock = new object();

        /// <summary>
        /// Serves as both the title and the header of the push-drug card, and ShowPushDrug uses the
        /// title to find earlier push cards to replace.
        /// </summary>
        private const string strPushDrugTitle = "医生推送药品";

        /// <summary>
        /// Set by the first ShowRequestTalk and reset only by ClearData, so the opening prompt and
        /// drug cards are not added twice when both LoadCommand and the "RequestTalk" message
        /// arrive.
        /// </summary>
        private bool isReciveReq = false;

        public InfoInteractionViewModel()
        {
            // The payload is ignored; any new task simply empties the list for the next
            // consultation.
            Messenger.Default.Register<BusinessInfoDmn>(this, "NewTask", (busiData) =>
            {
                ClearData();
            });

            // ShowRequestTalk is also reached through LoadCommand; its object argument is never
            // read.
            Messenger.Default.Register<object>(this, "RequestTalk", ShowRequestTalk, false);
            Messenger.Default.Register<string>(this, "ShowSysMessage", ShowSysMessage, false);
            Messenger.Default.Register<string>(this, "ShowDrugConflictError", ShowDrugConflictError, false);
            Messenger.Default.Register<string>(this, "ShowInteractionError", ShowError, false);
            //显示图片，第一个为本地保存的生成的图片名，第二个参数为其它医生从网络下载的文件名，不需要些全路径
            Messenger.Default.Register<object>(this, "RecvPicFinish", RecvPicFinish, false);
            Messenger.Default.Register<List<DrugItem>>(this, "ShowPushDrug", ShowPushDrug, false);
            Messenger.Default.Register<CustomMsg>(this, "CustomSendCustomMsg", ShowCustomDrug, false);
            //咨询中的处方添加到工作区
            Messenger.Default.Register<Action>(this, "ShowOutPres", ShowOutPres, false);

            TipOffCommand = new RelayCommand(OnTipOffEvent, false);
        }

        /// <summary>
        /// Expects an object[] holding a boxed long picture id at index 0 and a file name at index
        /// 1; a null payload, a shorter array or a null id returns early, while other payload types
        /// make the casts throw.
        /// </summary>
        void RecvPicFinish(object obj)
        {
            object[] e = (object[])obj;
            if (e == null || e.Length < 2)
            {
                return;
            }
            if (e[0] == null)
            {
                return;
            }
            // Unboxing needs a boxed long exactly; a boxed int at index 0 would throw
            // InvalidCastException.
            long temppicId = (long)e[0];
            string tempfileName = (string)e[1];
            PelveNo.Instance.WriteLog(string.Format("RecvPicFinish:{0}", tempfileName));
            lock (recvPicLock)
            {
                BusinessDataMng.Instance.ExcuteWriteLockAction(() =>
                {
                    InformationUpLoadImageItem imageItem = new InformationUpLoadImageItem();
                    imageItem.Title = "用户上传图片";
                    // Every existing upload-image item is folded into one new item and removed
                    // from the list. For example, earlier items with 2 and 1 pictures plus this
                    // one give a single item with 4 URLs, with the newest picture last.
                    List<InformationUpLoadImageItem> tempItems = InformationUpLoadImageItem.GetUpLoadImageItemList();
                    if (tempItems != null)
                    {
                        foreach (var item in tempItems)
                        {
                            imageItem.ImageUrls.AddRange(item.ImageUrls);
                            BusinessDmn.Instance.InformationItems.Remove(item);
                        }
                    }
                    imageItem.ImageUrls.Add(new UpLoadImage() { picId = temppicId, fileName = tempfileName });
                    // The count is 1 only when nothing was merged, so "ShowUpLoadImageByUrl" fires
                    // for the first picture of the consultation and not for later ones.
                    if (imageItem.ImageUrls.Count == 1)
                    {
                        Messenger.Default.Send<string>(tempfileName, "ShowUpLoadImageByUrl");
                    }
                    BusinessDmn.Instance.InformationItems.Add(imageItem);
                });
            }
        }
        //显示体检报告 
        void ShowPatientReport()
        {
            // A report card is added only for the business and sub-business types IsMiroVioBusi
            // accepts, both passed as strings; the card title carries BusinessTypeString.
            if (ConsultWndFactory.Instance.IsMiroVioBusi(BusinessDmn.Instance.busiType.ToString(), BusinessDmn.Instance.secBusinessType.ToString()))
            {
                string testInfo = BusinessDmn.Instance.BusinessTypeString;
                var reportItem = new InfoMedicalExaminationReport(string.Format("用户体检报告({0})", testInfo), true, "");
                BusinessDataMng.Instance.ExcuteWriteLockAction(() =>
                {
                    BusinessDmn.Instance.InformationItems.Add(reportItem);
                });
            }
        }

        /// <summary>
        /// Runs once per consultation. It adds the talk-request prompt, then the report card, then
        /// any drug card.
        /// </summary>
        private void ShowRequestTalk(object obj)
        {
            if (!isReciveReq)
            {
                isReciveReq = true;
                RequestVideoTalk();
                ShowPatientReport();

                // The drug type is a bit mask. DB_DRUG is tested first, so when both bits are set
                // only the local DTP-drug path runs.
                int drugType = ConsultWndFactory.Instance.GetThirdDrugType(BusinessDmn.Instance.busiType.ToString(), BusinessDmn.Instance.secBusinessType.ToString());
                if ((drugType & (int)DrugShowType.DB_DRUG) == (int)DrugShowType.DB_DRUG)
                {
                    // The DTP path maps BusinessDmn's drugs locally with no server call; each
                    // item's quantity comes from item.value.
                    if (BusinessDmn.Instance.dtpDrugs != null && BusinessDmn.Instance.dtpDrugs.Count() > 0)
                    {
                        List<DrugItem> drugItems = new List<DrugItem>();
                        foreach (var item in BusinessDmn.Instance.dtpDrugs)
                        {
                            DrugItem drugItem = new DrugItem();
                            MapHelper.MapDrugInfoToDrugItem(item, drugItem);
                            drugItem.Number = item.value;
                            drugItems.Add(drugItem);
                        }
                        // CheckBeginInvokeOnUI runs the send directly when already on the UI
                        // thread and otherwise queues it there, so "DtpDrugAdd" subscribers
                        // receive it on the UI thread.
                        DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            Messenger.Default.Send<List<DrugItem>>(drugItems, "DtpDrugAdd");
                        });

                        string businessName = BusinessDmn.Instance.BusinessTypeString;
                        InformationDtpItem dtpItem = new InformationDtpItem(drugItems, string.Format("用户{0}业务", businessName), true, "");
                        dtpItem.BusinessTypeName = businessName;
                        BusinessDataMng.Instance.ExcuteWriteLockAction(() =>
                        {
                            BusinessDmn.Instance.InformationItems.Add(dtpItem);
                        });
                    }
                }
                else if ((drugType & (int)DrugShowType.THIRD_SELL_ID) == (int)DrugShowType.THIRD_SELL_ID)
                {
                    // The third-party path needs a wxParam with a non-empty drug list. Its source
                    // field is passed on as the appKey argument.
                    if (BusinessDmn.Instance.wxParam != null && BusinessDmn.Instance.wxParam.drugList != null && BusinessDmn.Instance.wxParam.drugList.Count > 0)
                    {
                        WxExtendParam<object> wxParam = BusinessDmn.Instance.wxParam;
                        if (wxParam != null)
                        {
                            AddDrugsToWorkArea(wxParam.chainId, wxParam.storeId, wxParam.saleFlag, wxParam.storeArray, wxParam.source, wxParam.drugList);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves terminal drug references through the server, clamps quantities, and publishes
        /// the result both as "DtpDrugAdd" and as a DTP card. storeArray and appKey may be null
        /// when called from ShowCustomDrug.
        /// </summary>
        private void AddDrugsToWorkArea(long chainId, long storeId, int saleFlag, List<string> storeArray, string appKey, List<WxDrug> drugList)
        {
            // 终端的销售Id，根据销售标识来确认
            List<long> drugIds = new List<long>();
            
            // drugList must not be null here, because the foreach would throw; both callers check
            // it first.
            foreach (var drug in drugList)
            {
                drugIds.Add(drug.onsellId);
            }

            SimpleRequest request1 = new SimpleRequest();
            request1.paras.Add("chainId", chainId);
            request1.paras.Add("storeId", storeId);
            request1.paras.Add("saleFlage", saleFlag);
            request1.paras.Add("drugIds", drugIds);
            //当药店分享是，将分享药店列表尾声实际查询的药店ID列表
            request1.paras.Add("storeArray", storeArray);
            // The callback does anything only when result is true; a failed call leaves the list
            // untouched.
            BusinessWrapper.AsyncExecute("WebGetDrugInfoForThird", request1, (rsp, result, error) =>
                {
                    if (result)
                    {
                        // If data is not a List<DBDrugInfo>, drugs is null and the else branch
                        // only logs.
                        List<DBDrugInfo> drugs = (rsp as SimpleRespone).data as List<DBDrugInfo>;
                        if (drugs != null && drugs.Count > 0)
                        {
                            List<DrugItem> drugItems = new List<DrugItem>();
                            foreach (var drug in drugs)
                            {
                                DrugItem drugItem = new DrugItem();
                                MapHelper.MapDBDrugInfoToDrugItem(drug, drugItem);
                                WxDrug wxDrug = null;
                                // 云销模式下，用总部销售Id，直销模式下
                                if (StoreDmn.Instance.IsUseCommonDrugs || saleFlag == 0)
                                {
                                    wxDrug = drugList?.Find(dl => dl.onsellId == drug.chainSellId);
                                }
                                else
                                {
                                    wxDrug = drugList?.Find(dl => dl.onsellId == drug.storeSellId);
                                }
                                if (wxDrug == null)
                                {
                                    wxDrug = drugList?.Find(dl => dl.onsellId == drug.chainSellId || dl.onsellId == drug.storeSellId);
                                }
                                if (wxDrug == null)
                                {
                                    PelveNo.Instance.WriteLog("AddDrugsToWorkArea 未找到匹配的在售ID!");
                                    continue;
                                }

                                // A limit of 0 or less means no cap. With limit 3 and a requested
                                // count of 5, an "ShowInteractionError" message (shown by this
                                // class in red) is sent and the quantity becomes 3.
                                if (drugItem.limit > 0 && wxDrug.count > drugItem.limit)
                                {
                                    Messenger.Default.Send<string>($"药品\"{drugItem.Name}\"选择数量为{wxDrug.count}，超过最大限推数量{drugItem.limit}，已自动修改为最大限推数量。", "ShowInteractionError");
                                    drugItem.Number = drugItem.limit;
                                }
                                else
                                {
                                    drugItem.Number = wxDrug.count;
                                }
                                drugItem.batch = wxDrug.batchNumbe;
                                // A dosage sent by the terminal overrides the mapped one and marks
                                // the item as terminal-supplied.
                                if (!string.IsNullOrEmpty(wxDrug.dosage))
                                {
                                    drugItem.IsTerminalDosage = true;
                                    drugItem.Dosage = wxDrug.dosage;
                                }
                                drugItems.Add(drugItem);
                            }

                            // Both insurance checks run before publishing; the error code from the
                            // second is reported only after the card has been added.
                            ShanDongMedicalInsuranceHelper.CheckSDMIDrugAndRemove(drugItems);
                            var error_code = Models.MedicalInsuranceHelper.CheckInsuranceDrugs(drugItems);
                            // This is sent even if every drug was dropped as unmatched, in which
                            // case subscribers receive an empty list.
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                Messenger.Default.Send<List<DrugItem>>(drugItems, "DtpDrugAdd");
                            });

                            List<object> removedItems = null;
                            try
                            {
                                // ToList takes a snapshot so the removals below don't change the
                                // collection during enumeration; an exception is swallowed and
                                // leaves nothing removed. Only the exact InformationDtpItem type
                                // matches, not subclasses.
                                removedItems = BusinessDmn.Instance.InformationItems.Where(p => p.GetType() == typeof(InformationDtpItem)).ToList();
                            }
                            catch (Exception)
                            {
                            }
                            if (removedItems != null && removedItems.Count > 0)
                            {
                                foreach (var item in removedItems)
                                {
                                    // The membership check runs outside the lock and the removal
                                    // inside it, one lock call per item.
                                    if (BusinessDmn.Instance.InformationItems.Contains(item))
                                    {
                                        BusinessDataMng.Instance.ExcuteWriteLockAction(() => {
                                            BusinessDmn.Instance.InformationItems.Remove(item);
                                        });
                                    }
                                }
                            }

                            // Earlier DTP cards were removed above, so a later drug push replaces
                            // the card instead of stacking another one.
                            string businessName = BusinessDmn.Instance.BusinessTypeString;
                            InformationDtpItem dtpItem = new InformationDtpItem(drugItems, string.Format("用户{0}业务", businessName), true, "");

                            BusinessDataMng.Instance.ExcuteWriteLockAction(() =>
                            {
                                BusinessDmn.Instance.InformationItems.Add(dtpItem);
                            });
                            if (error_code != null)
                            {
                                Models.MedicalInsuranceHelper.SendErrInfo(error_code);
                            }
                        }
                        else
                        {
                            PelveNo.Instance.WriteLog("AddDrugsToWorkArea 终端发送的在售ID等信息查询不到药品!");
                        }
                    }
                });
        }

        #region Information Item
        //显示请求视频对讲
        private void RequestVideoTalk()
        {
            // Stays empty unless the consultation is audio-only, so the prompt's TalkType is blank
            // for video.
            string strTalkType = "";
            //只有音频
            if (BusinessDmn.Instance.IsTalkOnlyAudio)
            {
                strTalkType = "当前咨询为音频咨询!";
            }
            // For app or WeChat business the name shown is BusinessSourceName if set, then
            // UserFlag, then the fixed unknown-user text.
            if (BusinessDmn.Instance.IsAppBusiness() || BusinessDmn.Instance.IsWxBusiness())
            {
                //药店名称
                if (!string.IsNullOrEmpty(BusinessDmn.Instance.BusinessSourceName))
                {
                    BusinessDataMng.Instance.ExcuteWriteLockAction(() =>
                    {
                        BusinessDmn.Instance.InformationItems.Add(new InformationSystemPromptItem
                        {
                            Name = BusinessDmn.Instance.BusinessSourceName,
                            UserType = "",
                            Status = "请求视频对讲",
                            TalkType = strTalkType
                        });
                    });
                }
                //链码
                else if (!string.IsNullOrEmpty(UserDmn.Instance.UserFlag))
                {
                    BusinessDataMng.Instance.ExcuteWriteLockAction(() =>
                    {
                        BusinessDmn.Instance.InformationItems.Add(new InformationSystemPromptItem
                        {
                            Name = UserDmn.Instance.UserFlag,
                            UserType = "",
                            Status = "请求视频对讲",
                            TalkType = strTalkType
                        });
                    });
                }
                else
                {
                    BusinessDataMng.Instance.ExcuteWriteLockAction(() =>
                    {
                        BusinessDmn.Instance.InformationItems.Add(new InformationSystemPromptItem
                        {
                            Name = "未知用户",
                            UserType = "",
                            Status = "请求视频对讲",
                            TalkType = strTalkType
                        });
                    });
                }
            }
            //药店的到店咨询
            else if (BusinessDmn.Instance.IsOfflineBusiness() || BusinessDmn.Instance.IsBModeAppBusiness())
            {
                // A non-empty sub-business name is wrapped, for example X becomes "【X】；". It is
                // used as UserType only when the store has an ID of 0 or more and a name.
                string strMessage = PCBusiTypeDic.Instance[BusinessDmn.Instance.secBusinessType];
                if (!string.IsNullOrEmpty(strMessage))
                {
                    strMessage = string.Format("【{0}】；", strMessage);
                }

                if (StoreDmn.Instance.ID >= 0 && !string.IsNullOrEmpty(StoreDmn.Instance.storeName))
                {
                    BusinessDataMng.Instance.ExcuteWriteLockAction(() =>
                    {
                        BusinessDmn.Instance.InformationItems.Add(new InformationSystemPromptItem
                        {
                            Name = StoreDmn.Instance.storeName,
                            UserType = strMessage,
                            Status = "请求视频对讲",
                            TalkType = strTalkType
                        });
                    });
                }
                else
                {
                    BusinessDataMng.Instance.ExcuteWriteLockAction(() =>
                    {

                        BusinessDmn.Instance.InformationItems.Add(new InformationSystemPromptItem
                        {
                            Name = "未知用户",
                            UserType = "",
                            Status = "请求视频对讲",
                            TalkType = strTalkType
                        });
                    });
                }
            }
            else
            {
                //不是药店用户或要进入到普通会话
                BusinessDataMng.Instance.ExcuteWriteLockAction(() =>
                    {

                        BusinessDmn.Instance.InformationItems.Add(new InformationSystemPromptItem
                        {
                            Name = "未知用户",
                            UserType = "",
                            Status = "请求视频对讲",
                            TalkType = strTalkType
                        });
                    });
            }
        }
        //显示系统消息
        private void ShowSysMessage(string strMsg)
        {
            // Unlike ShowMessage, this adds on whichever thread sent the message, with no UI
            // dispatch.
            BusinessDataMng.Instance.ExcuteWriteLockAction(() =>
            {
                BusinessDmn.Instance.InformationItems.Add(new InformationSysMessageItem { Message = strMsg });
            });
        }

        /// <summary>
        /// Same as ShowError apart from the log text. Both add a red system message through
        /// ShowMessage.
        /// </summary>
        private void ShowDrugConflictError(string errorText)
        {
            InformationSysMessageItem message = new InformationSysMessageItem { Message = errorText, FontColor = FontColorType.Red };
            try
            {
                ShowMessage(message);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("InfoInteractionViewModel ShowDrugConflictError", ex);
            }
        }

        private void ShowError(string errorText)
        {
            InformationSysMessageItem message = new InformationSysMessageItem { Message = errorText, FontColor = FontColorType.Red };
            try
            {
                ShowMessage(message);
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("InfoInteractionViewModel ShowError", ex);
            }
        }

        /// <summary>
        /// Off the UI thread the action is queued, so the callers' try/catch covers only the
        /// scheduling and not the add itself.
        /// </summary>
        private void ShowMessage(InformationSysMessageItem message)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                BusinessDataMng.Instance.ExcuteWriteLockAction(() =>
                {
                    BusinessDmn.Instance.InformationItems.Add(message);
                });
            });
        }

        private void ShowHyperText(string text, Action action)
        {
        }

        //显示推送药品
        private void ShowPushDrug(List<DrugItem> drugItems)
        {
            List<object> removedItems = null;
            try
            {

                removedItems = BusinessDmn.Instance.InformationItems.Where(p => p.GetType() == typeof(InfoPushDrugItem) && ((InfoPushDrugItem)p).Title == strPushDrugTitle).ToList<object>();
            }
            catch (Exception)
            {
            }
            if (removedItems != null && removedItems.Count > 0)
            {
                foreach (var item in removedItems)
                {
                    if (BusinessDmn.Instance.InformationItems.Contains(item))
                    {
                        BusinessDataMng.Instance.ExcuteWriteLockAction(() => {
                            BusinessDmn.Instance.InformationItems.Remove(item);
                        });
                    }
                }
            }
            
            InfoPushDrugItem pushDrugItem = new InfoPushDrugItem(drugItems, strPushDrugTitle, false, strPushDrugTitle);
            BusinessDataMng.Instance.ExcuteWriteLockAction(() =>
            {
                BusinessDmn.Instance.InformationItems.Add(pushDrugItem);
            });
        }

        /// <summary>
        /// The message's DrugType is passed as the sale flag, which decides whether returned drugs
        /// are matched on chain or store sell ids; no store array or app key is sent.
        /// </summary>
        private void ShowCustomDrug(CustomMsg msg)
        {
            if(msg != null && msg.Drugs != null)
            {
                AddDrugsToWorkArea(msg.ChainId, msg.StoreId, msg.DrugType, null, null, msg.Drugs);
            }
        }

        //显示咨询中的处方中的药品到工作区
        private void ShowOutPres(Action action)
        {
            ShowHyperText("", action);
        }

        #endregion

        /// <summary>
        /// Clearing the list and resetting the flag together lets the next "RequestTalk" or
        /// LoadCommand fill the opening items again.
        /// </summary>
        private void ClearData()
        {
            BusinessDataMng.Instance.ExcuteWriteLockAction(() =>
            {
                BusinessDmn.Instance.InformationItems.Clear();
                isReciveReq = false;
            });
        }

        #region Command

        private RelayCommand loadedCommand;
        public RelayCommand LoadCommand
        {
            get
            {
                // Created once on first access. Running it calls ShowRequestTalk(null), which does
                // nothing if the opening items were already added.
                return loadedCommand ?? (loadedCommand = new RelayCommand(()=> {
                    ShowRequestTalk(null);
                }, false));
            }
        }

        // TipOff
        public RelayCommand TipOffCommand { get; private set; }

        /// <summary>
        /// Only writes a log entry; no other action is taken.
        /// </summary>
        public void OnTipOffEvent()
        {
            PelveNo.Instance.WriteLog("咨询界面， 用户点击了举报按钮, 触发OnTipOffEvent！");
        }
        #endregion
    }
}
