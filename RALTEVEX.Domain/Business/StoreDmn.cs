/*
 * Holds the currently selected store as one shared, lazily created StoreDmn reachable through
 * Instance, and moves data between it and the Store and PcStore service objects. FromNearStore and
 * FromPcStore copy service fields in, ToNearStore builds a Store back out, and Clear or ClearEx
 * reset the fields to their empty values. StroeAreaIDList is computed from storeRegionRouting,
 * IsUseCommonDrugs from SupportCfgList, and DrugQueryType from IsUseCommonDrugs. NearStoreSpecial
 * and PcStoreSpecial are created on first read, so callers can write into them without a null
 * check.
 */
using RALTEVEX.Domain.WebService;
using RALTEVEX.Log;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RALTEVEX.Domain.Business
{
    /// <summary>
    /// 门店数据模型
    /// </summary>
    public class StoreDmn
    {
        /// <summary>
        /// Backing field for Instance; stays null until the first read of Instance or an explicit
        /// set.
        /// </summary>
        static StoreDmn instance;
        static object SyncRoot = new object();
        /// <summary>
        /// 单例属性
        /// </summary>
        public static StoreDmn Instance
        {
            // Double-checked locking: the outer test skips the lock once an instance exists, and
            // the second test under SyncRoot stops two threads that both saw null from each
            // creating an instance.
            get
            {
                if (instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (instance==null)
                        {
                            instance = new StoreDmn();
                        }
                    }
                }
                return instance;
            }
            // Replaces the shared instance under the same lock; assigning null makes the next read
            // create a fresh StoreDmn.
            set
            {
                lock (SyncRoot)
                {
                    instance = value;
                }
            }
        }

        /// <summary>
        /// 服务端上的连锁编号
        /// </summary>
        public long chainID { get; set; } = -1;
        
        /// <summary>
        /// 门店名称
        /// </summary>
        string StoreName;
        /// <summary>
        /// 门店名称
        /// </summary>
        public string storeName
        {
            get
            {
                return StoreName;
            }
            set
            {
                StoreName = value;
            }
        }
        /// <summary>
        /// 门店销售状态
        /// </summary>
        public int saleFlag { get; set; }
        
        string virtualStoreName;
        /// <summary>
        /// 虚拟门店名称
        /// </summary>
        public string VirtualStoreName
        {
            get 
            {
                return virtualStoreName;
            }
            set 
            {
                virtualStoreName = value;
            }
        }

        /// <summary>
        /// 门店支持的其他配置
        /// </summary>
        public List<string> SupportCfgList = new List<string>();
        /// <summary>
        ///门店地址
        /// </summary>
        public string address { get; set; }
        /// <summary>
        ///经度
        /// </summary>
        public string longitude { get; set; }
        /// <summary>
        /// 门店的纬度
        /// </summary>
        public string latitude { get; set; }
        /// <summary>
        /// 门店的距离
        /// </summary>
        public double distance { get; set; }

        /// <summary>
        /// 门店地域划分
        /// </summary>
        public string storeRegionRouting { get; set; }

        /// <summary>
        /// Splits storeRegionRouting on '/' and returns the segments from last to first, skipping
        /// index 0 and empty segments: "/1/2/3" splits into ["","1","2","3"] and gives
        /// ["3","2","1"]. A null or empty routing, or one with fewer than three segments such as
        /// "1/2", returns null rather than a list.
        /// </summary>
        public List<string> StroeAreaIDList
        {
            get
            {
                List<string> areaIDList = null;
                if (!string.IsNullOrEmpty(storeRegionRouting))
                {
                    string[] arrStroeAreaIDList = storeRegionRouting.Split(new char[] { '/' });
                    if (arrStroeAreaIDList != null && arrStroeAreaIDList.Count() > 2)
                    {
                        areaIDList = new List<string>();
                        for (int i = arrStroeAreaIDList.Count() - 1; i > 0; i--)
                        {
                            if (!string.IsNullOrEmpty(arrStroeAreaIDList[i]))
                            {
                                areaIDList.Add(arrStroeAreaIDList[i]);
                            }
                        }
                    }
                }
                return areaIDList;
            }
        }

        /// <summary>
        /// 门店类型 0药店 1体检会所
        /// </summary>
        public int type { get; set; }
        /// <summary>
        /// 门店服务状态 0在线 1休息
        /// </summary>
        public int serviceStatus { get; set; }
        /// <summary>
        /// 是否是健康门户
        /// </summary>
        public int isHealthMall { get; set; }

        NearStoreSpecial nearStoreSpecial;
        /// <summary>
        /// 买药App特有数据
        /// </summary>
        public NearStoreSpecial NearStoreSpecial
        {
            // Creates an empty NearStoreSpecial on first read, so FromNearStore can assign payType
            // and storeType directly; after Clear sets the field to null, the next read creates a
            // new one.
            get
            {
                if (nearStoreSpecial==null)
                {
                    nearStoreSpecial = new NearStoreSpecial();
                }
                return nearStoreSpecial;
            }
            set
            {
                nearStoreSpecial = value;
            }
        }

        PcStoreSpecial pcStoreSpecial;
        /// <summary>
        /// PC端门店特有数据
        /// </summary>
        public PcStoreSpecial PcStoreSpecial
        {
            // Created on first read like NearStoreSpecial; Clear and ClearEx leave this object in
            // place.
            get
            {
                if (pcStoreSpecial==null)
                {
                    pcStoreSpecial = new PcStoreSpecial();
                }
                return pcStoreSpecial;
            }
            set
            {
                pcStoreSpecial = value;
            }
        }

        /// <summary>
        /// 是否显示通知业务
        /// </summary>
        public bool IsNotice { get; set; }

        /// <summary>
        /// 通知内容
        /// </summary>
        public string notice { get; set; }

        /// <summary>
        /// 通知附件路径
        /// </summary>
        public string file { get; set; }

        /// <summary>
        /// 是否使用常用药
        /// </summary>
        public bool IsUseCommonDrugs
        {
            get
            {
                bool r = false;
                // True only when SupportCfgList holds the exact, case-sensitive string
                // "UseCommonDrugs"; a null or empty list gives false.
                if (SupportCfgList != null && SupportCfgList.Count > 0 && SupportCfgList.Contains("UseCommonDrugs"))
                {
                    r = true;
                }
                return r;
            }
        }

        /// <summary>
        /// 药店查询的药品类型 0：登记药； 1：常用药
        /// </summary>
        public int DrugQueryType
        {
            get
            {
                int r = 0;
                if (IsUseCommonDrugs)
                {
                    r = 1;
                }
                return r;
            }
        }

        /// <summary>
        /// 从wcf转为发起会话用的 storeDepart
        /// </summary>
        public long ID { get; set; } = -1;

        /// <summary>
        /// 医保专用：药店的虚拟chainId
        /// </summary>
        long m_virtChainId;
        /// <summary>
        /// Only ClearEx resets this, to 0, while ID and chainID reset to -1.
        /// </summary>
        public long VirtChainId
        {
            get { return m_virtChainId; }
            set { m_virtChainId = value; }
        }

        public void FromNearStore(Store store)
        {
            // Prefers storeId when it is positive and otherwise takes storeid as is; storeId 0
            // with storeid 57 gives ID 57.
            if (store.storeId > 0)
            {
                ID = store.storeId;
            }
            else
            {
                ID = store.storeid;
            }
            // When BusinessDmn.Instance.IsWxQuickPres() is true the name goes only to
            // VirtualStoreName, otherwise only to storeName; the other name keeps its previous
            // value.
            if (BusinessDmn.Instance.IsWxQuickPres())
            {
                VirtualStoreName = store.cnName;
            }
            else
            {
                storeName = store.cnName;
            }
            chainID = store.chainId;
            address = store.addr;
            latitude = store.latitude;
            longitude = store.longitude;
            distance = store.distance;
            type = store.type;
            serviceStatus = store.serviceStatus;
            saleFlag = store.saleFlag;
            NearStoreSpecial.payType = store.payType;
            NearStoreSpecial.storeType = store.storeType;
            isHealthMall = store.isHealthMall;
        }

        public Store ToNearStore()
        {
            Store store = new Store();
            // ID goes into both storeId and storeid, so passing the Store back through
            // FromNearStore yields the same ID whichever branch it takes.
            store.storeId = store.storeid = this.ID;
            // cnName comes from storeName, not VirtualStoreName, so a name that FromNearStore put
            // into VirtualStoreName is not carried back.
            store.cnName = this.storeName;
            store.chainId = this.chainID;
            store.addr = this.address;
            store.latitude = this.latitude;
            store.longitude = this.longitude;
            store.distance = this.distance;
            store.type = this.type;
            store.serviceStatus = this.serviceStatus;
            store.saleFlag = this.saleFlag;
            store.payType = NearStoreSpecial.payType;
            store.storeType = NearStoreSpecial.storeType;
            store.isHealthMall = this.isHealthMall;
            return store;
        }

        public void FromPcStore(PcStore store)
        {
            // Copies only these six fields; ID, coordinates, distance, type, serviceStatus and
            // NearStoreSpecial keep their current values.
            storeName = store.storeName;
            chainID = store.chainId;
            address = store.storeAddr;
            saleFlag = store.saleFlag;
            isHealthMall = store.isHealthMall;
            storeRegionRouting = store.storeRegionRouting;
        }

        /// <summary>
        /// 清空数据
        /// </summary>
        public void Clear()
        {
            // Resets ID and chainID to -1, the same values the properties start with.
            ID = -1;
            chainID = -1;
            storeName = "";
            saleFlag = 0;
            address = "";
            longitude = "";
            latitude = "";
            distance = 0;
            type =  0;
            serviceStatus = 0;
            notice = "";
            file = "";
            IsNotice = false;
            storeRegionRouting = "";
            // Dropping the reference makes the next read create a new empty object;
            // VirtualStoreName, PcStoreSpecial, SupportCfgList and VirtChainId are not reset here.
            NearStoreSpecial = null;
            // Logged after the reset, so the logged storeId is always -1.
            PelveNo.Instance.WriteLog(string.Format("set storeId StoreDmn.Clear ,storeId={0}", this.ID), PelveNoTypeEnum.None);
        }

        public void ClearEx()
        {
            // Runs Clear first, so ClearEx writes two log lines, then also empties SupportCfgList
            // and sets VirtChainId to 0.
            Clear();
            SupportCfgList.Clear();
            VirtChainId = 0;
            PelveNo.Instance.WriteLog(string.Format("set storeId StoreDmn.ClearEx ,storeId={0}", this.ID), PelveNoTypeEnum.None);
        }
    }
}
