/*
 * Formats a card number for display. A positive long shows as its digits, while zero, a negative
 * value or any value that is not a long, null included, shows the translated "Different numbers"
 * text. Conversion works one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Translation;
using static Translation.dictionary;

namespace Calsavex.NIS.Client.Cards
{
	internal sealed class CardNumberToTextConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string text;
			if (value is long number)
			{
				if (number > 0)
				{
					text = number.ToString();
				}
				else
				{
					text = Instance["Different numbers"];
				}
			}
			else
			{
				text = Instance["Different numbers"];
			}
			return text;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
