// Stand-in for Apple's AddressBookUI (Xamarin.iOS's AddressBookUI namespace): the people picker that
// Shared.Contacts presents. What the user does in it (pick a person, or cancel) comes from the host or a test
// through SelectPerson and Cancel.
using System;
using AddressBook;
using UIKit;

namespace AddressBookUI
{
	public class ABPeoplePickerSelectPerson2EventArgs : EventArgs
	{
		public ABPeoplePickerSelectPerson2EventArgs(ABPerson person)
		{
			Person = person;
		}

		public ABPerson Person { get; }
	}

	public class ABPeoplePickerNavigationController : UINavigationController
	{
		public ABPeoplePickerNavigationController() { }

		public event EventHandler Cancelled;
		public event EventHandler<ABPeoplePickerSelectPerson2EventArgs> SelectPerson2;

		/// <summary>
		/// Host/test entry: the user picks this person in the presented picker. The picker dismisses itself and
		/// raises SelectPerson2. Returns false (and does nothing) when the picker is not presented.
		/// </summary>
		public bool SelectPerson(ABPerson person)
		{
			if (person == null)
				throw new ArgumentNullException(nameof(person));
			if (PresentingViewController == null)
				return false;
			DismissViewController(true, null);
			SelectPerson2?.Invoke(this, new ABPeoplePickerSelectPerson2EventArgs(person));
			return true;
		}

		/// <summary>
		/// Host/test entry: the user taps Cancel in the presented picker. The picker dismisses itself and raises
		/// Cancelled. Returns false (and does nothing) when the picker is not presented.
		/// </summary>
		public bool Cancel()
		{
			if (PresentingViewController == null)
				return false;
			DismissViewController(true, null);
			Cancelled?.Invoke(this, EventArgs.Empty);
			return true;
		}
	}
}
