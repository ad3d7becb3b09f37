/*
 * Implements an integer spinner whose long Value is kept between Minimum and Maximum by a coerce
 * callback. Buttons, arrow keys and typed text all feed into Value. Each effective change of Value
 * runs the property-changed callback, which rewrites the inner text box and raises ValueChanged.
 * The step methods also rewrite the box themselves and raise IncreaseActionCalled or
 * DecreaseActionCalled. The _userActionInProgress flag is set only around button and typed-text
 * handling, so only those paths can beep when coercion clamps a value.
 */
namespace ca.veltania.wpf.Controls
{

using System;
using System.ComponentModel;
using System.Media;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

/// <summary>
/// Interaction logic for NumericUpDown.xaml
/// </summary>
public partial class NumericUpDown : UserControl
{
    #region Enums
    /// <summary>
    /// Selects how a step moves Value: Addition adds or subtracts Step, while Multiplication
    /// multiplies by Step or divides by it.
    /// </summary>
    public enum UpDownJumpType
    {
        Addition,
        Multiplication
    }
    #endregion

    #region Declared Variables
    /// <summary>
    /// True only while a button or typed-text handler runs; HandleValueCoerced reads it to decide
    /// whether a clamp may beep.
    /// </summary>
    private bool _userActionInProgress;
    /// <summary>
    /// Accepts an optional leading minus followed by one or more digits, with no '+', spaces or
    /// decimal point; e.g. "-42" matches but "4.2" and " 42" do not.
    /// </summary>
    private readonly Regex _integerRegex = new Regex(@"^-?[\d]+$");
    #endregion

    #region Constructors
    public NumericUpDown()
    {
        this.InitializeComponent();
        // The changed callback does not run for the default value, so the initial 0 is written
        // into the box here, after InitializeComponent has created ValueTextBox.
        this.ValueTextBox.Text = this.Value.ToString();
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Defaults to one star share (1*) of the available width.
    /// </summary>
    public static readonly DependencyProperty TextBoxWidthProperty = DependencyProperty.Register
        (
            "TextBoxWidth",
            typeof(GridLength),
            typeof(NumericUpDown),
            new PropertyMetadata(new GridLength(1, GridUnitType.Star))
        );

    public GridLength TextBoxWidth
    {
        get { return (GridLength)this.GetValue(TextBoxWidthProperty); }
        set { this.SetValue(TextBoxWidthProperty, value); }
    }
   
    /// <summary>
    /// Defaults to a fixed width of 22 device-independent pixels.
    /// </summary>
    public static readonly DependencyProperty ButtonsWidthProperty = DependencyProperty.Register
        (
            "ButtonsWidth",
            typeof(GridLength),
            typeof(NumericUpDown),
            new PropertyMetadata(new GridLength(22))
        );

    public GridLength ButtonsWidth
    {
        get { return (GridLength)this.GetValue(ButtonsWidthProperty); }
        set { this.SetValue(ButtonsWidthProperty, value); }
    }

    public static readonly DependencyProperty TextBoxFontStyleProperty = DependencyProperty.Register
        (
            "TextBoxFontStyle",
            typeof(Style),
            typeof(NumericUpDown),
            new PropertyMetadata()
        );

    public Style TextBoxFontStyle
    {
        get { return (Style)this.GetValue(TextBoxFontStyleProperty); }
        set { this.SetValue(TextBoxFontStyleProperty, value); }
    }

    /// <summary>
    /// On by default; a clamp beeps only when this is true, a user action is in progress and the
    /// control is not in the designer.
    /// </summary>
    public static readonly DependencyProperty BeepOnValueCoercedProperty = DependencyProperty.Register
        (
            "BeepOnValueCoerced",
            typeof(bool),
            typeof(NumericUpDown),
            new PropertyMetadata(true)
        );

    public bool BeepOnValueCoerced
    {
        get { return (bool)this.GetValue(BeepOnValueCoercedProperty); }
        set { this.SetValue(BeepOnValueCoercedProperty, value); }
    }

    /// <summary>
    /// Coercion clamps the value into [Minimum, Maximum] first, and the changed callback runs only
    /// if the coerced result differs from the previous value.
    /// </summary>
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
        "Value",
        typeof(long),
        typeof(NumericUpDown),
        new UIPropertyMetadata(0L, UpdateValueOnPropertyChanged, HandleValueCoerced));

    public long Value
    {
        get { return (long)GetValue(ValueProperty); }
        set { SetValue(ValueProperty, value); }
    }
        
    /// <summary>
    /// The change callbacks for Minimum and Maximum do nothing, so a new bound does not adjust the
    /// current Value; it applies the next time Value is set.
    /// </summary>
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
        "Minimum",
        typeof(long),
        typeof(NumericUpDown),
        new UIPropertyMetadata(0L, HandleMinimumChanged));

    public long Minimum
    {
        get { return (long)this.GetValue(MinimumProperty); }
        set { this.SetValue(MinimumProperty, value); }
    }
        
    /// <summary>
    /// Defaults to long.MaxValue, which leaves the upper end effectively open.
    /// </summary>
    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
        "Maximum",
        typeof(long),
        typeof(NumericUpDown),
        new UIPropertyMetadata(long.MaxValue, HandleMaximumChanged));

    public long Maximum
    {
        get { return (long)this.GetValue(MaximumProperty); }
        set { this.SetValue(MaximumProperty, value); }
    }
        
    /// <summary>
    /// Amount added or subtracted, or factor multiplied or divided by, per step; defaults to 1.
    /// </summary>
    public static readonly DependencyProperty StepProperty = DependencyProperty.Register(
        "Step",
        typeof(long),
        typeof(NumericUpDown),
        new UIPropertyMetadata(
            1L));

    public long Step
    {
        get { return (long)this.GetValue(StepProperty); }
        set { this.SetValue(StepProperty, value); }
    }
        
    public static readonly DependencyProperty JumpTypeProperty = DependencyProperty.Register(
        "JumpType",
        typeof(UpDownJumpType),
        typeof(NumericUpDown),
        new UIPropertyMetadata(UpDownJumpType.Addition));

    public UpDownJumpType JumpType
    {
        get { return (UpDownJumpType)this.GetValue(JumpTypeProperty); }
        set { this.SetValue(JumpTypeProperty, value); }
    }
        
    /// <summary>
    /// These routed event fields are private, so outside code subscribes only through the CLR event
    /// wrappers below; all three events bubble up the element tree.
    /// </summary>
    private static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
        "ValueChanged",
        RoutingStrategy.Bubble,
        typeof(RoutedEventHandler), typeof(NumericUpDown));

    private static readonly RoutedEvent IncreaseActionCalledEvent = EventManager.RegisterRoutedEvent(
        "IncreaseActionCalled",
        RoutingStrategy.Bubble,
        typeof(RoutedEventHandler), typeof(NumericUpDown));

    private static readonly RoutedEvent DecreaseActionCalledEvent = EventManager.RegisterRoutedEvent(
        "DecreaseActionCalled",
        RoutingStrategy.Bubble,
        typeof(RoutedEventHandler), typeof(NumericUpDown));
        
    public event RoutedEventHandler ValueChanged
    {
        add
        {
            this.AddHandler(ValueChangedEvent, value);
        }
        remove
        {
            this.RemoveHandler(ValueChangedEvent, value);
        }
    }

    public event RoutedEventHandler IncreaseActionCalled
    {
        add
        {
            this.AddHandler(IncreaseActionCalledEvent, value);
        }
        remove
        {
            this.RemoveHandler(IncreaseActionCalledEvent, value);
        }
    }

    public event RoutedEventHandler DecreaseActionCalled
    {
        add
        {
            this.AddHandler(DecreaseActionCalledEvent, value);
        }
        remove
        {
            this.RemoveHandler(DecreaseActionCalledEvent, value);
        }
    }

    /// <summary>
    /// Runs on every effective change of Value from any source, including bindings, and raises
    /// ValueChanged only after the text box already shows the new number.
    /// </summary>
    private static void UpdateValueOnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
        var nud = sender as NumericUpDown;
        nud.ValueTextBox.Text = nud.Value.ToString();
        nud.RaiseEvent(new RoutedEventArgs(ValueChangedEvent));
    }

    /// <summary>
    /// Clamps out-of-range values, e.g. 120 with Maximum 100 becomes 100. SetCurrentValue from
    /// inside coercion re-enters this callback with an in-range value, so it does not recurse
    /// further, and it keeps a binding on Value in place.
    /// </summary>
    private static object HandleValueCoerced(DependencyObject sender, object basevalue)
    {
        var nud = sender as NumericUpDown;
        var value = (long)basevalue;

        if (value > nud.Maximum)
        {
            if (nud.BeepOnValueCoerced && nud._userActionInProgress && !DesignerProperties.GetIsInDesignMode(nud))
            {
                SystemSounds.Beep.Play();
            }
            value = nud.Maximum;
            nud.SetCurrentValue(ValueProperty, nud.Maximum);
        }
        else if (value < nud.Minimum)
        {
            if (nud.BeepOnValueCoerced && nud._userActionInProgress && !DesignerProperties.GetIsInDesignMode(nud))
            {
                SystemSounds.Beep.Play();
            }
            value = nud.Minimum;
            nud.SetCurrentValue(ValueProperty, nud.Minimum);
        }
        return value;
    }

    private static void HandleMinimumChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
    }

    private static void HandleMaximumChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
    }
    #endregion

    #region Events Handling
    /// <summary>
    /// Wired to LostFocus, not TextChanged: the text commits only when focus leaves. Non-integer
    /// text keeps the old Value, and the box is always rewritten with the coerced Value. Text that
    /// matches the pattern but exceeds the long range keeps the old Value too.
    /// </summary>
    private void HandleTextChanged(object sender, RoutedEventArgs e)
    {
        // The flag is set before Value is assigned, so an out-of-range typed number, e.g. 500 with
        // Maximum 100, beeps while it is clamped to 100.
        this._userActionInProgress = true;
        var view = (TextBox)sender;

        if (this._integerRegex.IsMatch(view.Text) && long.TryParse(view.Text, out long typedValue))
        {
            this.Value = typedValue;
        }
        view.Text = this.Value.ToString();

        this._userActionInProgress = false;
    }

    private void HandleIncreaseAction(object sender, RoutedEventArgs e)
    {
        // The flag brackets the step so any clamp it triggers may beep, and it is reset afterwards
        // so later programmatic sets stay silent.
        this._userActionInProgress = true;
        this.CalculateValue_Positive();
        this._userActionInProgress = false;
    }

    private void HandleDecreaseAction(object sender, RoutedEventArgs e)
    {
        this._userActionInProgress = true;
        this.CalculateValue_Negative();
        this._userActionInProgress = false;
    }

    /// <summary>
    /// Lets top-row digits, numeric-pad digits, Up and Down through and marks every other key
    /// handled, so keys such as minus, Backspace or Delete are stopped here.
    /// </summary>
    private void HandleTextboxKeyChanged(object sender, KeyEventArgs e)
    {
        if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Up || e.Key == Key.Down)
        {
            return;
        } 

        e.Handled = true;
    }

    /// <summary>
    /// Arrow keys step the value but do not set _userActionInProgress, so a clamp here never beeps.
    /// </summary>
    private void HandleTextboxKeyUp(object sender, KeyEventArgs e)
    {
        // At the bound itself no step is tried; below it, CalculateValue_Positive still refuses a
        // step that would overshoot.
        if (e.Key == Key.Up && Value < Maximum)
        {
            this.CalculateValue_Positive();
            return;
        }

        if (e.Key == Key.Down && Value > Minimum)
        {
            this.CalculateValue_Negative();
        }
    }

    /// <summary>
    /// Moves only when the result stays within Maximum, otherwise Value is left unchanged; e.g.
    /// Value 95, Step 10, Maximum 100 stays 95. IncreaseActionCalled is raised even when Value did
    /// not change. The sum or product is compared as a decimal, so it cannot wrap near
    /// long.MaxValue.
    /// </summary>
    private void CalculateValue_Positive()
    {
        if (this.JumpType == UpDownJumpType.Addition)
        {
            if ((decimal)this.Value + this.Step <= this.Maximum)
            {
                this.Value += Step;
            }
        }
        else if (this.JumpType == UpDownJumpType.Multiplication && (decimal)this.Value * this.Step <= this.Maximum)
        {
            this.Value *= Step;
        }
            
        // The box is written even when Value did not move, because the changed callback rewrites
        // it only on an actual change.
        this.ValueTextBox.Text = this.Value.ToString();
        this.RaiseEvent(new RoutedEventArgs(IncreaseActionCalledEvent));
    }

    /// <summary>
    /// Mirrors CalculateValue_Positive for the lower bound. Addition subtracts Step only if the
    /// result stays at or above Minimum; e.g. Value 5, Step 10, Minimum 0 stays 5. Multiplication
    /// uses long integer division, which truncates toward zero; e.g. Value 7, Step 2 gives 3.
    /// DecreaseActionCalled is raised whether or not Value changed.
    /// </summary>
    private void CalculateValue_Negative()
    {
        if (this.JumpType == UpDownJumpType.Addition)
        {
            if (this.Value - this.Step >= Minimum)
            {
                this.Value -= Step;
            }
        }
        else if (this.JumpType == UpDownJumpType.Multiplication && this.Value / this.Step >= Minimum)
        {
            this.Value /= Step;
        }

        this.ValueTextBox.Text = this.Value.ToString();
        this.RaiseEvent(new RoutedEventArgs(DecreaseActionCalledEvent));
    }

    private void HandleTextboxGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
        // Selecting everything on focus lets the next digit typed replace the whole number instead
        // of being inserted into it.
        this.ValueTextBox.SelectAll();
    }

    #endregion

    #region Visuals Manipulation
    /// <summary>
    /// Declared without override, so it hides the inherited FontSize: it takes effect only through
    /// a NumericUpDown-typed reference, and it changes only the inner text box.
    /// </summary>
    public double FontSize
    {
        get { return this.ValueTextBox.FontSize; }
        set { this.ValueTextBox.FontSize = value; }
    }
    #endregion
}

}
