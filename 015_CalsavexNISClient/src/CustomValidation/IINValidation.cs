/*
 * Validates an integration identification number. The inherited length check runs first, and only
 * when it passes is the text compared with the numbers of all other DSCNEO devices. A duplicate
 * yields a translated message; otherwise the length result, which is empty on success, is
 * returned.
 */
using System.Collections.Generic;
using Calsavex.NIS.Common;

namespace Calsavex.NIS.Client.CustomValidation
{
    public class IINValidation : LengthValidation
    {
        public long deviceId { get; set; }
        List<AppObject> deviceList { get; set; }

        public IINValidation(long deviceId, List<AppObject> deviceList,int Length) : base(Length) 
        {
            this.deviceId = deviceId;
            this.deviceList = deviceList;
        }

        public override string Validate(string text)
        {
            string lenghtValidation = base.Validate(text);
            if (lenghtValidation == "")
                foreach (AppObject dev in deviceList)
                    if (dev is DSCNEO && dev.Id != deviceId && (dev as DSCNEO).IntegrationIdentificationNumber == text)
                        return Translation.dictionary.Instance["Integration Identification Number has already been repeated"];
            return lenghtValidation;
        }
    }
}
