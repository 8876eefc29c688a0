using System;
using System.ComponentModel;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Represent the card number and pinCode format. Used by for Increway and Kantech
    /// </summary>
    [Serializable]
    public class MyCardNumberPINFormat
    {
        /// <summary>
        /// Pin code format
        /// </summary>
        public string StrPINFormat { get; set; }

        /// <summary>
        /// Card number format
        /// </summary>
        public string StrCardNumberFormat { get; set; }

        /// <summary>
        /// Type of the card header
        /// </summary>
        public CardsPINFormats CardNumberFormat { get; set; }

        /// <summary>
        /// Global card format
        /// </summary>
        public GlobalCardsFormats GlobalCardFormat { get; set; }

        public MyCardNumberPINFormat()
        {

        }

        public MyCardNumberPINFormat(string strPINFormat, string strCardNumberFormat, CardsPINFormats cardNumberFormat, GlobalCardsFormats globalCardFormat)
        {
            StrPINFormat = strPINFormat;
            StrCardNumberFormat = strCardNumberFormat;
            CardNumberFormat = cardNumberFormat;
            GlobalCardFormat = globalCardFormat;
        }

        /// <summary>
        /// Method to compare two cards and their pin
        /// </summary>
        /// <param name="obj">Object to compare</param>
        public int CompareTo(MyCardNumberPINFormat obj)
        {
            int ret = 0;
            // Throws when obj is null; a different runtime type counts as not equal.
            if (obj.GetType() == this.GetType())
            {
                var converter = TypeDescriptor.GetConverter(this);
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this.GetType());

                foreach (PropertyDescriptor info in properties)
                {
                    if (info.GetValue(this) is IComparable)
                    {
                        // Returns -1 on the first difference. A null property on this object skips
                        // the IComparable and ICollection branches and is then checked against null.
                        if ((info.GetValue(this) as IComparable).CompareTo(info.GetValue(obj)) != 0)
                            return -1;
                    }
                    else if (info.GetValue(this) is ICollection)
                    {
                        // The first collection property decides the whole result, and any
                        // properties after it are not compared.
                        return Tools.Compare(info.GetValue(this) as ICollection, info.GetValue(obj) as ICollection);
                    }
                    else if (info.GetValue(this) == null ? info.GetValue(obj) != null : (info.GetValue(obj) == null || info.GetValue(this).ToString() != info.GetValue(obj).ToString()))
                        return -1;
                }
            }
            else
                ret = -1;

            return ret;
        }        
    }

    /// <summary>
    /// Kantech card format struct used in additional card format
    /// </summary>
    [Serializable]
    public class MyKantechRestAdditionalCardFormat : IComparable
    {
        public MyKantechRestAdditionalCardFormat()
        {
        }

        public MyKantechRestAdditionalCardFormat(long ordinalNum, string num, CardsPINFormats format)
        {
            AdditionalCardOrdinalNumber = ordinalNum;
            StrCardNumberFormat = num;
            CardNumberFormat = format;
        }

        /// <summary>
        /// Additional card ordinal number
        /// </summary>
        public long AdditionalCardOrdinalNumber { get; set; }

        /// <summary>
        /// Card number format
        /// </summary>
        public string StrCardNumberFormat { get; set; }

        /// <summary>
        /// Type of the card header
        /// </summary>
        public CardsPINFormats CardNumberFormat { get; set; }

        /// <summary>
        /// Method to compare two cards and their pin
        /// </summary>
        /// <param name="obj">Object to compare</param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // The ordinal number is ignored; there is no type check before the cast, so another
            // type throws. The result is only 0 or -1.
            if (CardNumberFormat != ((MyKantechRestAdditionalCardFormat)obj).CardNumberFormat || StrCardNumberFormat != ((MyKantechRestAdditionalCardFormat)obj).StrCardNumberFormat)
                return -1;
            return 0;
        }
    }


    /// <summary>
    /// Represent the card number and pinCode format, including the additional cards formats
    /// </summary>
    [Serializable]
    public class MyKantechRestCardNumberPINFormat
    {
        /// <summary>
        /// Pin code format
        /// </summary>
        public string StrPINFormat { get; set; }

        /// <summary>
        /// List of card formats including additional card formats
        /// </summary>
        public List<MyKantechRestAdditionalCardFormat> AdditionalCardFormats { get; set; }

        /// <summary>
        /// Global card format
        /// </summary>
        public GlobalCardsFormats GlobalCardFormat { get; set; }

        public MyKantechRestCardNumberPINFormat()
        {

        }

        public MyKantechRestCardNumberPINFormat(string strPINFormat, string strCardNumberFormat, CardsPINFormats cardNumberFormat, GlobalCardsFormats globalCardFormat)
        {
            StrPINFormat = strPINFormat;
            AdditionalCardFormats = new List<MyKantechRestAdditionalCardFormat>();
            // Creates five additional-card formats numbered 1 to 5, all with the same number
            // format.
            for (int i = 1; i <= 5; i++)
                AdditionalCardFormats.Add(new MyKantechRestAdditionalCardFormat(i, strCardNumberFormat, cardNumberFormat));
            GlobalCardFormat = globalCardFormat;
        }



        /// <summary>
        /// Method to compare two cards and their pin
        /// </summary>
        /// <param name="obj">Object to compare</param>
        public int CompareTo(MyKantechRestCardNumberPINFormat obj)
        {
            int ret = 0;
            if (obj.GetType() == this.GetType())
            {
                var converter = TypeDescriptor.GetConverter(this);
                PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(this.GetType());

                foreach (PropertyDescriptor info in properties)
                {
                    if (info.GetValue(this) is IComparable)
                    {
                        if ((info.GetValue(this) as IComparable).CompareTo(info.GetValue(obj)) != 0)
                            return -1;
                    }
                    else if (info.GetValue(this) is ICollection)
                    {
                        // AdditionalCardFormats is the only collection property; a difference in it
                        // returns -1 and the remaining properties are still compared.
                        if (Tools.Compare(info.GetValue(this) as ICollection, info.GetValue(obj) as ICollection) != 0)
                            return -1;
                    }
                    else if (info.GetValue(this) == null ? info.GetValue(obj) != null : (info.GetValue(obj) == null || info.GetValue(this).ToString() != info.GetValue(obj).ToString()))
                        return -1;
                }
            }
            else
                ret = -1;

            return ret;
        }
    }
}
