/*
 * Holds the license values decoded from a key together with state that a policy writes later: the
 * used-device tally, the exceed and error flags, and the allowed license options. The counts and
 * the GalaxyEnabled and IsPolonControling flags are fixed at construction.
 */
using System;

namespace Calsavex.NIS.Common
{
	/// <summary>
	/// Ayarlanan lisans parametreleri
	/// </summary>
	[Serializable]
	public class LicenseSetting
	{
		public ushort UsedDevicesNumber { get; set; }

		public ushort ClientsNumber { get; private set; }

		public ushort DevicesNumber { get; private set; }

		public bool GalaxyEnabled { get; private set; }

		public bool IsPolonControling { get; private set; }

		public bool IsDeviceLicensedExeeded { get; set; }

		public bool IsErrorKey { get; set; }

		/// <summary>
		/// A public field that neither constructor sets, so it is false until assigned, and
		/// IsGalaxyCompatible stays false until then.
		/// </summary>
		public bool IsGalaxyInstalled;

		public bool IsGalaxyCompatible
		{
			get
			{
				return IsGalaxyInstalled && GalaxyEnabled;
			}
		}

		public bool IsLicensedExeeded { get; set; }

		/// <summary>
		/// Informs, if inegration with Assa Abloy is allowed
		/// </summary>
		public bool AssaAbloyEnabled
		{
			get
			{
				// Fixed at false, so any check that requires it, such as the one in
				// LimitedAvaibleDeviceKeyPolicy.getAvaibleLicense, never passes.
				return false;
			}
		}

		public LicenseSetting(ushort clientsNumber, ushort devicesNumber, bool galaxyEnabled)
		{
			this.ClientsNumber = clientsNumber;
			this.DevicesNumber = devicesNumber;
			this.GalaxyEnabled = galaxyEnabled;
			this.IsErrorKey = false;
			this.IsPolonControling = false;
		}

		public LicenseSetting(ushort clientsNumber, ushort devicesNumber, bool galaxyEnabled, bool isPolonControling) : this(clientsNumber, devicesNumber, galaxyEnabled)
		{
			this.IsPolonControling = isPolonControling;
		}

		/// <summary>
		/// Updating Licenses Options
		/// </summary>
		/// <param name="licenseOptions">Array with license options</param>
		public void updateLicenseOption(LicenseOption[] licenseOptions)
		{
			LicenseOptions = licenseOptions;
		}

		public LicenseOption[] LicenseOptions { get; private set; }
	}
}
