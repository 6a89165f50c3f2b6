using System.Collections.Generic;

namespace RALTEVEX.ChatUI.Models
{
    /// <summary>
    /// 药品分类节点：parentId为0的是一级分类，子分类挂在nodes下
    /// </summary>
    public class CategoryInfo
    {
        //父级ID
        public long parentId { get; set; }

        //分类ID
        public long cateId { get; set; }

        //分类名
        public string cateName { get; set; }

        //子分类
        public List<CategoryInfo> nodes { get; set; } = new List<CategoryInfo>();

        public CategoryInfo(long parentId, long cateId, string cateName)
        {
            this.parentId = parentId;
            this.cateId = cateId;
            this.cateName = cateName;
        }
    }
}
