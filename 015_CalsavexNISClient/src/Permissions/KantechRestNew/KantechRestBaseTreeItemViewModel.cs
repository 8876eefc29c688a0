/*
 * Base view model for an expandable, selectable item tied to a Kantech REST person, also carrying
 * a card-number/PIN format and an offline flag. Subclasses supply content by overriding the
 * virtual Load hook, which the constructor calls, and DisplayName.
 */
using IntegrationsCommunication.REST.KantechCommunication.XmlElements;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;


namespace Calsavex.NIS.Client.Permissions.KantechRestNew
{
    class KantechRestBaseTreeItemViewModel : KantechRestBaseViewModel
    {       

        #region Constructor
        /// <summary>
        /// Order matters: Load runs after CardPINFormat is set but before Person and IsOffline are
        /// assigned, so an override of Load can read the format while Person and IsOffline still
        /// hold their defaults.
        /// </summary>
        public KantechRestBaseTreeItemViewModel(INavigator n, KantechRestPerson p, bool offline, MyKantechRestCardNumberPINFormat format) : base(n)
        {
            CardPINFormat = format;
            Load();

            Person = p;
            IsOffline = offline;
        }
        #endregion

        #region Properities
        private KantechXmlOperator _operator;
        public KantechXmlOperator LoggedOperator
        {
            get { return _operator; }
            set
            {
                SetProperty(ref _operator, value);
            }
        }

        private bool isExpanded;
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                SetProperty(ref isExpanded, value);
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                SetProperty(ref isSelected, value);
            }
        }

        private KantechRestPerson person;
        public KantechRestPerson Person
        {
            get { return person; }
            set
            {
                SetProperty(ref person, value);
            }
        }

        /// <summary>
        /// Set directly rather than through SetProperty, as is IsOffline.
        /// </summary>
        public MyKantechRestCardNumberPINFormat CardPINFormat { get; set; }

        public bool IsOffline { get; set; }

        public virtual string DisplayName
        {
            get
            {
                // Empty unless a subclass overrides it.
                return "";
            }
        }

        #endregion

        #region Method
        /// <summary>
        /// Called once from the constructor; empty here, so an item that does not override it loads
        /// nothing.
        /// </summary>
        public virtual void Load() { }

        #endregion
    }
}
