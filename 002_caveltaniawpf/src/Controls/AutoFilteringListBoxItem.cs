/*
 * Wraps an arbitrary data object with a label and an icon for display as a list item. Only the
 * Icon setter raises PropertyChanged, so bound views pick up icon changes but not changes to
 * DataObject or LabelText.
 */
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace ca.veltania.wpf.Controls
{
	public class AutoFilteringListBoxItem : INotifyPropertyChanged
	{
		private object mDataObject;
        private string mLabelText;
		private BitmapImage mIcon;

		public event PropertyChangedEventHandler PropertyChanged;

		public object DataObject
		{
			get { return this.mDataObject; }
			set { mDataObject = value; }
		}

        public string LabelText
        {
            get { return this.mLabelText; }
            set { mLabelText = value; }
        }

		public BitmapImage Icon
		{
			get { return this.mIcon; }
			set
			{
                mIcon = value;
                OnPropertyChanged("Icon");
			}
		}

		protected void OnPropertyChanged(string name)
		{
			// The handler is copied to a local first, so a subscriber detaching after the null
			// check cannot cause a null invocation.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null) {
				handler(this, new PropertyChangedEventArgs(name));
			}
		}


	}
}
