namespace RALTEVEX.Domain.Common
{
    /// <summary>
    /// 用户上传的一张图片
    /// </summary>
    public class UpLoadImage
    {
        public long picId { get; set; }
        /// <summary>
        /// 文件服务器上的文件名
        /// </summary>
        public string fileName { get; set; }
    }
}
