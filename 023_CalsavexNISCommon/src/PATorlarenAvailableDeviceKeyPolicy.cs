/*
 * License key policy that counts application objects against a licensed device limit and a set of
 * per-vendor integration flags. A policy is built either from a raw key byte array, read through
 * LicenseHelper, or by decrypting a JSON license string. Both paths create a LicenseSetting from
 * the client and device counts and then push the list of available options into it.
 * getLicenseCounterOption decides, for each object, whether it is ignored, counted, rejected for a
 * missing option or over the limit. Two switches convert between device counts and named license
 * tiers.
 */
using Seldelor.Utilities.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Calsavex.NIS.Common
{
    [Serializable]
    public class PATorlarenAvailableDeviceKeyPolicy : KeyPolicy
    {
        /// <summary>
        /// Shows license information chosen by the licensed device count.
        /// </summary>
        public override string DisplayKeyInfo()
        {
            return DisplayLicenseInfoByNumber(licenseSetting.DevicesNumber);
        }

        /// <summary>
        /// The vendor flags are private but marked JsonProperty, so Newtonsoft.Json writes and
        /// reads them. Keys without an explicit name use the property name, which decryptLicense
        /// relies on for isGalaxy and isPolonControling.
        /// </summary>
        [JsonProperty("isSatel")]
        private bool isSatel { get; set; }
        [JsonProperty]
        private bool isSiemens { get; set; }
        [JsonProperty("isGalaxy")]
        private bool isGalaxy { get; set; }
        [JsonProperty("isTexacom")]
        private bool isTexacom { get; set; }
        [JsonProperty("isAssaAbloy")]
        private bool isAssaAbloy { get; set; }
        [JsonProperty]
        private bool isHartman { get; set; }
        [JsonProperty]
        private bool isCalteto { get; set; }
        [JsonProperty]
        private bool isStentofon { get; set; }
        [JsonProperty]
        private bool isValert { get; set; }
        [JsonProperty]
        private bool isPolonControling { get; set; }
        [JsonProperty]
        private bool isVarya { get; set; }
        [JsonProperty]
        private bool isAscom { get; set; }
        [JsonProperty]
        private bool isBellarel { get; set; }
        [JsonProperty]
        private bool isAmbient { get; set; }
        [JsonProperty]
        private bool isListec { get; set; }
        [JsonProperty]
        private bool isRoger { get; set; }
        [JsonProperty]
        private bool isSaik { get; set; }
        [JsonProperty]

        private bool isObvaria { get; set; }

        /// <summary>
        /// Holds the hardware id, license GUID and order number passed in through the three setters
        /// further down.
        /// </summary>
        public AddInfoForLicenseFile noHardwareKeyInfo = new AddInfoForLicenseFile();
        public PATorlarenAvailableDeviceKeyPolicy()
        { }

        /// <summary>
        /// Order matters here: licenseSetting must exist before getAvaibleLicense runs, since that
        /// method reads AssaAbloyEnabled and IsGalaxyCompatible from it.
        /// </summary>
        public PATorlarenAvailableDeviceKeyPolicy(byte[] array)
        {
            ushort clientNumber = LicenseHelper.GetClientsNumber(array);
            ushort elementNunber = LicenseHelper.GetDeviceNumber(array);
            isSatel = LicenseHelper.hasSatel(array);
            isSiemens = LicenseHelper.hasSiemens(array);
            isGalaxy = LicenseHelper.hasGalaxy(array);
            isTexacom = LicenseHelper.hasTexacom(array);
            isAssaAbloy = LicenseHelper.hasAssaAbloy(array);
            isHartman = LicenseHelper.hasHartman(array);
            isCalteto = LicenseHelper.hasCalteto(array);
            isStentofon = LicenseHelper.hasStentofon(array);
            isValert = LicenseHelper.hasValert(array);
            isPolonControling = LicenseHelper.hasPolonControling(array);
            isVarya = LicenseHelper.hasVarya(array);
            isAscom = LicenseHelper.hasAscom(array);
            isAmbient = LicenseHelper.hasAmbient(array);
            isBellarel = LicenseHelper.hasBellarel(array);
            isListec = LicenseHelper.hasListec(array);
            isRoger = LicenseHelper.hasRoger(array);
            isSaik = LicenseHelper.hasSaik(array);
            isObvaria = LicenseHelper.hasObvaria(array);

            // LicenseSetting receives the Galaxy and PolonControling flags along with the counts;
            // the other flags stay only on this object.
            licenseSetting = new LicenseSetting(clientNumber, elementNunber, isGalaxy, isPolonControling);
            LicenseOption[] availableLicense = getAvaibleLicense();
            licenseSetting.updateLicenseOption(availableLicense);

        }

        /// <summary>
        /// Objects marked INotLicensed or mapped to LicenseOption.None are ignored. Otherwise,
        /// while the counter is below DevicesNumber or the limit is 65535, which this code treats
        /// as unlimited, the object is counted if its option is granted and set as an error if not.
        /// At or above the limit it is reported as exceeded. Example: with a limit of 200, a Basic
        /// object at counter 199 is counted, and at counter 200 it gives setExceed.
        /// </summary>
        protected override LicenseCounterOption getLicenseCounterOption(LicenseData data)
        {
            AppObject ao = data.appObject;
            ushort number = data.counter;
            if (ao is INotLicensed)
                return LicenseCounterOption.ignore;
            LicenseOption licenseOption = Tools.getLicenseOption(ao, AppObjects.Instance.Collection);
            if (licenseOption == LicenseOption.None)
                return LicenseCounterOption.ignore;
            if (number < licenseSetting.DevicesNumber || licenseSetting.DevicesNumber == 65535)
            {
                if (licenseOption == LicenseOption.Basic)
                    return LicenseCounterOption.count;
                if (licenseOption == LicenseOption.AssaAbloy && isAssaAbloy)
                    return LicenseCounterOption.count;
                // Galaxy needs both the key flag and a Galaxy-compatible setting.
                if (licenseOption == LicenseOption.Galaxy && isGalaxy && licenseSetting.IsGalaxyCompatible)
                    return LicenseCounterOption.count;
                if (licenseOption == LicenseOption.Hartmann && isHartman)
                    return LicenseCounterOption.count;
                if (licenseOption == LicenseOption.Stentofon && isStentofon)
                    return LicenseCounterOption.count;
                if (licenseOption == LicenseOption.Calteto && isCalteto)
                    return LicenseCounterOption.count;
                if (licenseOption == LicenseOption.Satel && isSatel)
                    return LicenseCounterOption.count;
                if (licenseOption == LicenseOption.Siemens && isSiemens)
                    return LicenseCounterOption.count;
                if (licenseOption == LicenseOption.Texecom && isTexacom)
                    return LicenseCounterOption.count;
                if (licenseOption == LicenseOption.Valert && isValert)
                    return LicenseCounterOption.count;
                if (licenseOption == LicenseOption.Varya && isVarya)
                    return LicenseCounterOption.count;
                if (licenseOption == LicenseOption.Ascom && isAscom)
                    return LicenseCounterOption.count;
                if (licenseOption == LicenseOption.Bellarel && isBellarel)
                    return LicenseCounterOption.count;
                if (licenseOption == LicenseOption.Listec && isListec)
                    return LicenseCounterOption.count;
                if (licenseOption == LicenseOption.Ambient && isAmbient)
                    return LicenseCounterOption.count;
                if (licenseOption == LicenseOption.Roger && isRoger)
                    return LicenseCounterOption.count;
                if (licenseOption == LicenseOption.Saik && isSaik)
                    return LicenseCounterOption.count;
                if (licenseOption == LicenseOption.Obvaria && isObvaria)
                    return LicenseCounterOption.count;
                // The option is known and the limit is not reached, but the key does not grant
                // that option.
                return LicenseCounterOption.setError;
            }
            return LicenseCounterOption.setExceed;
        }

        /// <summary>
        /// Basic is always available. Each vendor option is added only when its key flag is set,
        /// with AssaAbloy also needing AssaAbloyEnabled and Galaxy also needing IsGalaxyCompatible
        /// on the setting.
        /// </summary>
        protected override LicenseOption[] getAvaibleLicense()
        {
            List<LicenseOption> avaibleLicenseOption = new List<LicenseOption>();
            // available on this license option
            avaibleLicenseOption.Add(LicenseOption.Basic);

            // if license has this option
            if (isAssaAbloy && licenseSetting.AssaAbloyEnabled)
                avaibleLicenseOption.Add(LicenseOption.AssaAbloy);
            if (isGalaxy && licenseSetting.IsGalaxyCompatible)
                avaibleLicenseOption.Add(LicenseOption.Galaxy);
            if (isHartman)
                avaibleLicenseOption.Add(LicenseOption.Hartmann);
            if (isStentofon)
                avaibleLicenseOption.Add(LicenseOption.Stentofon);
            if (isCalteto)
                avaibleLicenseOption.Add(LicenseOption.Calteto);
            if (isSatel)
                avaibleLicenseOption.Add(LicenseOption.Satel);
            if (isSiemens)
                avaibleLicenseOption.Add(LicenseOption.Siemens);
            if (isTexacom)
                avaibleLicenseOption.Add(LicenseOption.Texecom);
            if (isValert)
                avaibleLicenseOption.Add(LicenseOption.Valert);
            if (isVarya)
                avaibleLicenseOption.Add(LicenseOption.Varya);
            if (isObvaria)
                avaibleLicenseOption.Add(LicenseOption.Obvaria);
            if (isAscom)
                avaibleLicenseOption.Add(LicenseOption.Ascom);
            if (isBellarel)
                avaibleLicenseOption.Add(LicenseOption.Bellarel);
            if (isAmbient)
                avaibleLicenseOption.Add(LicenseOption.Ambient);
            if (isListec)
                avaibleLicenseOption.Add(LicenseOption.Listec);
            if (isRoger)
                avaibleLicenseOption.Add(LicenseOption.Roger);
            if (isSaik)
                avaibleLicenseOption.Add(LicenseOption.Saik);

            return avaibleLicenseOption.ToArray();
        }

        /// <summary>
        /// Maps the exact tier device counts to license types; any other count, for example 750, is
        /// Nonstandard.
        /// </summary>
        public override LicenseType getLicenseTypeByNumber(int number)
        {
            switch (number)
            {
                case 65535:
                    return LicenseType.INFINITY;
                case 2000:
                    return LicenseType.ENTERPRISE;
                case 1000:
                    return LicenseType.PROFESSIONAL;
                case 500:
                    return LicenseType.BUSINESS;
                case 200:
                    return LicenseType.STANDARD;
                default:
                    return LicenseType.Nonstandard;
            }
        }

        /// <summary>
        /// Inverse of getLicenseTypeByNumber for the named tiers. Nonstandard and any other type
        /// give 0, so a round trip starting at 750 ends at 0, not 750.
        /// </summary>
        public override ushort getDeviveNumberByType(LicenseType licenseType)
        {
            switch (licenseType)
            {
                case LicenseType.STANDARD:
                    return 200;
                case LicenseType.BUSINESS:
                    return 500;
                case LicenseType.PROFESSIONAL:
                    return 1000;
                case LicenseType.ENTERPRISE:
                    return 2000;
                case LicenseType.INFINITY:
                    return 65535;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// All three setters forward to noHardwareKeyInfo and return true unconditionally.
        /// </summary>
        public bool setHardIdToAdditional(string hardwareId)
        {
            noHardwareKeyInfo.setHardwareId(hardwareId);
            return true;
        }

        public bool setlicenseGuidToAdditional(string licenseGuid)
        {
            noHardwareKeyInfo.setLicenseGuid(licenseGuid);
            return true;
        }

        public bool setOrderNumberToAdditional(string orderNumber)
        {
            noHardwareKeyInfo.setOrderNumber(orderNumber);
            return true;
        }

        /// <summary>
        /// Encrypts the given text through SimpleEncryptor and returns the result as a string.
        /// </summary>
        public string encryptLicense(string tekst)
        {
            return SimpleEncryptor.EncryptToString(tekst);
        }

        /// <summary>
        /// Builds a new policy from an encrypted JSON license instead of changing this one. The
        /// vendor flags come from deserializing the text with trailing NUL characters removed. The
        /// license setting is rebuilt from the top-level ClientsNumber, ElementsNumber, isGalaxy
        /// and isPolonControling values, and available options are then recomputed as in the
        /// byte-array constructor. The result is returned as object.
        /// </summary>
        public object decryptLicense(string decrypt)
        {
            decrypt = SimpleEncryptor.DecryptFromString(decrypt);
            PATorlarenAvailableDeviceKeyPolicy deckey = JsonConvert.DeserializeObject<PATorlarenAvailableDeviceKeyPolicy>(decrypt.TrimEnd('\0'));
            var jObject = JObject.Parse(decrypt);
            var licenseSettingArr = jObject["licenseSetting"].Children().ToList();

            ushort clientsNumber_New = (ushort)jObject["ClientsNumber"];
            ushort ElementsNumber_New = (ushort)jObject["ElementsNumber"];
            bool IsGalaxy_New = (bool)jObject["isGalaxy"];
            bool IsPolonControling_New = (bool)jObject["isPolonControling"];
            // Replaces whatever licenseSetting deserialization produced, so the options are
            // derived from the current flags.
            deckey.licenseSetting = new LicenseSetting(clientsNumber_New, ElementsNumber_New, IsGalaxy_New, IsPolonControling_New);
            LicenseOption[] availableLicense = deckey.getAvaibleLicense();
            deckey.licenseSetting.updateLicenseOption(availableLicense);
            return deckey;
        }
    }
}
