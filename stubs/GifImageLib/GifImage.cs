// Stand-in for the GifImage control of the GifImageLib library: shows the first frame of the
// image named by Source (a GIF or any other format WPF decodes), without animating it.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GifImageLib
{
    public class GifImage : UserControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register(
            "Source", typeof(Uri), typeof(GifImage),
            new FrameworkPropertyMetadata(null, (d, e) => ((GifImage)d).ShowFirstFrame()));

        private readonly Image image = new Image();

        public GifImage()
        {
            image.Stretch = Stretch.Uniform;
            Content = image;
        }

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        private void ShowFirstFrame()
        {
            if (Source == null)
            {
                image.Source = null;
                return;
            }
            BitmapDecoder decoder = BitmapDecoder.Create(Source, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            image.Source = decoder.Frames.Count > 0 ? decoder.Frames[0] : null;
        }
    }
}
