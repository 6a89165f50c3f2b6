// Plain stand-in for the WebControlImage library, which renders an Internet Explorer ActiveX
// browser into a bitmap. No such renderer exists here: TakeSnapshot gives a blank white bitmap
// of the asked size so that Common.Tools.ImageHelper runs.
using System.Drawing;

namespace WebControlImage
{
    public class Snapshot
    {
        public Bitmap TakeSnapshot(object pUnknown, Rectangle bmpRect)
        {
            Bitmap bitmap = new Bitmap(bmpRect.Width, bmpRect.Height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
            }
            return bitmap;
        }
    }
}
