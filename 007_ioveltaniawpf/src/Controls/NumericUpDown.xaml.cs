/*
 * A spin-box control holding a long Value between Minimum and Maximum. The value can be edited by
 * typing, with the up and down buttons, or with the arrow keys. Every write to Value passes
 * through a coerce callback that clamps it to the range and, when isFromUserAction is set, can
 * beep; the changed callback then rewrites the text box and raises ValueChanged. The lost-focus
 * and button handlers set isFromUserAction only for the duration of their work, so only their
 * clamps can beep. A step either adds or subtracts Step, or multiplies or divides by it. Each step
 * raises IncreaseActionCalled or DecreaseActionCalled, even when the value did not move.
 */
using System;
using System.ComponentModel;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Text.RegularExpressions;

namespace io.veltania.wpf.Controls {
    /// <summary>
    /// Interaction logic for NumericUpDown.xaml
    /// </summary>
    public partial class NumericUpDown : UserControl {
        public static readonly DependencyProperty TextBoxWidthProperty =
            DependencyProperty.Register(nameof(TextBoxWidth), typeof(GridLength), typeof(NumericUpDown),
                new PropertyMetadata(new GridLength(1, GridUnitType.Star)));

        public GridLength TextBoxWidth {
            get => (GridLength)GetValue(TextBoxWidthProperty);
            set => SetValue(TextBoxWidthProperty, value);
        }

        public static readonly DependencyProperty ButtonsWidthProperty =
            DependencyProperty.Register(nameof(ButtonsWidth), typeof(GridLength), typeof(NumericUpDown),
                new PropertyMetadata(new GridLength(22, GridUnitType.Pixel)));

        public GridLength ButtonsWidth {
            get => (GridLength)GetValue(ButtonsWidthProperty);
            set => SetValue(ButtonsWidthProperty, value);
        }

        public static readonly DependencyProperty TextBoxFontStyleProperty =
            DependencyProperty.Register(nameof(TextBoxFontStyle), typeof(Style), typeof(NumericUpDown));

        public Style TextBoxFontStyle {
            get => (Style)GetValue(TextBoxFontStyleProperty);
            set => SetValue(TextBoxFontStyleProperty, value);
        }

        /// <summary>
        /// Default true. A beep also requires that the clamp came from user input and that the
        /// control is not in the designer.
        /// </summary>
        public static readonly DependencyProperty BeepOnValueCoercedProperty =
            DependencyProperty.Register(nameof(BeepOnValueCoerced), typeof(bool), typeof(NumericUpDown),
                new PropertyMetadata(true));

        public bool BeepOnValueCoerced {
            get => (bool)GetValue(BeepOnValueCoercedProperty);
            set => SetValue(BeepOnValueCoercedProperty, value);
        }

        #region Value

        /// <summary>
        /// Default 0, which lies inside the default range of 0 to long.MaxValue.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(long), typeof(NumericUpDown),
                new UIPropertyMetadata(0L, OnValuePropertyChanged, OnValuePropertyCoerceCallback));

        public long Value {
            get => (long)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        #region event RoutedValueEvent (fire after OnValuePropertyChanged)
        // Create a custom routed event by first registering a RoutedEventID
        // This event uses the bubbling routing strategy
        private static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NumericUpDown));

        // Provide CLR accessors for the event
        public event RoutedEventHandler ValueChanged {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }
        #endregion event RoutedValueEvent

        #region event IncreaseActionCalled (fire after IncreaseAction)
        // Create a custom routed event by first registering a RoutedEventID
        // This event uses the bubbling routing strategy
        private static readonly RoutedEvent IncreaseActionCalledEvent = EventManager.RegisterRoutedEvent(
            "IncreaseActionCalled", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NumericUpDown));

        // Provide CLR accessors for the event
        public event RoutedEventHandler IncreaseActionCalled {
            add => AddHandler(IncreaseActionCalledEvent, value);
            remove => RemoveHandler(IncreaseActionCalledEvent, value);
        }
        #endregion event IncreaseActionCalled


        #region event DecreaseActionCalled (fire after DecreaseAction)
        // Create a custom routed event by first registering a RoutedEventID
        // This event uses the bubbling routing strategy
        private static readonly RoutedEvent DecreaseActionCalledEvent = EventManager.RegisterRoutedEvent(
            "DecreaseActionCalled", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NumericUpDown));

        // Provide CLR accessors for the event
        public event RoutedEventHandler DecreaseActionCalled {
            add => AddHandler(DecreaseActionCalledEvent, value);
            remove => RemoveHandler(DecreaseActionCalledEvent, value);
        }
        #endregion event DecreaseActionCalled

        /// <summary>
        /// Runs after coercion with the clamped value, and WPF calls it only when the effective
        /// value actually changed, so ValueChanged is not raised for a write of the same number.
        /// </summary>
        private static void OnValuePropertyChanged(
            DependencyObject target,
            DependencyPropertyChangedEventArgs e)
        {
            NumericUpDown thisCtrl = target as NumericUpDown;
            thisCtrl.TextBoxValue.Text = thisCtrl.Value.ToString();

            thisCtrl.RaiseEvent(new RoutedEventArgs(ValueChangedEvent));
        }

        /// <summary>
        /// Example with Minimum 0 and Maximum 100: 150 is stored as 100, -5 as 0, and 42 passes
        /// unchanged.
        /// </summary>
        private static object OnValuePropertyCoerceCallback(
            DependencyObject target,
            object value)
        {
            NumericUpDown thisCtrl = target as NumericUpDown;
            long val = (long)value;

            /* beep when value is corrected (if desired) */
            if (val > thisCtrl.Maximum) {
                if (thisCtrl.BeepOnValueCoerced && thisCtrl.isFromUserAction && !DesignerProperties.GetIsInDesignMode(thisCtrl)) {
                    SystemSounds.Beep.Play();
                }
                val = thisCtrl.Maximum;
                thisCtrl.SetCurrentValue(ValueProperty, thisCtrl.Maximum);
            }
            else if (val < thisCtrl.Minimum) {
                if (thisCtrl.BeepOnValueCoerced && thisCtrl.isFromUserAction && !DesignerProperties.GetIsInDesignMode(thisCtrl)) {
                    SystemSounds.Beep.Play();
                }
                val = thisCtrl.Minimum;
                thisCtrl.SetCurrentValue(ValueProperty, thisCtrl.Minimum);
            }
            return val;
        }
        #endregion Value

        #region Minimum

        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register(nameof(Minimum), typeof(long), typeof(NumericUpDown),
                new UIPropertyMetadata(0L, OnMinimumPropertyChangedCallback));

        public long Minimum {
            get => (long)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        /// <summary>
        /// Value is not re-coerced here, so a new Minimum takes effect on the next write to Value.
        /// </summary>
        private static void OnMinimumPropertyChangedCallback(
            DependencyObject target,
            DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion Minimum

        #region Maximum

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(long), typeof(NumericUpDown),
                new UIPropertyMetadata(long.MaxValue, OnMaximumPropertyChangedCallback));

        public long Maximum {
            get => (long)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        /// <summary>
        /// Value is not re-coerced here, so a new Maximum takes effect on the next write to Value.
        /// </summary>
        private static void OnMaximumPropertyChangedCallback(
            DependencyObject target,
            DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion Maximum

        #region Step

        /// <summary>
        /// Default 1; in Multiplication mode a Step of 1 leaves Value unchanged in both directions.
        /// </summary>
        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register(
                "Step", typeof(long), typeof(NumericUpDown),
                new UIPropertyMetadata(1L));

        public long Step {
            get => (long)GetValue(StepProperty);
            set => SetValue(StepProperty, value);
        }
        #endregion Step

        #region JumpType

        /// <summary>
        /// Addition adds or subtracts Step; Multiplication multiplies by Step or divides by it with
        /// integer division.
        /// </summary>
        public enum UpDownJumpType {
            Addition,
            Multiplication
        }

        public static readonly DependencyProperty JumpTypeProperty =
            DependencyProperty.Register(
                "JumpType", typeof(UpDownJumpType), typeof(NumericUpDown),
                new UIPropertyMetadata(UpDownJumpType.Addition));

        public UpDownJumpType JumpType {
            get => (UpDownJumpType)GetValue(JumpTypeProperty);
            set => SetValue(JumpTypeProperty, value);
        }
        #endregion JumpType

        /// <summary>
        /// True only while the lost-focus or button handler runs; the coerce callback reads it to
        /// decide whether to beep.
        /// </summary>
        private bool isFromUserAction;

        /// <summary>
        /// Accepts an optional leading minus followed by digits only, so a plus sign, spaces and
        /// group separators make the text invalid.
        /// </summary>
        private readonly Regex valueRegEx = new Regex("^-?\\d+$");

        public NumericUpDown()
        {
            InitializeComponent();
            // The changed callback does not run for the default value, so the initial text is
            // written here.
            TextBoxValue.Text = Value.ToString();
        }

        #region UI Events
        /// <summary>
        /// Text that does not match, or is beyond the long range, is dropped. The box is rewritten
        /// with the current Value, which also shows any clamp applied.
        /// </summary>
        private void TextBoxValue_LostFocus(object sender, RoutedEventArgs e)
        {
            isFromUserAction = true;
            TextBox textBox = (TextBox)sender;
            string text = textBox.Text;
            // Example with Maximum 100: typing 250 assigns 250, coercion stores 100, and the next
            // line shows 100 in the box.
            if (valueRegEx.IsMatch(text) && long.TryParse(text, out long typedValue)) {
                Value = typedValue;
            }
            textBox.Text = Value.ToString();
            // Cleared so that later writes from code never beep.
            isFromUserAction = false;
        }

        private void Increase_Click(object sender, RoutedEventArgs e)
        {
            isFromUserAction = true;
            IncreaseAction();
            isFromUserAction = false;
        }

        private void Decrease_Click(object sender, RoutedEventArgs e)
        {
            isFromUserAction = true;
            DecreaseAction();
            isFromUserAction = false;
        }

        /// <summary>
        /// Marks every key other than the digit row, the numpad digits, Up and Down as handled in
        /// the preview phase, so the KeyUp handler below receives only those keys.
        /// </summary>
        private void TextBoxValue_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key < Key.D0 || e.Key > Key.D9) {
                if (e.Key < Key.NumPad0 || e.Key > Key.NumPad9) {
                    if (e.Key != Key.Up && e.Key != Key.Down) {
                        e.Handled = true;
                    }
                }
            }
        }
        #endregion UI Events

        private void TextBoxValue_KeyUp(object sender, KeyEventArgs e)
        {
            // This path leaves isFromUserAction false, unlike the button handlers.
            if (e.Key == Key.Up) {
                if (Value < Maximum) {
                    IncreaseAction();
                }
            }
            else {
                if (e.Key == Key.Down) {
                    if (Value > Minimum) {
                        DecreaseAction();
                    }
                }
            }
        }

        private void IncreaseAction()
        {
            // In both modes, a step that would pass Maximum is skipped, not clamped: with Value
            // 95, Step 10 and Maximum 100, Value stays 95.
            if (JumpType == UpDownJumpType.Addition) {
                // The sum is computed in decimal, so it cannot overflow long before the
                // comparison.
                if ((decimal)Value + Step <= Maximum) {
                    Value += Step;
                }
            }
            else if (JumpType == UpDownJumpType.Multiplication && (decimal)Value * Step <= Maximum) {
                Value *= Step;
            }

            // Also refreshes the text when no step was taken, because the changed callback does
            // not run in that case.
            TextBoxValue.Text = Value.ToString();
            // Raised whether or not Value changed.
            RaiseEvent(new RoutedEventArgs(IncreaseActionCalledEvent));
        }

        private void DecreaseAction()
        {
            if (JumpType == UpDownJumpType.Addition) {
                // Example: with Value 5, Step 10 and Minimum 0, the difference is -5, which is
                // below Minimum, so Value stays 5.
                if (Value - Step >= Minimum) {
                    Value -= Step;
                }
            }
            else if (JumpType == UpDownJumpType.Multiplication && Value / Step >= Minimum) {
                // Integer division truncates toward zero, so Value 7 with Step 2 becomes 3.
                Value /= Step;
            }

            TextBoxValue.Text = Value.ToString();
            RaiseEvent(new RoutedEventArgs(DecreaseActionCalledEvent));
        }

        private void TextBoxValue_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Selecting the whole text on focus lets a typed number replace the old one.
            TextBoxValue.SelectAll();
        }

        /// <summary>
        /// Forwards to the inner text box. Because it hides the inherited FontSize, a write through
        /// a Control or UserControl reference sets the control's own property instead.
        /// </summary>
        public double FontSize {
            set => TextBoxValue.FontSize = value;
            get => TextBoxValue.FontSize;
        }
    }
}
