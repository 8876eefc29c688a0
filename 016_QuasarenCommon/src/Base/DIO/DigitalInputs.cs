/*
 * Typed list of digital inputs that also serves the input-element interfaces. It caches an
 * index-to-input dictionary, which is built on first request and cleared by Add.
 */
using System;
using System.Collections.Generic;

namespace Quasaren.Common.Base.DIO
{
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(Quasaren.Common.CtrlsProperty.DIOStringConverter))]
    public class DigitalInputs : Quasaren.Common.Base.DIO.DigitalIOs, Quasaren.Common.Interfaces.InputOutput.IInputElementList
    {
        /// <summary>
        /// Clearing keyList makes the next GetInputsCollection rebuild its map with the new input
        /// included.
        /// </summary>
        public int Add(DI value)
        {
            int ret = base.Add(value);
            keyList = null;
            return ret;
        }

        /// <summary>
        /// Uses as, so an element that is not a DI reads as null instead of throwing.
        /// </summary>
        public DI this[int index]
        {
            get { return base[index] as DI; }
        }


        #region IInputElementList Members

        /// <summary>
        /// Cached map from list position to input; it stays valid only while the list changes only
        /// through Add.
        /// </summary>
        Dictionary<int, Quasaren.Common.Interfaces.InputOutput.IInputBaseElement> keyList;
        /// <summary>
        /// zwraca tablice zawierającą wartości dla wejść dla kluczy indexy wejść
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, Quasaren.Common.Interfaces.InputOutput.IInputBaseElement> GetInputsCollection()
        {
            // The map is built once, keyed 0 to Count-1 in list order, and the same dictionary
            // instance is returned to every caller until Add clears it. Any element that is not a
            // DI makes the foreach cast throw.
            if (keyList == null)
            {
                keyList = new Dictionary<int, Quasaren.Common.Interfaces.InputOutput.IInputBaseElement>();
                int i = 0;
                foreach (DI d in this)
                {
                    keyList.Add(i++, d);
                }
            }
            return keyList;
        }

        #endregion

        #region IInputBaseElement Members

        public string NameElement
        {
            get
            {
                return Quasaren.Common.Static.StaticTexts.text_digitalInputs;
            }
        }

        public string DescriptionElement
        {
            get
            {
                return "";
            }
        }
        #endregion
    }
}
