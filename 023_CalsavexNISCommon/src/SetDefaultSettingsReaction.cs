/*
 * A reaction naming a visual element on a panel. Its Details text shows the panel name and the
 * element's translated type name.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
	[Serializable]
    public class SetDefaultSettingsReaction : ApplicationReaction
	{
		public long PanelId { get; set; }
		public long VisualId { get; set; }

		protected override string Details
		{
			get
			{
				string details = "";
                var p = UserPanels.Instance.GetUpdatedPanel(PanelId);
                
                if (p != null)
                {
                    // The element is found among the panel's IDefaultSettings elements by Id. If
                    // the panel or the element is missing, Details stays empty. A panel named Hall
                    // with a matching element gives (Hall | type name ).
                    var v = p.GetElementsOfType<IDefaultSettings>().Where(x => x.Id == VisualId).FirstOrDefault();

                    if (v != null)
                    {
						details = string.Format("({0} | {1} )", p.Name, v.TranslatedTypeName);
                    }
                }

				return details;
			}
		}

		public SetDefaultSettingsReaction()
			: base()
		{
		}
	}
}
