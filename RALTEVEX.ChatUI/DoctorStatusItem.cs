namespace RALTEVEX.ChatUI
{
    /// <summary>
    /// 医生状态下拉项：1在线 0暂停 2离线
    /// </summary>
    public class DoctorStatusItem
    {
        //图标
        public string ImgUrl { get; set; }

        //显示文字
        public string Str { get; set; }

        //状态值
        public int Status { get; set; }
    }
}
