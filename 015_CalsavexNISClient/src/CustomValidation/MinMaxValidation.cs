/*
 * WPF validation rule that accepts values between Min and Max, both inclusive.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using Calsavex;

namespace Calsavex.NIS.Client.CustomValidation
{
    public class MinMaxValidation : ValidationRule
    {
        public double Min { get; set; }
        public double Max { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                double num = Convert.ToDouble(value);
                
                return (num < Min || num > Max) ? new ValidationResult(false, "value out of range")
                    : new ValidationResult(true, null);
            }
            catch (Exception ex)
            {
                return new ValidationResult(false, ex.Message);
            }
        }
    }
}
