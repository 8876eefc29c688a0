/*
 * Describes a connected user for display. The locked suffix in FullNameDescription is fixed at
 * construction, so setting IsLocked later leaves it unchanged.
 */
using System;


using DorsaTor.Essential;

namespace Calsavex.NIS.Common.ClientSide
{
	[Serializable]
	public class ConnectedUser
	{
		public string Name { get; private set; }
		public string FullNameDescription { get; private set; }
		public string VersionApp { get; private set; }
		public string IPAddress { get; private set; }
		public bool IsLocked { get; set; }
		public DateTime LoginDate { get; set; }

		public ConnectedUser(string userName, string version, string ip, bool locked, DateTime date)
		{
			Name = userName;
			if (locked)
			{
				// The suffix text is looked up in the translation dictionary.
				FullNameDescription = Name + "(" + Translation.dictionary.Instance["Operator disabled"] + ")";
			}
			else
			{
				FullNameDescription = Name;
			}

			LoginDate = date;
			VersionApp = version;
			IPAddress = ip;
			IsLocked = locked;
		}
	}
}
