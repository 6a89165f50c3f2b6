/*
 * Shows the pictures of a picture prescription as a selectable list and reports which one is
 * current. Picture lists arrive through messenger tokens. ShowPicList or ShowPicIdAndUrlList loads
 * them on the UI thread, numbers the items from 0 and selects the first. OnPicListItemSelected
 * moves the selection by that number, and each assignment to CurrentPicPres broadcasts the item.
 * Other tokens ask whether every picture is handled or close the task. Closing first submits
 * pictures still in AuthState 0 when IsWxPaperPres and IsWxPres both hold.
 */
using RALTEVEX.ChatUI.Models;
using RALTEVEX.Domain;
using RALTEVEX.Domain.Command;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Threading;
using RALTEVEX.Busi.Manager;

namespace RALTEVEX.ChatUI.ViewModels
{
    /// <summary>
    /// 图片处方视图模型
    /// </summary>
    public class PicturePresViewModel : ViewModelBase
    {
        private string storeName;
        public string StoreName
        {
            // Names longer than 28 characters show as their first 28 characters plus "…"; the
            // stored value stays whole.
            get
            {
                if (storeName?.Length > 28)
                {
                    return storeName.Substring(0, 28) + "…";
                }
                return storeName;
            }
            set { Set<string>(ref storeName, value); }
        }

        private PicPresInfo currentPicPres;
        /// <summary>
        /// 图片列表翻到的当前处方
        /// </summary>
        public PicPresInfo CurrentPicPres
        {
            get { return currentPicPres; }
            set
            {
                Set(ref currentPicPres, value);
                // Sent on every assignment, even when the same item is assigned again.
                Messenger.Default.Send<PicPresInfo>(currentPicPres, "CurrentPicPresChange");
            }
        }

        private ObservableCollection<PicPresInfo> picPreses;
        public ObservableCollection<PicPresInfo> PicPreses
        {
            get
            {
                // Created on first read, so the collection is never null to callers.
                if (picPreses == null)
                {
                    picPreses = new ObservableCollection<PicPresInfo>();
                }
                return picPreses;
            }
            set { Set<ObservableCollection<PicPresInfo>>(ref picPreses, value); }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public PicturePresViewModel()
        {
            PicPreses = new ObservableCollection<PicPresInfo>();

            // Bound to list clicks; the int parameter is the clicked item's index.
            this.SelectPicListItemCommand = new RelayCommand<int>(OnPicListItemSelected, false);


            // The message carries a plain URL list; the store name comes from the shared business
            // info.
            Messenger.Default.Register<List<string>>(this, "ShowPicList", imgList =>
            {
                StoreName = BusinessDmn.Instance.picBusinessInfo.storeName;
                ShowPicList(imgList);
            }, false);

            Messenger.Default.Register<object>(this, "ShowPicIdAndUrlList", imgList =>
            {
                StoreName = BusinessDmn.Instance.picBusinessInfo.storeName;
                // The message payload is ignored; the list is read from the shared business info.
                ShowPicIdAndUrlList(BusinessDmn.Instance.picBusinessInfo.imgIdAndUrlList);
            }, false);
            Messenger.Default.Register<object>(this, "CheckIsPicAllHandled", obj =>
            {
                // Replies false as soon as any picture has AuthState 0. Otherwise it replies true,
                // including when the list is empty.
                foreach (var item in picPreses)
                {
                    if (item.AuthState == 0)
                    {
                        Messenger.Default.Send<bool>(false, "PicAllHandled");
                        return;
                    }
                }
                Messenger.Default.Send<bool>(true, "PicAllHandled");
            }, false);

            Messenger.Default.Register<object>(this, "HanldeClose", HandleClose, false);
           
        }
        private void HandleClose(object obj)
        {
            try
            {
                // The extra close step runs only when both checks on the current business hold.
                if (BusinessDmn.Instance.IsWxPaperPres() && BusinessDmn.Instance.IsWxPres())
                {
                    WXCloseDeal();
                }
                SimpleRequest request = new SimpleRequest();
                request.data = 1;

                // EndTask is sent with data 1. An exception is swallowed, and one thrown in
                // WXCloseDeal skips this call.
                BusinessWrapper.AsyncSerialExecute("EndTask", request, null);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sends an AuthPicPres request with opType 0 and an empty reason for every picture still
        /// in AuthState 0, and counts the others. When at least one picture had a non-zero
        /// AuthState, it also sends NoticePicPresesResult with the open id, the store name as
        /// custName, and the business id. Neither call has a callback.
        /// </summary>
        private void WXCloseDeal()
        {
            int wxUnhandlePicPresCnt = 0;
            foreach (var item in picPreses)
            {
                if (item.AuthState == 0)
                {
                    // 图片处方拍照处理
                    SimpleRequest req = new SimpleRequest();
                    req.paras["opType"] = 0;
                    req.paras["reason"] = "";
                    req.paras["origPic"] = item?.PresUrl;
                    req.paras["localFile"] = "";

                    BusinessWrapper.AsyncExecute("AuthPicPres", req, null);
                }
                else
                {
                    ++wxUnhandlePicPresCnt;
                }
            }
            if (wxUnhandlePicPresCnt > 0)
            {
                SimpleRequest req1 = new SimpleRequest();
                req1.paras["openId"] = BusinessDmn.Instance.picBusinessInfo.openId;
                req1.paras["custName"] = BusinessDmn.Instance.picBusinessInfo.storeName;
                req1.paras["busiId"] = BusinessDmn.Instance.busiId;
                BusinessWrapper.AsyncExecute("NoticePicPresesResult", req1, null);
            }
        }
        /// <summary>
        /// 图片处方列表-新
        /// </summary>
        /// <param name="imgList"></param>
        public void ShowPicIdAndUrlList(List<Domain.Common.PicPresImageInfo> imgList)
        {
            // Runs on the UI thread because the collection is bound. Indexes start at 0 and follow
            // list order, which OnPicListItemSelected relies on.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                this.PicPreses.Clear();
                int i = 0;
                foreach (Domain.Common.PicPresImageInfo img in imgList)
                {
                    PicPreses.Add(new PicPresInfo { PresUrl = img.url, index = i++, PicId = img.picId });
                }
                if (PicPreses?.Count > 0)
                {
                    // The first picture becomes selected and current, which also broadcasts
                    // CurrentPicPresChange.
                    this.picPreses[0].IsSelected = true;
                    this.CurrentPicPres = this.picPreses[0];
                }
            });
        }

        /// <summary>
        /// 图片处方列表
        /// </summary>
        /// <param name="imgList"></param>
        public void ShowPicList(List<string> imgList)
        {
            // Same as ShowPicIdAndUrlList, but the items carry no picture id.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                this.PicPreses.Clear();
                int i = 0;
                foreach (string imgUrl in imgList)
                {
                    PicPreses.Add(new PicPresInfo { PresUrl = imgUrl, index = i++ });
                }
                if (PicPreses?.Count > 0)
                {
                    this.picPreses[0].IsSelected = true;
                    this.CurrentPicPres = this.picPreses[0];
                }
            });
        }

        #region 处方列表点击事件

        public RelayCommand<int> SelectPicListItemCommand { get; private set; }
        /// <summary>
        /// Clicking the current item does nothing. Otherwise the item with the given index becomes
        /// selected and current, and every other item is deselected. When no index matches, all
        /// items end up deselected and CurrentPicPres keeps its old value.
        /// </summary>
        public void OnPicListItemSelected(int index)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (index == this.CurrentPicPres?.index)
                {
                    return;
                }
                foreach (var item in PicPreses)
                {
                    if (item.index == index)
                    {
                        if (!item.IsSelected)
                        {
                            item.IsSelected = true;
                        }
                        CurrentPicPres = item;
                    }
                    else
                    {
                        if (item.IsSelected)
                        {
                            item.IsSelected = false;
                        }
                    }
                }
            });
        }
        #endregion

    }
}
