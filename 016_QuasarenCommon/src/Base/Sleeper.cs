/*
 * Keeps the settings of a user-attention check: an enabled flag, a window in minutes between
 * checks and a response timeout. The settings live in a lazily created singleton that is saved and
 * loaded through SaveClass with HTTP serialization. It also offers three root input events as its
 * input collection. Each Set method leaves exactly one of the shared Root flags (bad button,
 * sleeping, not sleeping) true, and Reset clears all three. The Log methods write High-priority
 * entries tagged with the current login.
 */
using System;
using Quasaren.Common.Enums.LogSystem;
using Quasaren.Common.Interfaces.Devices;
using Quasaren.Common.Interfaces.InputOutput;
using Quasaren.Common.Interfaces.Users;
using Quasaren.Common.Static;
using Seldelor.Utilities.Serializers;

namespace Quasaren.Common.Base
{
	[Serializable]
	public class Sleeper : QuasarenObject, Interfaces.ISleeper, IInputElementList, IInputBaseElement, IInputOutputBaseElement, Interfaces.IConfigurationSave
	{
		static Sleeper instance;
		/// <summary>
		/// Returns this instance when the id equals QuasarenId, otherwise null.
		/// </summary>
		public object IsMyId(int id)
		{
			if (QuasarenId == id)
				return this;

			return null;
		}
		public System.Collections.Generic.Dictionary<int, Interfaces.InputOutput.IInputBaseElement> GetInputsCollection()
		{
			System.Collections.Generic.Dictionary<int, Interfaces.InputOutput.IInputBaseElement> elementList = new System.Collections.Generic.Dictionary<int, Interfaces.InputOutput.IInputBaseElement>();

			// Count is read before each Add, so the keys run 0, 1, 2 in the order sleeping, not
			// sleeping, bad button.
			elementList.Add(elementList.Count, Root.BaseQuasarenRoot.UserIsSleepingEvt);
			elementList.Add(elementList.Count, Root.BaseQuasarenRoot.UserIsNotSleepingEvt);
			elementList.Add(elementList.Count, Root.BaseQuasarenRoot.UserClickedBadButtonEvt);

			return elementList;
		}

		public string NameElement
		{
			get { return StaticTexts.text_sleeper; }
		}
		public string DescriptionElement
		{
			get { return StaticTexts.text_sleeper; }
		}

		bool disposed = false;

		bool enabled = false;
		int timerDownWindow = 3; // 3 min default
		int timerUpWindow = 5; // 5 min default
		int userSleepingTimeout = 10; // 10 sec default
		public bool Enabled { get { return enabled; } set { enabled = value; } }
		public int TimerDownWindow { get { return timerDownWindow; } set { timerDownWindow = value; } } // min
		public int TimerUpWindow { get { return timerUpWindow; } set { timerUpWindow = value; } } // min

		/// <summary>
		/// Picks a whole number of minutes between the two bounds, inclusive, whichever bound is
		/// larger, and returns it in milliseconds. For example, bounds 3 and 5 give 3, 4 or 5
		/// minutes, which is 180000, 240000 or 300000 ms, and equal bounds always give that single
		/// value.
		/// </summary>
		public int TimeoutNextWindow
		{
			get
			{
				int newTimeout = 0;

				if (timerDownWindow == timerUpWindow)
					return timerDownWindow * 60 * 1000;

				if (timerDownWindow < timerUpWindow)
				{
					Random rand = new Random();
					// Random.Next excludes its upper bound, hence the + 1 that makes timerUpWindow
					// reachable.
					newTimeout = rand.Next(timerDownWindow, timerUpWindow + 1);
				}
				else if (timerDownWindow > timerUpWindow)
				{
					Random rand = new Random();
					newTimeout = rand.Next(timerUpWindow, timerDownWindow + 1);
				}

				return newTimeout * 60 * 1000; // min * 60 (seconds) * 1000 (msec)
			}
		}
		public int UserSleepingTimeout { get { return userSleepingTimeout; } set { userSleepingTimeout = value; } }

		public int RandonButtonNumber
		{
			get
			{
				Random rand = new Random();
				int badButtonNumber = rand.Next(1, 4); // r: 1,2,3   (2, 5)-> (2, 3, 4);
				return badButtonNumber;
			}
		}

		public Sleeper()
		{
		}

		/// <summary>
		/// The first read loads the saved configuration or falls back to a new default instance,
		/// and later reads return the same object. The setter replaces it outright.
		/// </summary>
		public static Sleeper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = LoadConfiguration();

					if (instance == null)
						instance = new Sleeper();
				}

				return instance;
			}
			set { instance = value; }
		}

		/// <summary>
		/// Clears all three flags, so no attention state is reported until one of the Set methods
		/// runs again.
		/// </summary>
		public void ResetSleeperSystemInfo()
		{
			Root.UserClickedBadButton = false;
			Root.UserIsSleeping = false;
			Root.UserNotSleeping = false;
		}

		/// <summary>
		/// Save user bad button selected
		/// </summary>
		public void SetBadButtonSystemInfo()
		{
			Root.UserClickedBadButton = true;
			Root.UserIsSleeping = false;
			Root.UserNotSleeping = false;

		}

		public void LogBadButton()
		{
			IUserManager userManager = Root.BaseQuasarenRoot.UserManager;
			string strMessage = StaticTexts.text_userClickedBadButton;

			Root.LogSystemObject.AddLogApplication(strMessage, Priority.High, LogType.UserClickedBadButton, userManager.CurrentLogin, null);
		}

		/// <summary>
		/// Save user sleeping state
		/// </summary>
		public void SetUserSleepingSystemInfo()
		{
			Root.UserClickedBadButton = false;
			Root.UserIsSleeping = true;
			Root.UserNotSleeping = false;
		}

		public void LogSleeping(string note)
		{
			IUserManager userManager = Root.BaseQuasarenRoot.UserManager;
			Root.LogSystemObject.AddLogApplication(note, Priority.High, LogType.UserIsSleeping, userManager.CurrentLogin, null);
		}

		public void SetUserNotSleepingSystemInfo()
		{
			Root.UserClickedBadButton = false;
			Root.UserIsSleeping = false;
			Root.UserNotSleeping = true;
		}

		public void LogNotSleeping()
		{
			IUserManager userManager = Root.BaseQuasarenRoot.UserManager;
			Root.LogSystemObject.AddLogApplication(StaticTexts.text_userIsNotSleeping, Priority.High, LogType.UserIsNotSleeping, userManager.CurrentLogin, null);
		}

		public override string CloseInit(Interfaces.ICmd cmd)
		{
			return "close init";
		}

		public override string OpenInit(Interfaces.ICmd cmd)
		{
			return "open init";
		}

		/// <summary>
		/// The setter discards its value, so the name always comes from StaticTexts.
		/// </summary>
		public override string Name
		{
			get
			{
				return StaticTexts.text_sleeper;
			}
			set { }
		}

		/// <summary>
		/// The getter always reports true, even though the setter still passes the value on to the
		/// base class.
		/// </summary>
		public override bool Visible
		{
			get
			{
				return true;
			}

			set
			{
				base.Visible = value;
			}
		}

		public override string ToString()
		{
			return " ";
		}

		public bool SaveConfiguration()
		{
			return Save.SaveClass.Save(this, SerializationMethod.Http);
		}

		public static Sleeper LoadConfiguration()
		{
			Sleeper sl;
			// Reads the saved object stored under the key "Sleeper". If nothing comes back, a
			// default instance is returned (disabled, 3 to 5 minute window, 10 second timeout), so
			// callers never receive null.
			Save.SaveClass.Load("Sleeper", out sl, SerializationMethod.Http);
			if (sl == null)
				sl = new Sleeper();

			return sl;
		}
	}
}
