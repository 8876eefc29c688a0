/*
 * Checks a proposed name for a system object. It must be non-empty and must not equal,
 * case-sensitively, the name of any other CommonSystem in the list, where other means an Id
 * different from deviceId. An empty string return means valid; otherwise a translated message is
 * returned.
 */
using System.Collections.Generic;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.CustomValidation
{
    public class AppObjectNameValidation : BasicValidationLogic
    {
        public long deviceId { get; set; }
        private List<AppObject> deviceList { get; set; }

        public AppObjectNameValidation()
        {
            
        }

        public AppObjectNameValidation(long deviceId, List<AppObject> deviceList)
        {
            this.deviceId = deviceId;
            this.deviceList = deviceList;
        }

        public override string Validate(string text)
        {
            if (string.IsNullOrEmpty(text))
                return Translation.dictionary.Instance["Name can not be empty"];

            foreach (AppObject dev in deviceList)
                if (dev is CommonSystem && dev.Id != deviceId && dev.Name == text)
                    return Translation.dictionary.Instance["Name is reapeted"];

            return "";
        }
    }
}
