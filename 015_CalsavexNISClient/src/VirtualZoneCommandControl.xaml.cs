/*
 * Builds and edits a virtual zone reaction. The user picks a kind from translated
 * VirtualZoneReactionType names. Choosing "change composition" shows a zone combo and a template
 * combo, and choosing "revert" shows a zone combo. Panels and compositions are fetched through
 * MessagesSender once and cached. The setter loads an existing reaction, locks its kind and
 * selects matching entries. The getter builds or reuses the reaction, copies the selections onto
 * it, and returns what controlCommandReaction hands back.
 */
using CustomControls;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Panel = Calsavex.NIS.Common.Panel;

namespace Calsavex.NIS.Client
{
    public partial class VirtualZoneCommandControl : UserControl, INewCommandReaction
    {
        /// <summary>
        /// Either supplied by the setter or created on the first read of NewCommandReaction. After
        /// that, the same object is reused.
        /// </summary>
        private VirtualZoneReaction virtualZoneReaction;
        /// <summary>
        /// Fetched on first need and kept for the life of the control, so later fills show the
        /// panels as they were at that first fetch.
        /// </summary>
        private List<Panel> panelsList = null;
        private List<VirtualZoneComposition> virtualZoneCompositionList = null;

        public VirtualZoneCommandControl()
        {
            InitializeComponent();
            nCBAppType.Title = Translation.dictionary.Instance["Command kind"];
            nCBDisplayVirtualZoneName.textBlock_Title.Content = Translation.dictionary.Instance["Virtual zone"];
            nCBVirtualZoneCompositionName.textBlock_Title.Content = Translation.dictionary.Instance["Template"];
            nCBRevertDisplayVirtualZoneName.textBlock_Title.Content = Translation.dictionary.Instance["Virtual zone"];
            FillTypeCombo();
        }
        private void FillTypeCombo()
        {
            nCBAppType.Items.Clear();
            // The items are translated texts, not enum values. Later code therefore compares
            // against translations of the enum names.
            foreach (var item in Enum.GetNames(typeof(VirtualZoneReactionType)))
            {
                nCBAppType.Items.Add(Translation.dictionary.Instance[item]);
            }
        }
        private void FillVirtualZoneElementCombo()
        {
            var list = displayVirtualZoneList();
            nCBDisplayVirtualZoneName.Items.Clear();
            foreach (var item in list)
            {
                nCBDisplayVirtualZoneName.Items.Add(item);
            }
        }

        /// <summary>
        /// One entry for each VirtualZone on each panel, carrying its panel. For example, panels
        /// with 2 and 1 zones give 3 entries.
        /// </summary>
        private List<DisplayElementWithPanelName> displayVirtualZoneList()
        {
            List<DisplayElementWithPanelName> list = new List<DisplayElementWithPanelName>();

            if (panelsList == null) panelsList = MessagesSender.Instance.GetPanels();

            foreach (var panel in panelsList)
            {
                foreach (var virtualZone in panel.GetElementsOfType<VirtualZone>())
                {
                    list.Add(new DisplayElementWithPanelName(virtualZone, panel, virtualZone.Name));
                }
            }
            return list;
        }

        private void GetVirtualZoneComposition()
        {
            if (virtualZoneCompositionList == null) virtualZoneCompositionList = MessagesSender.Instance.GetVirtualZoneCompositions();
        }

        private void FillVirtualZoneCompositionCombo()
        {
            nCBVirtualZoneCompositionName.Items.Clear();
            foreach (var virtualZoneComposition in virtualZoneCompositionList)
            {
                nCBVirtualZoneCompositionName.Items.Add(virtualZoneComposition);
            }
        }

        private void FillVirtualZoneElementForRevertCombo()
        {
            var list = displayVirtualZoneList();
            nCBRevertDisplayVirtualZoneName.Items.Clear();
            foreach (var item in list)
            {
                nCBRevertDisplayVirtualZoneName.Items.Add(item);
            }
        }

        private void nComboBoxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both checks run independently, so any kind other than these two collapses both
            // sections.
            var type = nCBAppType.SelectedValue.ToString();

            if (type == Translation.dictionary.Instance[VirtualZoneReactionType.ChangeCompositionOfZone.ToString()])
            {
                SPZoneComposition.Visibility = Visibility.Visible;
                // Refilling clears the zone selection made before each kind change. The
                // composition list is fetched before its combo is filled because that fill
                // iterates the cached list.
                FillVirtualZoneElementCombo();
                GetVirtualZoneComposition();
                FillVirtualZoneCompositionCombo();
            }
            else
                SPZoneComposition.Visibility = Visibility.Collapsed;

            if (type == Translation.dictionary.Instance[VirtualZoneReactionType.RevertCompositionOfZone.ToString()])
            {
                SPRevertZoneComposition.Visibility = Visibility.Visible;
                FillVirtualZoneElementForRevertCombo();
            }
            else
                SPRevertZoneComposition.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Chains to the default constructor so the kind combo is filled before the setter selects
        /// in it.
        /// </summary>
        public VirtualZoneCommandControl(CommandReaction cr) : this()
        {
            NewCommandReaction = cr;
        }
        private void SetChangeZoneCompositionReaction(VirtualZoneReaction cr)
        {
            ChangeZoneCompositionReaction virtualZoneCompositionReaction = cr as ChangeZoneCompositionReaction;
            // Each id is copied only when its combo has a selection. Otherwise the reaction keeps
            // its earlier id.
            if (virtualZoneCompositionReaction != null && nCBDisplayVirtualZoneName.SelectedValue != null)
                virtualZoneCompositionReaction.virtualZoneElementId = (nCBDisplayVirtualZoneName.SelectedValue as DisplayElementWithPanelName).DisplayElementId;
            if (virtualZoneCompositionReaction != null && nCBVirtualZoneCompositionName.SelectedValue != null)
                virtualZoneCompositionReaction.virtualZoneCompositionId = (nCBVirtualZoneCompositionName.SelectedValue as VirtualZoneComposition).Id;
        }

        private void SetRevertZoneComposition(VirtualZoneReaction cr)
        {
            RevertZoneCompositionReaction virtualZoneCompositionReaction = cr as RevertZoneCompositionReaction;
            if (virtualZoneCompositionReaction != null && nCBRevertDisplayVirtualZoneName.SelectedValue != null)
                virtualZoneCompositionReaction.virtualZoneElementId = (nCBRevertDisplayVirtualZoneName.SelectedValue as DisplayElementWithPanelName).DisplayElementId;
        }

        private void SetPropForChangeZoneCompositionReaction(VirtualZoneReaction cr)
        {
            ChangeZoneCompositionReaction virtualZoneCompositionReaction = cr as ChangeZoneCompositionReaction;
            if (virtualZoneCompositionReaction != null)
            {
                // The select helpers search only entries already in the combos. If none match an
                // id, the selection is left as it is.
                selectVirtualZoneElement(virtualZoneCompositionReaction.virtualZoneElementId);
                selectVirtualZoneComposition(virtualZoneCompositionReaction.virtualZoneCompositionId);
            }
        }

        /// <summary>
        /// Items of other types are skipped. The first entry whose DisplayElementId matches is
        /// selected.
        /// </summary>
        private void selectVirtualZoneElement(long displayElelementID)
        {
            for (int i = 0; i < nCBDisplayVirtualZoneName.Items.Count; i++)
            {
                object item = nCBDisplayVirtualZoneName.Items[i];
                if (item is DisplayElementWithPanelName && (item as DisplayElementWithPanelName).DisplayElementId == displayElelementID)
                {
                    nCBDisplayVirtualZoneName.SelectedIndex = i;
                    return;
                }
            }
        }

        public CommandReaction NewCommandReaction
        {
            get
            {
                // The reaction's class is fixed by the kind selected at the first read. Later
                // reads keep that object even if the kind changes.
                if (virtualZoneReaction == null)
                {
                    switch (NComboBox.GetSelectedEnumVal<VirtualZoneReactionType>(nCBAppType))
                    {
                        case VirtualZoneReactionType.ChangeCompositionOfZone:
                            virtualZoneReaction = new ChangeZoneCompositionReaction();
                            break;
                        case VirtualZoneReactionType.RevertCompositionOfZone:
                            virtualZoneReaction = new RevertZoneCompositionReaction();
                            break;
                    }
                }
                // Rewritten from the combo on every read.
                virtualZoneReaction.ReactionType = NComboBox.GetSelectedEnumVal<VirtualZoneReactionType>(nCBAppType);

                if (virtualZoneReaction is ChangeZoneCompositionReaction)
                {
                    SetChangeZoneCompositionReaction(virtualZoneReaction);
                }
                else if (virtualZoneReaction is RevertZoneCompositionReaction)
                {
                    SetRevertZoneComposition(virtualZoneReaction);
                }

                // What is returned is whatever controlCommandReaction gives back after receiving
                // the reaction, cast to VirtualZoneReaction.
                controlCommandReaction.NewCommandReaction = virtualZoneReaction;
                virtualZoneReaction = controlCommandReaction.NewCommandReaction as VirtualZoneReaction;
                return virtualZoneReaction;
            }
            set
            {
                virtualZoneReaction = value as VirtualZoneReaction;
                // The kind is locked so an existing reaction cannot be switched to the other
                // class.
                nCBAppType.IsEnabled = false;
                // The entry is found by translated text, matching how FillTypeCombo filled the
                // combo.
                NComboBox.SelectItem(nCBAppType, Translation.dictionary.Instance[virtualZoneReaction.ReactionType.ToString()]);
                if (virtualZoneReaction is ChangeZoneCompositionReaction)
                {
                    SetPropForChangeZoneCompositionReaction(virtualZoneReaction);
                }
                else if (virtualZoneReaction is RevertZoneCompositionReaction)
                {
                    SetPropForRevertZoneCompositionReaction(virtualZoneReaction);
                }
                controlCommandReaction.NewCommandReaction = virtualZoneReaction;
                // The reaction is handed over before SetControls is called.
                controlCommandReaction.SetControls();
            }
        }

        /// <summary>
        /// Same search as selectVirtualZoneElement, but over the revert combo.
        /// </summary>
        private void selectRevertVirtualZoneElement(long displayElelementID)
        {
            for (int i = 0; i < nCBRevertDisplayVirtualZoneName.Items.Count; i++)
            {
                object item = nCBRevertDisplayVirtualZoneName.Items[i];
                if (item is DisplayElementWithPanelName && (item as DisplayElementWithPanelName).DisplayElementId == displayElelementID)
                {
                    nCBRevertDisplayVirtualZoneName.SelectedIndex = i;
                    return;
                }
            }
        }

        private void SetPropForRevertZoneCompositionReaction(VirtualZoneReaction cr)
        {
            RevertZoneCompositionReaction virtualZoneCompositionReaction = cr as RevertZoneCompositionReaction;
            if (virtualZoneCompositionReaction != null)
            {
                selectRevertVirtualZoneElement(virtualZoneCompositionReaction.virtualZoneElementId);
            }
        }

        private void selectVirtualZoneComposition(long VirtualZoneCompositionId)
        {
            for (int i = 0; i < nCBVirtualZoneCompositionName.Items.Count; i++)
            {
                // Each item is cast to VirtualZoneComposition and compared by Id. The first match
                // is selected.
                if ((nCBVirtualZoneCompositionName.Items[i] as VirtualZoneComposition).Id == VirtualZoneCompositionId)
                {
                    nCBVirtualZoneCompositionName.SelectedIndex = i;
                    return;
                }
            }
        }
    }
}
