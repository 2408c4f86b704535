/*
 * Builds the window's state: fixed lists of people and jobs exposed read-only, the current
 * selection of each, and a Payroll text. The constructor fills the private lists and selects the
 * first entries. It then hands DataBinder a setter for Payroll and a function that composes the
 * text from both selections.
 */
using System.Collections.ObjectModel;
using DataBinding;

namespace DataBinderSample.ViewModels
{
	public sealed class MainViewModel : ViewModel
	{
		public ReadOnlyObservableCollection<PersonViewModel> Persons { get; private set; }
		public ReadOnlyObservableCollection<JobViewModel> Jobs { get; private set; }

		PersonViewModel _selectedPerson;
		JobViewModel _selectedJob;

		public PersonViewModel SelectedPerson
		{
			get => _selectedPerson;
			set
			{
				if (SelectedPerson == value) return;

				_selectedPerson = value;

				OnPropertyChanged(nameof(SelectedPerson));
			}
		}

		public JobViewModel SelectedJob
		{
			get => _selectedJob;
			set
			{
				if (SelectedJob == value) return;

				_selectedJob = value;

				OnPropertyChanged(nameof(SelectedJob));
			}
		}

		string _payroll;

		public string Payroll
		{
			get => _payroll;
			set
			{
				if (Payroll == value) return;

				_payroll = value;

				OnPropertyChanged(nameof(Payroll));
			}
		}

		/// <summary>
		/// Backing lists for Persons and Jobs; the read-only wrappers reflect their contents, so
		/// only this class can add items.
		/// </summary>
		readonly ObservableCollection<PersonViewModel> _persons;
		readonly ObservableCollection<JobViewModel> _jobs;

		public MainViewModel()
		{
			_persons = new ObservableCollection<PersonViewModel>();
			_jobs = new ObservableCollection<JobViewModel>();

			Persons = new ReadOnlyObservableCollection<PersonViewModel>(_persons);
			Jobs = new ReadOnlyObservableCollection<JobViewModel>(_jobs);

			_persons.Add(new PersonViewModel
			{
				FirstName = "Qwerty",
				LastName = "Zuiop"
			});
			_persons.Add(new PersonViewModel
			{
				FirstName = "Max",
				LastName = "Mustermann"
			});
			_persons.Add(new PersonViewModel
			{
				FirstName = "Nobody",
				LastName = "Unknown"
			});

			_jobs.Add(new JobViewModel("Programmer", 6000));
			_jobs.Add(new JobViewModel("Designer", 5000));
			_jobs.Add(new JobViewModel("Manager", 10000));

			// The selections must be set before binding, because the payroll function dereferences
			// both and would throw on null.
			SelectedPerson = Persons[0];
			SelectedJob = Jobs[0];

			// For the Programmer at 6000 the text ends in "Month: 6000 - Year: 72000", the yearly
			// figure being twelve times the monthly salary.
			DataBinder.Bind(p => Payroll = p,
				() => "Payroll for " + SelectedPerson.FullName + ":\r\n"
					+ SelectedJob.Description + ": Month: " + SelectedJob.MonthlySalary
					+ " - Year: " + (SelectedJob.MonthlySalary * 12));
		}
	}
}
