/*
 * Image utilities: applying a rotate/flip chosen by an image property, stamping a verdict label
 * with a circle and a boxed name (plus an optional reason) onto a picture, checking whether a
 * bitmap holds more than one color, and capturing a full-page picture of a WinForms WebBrowser.
 * The stamping methods turn the input into a WPF BitmapSource and draw it with overlays at fixed
 * coordinates into a DrawingVisual. That visual is rendered at the source's pixel size and DPI and
 * JPEG-encoded, then either saved or handed back. GDI handles from GetHbitmap are released through
 * DeleteObject in finally blocks. The stamping and content-check methods report failure by
 * returning false rather than throwing.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Brushes = System.Windows.Media.Brushes;
using Color = System.Drawing.Color;
using Pen = System.Windows.Media.Pen;
using Point = System.Windows.Point;
using SystemFonts = System.Windows.SystemFonts;

namespace Common.Tools
{
    public class ImageHelper
    {
        /// <summary>
        /// GetHbitmap returns a GDI bitmap handle that the caller owns, so each handle must be
        /// passed to this import once the WPF copy has been built.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// 旋转图片，使得只得横竖显示正常
        /// </summary>
        /// <param name="img"></param>
        public static void AutoRotatePicture(ref System.Drawing.Image img)
        {
            int orientation = 0;

            // Every property is scanned, so if the id occurs more than once, the first byte of the
            // last match wins; with no match, orientation stays 0.
            foreach (PropertyItem p in img.PropertyItems)
            {
                if (p.Id == 0x0112)
                {
                    orientation = p.Value[0];
                }
            }

            // Values 1 and 0, or anything above 8, leave the image as it is; for example a value
            // of 6 rotates 90 degrees clockwise with no flip. The image is changed in place
            // through RotateFlip.
            switch (orientation)
            {
                case 1:
                    break;
                case 2:
                    img.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    break;
                case 3:
                    img.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    break;
                case 4:
                    img.RotateFlip(RotateFlipType.Rotate180FlipX);
                    break;
                case 5:
                    img.RotateFlip(RotateFlipType.Rotate90FlipX);
                    break;
                case 6:
                    img.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    break;
                case 7:
                    img.RotateFlip(RotateFlipType.Rotate270FlipX);
                    break;
                case 8:
                    img.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    break;
            }
        }

        /// <summary>
        /// 在图片中添加文字
        /// </summary>
        /// <param name="imagePath"></param>
        public static bool CombinePicture(string sourceImagePath,int type, string pharName, ref string savePath)
        {
            try
            {
                BitmapSource sourceImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(sourceImagePath, UriKind.Relative));
                // Sized with the source's pixel dimensions and DPI so the rendered output keeps
                // the input's pixel size.
                RenderTargetBitmap render = new RenderTargetBitmap(sourceImage.PixelWidth, sourceImage.PixelHeight, sourceImage.DpiX, sourceImage.DpiY, PixelFormats.Default);
                // The first label is used only when type is 1; every other value gets the second
                // label, drawn bold at size 60 in red.
                FormattedText fText = new FormattedText((type == 1 ? "  通过  " : "不通过"), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 60, Brushes.Red);
                FormattedText pText = new FormattedText(pharName, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 32, Brushes.Red);

                DrawingVisual drawVisual = new DrawingVisual();
                DrawingContext dContext = drawVisual.RenderOpen();
                // Width and Height are device-independent units. Because the render target uses
                // the same DPI, they map back to the full pixel size: a 2000-pixel-wide image at
                // 192 DPI has Width 1000, which renders as 2000 pixels again.
                dContext.DrawImage(sourceImage, new Rect(0, 0, sourceImage.Width, sourceImage.Height));

                double drawWidth = 60;
                double drawHeight = 115;
                dContext.DrawText(fText, new Point(drawWidth, drawHeight));
                // Centered at (150,150) with radius 100, the circle spans 50 to 250 on both axes
                // and so surrounds the label drawn at (60,115).
                dContext.DrawEllipse(null, new Pen(System.Windows.Media.Brushes.Red, 8), new System.Windows.Point(100 + 50, 100 + 50), 100, 100);//对勾圈

                // Centers the name text: for an 800-unit-wide image and a 200-unit-wide text, x is
                // 400 - 100 = 300.
                double drawWidth1 = (sourceImage.Width / 2d) - (pText.Width / 2d);
                double drawHeight1 = (sourceImage.Height / 2d) - (pText.Height / 2d);
                dContext.DrawText(pText, new Point(drawWidth1, drawHeight1));
                // The frame pads the centered text by 4 units on each side horizontally and 2
                // units vertically.
                dContext.DrawRectangle(null, new Pen(System.Windows.Media.Brushes.Red, 2), new Rect(drawWidth1 - 4, drawHeight1 - 2, pText.Width + 8, pText.Height + 4));
                // The context must be closed before Render; drawing commands are only committed to
                // the visual when it closes.
                dContext.Close();

                render.Render(drawVisual);
                JpegBitmapEncoder jpegBitmap = new JpegBitmapEncoder();
                jpegBitmap.Frames.Add(BitmapFrame.Create(render));
                // A relative folder, so it resolves against the process's current working
                // directory.
                if (!System.IO.Directory.Exists(@"TempPcPres\"))
                {
                    System.IO.Directory.CreateDirectory(@"TempPcPres\");
                }
                // Example: "pics\a.png" yields "TempPcPres\a_comb.png"; the original extension is
                // kept even though the bytes written are JPEG.
                savePath = @"TempPcPres\" + System.IO.Path.GetFileNameWithoutExtension(sourceImagePath) +"_comb"+System.IO.Path.GetExtension(sourceImagePath);
                // Create truncates any existing file, so no trailing bytes from an older file
                // stay after the new JPEG data.
                System.IO.FileStream stream = System.IO.File.Create(savePath);
                jpegBitmap.Save(stream);
                stream.Flush();
                stream.Dispose();

                return true;
            }
            catch (Exception ex)
            {
                // Any failure returns false; if the failure happens after the save path is built,
                // the caller's savePath has already been updated.
                return false;
            }
        }

        /// <summary>
        /// 将bitmap 转换为bitmapsource  
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="type">1：通过  2：拒绝</param>
        /// <param name="pharName">药店名称</param>
        public static bool CombinePicture(System.Drawing.Bitmap bitmapSource,int type, string pharName,string reason,string savePath)
        {
             System.IO.FileStream stream = null;
            IntPtr ih = IntPtr.Zero; 
            // The handle is taken before the try so the finally block can always release it once
            // it exists.
            ih = bitmapSource.GetHbitmap();
            try
            {  
                BitmapSource sourceImage = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ih, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                RenderTargetBitmap render = new RenderTargetBitmap(sourceImage.PixelWidth, sourceImage.PixelHeight, sourceImage.DpiX, sourceImage.DpiY, PixelFormats.Default);
                // For type 1 both the label and the circle are dark green; for every other type
                // both are red.
                FormattedText fText = new FormattedText((type == 1 ? "  通过  " : "不通过"), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 30, type == 1? System.Windows.Media.Brushes.DarkGreen : Brushes.Red);
                FormattedText pText = new FormattedText(pharName, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 16, Brushes.Red);
                // The reason text is always built, but it is empty when there is no reason and is
                // drawn only inside the check below.
                FormattedText cauText = new FormattedText((string.IsNullOrEmpty(reason) ? "" : "审核理由："+reason), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 16, Brushes.Red);

                DrawingVisual drawVisual = new DrawingVisual();
                DrawingContext dContext = drawVisual.RenderOpen();
                dContext.DrawImage(sourceImage, new Rect(0, 0, sourceImage.Width, sourceImage.Height));

                double drawWidth = 50;
                double drawHeight =  50;  
                dContext.DrawText(fText, new Point(drawWidth, drawHeight)); 
                // Centered at (92,65) with radius 50, the circle spans x 42 to 142 and y 15 to
                // 115, around the label at (50,50).
                dContext.DrawEllipse(null, new Pen(type == 1 ? System.Windows.Media.Brushes.DarkGreen : System.Windows.Media.Brushes.Red, 8), new System.Windows.Point(92, 50 + 15), 50, 50);//对勾圈

                double drawWidth1 = (sourceImage.Width / 2d) - (pText.Width / 2d);
                double drawHeight1 = (sourceImage.Height / 2d) - (pText.Height / 2d);

                dContext.DrawText(pText, new Point(drawWidth1, drawHeight1));
                dContext.DrawRectangle(null, new Pen(System.Windows.Media.Brushes.Red, 2), new Rect(drawWidth1 - 4, drawHeight1 - 2, pText.Width + 8, pText.Height + 4));
                if (!string.IsNullOrEmpty(reason))
                {
                    double cauWidth = 180;
                    double cauHeight = 60;
                    // Placed at x 180, to the right of the circle's edge at x 142.
                    dContext.DrawText(cauText, new Point(cauWidth,cauHeight));
                }
                dContext.Close();

                render.Render(drawVisual);
                JpegBitmapEncoder jpegBitmap = new JpegBitmapEncoder();
                var frame = BitmapFrame.Create(render);
                jpegBitmap.Frames.Add(frame);
                // Create truncates any existing file at savePath, so no old tail bytes remain.
                stream = System.IO.File.Create(savePath);
                jpegBitmap.Save(stream);
                jpegBitmap.Frames.Clear();
                render.Clear();
                render = null;
                sourceImage = null;
                stream.Flush(); 
                // The stream is disposed and the GDI handle freed in the finally block, after this
                // return value is set.
                return true;
            }
            catch (Exception ex)
            {
                return false;
            } 
            finally
            {
                // Runs on both success and failure, so the handle from GetHbitmap is released on
                // every path that got past the call.
                if (ih != IntPtr.Zero)
                {
                    DeleteObject(ih);
                }
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// 将bitmap 转换为bitmapsource  
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="type">1：通过  2：拒绝</param>
        /// <param name="pharName">药店名称</param>
        public static bool CombinePictureNotWrite(System.Drawing.Bitmap bitmapSource, int type, string pharName, string reason, string savePath,ref JpegBitmapEncoder jpegBitmapEncoder)
        {
            System.IO.FileStream stream = null;
            IntPtr ih = IntPtr.Zero;
            ih = bitmapSource.GetHbitmap();
            try
            {
                BitmapSource sourceImage = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(ih, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                RenderTargetBitmap render = new RenderTargetBitmap(sourceImage.PixelWidth, sourceImage.PixelHeight, sourceImage.DpiX, sourceImage.DpiY, PixelFormats.Default);
                FormattedText fText = new FormattedText((type == 1 ? "  通过  " : "不通过"), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 30, type == 1 ? System.Windows.Media.Brushes.DarkGreen : Brushes.Red);
                FormattedText pText = new FormattedText(pharName, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 16, Brushes.Red);
                FormattedText cauText = new FormattedText((string.IsNullOrEmpty(reason) ? "" : "审核理由："+reason), System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(SystemFonts.MessageFontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), 16, Brushes.Red);

                DrawingVisual drawVisual = new DrawingVisual();
                DrawingContext dContext = drawVisual.RenderOpen();
                dContext.DrawImage(sourceImage, new Rect(0, 0, sourceImage.Width, sourceImage.Height));

                double drawWidth = 50;
                double drawHeight =  50;  
                dContext.DrawText(fText, new Point(drawWidth, drawHeight));
                dContext.DrawEllipse(null, new Pen(type == 1 ? System.Windows.Media.Brushes.DarkGreen : System.Windows.Media.Brushes.Red, 8), new System.Windows.Point(92, 50 + 15), 50, 50);//对勾圈

                double drawWidth1 = (sourceImage.Width / 2d) - (pText.Width / 2d);
                double drawHeight1 = (sourceImage.Height / 2d) - (pText.Height / 2d);

                dContext.DrawText(pText, new Point(drawWidth1, drawHeight1));
                dContext.DrawRectangle(null, new Pen(System.Windows.Media.Brushes.Red, 2), new Rect(drawWidth1 - 4, drawHeight1 - 2, pText.Width + 8, pText.Height + 4));

                if (!string.IsNullOrEmpty(reason))
                {
                    double cauWidth = 180;
                    double cauHeight = 60;
                    dContext.DrawText(cauText, new Point(cauWidth, cauHeight));
                }
                dContext.Close();

                render.Render(drawVisual);
                JpegBitmapEncoder jpegBitmap = new JpegBitmapEncoder();
                var frame = BitmapFrame.Create(render);
                jpegBitmap.Frames.Add(frame);
                // Assigned only on success, so on failure the caller's encoder variable keeps its
                // previous value.
                jpegBitmapEncoder = jpegBitmap;
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (ih != IntPtr.Zero)
                {
                    DeleteObject(ih);
                }
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }

        /// <summary>
        /// 判断图片是否有内容
        /// </summary>
        /// <param name="bitmap">图片</param>
        /// <returns>true 有内容  false 无内容</returns>
        public static bool IsPictureHasContent(System.Drawing.Bitmap bitmap)
        { 
            try
            {
                // GetPixel returns ARGB-built colors, which never compare equal to Color.Empty, so
                // the first pixel visited becomes the reference color.
                Color firstPixel = System.Drawing.Color.Empty;
                for (int x = 0; x < bitmap.Width; x++)
                {
                    for (int y = 0; y < bitmap.Height; y++)
                    {
                        Color pixel = bitmap.GetPixel(x, y);
                        // Scans column by column and returns true at the first pixel that differs
                        // from the reference. A single-color bitmap or a 0x0 bitmap returns false,
                        // and so does any exception.
                        if (firstPixel == Color.Empty)
                        {
                            firstPixel = pixel;
                        }
                        else if (pixel != firstPixel)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 获取浏览器图片
        /// </summary>
        /// <param name="browser"></param>
        /// <returns></returns>
        public static System.Drawing.Bitmap GetBrowserImage(System.Windows.Forms.WebBrowser browser)
        {
            // The original height is kept because the control is stretched below and must be put
            // back afterwards.
            int beginHeight = browser.Height;//记录原来的尺寸
            DateTime dtnow = DateTime.Now;
            // Polls for up to about 15 seconds, pumping messages so loading can progress, and the
            // capture runs even if loading never completes.
            while (browser.ReadyState != System.Windows.Forms.WebBrowserReadyState.Complete)
            {//wait load complete
                if ((DateTime.Now - dtnow).TotalSeconds > 15)
                { break; }
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            // Grows the control to the page's full scroll height so the snapshot covers the whole
            // document, not only the visible part.
            browser.Height = browser.Document.Body.ScrollRectangle.Height;//可视范围变成滚动条的范围
            WebControlImage.Snapshot ss = new WebControlImage.Snapshot();
            // The capture rectangle uses the enlarged height, so its size matches the full page as
            // measured above.
            System.Drawing.Bitmap bit = ss.TakeSnapshot(browser.ActiveXInstance, new System.Drawing.Rectangle(0, 0, browser.Width, browser.Height)); //截取可见区域图片  

            browser.Height = beginHeight;
            return bit;
        }
    }
}
