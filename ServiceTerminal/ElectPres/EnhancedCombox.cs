/*
 * Extends the WPF ComboBox with a hint text block and a switch between an editable text box and a
 * read-only text block for the selected content. OnApplyTemplate looks up four named template
 * parts, pushes the current dependency property values into them and binds the text box back to
 * the control's Text. The property-changed callbacks repeat the same updates later, but only on
 * parts already found, so values set before the template is applied reach the parts through
 * OnApplyTemplate instead. The static constructor points the default style key at this type, so a
 * style keyed by this type must supply the template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Common;

namespace WorkStation.UI.ElectPres
{
    /// <summary>
    /// ComboBox控件
    /// </summary>
    [TemplatePart(Name = "Hint", Type = typeof(TextBlock))]
    [TemplatePart(Name = "NonModifiableContent", Type = typeof(TextBlock))]
    [TemplatePart(Name = "ModifiableContent", Type = typeof(TextBox))]
    [TemplatePart(Name = "DropDownButton", Type = typeof(System.Windows.Controls.Primitives.ToggleButton))]
    public class EnhancedCombox : ComboBox
    {
        /// <summary>
        /// Names looked up in OnApplyTemplate; they must match the x:Name values in the control
        /// template, otherwise the matching field stays null and that feature is skipped.
        /// </summary>
        private const string HintName = "Hint";
        private const string NonModifiableContentName = "NonModifiableContent";
        private const string ModifiableContentName = "ModifiableContent";
        private const string DropDownButtonName = "DropDownButton";

        /// <summary>
        /// Template parts cached by OnApplyTemplate; each stays null until the template is applied,
        /// or for good when the template lacks that part or it has another type, and every user
        /// checks for null first.
        /// </summary>
        private TextBlock hint = null;
        private TextBlock NonModifiableElement = null;
        private TextBox ModifiableElement = null;
        private System.Windows.Controls.Primitives.ToggleButton DropDownButton = null;
        /// <summary>
        /// 当ModifiableElement的值改变时发生
        /// </summary>
        public event EventHandler TextChanged;

        /// <summary>
        /// 应用程序布局重写
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The base call runs first so the ComboBox's own template parts are set up before
            // these lookups.
            base.OnApplyTemplate();
            hint = Template.FindName(HintName, this) as TextBlock;
            if (hint != null)
            {
                // The hint takes the current property values here, because the change callbacks
                // skip the update while hint is still null.
                hint.Text = HintText;
                hint.Foreground = HintForeGround;
            }
            NonModifiableElement = Template.FindName(NonModifiableContentName, this) as TextBlock;
            ModifiableElement = Template.FindName(ModifiableContentName, this) as TextBox;
            if (ModifiableElement != null)
            {
                // Exactly one of the editable box and the read-only block is visible, chosen by
                // CanModiftSelectContent; IsModiftSelectContent applies the same rule on later
                // changes.
                ModifiableElement.Visibility = CanModiftSelectContent ? Visibility.Visible : Visibility.Collapsed;
                // The two-way binding with the PropertyChanged trigger copies each keystroke into
                // this control's Text at once, instead of waiting for the box to lose focus.
                ModifiableElement.SetBinding(TextBox.TextProperty, new Binding("Text") { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

                // Forwards the inner box's change to the public TextChanged event, passing the
                // TextBox as sender and its TextChangedEventArgs unchanged.
                ModifiableElement.TextChanged += delegate(object sender, TextChangedEventArgs e)
                {
                    if (TextChanged != null)
                        TextChanged(sender, e);
                };
            }
            if (NonModifiableElement != null)
            {
                NonModifiableElement.Visibility = CanModiftSelectContent ? Visibility.Collapsed : Visibility.Visible;
            }
            DropDownButton = Template.FindName(DropDownButtonName, this) as System.Windows.Controls.Primitives.ToggleButton;
            // In editable mode the drop-down toggle becomes a 24-wide strip on the right so the
            // text box stays usable; in read-only mode the template's own layout is left as it is
            // here.
            if (CanModiftSelectContent && DropDownButton != null)
            {
                DropDownButton.Width = 24;
                DropDownButton.HorizontalAlignment = HorizontalAlignment.Right;
            }

        }
        /// <summary>
        /// 获取或设置提示信息的前景色
        /// </summary>
        public Brush HintForeGround
        {
            get { return (Brush)GetValue(HintForeGroundProperty); }
            set { SetValue(HintForeGroundProperty, value); }
        }
        /// <summary>
        /// 依赖属性：获取或设置提示信息的前景色
        /// </summary>
        public static readonly DependencyProperty HintForeGroundProperty = DependencyProperty.Register("HintForeGround", typeof(Brush), typeof(EnhancedCombox), new PropertyMetadata(new SolidColorBrush(Color.FromRgb(0, 0, 0)), new PropertyChangedCallback(OnHintForeGroundChange)));
        /// <summary>
        /// Runs on every HintForeGround change, including ones made before the template exists; in
        /// that case hint is null and OnApplyTemplate applies the value later.
        /// </summary>
        private static void OnHintForeGroundChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EnhancedCombox EnhancedCom = sender as EnhancedCombox;
            if (EnhancedCom != null && EnhancedCom.hint != null)
            {
                EnhancedCom.hint.Foreground = EnhancedCom.HintForeGround;
            }
        }
        /// <summary>
        /// 获取或设置提示信息
        /// </summary>
        public string HintText
        {
            get { return (string)GetValue(HintTextProperty); }
            set { SetValue(HintTextProperty, value); }
        }
        /// <summary>
        /// 依赖属性：获取或设置提示信息
        /// </summary>
        public static readonly DependencyProperty HintTextProperty = DependencyProperty.Register("HintText", typeof(string), typeof(EnhancedCombox), new PropertyMetadata(null, new PropertyChangedCallback(OnHintTextChange)));
        /// <summary>
        /// Same pattern as the foreground callback: updates the hint text only once the template
        /// part has been found.
        /// </summary>
        private static void OnHintTextChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EnhancedCombox EnhancedCom = sender as EnhancedCombox;
            if (EnhancedCom != null && EnhancedCom.hint != null)
            {
                EnhancedCom.hint.Text = EnhancedCom.HintText;
            }
        }
        /// <summary>
        /// 获取或设置是否输入值
        /// </summary>
        public bool CanModiftSelectContent
        {
            get { return (bool)GetValue(CanModiftSelectContentProperty); }
            set { SetValue(CanModiftSelectContentProperty, value); }
        }
        /// <summary>
        /// 依赖属性：获取或设置是否输入值
        /// </summary>
        public static readonly DependencyProperty CanModiftSelectContentProperty = DependencyProperty.Register("CanModiftSelectContent", typeof(bool), typeof(EnhancedCombox), new PropertyMetadata(false, new PropertyChangedCallback(IsModiftSelectContent)));
        /// <summary>
        /// Reapplies the editable or read-only switch to the parts already found. Switching back to
        /// read-only gives the toggle the control's Width and stretches it; when Width was never
        /// set it is NaN, which WPF treats as automatic sizing.
        /// </summary>
        private static void IsModiftSelectContent(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EnhancedCombox EnhancedCom = sender as EnhancedCombox;
            if (EnhancedCom != null)
            {
                if (EnhancedCom.ModifiableElement != null)
                {
                    EnhancedCom.ModifiableElement.Visibility = EnhancedCom.CanModiftSelectContent ? Visibility.Visible : Visibility.Collapsed;
                }
                if (EnhancedCom.NonModifiableElement != null)
                {
                    EnhancedCom.NonModifiableElement.Visibility = EnhancedCom.CanModiftSelectContent ? Visibility.Collapsed : Visibility.Visible;
                }
                if (EnhancedCom.DropDownButton != null)
                {
                    if (EnhancedCom.CanModiftSelectContent)
                    {
                        EnhancedCom.DropDownButton.Width = 24;
                        EnhancedCom.DropDownButton.HorizontalAlignment = HorizontalAlignment.Right;
                    }
                    else
                    {
                        EnhancedCom.DropDownButton.Width = EnhancedCom.Width;
                        EnhancedCom.DropDownButton.HorizontalAlignment = HorizontalAlignment.Stretch;
                    }
                }
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        static EnhancedCombox()
        {
            // With this override WPF looks up a style keyed by EnhancedCombox instead of the plain
            // ComboBox style, so the named template parts come from that style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EnhancedCombox), new FrameworkPropertyMetadata(typeof(EnhancedCombox)));
        }
    }

}
