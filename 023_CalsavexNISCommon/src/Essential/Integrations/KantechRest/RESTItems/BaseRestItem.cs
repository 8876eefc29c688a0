/*
 * Base for the REST item wrappers. It holds one SmartLink data row and reads fields from it by key
 * as text, as a parsed int or as a nullable int. A null row or an absent key becomes empty text,
 * and the derived getters build their enums and flags on that.
 */
using Kantech.SmartLinkSDK;
using System;

namespace Calsavex.NIS.Common.Essential.Integrations.KantechRest.RESTItems
{
    public class BaseRestItem
    {
        public SmartLinkDataRow _currentRow;


       public BaseRestItem(SmartLinkDataRow row)
        {
            _currentRow = row;
        }

        /// <summary>
        /// Returns "" when the row is null or the key is absent. Otherwise it returns the Value of
        /// the stored SmartLinkDataValue.
        /// </summary>
        protected string GetStringValue(string key)
        {
            string _val = "";
            if(_currentRow == null)
            {
                return "";
            }
            if (_currentRow.ContainsKey(key))
            {
                ISmartLinkDataValue _data;

                if (_currentRow.TryGetValue(key, out _data))
                {
                    _val = (_currentRow[key] as SmartLinkDataValue).Value;
                }
            }

            return _val;
        }

        /// <summary>
        /// Only int is parsed. Text that int.TryParse rejects, such as "" or "12a", yields 0, and
        /// any other struct type gets default(T).
        /// </summary>
        protected T GetValue<T>(string key) where T : struct
        {
            T _val = default(T);
            string _data = GetStringValue(key);
            if (key == "DT")
            {
                Console.WriteLine("event date " + _data);
            }
            if (typeof(T) == typeof(int)) 
            {
                int tmpval = 0;
                if(int.TryParse(_data, out tmpval))
                {
                    return (T)(object)tmpval;
                }
                tmpval = 0;
                return (T)(object)tmpval;
            }
            return _val;
        }
        /// <summary>
        /// Unlike GetValue&lt;int&gt;, unparsable text gives null rather than 0. For example ""
        /// from a missing key becomes null, and "42" becomes 42.
        /// </summary>
        protected int? GetIntValue(string data)
        {
            int? _val = null;
            int _tmpVal = 0;
            if(int.TryParse(data, out _tmpVal))
            {
                _val = _tmpVal;
            }

            return _val;
        }
    }
}
