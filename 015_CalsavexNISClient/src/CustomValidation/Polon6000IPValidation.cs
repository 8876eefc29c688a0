/*
 * Validates the IP address of a Polon6000 device. It must be non-empty, must be a dotted IPv4
 * address, and must not be used by another Polon6000 in the list, meaning one with a different Id.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.CustomValidation
{
    public class Polon6000IPValidation : BasicValidationLogic
    {
        public long deviceId { get; set; }
        private List<AppObject> deviceList { get; set; }

        public Polon6000IPValidation()
        { 
        }

        public Polon6000IPValidation(long deviceId, List<AppObject> deviceList)
        {
            this.deviceId = deviceId;
            this.deviceList = deviceList;
        }

        public override string Validate(string text)
        {
            if (string.IsNullOrEmpty(text))
                return Translation.dictionary.Instance["IP Address must be not empty"];

            Regex regex = new Regex("^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

            if (!regex.Match(text).Success)          
                return Translation.dictionary.Instance["Enter the correct IP address"]; 

            // Devices whose Id equals deviceId are skipped, so re-saving a device with its own
            // address passes.
            foreach (AppObject dev in deviceList)
                if (dev is Polon6000 && dev.Id != deviceId && (dev as Polon6000).IP == text)
                    return Translation.dictionary.Instance["Device with this credentials alredy exists"];

            return "";
        }
    }
}
