/*
 * Bindable, serializable video view that pairs a name and division template with one stream entry
 * per template area.
 */
using Calsavex.Video.Core.Template;
using System;
using System.Collections.Generic;
using System.Linq;
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common;
namespace Calsavex.NIS.Common.QUASARENControls
{
	[System.Serializable]
	public class VideoView : BindableBase
	{
		private long id;

		private string name;

		/// <summary>
		/// Not serialized; only the template's name survives, in divisionID.
		/// </summary>
		[NonSerialized]
		private VideoDivisionTemplate division;

		private string divisionID = "";

		private List<string> myStreams = new List<string>();

		/// <summary>
		/// Unlike Name, setting Id raises no change notification.
		/// </summary>
		public long Id
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				SetProperty(ref name, value, "Name");
			}
		}

		public string DivisionID
		{
			get
			{
				return divisionID;
			}
			set
			{
				divisionID = value;
			}
		}

		public VideoDivisionTemplate Division
		{
			get
			{
				return division;
			}
			// Notifies, stores the template name, and if the area count differs swaps Streams for
			// that many nulls, dropping old entries; equal counts keep them.
			set
			{
				SetProperty(ref division, value, "Division");
				DivisionID = value.Name;
				if (Streams.Count != value.Areas.Count)
				{
					Streams = new string[value.Areas.Count].ToList();
				}
			}
		}

		public List<string> Streams
		{
			get
			{
				return myStreams;
			}
			set
			{
				myStreams = value;
				OnPropertyChanged("Streams");
			}
		}

		public VideoView()
		{
		}

		public VideoView(string Name, VideoDivisionTemplate DivisionTemplate)
		{
			Id = Kernel.GetNewId();
			this.Name = Name;
			// Assigning through Division sizes Streams to the template's areas.
			Division = DivisionTemplate;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
