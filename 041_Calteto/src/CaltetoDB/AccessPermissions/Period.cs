using System;

namespace Calteto.CaltetoDB.AccessPermissions
{
	/// <summary>
	/// Validity window; dates stay DateTime.MinValue until set, and can only be set from strings.
	/// </summary>
	[Serializable()]
	public class Period
	{
		private DateTime startDate;
		private DateTime endDate;

		public Period(){
			
		}

		public DateTime StartDate{
			get{  return startDate ;   }
		}

		public DateTime EndDate{
			get{  return endDate ;   }
		}

		public void SetStartDate(string date){
			startDate = ConvertTime(date);
		}


		public void SetEndDate(string date){
			endDate = ConvertTime(date);
		}

		private DateTime ConvertTime(string date){
			string formattedDate = date;
			
			//Date.parse cannot work with date like 2016-09-06T24:00:00
			//Thus we use T23:59:59 of the same date to cover until the end of the day
			if (date.Contains("T24")) {
				// "2016-09-06T24:00:00" becomes "2016-09-06T23:59:59", ending at the last second
				// of the same day and not at the next midnight; any text after T24 is dropped.
				formattedDate = date.Substring(0,date.IndexOf('T'));
				formattedDate += "T23:59:59";
			}
			return DateTime.Parse(formattedDate);
		}

	}
}
