/*
 * Holds two PTZ options, the mode and the sending path, as a plain mutable settings object with
 * get/set properties.
 */
using Quasaren.Common.Enums;
using Quasaren.Common.Enums.PTZ;


namespace Quasaren.PTZcontrol
{
    public class PTZsetting
    {
        #region Member Variable

        private PTZmode ptzmode;
        private PTZsending ptzsending;

        #endregion

        #region Constructor / Destructor

        /// <summary>
        /// A new instance starts in DvrSetting mode with lineRS485 sending, so an unconfigured
        /// setting still has a defined value.
        /// </summary>
        public PTZsetting()
        {
            this.ptzmode = PTZmode.DvrSetting;
            this.ptzsending = PTZsending.lineRS485;
        }

        #endregion

        #region Property

        public PTZmode Ptzmode
        {
            get
            {
                return ptzmode;
            }
            set
            {
                this.ptzmode = value;
            }
        }

        public PTZsending Ptzsending
        {
            get
            {
                return ptzsending;
            }
            set
            {
                this.ptzsending = value;
            }
        }
        #endregion
    }
}
