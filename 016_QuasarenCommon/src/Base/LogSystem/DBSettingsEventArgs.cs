/*
 * Carries a copy of the log database view settings as event data. The constructor copies rows per
 * page, storing time, log count and the two priority flags out of a DBViewSettings.DBSettings
 * value. Every field is an int or bool, so setting a property here changes only this event's copy
 * and leaves the source untouched.
 */
using System;

namespace Quasaren.Common.Base.LogSystem
{
	public class DBSettingsEventArgs : EventArgs
	{

		private int rowsPerPage;
		private int storingTime;
		private int numberOfLogsInDB;
		private bool mediumPriorityChecked; 
		private bool lowPriorityChecked;

		public int RowsPerPage
		{
			get { return rowsPerPage; }
			set { rowsPerPage = value; }
		}
		public int StoringTime
		{
			get { return storingTime; }
			set { storingTime = value; }
		}
		public int NumberOfLogsInDB
		{
			get { return numberOfLogsInDB; }
			set { numberOfLogsInDB = value; }
		}
		public bool MediumPriorityChecked
		{
			get { return mediumPriorityChecked; }
			set { mediumPriorityChecked = value; }
		}
		public bool LowPriorityChecked
		{
			get { return lowPriorityChecked; }
			set { lowPriorityChecked = value; }
		}

		/// <summary>
		/// NumberOfLogsInDB is read through its capitalised member, while the other four values
		/// come from lower-case members of the settings.
		/// </summary>
		public DBSettingsEventArgs(DBViewSettings.DBSettings settings)
		{
			this.rowsPerPage = settings.rowsPerPage;
			this.storingTime = settings.storingTime;
			this.numberOfLogsInDB = settings.NumberOfLogsInDB;
			this.mediumPriorityChecked = settings.mediumPriorityChecked;
			this.lowPriorityChecked = settings.lowPriorityChecked;
		}
	}
	
}
