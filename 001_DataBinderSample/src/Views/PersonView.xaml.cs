/*
 * Code-behind for the person view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace DataBinderSample.Views
{
	public partial class PersonView
	{
		public PersonView()
		{
			InitializeComponent();
		}
	}
}
