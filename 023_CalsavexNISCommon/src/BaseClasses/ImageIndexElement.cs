/*
 * Pairs an image index number with a flag that marks the default entry. The parameterless
 * constructor creates the default entry with number 0, while the numbered constructor leaves the
 * flag false.
 */
using System;

namespace Calsavex.NIS.Common.BaseClasses
{
    [Serializable]
    public class ImageIndexElement : IComparable
    {
        public long number;
        public bool defaultValue;
        public ImageIndexElement(long nr)
        {
            number = nr;
        }

        public ImageIndexElement()
        {
            defaultValue = true;
        }

        /// <summary>
        /// Returns 0 only when both the number and the flag match, otherwise 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is ImageIndexElement)
            {
                var element = obj as ImageIndexElement;
                if (number == element.number && defaultValue == element.defaultValue)
                {
                    return 0;
                }

                return 1;
            }

            return 1;
        }
    }
}
