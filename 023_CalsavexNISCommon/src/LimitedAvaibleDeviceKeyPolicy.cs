/*
 * A license policy built from a key byte buffer. The constructor decodes the client and device
 * counts and one flag per LicenseOption through LicenseHelper, creates the LicenseSetting, then
 * stores the list of options the key allows. During KeyPolicy.SetLicenseToAppObjects,
 * getLicenseCounterOption judges each object against the device limit and those flags. Device
 * counts of 200, 500, 1000 and 2000 map to named license types, and 65535 lifts the limit
 * entirely.
 */
using System;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
	/// <summary>
	/// Ogranicznony klucz
	/// </summary>
	[Serializable]
	public class LimitedAvaibleDeviceKeyPolicy : KeyPolicy
	{
		public override string DisplayKeyInfo()
		{
			// Keyed on the device count, so 1000 gives "PROFESSIONAL (1000)" and 300 gives
			// "Nonstandard".
			return base.DisplayLicenseInfoByNumber((int)base.licenseSetting.DevicesNumber);
		}
		
		/// <summary>
		/// These flags are private and set only by the byte-array constructor; the parameterless
		/// constructor leaves them all false and licenseSetting null.
		/// </summary>
		private bool isSatel { get; set; }

		private bool isSiemens { get; set; }

		private bool isGalaxy { get; set; }

		private bool isTexacom { get; set; }

		private bool isAssaAbloy { get; set; }

		private bool isHartman { get; set; }

		private bool isCalteto { get; set; }

		private bool isStentofon { get; set; }

		private bool isValert { get; set; }

		private bool isPolonControling { get; set; }

		private bool isVarya { get; set; }

		private bool isAscom { get; set; }

		private bool isBellarel { get; set; }

		private bool isAmbient { get; set; }
		
		private bool isListec { get; set; }

		private bool isRoger { get; set; }

		private bool isSaik { get; set; }

		private bool isObvaria { get; set; }

		/// <summary>
		/// Parameterless constructor for XmlSerializer
		/// </summary>
		public LimitedAvaibleDeviceKeyPolicy()
		{
		}

		/// <summary>
		/// Reads the counts by direct index at 594 to 597, so the array needs at least 598 bytes.
		/// The flag bytes from 620 onward are guarded by arrayHasIndex.
		/// </summary>
		public LimitedAvaibleDeviceKeyPolicy(byte[] array)
		{
			ushort clientsNumber = LicenseHelper.GetClientsNumber(array);
			ushort deviceNumber = LicenseHelper.GetDeviceNumber(array);
			this.isSatel = LicenseHelper.hasSatel(array);
			this.isSiemens = LicenseHelper.hasSiemens(array);
			this.isGalaxy = LicenseHelper.hasGalaxy(array);
			this.isTexacom = LicenseHelper.hasTexacom(array);
			this.isAssaAbloy = LicenseHelper.hasAssaAbloy(array);
			this.isHartman = LicenseHelper.hasHartman(array);
			this.isCalteto = LicenseHelper.hasCalteto(array);
			this.isStentofon = LicenseHelper.hasStentofon(array);
			this.isValert = LicenseHelper.hasValert(array);
			this.isPolonControling = LicenseHelper.hasPolonControling(array);
			this.isVarya = LicenseHelper.hasVarya(array);
			this.isAscom = LicenseHelper.hasAscom(array);
			this.isAmbient = LicenseHelper.hasAmbient(array);
			this.isBellarel = LicenseHelper.hasBellarel(array);
			this.isListec = LicenseHelper.hasListec(array);
			this.isRoger = LicenseHelper.hasRoger(array);
			this.isSaik = LicenseHelper.hasSaik(array);
			this.isObvaria = LicenseHelper.hasObvaria(array);

			// licenseSetting must be assigned before getAvaibleLicense runs, because that method
			// reads AssaAbloyEnabled and IsGalaxyCompatible from it; swapping these lines would
			// throw a NullReferenceException. IsGalaxyInstalled is still false at this point, so
			// Galaxy is never in the list stored at construction.
			this.licenseSetting = new LicenseSetting(clientsNumber, deviceNumber, this.isGalaxy, this.isPolonControling);
			LicenseOption[] avaibleLicenses = this.getAvaibleLicense();
			this.licenseSetting.updateLicenseOption(avaibleLicenses);
		}

		protected override LicenseCounterOption getLicenseCounterOption(LicenseData data)
		{
			AppObject appObject = data.appObject;
			ushort counter = data.counter;
			// Objects that implement INotLicensed, and objects whose option resolves to Unknown,
			// are ignored: they are neither counted nor marked.
			bool flag = appObject is INotLicensed;
			LicenseCounterOption result;
			if (flag)
			{
				result = LicenseCounterOption.ignore;
			}
			else
			{
				// The option is resolved against the full AppObjects collection, not the
				// tree-sorted one that the caller iterates.
				LicenseOption licenseOption = Tools.getLicenseOption(appObject, SingletonBase<AppObjects, ManagerLoader<AppObjects>>.Instance.Collection);
				bool flag2 = licenseOption == LicenseOption.Unknown;
				if (flag2)
				{
					result = LicenseCounterOption.ignore;
				}
				else
				{
					// The limit is tested before the option, so once the counter reaches
					// DevicesNumber every further licensable object gets setExceed, even one whose
					// option the key lacks. A value of 65535 disables the limit. For example, with
					// DevicesNumber 200 a Basic object at counter 199 gives count, and at counter
					// 200 gives setExceed.
					bool flag3 = (int)counter < (int)base.licenseSetting.DevicesNumber || base.licenseSetting.DevicesNumber == 65535;
					if (flag3)
					{
						// Basic always counts; every other option counts only when the matching
						// key flag is set.
						bool flag4 = licenseOption == LicenseOption.Basic;
						if (flag4)
						{
							result = LicenseCounterOption.count;
						}
						else
						{
							bool flag5 = licenseOption == LicenseOption.AssaAbloy && this.isAssaAbloy;
							if (flag5)
							{
								result = LicenseCounterOption.count;
							}
							else
							{
								// Galaxy also needs IsGalaxyCompatible, which holds only after
								// IsGalaxyInstalled has been set on licenseSetting.
								bool flag6 = licenseOption == LicenseOption.Galaxy && this.isGalaxy && base.licenseSetting.IsGalaxyCompatible;
								if (flag6)
								{
									result = LicenseCounterOption.count;
								}
								else
								{
									bool flag7 = licenseOption == LicenseOption.Hartmann && this.isHartman;
									if (flag7)
									{
										result = LicenseCounterOption.count;
									}
									else
									{
										bool flag8 = licenseOption == LicenseOption.Stentofon && this.isStentofon;
										if (flag8)
										{
											result = LicenseCounterOption.count;
										}
										else
										{
											bool flag9 = licenseOption == LicenseOption.Calteto && this.isCalteto;
											if (flag9)
											{
												result = LicenseCounterOption.count;
											}
											else
											{
												bool flag10 = licenseOption == LicenseOption.Satel && this.isSatel;
												if (flag10)
												{
													result = LicenseCounterOption.count;
												}
												else
												{
													bool flag11 = licenseOption == LicenseOption.Siemens && this.isSiemens;
													if (flag11)
													{
														result = LicenseCounterOption.count;
													}
													else
													{
														bool flag12 = licenseOption == LicenseOption.Texecom && this.isTexacom;
														if (flag12)
														{
															result = LicenseCounterOption.count;
														}
														else
														{
															bool flag13 = licenseOption == LicenseOption.Valert && this.isValert;
															if (flag13)
															{
																result = LicenseCounterOption.count;
															}
															else
															{
																bool flag14 = licenseOption == LicenseOption.Varya && this.isVarya;
																if (flag14)
																{
																	result = LicenseCounterOption.count;
																}
																else
																{
																	bool flag15 = licenseOption == LicenseOption.Ascom && this.isAscom;
																	if (flag15)
																	{
																		result = LicenseCounterOption.count;
																	}
																	else
																	{
																		bool flag16 = licenseOption == LicenseOption.Bellarel && this.isBellarel;
																		if (flag16)
																		{
																			result = LicenseCounterOption.count;
																		}
																		else
																		{
																			bool flag17 = licenseOption == LicenseOption.Ambient && this.isAmbient;
																			if (flag17)
																			{
																				result = LicenseCounterOption.count;
																			}
																			else
																			{
																				bool flag18 = licenseOption == LicenseOption.Listec && this.isListec;
																				if (flag18)
																				{
																					result = LicenseCounterOption.count;
																				}
																				else
																				{
																					bool flag19 = licenseOption == LicenseOption.Roger && this.isRoger;
																					if (flag19)
																					{
																						result = LicenseCounterOption.count;
																					}
																					else
																					{
																						bool flag20 = licenseOption == LicenseOption.Saik && this.isSaik;
																						if (flag20)
																						{
																							result = LicenseCounterOption.count;
																						}
																						else
																						{
																							bool flag21 = licenseOption == LicenseOption.Obvaria && this.isObvaria;
																							if (flag21)
																							{
																								result = LicenseCounterOption.count;
																							}
																							else
																							{
																								// Reached for an option the key does not enable, or
																								// for an option not tested above;
																								// SetLicenseToAppObjects treats this result the same
																								// as setExceed.
																								result = LicenseCounterOption.setError;
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
					else
					{
						result = LicenseCounterOption.setExceed;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Builds the allowed option list in a fixed order starting with Basic; the constructor
		/// stores it through updateLicenseOption.
		/// </summary>
		protected override LicenseOption[] getAvaibleLicense()
		{
			List<LicenseOption> list = new List<LicenseOption>();
			list.Add(LicenseOption.Basic);
			// AssaAbloyEnabled returns false, so this branch is not taken whatever the key flag
			// says.
			bool flag = this.isAssaAbloy && base.licenseSetting.AssaAbloyEnabled;
			if (flag)
			{
				list.Add(LicenseOption.AssaAbloy);
			}
			bool flag2 = this.isGalaxy && base.licenseSetting.IsGalaxyCompatible;
			if (flag2)
			{
				list.Add(LicenseOption.Galaxy);
			}
			bool flag3 = this.isHartman;
			if (flag3)
			{
				list.Add(LicenseOption.Hartmann);
			}
			bool flag4 = this.isStentofon;
			if (flag4)
			{
				list.Add(LicenseOption.Stentofon);
			}
			bool flag5 = this.isCalteto;
			if (flag5)
			{
				list.Add(LicenseOption.Calteto);
			}
			bool flag6 = this.isSatel;
			if (flag6)
			{
				list.Add(LicenseOption.Satel);
			}
			bool flag7 = this.isSiemens;
			if (flag7)
			{
				list.Add(LicenseOption.Siemens);
			}
			bool flag8 = this.isTexacom;
			if (flag8)
			{
				list.Add(LicenseOption.Texecom);
			}
			bool flag9 = this.isValert;
			if (flag9)
			{
				list.Add(LicenseOption.Valert);
			}
			bool flag10 = this.isVarya;
			if (flag10)
			{
				list.Add(LicenseOption.Varya);
			}
			bool flag11 = this.isAscom;
			if (flag11)
			{
				list.Add(LicenseOption.Ascom);
			}
			bool flag12 = this.isBellarel;
			if (flag12)
			{
				list.Add(LicenseOption.Bellarel);
			}
			bool flag13 = this.isAmbient;
			if (flag13)
			{
				list.Add(LicenseOption.Ambient);
			}
			bool flag14 = this.isListec;
			if (flag14)
			{
				list.Add(LicenseOption.Listec);
			}
			bool flag15 = this.isRoger;
			if (flag15)
			{
				list.Add(LicenseOption.Roger);
			}
			bool flag16 = this.isSaik;
			if (flag16)
			{
				list.Add(LicenseOption.Saik);
			}
			bool flag17 = this.isObvaria;
			if (flag17)
			{
				list.Add(LicenseOption.Obvaria);
			}
			return list.ToArray();
		}
		
 		/// <summary>
 		/// Only exact matches are named; any other count, such as 300 or 0, gives Nonstandard.
 		/// </summary>
 		public override LicenseType getLicenseTypeByNumber(int number)
		{
			LicenseType result;
			switch (number)
			{
			case 65535:
				result = LicenseType.INFINITY;
				break;
			case 2000:
				result = LicenseType.ENTERPRISE;
				break;
			case 1000:
				result = LicenseType.PROFESSIONAL;
				break;
			case 500:
				result = LicenseType.BUSINESS;
				break;
			case 200:
				result = LicenseType.STANDARD;
				break;
			default:
				result = LicenseType.Nonstandard;
				break;
			}
			return result;
		}

		/// <summary>
		/// The inverse of getLicenseTypeByNumber for the five named types. Nonstandard and any
		/// other value give 0, so a round trip holds only for the listed counts.
		/// </summary>
		public override ushort getDeviveNumberByType(LicenseType licenseType)
		{
			ushort result;
			switch (licenseType)
			{
			case LicenseType.STANDARD:
				result = 200;
				break;
			case LicenseType.BUSINESS:
				result = 500;
				break;
			case LicenseType.PROFESSIONAL:
				result = 1000;
				break;
			case LicenseType.ENTERPRISE:
				result = 2000;
				break;
			case LicenseType.INFINITY:
				result = 65535;
				break;
			default:
				result = 0;
				break;
			}
			return result;
		}
	}
}
