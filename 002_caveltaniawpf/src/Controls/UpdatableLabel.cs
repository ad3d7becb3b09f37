/*
 * Provides a label that switches into editing on a mouse press and back out on Return, Escape or
 * loss of focus, tracked by InEditState. It finds its template parts PART_InputView and
 * PART_DisplayView by name, so any template must supply a TextBox and a Label under those names.
 * Committing copies the input text into both the display label and Content, while Escape copies
 * the label's content back into the input.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ca.veltania.wpf.Controls {
    public class UpdatableLabel : ContentControl {
        public static DependencyProperty InEditStateProperty;

        static UpdatableLabel() {
            InEditStateProperty = DependencyProperty.Register("InEditState", typeof(bool), typeof(UpdatableLabel), new FrameworkPropertyMetadata(false, UpdateValueOnPropertyChanged));
            // Points the default style key at this type so that its theme style, and with it the
            // template holding both parts, is applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UpdatableLabel), new FrameworkPropertyMetadata(typeof(UpdatableLabel)));
        }

        public bool InEditState {
            get { return (bool)GetValue(InEditStateProperty); }
            set { SetValue(InEditStateProperty, value); }
        }

        private static void UpdateValueOnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args) {
        }

        protected override void OnMouseDown(MouseButtonEventArgs e){
            InEditState = true;
            TextBox inputView = (TextBox)Template.FindName("PART_InputView", this);
            inputView.Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            if (e.Key == Key.Return) {
                InEditState = false;
                Label display_view = (Label)this.Template.FindName("PART_DisplayView", this);
                TextBox input_view = (TextBox)this.Template.FindName("PART_InputView", this);
                display_view.Content = input_view.Text;
                Content = input_view.Text;
            }
            else if (e.Key == Key.Escape) {
                InEditState = false;
                Label display_view = (Label)this.Template.FindName("PART_DisplayView", this);
                TextBox input_view = (TextBox)this.Template.FindName("PART_InputView", this);
                input_view.Text = (string)display_view.Content;
            }
        }

        /// <summary>
        /// LostKeyboardFocus bubbles, so focus leaving the inner text box also lands here and
        /// commits the text just as Return does.
        /// </summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e) {
            InEditState = false;
            Label display_view = (Label)this.Template.FindName("PART_DisplayView", this);
            TextBox input_view = (TextBox)this.Template.FindName("PART_InputView", this);
            display_view.Content = input_view.Text;
            Content = input_view.Text;
        }
    }
}
