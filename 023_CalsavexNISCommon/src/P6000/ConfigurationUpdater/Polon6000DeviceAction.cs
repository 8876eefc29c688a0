/*
 * Lists per-element actions with Description labels for 0 to 4, then aliases and further codes 5
 * to 7.
 */
using System.ComponentModel;

namespace Calsavex.NIS.Common.P6000.ConfigurationUpdater
{
    public enum Polon6000DeviceAction
    {
        [Description("Identical element")]
        Identical = 0,
        [Description("Added element")]
        Added = 1,
        [Description("Changed element")]
        Changed = 2,
        [Description("Deleted element")]
        Deleted = 3,
        [Description("In Progress")]
        InProgress = 4,
        /// <summary>
        /// Add, Change, Remove and DoNothing alias 1, 2, 3 and 0. None takes an explicit 5, so it
        /// stays clear of InProgress 4.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] Add = Added,
        [System.Xml.Serialization.XmlIgnore] Change = Changed,
        [System.Xml.Serialization.XmlIgnore] Remove = Deleted,
        [System.Xml.Serialization.XmlIgnore] DoNothing = Identical,
        None = 5,
        UnknownDelete = 6,
        Wrong = 7
    }
}
