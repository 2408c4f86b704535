/*
 * Creates the main window and gives its bindings a new MainViewModel.
 */
using System.Windows;
using DataBinderSample.ViewModels;

namespace DataBinderSample
{
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			InitializeComponent();
			DataContext = new MainViewModel();
		}
	}
}
