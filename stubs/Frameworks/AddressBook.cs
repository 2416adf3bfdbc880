// Stand-in for Apple's AddressBook (Xamarin.iOS's AddressBook namespace): the authorization to read the
// contacts, the address book, and the person a user picks (Shared.Contacts). The user's answers come from the
// host or a test: ABAddressBook.AuthorizationStatus and ABAddressBook.UserGrantsAccess.
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation;

namespace AddressBook
{
	public enum ABAuthorizationStatus : long
	{
		NotDetermined = 0,
		Restricted = 1,
		Denied = 2,
		Authorized = 3,
	}

	public class ABAddressBook
	{
		static readonly object gate = new object();
		static ABAuthorizationStatus status = ABAuthorizationStatus.NotDetermined;
		static bool userGrantsAccess;

		ABAddressBook() { }

		/// <summary>
		/// Host/test entry: the app's authorization to read the contacts, as the phone's settings hold it.
		/// NotDetermined until the user has answered RequestAccess (or the test sets it).
		/// </summary>
		public static ABAuthorizationStatus AuthorizationStatus
		{
			get { lock (gate) return status; }
			set { lock (gate) status = value; }
		}

		/// <summary>
		/// Host/test entry: what the user answers when RequestAccess asks (true: allow). Default false: nobody is
		/// there to allow it, so access is not given.
		/// </summary>
		public static bool UserGrantsAccess
		{
			get { lock (gate) return userGrantsAccess; }
			set { lock (gate) userGrantsAccess = value; }
		}

		public static ABAuthorizationStatus GetAuthorizationStatus() => AuthorizationStatus;

		public static ABAddressBook Create(out NSError error)
		{
			error = null;
			return new ABAddressBook();
		}

		/// <summary>
		/// Asks the user for access when not determined yet (the answer is UserGrantsAccess and becomes the
		/// authorization status), then calls the completion on the calling thread with whether access is given.
		/// </summary>
		public void RequestAccess(Action<bool, NSError> onCompleted)
		{
			bool granted;
			lock (gate)
			{
				if (status == ABAuthorizationStatus.NotDetermined)
					status = userGrantsAccess ? ABAuthorizationStatus.Authorized : ABAuthorizationStatus.Denied;
				granted = status == ABAuthorizationStatus.Authorized;
			}
			onCompleted?.Invoke(granted, null);
		}
	}

	public class ABMultiValueEntry<T>
	{
		internal ABMultiValueEntry(T value) { Value = value; }

		public T Value { get; }
	}

	public class ABMultiValue<T> : IEnumerable<ABMultiValueEntry<T>>
	{
		readonly List<ABMultiValueEntry<T>> entries = new List<ABMultiValueEntry<T>>();

		internal ABMultiValue(IEnumerable<T> values)
		{
			foreach (var value in values)
				entries.Add(new ABMultiValueEntry<T>(value));
		}

		public IEnumerator<ABMultiValueEntry<T>> GetEnumerator() => entries.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>A contact; the host or a test makes the person a user picks.</summary>
	public class ABPerson
	{
		string[] phones = new string[0];

		public string FirstName { get; set; }
		public string LastName { get; set; }

		public ABMultiValue<string> GetPhones() => new ABMultiValue<string>(phones);

		/// <summary>Host/test entry: the person's phone numbers, in the order the contact lists them.</summary>
		public void SetPhones(params string[] phoneNumbers)
		{
			phones = phoneNumbers == null ? new string[0] : (string[])phoneNumbers.Clone();
		}
	}
}
