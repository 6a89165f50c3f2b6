/*
 * Exposes the current business's hospital id, read live from BusinessDmn.Instance on each access,
 * and names the web interface's success return code as zero.
 */
using RALTEVEX.Domain;

namespace RALTEVEX.Busi.Manager.Poster
{
    /// <summary>
    /// 内存中的当前业务临时数据
    /// </summary>
    public static class LocalMemoryTempData
    {
        /// <summary>
        /// 当前业务的医院编号(调度分配业务时解析)
        /// </summary>
        public static long HospitalID
        {
            get { return BusinessDmn.Instance.hospitalId; }
        }
    }

    /// <summary>
    /// web接口返回码
    /// </summary>
    public enum FTHResultCode : int
    {
        SUCCESS = 0,
    }
}
