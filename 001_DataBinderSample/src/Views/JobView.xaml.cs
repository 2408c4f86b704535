/*
 * Code-behind for the job view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace DataBinderSample.Views
{
	public partial class JobView
	{
		public JobView()
		{
			InitializeComponent();
		}
	}
}
