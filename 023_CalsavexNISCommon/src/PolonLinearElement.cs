/*
 * Describes a loop-attached linear element that reports which states and log types it can take. It
 * can also build the child input and output objects for a given element. The two properties start
 * from fixed lists and merge in the base lists. GenerateIO checks the concrete type of its
 * argument and returns new child objects. Each child carries the argument's Nb, Id (as its
 * parent), LoopNb and a position number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
	[Serializable]
	public class PolonLinearElement : LinearElement
	{
		/// <summary>
		/// Set by the named constructor and copied into every child that GenerateIO creates.
		/// </summary>
		public int LoopNb { get; set; }

		[System.Xml.Serialization.XmlIgnore]
		public override IEnumerable<State> PossibleStates
		{
			get
			{
				// Six extra states come first, then the base's states are appended without
				// removing duplicates. A state the base also reports therefore appears twice.
				List<State> result = new List<State>
				{
					State.alarm,
					State.techAlarm,
					State.bypass,
					State.damage,
					State.test,
					State.damageUnmask
				};
				result.AddRange(base.PossibleStates);
				// List.Remove drops only the first occurrence of each value, and does nothing if
				// the value is absent.
				result.Remove(State.on);
				result.Remove(State.connected);
				return result;
			}
		}

		[System.Xml.Serialization.XmlIgnore]
		public override IEnumerable<LogType> PossibleLogTypes
		{
			get
			{
				// Sixteen fixed log types come first, then the base's types follow. No entries are
				// removed.
				List<LogType> result = new List<LogType>
				{
					LogType.FireDetSensNormalState,
					LogType.FireDetSensAlarmPre,
					LogType.FireDetSensAlarm,
					LogType.FireDetSensTechProblem,
					LogType.FireDetSensAlarmReset,
					LogType.FireDetSensFailResponse,
					LogType.FireDetSensMaskDetectorDamage,
					LogType.FireDetSensNotMaskedDamage,
					LogType.PartitionGuardPreAlarm,
					LogType.PartitionGuardAlarm,
					LogType.PartitionGuardAlarmReset,
					LogType.PartitionGuardOnGuard,
					LogType.PartitionTechProblem,
					LogType.PartitionTechPastReset,
					LogType.CommonSensorHeatSensitiveWork,
					LogType.CommonSensorHeatSensitivityDisconnected
				};
				result.AddRange(base.PossibleLogTypes);
				return result;
			}
		}

		public PolonLinearElement()
		{
		}

		public PolonLinearElement(string name, int nb, long parentId, int loopNb)
			: base(name, nb, parentId)
		{
			LoopNb = loopNb;
		}

		/// <summary>
		/// Works on the argument, not on this instance. The else-if chain means only the first
		/// matching type check runs, and any other type yields an empty array. Child names take the
		/// form element name + "/" + translated label + " " + number. Counts per type: two inputs
		/// and one output, eight outputs, eight inputs, three outputs, or eighteen outputs.
		/// </summary>
		public virtual AppObject[] GenerateIO(PolonLinearElement polonLinObject)
		{
			List<AppObject> list = new List<AppObject>();
			if (polonLinObject is PolonEKS4001)
			{
				list.Add(new PolonInputEKS(polonLinObject.Name + "/" + Translation.dictionary.Instance["Input"] + " 1", polonLinObject.Nb, polonLinObject.Id, polonLinObject.LoopNb, 1, PolonIOType.EKS_4001_EXT_SENSOR));
				list.Add(new PolonInputEKS(polonLinObject.Name + "/" + Translation.dictionary.Instance["Input"] + " 2", polonLinObject.Nb, polonLinObject.Id, polonLinObject.LoopNb, 2, PolonIOType.EKS_4001_EXT_SENSOR));
				list.Add(new PolonOutputEKS(polonLinObject.Name + "/" + Translation.dictionary.Instance["Output"] + " 1", polonLinObject.Nb, polonLinObject.Id, polonLinObject.LoopNb, 1, PolonIOType.EKS_4001_EXT_OUTPUT));
			}
			else if (polonLinObject is PolonEWS4001)
			{
				for (int j = 0; j < 8; j++)
				{
					list.Add(new PolonOutputEWS(polonLinObject.Name + "/" + Translation.dictionary.Instance["Output"] + " " + (j + 1), polonLinObject.Nb, polonLinObject.Id, polonLinObject.LoopNb, j + 1, PolonIOType.EKS_4001_EXT_OUTPUT));
				}
			}
			else if (polonLinObject is PolonEWK4001)
			{
				for (int m = 0; m < 8; m++)
				{
					list.Add(new PolonInputEWK(polonLinObject.Name + "/" + Translation.dictionary.Instance["Input"] + " " + (m + 1), polonLinObject.Nb, polonLinObject.Id, polonLinObject.LoopNb, m + 1, PolonIOType.EKS_4001_EXT_SENSOR));
				}
			}
			else if (polonLinObject is PolonUCS4000)
			{
				for (int n = 0; n < 3; n++)
				{
					list.Add(new PolonOutputUCS4000(polonLinObject.Name + "/" + Translation.dictionary.Instance["Output"] + " " + (n + 1), polonLinObject.Nb, polonLinObject.Id, polonLinObject.LoopNb, n + 1, PolonIOType.EKS_4001_EXT_OUTPUT));
				}
			}
			else if (polonLinObject is PolonUCS6000)
			{
				for (int mglIndex = 0; mglIndex < 8; mglIndex++)
				{
					// MGL outputs take position numbers 1 to 8.
					list.Add(new PolonOutputUCS6000(polonLinObject.Name + "/MGL " + (mglIndex + 1) + "/" + Translation.dictionary.Instance["Output"], polonLinObject.Nb, polonLinObject.Id, polonLinObject.LoopNb, mglIndex + 1, PolonIOType.EKS_4001_EXT_OUTPUT));
				}
				for (int mpwIndex = 0; mpwIndex < 4; mpwIndex++)
				{
					for (int k = 0; k < 2; k++)
					{
						// Position is module + output×10. MPW 1 output 1 gives 11, MPW 1 output 2
						// gives 21, and MPW 4 output 2 gives 24. The resulting 11–14 and 21–24
						// never collide with the MGL numbers 1–8.
						list.Add(new PolonOutputUCS6000(polonLinObject.Name + "/MPW " + (mpwIndex + 1) + "/" + Translation.dictionary.Instance["Output"] + " " + (k + 1), polonLinObject.Nb, polonLinObject.Id, polonLinObject.LoopNb, mpwIndex + 1 + (k + 1) * 10, PolonIOType.EKS_4001_EXT_OUTPUT));
					}
				}
				for (int l = 0; l < 2; l++)
				{
					// Uses the same scheme with module 5, giving 15 and 25. These sit just past
					// the MPW range.
					list.Add(new PolonOutputUCS6000(polonLinObject.Name + "/MPD /" + Translation.dictionary.Instance["Output"] + " " + (l + 1), polonLinObject.Nb, polonLinObject.Id, polonLinObject.LoopNb, 5 + (l + 1) * 10, PolonIOType.EKS_4001_EXT_OUTPUT));
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// In this class it returns an empty array whatever the lists hold. Because it is virtual,
		/// derived types can return their own objects.
		/// </summary>
		public virtual AppObject[] GenerateIO(PolonLinearElement polonLinObject, List<int> inputList, List<int> outputList)
		{
			List<AppObject> list = new List<AppObject>();
			return list.ToArray();
		}
	}
}
