/*
 * Combines the bools of a multi-binding with the operation named by the converter parameter: "AND"
 * (the default), "OR" or "NOR". The names are matched case-sensitively.
 */
using System;
using System.Windows.Data;

namespace Calsavex.NIS.Client.Converters
{
    public class MultiBindingBoolConverter : IMultiValueConverter
    {
        public object Convert(
                        object[] values,
                        Type targetType,
                        object parameter,
                        System.Globalization.CultureInfo culture)
        {
            string operation = "AND";
            if (parameter != null && parameter is string)
            {
                operation = parameter.ToString();
            }
            // AND and NOR start true and OR starts false; AND turns false on any false, OR turns
            // true on any true, NOR turns false on any true. Example: {true, false} gives false
            // for AND, true for OR and false for NOR. An unknown operation name leaves the result
            // false.
            bool isConvertedToTrue = false;
            // Null or empty values give false for every operation, even AND and NOR.
            if (values != null && values.Length > 0)
            {
                if (operation == "AND" || operation == "NOR")
                {
                    isConvertedToTrue = true;
                }

                foreach (var item in values)
                {
                    if (item is bool)
                    {
                        var v = (bool)item;
                        if (operation == "AND")
                        {
                            if (v == false)
                                isConvertedToTrue = v;
                        }
                        else if (operation == "OR")
                        {
                            if (v == true)
                                isConvertedToTrue = v;
                        }
                        else if (operation == "NOR")
                        {
                            if (v == true)
                                isConvertedToTrue = false;
                        }
                    }
                    else
                    {
                        // Any non-bool item, such as DependencyProperty.UnsetValue from an
                        // unresolved binding, makes the whole result false at once, whatever the
                        // operation.
                        return false;
                    }
                }
            }
            return isConvertedToTrue;
        }

        public object[] ConvertBack(
                        object value,
                        Type[] targetTypes,
                        object parameter,
                        System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
