/*
 * A reaction holding a panel id and whether that panel is opened. Its Details text names the
 * panel, looked up through UserPanels on each read, and says whether it opens.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using Calsavex.NIS.Common.ClientSide;

namespace Calsavex.NIS.Common
{
	[Serializable]
    public class PrintFromFile : ApplicationReaction
	{
        /// <summary>
        /// Id passed to UserPanels.Instance.GetUpdatedPanel to get the panel name shown in Details.
        /// </summary>
        public Int64 IdPanel;
        public bool opensPanel;
        protected override string Details { get 
        {
            if (opensPanel)
            {
                return Translation.dictionary.Instance["OfPanel"] + " " + UserPanels.Instance.GetUpdatedPanel(IdPanel).Name + ", " + Translation.dictionary.Instance["Opens"] + " panel";
            }
            return Translation.dictionary.Instance["OfPanel"] + " " + UserPanels.Instance.GetUpdatedPanel(IdPanel).Name + ", " + Translation.dictionary.Instance["Does not open"];
        }
        }

        public PrintFromFile()
            : base() 
        {
        }
    }
}
