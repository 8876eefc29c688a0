/*
 * Abstract base for license policies that walks the application objects in tree order and marks
 * each one as licensed or over the limit. A subclass decides for each object through
 * getLicenseCounterOption and maps device counts to license types. SetLicenseToAppObjects feeds
 * the subclass a running counter and stores the tally and the exceed flag in licenseSetting, which
 * must be assigned before any member here runs. The XmlInclude attributes let XmlSerializer handle
 * the four listed subclasses through this base type.
 */
using System;
using System.Xml.Serialization;

namespace Calsavex.NIS.Common
{
	/// <summary>
	/// Key policy base class
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(AllAvaibleDeviceKeyPolicy))]
	[XmlInclude(typeof(DemoLicense))]
	[XmlInclude(typeof(LimitedAvaibleDeviceKeyPolicy))]
	[XmlInclude(typeof(PATorlarenAvailableDeviceKeyPolicy))]
	public abstract class KeyPolicy
	{
		// Lisans parametreleri
		public LicenseSetting licenseSetting { get; protected set; }

		// ProtectInfo'dan sonra dongu icin
		protected abstract LicenseCounterOption getLicenseCounterOption(LicenseData data);

		// Lisansla uyumlu Ayarlari olustur
		protected abstract LicenseOption[] getAvaibleLicense();

		// lisans tipini kontrol et
		public abstract LicenseType getLicenseTypeByNumber(int number);

		// Lisans tipine gore eleman sayisi
		public abstract ushort getDeviveNumberByType(LicenseType licenseType);

		public abstract string DisplayKeyInfo();
		
		public void SetLicenseToAppObjects()
		{
			ushort num = 0;
			// Cleared before the loop so the flag reflects only this pass; any setExceed or
			// setError result sets it again.
			this.licenseSetting.IsDeviceLicensedExeeded = false;
			bool flag = SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.SortedCollectionByTree != null;
			if (flag)
			{
				foreach (AppObject current in SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.SortedCollectionByTree)
				{
					// The counter passed in is the number of objects already counted, so the first
					// licensable object sees 0. Objects earlier in the tree therefore take the
					// licenses first.
					switch (this.getLicenseCounterOption(new LicenseData
					{
						appObject = current,
						counter = num
					}))
					{
					case LicenseCounterOption.ignore:
						AppObjects.SetLicenceExpiring(current, false);
						break;
					case LicenseCounterOption.count:
						num += 1;
						AppObjects.SetLicenceExpiring(current, false);
						break;
					case LicenseCounterOption.setExceed:
						AppObjects.SetLicenceExpiring(current, true);
						this.licenseSetting.IsDeviceLicensedExeeded = true;
						break;
					case LicenseCounterOption.setError:
						AppObjects.SetLicenceExpiring(current, true);
						this.licenseSetting.IsDeviceLicensedExeeded = true;
						break;
					}
				}
				// Written only when the tree collection exists; otherwise the previous
				// UsedDevicesNumber is kept.
				this.licenseSetting.UsedDevicesNumber = num;
			}
		}

		public ushort ClientsNumber
		{
			get
			{
				return this.licenseSetting.ClientsNumber;
			}
		}

		public ushort UsedElementsNumber
		{
			get
			{
				return this.licenseSetting.UsedDevicesNumber;
			}
		}

		public ushort ElementsNumber
		{
			get
			{
				return this.licenseSetting.DevicesNumber;
			}
		}
		
		public bool IsDemo()
		{
			return this is DemoLicense;
		}

		/// <summary>
		/// Appends the number for the four sized types, so 500 mapped to BUSINESS gives "BUSINESS
		/// (500)". INFINITY shows only its name, and any other type gives "Nonstandard".
		/// </summary>
		protected string DisplayLicenseInfoByNumber(int number)
		{
			LicenseType licenseTypeByNumber = this.getLicenseTypeByNumber(number);
			switch (licenseTypeByNumber)
			{
			case LicenseType.STANDARD:
				return LicenseType.STANDARD.ToString() + string.Format(" ({0})", number.ToString());
			case LicenseType.BUSINESS:
				return LicenseType.BUSINESS.ToString() + string.Format(" ({0})", number.ToString());
			case LicenseType.PROFESSIONAL:
				return LicenseType.PROFESSIONAL.ToString() + string.Format(" ({0})", number.ToString());
			case LicenseType.ENTERPRISE:
				return LicenseType.ENTERPRISE.ToString() + string.Format(" ({0})", number.ToString());
			case LicenseType.INFINITY:
				return LicenseType.INFINITY.ToString();
			}
			return LicenseType.Nonstandard.ToString();
		}

		public int getStandardClients()
		{
			return 4;
		}
	}
}
