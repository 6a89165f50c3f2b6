using RALTEVEX.Log;
using System;
using System.IO;
using System.Net;
using System.Windows.Media.Imaging;

namespace RALTEVEX.Tools
{
    /// <summary>
    /// 网络图片(头像等)下载
    /// </summary>
    public static class NetImageHelper
    {
        /// <summary>
        /// 同步下载图片，失败返回null
        /// </summary>
        public static BitmapImage GetBitmapImageByUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            try
            {
                using (WebClient client = new WebClient())
                {
                    byte[] data = client.DownloadData(url);
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = new MemoryStream(data);
                    image.EndInit();
                    image.Freeze();
                    return image;
                }
            }
            catch (Exception ex)
            {
                PelveNo.Instance.WriteLog("NetImageHelper GetBitmapImageByUrl " + url, ex);
                return null;
            }
        }
    }
}
