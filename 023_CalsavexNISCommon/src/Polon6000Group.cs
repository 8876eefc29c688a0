/*
 * Defines an element group tagged with a group type. The group's display name is looked up from
 * that type's text in the translation dictionary, and the sameness check compares only the type.
 */
namespace Calsavex.NIS.Common
{
    [System.Serializable()]
    public class Polon6000Group : ElementGroup
    {
        #region Public Properties

        public Polon6000GroupType GroupType { get; set; }

        #endregion Public Properties

        #region Public Constructors

        public Polon6000Group() : base() { }

        public Polon6000Group(Polon6000GroupType type, long parent)
            : base(Translation.dictionary.Instance[type.ToString()], parent)
        {
            GroupType = type;
        }

        #endregion Public Constructors

        #region Public Overrides

        /// <summary>
        /// Two Polon6000Group objects count as the same whenever their GroupType values are equal,
        /// whatever their names or parents. Any other object, including null, goes to the base
        /// comparison.
        /// </summary>
        public override bool IsTheSame(AppObject objectToCompare)
        {
            Polon6000Group sgt = objectToCompare as Polon6000Group;
            if (sgt != null)
                return sgt.GroupType == GroupType;

            return base.IsTheSame(objectToCompare);
        }

        #endregion Public Overrides
    }
}
