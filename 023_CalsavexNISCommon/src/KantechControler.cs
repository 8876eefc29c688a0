/*
 * Describes a controller element identified by its number and widens the states and log types it
 * may report beyond those of SystemElem. Both lists are built fresh on each read, with this
 * class's entries ahead of the base ones.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class KantechControler : SystemElem
	{
		public KantechControler() { }

		public KantechControler(string name, long parentId, int controlerNb) : base(name, parentId)
		{
			ControlerNb = controlerNb;
		}

		public int ControlerNb { get; set; }


		[XmlIgnore]
		public override IEnumerable<State> PossibleStates
		{
			get
			{
				var states = new List<State> { State.damage, State.alarm };
				states.AddRange(base.PossibleStates);
				return states;
			}
		}

		[XmlIgnore]
		public override IEnumerable<LogType> PossibleLogTypes
		{
			get
			{
				var types = new List<LogType> { LogType.KaDeServGetState, LogType.KaDeServSupervisionLost, LogType.KaDeServSupervisionOk, LogType.None };
				types.AddRange(base.PossibleLogTypes);
				return types;
			}
		}
	}
}
