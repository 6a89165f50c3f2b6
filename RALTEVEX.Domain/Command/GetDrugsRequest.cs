namespace RALTEVEX.Domain.Command
{
    /// <summary>
    /// Every numeric field defaults to -1 and searchText to "", so a field left unset can be told
    /// apart from a real 0.
    /// </summary>
    public class GetDrugsRequest : ICommandRequest 
    {
        /// <summary>
        /// 一级类别编号
        /// </summary>
        public long cateId = -1;
        /// <summary>
        /// 检索文本
        /// </summary>
        public string searchText = "";
        /// <summary>
        /// 页数
        /// </summary>
        public int page = -1;
        /// <summary>
        /// 每页行数
        /// </summary>
        public int countPerPage = -1;
        /// <summary>
        /// 是否只获取点击量大于0的药品
        /// </summary>
        public int click = -1;
        /// <summary>
        /// 药店内部编号
        /// </summary>
        public long storeId = -1;
        /// <summary>
        /// 药房连锁编号
        /// </summary>
        public long chainId = -1;
        /// <summary>
        /// 是否在售的标志（0为在售，1为停售）
        /// </summary>
        public int saleFlag = -1;
        /// <summary>
        /// 是否虚拟
        /// </summary>
        public bool bVirtual;
        /// <summary>
        /// Has no default and no description, so it starts as false.
        /// </summary>
        public bool IsGroupByNS;
    }
}
