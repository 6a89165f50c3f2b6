/*
 * Plain class with public fields and no data-contract attributes; both ids default to -1, the name
 * to an empty string and type to 0.
 */
using System;

namespace RALTEVEX.Domain.Common
{
    public class DrugCategoryInfo
    {
        //分类ID
        public long cateid = -1;

        //父级ID
        public long supid = -1;

        //分类名
        public String cnname = "";

        //类型0为无，1珍分类
        public int type =0;

    }
}
