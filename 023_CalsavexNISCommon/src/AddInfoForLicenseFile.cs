/*
 * Serializable holder for three license strings, which can be set through the public properties or
 * through the setter methods.
 */
namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class AddInfoForLicenseFile
    {
        
        public string hardwareId { get; set; }
        public string licenseGuid { get; set; }
        public string orderNumber { get; set; }
        
        public AddInfoForLicenseFile()
        {
            // All three fields start with the same placeholder text and keep it until they are
            // set.
            this.hardwareId = "HardwareKey";
            this.licenseGuid = "HardwareKey";
            this.orderNumber = "HardwareKey";
        }

        /// <summary>
        /// Each setter assigns the value without any check and always returns true, so a caller
        /// cannot tell from the result whether a set failed.
        /// </summary>
        public bool setHardwareId(string hardwareId)
        {
            this.hardwareId = hardwareId;
            return true;
        }

        public bool setLicenseGuid(string licenseGuid)
        {
            this.licenseGuid = licenseGuid;
            return true;
        }

        public bool setOrderNumber(string orderNumber)
        {
            this.orderNumber = orderNumber;
            return true;
        }

    }
}
