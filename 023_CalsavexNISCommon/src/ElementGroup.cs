/*
 * Base for element groups, which are system elements that hold child elements by parent id and
 * have no states or log types of their own. The XmlInclude list registers the vendor-specific
 * group types, so XmlSerializer can read and write them where an ElementGroup is expected. A new
 * derived group type needs its own entry in this list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Logs.Enum;

namespace Calsavex.NIS.Common
{
    [Serializable]
    [XmlInclude( typeof( ValbeBexOutputElementGroup ) )]
    [XmlInclude( typeof( ValbeBexInputElementGroup ) )]
    [XmlInclude( typeof( ValbeBexExInputElementGroup ) )]
    [XmlInclude( typeof( ValbeBexExOutputElementGroup ) )]
    [XmlInclude(typeof(CaltetoDoors))]
    [XmlInclude(typeof(CaltetoZones))]
    [XmlInclude(typeof(CaltetoZone))]
    [XmlInclude(typeof(CaltetoLocations))]
    [XmlInclude(typeof(CaltetoLocation))]
    [XmlInclude(typeof(CaltetoFunctions))]
    [XmlInclude(typeof(CaltetoFunction))]
    [XmlInclude(typeof(CaltetoLockers))]
    [XmlInclude(typeof(CaltetoHotelRooms))]
    [XmlInclude(typeof(CaltetoHotelSuits))]
    [XmlInclude(typeof(VaryaAreaGroup))]
    [XmlInclude(typeof(VaryaCameraGroup))]
    [XmlInclude(typeof(VaryaCentralUnitFLUGroup))]
    [XmlInclude(typeof(VaryaDetectorGroup))]
    [XmlInclude(typeof(VaryaElementGroup))]
    [XmlInclude(typeof(VaryaExpanderGroup))]
    [XmlInclude(typeof(VaryaInputGroup))]
    [XmlInclude(typeof(VaryaIODeviceGroup))]
    [XmlInclude(typeof(VaryaMonitoringUnitFLMGroup))]
    [XmlInclude(typeof(VaryaOutputGroup))]
    [XmlInclude(typeof(VaryaRelayGroup))]
    [XmlInclude(typeof(VaryaSectorGroup))]
    [XmlInclude(typeof(AmbientAudioInputsElemGroup))]
    [XmlInclude(typeof(AmbientInputElemGroup))]
    [XmlInclude(typeof(AmbientOutputElemGroup))]
    [XmlInclude(typeof(AmbientVirtualInputElemGroup))]
    [XmlInclude(typeof(AmbientVirtualOutputElemGroup))]
    [XmlInclude(typeof(AmbientZonesElemGroup))]
    [XmlInclude(typeof(BellarelElementGroup))]
    [XmlInclude( typeof( CDGGroup ) )]
    [XmlInclude( typeof( ObvariaAreaGroup ) )]
    [XmlInclude( typeof( ObvariaCameraGroup ) )]
    [XmlInclude( typeof( ObvariaCentralUnitFLUGroup ) )]
    [XmlInclude( typeof( ObvariaDetectorGroup ) )]
    [XmlInclude( typeof( ObvariaElementGroup ) )]
    [XmlInclude( typeof( ObvariaExpanderGroup ) )]
    [XmlInclude( typeof( ObvariaInputGroup ) )]
    [XmlInclude( typeof( ObvariaIODeviceGroup ) )]
    [XmlInclude( typeof( ObvariaMonitoringUnitFLMGroup ) )]
    [XmlInclude( typeof( ObvariaOutputGroup ) )]
    [XmlInclude( typeof( ObvariaRelayGroup ) )]
    [XmlInclude( typeof( ObvariaSectorGroup ) )]
    [XmlInclude( typeof( ListecGroup ) )]
    [XmlInclude( typeof( Polon6000Group ) )]
    public class ElementGroup : SystemElem
    {
        public ElementGroup(string name, long parentId)
                : base(name, parentId)
        { }

        public ElementGroup()
        { }

        // Both lists are empty and rebuilt on each read, so a plain group offers no states or log
        // types; subclasses override them to add their own.
        public override IEnumerable<State> PossibleStates
        {
            get { return new List<State>(); }
        }

        public override IEnumerable<LogType> PossibleLogTypes
        {
            get { return new List<LogType>(); }
        }

        // Creates a child group named with the translated "New" text, parented to this group's Id
        // and sharing its Owner. It is virtual so derived groups can create their own element
        // type.
        public virtual SystemElem CreateNewElement()
        {
            return new ElementGroup(Translation.dictionary.Instance["New"], this.Id){Owner = this.Owner};
        }

        public List<T> GetElementsOfType<T>() where T : AppObject
        {
            // Children are found by parent id in AppObjects and then filtered to T. Elements of
            // other types under the same group are skipped, and a group with no matching children
            // yields an empty list.
            return AppObjects.Instance.GetAppObjectsForParentId(Id).OfType<T>().ToList();
        }

        // Always rejects the state and returns false.
        public override bool SetState(State state, int val)
        {
            return false;
        }

        // Groups match by Id alone, and a null object never matches.
        public override bool IsTheSame(AppObject objectToCompare)
        {
           bool result = false;
            if (objectToCompare!=null)
            { result =  Id == objectToCompare.Id;
            }
            return result;
        }

    }
}
