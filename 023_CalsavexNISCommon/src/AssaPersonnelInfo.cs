/*
 * Bundles persons, access categories and card format names into one serializable object. The
 * constructor stores the given lists as they are, and the parameterless constructor leaves all
 * three null.
 */
using System.Collections.Generic;

namespace Calsavex.NIS.Common
{
    [System.Serializable]
    public class AssaPersonnelInfo
    {
        public AssaPersonnelInfo()
        {
        }

        public AssaPersonnelInfo(List<AssaPerson> persons, List<AccessCategory> categories, List<string> cardFormats)
        {
            Persons = persons;
            Categories = categories;
            CardFormats = cardFormats;
        }

        public List<AssaPerson> Persons { get; set; }

        public List<AccessCategory> Categories { get; set; }

        public List<string> CardFormats { get; set; } 
    }
}
