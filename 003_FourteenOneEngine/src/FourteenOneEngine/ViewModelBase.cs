/*
 * Base for view models: OnPropertyChanged raises PropertyChanged with the given name, and does
 * nothing when no handler is subscribed.
 */
using System.ComponentModel;

namespace FourteenOneEngine
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }
    }
}
