/*
 * A demo license policy with one client, zero devices and no expansion options. Apart from
 * INotLicensed objects, every object offered for counting is reported as over the limit.
 */
namespace Calsavex.NIS.Common
{
    using System;

    [Serializable]
    public class DemoLicense : KeyPolicy
    {
        #region Constructors

        public DemoLicense()
        {
            // The arguments follow the same order as the key constructor: client count, device
            // count, partner flag. The empty option list leaves no device type licensed.
            licenseSetting = new LicenseSetting(1, 0, false);
            LicenseOption[] expansions = getAvaibleLicense();
            licenseSetting.updateLicenseOption(expansions);
        }

        #endregion

        #region Override Methods

        protected override LicenseOption[] getAvaibleLicense()
        {
            return new LicenseOption[0];
        }

        /// <summary>
        /// This override never reads data.counter, so even the first licensable object returns
        /// setExceed.
        /// </summary>
        protected override LicenseCounterOption getLicenseCounterOption(LicenseData data)
        {
            AppObject serializebleAppObj = data.appObject;

            if (serializebleAppObj is INotLicensed)
            {
                return LicenseCounterOption.ignore;
            }

            return LicenseCounterOption.setExceed;
        }

        #endregion

        /// <summary>
        /// The same DEMO type is returned whatever number is passed.
        /// </summary>
        public override LicenseType getLicenseTypeByNumber(int number)
        {
            return LicenseType.DEMO;
        }

        public override ushort getDeviveNumberByType(LicenseType licenseType)
        {
            return 0;
        }

        public override string DisplayKeyInfo()
        {
            return Translation.dictionary.Instance["Demo version"];
        }
    }
}
