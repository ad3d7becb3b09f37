/*
 * Attached bool that moves keyboard focus from a binding or setter. Setting it true focuses the
 * element, and setting it false moves focus to the next element in tab order. The callback runs
 * only when the value actually changes.
 */
using System.Windows;
using System.Windows.Input;

namespace io.veltania.wpf.Attached
{
  public static class FrameworkElementProperties
  {
    public static bool GetHasFocus(DependencyObject dependencyObject)
      => (bool)dependencyObject.GetValue(HasFocusProperty);

    public static void SetHasFocus(DependencyObject dependencyObject, bool value)
      => dependencyObject.SetValue(HasFocusProperty, value);

    public static DependencyProperty HasFocusProperty =
      DependencyProperty.RegisterAttached(
        "HasFocus", typeof(bool), typeof(FrameworkElementProperties),
        new UIPropertyMetadata(false, OnHasFocusChanged));

    public static void OnHasFocusChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
    {
      var uiElement = dependencyObject as UIElement;
      if ((bool)args.NewValue)
      {
        uiElement.Focus();
      }
      else
      {
        // Clearing the flag passes focus forward, as Tab would.
        uiElement.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
      }
    }
  }
}
