/*
 * Builds virtual-zone appearance conditions from the checked zones and one shared composition
 * choice. The constructor makes a checkable adapter per zone and two composition lists: a plain
 * one, and one that begins with two entries without a composition, labelled from the translation
 * dictionary, ahead of the compositions. Initialize restores the checked zones and the selection
 * in that second list from a stored condition. GetConditions turns each checked zone plus that
 * selection into an appearance condition, separated by the selected operator.
 */
namespace Calsavex.NIS.Client.ActionTriggers
{
    #region NameSpaces
    using System.Collections.Generic;
    using System.Linq;

    using Calsavex.NIS.Common;
    #endregion

    internal class VirtualZoneConditionViewModel : ConditionViewModelBase
    {
        public VirtualZoneConditionViewModel(List<VirtualZone> virtualZone, List<VirtualZoneComposition> virtualZoneComposition)
        {
            // A null zone list gives no adapters instead of throwing.
            VirtualZoneAdapters = CreateVirtualZoneAdapters(virtualZone);
            VirtualZoneCompositions = CreateVirtualZoneCompositionTuples(virtualZoneComposition);

            // Indices 0 and 1 of this list are always the two entries without a composition, so
            // the fixed indices used in Initialize and GetConditions are in range even when there
            // are no compositions.
            VirtualZoneCompositionsApp = CreateVirtualCompTuplesWithDefault(virtualZoneComposition);
        }

        private System.Tuple<VirtualZoneComposition, string> selectedVirtualZoneCompApp;

        public System.Tuple<VirtualZoneComposition, string> SelectedVirtualZoneCompApp
        {
            get
            {
                return this.selectedVirtualZoneCompApp;
            }
            set
            {
                // Stored through the base class's SetProperty with the property name, not by
                // assigning the field directly.
                this.SetProperty(ref this.selectedVirtualZoneCompApp, value, nameof(SelectedVirtualZoneCompApp));
            }
        }

        #region Public Properties

        public List<VirtualZoneAdapter> VirtualZoneAdapters
        {
            get;
            private set;
        }
        public List<System.Tuple<VirtualZoneComposition, string>> VirtualZoneCompositions
        {
            get;
            private set;
        }
        public List<System.Tuple<VirtualZoneComposition, string>> VirtualZoneCompositionsApp // with default added
        {
            get;
            private set;
        }
        public bool HasVirtualZoneApp
        {
            get
            {
                return SelectedTrigger != null && SelectedTrigger.Item1 == TriggerType.VirtualZone;
            }
        }
        #endregion

        #region Public Methods
        public void Initialize(VirtualZoneAppearanceCondition condition)
        {
            // set virtual zone selected
            foreach (VirtualZoneAdapter virtualZoneAdapter in VirtualZoneAdapters)
            {
                // There is no early return: every adapter carrying the condition's zone id is
                // checked, and other adapters keep their state.
                if (virtualZoneAdapter.Id == condition.VirtualZoneId)
                {
                    virtualZoneAdapter.IsChecked = true;
                }
            }
            // Choice.Any selects entry 0 and Choice.None selects entry 1, the same pairing that
            // GetConditions maps back.
            if (condition.Choice == Choice.Any)
            {
                SelectedVirtualZoneCompApp = VirtualZoneCompositionsApp[0];
            }
            else if (condition.Choice == Choice.None)
            {
                SelectedVirtualZoneCompApp = VirtualZoneCompositionsApp[1];
            }
            // sets composition if available
            else if (condition.Choice == Choice.Composition && condition.CompositionId > 0)
            {
                // Matches by composition id and skips the two entries whose composition is null;
                // with no match, or a CompositionId of 0 or less, the previous selection stays.
                System.Tuple<VirtualZoneComposition, string> defaultComp = VirtualZoneCompositionsApp.FirstOrDefault(a => (((a.Item1 != null) && (a.Item1.Id == condition.CompositionId))));

                if (defaultComp != null)
                {
                    SelectedVirtualZoneCompApp = defaultComp;
                }
            }
        }

        #endregion

        #region Private Methods

        private List<VirtualZoneAdapter> CreateVirtualZoneAdapters(List<VirtualZone> virtualZone)
        {
            List<VirtualZoneAdapter> VirtualZoneAdapters = new List<VirtualZoneAdapter>();
            if (virtualZone != null)
            {
                foreach (VirtualZone virtZone in virtualZone)
                {
                    VirtualZoneAdapters.Add(new VirtualZoneAdapter(virtZone));
                }
            }
            return VirtualZoneAdapters;
        }

        /// <summary>
        /// One tuple per composition, labelled with its name; null or empty input gives an empty
        /// list.
        /// </summary>
        private static List<System.Tuple<VirtualZoneComposition, string>> CreateVirtualZoneCompositionTuples(List<VirtualZoneComposition> compositionList)
        {
            List<System.Tuple<VirtualZoneComposition, string>> tupleList = new List<System.Tuple<VirtualZoneComposition, string>>();
            if (compositionList != null && compositionList.Count > 0)
            {
                foreach (VirtualZoneComposition virtZoneComposition in compositionList)
                {
                    tupleList.Add(new System.Tuple<VirtualZoneComposition, string>(virtZoneComposition, virtZoneComposition.Name));
                }
            }
            return tupleList;
        }

        private static List<System.Tuple<VirtualZoneComposition, string>> CreateVirtualCompTuplesWithDefault(List<VirtualZoneComposition> compositionList)
        {
            List<System.Tuple<VirtualZoneComposition, string>> list = new List<System.Tuple<VirtualZoneComposition, string>>();
            // The two leading entries carry a null composition and only a translated label;
            // GetConditions recognises them by position.
            list.Add(new System.Tuple<VirtualZoneComposition, string>(null, Translation.dictionary.Instance["Default"]));
            list.Add(new System.Tuple<VirtualZoneComposition, string>(null, Translation.dictionary.Instance["Any"]));
            if (compositionList != null && compositionList.Count > 0)
            {
                foreach (VirtualZoneComposition comp in compositionList)
                {
                    list.Add(new System.Tuple<VirtualZoneComposition, string>(comp, comp.Name));
                }
            }
            return list;
        }

        public override List<ConditionToken> GetConditions()
        {
            List<ConditionToken> virtualZoneAppearanceConditions = new List<ConditionToken>();
            // Conditions follow the order of VirtualZoneAdapters, and every checked zone receives
            // the same composition choice.
            List<VirtualZoneAdapter> VirtualZoneAdapterList = this.VirtualZoneAdapters.Where(adapter => adapter.IsChecked).ToList();
            for (int virtualZoneCounter = 0; virtualZoneCounter < VirtualZoneAdapterList.Count; virtualZoneCounter++)
            {
                // With nothing selected, no condition is produced for any zone, and the result is
                // empty.
                if (SelectedVirtualZoneCompApp != null)
                {
                    // if default was selected 
                    if (SelectedVirtualZoneCompApp == VirtualZoneCompositionsApp[0])
                    {
                        // Entry 0 produces composition id 0 with Choice.Any.
                        virtualZoneAppearanceConditions.Add(new VirtualZoneAppearanceCondition(VirtualZoneAdapterList[virtualZoneCounter].Id, 0, Choice.Any));
                    }
                    // if Any was selected 
                    else if (SelectedVirtualZoneCompApp == VirtualZoneCompositionsApp[1])
                    {
                        // Entry 1 produces composition id 0 with Choice.None.
                        virtualZoneAppearanceConditions.Add(new VirtualZoneAppearanceCondition(VirtualZoneAdapterList[virtualZoneCounter].Id, 0, Choice.None));
                    }
                    // if any other option was selected 
                    else
                    {
                        // Only composition entries reach this branch, and their Item1 supplies the
                        // id. For example, checked zones 3 and 7 with composition 12 selected give
                        // [(3, 12, Composition), operator, (7, 12, Composition)].
                        virtualZoneAppearanceConditions.Add(new VirtualZoneAppearanceCondition(VirtualZoneAdapterList[virtualZoneCounter].Id, SelectedVirtualZoneCompApp.Item1.Id, Choice.Composition));
                    }
                    // proper verification to add operator
                    if ((virtualZoneCounter < VirtualZoneAdapterList.Count - 1 || VirtualZoneAdapterList.Count == 1))
                    {
                        if (SelectedOperator != null)
                        {
                            virtualZoneAppearanceConditions.Add(SelectedOperator.Item1);
                        }
                    }

                }
            }
            return virtualZoneAppearanceConditions;
        }
        #endregion

    }
}
