/*
 * Holds one process-wide list of the drugs chosen in the current business, reached through
 * Instance.
 */
using System.Collections.ObjectModel;
using System.Threading;

namespace RALTEVEX.Domain.Common
{
    /// <summary>
    /// 当前业务已选的药品, 选药和搜索页面按它恢复勾选状态
    /// </summary>
    public class DrugInfoDmn
    {
        #region 单例
        private static object SyncRoot = new object();
        private static DrugInfoDmn instance = null;
        public static DrugInfoDmn Instance
        {
            get
            {
                // Every access takes the lock, so the null check and the creation run as one step
                // and only one instance is ever made.
                lock (SyncRoot)
                {
                    if (instance == null)
                    {
                        Interlocked.CompareExchange(ref instance, new DrugInfoDmn(), null);
                    }
                }
                return instance;
            }
        }
        #endregion

        public ObservableCollection<DrugItem> SelectedDrugs { get; set; } = new ObservableCollection<DrugItem>();
    }
}
