/*
 * Shows an icon and a text label driven by two string dependency properties. Both push the value
 * into their child elements from coerce callbacks rather than change callbacks, then return the
 * value unchanged. The push therefore happens on every coercion, and each coercion of Icon builds
 * a fresh BitmapImage.
 */
namespace RALTEVEX.UCtrl
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// PageStatusControl.xaml 的交互逻辑
    /// </summary>
    public partial class PageStatusControl : UserControl
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(string), typeof(PageStatusControl), new PropertyMetadata("", null, new CoerceValueCallback(IconValueCallback)));
      
        public static readonly DependencyProperty PageStringProperty =
            DependencyProperty.Register("PageString", typeof(string), typeof(PageStatusControl), new PropertyMetadata("", null, new CoerceValueCallback(PageStringValueCallback)));
        BitmapImage bitmap;


        public PageStatusControl()
        {
            InitializeComponent();

        }

        public string Icon
        {
            get { return (string)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// The value must be an absolute URI. A relative or malformed string makes the Uri
        /// constructor throw out of the coercion. A null value skips the update and leaves the
        /// previous image in imgIcon.
        /// </summary>
        private static object IconValueCallback(DependencyObject d, object baseValue)
        {
            if (baseValue != null)
            {
                var pageStatusControl = d as PageStatusControl;
                pageStatusControl.bitmap = new BitmapImage();
                pageStatusControl.bitmap.BeginInit();
                pageStatusControl.bitmap.UriSource = new System.Uri(baseValue.ToString(), System.UriKind.Absolute);
                pageStatusControl.bitmap.EndInit();
                pageStatusControl.imgIcon.Source = pageStatusControl.bitmap;

            }
            return baseValue;
        }

        public string PageString
        {
            get { return (string)GetValue(PageStringProperty); }
            set { SetValue(PageStringProperty, value); }
        }

        /// <summary>
        /// A null value leaves tbPageString showing its previous text, while the property itself
        /// becomes null.
        /// </summary>
        private static object PageStringValueCallback(DependencyObject d, object baseValue)
        {
            if (baseValue != null)
            {
                var pageStatusControl = d as PageStatusControl;
                pageStatusControl.tbPageString.Text = baseValue.ToString();
            }
            return baseValue;
        }
    }
}
