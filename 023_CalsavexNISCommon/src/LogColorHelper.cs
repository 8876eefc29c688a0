/*
 * Builds per-element log priority settings: the log types in GetColorDict get a fixed color, and
 * every other type gets the default. Caller-supplied element settings then replace the generated
 * ones by element ID. Both lookup helpers build new collections on every call.
 */
using Logs.Enum;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
	//Allows to change the log color for selected log types
	public static class LogColorHelper
	{

		public static Dictionary<LogType,string> GetColorDict()
		{
			Dictionary<LogType, string> _dic = new Dictionary<LogType, string>();

			_dic.Add(LogType.GodMod, "#FF0000");

			_dic.Add(LogType.GodModTest, "#FF0000");

			return _dic;
		}

		public static List<LogType> GetLogTypesToIgnore()
		{
			List<LogType> _list = new List<LogType>();

			_list.Add(LogType.GodMod);

			_list.Add(LogType.GodModTest);


			return _list;
		}

		/// <summary>
		/// True only when the log type is in the ignore list and its font color string differs from
		/// Log.defaultFontColor, that is, when a listed type already has a custom color.
		/// </summary>
		public static Boolean ShouldntChangeColor(this LogPriority lp)
		{
			if (GetLogTypesToIgnore().Contains(lp.Ltype) && lp.FontColorString != Log.defaultFontColor.ToString())
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Returns the items of second whose ElementID occurs in first, in the order of second, and
		/// changes neither list. A duplicate ID in first adds the same item once per match.
		/// </summary>
		public static List<ElementPriority> OverrideFirstBySecondByElemID(List<ElementPriority> first , List<ElementPriority> second)
		{
			List<ElementPriority> _listToChange = new List<ElementPriority>();

			for (int i = 0; i < second.Count; i++)
			{
				for (int j = 0; j < first.Count; j++)
				{
					if (second[i].ElementID == first[j].ElementID)
					{
						_listToChange.Add(second[i]);
					}
				}
			}

			return _listToChange;
		}

		/// <summary>
		/// Gives each object one LogPriority per possible log type with priority "5", colored when
		/// GetColorDict lists the type. Each override with a matching ElementID then replaces the
		/// generated entry and moves to the end of the list.
		/// </summary>
		public static List<ElementPriority> GenerateElemsPrioritiesList(List<AppObject> LAppObs, List<ElementPriority> LElemPriorToOvveride)
		{
			List<ElementPriority> _elemPriorities = new List<ElementPriority>();

			foreach (var appOb in LAppObs)
			{
				ElementPriority _elemPrior = new ElementPriority(appOb.Id);
				foreach(var logType in appOb.PossibleLogTypes)
				{
					LogPriority _logPrior = new LogPriority();
					
					if (GetColorDict().ContainsKey(logType))
					{
						string _colorStr = GetColorDict()[logType];

						_logPrior = new LogPriority(logType, "5",_colorStr);
					}
					else
					{
						_logPrior = new LogPriority(logType, "5");
					}

					_elemPrior.ElementPriorities.Add(_logPrior);
				}
				_elemPriorities.Add(_elemPrior);
			}

			for (int i = 0; i <= LElemPriorToOvveride.ToList().Count-1; i++)
			{
				for (int j = 0; j <= _elemPriorities.Count-1; j++)
				{
					if (LElemPriorToOvveride[i].ElementID == _elemPriorities[j].ElementID)
					{
						_elemPriorities.Remove(_elemPriorities[j]);

						_elemPriorities.Add(LElemPriorToOvveride[i]);
					}
				}
			}



			return _elemPriorities;

		}

	}
}
