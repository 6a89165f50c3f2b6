/*
 * Extends ComboBox with a hint text block and a switch between an editable text box and a
 * read-only text block, all found by name in the control template. Three dependency properties
 * carry the hint text, the hint brush and the editable flag. Their change callbacks update the
 * template parts once those parts have been found, and OnApplyTemplate pushes the current values
 * when the parts appear. A value set before or after the template is applied therefore reaches the
 * screen either way. In editable mode the drop-down toggle shrinks to a narrow strip on the right.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace RALTEVEX.ChatUI
{
    /// <summary>
    /// The template is expected to supply these named parts; any part that is missing or of another
    /// type is left null and the code skips it.
    /// </summary>
    [TemplatePart(Name = HintName, Type = typeof(TextBlock))]
    [TemplatePart(Name = NonModifiableContentName, Type = typeof(TextBlock))]
    [TemplatePart(Name = ModifiableContentName, Type = typeof(TextBox))]
    [TemplatePart(Name = DropDownButtonName, Type = typeof(ToggleButton))]
    public class EnhancedCombox : ComboBox
    {

        private const string HintName = "Hint";
        private const string NonModifiableContentName = "NonModifiableContent";
        private const string ModifiableContentName = "ModifiableContent";
        private const string DropDownButtonName = "DropDownButton";
        /// <summary>
        /// Template parts cached by OnApplyTemplate; they stay null until a template is applied,
        /// which is why every change callback checks them before use.
        /// </summary>
        private TextBlock hint;
        private TextBlock NonModifiableElement;
        private TextBox ModifiableElement;
        private ToggleButton DropDownButton;

        public event EventHandler TextChanged;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The current hint values are copied in here because their change callbacks may have
            // fired before this part existed.
            hint = Template.FindName(HintName, this) as TextBlock;
            if (null != hint)
            {
                hint.Text = HintText;
                hint.Foreground = HintForeGround;
            }

            NonModifiableElement = Template.FindName(NonModifiableContentName, this) as TextBlock;
            ModifiableElement = Template.FindName(ModifiableContentName, this) as TextBox;
            if (ModifiableElement != null)
            {
                ModifiableElement.Visibility = CanModiftSelectContent ? Visibility.Visible : Visibility.Collapsed;
                // Two-way binding to the ComboBox's own Text with the PropertyChanged trigger, so
                // each keystroke in the box updates Text at once rather than on focus loss, and
                // Text set from code shows in the box.
                ModifiableElement.SetBinding(TextBox.TextProperty,
                    new Binding("Text")
                    {
                        Source = this,
                        Mode = BindingMode.TwoWay,
                        UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                    });
                // Re-raises the inner TextBox's TextChanged as this control's TextChanged, passing
                // the TextBox as sender along with its event args; nothing is raised when no
                // handler is attached.
                ModifiableElement.TextChanged += (sender, e) =>
                {
                    if (null != TextChanged)
                    {
                        TextChanged(sender, e);
                    }
                };
            }
            if (null != NonModifiableElement)
            {
                NonModifiableElement.Visibility = CanModiftSelectContent ? Visibility.Collapsed : Visibility.Visible;
            }
            DropDownButton = Template.FindName(DropDownButtonName, this) as ToggleButton;
            // Only the editable case resizes the button here; in read-only mode the template's own
            // sizing is kept until the flag changes.
            if (CanModiftSelectContent && null != DropDownButton)
            {
                DropDownButton.Width = 24;
                DropDownButton.HorizontalAlignment = HorizontalAlignment.Right;
            }
        }

        /// <summary>
        /// Registers the dependency properties whose static readonly fields are assigned here. The
        /// style key override makes WPF look for a default style keyed by this type instead of
        /// ComboBox's.
        /// </summary>
        static EnhancedCombox()
        {
            // The default hint brush is black built from RGB 0,0,0, and the default hint text is
            // null.
            HintForeGroundProperty = DependencyProperty.Register("HintForeGround", typeof(Brush), typeof(EnhancedCombox), new PropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0)), OnHintForeGroundChange));
            HintTextProperty = DependencyProperty.Register("HintText", typeof(string), typeof(EnhancedCombox), new PropertyMetadata(null, OnHintTextChange));
            CanModiftSelectContentProperty = DependencyProperty.Register("CanModiftSelectContent", typeof(bool), typeof(EnhancedCombox), new PropertyMetadata(false, IsModiftSelectContent));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EnhancedCombox), new FrameworkPropertyMetadata(typeof(EnhancedCombox)));
        }

        public Brush HintForeGround
        {
            get
            {
                return (Brush)GetValue(HintForeGroundProperty);
            }
            set
            {
                SetValue(HintForeGroundProperty, value);
            }
        }

        public static readonly DependencyProperty HintForeGroundProperty;
        private static void OnHintForeGroundChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EnhancedCombox ctrl = sender as EnhancedCombox;
            if (null != ctrl?.hint)
            {
                ctrl.hint.Foreground = ctrl.HintForeGround;
            }
        }

        public string HintText
        {
            get
            {
                return (string)GetValue(HintTextProperty);
            }
            set
            {
                SetValue(HintTextProperty, value);
            }
        }

        public static readonly DependencyProperty HintTextProperty;
        private static void OnHintTextChange(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EnhancedCombox ctrl = sender as EnhancedCombox;
            if (null != ctrl?.hint)
            {
                ctrl.hint.Text = ctrl.HintText;
            }
        }
        
        public bool CanModiftSelectContent
        {
            get
            {
                return (bool)GetValue(CanModiftSelectContentProperty);
            }
            set
            {
                SetValue(CanModiftSelectContentProperty, value);
            }
        }

        public static readonly DependencyProperty CanModiftSelectContentProperty;
        /// <summary>
        /// Runs on every change of CanModiftSelectContent and keeps the two content parts mutually
        /// exclusive: true shows the TextBox and collapses the TextBlock, false does the reverse.
        /// </summary>
        private static void IsModiftSelectContent(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            EnhancedCombox ctrl = sender as EnhancedCombox;
            if (null != ctrl)
            {
                if (null != ctrl.ModifiableElement)
                {
                    ctrl.ModifiableElement.Visibility = ctrl.CanModiftSelectContent ? Visibility.Visible : Visibility.Collapsed;
                }
                if (ctrl.NonModifiableElement != null)
                {
                    ctrl.NonModifiableElement.Visibility = ctrl.CanModiftSelectContent ? Visibility.Collapsed : Visibility.Visible;
                }
                if (ctrl.DropDownButton != null)
                {
                    if (ctrl.CanModiftSelectContent)
                    {
                        ctrl.DropDownButton.Width = 24;
                        ctrl.DropDownButton.HorizontalAlignment = HorizontalAlignment.Right;
                    }
                    else
                    {
                        // Switching back to read-only gives the button the control's Width and
                        // stretches it across the control; if Width was never set it is NaN, which
                        // WPF treats as auto, so Stretch alone decides the size.
                        ctrl.DropDownButton.Width = ctrl.Width;
                        ctrl.DropDownButton.HorizontalAlignment = HorizontalAlignment.Stretch;
                    }
                }
            }
        }
    }
}
