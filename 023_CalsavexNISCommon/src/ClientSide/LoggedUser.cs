/*
 * Holds the logged-in user and their group for the client session. Most properties forward to one
 * of the two, so settings such as idle times and permissions come from the group. Load fills both
 * and sets the logged flag, while Logout only clears the flag. Password handling keeps a history
 * of revoked passwords, pruned by the group's rules before each check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.Events;

using DorsaTor.Essential;


namespace Calsavex.NIS.Common.ClientSide
{
	[Serializable]
	public sealed class LoggedUser
	{
		/// <summary>
		/// Volatile, so a change made on one thread is seen by reads on other threads without
		/// locking.
		/// </summary>
		private volatile bool isLogged;
		private GroupWithUsers group;
		private DorsaTor.Essential.User user;

		public static LoggedUser Instance => ClientSide.Instance.CurrentLoggedUser;

		internal static LoggedUser ObtainNewInstance() 
		{
			return new LoggedUser(); 
		}
		private LoggedUser() {}

		public bool IsLogged => isLogged;
		/// <summary>
		/// These accessors need an earlier Load with a non-null argument, since user and group are
		/// null before that.
		/// </summary>
		public string Login => user.Login;
		public string EncodedPass => user.EncodedPass;
		public long Id => user.Id;
		public long GroupId => group.Id;
		public List<AlarmBarSortSettings> AlarmBarSortSettings => user.AlarmBarSortSettings;
		public bool CanMuteAlarms => group.CanMuteAlarms;
		/// <summary>
		/// The stored number is cast straight to EnumLogField.
		/// </summary>
		public Calsavex.NIS.Common.EnumLogField AlarmBarFields => (Calsavex.NIS.Common.EnumLogField)user.AlarmBarFieldsVisibility;
		public long StentofonStationId => user.StentofonStationId;
		public UserType Type => group.Type;
		public string Name => user.DisplayName;
		public List<CardSettings> CardTypes => group.CardTypes;
		public bool HasToCommentAlarm => group.HasToCommentAlarm;
		public bool FilesOnServerAccess => group.FilesOnServerAccess;
		public bool ShowEventsMenu => group.ShowEventsMenu;
		public bool ManualAlarmFiltersActualization => group.ManualAlarmFiltersActualization;
		public bool EnabledIdleTime => group.EnabledIdleTime;
		public bool EnabledIdleTimeLogout => group.EnabledIdleTimeLogout;
		public bool EnabledSleeper => group.EnabledSleeper;
		public int TimeIdle => group.TimeIdle;
		public int TimeIdleLogout => group.TimeIdleLogout;
		public int TimeUp => group.TimeUp;
		public int TimeDown => group.TimeDown;
		public int TimeSleeper => group.TimeSleeper;
		public string SleeperBackground => group.SleeperBackground;
		public bool CanCloseApp => group.CanCloseApp;
		public bool CanMinimize => group.CanMinimize;
		public bool ShowTechnicalAlarms => @group.ShowTechnicalAlarms;
		public bool QuickAccessToPanels => @group.QuickAccessToPanels;
		public bool DisableConfirmingFromAlarmBar => @group.DisableConfirmingFromAlarmBar;
		public bool EnableSortAlarmBar => @group.EnableSortAlarmBar;
		public List<long> AlarmExcludedDevicesIds => @group.AlarmExcludedDevicesIds;

		public List<Restriction> ObtainRestrictions(long visualElementId)
		{
			return group.Restrictions.Where(x => x.ElementID == visualElementId).ToList();
		}

		public string Information => $"({Translation.dictionary.Instance[this.Type.ToString()]}: {Login})";

		public void Load(UserWithHisGroup userWithHisGroupToLoad)
		{
			// A null argument only clears the flag and keeps any previously loaded user and group.
			if(userWithHisGroupToLoad != null)
			{
				this.isLogged = true;
				this.user = userWithHisGroupToLoad.User;
				this.group = userWithHisGroupToLoad.Group;
				return;
			}
			this.isLogged = false;
		}

		[System.Xml.Serialization.XmlIgnore]
		public bool PasswordChangePending { get; set; }

		internal void Logout()
		{
			this.isLogged = false;
		}

		public bool ValidatePasswordDuration(DateTime current)
		{
			// The password counts as expired when both settings apply and the time since
			// FirstLoginDate exceeds the group's duration. For example, a 30-day duration and a
			// first login 31 days ago give false. The history is pruned before returning.
			if(this.user.HasFirstLoginDate && this.group.HasPasswordDuration && current - this.user.FirstLoginDate > this.group.PasswordDuration)
			{
				this.RefreshPreviousPasswords(current);
				return false;
			}
			return true;
		}

		public bool ChangePassword(string encodedPassword, DateTime current)
		{
			// Pruning first lets passwords whose memory period has passed be reused.
			this.RefreshPreviousPasswords(current);
			if(this.CanChangePassword(encodedPassword))
			{
				// The old password goes to the front of the history with the change time as its
				// revoke date. FirstLoginDate also restarts, which resets the age checked by
				// ValidatePasswordDuration.
				PasswordEntry item = new PasswordEntry(this.EncodedPass, current);
				this.user.EncodedPass = encodedPassword;
				this.user.FirstLoginDate = current;
				this.user.PreviousPasswords.Insert(0, item);
				this.PasswordChangePending = false;
				return true;
			}
			return false;
		}

		public bool CanChangePassword(string encodedPassword)
		{
			if(encodedPassword == this.EncodedPass)
			{
				return false;
			}
			foreach(PasswordEntry passwordEntry in this.user.PreviousPasswords)
			{
				if(passwordEntry.EncodedPassword == encodedPassword)
				{
					return false;
				}
			}
			return true;
		}

		private void RefreshPreviousPasswords(DateTime current)
		{
			if(!this.group.RememberPasswords)
			{
				this.user.PreviousPasswords.Clear();
				return;
			}
			// Walks backward so that RemoveAt doesn't shift entries not yet visited. With a 90-day
			// duration, an entry revoked 100 days before current is removed.
			for(int i = this.user.PreviousPasswords.Count - 1; i >= 0; i--)
			{
				if(current - this.user.PreviousPasswords[i].RevokeDate > this.group.RememberPasswordDuration)
				{
					this.user.PreviousPasswords.RemoveAt(i);
				}
			}
		}

	}
}
