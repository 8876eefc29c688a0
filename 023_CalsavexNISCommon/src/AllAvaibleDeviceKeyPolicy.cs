/*
 * Decides for each application object offered to the license counter whether it is ignored,
 * counted, rejected or over the limit, using the device count and feature flags held in
 * licenseSetting. The byte-array constructor reads client and device numbers from a key, builds
 * licenseSetting, then hands it the list from getAvaibleLicense. That same list later gates each
 * device's license option in getLicenseCounterOption. getLicenseTypeByNumber and
 * getDeviveNumberByType map between four fixed device counts and the named license tiers.
 */
namespace Calsavex.NIS.Common
{
    using Quasaren.Net.PlaybackServer.PlaybackCamera;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Torlaren.Integrations.Polon;


    [Serializable]
    public class AllAvaibleDeviceKeyPolicy : KeyPolicy
    {
        #region LicenseOption Methods

        /// <summary>
        /// The order of checks matters: INotLicensed objects are ignored before any limit applies,
        /// and the Galaxy and device-type checks only run while under the limit. Example: with
        /// DevicesNumber 100, a counter of 99 goes on to those checks, while a counter of 100
        /// returns setExceed at once.
        /// </summary>
        protected override LicenseCounterOption getLicenseCounterOption(LicenseData data)
        {
            AppObject serializebleAppObj = data.appObject;
            ushort counter = data.counter;

            if (serializebleAppObj is INotLicensed)
            {
                return LicenseCounterOption.ignore;
            }

            // A DevicesNumber of 65535 lifts the limit entirely; it is the same value that
            // getLicenseTypeByNumber maps to INFINITY.
            if (counter < licenseSetting.DevicesNumber || licenseSetting.DevicesNumber == 65535)
            {
                // Check galaxy license
                if (!licenseSetting.IsGalaxyCompatible && serializebleAppObj is IGalaxyElement)
                {
                    // A Galaxy element on a key without Galaxy compatibility is rejected even when
                    // the device count would still allow it.
                    return LicenseCounterOption.setError;
                }

                // Check license by devices type
                {
                    // The device's option must appear in getAvaibleLicense. That list includes
                    // Galaxy and AssaAbloy only when their settings are on, so this check also
                    // depends on licenseSetting.
                    var deviceLicenseOption = Tools.getLicenseOption(serializebleAppObj, AppObjects.Instance.Collection);
                    if (!getAvaibleLicense().Any(x => x == deviceLicenseOption))
                    {
                        return LicenseCounterOption.setError;
                    }
                }

                return LicenseCounterOption.count;
            }

            return LicenseCounterOption.setExceed;
        }

        /// <summary>
        /// Nine options are included on every call, and Galaxy and AssaAbloy are appended only when
        /// their flags are set. The list is rebuilt each time, so it follows the current
        /// licenseSetting.
        /// </summary>
        protected override LicenseOption[] getAvaibleLicense()
        {
            List<LicenseOption> list = new List<LicenseOption>();
            list.AddRange(new LicenseOption[] {
                LicenseOption.Basic,
                LicenseOption.Hartmann,
                LicenseOption.Satel,
                LicenseOption.Siemens,
                LicenseOption.Texecom,
                LicenseOption.Varya,
                LicenseOption.Ascom,
                LicenseOption.Ambient,
                LicenseOption.Bellarel
            });
            if (licenseSetting.IsGalaxyCompatible) list.Add(LicenseOption.Galaxy);

            if (licenseSetting.AssaAbloyEnabled)
                list.Add(LicenseOption.AssaAbloy);

            return list.ToArray();
        }

        #endregion

        #region Constructors

        public AllAvaibleDeviceKeyPolicy()
        {
            // empty
        }

        /// <summary>
        /// Any array shorter than 651 bytes throws IndexOutOfRangeException at the partner check,
        /// which reads up to index 650.
        /// </summary>
        public AllAvaibleDeviceKeyPolicy(byte[] array)
        {
            var cN = LicenseHelper.GetClientsNumber(array);
            var dN = LicenseHelper.GetDeviceNumber(array);

            // PARTENER
            var isPartenerSpecificKey =
                array[600] == 10 &&
                array[601] == 117 &&
                array[646] == 0 &&
                array[647] == 0 &&
                array[648] == 0 &&
                array[649] == 0 &&
                array[650] == 0;

            // The partner flag is true only when all seven checked bytes hold the listed values.
            // licenseSetting must exist before getAvaibleLicense runs, because that method reads
            // IsGalaxyCompatible and AssaAbloyEnabled from it.
            licenseSetting = new LicenseSetting(cN, dN, isPartenerSpecificKey);
            LicenseOption[] expansions = getAvaibleLicense();
            licenseSetting.updateLicenseOption(expansions);
        }

        #endregion

        /// <summary>
        /// Only the four exact counts map to named tiers; any other value, for example 250, yields
        /// Nonstandard.
        /// </summary>
        public override LicenseType getLicenseTypeByNumber(int deviceNumber)
        {
            switch (deviceNumber)
            {
                case 65535:
                    return LicenseType.INFINITY;
                case 1000:
                    return LicenseType.ENTERPRISE;
                case 500:
                    return LicenseType.PROFESSIONAL;
                case 100:
                    return LicenseType.STANDARD;
                default:
                    return LicenseType.Nonstandard;
            }
        }

        /// <summary>
        /// This is the inverse of getLicenseTypeByNumber. Nonstandard and any other type give 0, so
        /// a count of 250 does not survive a round trip and comes back as 0.
        /// </summary>
        public override ushort getDeviveNumberByType(LicenseType licenseType)
        {
            switch (licenseType)
            {
                case LicenseType.STANDARD:
                    return 100;
                case LicenseType.PROFESSIONAL:
                    return 500;
                case LicenseType.ENTERPRISE:
                    return 1000;
                case LicenseType.INFINITY:
                    return 65535;
                default:
                    return 0;
            }
        }

        public override string DisplayKeyInfo()
        {
            return DisplayLicenseInfoByNumber(licenseSetting.DevicesNumber);
        }
    }
}
