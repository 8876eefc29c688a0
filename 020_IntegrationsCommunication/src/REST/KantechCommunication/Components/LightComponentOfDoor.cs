/*
 * Exposes a door's access type and KT model as enums. Each is read on demand as a string field
 * through GetStringValue and translated by a private lookup method. The constructor gives the
 * component an empty SmartLinkDataRow of extended fields.
 */
using Kantech.SmartLinkSDK;
using System;
using Utilities;

namespace IntegrationsCommunication.REST.KantechCommunication.Components
{
	public class LightComponentOfDoor : CustomLightComponent
	{
		public LightComponentOfDoor()
		{
			// Starts with an empty SmartLinkDataRow, so ExtendedFields is assigned from
			// construction onward.
			ExtendedFields = new SmartLinkDataRow();
		}

		public KantechRestDoorTypes DoorAccessType
		{
			get
			{
				String typeString = GetStringValue("DOORACCESS");
				return GetDoorAccessType(typeString);
			}
		}

		public KantechRestKTTypes KTType
		{
			get
			{
				String typeString = GetStringValue("KTTYPE");
				return GetKTType(typeString);
			}
		}

		/// <summary>
		/// Exact string match on the codes "0" through "9". Any other text, such as null, "10" or "
		/// 1", yields Undefined.
		/// </summary>
		private KantechRestKTTypes GetKTType(String data)
		{
			KantechRestKTTypes type = KantechRestKTTypes.Undefined;
			if (data == "0")
			{
				type = KantechRestKTTypes.KT200;
			}
			else if (data == "1")
			{
				type = KantechRestKTTypes.KT300;
			}
			else if (data == "2")
			{
				type = KantechRestKTTypes.KT100;
			}
			else if (data == "3")
			{
				type = KantechRestKTTypes.KT_NCC;
			}
			else if (data == "4")
			{
				type = KantechRestKTTypes.KT_IP;
			}
			else if (data == "5")
			{
				type = KantechRestKTTypes.KT400;
			}
			else if (data == "6")
			{
				type = KantechRestKTTypes.KTES;
			}
			else if (data == "7")
			{
				type = KantechRestKTTypes.KT401;
			}
			else if (data == "8")
			{
				type = KantechRestKTTypes.KT_Lite;
			}
			else if (data == "9")
			{
				type = KantechRestKTTypes.KTONE;
			}

			return type;
		}

		/// <summary>
		/// Only "1" and "2" select Entry or Exit. Every other value, including null and "0", falls
		/// back to Access.
		/// </summary>
		private KantechRestDoorTypes GetDoorAccessType(String data)
		{
			KantechRestDoorTypes type = KantechRestDoorTypes.Access;
			if (data == "1")
			{
				type = KantechRestDoorTypes.Entry;
			}
			else if (data == "2")
			{
				type = KantechRestDoorTypes.Exit;
			}
			return type;
		}
	}
}
