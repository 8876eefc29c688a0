/*
 * Builds the on-screen text and highlight colour for one ANPR message from the OCR and highlight
 * settings. TextBuilder joins only the fields whose Selected flag is set, each after its
 * configured label. OSDColor returns red when every enabled filter matches, using
 * SkladniatorNapisowy for the plate and country lists, and yellow otherwise.
 */
#region QuasarenImports
using System;
using Quasaren.Common.Enums;
using Quasaren.Common.Static;
using System.Drawing;
#endregion QuasarenImports

namespace Quasaren.Pos.PosDevice.ANPR
{
	/// <summary>
	/// Klasa odpowiadająca za możliwość stworzenia pseudo OSD
	/// </summary>
	public static class ANPR_OSD
	{
		internal static string TextBuilder(ANPR_message anprMessage, ANPR_OCRSettings ocrSettings, string state)
		{
			string toReturn = "";
			try
			{
				if (ocrSettings.NumberOkDateAndTimeSelected)
				{
					DateTime dateTime;
					DateTime result = new DateTime(1970, 1, 1, 0, 0, 0, 0);
					// Rounds the millisecond timestamp to whole seconds past the Unix epoch, e.g.
					// 1600 ms gives 2 s, then converts it to local time, treating the
					// unspecified-kind base as UTC.
					result = result.AddSeconds(Math.Round(Convert.ToInt64(anprMessage.TimeStampInMilisecId) / 1000d));
					dateTime = result.ToLocalTime();
					toReturn += ocrSettings.NumberOkDateAndTimeText + " " + dateTime.ToLongDateString() + " " + dateTime.ToLongTimeString() + " ";
				}
				if (ocrSettings.NumberOkStatusSelected) toReturn += ocrSettings.NumberOkStatusText + " " + state + "  ";
				if (ocrSettings.NumberOkPlateSelected) toReturn += ocrSettings.NumberOkPlateText + " " + anprMessage.plate + "  ";
				if (ocrSettings.NumberOkCountrySelected) toReturn += ocrSettings.NumberOkCountryText + " " + anprMessage.country + "  ";
				if (ocrSettings.NumberOkAccessSelected) toReturn += ocrSettings.NumberOkAccessText + " " + anprMessage.access + "  ";
				if (ocrSettings.NumberOkZoneSelected) toReturn += ocrSettings.NumberOkZoneText + " " + (int.Parse(anprMessage.ZoneIndex) + 1).ToString() + "  ";
				if (ocrSettings.NumberOkConfidenceSelected) toReturn += ocrSettings.NumberOkConfidenceText + " " + anprMessage.PlateConfidenceInPercent.ToString() + "%  ";
				if (ocrSettings.NumberOkDirectionSelected) toReturn += ocrSettings.NumberOkDirectionText + " " + anprMessage.CarDirection + "  ";
				if (ocrSettings.NumberOkDescriptionSelected) toReturn += ocrSettings.NumberOkDescriptionText + " " + anprMessage.EtalonDescription + "  ";
			}
			catch (Exception e)
			{
				// In test mode a failure returns the text built so far, prefixed with >>, instead
				// of rethrowing.
				if (Quasaren.Common.Static.Version.TestMode) { return ">>" + toReturn; } else { throw e; }
			}
			return toReturn;
		}

		internal static Color OSDColor(ANPR_message aNPRData, ANPR_OSDHighlightSettings OSDSettings)
		{
			// Colours must be enabled. Access and direction are compared only when their Check
			// flag is set, and an empty plate or country filter matches everything.
			if (OSDSettings.NumberOkColorsEnabledValue == true)
				if (OSDSettings.CheckAccess == false || OSDSettings.NumberOkColorsAccessValue == aNPRData.Accessor)
					if (OSDSettings.CheckDirection == false || OSDSettings.NumberOkColorsDirectionValue == aNPRData.nod)
						if (SkladniatorNapisowy(aNPRData.plate, OSDSettings.NumberOkColorsPlateValue) || OSDSettings.NumberOkColorsPlateValue.Length == 0)
							if (SkladniatorNapisowy(aNPRData.country, OSDSettings.NumberOkColorsCountryValue) || OSDSettings.NumberOkColorsCountryValue.Length == 0)
								return Color.Red;
			return Color.Yellow;
		}

		/// <summary>
		/// Returns true when text_check is null or when any semicolon-separated item occurs in
		/// message_pos, ignoring case. For example "WA;KR" matches "KR12345", and the empty item
		/// after "WA;" matches any text.
		/// </summary>
		internal static bool SkladniatorNapisowy(string message_pos, string text_check)
		{
			if (text_check != null)
			{
				string[] opcja = text_check.Split(';');

				foreach (string item in opcja)
					if (message_pos.ToUpper().Contains(item.ToUpper()))
						return true;
			}
			else
				return true;
			return false;
		}
	}
}
