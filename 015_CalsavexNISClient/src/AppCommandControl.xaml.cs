/*
 * Edits one application-level command reaction through a set of combos, spinners and text fields,
 * most of them filled with translated enum names, panels, streams, users or groups. Choosing a
 * reaction type in nCBAppType makes nComboBoxType_SelectionChanged show only the field groups that
 * type uses, loading panels and streams as needed. Reading NewCommandReaction creates or reuses
 * the reaction object in the field cr, copies the visible fields into it through the Set* helpers
 * and passes it through controlCommandReaction. Assigning NewCommandReaction does the reverse
 * through the SetPropFor* helpers and locks the type combo. Because cr is shared by both
 * directions, a loaded reaction is updated in place rather than replaced.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Calsavex.NIS.Client.Controls;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.ClientSide.Audio;
using Calsavex.NIS.Common.Entities;
using Translation;
using Utilities;
using Utilities.ExtensionMethods;
using DorsaTor.Essential;
using static Calsavex.NIS.Client.ConnectionTools;
using Panel = Calsavex.NIS.Common.Panel;
using Stream = Calsavex.NIS.Common.Stream;
using User = DorsaTor.Essential.User;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for AppCommandControl.xaml
    /// </summary>
    public partial class AppCommandControl : UserControl, INewCommandReaction
    {
        /// <summary>
        /// Reaction being edited. It is null until the getter creates one for the selected type or
        /// the setter assigns one. After that, both accessors of NewCommandReaction work on this
        /// same object.
        /// </summary>
        private ApplicationReaction cr;

        /// <summary>
        /// Loaded once in the constructor. It is the item source when the target is a group and,
        /// flattened through Users, when the target is an operator.
        /// </summary>
        private List<GroupWithUsers> groupsWithUsers;
        /// <summary>
        /// Filled on first need from MessagesSender by GetPanels or displayVideoList and then kept.
        /// Later type changes reuse the first fetch instead of asking again.
        /// </summary>
        private List<Panel> panelsList;
        /// <summary>
        /// Snapshot of the client's current application objects, retaken each time a camera-related
        /// type is chosen. FillStreamCombo keeps only its Stream entries.
        /// </summary>
        private List<AppObject> appObjects;
        /// <summary>
        /// Elements of the selected panel that expose default settings. They are refreshed on each
        /// panel change, but only while SetDefaultSettings is the selected type.
        /// </summary>
        private List<IDefaultSettings> NlogControlElements;
        private List<Filter> filters;

        /// <summary>
        /// Pobranie Reakcji
        /// </summary>
        public ApplicationReaction ReactionProp => cr;

        /// <summary>
        /// Builds a new flat list from every group's users on each read. A user who belongs to two
        /// groups appears twice.
        /// </summary>
        private List<User> Users => groupsWithUsers.SelectMany(x => x.Users).ToList();

        /// <summary>
        /// Zwraca listę elementów DisplayElement wszystkich paneli, z podanymi nazwami i numerownaiem panelu (np. Video 2)
        /// </summary>
        /// <returns></returns>
        private List<DisplayElementWithPanelName> displayVideoList()
        {
            // Collects every display element of every panel, each paired with its panel and a
            // per-panel label.
            var ret = new List<DisplayElementWithPanelName>();
            // Uses the cached panel list when present, so this and GetPanels share one fetch.
            if (panelsList == null)
                panelsList = MessagesSender.Instance.GetPanels();
            foreach (var panel in panelsList)
            {
                // The counter restarts for each panel. A panel with two displays yields "Video 1"
                // and "Video 2", and the next panel starts again at "Video 1", so the panel
                // carried with each entry tells equal labels apart.
                var nb = 1;
                foreach (var display in panel.GetElementsOfType<DisplayElement>())
                {
                    // Label is the translated word for Video followed by the per-panel counter.
                    var name = $"{dictionary.Instance["Video"]} {nb}";
                    ret.Add(new DisplayElementWithPanelName(display, panel, name));
                    nb++;
                }
            }

            return ret;
        }

        /// <summary>
        /// Pusty konstruktor
        /// </summary>
        public AppCommandControl()
        {
            // Must run before the captions below, since it creates the controls they are set on.
            InitializeComponent();

            // Every caption is looked up in the translation dictionary by its English key.
            nCBAppType.Title = dictionary.Instance["Command kind"];
            ScrOpenPanelTextBox.Text = dictionary.Instance["Open panel if closed"];
            nCBPrinter.Title = dictionary.Instance["Printer"];
            nCBPrinterSelection.Title = dictionary.Instance["Printer selection"];
            nCBTarget.Title = dictionary.Instance["Target"];
            nCBPanel.Title = dictionary.Instance["Panel"];
            nCBDefaultSettingsControl.Title = dictionary.Instance["Element"];
            nCBDisplayPanel.Title = dictionary.Instance["Camera display"];
            nCBNavigationPoint.Title = dictionary.Instance["NavigationPoint"];
            nUPMonitorNB.Title = dictionary.Instance["MonitorNb"];
            nUPZoom.Title = dictionary.Instance["Zoom[%]"];
            labelPath.Content = dictionary.Instance["Path"];
            nTBParams.Title = dictionary.Instance["Program params"];
            buttonTest.Content = dictionary.Instance["Test"];
            nComboBoxStream.Title = dictionary.Instance["Stream"];
            labelAudioPath.Content = dictionary.Instance["Path"];
            labelAudioNamePreview.Content = dictionary.Instance["File"];
            labelAudioPathMessage.Content = dictionary.Instance["no file selected"];
            AudioTest.Content = dictionary.Instance["Test"];
            AudioPreviewTest.Content = dictionary.Instance["Test"];
            labelFullscreenMode.Content = dictionary.Instance["FullscreenMode"];
            nUPDisableFullscreenTime.Title = dictionary.Instance["DisableFullscreenModeTime"];

            // Groups are fetched here because the target handler binds them, or their flattened
            // users, as soon as a group or operator target is chosen.
            groupsWithUsers = MessagesSender.Instance.GetGroupsWithUsers();
            // The type combo gets every reaction type except the zero value. The addmode
            // constructor may later replace this list.
            FillTypeCombo();
            FillTargetCombo();
            FillPrintCombo();
            FillPrintingSelection();
        }

        /// <summary>
        /// Konstruktor z wyeliminowanymi reakcjami zmiany kamer
        /// </summary>
        /// <param name="addmode"></param>
        public AppCommandControl(bool addmode)
            : this()
        {
            // Replaces the full type list with one that leaves out camera change and None.
            if (addmode)
                FillTypeComboWihtOutCameraChange();
        }

        private void FillPrintCombo()
        {
            nCBPrinter.Items.Clear();
            // The zero member is skipped. Each remaining member is shown by its translated
            // description.
            foreach (PrintReactionType prType in Enum.GetValues(typeof(PrintReactionType)))
            {
                if (prType != 0)
                {
                    nCBPrinter.Items.Add(dictionary.Instance[prType.GetDescription()]);
                }
            }
        }

        private void FillPrintingSelection()
        {
            nCBPrinterSelection.Items.Clear();
            // Names come from the printers installed on this machine, passed through the
            // dictionary lookup. SetPrint stores the selected entry's text as the printer choice.
            foreach (string printersName in PrinterSettings.InstalledPrinters)
            {
                nCBPrinterSelection.Items.Add(dictionary.Instance[printersName.ToString()]);
            }
        }

        private void FillTargetCombo()
        {
            nCBTarget.Items.Clear();
            // Members are listed by name in declaration order. nComboBoxTarget_SelectionChanged
            // treats index 1 as the group target and index 2 as the operator target.
            foreach (var item in Enum.GetNames(typeof(OperatorTarget)))
            {
                nCBTarget.Items.Add(dictionary.Instance[item]);
            }
        }

        private void FillTypeCombo()
        {
            nCBAppType.Items.Clear();
            foreach (var item in Enum.GetValues(typeof(ApplicationReactionType)))
            {
                // Each item is a tuple of the enum value and its translated description. The
                // getter, IsSelected and selectReactionType read Item1, never the displayed text.
                if ((ApplicationReactionType)item != 0)
                    nCBAppType.Items.Add(
                        new Tuple<ApplicationReactionType, string>((ApplicationReactionType)item, dictionary.Instance[((ApplicationReactionType)item).GetDescription()]));
            }
        }

        /// <summary>
        /// Builds the same tuple items as FillTypeCombo but skips two types. It is used only when
        /// the control is built with addmode true.
        /// </summary>
        private void FillTypeComboWihtOutCameraChange()
        {
            nCBAppType.Items.Clear();
            foreach (var item in Enum.GetValues(typeof(ApplicationReactionType)))
            {
                // None and ChangeCamera are not offered.
                switch ((ApplicationReactionType)item)
                {
                    case ApplicationReactionType.None:
                        break;
                    case ApplicationReactionType.ChangeCamera:
                        break;
                    default:
                        nCBAppType.Items.Add(
                            new Tuple<ApplicationReactionType, string>((ApplicationReactionType)item, dictionary.Instance[((ApplicationReactionType)item).GetDescription()]));
                        break;
                }
            }
        }

        public AppCommandControl(CommandReaction cr)
            : this()
        {
            // Runs the property setter, which loads every field from the given reaction and locks
            // the type combo.
            NewCommandReaction = cr;
        }

        public CommandReaction NewCommandReaction
        {
            get
            {
                // A new object is created only when none exists. After the setter or an earlier
                // read, the same object is refilled instead.
                if (cr == null)
                {
                    // Precondition: a type must be selected. A null SelectedValue casts to null,
                    // and reading Item1 then throws.
                    switch (((Tuple<ApplicationReactionType, string>)nCBAppType.SelectedValue).Item1)
                    {
                        case ApplicationReactionType.OpenPanel:
                            cr = new OpenPanelReaction();
                            break;
                        case ApplicationReactionType.SetDefaultSettings:
                            cr = new SetDefaultSettingsReaction();
                            break;
                        case ApplicationReactionType.MinimizePanel:
                            cr = new MinimizePanelReaction();
                            break;
                        case ApplicationReactionType.MaximizePanel:
                            cr = new MaximizePanelReaction();
                            break;
                        case ApplicationReactionType.ExecuteApp:
                            cr = new ExecuteAppReaction();
                            break;
                        case ApplicationReactionType.PlayAudioFile:
                            cr = new PlayAudioFileReaction();
                            break;
                        case ApplicationReactionType.Speak:
                            cr = new SpeakReaction();
                            break;
                        case ApplicationReactionType.ShowMessage:
                            cr = new ShowMessageReaction();
                            break;
                        case ApplicationReactionType.ChangeCamera:
                            cr = new ChangeCameraOnDisplayReaction();
                            break;
                        case ApplicationReactionType.ShowVideoOnCameraDisplay:
                            cr = new ShowVideoOnCameraDisplayReaction();
                            break;
                        case ApplicationReactionType.ClosePanel:
                            cr = new ClosePanelReaction();
                            break;
                        case ApplicationReactionType.Screenshot:
                            cr = new ScreenshotReaction();
                            break;
                        case ApplicationReactionType.PrintFrom:
                            cr = new PrintFromFile();
                            break;
                        // Types without a case here get the base ApplicationReaction. It carries
                        // only the type, target and target id written below.
                        default:
                            cr = new ApplicationReaction();
                            break;
                    }
                }

                // The fields shared by all reactions are written on every read, including for an
                // object that already existed.
                cr.ReactionType = ((Tuple<ApplicationReactionType, string>)nCBAppType.SelectedValue).Item1;
                cr.OperatorTarget = NComboBox.GetSelectedEnumVal<OperatorTarget>(nCBTarget);

                // Target id is written only when an operator or group is chosen. Otherwise the
                // object keeps whatever id it had.
                if (nCBOperatorOrGroup.SelectedIndex > -1)
                    cr.TargetId = ((IIdentifiable)nCBOperatorOrGroup.SelectedValue).Id;
                // Panel-based types take their fields only when a panel is selected; without one,
                // the object keeps its earlier values. The open-panel case repeats the steps of
                // SetMaximize inline.
                if (cr is OpenPanelReaction && nCBPanel.SelectedValue != null)
                {
                    var x = cr as OpenPanelReaction;
                    x.PanelId = ((Calsavex.NIS.Common.Panel)nCBPanel.SelectedValue).Id;
                    // Index 0 of the navigation combo is the "Center" string, so anything that is
                    // not a NavigationPointElement is stored as no point (null).
                    if (nCBNavigationPoint.SelectedValue is NavigationPointElement)
                        x.NavigationPointId =
                            (nCBNavigationPoint.SelectedValue as NavigationPointElement).Id;
                    else
                        x.NavigationPointId = null;
                    // The spinner works in percent, as the load path writes ZoomValue * 100; for
                    // example, a stored factor of 1.5 shows as 150.
                    x.Zoom = nUPZoom.Value;
                    // Spinner value is truncated to a whole monitor number.
                    x.MonitorNb = (int)nUPMonitorNB.Value;
                }
                else if (cr is MinimizePanelReaction && nCBPanel.SelectedValue != null)
                {
                    SetMinimize(cr);
                }
                else if (cr is SetDefaultSettingsReaction && nCBPanel.SelectedValue != null)
                {
                    SetFieldsForDefaultSettingsReaction(cr);
                }
                else if (cr is MaximizePanelReaction && nCBPanel.SelectedValue != null)
                {
                    SetMaximize(cr);
                }
                else if (cr is ClosePanelReaction && nCBPanel.SelectedValue != null)
                {
                    SetClose(cr);
                }
                else if (cr is ExecuteAppReaction)
                {
                    SetExecApp(cr);
                }
                else if (cr is PlayAudioFileReaction)
                {
                    SetPlayAudio(cr);
                }
                else if (cr is SpeakReaction)
                {
                    SetSpeak(cr);
                }
                else if (cr is ShowMessageReaction)
                {
                    SetShowMessage(cr);
                }
                else if (cr is ChangeCameraOnDisplayReaction)
                {
                    SetChangeCamera(cr);
                }
                else if (cr is ShowVideoOnCameraDisplayReaction)
                {
                    SetCameraOnDisplayElement(cr);
                }
                else if (cr is PrintFromFile)
                {
                    SetPrint(cr);
                }
                else if (cr is ScreenshotReaction)
                {
                    SetScr(cr);
                }
                // The object is handed to controlCommandReaction and then read back. The result is
                // cast with as, so anything that is not an ApplicationReaction leaves cr null.
                controlCommandReaction.NewCommandReaction = cr;
                cr = controlCommandReaction.NewCommandReaction as ApplicationReaction;
                return cr;
            }
            set
            {
                // The value must be an ApplicationReaction. Otherwise cr becomes null and the
                // ReactionType read below throws.
                cr = value as ApplicationReaction;
                // The getter reuses cr instead of building a new object, so the type is locked to
                // keep the combo matching the loaded object.
                nCBAppType.IsEnabled = false;
                // The type is chosen before the SetPropFor* calls because those search combos,
                // such as panels, display elements and streams, that are filled when the type
                // changes.
                selectReactionType(nCBAppType, cr.ReactionType);

                // Selects the target by its translated name, the same text FillTargetCombo added.
                NComboBox.SelectItem(nCBTarget, dictionary.Instance[cr.OperatorTarget.ToString()]);

                // Candidates are groups unless the target is Operator, in which case they are the
                // flattened users. The first one whose Id equals TargetId is selected by its text;
                // no match passes null.
                IEnumerable<IIdentifiable> items = groupsWithUsers;
                if (cr.OperatorTarget == OperatorTarget.Operator)
                    items = Users;

                NComboBox.SelectItem(nCBOperatorOrGroup, items.Where(x => x.Id == cr.TargetId).Select(x => x.ToString()).FirstOrDefault());
                #region

                if (cr is OpenPanelReaction)
                {
                    SetPropForOpenPanel(cr);
                }
                else if (cr is SetDefaultSettingsReaction)
                {
                    SetPropForChangeLogFilter(cr);
                }
                else if (cr is MinimizePanelReaction)
                {
                    SetPropForMinimizePanel(cr);
                }
                else if (cr is MaximizePanelReaction)
                {
                    SetPropForMaximizePanel(cr);
                }
                else if (cr is ExecuteAppReaction)
                {
                    SetPropForExecApp(cr);
                }
                else if (cr is PlayAudioFileReaction)
                {
                    SetPropForPlayAudio(cr);
                }
                else if (cr is SpeakReaction)
                {
                    SetPropForSpeak(cr);
                }
                else if (cr is ShowMessageReaction)
                {
                    SetPropForShowMessage(cr);
                }
                else if (cr is ChangeCameraOnDisplayReaction)
                {
                    SetPropForChangeCamera(cr);
                }
                else if (cr is ShowVideoOnCameraDisplayReaction)
                {
                    SetPropForCameraOnDisplayElement(cr);
                }
                else if (cr is ClosePanelReaction)
                {
                    SetPropForClosePanel(cr);
                }
                else if (cr is ScreenshotReaction)
                {
                    SetScrProp(cr);
                }
                else if (cr is PrintFromFile)
                {
                    SetPrintProp(cr);
                }
                // The control gets the loaded object and refreshes its own fields from it.
                controlCommandReaction.NewCommandReaction = cr;
                controlCommandReaction.SetControls();
                #endregion
            }
        }


        /// <summary>
        /// Set NloControl Reaction props
        /// </summary>
        /// <param name="cr"></param>
        private void SetFieldsForDefaultSettingsReaction(ApplicationReaction cr)
        {
            (cr as SetDefaultSettingsReaction).PanelId = ((Calsavex.NIS.Common.Panel)nCBPanel.SelectedValue).Id;
            // Element id is written only when an element is chosen. Otherwise the stored VisualId
            // is kept.
            if (nCBDefaultSettingsControl.SelectedValue != null)
                (cr as SetDefaultSettingsReaction).VisualId = ((IDefaultSettings)nCBDefaultSettingsControl.SelectedValue).Id;
        }

        /// <summary>
        /// Loads a default-settings reaction into the panel and element combos.
        /// </summary>
        private void SetPropForChangeLogFilter(ApplicationReaction cr)
        {
            var croc = cr as SetDefaultSettingsReaction;
            // Panel comes first. Its selection change refills the element combo from that panel,
            // and searching before that would find an empty list.
            SelectPanel(croc.PanelId);
            SelectIDefaultSettingsControl(croc.VisualId);

        }

        /// <summary>
        /// Panel is selected first because its selection change rebuilds the navigation point list.
        /// A reaction with no point selects index 0, the "Center" entry.
        /// </summary>
        private void SetPropForMaximizePanel(ApplicationReaction cr)
        {
            var x = cr as MaximizePanelReaction;
            SelectPanel(x.PanelId);
            if (x.NavigationPointId.HasValue)
                SelectNavigationPoint(x.NavigationPointId.Value);
            else
                nCBNavigationPoint.SelectedIndex = 0;
            nUPMonitorNB.Value = x.MonitorNb;
            // Stored factor shown in percent, so a factor of 2 shows as 200.
            nUPZoom.Value = x.ZoomValue * 100;
        }

        /// <summary>
        /// Writes the selected panel id and the open-panel checkbox. The panel cast means a panel
        /// must be selected when this runs.
        /// </summary>
        private void SetScr(ApplicationReaction cs)
        {
            var s = cr as ScreenshotReaction;
            s.IdPanelu = ((Calsavex.NIS.Common.Panel)nCBPanel.SelectedValue).Id;
            s.opensPanel = IsScrOpenPanelEnabled.IsChecked.Value;
        }

        /// <summary>
        /// Restores the panel and the open-panel checkbox that SetScr wrote.
        /// </summary>
        private void SetScrProp(ApplicationReaction cs)
        {
            var s = cr as ScreenshotReaction;
            SelectPanel(s.IdPanelu);
            IsScrOpenPanelEnabled.IsChecked = s.opensPanel;
        }

        /// <summary>
        /// Print reactions reuse the screenshot open-panel checkbox and add the print mode from
        /// nCBPrinter.
        /// </summary>
        private void SetPrint(ApplicationReaction cs)
        {
            var s = cr as PrintFromFile;
            s.IdPanel = ((Calsavex.NIS.Common.Panel)nCBPanel.SelectedValue).Id;
            s.opensPanel = IsScrOpenPanelEnabled.IsChecked.Value;
            s.PrintReaction = NComboBox.GetSelectedEnumVal<PrintReactionType>(nCBPrinter);
            // Printer name is written only when one is picked. Otherwise the earlier name stays.
            if (nCBPrinterSelection.SelectedItem != null)
            {
                s.printersSelection = nCBPrinterSelection.SelectedItem.ToString();
            }
        }

        /// <summary>
        /// Restores the panel, checkbox and print mode, then selects the printer by the plain text
        /// SetPrint stored.
        /// </summary>
        private void SetPrintProp(ApplicationReaction cs)
        {
            var s = cr as PrintFromFile;
            SelectPanel(s.IdPanel);
            IsScrOpenPanelEnabled.IsChecked = s.opensPanel;
            NComboBox.SelectItem(nCBPrinter, dictionary.Instance[s.PrintReaction.ToString()]);
            if (s.printersSelection != null)
            {
                NComboBox.SelectItem(nCBPrinterSelection, s.printersSelection.ToString());
            }
        }

        /// <summary>
        /// A close reaction carries only the panel id.
        /// </summary>
        private void SetClose(ApplicationReaction cs)
        {
            (cr as ClosePanelReaction).PanelID = ((Calsavex.NIS.Common.Panel)nCBPanel.SelectedValue).Id;
        }

        private void SetPropForClosePanel(ApplicationReaction cs)
        {
            var x = cr as ClosePanelReaction;
            SelectPanel(x.PanelID);
        }

        /// <summary>
        /// Same steps as the inline open-panel case: panel id, navigation point or null for
        /// "Center", zoom in percent, and monitor number.
        /// </summary>
        private void SetMaximize(ApplicationReaction cr)
        {
            var x = cr as MaximizePanelReaction;
            x.PanelId = ((Calsavex.NIS.Common.Panel)nCBPanel.SelectedValue).Id;
            if (nCBNavigationPoint.SelectedValue is NavigationPointElement)
                x.NavigationPointId =
                    (nCBNavigationPoint.SelectedValue as NavigationPointElement).Id;
            else
                x.NavigationPointId = null;
            x.Zoom = nUPZoom.Value;
            x.MonitorNb = (int)nUPMonitorNB.Value;
        }

        private void SetPropForMinimizePanel(ApplicationReaction cr)
        {
            var x = cr as MinimizePanelReaction;
            SelectPanel(x.PanelId);
            if (x.NavigationPointId.HasValue)
                SelectNavigationPoint(x.NavigationPointId.Value);
            else
                nCBNavigationPoint.SelectedIndex = 0;
            nUPMonitorNB.Value = x.MonitorNb;
            nUPZoom.Value = x.ZoomValue * 100;
        }

        /// <summary>
        /// Mirror of SetMaximize for minimize reactions.
        /// </summary>
        private void SetMinimize(ApplicationReaction cr)
        {
            var x = cr as MinimizePanelReaction;
            x.PanelId = ((Calsavex.NIS.Common.Panel)nCBPanel.SelectedValue).Id;
            if (nCBNavigationPoint.SelectedValue is NavigationPointElement)
                x.NavigationPointId =
                    (nCBNavigationPoint.SelectedValue as NavigationPointElement).Id;
            else
                x.NavigationPointId = null;
            x.Zoom = nUPZoom.Value;
            x.MonitorNb = (int)nUPMonitorNB.Value;
        }

        /// <summary>
        /// Searches the type combo for the tuple whose Item1 equals the given value and selects it.
        /// If nothing matches, the selection is left unchanged. Every item must be a Tuple of T and
        /// string, since foreach casts each one.
        /// </summary>
        private void selectReactionType<T>(NComboBox control, T item)
        {
            foreach (Tuple<T, String> it in control.Items)
            {
                if (EqualityComparer<T>.Default.Equals(it.Item1, item))
                {
                    control.SelectedValue = it;
                    break;
                }
            }
        }

        ///Set properties
        private void SetPlayAudio(ApplicationReaction cr)
        {
            // Work is done only when the path text differs from the stored path, so saving an
            // unchanged path sends nothing again.
            PlayAudioFileReaction audio = cr as PlayAudioFileReaction;
            if (audio != null)
            {
                if (TBAudioPath.Text != audio.Path)
                {
                    audio.Path = TBAudioPath.Text;
                    string ext = Path.GetExtension(audio.Path);
                    // The id returned by SaveAudio plus the original extension becomes the stored
                    // name; for example, id 42 and "alarm.wav" give "42.wav". The server copy is
                    // then requested under that name, which is the name the preview looks for
                    // under the Audio folder.
                    long id = SaveAudio(audio.Path);
                    audio.IdPath = id.ToString() + ext;
                    PlayAudioFileReaction.TryToGetAudioFileFromServer(audio.IdPath);
                }
            }
        }

        /// <summary>
        /// Loads an open-panel reaction. The panel goes first so the navigation list is rebuilt,
        /// then the point or "Center", the monitor and the zoom in percent.
        /// </summary>
        private void SetPropForOpenPanel(ApplicationReaction cr)
        {
            var x = cr as OpenPanelReaction;
            SelectPanel(x.PanelId);
            if (x.NavigationPointId.HasValue)
                SelectNavigationPoint(x.NavigationPointId.Value);
            else
                nCBNavigationPoint.SelectedIndex = 0;

            nUPMonitorNB.Value = x.MonitorNb;
            nUPZoom.Value = x.ZoomValue * 100;
        }

        /// <summary>
        /// Selects the first element with the given id. If none matches, the selection is left as
        /// it is.
        /// </summary>
        private void SelectIDefaultSettingsControl(long nvId)
        {
            for (int i = 0; i < nCBDefaultSettingsControl.Items.Count; i++)
            {
                if ((nCBDefaultSettingsControl.Items[i] as IDefaultSettings).Id == nvId)
                {
                    nCBDefaultSettingsControl.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Starts at 1 because index 0 holds the "Center" string, which the as-cast would turn into
        /// null.
        /// </summary>
        private void SelectNavigationPoint(long nvPointId)
        {
            for (int i = 1; i < nCBNavigationPoint.Items.Count; i++)
            {
                if ((nCBNavigationPoint.Items[i] as NavigationPointElement).Id == nvPointId)
                {
                    nCBNavigationPoint.SelectedIndex = i;
                    break;
                }
            }
        }

        private void SetPropForPlayAudio(ApplicationReaction cr)
        {
            PlayAudioFileReaction audio = cr as PlayAudioFileReaction;
            if (audio != null)
            {
                // The preview shows only the file name, so "C:\Sounds\alarm.wav" shows
                // "alarm.wav". Setting the path text also runs the TBAudioPath_TextChanged checks.
                string name = Path.GetFileName(audio.Path);
                TBAudioNamePreview.Text = name;
                TBAudioPath.Text = audio.Path;
            }
        }

        /// <summary>
        /// Display elements and streams are searched in combos that the type change fills. The zoom
        /// is shown in percent.
        /// </summary>
        private void SetPropForCameraOnDisplayElement(ApplicationReaction cr)
        {
            ShowVideoOnCameraDisplayReaction disp = cr as
                ShowVideoOnCameraDisplayReaction;
            if (disp != null)
            {
                selectDisplayElement(disp.displayElementID);
                SelectStram(disp.streamID);
                nUPZoom.Value = disp.ZoomValue * 100;
                checkboxFullscreenMode.IsChecked = disp.FullscreenMode;
                nUPMonitorNB.Value = disp.MonitorNb;
                nUPDisableFullscreenTime.Value = disp.TimeToDisableFullscreen;
            }
        }

        private void SetPropForChangeCamera(ApplicationReaction cr)
        {
            ChangeCameraOnDisplayReaction disp = cr as
                ChangeCameraOnDisplayReaction;
            if (disp != null)
            {
                SelectPanel(disp.PanelId);
                SelectStram(disp.StreamId);
            }
        }

        /// <summary>
        /// First stream with a matching id is selected. The loop ends by moving i to Count rather
        /// than with break.
        /// </summary>
        private void SelectStram(long streamId)
        {
            for (int i = 0; i < nComboBoxStream.Items.Count; i++)
            {
                if ((nComboBoxStream.Items[i] as Stream).Id == streamId)
                {
                    nComboBoxStream.SelectedIndex = i;
                    i = nComboBoxStream.Items.Count;
                }
            }
        }

        /// <summary>
        /// Nothing is written unless a display element is chosen. With no stream chosen, the stream
        /// id is stored as 0.
        /// </summary>
        private void SetCameraOnDisplayElement(ApplicationReaction cr)
        {
            ShowVideoOnCameraDisplayReaction disp = cr as
                ShowVideoOnCameraDisplayReaction;
            if (disp != null && nCBDisplayPanel.SelectedValue != null)
            {
                disp.displayElementID =
                    ((DisplayElementWithPanelName)nCBDisplayPanel.SelectedValue)
                    .DisplayElementId;
                disp.streamID = nComboBoxStream.SelectedValue != null
                    ? ((Stream)nComboBoxStream.SelectedValue).Id
                    : 0;
                disp.Zoom = nUPZoom.Value;
                disp.FullscreenMode = checkboxFullscreenMode.IsChecked.Value;
                disp.MonitorNb = (int)nUPMonitorNB.Value;
                disp.TimeToDisableFullscreen = (int)nUPDisableFullscreenTime.Value;
            }
        }

        /// <summary>
        /// Both a panel and a stream must be chosen. Otherwise the reaction keeps its earlier
        /// values.
        /// </summary>
        private void SetChangeCamera(ApplicationReaction cr)
        {
            ChangeCameraOnDisplayReaction disp = cr as
                ChangeCameraOnDisplayReaction;
            if (disp != null && nCBPanel.SelectedValue != null && nComboBoxStream.SelectedValue != null)
            {
                disp.PanelId = ((Calsavex.NIS.Common.Panel)nCBPanel.SelectedValue).Id;
                disp.StreamId = ((Stream)nComboBoxStream.SelectedValue).Id;
            }
        }

        /// <summary>
        /// Speak and ShowMessage share the same text box, TBText.
        /// </summary>
        private void SetPropForSpeak(ApplicationReaction cr)
        {
            SpeakReaction speak = cr as SpeakReaction;
            if (speak != null)
            {
                TBText.Text = speak.Message;
            }
        }
        private void SetPropForShowMessage(ApplicationReaction cr)
        {
            ShowMessageReaction msg = cr as ShowMessageReaction;
            if (msg != null)
            {
                TBText.Text = msg.Message;
            }
        }


        /// <summary>
        /// Copies the text box into the speak reaction's message.
        /// </summary>
        private void SetSpeak(ApplicationReaction cr)
        {
            SpeakReaction speak = cr as SpeakReaction;
            if (speak != null)
            {
                speak.Message = TBText.Text;
            }
        }
        private void SetShowMessage(ApplicationReaction cr)
        {
            ShowMessageReaction msg = cr as ShowMessageReaction;
            if (msg != null)
            {
                msg.Message = TBText.Text;
            }
        }

        /// <summary>
        /// Copies the executable path and its parameter string as typed. They are not checked here.
        /// </summary>
        private void SetExecApp(ApplicationReaction cr)
        {
            ExecuteAppReaction app = cr as ExecuteAppReaction;
            if (app != null)
            {
                app.Path = TBPath.Text;
                app.Params = nTBParams.Value;
            }
        }

        private void SetPropForExecApp(ApplicationReaction cr)
        {
            ExecuteAppReaction app = cr as ExecuteAppReaction;
            if (app != null)
            {
                TBPath.Text = app.Path;
                nTBParams.Value = app.Params;
            }
        }

        /// <summary>
        /// Selects the first entry of the display combo that carries the given element id. Entries
        /// of other types are skipped.
        /// </summary>
        private void selectDisplayElement(long displayElelementID)
        {
            for (int i = 0; i < nCBDisplayPanel.Items.Count; i++)
            {
                var item = nCBDisplayPanel.Items[i];
                if (item is DisplayElementWithPanelName && (item as
                    DisplayElementWithPanelName).DisplayElementId == displayElelementID)
                {
                    nCBDisplayPanel.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Wybiera panel z combo panelsList
        /// </summary>
        /// <param name="panelId">Id panelu</param>
        private void SelectPanel(long panelId)
        {
            // The loop counts over nCBPanel.Items, which FillPanelCombo fills from panelsList in
            // the same order; an unfilled combo selects nothing.
            for (int i = 0; i < nCBPanel.Items.Count; i++)
            {
                if (((Calsavex.NIS.Common.Panel)nCBPanel.Items[i]).Id == panelId)
                {
                    nCBPanel.SelectedIndex = i;
                    i = nCBPanel.Items.Count;
                }
            }
        }

        /// <summary>
        /// Index 1 shows the group chooser and index 2 the operator chooser, following the
        /// declaration order FillTargetCombo used. Any other target hides the chooser.
        /// </summary>
        private void nComboBoxTarget_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SPOperatorOrGroup.Visibility = nCBTarget.SelectedIndex == 1 || nCBTarget.SelectedIndex == 2 ? Visibility.Visible : Visibility.Collapsed;

            if (nCBTarget.SelectedIndex == 1)
            {
                nCBOperatorOrGroup.Title = dictionary.Instance["Group"];
                nCBOperatorOrGroup.ItemsSource = groupsWithUsers;
            }
            else if (nCBTarget.SelectedIndex == 2)
            {
                nCBOperatorOrGroup.Title = dictionary.Instance["Operator"];
                nCBOperatorOrGroup.ItemsSource = Users;
            }
            // Shows the warning only when the target's text equals the translated Source name.
            if (nCBTarget.SelectedValue.ToString() == dictionary.Instance[OperatorTarget.Source.ToString()])
            {
                alert.Visibility = Visibility.Visible;     // podczas wybranego triggera jako wykonawcy, to znaczy, że komenda zostanie wykonania tylko przy kliknięciu na przycisk w operatorze, który wywoła którę komendę transferowaną przez serwer 
                alert.Text = dictionary.Instance["If the target is set to source it should be remembered that the command will be executed only when called from a button on the client"];
            }
            else
            {
                alert.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Precondition: a type must be selected, because the tuple cast is read directly.
        /// </summary>
        private bool IsSelected(ApplicationReactionType appReactionType)
        {
            return ((Tuple<ApplicationReactionType, string>)nCBAppType.SelectedValue).Item1 == appReactionType;
        }

        /// <summary>
        /// The printer name list is hidden for the default-printer mode and shown for the
        /// explicit-printer mode. Any other value leaves its visibility as it was.
        /// </summary>
        private void NCBPrinter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (nCBPrinter.SelectedValue.ToString() == dictionary.Instance[PrintReactionType.SetDefaultPrinter.ToString()])
            {
                PrinterSelection.Visibility = Visibility.Collapsed;
                return;
            }
            if (nCBPrinter.SelectedValue.ToString() == dictionary.Instance[PrintReactionType.SetPrinter.ToString()])
            {
                PrinterSelection.Visibility = Visibility.Visible;
            }
        }

        private void NCBPrinter_Selection(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Recomputes which field groups are visible for the chosen type. Later blocks override
        /// earlier ones, so the order of these steps decides the final state.
        /// </summary>
        private void nComboBoxType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsSelected(ApplicationReactionType.PrintFrom))
            {
                PrinterOptionPanel.Visibility = Visibility.Collapsed;
                PrinterSelection.Visibility = Visibility.Collapsed;
            }

            // This condition is true for any single selection, so the screenshot option starts
            // collapsed here. It is shown again below only for PrintFrom and Screenshot.
            if (!IsSelected(ApplicationReactionType.PrintFrom) || !IsSelected(ApplicationReactionType.Screenshot))
            {
                enableScreenshotPanelOp.Visibility = Visibility.Collapsed;
            }

            // The monitor spinner is shown and reset to 1 for video-on-display and open-panel
            // types.
            if (IsSelected(ApplicationReactionType.ShowVideoOnCameraDisplay) || IsSelected(ApplicationReactionType.OpenPanel))
            {
                SPMonitorNb.Visibility = Visibility.Visible;
                nUPMonitorNB.Value = 1;
            }
            else
            {
                SPMonitorNb.Visibility = Visibility.Collapsed;
            }

            // The display element list is rebuilt from all panels each time this type is chosen.
            if (IsSelected(ApplicationReactionType.ShowVideoOnCameraDisplay))
            {
                FillDisplayElementCombo();
                PrinterOptionPanel.Visibility = Visibility.Collapsed;
                PrinterSelection.Visibility = Visibility.Collapsed;
                SPDisplayPanel.Visibility = Visibility.Visible;
                SPFullscreenMode.Visibility = Visibility.Visible;
            }
            else
            {
                SPDisplayPanel.Visibility = Visibility.Collapsed;
                SPFullscreenMode.Visibility = Visibility.Collapsed;
            }

            // Open panel shows the panel, navigation point and zoom fields. Zoom is reset to the
            // spinner minimum, and panels are fetched once but the combo is refilled on each
            // choice.
            if (IsSelected(ApplicationReactionType.OpenPanel))
            {
                PrinterOptionPanel.Visibility = Visibility.Collapsed;
                PrinterSelection.Visibility = Visibility.Collapsed;
                enableScreenshotPanelOp.Visibility = Visibility.Collapsed;
                SPPanel.Visibility = Visibility.Visible;
                SPNavigationPoint.Visibility = Visibility.Visible;
                SPZoom.Visibility = Visibility.Visible;
                nUPZoom.Value = nUPZoom.Min;
                GetPanels();
                FillPanelCombo();
            }
            else if (IsSelected(ApplicationReactionType.PrintFrom))
            {
                // PrintFrom shows the panel field, the open-panel checkbox and the print mode. The
                // printer name list appears only through NCBPrinter_SelectionChanged.
                SPDefaultSettingsControl.Visibility = Visibility.Collapsed;
                SPPanel.Visibility = Visibility.Visible;
                GetPanels();
                FillPanelCombo();

                enableScreenshotPanelOp.Visibility = Visibility.Visible;
                PrinterOptionPanel.Visibility = Visibility.Visible;
            }
            else if (IsSelected(ApplicationReactionType.MinimizePanel) ||
                     IsSelected(ApplicationReactionType.MaximizePanel) ||
                     IsSelected(ApplicationReactionType.ClosePanel) ||
                     IsSelected(ApplicationReactionType.Screenshot) ||
                     IsSelected(ApplicationReactionType.SetDefaultSettings))
            {
                // Shared setup for the panel-only types. Screenshot then shows its checkbox,
                // SetDefaultSettings its element combo, and ClosePanel hides the navigation point
                // chooser.
                enableScreenshotPanelOp.Visibility = Visibility.Collapsed;
                PrinterOptionPanel.Visibility = Visibility.Collapsed;
                PrinterSelection.Visibility = Visibility.Collapsed;
                SPPanel.Visibility = Visibility.Visible;
                GetPanels();
                FillPanelCombo();
                if (IsSelected(ApplicationReactionType.Screenshot))
                {
                    enableScreenshotPanelOp.Visibility = Visibility.Visible;
                }
                if (IsSelected(ApplicationReactionType.SetDefaultSettings))
                {
                    SPDefaultSettingsControl.Visibility = Visibility.Visible;
                }
                if (IsSelected(ApplicationReactionType.ClosePanel))
                {
                    SPNavigationPoint.Visibility = Visibility.Collapsed;
                }

            }
            else
            {
                // All other types hide every panel-related group.
                PrinterOptionPanel.Visibility = Visibility.Collapsed;
                SPPanel.Visibility = Visibility.Collapsed;
                SPDefaultSettingsControl.Visibility = Visibility.Collapsed;
                SPNavigationPoint.Visibility = Visibility.Collapsed;
                SPZoom.Visibility = Visibility.Collapsed;
                enableScreenshotPanelOp.Visibility = Visibility.Collapsed;
            }

            stackPanelPath.Visibility = IsSelected(ApplicationReactionType.ExecuteApp) ? Visibility.Visible : Visibility.Collapsed;

            if (IsSelected(ApplicationReactionType.PlayAudioFile))
            {
                PrinterOptionPanel.Visibility = Visibility.Collapsed;
                SPPanel.Visibility = Visibility.Collapsed;
                PrinterSelection.Visibility = Visibility.Collapsed;
                // A new audio reaction shows the file chooser. A loaded PlayAudioFileReaction
                // shows the preview of its stored file instead.
                if (!(cr is PlayAudioFileReaction))
                    stackPanelAudioPath.Visibility = Visibility.Visible;
                else
                    stackPanelAudioPreview.Visibility = Visibility.Visible;
            }
            else
            {
                stackPanelAudioPath.Visibility = Visibility.Collapsed;
                stackPanelAudioPreview.Visibility = Visibility.Collapsed;
            }

            SPText.Visibility = IsSelected(ApplicationReactionType.Speak) || IsSelected(ApplicationReactionType.ShowMessage) ? Visibility.Visible : Visibility.Collapsed;

            // Camera types retake the app objects snapshot and refill streams on every choice, and
            // reset zoom to the minimum. Open panel keeps its zoom but hides streams, and every
            // other type hides both.
            if (IsSelected(ApplicationReactionType.ChangeCamera) || IsSelected(ApplicationReactionType.ShowVideoOnCameraDisplay))
            {
                PrinterOptionPanel.Visibility = Visibility.Collapsed;
                PrinterSelection.Visibility = Visibility.Collapsed;
                GetAppObjects();
                FillStreamCombo();

                SPStream.Visibility = Visibility.Visible;
                SPZoom.Visibility = Visibility.Visible;
                nUPZoom.Value = nUPZoom.Min;
            }
            else if (IsSelected(ApplicationReactionType.OpenPanel))
            {
                SPStream.Visibility = Visibility.Collapsed;
            }
            else
            {
                SPZoom.Visibility = Visibility.Collapsed;
                SPStream.Visibility = Visibility.Collapsed;
            }
        }

        private void FillStreamCombo()
        {
            nComboBoxStream.Items.Clear();
            // With no snapshot taken, the stream combo is left empty.
            if (appObjects != null)
                foreach (var item in appObjects)
                {
                    if (item is Stream)
                        nComboBoxStream.Items.Add(item);
                }
        }

        private void GetAppObjects()
        {
            appObjects = ClientSide.Instance.CurrentAppObjects;
        }

        private void GetPanels()
        {
            // Fetches panels only the first time and shares the result with displayVideoList.
            if (panelsList == null)
                panelsList = MessagesSender.Instance.GetPanels();
        }

        private void FillDisplayElementCombo()
        {
            // The list is built before the combo is cleared, so a fetch failure leaves the old
            // items.
            var members = displayVideoList();
            nCBDisplayPanel.Items.Clear();
            foreach (var member in members)
                nCBDisplayPanel.Items.Add(member);
        }

        /// <summary>
        /// Requires panelsList to be loaded; every caller runs GetPanels first.
        /// </summary>
        private void FillPanelCombo()
        {
            nCBPanel.Items.Clear();
            foreach (var panel in panelsList)
            {
                nCBPanel.Items.Add(panel);
            }
        }

        private void buttonOpen_Click(object sender, RoutedEventArgs e)
        {
            // Lets the user pick an exe, cmd or bat file and puts its full path into TBPath.
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.DefaultExt = ".exe;.cmd;.bat";
            dialog.Filter = dictionary.Instance["Executable"] + " (exe, cmd, bat)|*.exe;*.cmd;*.bat";

            if (dialog.ShowDialog() == true)
            {
                TBPath.Text = dialog.FileName;
            }
        }

        private void buttonTest_Click(object sender, RoutedEventArgs e)
        {
            // Speak queues the text for the speech reader. Any other type shows the text in a
            // message window, passed as both arguments.
            if (IsSelected(ApplicationReactionType.Speak))
            {
                SpeechReader.Instance.AddToQueue(TBText.Text);
            }
            else
            {
                MessageWindow.Show(TBText.Text, TBText.Text);
            }
        }

        /// <summary>
        /// Accepts files up to 10,000,000 bytes. A 9,500,000-byte file is taken, while a
        /// 12,000,000-byte file brings up the size message and leaves the path unchanged. Any
        /// exception is only traced.
        /// </summary>
        private void buttonAudioOpen_Click_1(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.DefaultExt = ".wav";
                dialog.Filter = dictionary.Instance["Audio file"] + " (wav, mp3)|*.wav;*.mp3";

                if (dialog.ShowDialog() == true)
                {
                    FileInfo fileInfo = new FileInfo(dialog.FileName);
                    if (fileInfo.Length <= 10000000)
                    {
                        TBAudioPath.Text = dialog.FileName;
                        labelAudioPathMessage.Visibility = Visibility.Collapsed;
                        AudioTest.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        MessageWindow.Show(dictionary.Instance["File is too large. File size must be less than 10 MB."]);
                    }

                }
            }
            catch
            {
                Trace.WriteLine("Load audio file fail");
            }
        }

        /// <summary>
        /// Checks in order: an empty path shows the no-file message, a missing file shows the path
        /// message, and otherwise the extension must be exactly ".wav" or ".mp3". The comparison is
        /// case-sensitive, so "ALARM.WAV" gets the extension message.
        /// </summary>
        private void TBAudioPath_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (TBAudioPath.Text == "")
            {
                labelAudioPathMessage.Content = dictionary.Instance["no file selected"];
                labelAudioPathMessage.Visibility = Visibility.Visible;
                AudioTest.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (!File.Exists(TBAudioPath.Text))
                {
                    labelAudioPathMessage.Content = dictionary.Instance["Incorrect path"];
                    labelAudioPathMessage.Visibility = Visibility.Visible;
                    AudioTest.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if (Path.GetExtension(TBAudioPath.Text) == ".wav" || Path.GetExtension(TBAudioPath.Text) == ".mp3")
                    {
                        labelAudioPathMessage.Visibility = Visibility.Collapsed;
                        AudioTest.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        labelAudioPathMessage.Content = dictionary.Instance["Incorrect extension"];
                        labelAudioPathMessage.Visibility = Visibility.Visible;
                        AudioTest.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Repeats the same three checks when the box loses focus.
        /// </summary>
        private void TBAudioPath_LostFocus(object sender, RoutedEventArgs e)
        {
            if (TBAudioPath.Text == "")
            {
                labelAudioPathMessage.Content = dictionary.Instance["no file selected"];
                labelAudioPathMessage.Visibility = Visibility.Visible;
                AudioTest.Visibility = Visibility.Collapsed;
            }
            else
            {
                if (!File.Exists(TBAudioPath.Text))
                {
                    labelAudioPathMessage.Content = dictionary.Instance["Incorrect path"];
                    labelAudioPathMessage.Visibility = Visibility.Visible;
                    AudioTest.Visibility = Visibility.Collapsed;
                }
                else
                {
                    if (Path.GetExtension(TBAudioPath.Text) == ".wav" || Path.GetExtension(TBAudioPath.Text) == ".mp3")
                    {
                        labelAudioPathMessage.Visibility = Visibility.Collapsed;
                        AudioTest.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        labelAudioPathMessage.Content = dictionary.Instance["Incorrect extension"];
                        labelAudioPathMessage.Visibility = Visibility.Visible;
                        AudioTest.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// The button caption tells whether a test is playing: the "Test" caption starts playback
        /// of an existing file, and any other caption stops it.
        /// </summary>
        private void AudioTest_Click(object sender, RoutedEventArgs e)
        {
            if ((string)AudioTest.Content == dictionary.Instance["Test"])
            {
                if (File.Exists(TBAudioPath.Text))
                {
                    AudioTest.Content = dictionary.Instance["Stop"];
                    Tools.stopPlayingEvent += new Common.Tools.stopPlayingHandler(c_MediaEnded);
                    Tools.PlayTestAudio(TBAudioPath.Text);
                }
            }
            else
            {
                Tools.StopTestAudio();
                AudioTest.Content = dictionary.Instance["Test"];
            }

        }

        /// <summary>
        /// Runs when test playback ends and resets both test buttons to the "Test" caption.
        /// </summary>
        void c_MediaEnded(object o, EventArgs e)
        {
            AudioTest.Content = dictionary.Instance["Test"];
            AudioPreviewTest.Content = dictionary.Instance["Test"];

        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stops any test playback when the control leaves the visual tree.
            Tools.StopTestAudio();
        }

        /// <summary>
        /// Plays the stored copy from the Audio folder under the application base directory, named
        /// by IdPath. A missing copy is first requested from the server, and playback starts only
        /// if the file then exists.
        /// </summary>
        private void AudioPreviewTest_Click(object sender, RoutedEventArgs e)
        {
            if ((string)AudioPreviewTest.Content == dictionary.Instance["Test"])
            {
                PlayAudioFileReaction playAudio = cr as PlayAudioFileReaction;
                if (playAudio != null)
                {
                    string path = AppDomain.CurrentDomain.BaseDirectory + "Audio\\" + playAudio.IdPath;
                    LogsTools.AddLogToFile(path);
                    if (!File.Exists(path))
                        PlayAudioFileReaction.TryToGetAudioFileFromServer(playAudio.IdPath);
                    if (File.Exists(path))
                    {
                        AudioPreviewTest.Content = dictionary.Instance["Stop"];
                        Tools.stopPlayingEvent += new Common.Tools.stopPlayingHandler(c_MediaEnded);
                        Tools.PlayTestAudio(path);
                    }
                }

            }
            else
            {
                Tools.StopTestAudio();
                AudioPreviewTest.Content = dictionary.Instance["Test"];

            }
        }

        private void nCBPanel_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Both dependent combos are cleared on every panel change, so an earlier point or
            // element choice is lost.
            nCBNavigationPoint.Items.Clear();
            nCBDefaultSettingsControl.Items.Clear();
            var panel = nCBPanel.SelectedValue as Calsavex.NIS.Common.Panel;
            if (panel != null)
            {

                var elements = panel.GetElementsOfType<NavigationPointElement>();
                // Default-settings elements are listed only while SetDefaultSettings is the
                // selected type.
                if (IsSelected(ApplicationReactionType.SetDefaultSettings))
                {
                    NlogControlElements = panel.GetElementsOfType<IDefaultSettings>();
                    foreach (var elem in NlogControlElements)
                    {
                        nCBDefaultSettingsControl.Items.Add(elem);
                    }
                }

                // The translated "Center" entry always sits at index 0. The getter stores it as no
                // point, and SelectNavigationPoint skips it.
                nCBNavigationPoint.Items.Add(dictionary.Instance["Center"]);
                foreach (var element in elements)
                {
                    nCBNavigationPoint.Items.Add(element);
                }
            }
        }

        private void nCBNlogControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void nCBFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
