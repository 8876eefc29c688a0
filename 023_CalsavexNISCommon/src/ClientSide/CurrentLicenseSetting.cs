/*
 * Holds process-wide copies of the license fields received at login. Set overwrites all of them
 * from a KeyPolicy, and IsTheSameLicence reports whether another KeyPolicy matches what is stored.
 */
using DorsaTor.Essential;

namespace Calsavex.NIS.Common.ClientSide
{
	public static class CurrentLicenseSetting
	{
		public static ushort ClientsNumber;
		public static ushort DevicesNumber;
		public static ushort UsedDevicesNumber;
		public static bool GalaxyEnabled;
		public static bool AssaAbloyEnabled;
		public static bool IsProgramDemo;
		public static bool DevicesLicensedExceeded;
		public static bool IsKeyLicensedError;
		public static LicenseOption[] LicenseOptions;
		public static bool IsPolonControling;

		internal static void Set(KeyPolicy license)
		{
			IsProgramDemo = license.IsDemo();
			DevicesLicensedExceeded = license.licenseSetting.IsLicensedExeeded;
			IsKeyLicensedError = license.licenseSetting.IsErrorKey;
			ClientsNumber = license.licenseSetting.ClientsNumber;
			UsedDevicesNumber = license.licenseSetting.UsedDevicesNumber;
			DevicesNumber = license.licenseSetting.DevicesNumber;
			GalaxyEnabled = license.licenseSetting.GalaxyEnabled;
			AssaAbloyEnabled = license.licenseSetting.AssaAbloyEnabled;
			LicenseOptions = license.licenseSetting.LicenseOptions;
			IsPolonControling = license.licenseSetting.IsPolonControling;
		}

		internal static bool IsTheSameLicence(KeyPolicy license)
		{
			bool result = false;
			// Compares every stored scalar except UsedDevicesNumber, so a change only in used
			// devices still counts as the same license.
			if(IsProgramDemo == license.IsDemo()
				&& DevicesLicensedExceeded == license.licenseSetting.IsLicensedExeeded
				&& IsKeyLicensedError == license.licenseSetting.IsErrorKey
				&& ClientsNumber == license.licenseSetting.ClientsNumber
				&& DevicesNumber == license.licenseSetting.DevicesNumber
				&& GalaxyEnabled == license.licenseSetting.GalaxyEnabled
				&& AssaAbloyEnabled == license.licenseSetting.AssaAbloyEnabled
				&& IsPolonControling == license.licenseSetting.IsPolonControling)
			{
				result = true;
			}
			else
			{
				result = false;
			}

			// Next, each option in the given license must also be in the stored list, while extra
			// stored options don't matter. With stored {A, B}, given {A} keeps the result true and
			// given {A, C} makes it false.
			foreach(var licenseOption in new System.Collections.Generic.List<LicenseOption>(license.licenseSetting.LicenseOptions))
			{
				// A new list is built for each option, and Contains relies on the options' own
				// equality.
				if(!new System.Collections.Generic.List<LicenseOption>(LicenseOptions).Contains(licenseOption))
				{
					result = false;
					break;
				}
			}
			return result;
		}
	}
}
