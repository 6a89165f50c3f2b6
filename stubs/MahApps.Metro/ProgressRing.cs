// Stand-in for the ProgressRing control of the MahApps.Metro toolkit: a busy indicator that
// shows a turning ring while IsActive is true and nothing while it is false.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]
[assembly: XmlnsPrefix("http://metro.mahapps.com/winfx/xaml/controls", "mah")]

namespace MahApps.Metro.Controls
{
    public class ProgressRing : UserControl
    {
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            "IsActive", typeof(bool), typeof(ProgressRing),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsActiveChanged));

        private readonly Ellipse ring = new Ellipse();

        private readonly RotateTransform rotate = new RotateTransform();

        public ProgressRing()
        {
            MinWidth = 20;
            MinHeight = 20;
            // The ring colour is fixed here and Foreground is ignored, unlike MahApps, whose ring
            // is drawn in its Foreground brush.
            ring.Stroke = new SolidColorBrush(Color.FromRgb(0x41, 0xB1, 0xE1));
            ring.StrokeThickness = 4;
            // A dashed ring, so that the turning can be seen.
            ring.StrokeDashArray = new DoubleCollection(new double[] { 6, 2 });
            ring.RenderTransformOrigin = new Point(0.5, 0.5);
            ring.RenderTransform = rotate;
            Content = ring;
            UpdateState();
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ProgressRing)d).UpdateState();
        }

        private void UpdateState()
        {
            if (IsActive)
            {
                ring.Visibility = Visibility.Visible;
                DoubleAnimation turn = new DoubleAnimation(0, 360, new Duration(TimeSpan.FromSeconds(1.2)));
                turn.RepeatBehavior = RepeatBehavior.Forever;
                rotate.BeginAnimation(RotateTransform.AngleProperty, turn);
            }
            else
            {
                rotate.BeginAnimation(RotateTransform.AngleProperty, null);
                ring.Visibility = Visibility.Collapsed;
            }
        }
    }
}
