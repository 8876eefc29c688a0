/*
 * Wraps a CompositePerson as a checkable list item whose display name is built from its last and
 * first names.
 */
using Seldelor.Utilities.Bindable;
using Calsavex.NIS.Common.AccessHolders;

namespace Calsavex.NIS.Client.Events
{
    public class CompositePersonAdapter : CheckableAdapter<CompositePerson>
    {
        public CompositePersonAdapter(CompositePerson compositePerson, bool isChecked) : base(compositePerson, isChecked, true)
        {
        }

        /// <summary>
        /// With last name "Y" and first name "X", the result is "Y X". If only one part is
        /// non-empty, that part is used alone, and if both are empty the result is an empty string.
        /// </summary>
        public override string Name
        {
            get
            {
                if (string.IsNullOrEmpty(Element.FirstName))
                {
                    if (string.IsNullOrEmpty(Element.LastName))
                        return string.Empty;
                    else
                        return Element.LastName;
                }
                else if (string.IsNullOrEmpty(Element.LastName))
                {
                    return Element.FirstName;
                }
                else
                    return Element.LastName + " " + Element.FirstName;
            }
        }

    }


}
