/*
 * Maps ANPR frame types and access results to translated labels from StaticTexts for display.
 */
namespace Quasaren.Pos.PosDevice.ANPR
{
	#region QuasarenImports
	using Quasaren.Common.Enums;
	using Quasaren.Common.Static;
	#endregion

	/// <summary>
	/// Zestaw stringów do wykorzystywania w ANPR, pomaga w wykrywaniu i podaniu wlasciwej wartosci
	/// </summary>
	public static class ANPR_Texts
	{
		internal static string NumberOKFrameType(NumberOkFrameType frameType)
		{
			string str = "";
			if (frameType == NumberOkFrameType.Detected)
				str = StaticTexts.text_detected;
			else if (frameType == NumberOkFrameType.Updated)
				str = StaticTexts.text_updated;
			else if (frameType == NumberOkFrameType.Lost)
				str = StaticTexts.text_lost;
			// Every result ends with ": ", so a frame type not listed above yields only that
			// suffix.
			return str + ": ";
		}

		internal static string NumberOKAccessorToTranslateString(NumberOkAccessor passMode)
		{
			string str = " " + StaticTexts.text_access + ": ";
			if (passMode == NumberOkAccessor.Deny)
				str += StaticTexts.text_Deny;
			else if (passMode == NumberOkAccessor.Accept)
				str += StaticTexts.text_Allow;
			// An accessor other than Deny or Accept leaves the access label with nothing after it.
			return str;
		}
	}
}
