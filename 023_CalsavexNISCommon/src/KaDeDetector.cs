using System;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Threading.Tasks;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Class for KaDe Detector for the software
    /// </summary>
    [Serializable]
    public class KaDeDetector : KaDeDetectorBase
    {
        /// <summary>
        /// Constructor of class KaDe Detector
        /// </summary>
        public KaDeDetector() : base()
        {
 
        }

        /// <summary>
        /// Constructor of class KaDe Detector
        /// </summary>
        /// <param name="name">Name of the detector</param>
        /// <param name="parentID">Id number of the KaDe controller</param>
        /// <param name="contId">Id number of the KaDe controller</param>
        /// <param name="detectorNb">Id number for the KaDe Controler</param>
        /// <param name="weekDbId">Id number of the schedule</param>
        public KaDeDetector(string name, long parentID, long contId, int detectorNb, long weekDbId) :
            base(name, parentID, contId, detectorNb, weekDbId)
        {
            
        } 



        /// <summary>
        /// Set the state of a KaDe detector and make it go back to normal after 5 seconds
        /// </summary>
        /// <param name="state">State to change</param>
        /// <param name="val">Value of the state</param>
        public override bool SetState(State state, int val)
        {
            // Only a true open or alarm schedules the reset, so setting false does not schedule
            // another one.
            if (state == State.open || state == State.alarm)
            {
                if (Tools.IntToBool(val))
                {
                    // Each true state starts its own delayed reset, so repeated triggers within 5
                    // seconds produce several resets.
                    Task.Run(CloseAfter5Sec);
                }
            }

            return base.SetState(state, val);
        }

        /// <summary>
        /// Set the state of a KaDe detector close after 5 seconds
        /// </summary>
        public void CloseAfter5Sec()
        {
            System.Threading.Thread.Sleep(5000);
            // The reset goes through Kernel, not base.SetState, so it follows the normal state
            // path.
            Kernel.Instance.SetState(this, State.open, false);
            Kernel.Instance.SetState(this, State.alarm, false);
        }

    }

}
