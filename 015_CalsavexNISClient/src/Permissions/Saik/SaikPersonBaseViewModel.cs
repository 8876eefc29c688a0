/*
 * Holds the editable state of one person for a permissions screen: name fields that write through
 * to the wrapped SaikPerson, a collection of card view models and a combined display name. Both
 * constructors register the Name validation rule and call the virtual Load hook before Person is
 * assigned from p, so an override of Load runs while Person is still unset. Load, Names,
 * MaxCardsCount, ReinitializeGroups and ReinitializeTimezones are hooks that do nothing or return
 * defaults here. A server reply to a command stops the pending command and, on failure, shows a
 * message on the UI thread.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Windows;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.Comunication;
using Calsavex.NIS.Common.Saik;

namespace Calsavex.NIS.Client.Permissions.Saik
{
	class SaikPersonBaseViewModel : SaikBaseViewModel
	{
		ObservableCollection<SaikPersonCardViewModel> cards = new ObservableCollection<SaikPersonCardViewModel>();

		public List<CardSettings> Types { get; set; }
		public SaikPerson OldPerson;

		SaikPerson person;
		public SaikPerson Person
		{
			get { return person; }
			set { SetProperty(ref person, value); }
		}
		public ObservableCollection<SaikPersonCardViewModel> Cards
		{
			get { return cards; }
			set { SetProperty(ref cards, value); }
		}
		private string _surname = "";
		public string Surname
		{
			get { return _surname; }
			// Copies the value into Person.LastName only when it changed, is non-null and a Person
			// is set, but raises NamesAndSurname on every assignment, even an unchanged one.
			set
			{
				if (SetProperty(ref _surname, value))
				{
					if (value != null)
					{
						if (Person != null)
						{
							this.Person.LastName = value;
						}
					}
				}
				OnPropertyChanged("NamesAndSurname");
			}
		}
		private string _secondname = "";
		public string SecondName
		{
			get { return _secondname; }
			// Writes through to Person.Middlename under the same conditions as Surname;
			// NamesAndSurname is raised here too, although that text does not include this field.
			set
			{
				if (SetProperty(ref _secondname, value))
				{
					if (value != null)
					{
						if (Person != null)
						{
							this.Person.Middlename = value;
						}
					}
				}
				OnPropertyChanged("NamesAndSurname");
			}
		}

		public virtual int MaxCardsCount
		{
			get
			{
				return 0;
			}
		}
		/// <summary>
		/// Dispatcher.Invoke waits for the UI-thread delegate to finish, so on an error reply
		/// StopAskingForCommand runs only after ShowError returns, whereas a null reply stops the
		/// command before the message is shown.
		/// </summary>
		public override void OnCommandResult(MessageTransfer msgTransfer)
		{
			string result;
			if (msgTransfer != null)
			{
				if (msgTransfer.commandResult == CommandResult.Error)
				{

					// The payload is cast with as, so a non-string result gives null and the
					// message reads only "Saik ".
					result = msgTransfer.result as string;
					Application.Current.Dispatcher.Invoke(() =>
					{
						ShowError("Saik " + result);
					});
				}
				StopAskingForCommand();
			}
			else
			{
				StopAskingForCommand();
				Application.Current.Dispatcher.Invoke(() =>
				{
					MessageWindow.Show(Translation.dictionary.Instance["Communication error"], MessageBoxButton.OK);
				});
			}

		}
		/// <summary>
		/// Default display name used by NamesAndSurname; derived classes may override it to combine
		/// more name parts.
		/// </summary>
		public virtual string Names
		{
			get
			{
				return Name;
			}
		}
		private string _name = "";

		public string Name
		{
			get { return _name; }
			// Unlike Surname and SecondName, the NamesAndSurname notification here is raised only
			// when the value actually changed.
			set
			{
				if (SetProperty(ref _name, value))
				{
					if (value != null)
					{
						if (Person != null)
						{
							this.Person.Name = value;
						}
					}
					OnPropertyChanged("NamesAndSurname");
				}
			}
		}
		public string LabelName
		{
			get
			{
				return Translation.Texts.FirstName;
			}
		}
		public RuleResult ValidateUserName()
		{
			// IsNullOrWhiteSpace alone covers both tests; a name such as "   " is rejected with
			// the empty-field message.
			if (string.IsNullOrEmpty(Name) || string.IsNullOrWhiteSpace(Name))
				return new RuleResult(Translation.dictionary.Instance["Field cannot be empty"]);
			return RuleResult.Valid;

		}
		private bool _enabledUserName;

		public bool EnabledUserName
		{
			get { return _enabledUserName; }
			set { SetProperty(ref _enabledUserName, value); }
		}
		private bool _enabledState;

		public bool EnabledState
		{
			get { return _enabledState; }
			set { SetProperty(ref _enabledState, value); }
		}
		private bool _enabledDate;

		public bool EnabledDate
		{
			get { return _enabledDate; }
			set { SetProperty(ref _enabledDate, value); }
		}
		public SaikPersonBaseViewModel(INavigator n, SaikPerson p, long server, string name) : base(n, server, name)
		{
			AddRule(nameof(Name),
				() =>
				{
					return ValidateUserName();
				});
			Load();
			Person = p;
		}
		public SaikPersonBaseViewModel(INavigator n, SaikPerson p, List<CardSettings> types, List<SaikEmployeeGroup> groups, long server, string name) :
			base(n, server, name)
		{
			// These are stored before Load runs, so an override of Load can already read them.
			oldGroupsFromServer = groups;
			Types = types;
			AddRule(nameof(Name),
				() =>
				{
					return ValidateUserName();
				});
			Load();
			Person = p;
		}
		/// <summary>
		/// With a Person set, Names "Anna" and Surname "Nowak" give "Anna Nowak", and an empty
		/// Surname gives just "Anna"; without a Person the plain Name is returned.
		/// </summary>
		public string NamesAndSurname
		{
			get
			{
				if (Person != null)
				{
					string names = $"{Names}";
					if (!string.IsNullOrEmpty(Surname))
					{
						names += $" {Surname}";
					}
					return names;
				}
				return Name;
			}
		}
		public virtual void Load()
		{

		}

		internal virtual void ReinitializeGroups()
		{

		}

		internal virtual void ReinitializeTimezones()
		{

		}
	}
}
