/*
 * Makes the control's DataContext available as a typed ViewModel. The getter returns null whenever
 * the DataContext is not a T.
 */
using System.Windows.Controls;


namespace io.veltania.wpf.Mvvm
{
	public class ViewControl<T> : UserControl where T : class
	{
		public T ViewModel
		{
			get 
			{ 
				return DataContext as T; 
			}
			set 
			{ 
				DataContext = value; 
			}
		}
	}
}
