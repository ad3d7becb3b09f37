// Stand-in for the ColorPickerWPF package, which the package registry does not serve: one dialog
// that lets the user mix a colour from its red, green and blue parts and returns it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ColorPickerWPF
{
    public class ColorPickerWindow : Window
    {
        private readonly Slider[] _sliders = new Slider[3];
        private readonly Border _preview = new Border { Height = 40, Margin = new Thickness(4) };

        private ColorPickerWindow(Color initial)
        {
            Title = "Choose a colour";
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var panel = new StackPanel { Width = 260, Margin = new Thickness(8) };
            byte[] parts = { initial.R, initial.G, initial.B };
            string[] names = { "Red", "Green", "Blue" };
            for (int i = 0; i < 3; i++)
            {
                panel.Children.Add(new TextBlock { Text = names[i] });
                _sliders[i] = new Slider { Minimum = 0, Maximum = 255, Value = parts[i], IsSnapToTickEnabled = true, TickFrequency = 1 };
                _sliders[i].ValueChanged += (sender, e) => _preview.Background = new SolidColorBrush(SelectedColor);
                panel.Children.Add(_sliders[i]);
            }
            _preview.Background = new SolidColorBrush(SelectedColor);
            panel.Children.Add(_preview);
            var ok = new Button { Content = "OK", IsDefault = true, Margin = new Thickness(4) };
            ok.Click += (sender, e) => DialogResult = true;
            panel.Children.Add(ok);
            panel.Children.Add(new Button { Content = "Cancel", IsCancel = true, Margin = new Thickness(4) });
            Content = panel;
        }

        private Color SelectedColor =>
            Color.FromRgb((byte)_sliders[0].Value, (byte)_sliders[1].Value, (byte)_sliders[2].Value);

        /// <summary>
        /// Shows the dialog starting from the given colour; true and the chosen colour on OK.
        /// </summary>
        public static bool ShowDialog(Color initial, out Color color)
        {
            var window = new ColorPickerWindow(initial) { Owner = Application.Current?.MainWindow };
            bool chosen = window.ShowDialog() == true;
            color = chosen ? window.SelectedColor : initial;
            return chosen;
        }
    }
}
