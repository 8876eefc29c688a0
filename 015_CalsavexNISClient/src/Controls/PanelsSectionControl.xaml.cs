/*
 * Shows each panel as a checkable entry and keeps the AllowedPanels list in step with those
 * checks. Assigning AllowedPanels rebuilds one adapter per panel in AllPanels, checked when that
 * panel's Id is allowed. Leaving edit mode copies the adapters' elements back into AllowedPanels
 * and pushes that value to the bound source. That assignment fires the change callback again, so
 * the adapters are rebuilt from the saved list. The isRefreshing flag, shared by the rebuild and
 * the edit-mode callback, keeps the rebuild's own exit from edit mode from writing anything back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Seldelor.Utilities.Bindable;

using Calsavex.NIS.Common;

using Panel = Calsavex.NIS.Common.Panel;

namespace Calsavex.NIS.Client.Controls
{
    public partial class PanelsSectionControl : UserControl
    {
        /// <summary>
        /// True only while RefreshControl runs, so the InEditMode change it makes is not taken as
        /// the user leaving edit mode.
        /// </summary>
        bool isRefreshing;

        public PanelsSectionControl()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this control's own properties.
            DataContext = this;
        }

        public List<Panel> AllowedPanels
        {
            get { return (List<Panel>)GetValue(AllowedPanelsProperty); }
            set { SetValue(AllowedPanelsProperty, value); }
        }

        public List<Panel> SelectedPanels
        {
            get { return (List<Panel>)GetValue(SelectedPanelsProperty); }
            set { SetValue(SelectedPanelsProperty, value); }
        }

        public List<Panel> AllPanels
        {
            get { return (List<Panel>)GetValue(AllPanelsProperty); }
            set { SetValue(AllPanelsProperty, value); }
        }

        public List<CheckableAdapter<Panel>> PanelAdapters
        {
            get { return (List<CheckableAdapter<Panel>>)GetValue(PanelAdaptersProperty); }
            set { SetValue(PanelAdaptersProperty, value); }
        }

        public bool IsAdmin
        {
            get { return (bool)GetValue(IsAdminProperty); }
            set { SetValue(IsAdminProperty, value); }
        }

        public bool InEditMode
        {
            get { return (bool)GetValue(InEditModeProperty); }
            set { SetValue(InEditModeProperty, value); }
        }

        public static readonly DependencyProperty AllowedPanelsProperty =
            DependencyProperty.Register("AllowedPanels", typeof(List<Panel>), typeof(PanelsSectionControl),
                new PropertyMetadata(OnAllowedPanelsPropertyChanged));

        public static readonly DependencyProperty SelectedPanelsProperty =
            DependencyProperty.Register("SelectedPanels", typeof(List<Panel>), typeof(PanelsSectionControl), new PropertyMetadata(null));

        public static readonly DependencyProperty AllPanelsProperty =
            DependencyProperty.Register("AllPanels", typeof(List<Panel>), typeof(PanelsSectionControl), new PropertyMetadata(null));

        public static readonly DependencyProperty PanelAdaptersProperty =
            DependencyProperty.Register("PanelAdapters", typeof(List<CheckableAdapter<Panel>>), typeof(PanelsSectionControl), new PropertyMetadata(null));

        public static readonly DependencyProperty IsAdminProperty =
            DependencyProperty.Register("IsAdmin", typeof(bool), typeof(PanelsSectionControl), new PropertyMetadata(true));

        /// <summary>
        /// Registered without a default value, so InEditMode starts false, and the callback fires
        /// only when the value actually changes.
        /// </summary>
        public static readonly DependencyProperty InEditModeProperty =
            DependencyProperty.Register("InEditMode", typeof(bool), typeof(PanelsSectionControl),
                new PropertyMetadata(OnInEditModePropertyChanged));

        private static void OnAllowedPanelsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PanelsSectionControl).RefreshControl();
        }

        private static void OnInEditModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as PanelsSectionControl).SetEditMode((bool)e.NewValue);
        }

        private void RefreshControl()
        {
            isRefreshing = true;
            // Forcing edit mode off drops any check changes not yet saved, because the adapters
            // are replaced below; with isRefreshing set, SetEditMode does not copy them into
            // AllowedPanels.
            InEditMode = false;

            List<CheckableAdapter<Panel>> adapters = new List<CheckableAdapter<Panel>>();

            foreach (Panel panel in AllPanels)
            {
                // Matching is by Id, not by reference: with AllPanels Ids 1, 2, 3 and
                // AllowedPanels Id 2, only the second adapter starts checked.
                bool isChecked = AllowedPanels.Select(x => x.Id).Contains(panel.Id);
                CheckableAdapter<Panel> adapter = new CheckableAdapter<Panel>(panel, isChecked, true);
                adapters.Add(adapter);
            }

            // A new list is assigned rather than the old one changed, so bindings on PanelAdapters
            // see a property change.
            PanelAdapters = adapters;

            isRefreshing = false;
        }

        private void SetEditMode(bool enable)
        {
            if (enable)
            {
                // Entering edit mode clears any list-view selection made while outside it.
                panelsListView.UnselectAll();
            }
            else
            {
                if (!isRefreshing)
                {
                    // This assignment calls RefreshControl again, which rebuilds the adapters from
                    // the new list; InEditMode is already false by then, so no second write-back
                    // follows.
                    AllowedPanels = PanelAdapters.ObtainElements();

                    // Explicitly pushes the new list to the source when AllowedPanels is
                    // data-bound; with no binding the expression is null and only the local value
                    // changes.
                    BindingExpression expression = GetBindingExpression(AllowedPanelsProperty);
                    if (expression != null)
                        expression.UpdateSource();
                }
            }
        }

        /// <summary>
        /// In edit mode the check buttons act on the checkboxes; otherwise they only change the
        /// list view's selection and leave AllowedPanels as it is.
        /// </summary>
        private void CheckAll(object sender, EventArgs e)
        {
            if (InEditMode)
                PanelAdapters.ForEach(x => x.IsChecked = true);
            else
                panelsListView.SelectAll();
        }

        private void UncheckAll(object sender, EventArgs e)
        {
            if (InEditMode)
                PanelAdapters.ForEach(x => x.IsChecked = false);
            else
                panelsListView.UnselectAll();
        }
    }
}
