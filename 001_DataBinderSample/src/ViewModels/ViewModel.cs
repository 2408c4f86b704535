/*
 * Base for view models: OnPropertyChanged raises PropertyChanged for a named property and does
 * nothing when no handler is attached.
 */
using System.ComponentModel;

namespace DataBinderSample.ViewModels
{
	public abstract class ViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(string propertyName) 
			=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
