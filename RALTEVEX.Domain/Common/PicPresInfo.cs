/*
 * Picture-prescription data. DispatcherPicPresInfo holds a business, its store and a list of
 * picture id/url pairs. PicPresBusinessInfo takes these over through CopyFromDispatcherPic and
 * adds customer fields. PicturePercent pairs a file name with a percent value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace RALTEVEX.Domain.Common
{
    public class PicturePercent
    {
        public string fileName;
        public double percent;
    }

    [DataContract]
    public class PicPresBusinessInfo
    {
        [DataMember]
        public string openId { get; set; }
        [DataMember]
        public string businessId { get; set; }
        [DataMember]
        public string storeName { get; set; }
        [DataMember]
        public Int64 storeId { get; set; }
        [DataMember]
        public List<string> imgList { get; set; }
        [DataMember]
        public string custAge { get; set; }
        [DataMember]
        public string custName { get; set; }
        [DataMember]
        public string custSex { get; set; }
        [DataMember]
        public List<PicPresImageInfo> imgIdAndUrlList { get; set; }

        /// <summary>
        /// Copies the business id and the store id and name. imgIdAndUrlList becomes the same list
        /// object as src.imgList, not a copy. imgList is a new list of the urls in the same order,
        /// so [{a,u1},{b,u2}] gives ["u1","u2"]. openId and the customer fields keep their values.
        /// A null src.imgList makes Select throw ArgumentNullException.
        /// </summary>
        public void CopyFromDispatcherPic(DispatcherPicPresInfo src)
        {
            businessId = src.businessId;
            storeId = src.storeId;
            storeName = src.storeName;
            imgIdAndUrlList = src.imgList;
            imgList = src.imgList.Select(d => d.url).ToList();
        }
    }

    [DataContract]
    public class DispatcherPicPresInfo
    {
        [DataMember]
        public string businessId { get; set; }
        [DataMember]
        public Int64 storeId { set; get; }
        [DataMember]
        public string storeName { set; get; }
        [DataMember]
        public List<PicPresImageInfo> imgList { set; get; }
    }

    [DataContract]
    public class PicPresImageInfo
    {
        [DataMember]
        public string picId { set; get; }
        [DataMember]
        public string url { set; get; }
    }

}
