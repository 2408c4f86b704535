/*
 * Holds a person's first and last name and a read-only full name; each setter returns early when
 * the value is unchanged, otherwise stores it and passes its property name to OnPropertyChanged,
 * and the constructor binds FullName to the two names.
 */
using DataBinding;

namespace DataBinderSample.ViewModels
{
	public sealed class PersonViewModel : ViewModel
	{
		string _firstName;
		string _lastName;
		string _fullName;

		public string FirstName
		{
			get => _firstName;
			set
			{
				if (FirstName == value) return;

				_firstName = value;

				OnPropertyChanged(nameof(FirstName));
			}
		}

		public string LastName
		{
			get => _lastName;
			set
			{
				if (LastName == value) return;

				_lastName = value;

				OnPropertyChanged(nameof(LastName));
			}
		}

		public string FullName
		{
			get => _fullName;
			// Only the binding set up in the constructor writes FullName.
			private set
			{
				if (FullName == value) return;

				_fullName = value;

				OnPropertyChanged(nameof(FullName));
			}
		}

		public PersonViewModel()
		{
			// FullName follows both names, so a binding to it follows an edit of either.
			DataBinder.Bind(n => FullName = n, () => FirstName + " " + LastName);
		}
	}
}
