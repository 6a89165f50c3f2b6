using RALTEVEX.Domain;
using RALTEVEX.Domain.Common;
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Linq;

namespace RALTEVEX.ChatUI
{
    /// <summary>
    /// 信息交互区的文字颜色
    /// </summary>
    public enum FontColorType
    {
        Black = 0,
        Red = 1,
    }

    /// <summary>
    /// 信息交互区(BusinessDmn.InformationItems)中带标题的卡片
    /// </summary>
    public class InformationItemBase : ObservableObject
    {
        public InformationItemBase()
        {
        }

        public InformationItemBase(string title, bool isExpanded, string tag)
        {
            Title = title;
            IsExpanded = isExpanded;
            Tag = tag;
        }

        //标题
        public string Title { get; set; }

        //是否展开
        public bool IsExpanded { get; set; }

        //附加标识
        public string Tag { get; set; }
    }

    /// <summary>
    /// 用户上传图片卡片
    /// </summary>
    public class InformationUpLoadImageItem : InformationItemBase
    {
        public List<UpLoadImage> ImageUrls { get; set; } = new List<UpLoadImage>();

        /// <summary>
        /// 信息交互区中已有的上传图片卡片
        /// </summary>
        public static List<InformationUpLoadImageItem> GetUpLoadImageItemList()
        {
            return BusinessDmn.Instance.InformationItems.OfType<InformationUpLoadImageItem>().ToList();
        }
    }

    /// <summary>
    /// 用户体检报告卡片
    /// </summary>
    public class InfoMedicalExaminationReport : InformationItemBase
    {
        public InfoMedicalExaminationReport(string title, bool isExpanded, string tag) : base(title, isExpanded, tag)
        {
        }
    }

    /// <summary>
    /// 药品列表卡片
    /// </summary>
    public class InformationDrugsItem : InformationItemBase
    {
        public InformationDrugsItem(List<DrugItem> drugs, string title, bool isExpanded, string tag) : base(title, isExpanded, tag)
        {
            Drugs = drugs ?? new List<DrugItem>();
        }

        public List<DrugItem> Drugs { get; set; }
    }

    /// <summary>
    /// 用户业务带来的DTP药品卡片
    /// </summary>
    public class InformationDtpItem : InformationDrugsItem
    {
        public InformationDtpItem(List<DrugItem> drugs, string title, bool isExpanded, string tag) : base(drugs, title, isExpanded, tag)
        {
        }

        //业务类型名称
        public string BusinessTypeName { get; set; }
    }

    /// <summary>
    /// 推荐药品卡片
    /// </summary>
    public class InfoPushDrugItem : InformationDrugsItem
    {
        public InfoPushDrugItem(List<DrugItem> drugs, string title, bool isExpanded, string tag) : base(drugs, title, isExpanded, tag)
        {
        }
    }

    /// <summary>
    /// 系统提示: 谁(Name/UserType)在什么状态(Status)请求哪种对讲(TalkType)
    /// </summary>
    public class InformationSystemPromptItem : ObservableObject
    {
        public string Name { get; set; }

        public string UserType { get; set; }

        public string Status { get; set; }

        public string TalkType { get; set; }
    }

    /// <summary>
    /// 系统消息
    /// </summary>
    public class InformationSysMessageItem : ObservableObject
    {
        public string Message { get; set; }

        public FontColorType FontColor { get; set; } = FontColorType.Black;
    }
}
