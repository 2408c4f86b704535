/*
 * Holds a job's description and monthly salary for binding, raising PropertyChanged from each
 * setter only when the stored value actually changes.
 */
namespace DataBinderSample.ViewModels
{
	public sealed class JobViewModel : ViewModel
	{
		string _description;
		decimal _monthlySalary;

		public decimal MonthlySalary
		{
			get => _monthlySalary;
			set
			{
				if (MonthlySalary == value) return;

				_monthlySalary = value;

				OnPropertyChanged(nameof(MonthlySalary));
			}
		}

		public string Description
		{
			get => _description;
			set
			{
				if (Description == value) return;

				_description = value;

				OnPropertyChanged(nameof(Description));
			}
		}

		public JobViewModel(string description, decimal monthlySalary)
		{
			// Assigns through the setters, so notifications are raised, though nothing can have
			// subscribed yet.
			Description = description;
			MonthlySalary = monthlySalary;
		}
	}
}
