// Stand-in for the InfoTextBox control of the PixelLab.Wpf library: a TextBox that shows a grey
// hint (TextBoxInfo) while it is empty and has no focus.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PixelLab.Wpf
{
    public class InfoTextBox : TextBox
    {
        public static readonly DependencyProperty TextBoxInfoProperty = DependencyProperty.Register(
            "TextBoxInfo", typeof(string), typeof(InfoTextBox),
            new FrameworkPropertyMetadata(string.Empty, (d, e) => ((InfoTextBox)d).UpdateHint()));

        private Brush ownBackground;

        private bool hintShown;

        public InfoTextBox()
        {
            TextChanged += (s, e) => UpdateHint();
            GotKeyboardFocus += (s, e) => UpdateHint();
            LostKeyboardFocus += (s, e) => UpdateHint();
            Loaded += (s, e) => UpdateHint();
        }

        /// <summary>提示文字，文本为空且无焦点时显示</summary>
        public string TextBoxInfo
        {
            get { return (string)GetValue(TextBoxInfoProperty); }
            set { SetValue(TextBoxInfoProperty, value); }
        }

        private void UpdateHint()
        {
            bool show = string.IsNullOrEmpty(Text) && !IsKeyboardFocused && !string.IsNullOrEmpty(TextBoxInfo);
            if (show)
            {
                if (!hintShown)
                {
                    ownBackground = Background;
                }
                // The hint is painted as the background, so it sits where the text would start.
                TextBlock hint = new TextBlock();
                hint.Text = TextBoxInfo;
                hint.FontSize = FontSize;
                hint.Foreground = Brushes.Gray;
                hint.Margin = new Thickness(2, 0, 0, 0);
                hint.Background = ownBackground ?? Brushes.White;
                VisualBrush brush = new VisualBrush(hint);
                brush.Stretch = Stretch.None;
                brush.AlignmentX = AlignmentX.Left;
                brush.AlignmentY = VerticalContentAlignment == VerticalAlignment.Center ? AlignmentY.Center : AlignmentY.Top;
                // While the hint shows, this stub puts the hint brush in Background, whereas the
                // PixelLab control draws its hint in its template and leaves Background alone.
                Background = brush;
                hintShown = true;
            }
            else if (hintShown)
            {
                Background = ownBackground;
                hintShown = false;
            }
        }
    }
}
