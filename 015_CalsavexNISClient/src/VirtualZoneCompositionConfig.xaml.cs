/*
 * Edits the list of virtual zone compositions. It loads them, with the action triggers and panels,
 * through MessagesSender, and lets the user add, clone and delete entries in a list view. OnSave
 * sends the whole list back after a duplicate-name check. CompositionList is the shared state
 * bound to the list view; it stays null until a load succeeds, and adding and saving then do
 * nothing. While the animation box is checked, a background thread controlled by the volatile
 * isPreviewPlay flag switches a preview rectangle between two colors through the UI dispatcher.
 */
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Utilities;

namespace Calsavex.NIS.Client
{
    public partial class VirtualZoneCompositionConfig : CfgControl
    {
        /// <summary>
        /// Replaced rather than cleared on every successful load, so the list view is rebound to
        /// the new collection.
        /// </summary>
        public ObservableCollection<VirtualZoneComposition> CompositionList { get; set; }

        public VirtualZoneCompositionConfig()
        {
            InitializeComponent();
            headerleftmousebtn.Content = Translation.dictionary.Instance["Left mouse button"];
            leftReactionTitle.Content = Translation.dictionary.Instance["Scenario"];
            nSliderOpacityFirst.Title = Translation.dictionary.Instance["Opacity"];
            nSliderOpacitySecond.Title = Translation.dictionary.Instance["Opacity"];
            cbLinkInsteadReaction.Content= Translation.dictionary.Instance["Link instead of reaction"];
            leftLinkTitle.Content = Translation.dictionary.Instance["Link"];
            linkMonitorNb.Title = Translation.dictionary.Instance["MonitorNb"];
            headerRightmousebtn.Content = Translation.dictionary.Instance["Right mouse button"];
            headerFirstColor.Content = Translation.dictionary.Instance["First color"];
            firstColor_Title.Content = Translation.dictionary.Instance["Color"];
            cbFlashing.Content = Translation.dictionary.Instance["Animation"];
            headerSecondColor.Content = Translation.dictionary.Instance["Second color"];
            secondColor_Title.Content = Translation.dictionary.Instance["Color"];
            nsliderDelay.Title = Translation.dictionary.Instance["DelayTime"];
            button_Add.Content = Translation.dictionary.Instance["Add"];
            button_Del.Content = Translation.dictionary.Instance["Remove"];
            button_Copy.Content = Translation.dictionary.Instance["Clone"];
            headerPreview.Content = Translation.dictionary.Instance["Preview"];
            // Data loading happens during construction, after the labels are set.
            TryToPrepareComponents();
        }

        private void TryToPrepareComponents()
        {
            try
            {
                var fetchedCompositions = MessagesSender.Instance.GetVirtualZoneCompositions();
                // Any null fetch result leaves the controls and CompositionList as they were;
                // exceptions are only logged.
                if (fetchedCompositions != null)
                {
                    var actionTriggerList = MessagesSender.Instance.GetActionTriggers();
                    var panels = MessagesSender.Instance.GetPanels();
                    if (actionTriggerList != null && panels != null)
                    {
                        // Only triggers that allow manual execution are offered in the reaction
                        // picker and the check box group.
                        actionTriggerList.RemoveAll(t => !t.AllowsManualExecution());
                        cbReactionMouse.MyItemSource = actionTriggerList;
                        checkBoxGroupControl.InitAdapters(actionTriggerList);
                        cbLinkMouse.MyItemSource = panels;
                        CompositionList = new ObservableCollection<VirtualZoneComposition>(fetchedCompositions);
                        listViewZoneState.ItemsSource = CompositionList;
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.LogsTools.AddErrorToFileWithInnerExceptions("VirtualZoneComposition TryToPrepareComponents ", ex);
            }
        }

        internal override void OnRefresh()
        {
            // Reloads everything and replaces CompositionList, so unsaved edits in the list are
            // dropped.
            TryToPrepareComponents();
        }

        public override string WindowName { get { return Translation.dictionary.Instance["Virtual zones"]; } }

        public override Size WindowSize { get { return new Size(890, 675); } }

        /// <summary>
        /// The flags combine, so Cancel, OK and Refresh are requested together.
        /// </summary>
        public override EnumButtons WindowButtons { get { return EnumButtons.Cancel | EnumButtons.Ok | EnumButtons.Refresh; } }

        private void button_New_Click(object sender, RoutedEventArgs e)
        {
            if (CompositionList == null)
                return;
            // Every new entry gets the same translated name, so adding twice creates a duplicate
            // that Validate rejects at save time.
            var template = new VirtualZoneComposition(Translation.dictionary.Instance["Template"]);
            CompositionList.Add(template);
            listViewZoneState.SelectedItem = template;
        }
        private void deleteVirtualZoneComposition()
        {

            if (listViewZoneState.SelectedItem != null)
            {
                if (listViewZoneState.SelectedItem is VirtualZoneComposition)
                {
                    if (MessageWindow.Show(Translation.dictionary.Instance["Are you sure you want to delete element"], Translation.dictionary.Instance["TORLAREN"], MessageBoxButton.YesNo, MessageBoxImage.None) == MessageBoxResult.Yes)
                    {
                        // Keeps the selection at the same position. Deleting index 2 of 3 items
                        // selects index 1, and deleting index 0 of 3 selects the former second
                        // item at index 0. Deleting the last remaining item sets -1, which clears
                        // the selection.
                        int i = listViewZoneState.SelectedIndex;
                        CompositionList.Remove((VirtualZoneComposition)listViewZoneState.SelectedItem);

                        if (CompositionList.Count > i)
                        {
                            listViewZoneState.SelectedIndex = i;
                        }
                        else if (CompositionList.Count == i)
                        {
                            listViewZoneState.SelectedIndex = i - 1;
                        }
                        
                    }
                }
            }
        }

        private void button_delete_Click(object sender, RoutedEventArgs e)
        {
            deleteVirtualZoneComposition();
        }

        private void button_Copy_Click(object sender, RoutedEventArgs e)
        {
            if (listViewZoneState.SelectedItem is VirtualZoneComposition)
            {
                VirtualZoneComposition organization = listViewZoneState.SelectedItem as VirtualZoneComposition;
                // The copy's name comes from Tools.GenereteUniqueName, given all current names and
                // the source's name; the source itself is passed to the constructor.
                VirtualZoneComposition copy = new VirtualZoneComposition(Tools.GenereteUniqueName(CompositionList.Select(x => x.Name), organization.Name), organization);
                CompositionList.Add(copy);
                listViewZoneState.SelectedItem = copy;
            }
        }

        private bool Validate()
        {
            // A null list fails validation, so OnSave sends nothing.
            if (CompositionList == null)
                return false;
            foreach (var item in CompositionList)
            {
                
                // Counts same-named entries for each item and stops at the first duplicate: with
                // names A, B, A the first A counts 2 and its name is shown.
                if (CompositionList.Where(user => user.Name == item.Name).Count() > 1)
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Name assigned to more than one virtual zone template:"] + " " + item.Name, MessageBoxButton.OK, MessageBoxImage.None);
                    return false;
                }
            }
            return true;
        }

        private void cbFlashing_Checked(object sender, RoutedEventArgs e)
        {
            // Each check starts a fresh thread, which keeps running until isPreviewPlay is cleared
            // by unchecking or by unloading the control.
            t = new Thread(doAnimation);
            isPreviewPlay = true;
            t.Start();
        }

        private void cbFlashing_Unchecked(object sender, RoutedEventArgs e)
        {
            isPreviewPlay = false;
        }
        /// <summary>
        /// Volatile so the worker thread sees the UI thread's writes and does not keep reading an
        /// old value.
        /// </summary>
        volatile bool isPreviewPlay = false;
        Thread t;
        
        public void doAnimation()
        {
            // The flag is checked once per cycle, so after it is cleared the thread finishes its
            // current sleeps before exiting.
            while (isPreviewPlay)
            {
                bool isFlashing = false;
                // Dispatcher.Invoke is synchronous, so isFlashing holds the check box state before
                // the test below; the controls are touched only on the UI thread.
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
        new ThreadStart(
            () =>
            {
                Color c = controlBasicColor.SelectedColor;
                mainPreviewRectangle.Fill = new SolidColorBrush(c);
                mainPreviewRectangle.Fill.Opacity = nSliderOpacityFirst.Value;
                isFlashing = cbFlashing.IsChecked.Value;
            }
        ));
                if (isFlashing)
                {
                    double time = 1000;
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, 
                        new ThreadStart(
                            () => 
                            {
                              time = nsliderDelay.Value;
                            }));
                    // The slider value is in seconds: 0.5 gives a 500 ms sleep while the first
                    // color is shown.
                    Thread.Sleep( (int)(time * 1000d));
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                            new ThreadStart(
                                () =>
                                {
                                    Color c = controlSecondColor.SelectedColor;
                                    mainPreviewRectangle.Fill = new SolidColorBrush(c);
                                    mainPreviewRectangle.Fill.Opacity = nSliderOpacitySecond.Value;
                                }));
                    // The delay is read again, so a slider change takes effect within the same
                    // cycle.
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                        new ThreadStart(
                            () =>
                            {
                                time = nsliderDelay.Value;
                            }));
                    Thread.Sleep( (int) (time * 1000d));
                }
            }
        }
        private void CommandBinding_CanVirtualZoneComposition(object sender, CanExecuteRoutedEventArgs e)
        {
            // Delete is enabled only while an item is selected.
            if (listViewZoneState.SelectedItem == null)
            {
                e.CanExecute = false;
            }
            else
            {
                e.CanExecute = true;
            }
        }

        private void CommandBinding_DeleteVirtualZoneComposition(object sender, ExecutedRoutedEventArgs e)
        {
            deleteVirtualZoneComposition();
        }

        internal override void OnSave()
        {
            if (Validate())
            {
                // Sends a copied list of all entries. A false result shows a generic error, and
                // the edits stay in the list.
                if (!MessagesSender.Instance.SaveVirtualZoneCompositions(CompositionList.ToList()))
                {
                    MessageWindow.Show(Translation.dictionary.Instance["Error"], MessageBoxButton.OK, MessageBoxImage.None);
                }
            }
        }

        private void CfgControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops the preview thread at the end of its current cycle when the control leaves the
            // view.
            isPreviewPlay = false;
        }

        private void Reactions_CheckAll(object sender, EventArgs e)
        {
            // Checks every reaction in the group; the handler below clears them all.
            checkBoxGroupControl.setForAll(true);
        }

        private void Reactions_UncheckAll(object sender, EventArgs e)
        {
            checkBoxGroupControl.setForAll(false);
        }
    }
}
