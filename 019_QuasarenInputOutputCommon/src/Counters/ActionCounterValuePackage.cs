/*
 * Serializable flat snapshot of one ActionCounter: its id, name, numeric value, description text
 * and camera ids. It is the payload that the counters engine queues and sends to clients as a
 * single value update.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quasaren.InputOutputCommon.Counters
{
    [Serializable]
    public class ActionCounterValuePackage
    {
        public int quasarenId;
        public  string name;
        public string counterValueWithDescription;
        public int counterValue;
        public int streamId ;
        public  List<int> cameraIdList ;

        public ActionCounterValuePackage()
        {
            // A package built with the parameterless constructor keeps streamId at -1 and starts
            // with an empty camera list.
            streamId = -1;
            cameraIdList = new List<int>();
        }

        public ActionCounterValuePackage(ActionCounter ac):this()
        {
            // Any exception is swallowed. For example, if ac is null, the package keeps the
            // defaults set by this().
            try
            {
                quasarenId = ac.Id;
                name = ac.Name;
                counterValue = ac.CounterValue;
                // streamId holds the first camera id, or 0 when the counter has no cameras,
                // because FirstOrDefault on ints yields 0.
                streamId = ac.CameraIdList.FirstOrDefault();
                cameraIdList.AddRange(ac.CameraIdList);
                counterValueWithDescription = ac.CounterValueWithDescription;
            }
            catch (Exception ex)
            {

            }
        }
    }
}
