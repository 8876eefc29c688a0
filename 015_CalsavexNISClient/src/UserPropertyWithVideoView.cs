using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.QUASARENControls;
using System.Collections.Generic;
using System.ComponentModel;

namespace Calsavex.NIS.Client
{
	/// <summary>
	/// User Property With Video View Type.
	/// </summary>
	public class UserPropertyWithVideoView : UserProperty
    {
        #region Properties Items
        /// <summary>
        /// Take All Video Views From This Layout.
        /// </summary>
        public List<VideoView> Items { get; set; }



        #endregion

        #region UserPropertyWithVideoView
        /// <summary>
        /// Constructor
        /// </summary>
        public UserPropertyWithVideoView(List<VisualElement> instance, PropertyDescriptor property)
            : base(instance, property)
        {
            // Fetched once when the editor is built; later changes appear only in a new editor.
            Items = MessagesSender.Instance.GetVideoViews().VideoViews;
        }
        #endregion
    }
}
