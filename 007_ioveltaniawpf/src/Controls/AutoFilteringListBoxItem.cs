/*
 * Carries one entry for AutoFilteringListBox: the text it filters and shows, an icon, and an
 * arbitrary DataObject for the caller. Only setting Icon raises PropertyChanged; changes to
 * LabelText and DataObject are not announced to bindings.
 */
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace io.veltania.wpf.Controls;

public class AutoFilteringListBoxItem : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string name)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public object DataObject
    {
        get; set;
    }

    public string LabelText
    {
        get;
        set;
    }

    public BitmapImage Icon
    {
        get
        {
            return _icon;
        }
        set
        {
            _icon = value;
            OnPropertyChanged("Icon");
        }
    }

    private BitmapImage _icon;

}
