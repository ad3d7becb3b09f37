/*
 * A content control that switches between showing its content in a label and editing it in a text
 * box, both looked up by name in its control template. A mouse press turns InEditState on and
 * focuses the text box. Enter, or losing keyboard focus, turns it off and copies the text into
 * both the label and Content. Escape turns it off and copies the label's content back into the
 * box, leaving Content unchanged. The template must contain a Label named lblNonEditMode and a
 * TextBox named txtEditMode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace io.veltania.wpf.Controls {
    public class UpdatableLabel : ContentControl {
        public static DependencyProperty InEditStateProperty;

        static UpdatableLabel()
        {
            InEditStateProperty =
                DependencyProperty.Register(nameof(InEditState), typeof(bool), typeof(UpdatableLabel),
                    new FrameworkPropertyMetadata(false, OnInEditStateChanged));
            // The default style is looked up by this type, so the template the handlers search
            // comes from a style keyed on UpdatableLabel.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(UpdatableLabel),
                new FrameworkPropertyMetadata(typeof(UpdatableLabel)));
        }

        public UpdatableLabel()
        {
        }

        public bool InEditState {
            get => (bool)GetValue(InEditStateProperty);
            set => SetValue(InEditStateProperty, value);
        }

        private static void OnInEditStateChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            InEditState = true;
            TextBox? txtEditMode = (TextBox)this.Template.FindName("txtEditMode", this);
            txtEditMode.Focus();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter) {
                InEditState = false;
                Label lblNonEditMode = (Label)Template.FindName("lblNonEditMode", this);
                TextBox txtEditMode = (TextBox)Template.FindName("txtEditMode", this);
                lblNonEditMode.Content = txtEditMode.Text;
                Content = txtEditMode.Text;
            }
            else if (e.Key == Key.Escape) {
                InEditState = false;
                Label lblNonEditMode = (Label)Template.FindName("lblNonEditMode", this);
                TextBox txtEditMode = (TextBox)Template.FindName("txtEditMode", this);
                txtEditMode.Text = (string)lblNonEditMode.Content;
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Lost keyboard focus bubbles up from the inner text box, so clicking elsewhere
            // commits the edit just as Enter does.
            InEditState = false;
            Label lblNonEditMode = (Label)Template.FindName("lblNonEditMode", this);
            TextBox txtEditMode = (TextBox)Template.FindName("txtEditMode", this);
            lblNonEditMode.Content = txtEditMode.Text;
            Content = txtEditMode.Text;
        }
    }
}
