/*
 * Lines up an old and a new device configuration of one central and walks both lists row by row to
 * decide, per element, whether to keep, change, add or remove it. Init and InitNew fill OldList
 * and NewList, pad the shorter list with empty rows and create one PossibleActions row per index,
 * so all three collections stay index-aligned. Bw_DoWork advances the shared cursors until it
 * meets a mismatch and then waits; Confirm applies the user's choice through ChangeAction, which
 * can renumber old elements through MovePosition and insert placeholder rows, and then restarts
 * the worker. Save finally runs CreatePreparedList on a background thread to build PreparedList
 * and the updater log.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Calsavex.NIS.Client.Devices.PolonModel;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Client.PolonFactory.P6000;
using Calsavex.NIS.Client.Properties;
using Calsavex.NIS.Client.ViewModels;
using Calsavex.NIS.Common;
using Calsavex.NIS.Common.P6000.ConfigurationUpdater;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Translation;
using Torlaren.Integrations.Polon.P6000;
using Element = Calsavex.NIS.Common.SystemElem;
using Seldelor.Utilities.Bindable;
using Calsavex.PELSALIA.Client.Devices.PolonFactory.P6000;

namespace Calsavex.NIS.Client.Devices.PolonFactory.P6000
{
  internal class Polon6000DeviceConfigurationViewModel : ValidatableViewModelBase
  {
    /// <summary>
    /// Navigator from the constructor; InitAction passes it on to every action row it creates.
    /// </summary>
    private INavigator nav;
    /// <summary>
    /// ChangeAction sets this while it inserts rows and moves the cursors; the walker loop in
    /// Bw_DoWork skips its body while it is true, so the loop does not step through the lists in
    /// the middle of an edit.
    /// </summary>
    private bool isChangingAction = false;

    /// <summary>
    /// Raised at the end of CreatePreparedList; the catch block there sets it to null, so after a
    /// failure only ViewModelExceptionHandler is called.
    /// </summary>
    public EventHandler OnPreparedList { get; set; }
    public EventHandler<Exception> ViewModelExceptionHandler { get; set; }
    public Polon6000DeviceConfigurationWindow DeviceConfigurationWindow;

    /// <summary>
    /// Raised when the walker stops on a row, so the view can select the row at NewListIndex.
    /// </summary>
    public EventHandler SelectCurrentRow { get; set; }
    /// <summary>
    /// Stays false until Init has filled all three lists; the walker loop and Action_ErrorsChanged
    /// do nothing before that.
    /// </summary>
    private bool isInitialized = false;

    /// <summary>
    /// True only while the walker has stopped on a mismatched row and is waiting for a choice;
    /// ChangeAction does nothing when it is false and resets it after handling one choice.
    /// </summary>
    public bool CanChangeAction = false;

    /// <summary>
    /// Index of the row that waits for a user decision, or -1 when no row waits; Bw_DoWork resets
    /// it on each pass.
    /// </summary>
    public int ActualSelectedActionIndex { get; set; }
    /// <summary>
    /// Selects how lists are sorted in Init and InitNew: with an old configuration and no lines,
    /// the zone-style order from SortObjectsFromZoneConfiguration is used.
    /// </summary>
    public bool ContainsOldConfiguration { get; set; }
    /// <summary>
    /// Output of CreatePreparedList; each run replaces it with a new collection rather than
    /// clearing it.
    /// </summary>
    public ObservableCollection<DataGridPolonConfigurationViewModel> PreparedList { get; set; }
    public List<AppObject> OldAppObjects { get; set; }

    /// <summary>
    /// Thread that runs CreatePreparedList; CloseSaveThread aborts it if it is still alive.
    /// </summary>
    private Thread SaveThread;

    /// <summary>
    /// Row i of PossibleActions, NewList and OldList describe the same position; every insert into
    /// one list is matched by an append to the other and, if needed, a new action row, which keeps
    /// the three counts equal.
    /// </summary>
    private ObservableCollection<DataGridDeviceElementActionViewModel> actions = new ObservableCollection<DataGridDeviceElementActionViewModel>();
    private ObservableCollection<DataGridPolonConfigurationViewModel> newList = new ObservableCollection<DataGridPolonConfigurationViewModel>();
    private ObservableCollection<DataGridPolonConfigurationViewModel> oldList = new ObservableCollection<DataGridPolonConfigurationViewModel>();
    /// <summary>
    /// Each entry becomes an extra row at the end of PreparedList, after all compared rows.
    /// </summary>
    private List<Polon6000Group> Groups = new List<Polon6000Group>();
    /// <summary>
    /// Renumbering logs written by MovePosition, one per call, keyed by the id of the added
    /// element; CreatePreparedList prints the entries whose owner matches an added element.
    /// </summary>
    public List<MovingLog> MovingLogList = new List<MovingLog>();

    public ObservableCollection<DataGridDeviceElementActionViewModel> PossibleActions
    {
      get { return actions; }
      set { SetProperty(ref actions, value); }
    }

    public ObservableCollection<DataGridPolonConfigurationViewModel> NewList
    {
      get { return newList; }
      set { SetProperty(ref newList, value); }
    }

    public ObservableCollection<DataGridPolonConfigurationViewModel> OldList
    {
      get { return oldList; }
      set { SetProperty(ref oldList, value); }
    }

    public ICommand ButtonConfirmCommand
    {
      get { return buttonConfirmCommand; }
      set { buttonConfirmCommand = value; }
    }

    public ICommand ButtonSave
    {
      get { return buttonSave; }
      set { buttonSave = value; }
    }


    private ICommand buttonConfirmCommand;
    private ICommand buttonSave;

    /// <summary>
    /// Taken from the window in the constructor; because CancelAsync is called on it here, it has
    /// to allow cancellation.
    /// </summary>
    public BackgroundWorker bw { get; set; }

    /// <summary>
    /// Cursor into OldList; this class always moves it by the same amount as NewListIndex, so the
    /// two stay equal and address the same row of all three lists.
    /// </summary>
    private int OldListIndex = 0;
    public int NewListIndex { get; set; }

    public List<AppObject> NewAppObjects { get; set; }

    /// <summary>
    /// Root of the element tree; the tree sorts start from its Id and InitNew puts it first in the
    /// new list when it uses the tree order.
    /// </summary>
    public AppObject CurrentCentral { get; set; }


    private string _oldColumnName;

    public string OldColumnName
    {
      get { return _oldColumnName; }
      set { SetProperty(ref _oldColumnName, value); }
    }

    private string _newColumnName;

    public string NewColumnName
    {
      get { return _newColumnName; }
      set { SetProperty(ref _newColumnName, value); }
    }

    private string _actionColumnName;

    public string ActionColumnName
    {
      get { return _actionColumnName; }
      set { SetProperty(ref _actionColumnName, value); }
    }

    private bool _buttonActionPositionEnabled;

    /// <summary>
    /// Set by Action_ErrorsChanged to true while any action row has validation errors.
    /// </summary>
    public bool ButtonActionPositionEnabled
    {
      get { return _buttonActionPositionEnabled; }
      set { SetProperty(ref _buttonActionPositionEnabled, value); }
    }

    /// <summary>
    /// Computed on every read by scanning OldAppObjects; when true, module, element, input and
    /// output comparisons also require equal DeviceType (and serial number for linear elements),
    /// and the tree sort is used for both lists.
    /// </summary>
    public bool HasLineInOldConfiguration
    {
      get { return OldAppObjects.Any(x => x is Polon6000Line); }
    }
    /// <summary>
    /// Copies the object lists and worker from the window and wires the two commands; the lists
    /// remain empty until Init is called.
    /// </summary>
    public Polon6000DeviceConfigurationViewModel(INavigator navigator, Polon6000DeviceConfigurationWindow deviceWindow)
      : base(navigator)
    {
      nav = navigator;
      NewColumnName = dictionary.Instance["New configuration"];
      OldColumnName = dictionary.Instance["Old configuration"];
      ActionColumnName = dictionary.Instance["Possible actions"];
      // The same worker instance is shared with the window, which also supplies both object lists
      // below.
      bw = deviceWindow.bw;

      NewAppObjects = deviceWindow.NewAppObjects;
      OldAppObjects = deviceWindow.OldAppObjects;
      OldList = new ObservableCollection<DataGridPolonConfigurationViewModel>();
      NewList = new ObservableCollection<DataGridPolonConfigurationViewModel>();
      DeviceConfigurationWindow = deviceWindow;

      ButtonConfirmCommand = new RelayCommand(Confirm, CanConfirm);
      buttonSave = new RelayCommand(Save, CanSave);

      // Passed to CopyPropertiesFromAnother in CreatePreparedList when the new element's
      // properties are copied onto the kept old element.
      CanChangeNames = true;
    }

    /// <summary>
    /// Save stays disabled while any action row reports validation errors, as HasActionErrors
    /// returns.
    /// </summary>
    private bool CanSave(object obj)
    {
      if (!HasActionErrors())
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Runs on SaveThread after the walk is done and turns each aligned row pair into one result
    /// row, based on the action chosen for that index. Kept or changed rows reuse the old element
    /// object filled with new values, added rows take the new element, removed rows take the old
    /// one. Groups are appended, then logical parents are assigned. Any exception cancels the
    /// OnPreparedList callback and is reported instead.
    /// </summary>
    private void CreatePreparedList()
    {
      try
      {

        AddLogInfo(" > > A c t u a l i z e Polon6000Central");
        PreparedList = new ObservableCollection<DataGridPolonConfigurationViewModel>();
        for (int i = 0; i < PossibleActions.Count; i++)
        {
          // Rows where both sides are empty, such as leftover padding, produce no result row.
          if (IsDeviceListContainsElement(i, NewList) || IsDeviceListContainsElement(i, OldList))
          {
            DataGridPolonConfigurationViewModel polonElement = new DataGridPolonConfigurationViewModel();
            // Keep and change both retain the old element's identity so its Id survives in the
            // saved configuration.
            if (PossibleActions[i].SelectedAction.Item1 == Polon6000DeviceAction.DoNothing ||
                PossibleActions[i].SelectedAction.Item1 == Polon6000DeviceAction.Change
                )
            {
              // The flag set by the Move methods is carried over so the log can tell that the
              // match came from renumbering.
              polonElement.ElementModified = OldList[i].ElementModified;
              // Looks the old row's Id up in OldAppObjects; when found, that object is recorded as
              // the second element used by the log text below.
              var oldElemById = OldAppObjects.Where(x => x.Id == OldList[i].DeviceElement.Id).FirstOrDefault();

              if (oldElemById != null)
              {
                polonElement.SecondDeviceElement = oldElemById;
              }

              // Children in the new list still point at the new element's Id; since the old
              // element is the one kept, they are re-pointed to the old Id. For example, with new
              // Id 500 and old Id 12, every new-list row whose ParentId is 500 gets ParentId 12.
              ChangeParentId(NewList, NewList[i].DeviceElement.Id, OldList[i].DeviceElement.Id);

              // When both sides are typed elements with different DeviceType, the new element
              // replaces the old one instead of being merged into it.
              if (NewList[i].DeviceElement is IPolon6000Element && OldList[i].DeviceElement is IPolon6000Element)
              {
                if (((IPolon6000Element)NewList[i].DeviceElement).DeviceType == ((IPolon6000Element)OldList[i].DeviceElement).DeviceType)
                {
                  OldList[i].DeviceElement.CopyPropertiesFromAnother(NewList[i].DeviceElement, CanChangeNames);
                  polonElement.DeviceElement = OldList[i].DeviceElement;
                }
                else
                {
                  polonElement.DeviceElement = NewList[i].DeviceElement;
                }
              }
              else
              {
                // Rows that are not typed elements are always merged into the old element.
                OldList[i].DeviceElement.CopyPropertiesFromAnother(NewList[i].DeviceElement, CanChangeNames);
                polonElement.DeviceElement = OldList[i].DeviceElement;
              }

              // Passed by ref, so the helper may replace the row object as well as change its
              // registers.
              Polon6000DeviceConfigurationHelper.RecalculateModbusRegisters(ref polonElement);

              // Change writes a detailed updater log built from both elements; DoNothing writes
              // only one line of text.
              if (PossibleActions[i].SelectedAction.Item1 == Polon6000DeviceAction.Change)
              {
                AddLogInfo("> > Changing element: " + polonElement.SecondDeviceElement.Name + " with new element: " + polonElement.DeviceElementName);
                Polon6000UpdaterLog ulog = new Polon6000UpdaterLog(polonElement.DeviceElement, polonElement.SecondDeviceElement, PossibleActions[i].SelectedAction.Item1, this);
                ulog.AddLogForAddOrChangeAction();
                AddLogInfo(ulog);
              }
              else if (PossibleActions[i].SelectedAction.Item1 == Polon6000DeviceAction.DoNothing)
              {
                string text = "> > Element: " + polonElement.SecondDeviceElement.Name + " is identical with element: " + polonElement.DeviceElementName;
                // ElementModified means the old element only matched after MovePosition renumbered
                // it.
                if (polonElement.ElementModified)
                {
                  text = "> > Element: " + polonElement.SecondDeviceElement.Name + " is identical by moving procedure with element: " + polonElement.DeviceElementName;

                }
                AddLogInfo(text);
              }
            }
            else
            {
              // An added element takes the new object; its Modbus registers are recalculated and
              // its log entry is followed by the renumbering lines that MovePosition recorded for
              // it.
              if (PossibleActions[i].SelectedAction.Item1 == Polon6000DeviceAction.Add)
              {
                polonElement.DeviceElement = NewList[i].DeviceElement;
                polonElement.SecondDeviceElement = OldList[i].DeviceElement;
                Polon6000DeviceConfigurationHelper.RecalculateModbusRegisters(ref polonElement);

                Polon6000UpdaterLog ulog = new Polon6000UpdaterLog(polonElement.DeviceElement, PossibleActions[i].SelectedAction.Item1, this);
                ulog.AddLogForAddOrChangeAction();
                AddLogInfo(ulog);

                // Matches logs by the added element's Id, which MovePosition stored as
                // OwnerElementId when the Add was confirmed.
                foreach (MovingLog item in MovingLogList.Where(x => x.OwnerElementId == polonElement.DeviceElement.Id).ToList())
                {
                  AddRangeLogInfo(item.Values);
                }
              }
              else if (PossibleActions[i].SelectedAction.Item1 == Polon6000DeviceAction.Remove)
              {
                // For removal the roles swap: the old element becomes DeviceElement so the result
                // row names what disappears.
                polonElement.SecondDeviceElement = NewList[i].DeviceElement;
                polonElement.DeviceElement = OldList[i].DeviceElement;
                AddLogInfo("> > Remove element: " + polonElement.DeviceElement.Name);
              }

            }

            // Rows with any other action fall through both branches and keep only this action.
            polonElement.ActionForElement = PossibleActions[i].SelectedAction.Item1;
            PreparedList.Add(polonElement);
          }
        }
        foreach (var group in Groups)
        {
          PreparedList.Add(new DataGridPolonConfigurationViewModel(group));
        }
        // Removed rows are skipped, so they get no logical parent.
        foreach (var obj in PreparedList)
        {
          if (obj.ActionForElement != Polon6000DeviceAction.Remove)
          {
            if (obj.DeviceElement != null)
            {
              IPolon6000LogicalChild log = (obj.DeviceElement as IPolon6000LogicalChild);
              if (log != null)
              {
                // A row whose element implements IPolon6000LogicalChild gets its logical parent
                // from SetLogicalParent, which looks at zones in the full PreparedList, group rows
                // included.
                log.LogicalParentID = SetLogicalParent(PreparedList, obj.DeviceElement as Element);
              }
            }
          }
        }
        AddLogInfo(" > > E n d O f A c t u a l i z e Polon6000Central");
        AddLogInfo("----------------------------");
        AddLogInfo(" ");
      }
      catch (Exception ex)
      {
        // Clearing the callback here stops the success event below from firing after a failure.
        OnPreparedList = null;
        ViewModelExceptionHandler?.Invoke(this, ex);
      }

      if (OnPreparedList != null)
      {
        OnPreparedList.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// Changes only direct children: every row whose element is a SystemElem with ParentId equal to
    /// fromParentId gets toParentId; other rows are skipped, and an empty list leaves nothing to
    /// change.
    /// </summary>
    public static void ChangeParentId(ObservableCollection<DataGridPolonConfigurationViewModel> appObjects, long fromParentId, long toParentId)
    {
      foreach (var obj in appObjects)
      {
        if (obj.DeviceElement is Element)
        {
          Element item = obj.DeviceElement as Element;
          if (item.ParentId == fromParentId)
          {
            item.ParentId = toParentId;
          }
        }
      }
    }

    /// <summary>
    /// Prefers the zone as logical parent: for an element in a zone with ZoneNb 4 and a zone row
    /// whose Nb is 4 and Id is 77, the result is 77. Without a matching zone, or for elements
    /// outside zones, the element's own ParentId is returned.
    /// </summary>
    private long SetLogicalParent(ObservableCollection<DataGridPolonConfigurationViewModel> list, Element linearElement)
    {
      var zones = list.Select(x => x.DeviceElement).OfType<Polon6000Zone>().ToList();
      long resultLogicalParent = linearElement.ParentId;
      if (linearElement is IInPolon6000Zone zoneChild)
      {
        var zone = zones.Where(x => x.Nb == zoneChild.ZoneNb).FirstOrDefault();
        if (zone != null)
        {
          resultLogicalParent = zone.Id;
        }
      }
      return resultLogicalParent;
    }

    /// <summary>
    /// Raises one zone's number by one and moves every element of that zone along with it, marking
    /// all touched rows as modified and writing each step to log.
    /// </summary>
    public void MoveZonePosition(DataGridPolonConfigurationViewModel item, MovingLog log)
    {
      int oldNumber = ((Polon6000Zone)item.DeviceElement).Nb;
      // Rows are located by IndexOf, so a zone object that appears in more than one row is only
      // handled at its first row.
      int index = OldList.IndexOf(item);
      Polon6000Zone newZone = (Polon6000Zone)OldList[index].DeviceElement;
      // SecondDeviceElement is only filled when it is empty, so an earlier value stays.
      if (OldList[index].SecondDeviceElement == null)
      {
        OldList[index].SecondDeviceElement = newZone;
      }
      newZone.Nb = oldNumber + 1;
      log.Values.Add("> > > Changing Zone number:  from: " + oldNumber + " to: " + newZone.Nb);

      OldList[index].DeviceElement = newZone;
      OldList[index].ElementModified = true;
      // Elements are found by their ZoneNb equal to the zone's number before the change.
      foreach (var mel in OldList.Where(x => (x.DeviceElement is IInPolon6000Zone) && ((IInPolon6000Zone)x.DeviceElement).ZoneNb == oldNumber))
      {
        var zoneElement = (IInPolon6000Zone)mel.DeviceElement;
        if (OldList[index].SecondDeviceElement == null)
        {
          OldList[OldList.IndexOf(mel)].SecondDeviceElement = mel.DeviceElement;
        }
        OldList[OldList.IndexOf(mel)].ElementModified = true;
        ((IInPolon6000Zone)mel.DeviceElement).ZoneNb = newZone.Nb;
        log.Values.Add("> > > Changing Zone number in element: " + mel.DeviceElementName + " from: " + zoneElement.ZoneNb + " to: " + newZone.Nb);
      }
    }

    /// <summary>
    /// Raises one node number by one and raises NodeNb by one on each central module whose ParentId
    /// is that node; other children are left as they are.
    /// </summary>
    public void MoveNodePosition(DataGridPolonConfigurationViewModel item, MovingLog log)
    {
      int oldNumber = ((Polon6000Node)item.DeviceElement).NodeNumber;
      int index = OldList.IndexOf(item);
      Polon6000Node newNode = (Polon6000Node)OldList[index].DeviceElement;
      if (OldList[index].SecondDeviceElement == null)
      {
        OldList[index].SecondDeviceElement = newNode;
      }
      newNode.NodeNumber = oldNumber + 1;
      OldList[index].DeviceElement = newNode;
      OldList[index].ElementModified = true;
      log.Values.Add("> > > Changing Node number:  from: " + oldNumber + " to: " + newNode.NodeNumber);

      // Children are selected by ParentId, so only direct children of the moved node are visited.
      foreach (var mel in OldList.Where(x => (x.DeviceElement is SystemElem) && ((SystemElem)x.DeviceElement).ParentId == item.DeviceElement.Id))
      {
        if (mel.DeviceElement is Polon6000CentralModule)
        {
          var modElement = (Polon6000CentralModule)OldList[OldList.IndexOf(mel)].DeviceElement;
          if (OldList[OldList.IndexOf(mel)].SecondDeviceElement == null)
          {
            OldList[OldList.IndexOf(mel)].SecondDeviceElement = modElement;
          }
          modElement.NodeNb = ((Polon6000CentralModule)mel.DeviceElement).NodeNb + 1;
          OldList[OldList.IndexOf(mel)].DeviceElement = modElement;
          OldList[OldList.IndexOf(mel)].ElementModified = true;
          log.Values.Add("> > > Changing Node number in module: " + modElement.Name + "  from: " + oldNumber + " to: " + newNode.NodeNumber);
        }
      }
    }

    /// <summary>
    /// Raises one module number by one and carries the change to its direct children: outputs and
    /// input controls get LoopNb raised by one, lines get ModuleNumber raised by one.
    /// </summary>
    public void MoveModulePosition(DataGridPolonConfigurationViewModel item, MovingLog log)
    {
      int oldNumber = ((Polon6000CentralModule)item.DeviceElement).Nb;
      int index = OldList.IndexOf(item);
      Polon6000CentralModule newModule = (Polon6000CentralModule)OldList[index].DeviceElement;
      if (OldList[index].SecondDeviceElement == null)
      {
        OldList[index].SecondDeviceElement = newModule;
      }
      newModule.Nb = oldNumber + 1;
      OldList[index].DeviceElement = newModule;
      OldList[index].ElementModified = true;
      log.Values.Add("> > > Changing Module number:  from: " + oldNumber + " to: " + newModule.Nb);

      // Children of any other type under the module are passed over unchanged.
      foreach (var mel in OldList.Where(x => (x.DeviceElement is SystemElem) && ((SystemElem)x.DeviceElement).ParentId == item.DeviceElement.Id))
      {
        if (mel.DeviceElement is Polon6000CentralModuleOutput)
        {
          var modElement = (Polon6000CentralModuleOutput)OldList[OldList.IndexOf(mel)].DeviceElement;
          if (OldList[OldList.IndexOf(mel)].SecondDeviceElement == null)
          {
            OldList[OldList.IndexOf(mel)].SecondDeviceElement = modElement;
          }
          modElement.LoopNb = ((Polon6000CentralModuleOutput)mel.DeviceElement).LoopNb + 1;
          OldList[OldList.IndexOf(mel)].DeviceElement = modElement;
          OldList[OldList.IndexOf(mel)].ElementModified = true;
          log.Values.Add("> > > Changing Module number in output: " + modElement.Name + "  from: " + oldNumber + " to: " + newModule.Nb);
        }
        else if (mel.DeviceElement is Polon6000InputControl)
        {
          var modElement = (Polon6000InputControl)OldList[OldList.IndexOf(mel)].DeviceElement;
          if (OldList[OldList.IndexOf(mel)].SecondDeviceElement == null)
          {
            OldList[OldList.IndexOf(mel)].SecondDeviceElement = modElement;
          }
          modElement.LoopNb = ((Polon6000InputControl)mel.DeviceElement).LoopNb + 1;
          OldList[OldList.IndexOf(mel)].DeviceElement = modElement;
          OldList[OldList.IndexOf(mel)].ElementModified = true;
          log.Values.Add("> > > Changing Module number in input: " + modElement.Name + "  from: " + oldNumber + " to: " + newModule.Nb);
        }
        else if (mel.DeviceElement is Polon6000Line)
        {
          var modElement = (Polon6000Line)OldList[OldList.IndexOf(mel)].DeviceElement;
          if (OldList[OldList.IndexOf(mel)].SecondDeviceElement == null)
          {
            OldList[OldList.IndexOf(mel)].SecondDeviceElement = modElement;
          }
          modElement.ModuleNumber = ((Polon6000Line)mel.DeviceElement).ModuleNumber + 1;
          OldList[OldList.IndexOf(mel)].DeviceElement = modElement;
          OldList[OldList.IndexOf(mel)].ElementModified = true;
          log.Values.Add("> > > Changing Module number in line: " + modElement.Name + "  from: " + oldNumber + " to: " + newModule.Nb);
        }

      }
    }

    /// <summary>
    /// Raises a linear element's number by one and gives its direct inputs and outputs the same new
    /// number, so they keep sharing the element's Nb.
    /// </summary>
    public void MoveLinearElementPosition(DataGridPolonConfigurationViewModel item, MovingLog log)
    {
      int oldNumber = ((Polon6000BaseLinearElement)item.DeviceElement).Nb;
      int index = OldList.IndexOf(item);
      var element = (Polon6000BaseLinearElement)OldList[index].DeviceElement;
      if (OldList[OldList.IndexOf(item)].SecondDeviceElement == null)
      {
        OldList[OldList.IndexOf(item)].SecondDeviceElement = element;
      }
      element.Nb = oldNumber + 1;

      OldList[index].DeviceElement = element;
      OldList[OldList.IndexOf(item)].ElementModified = true;
      log.Values.Add("> > > Changing element number : " + element.Name + "  from: " + oldNumber + " to: " + element.Nb);

      // Only Polon6000Input and Polon6000Output rows whose ParentId is the moved element are
      // visited.
      foreach (var mel in OldList.Where(x => (((x.DeviceElement is Polon6000Input) && ((Polon6000Input)x.DeviceElement).ParentId == element.Id) || ((x.DeviceElement is Polon6000Output) && ((Polon6000Output)x.DeviceElement).ParentId == element.Id))))
      {
        if (mel.DeviceElement is Polon6000Input)
        {
          var modElement = (Polon6000Input)mel.DeviceElement;
          if (OldList[OldList.IndexOf(mel)].SecondDeviceElement == null)
          {
            OldList[OldList.IndexOf(mel)].SecondDeviceElement = modElement;
          }
          modElement.Nb = element.Nb;
          OldList[OldList.IndexOf(mel)].DeviceElement = modElement;
          OldList[OldList.IndexOf(mel)].ElementModified = true;
          log.Values.Add("> > > Changing element number : " + element.Name + " input: " + modElement.Name + " from: " + oldNumber + " to: " + element.Nb);
        }
        else if (mel.DeviceElement is Polon6000Output)
        {
          var modElement = (Polon6000Output)mel.DeviceElement;
          if (OldList[OldList.IndexOf(mel)].SecondDeviceElement == null)
          {
            OldList[OldList.IndexOf(mel)].SecondDeviceElement = modElement;
          }
          modElement.Nb = element.Nb;
          OldList[OldList.IndexOf(mel)].DeviceElement = modElement;
          OldList[OldList.IndexOf(mel)].ElementModified = true;
          log.Values.Add("> > > Changing element number : " + element.Name + " output: " + modElement.Name + " from: " + oldNumber + " to: " + element.Nb);
        }
      }
    }

    /// <summary>
    /// Raises a line's number by one, then moves every linear element on the old loop number, and
    /// the inputs and outputs under each, onto the new number.
    /// </summary>
    public void MoveLinePosition(DataGridPolonConfigurationViewModel item, MovingLog log)
    {
      int oldNumber = ((Polon6000Line)item.DeviceElement).Nb;
      int index = OldList.IndexOf(item);
      var line = (Polon6000Line)OldList[index].DeviceElement;
      if (OldList[index].SecondDeviceElement == null)
      {
        OldList[index].SecondDeviceElement = line;
      }
      line.Nb = oldNumber + 1;
      OldList[index].DeviceElement = line;
      OldList[index].ElementModified = true;
      log.Values.Add("> > > Changing Line number: " + line.Name + "  from: " + oldNumber + " to: " + line.Nb);

      foreach (var mel in OldList.Where(x => ((x.DeviceElement is Polon6000BaseLinearElement) && ((Polon6000BaseLinearElement)x.DeviceElement).LoopNb == oldNumber)))
      {
        // Rows that already have an action are left on their loop; only undecided rows follow the
        // line.
        if (mel.ActionForElement == Polon6000DeviceAction.None && mel.DeviceElement is Polon6000BaseLinearElement)
        {
          var baseLinear = (Polon6000BaseLinearElement)OldList[OldList.IndexOf(mel)].DeviceElement;
          if (OldList[OldList.IndexOf(mel)].SecondDeviceElement == null)
          {
            OldList[OldList.IndexOf(mel)].SecondDeviceElement = baseLinear;
          }

          baseLinear.LoopNb = line.Nb;
          OldList[OldList.IndexOf(mel)].DeviceElement = baseLinear;
          OldList[OldList.IndexOf(mel)].ElementModified = true;
          log.Values.Add("> > > Changing Line number in element: " + baseLinear.Name + "  from: " + oldNumber + " to: " + line.Nb);
          // For each moved linear element, its direct input and output children get the new loop
          // number too.
          foreach (var el in OldList.Where(x => ((x.DeviceElement is SystemElem) && ((SystemElem)x.DeviceElement).ParentId == baseLinear.Id)))
          {
            if (el.DeviceElement is Polon6000Input)
            {
              var modElement = (Polon6000Input)el.DeviceElement;
              if (OldList[OldList.IndexOf(el)].SecondDeviceElement == null)
              {
                OldList[OldList.IndexOf(el)].SecondDeviceElement = modElement;
              }
              modElement.LoopNb = line.Nb;
              OldList[OldList.IndexOf(el)].DeviceElement = modElement;
              OldList[OldList.IndexOf(el)].ElementModified = true;
              log.Values.Add("> > > Changing Line number in element: " + baseLinear.Name + " input: " + modElement.Name + " from: " + oldNumber + " to: " + line.Nb);
            }
            else if (el.DeviceElement is Polon6000Output)
            {
              var modElement = (Polon6000Output)el.DeviceElement;
              if (OldList[OldList.IndexOf(el)].SecondDeviceElement == null)
              {
                OldList[OldList.IndexOf(el)].SecondDeviceElement = modElement;
              }
              modElement.LoopNb = line.Nb;
              OldList[OldList.IndexOf(el)].DeviceElement = modElement;
              OldList[OldList.IndexOf(el)].ElementModified = true;
              log.Values.Add("> > > Changing Line number in element: " + baseLinear.Name + " output: " + modElement.Name + " from: " + oldNumber + " to: " + line.Nb);
            }
          }
        }
      }
    }

    /// <summary>
    /// Splits numbers, in the given order, into runs where each value is one more than the largest
    /// value of the current run. For example, 1, 2, 3, 5, 6 yields [1, 2, 3] and [5, 6]. The last
    /// run is always yielded, so an empty input yields one empty list.
    /// </summary>
    public IEnumerable<List<int>> CreateRanges(List<int> numbers)
    {
      var list = new List<int>();
      foreach (var n in numbers)
      {
        if (list.Count == 0)
        {
          list.Add(n);
        }
        else if (list.Max() + 1 == n)
        {
          list.Add(n);
        }
        else
        {
          yield return list;
          list = new List<int> { n };
        }
      }
      yield return list;
    }

    /// <summary>
    /// Returns the number and every value after it within the run that contains it. With runs [1,
    /// 2, 3] and [5, 6], the number 2 gives [2, 3], 5 gives [5, 6], and 4 gives an empty list. Only
    /// the first run that contains the number is used.
    /// </summary>
    private static List<int> FindInRange(List<List<int>> Ranges, int num)
    {
      var ranges = new List<int>();
      if (Ranges.Any())
      {
        foreach (var item in Ranges)
        {
          if (item.Contains(num))
          {
            var startIndex = item.IndexOf(num);
            if (startIndex == -1) break; // Not Found   
            for (var i = startIndex; i < item.Count; i++)
            {
              ranges.Add(item[i]);
            }
            break;
          }
        }
      }

      return ranges;
    }

    /// <summary>
    /// Chooses which old rows must move up to make room for the new element: the new number is
    /// looked up in the runs of consecutive numbers among the candidates, and the rows carrying
    /// that number or a later one in the same run are returned. Candidates must all have the same
    /// element type as the new element, since each branch casts every one of them.
    /// </summary>
    public ObservableCollection<DataGridPolonConfigurationViewModel> GetObjectsToMove(DataGridPolonConfigurationViewModel newElement, List<DataGridPolonConfigurationViewModel> objects)
    {
      ObservableCollection<DataGridPolonConfigurationViewModel> list = new ObservableCollection<DataGridPolonConfigurationViewModel>();
      if (newElement.DeviceElement is Polon6000Zone)
      {
        int num = ((Polon6000Zone)newElement.DeviceElement).Nb;

        // The order of the candidate list decides the runs, so callers pass OldList rows in their
        // displayed order.
        var numbers = objects.Select(x => ((Polon6000Zone)x.DeviceElement).Nb).ToList();
        var Ranges = CreateRanges(numbers).ToList();
        var NumbersToMove = FindInRange(Ranges, num);
        if (NumbersToMove.Any())
        {
          // Every row with a selected number is taken, so two rows sharing a number both move.
          list = new ObservableCollection<DataGridPolonConfigurationViewModel>(objects.Where(x => NumbersToMove.Contains(((Polon6000Zone)x.DeviceElement).Nb)));
        }
      }
      else if (newElement.DeviceElement is Polon6000Node)
      {
        var num = ((Polon6000Node)newElement.DeviceElement).NodeNumber;
        var numbers = objects.Select(x => ((Polon6000Node)x.DeviceElement).NodeNumber).ToList();
        var Ranges = CreateRanges(numbers).ToList();
        var NumbersToMove = FindInRange(Ranges, num);
        if (NumbersToMove.Any())
        {
          list = new ObservableCollection<DataGridPolonConfigurationViewModel>(objects.Where(x => NumbersToMove.Contains(((Polon6000Node)x.DeviceElement).NodeNumber)));
        }
      }
      else if (newElement.DeviceElement is Polon6000CentralModule)
      {
        int num = ((Polon6000CentralModule)newElement.DeviceElement).Nb;

        var numbers = objects.Select(x => ((Polon6000CentralModule)x.DeviceElement).Nb).ToList();
        var Ranges = CreateRanges(numbers).ToList();
        var NumbersToMove = FindInRange(Ranges, num);
        if (NumbersToMove.Any())
        {
          list = new ObservableCollection<DataGridPolonConfigurationViewModel>(objects.Where(x => NumbersToMove.Contains(((Polon6000CentralModule)x.DeviceElement).Nb)));
        }
      }
      else if (newElement.DeviceElement is Polon6000Line)
      {
        int num = ((Polon6000Line)newElement.DeviceElement).LineNumber;

        var numbers = objects.Select(x => ((Polon6000Line)x.DeviceElement).LineNumber).ToList();
        var Ranges = CreateRanges(numbers).ToList();
        var NumbersToMove = FindInRange(Ranges, num);
        if (NumbersToMove.Any())
        {
          list = new ObservableCollection<DataGridPolonConfigurationViewModel>(objects.Where(x => NumbersToMove.Contains(((Polon6000Line)x.DeviceElement).LineNumber)));
        }
      }
      else if (newElement.DeviceElement is Polon6000BaseLinearElement)
      {
        int num = ((Polon6000BaseLinearElement)newElement.DeviceElement).Nb;

        var numbers = objects.Select(x => ((Polon6000BaseLinearElement)x.DeviceElement).Nb).ToList();
        var Ranges = CreateRanges(numbers).ToList();
        var NumbersToMove = FindInRange(Ranges, num);
        if (NumbersToMove.Any())
        {
          list = new ObservableCollection<DataGridPolonConfigurationViewModel>(objects.Where(x => NumbersToMove.Contains(((Polon6000BaseLinearElement)x.DeviceElement).Nb)));
        }
      }
      return list;
    }

    /// <summary>
    /// Called by ChangeAction before an Add placeholder goes into OldList. It shifts old elements
    /// of the same kind up by one from the added number onwards, so the following old rows can
    /// still compare equal to the following new rows. For example, with old zones 1 and 2 and a new
    /// zone 2, old zone 2 becomes 3. A MovingLog is added for every call, even when nothing moves.
    /// </summary>
    public void MovePosition(DataGridPolonConfigurationViewModel newElement)
    {
      try
      {
        MovingLog log = new MovingLog();

        if (newElement.DeviceElement is Polon6000Zone)
        {
          Stopwatch sw = new Stopwatch();
          sw.Start();
          log.Key = "> > > Zones: ";
          log.OwnerElementId = newElement.DeviceElement.Id;
          // All zones are candidates; only rows still without an action are moved.
          foreach (var item in GetObjectsToMove(newElement, OldList.Where(x => x.DeviceElement is Polon6000Zone).ToList()))
          {
            if (item.ActionForElement == Polon6000DeviceAction.None)
            {
              MoveZonePosition(item, log);
            }
          }
          Console.WriteLine("Czas przesuniecia strefy: " + sw.ElapsedMilliseconds);
          sw.Stop();
        }
        else if (newElement.DeviceElement is Polon6000Node)
        {
          Stopwatch sw = new Stopwatch();
          sw.Start();
          log.Key = "> > > Nodes: ";
          log.OwnerElementId = newElement.DeviceElement.Id;
          // Nodes are only compared with nodes of the same DeviceType, so numbering is counted per
          // type.
          foreach (var item in GetObjectsToMove(newElement, OldList.Where(x => x.DeviceElement is Polon6000Node && ((Polon6000Node)x.DeviceElement).DeviceType == ((Polon6000Node)newElement.DeviceElement).DeviceType).ToList()))
          {
            if (item.ActionForElement == Polon6000DeviceAction.None)
            {
              MoveNodePosition(item, log);
            }
          }
          AddLogInfo("----------------- ");
          Console.WriteLine("Czas przesuniecia węzła: " + sw.ElapsedMilliseconds);
          sw.Stop();
        }
        else if (newElement.DeviceElement is Polon6000CentralModule)
        {

          Stopwatch sw = new Stopwatch();
          sw.Start();
          log.Key = "> > > Modules: ";
          log.OwnerElementId = newElement.DeviceElement.Id;
          // Modules are grouped by both DeviceType and the node they sit on before their numbers
          // are compared.
          foreach (var item in GetObjectsToMove(newElement, OldList.Where(x => x.DeviceElement is Polon6000CentralModule && ((Polon6000CentralModule)x.DeviceElement).DeviceType == ((Polon6000CentralModule)newElement.DeviceElement).DeviceType && ((Polon6000CentralModule)x.DeviceElement).NodeNb == ((Polon6000CentralModule)newElement.DeviceElement).NodeNb).ToList()))
          {
            if (item.ActionForElement == Polon6000DeviceAction.None)
            {
              MoveModulePosition(item, log);
            }
          }
          Console.WriteLine("Czas przesuniecia modułu: " + sw.ElapsedMilliseconds);
          sw.Stop();
        }
        else if (newElement.DeviceElement is Polon6000Line)
        {
          Stopwatch sw = new Stopwatch();
          sw.Start();
          log.Key = "> > > Lines: ";
          log.OwnerElementId = newElement.DeviceElement.Id;
          // Lines are grouped by LineType.
          foreach (var item in GetObjectsToMove(newElement, OldList.Where(x => x.DeviceElement is Polon6000Line && ((Polon6000Line)x.DeviceElement).LineType == ((Polon6000Line)newElement.DeviceElement).LineType).ToList()))
          {
            if (item.ActionForElement == Polon6000DeviceAction.None)
            {
              MoveLinePosition(item, log);
            }
          }
          Console.WriteLine("Czas przesuniecia linii: " + sw.ElapsedMilliseconds);
          sw.Stop();
        }
        else if (newElement.DeviceElement is Polon6000BaseLinearElement)
        {
          Stopwatch sw = new Stopwatch();
          sw.Start();
          log.Key = "> > > Elements: ";
          log.OwnerElementId = newElement.DeviceElement.Id;
          // Finds undecided linear elements on the same loop as the new element, excluding lines,
          // to learn which parent holds that loop.
          List<DataGridPolonConfigurationViewModel> InProgresElements = OldList.Where(x => x.DeviceElement is Polon6000BaseLinearElement
          && ((Polon6000BaseLinearElement)x.DeviceElement).LoopNb == ((Polon6000BaseLinearElement)newElement.DeviceElement).LoopNb
          && x.ActionForElement == Polon6000DeviceAction.None
          && (((x.DeviceElement is Polon6000Line)) == false)).ToList();
          if (InProgresElements.Any())
          {
            // The parent of the first such element is used; all its direct children become the
            // candidates for renumbering.
            var parent = OldList.Where(x => x.DeviceElement is SystemElem && ((SystemElem)x.DeviceElement).Id == ((SystemElem)InProgresElements[0].DeviceElement).ParentId).FirstOrDefault();
            if (parent != null)
            {
              foreach (var item in GetObjectsToMove(newElement, OldList.Where(x => x.DeviceElement is SystemElem && ((SystemElem)x.DeviceElement).ParentId == parent.DeviceElement.Id).ToList()))
              {
                if (item.ActionForElement == Polon6000DeviceAction.None)
                {
                  MoveLinearElementPosition(item, log);
                }
              }
            }
          }
          Console.WriteLine("Czas przesuniecia elementu: " + sw.ElapsedMilliseconds);
          sw.Stop();
        }
        else if (newElement.DeviceElement is Polon6000Input)
        {
          // Inputs and outputs are not renumbered; only an empty log with their key is recorded.
          log.Key = "> > > Inputs: ";
          log.OwnerElementId = newElement.DeviceElement.Id;
        }
        else if (newElement.DeviceElement is Polon6000Output)
        {
          log.Key = "> > > Outputs: ";
          log.OwnerElementId = newElement.DeviceElement.Id;
        }
        MovingLogList.Add(log);
      }
      catch (Exception ex)
      {
        ViewModelExceptionHandler?.Invoke(this, ex);
      }
    }

    /// <summary>
    /// Builds the result on a background thread so the window stays responsive; the log calls in
    /// CreatePreparedList go through the dispatcher for that reason. The window's NoValidationError
    /// flag is cleared when the thread starts.
    /// </summary>
    private void Save(object obj)
    {
      SaveThread = new Thread(CreatePreparedList);
      SaveThread.IsBackground = true;
      SaveThread.Start();
      if (DeviceConfigurationWindow != null)
        DeviceConfigurationWindow.NoValidationError = false;
    }

    /// <summary>
    /// Confirm is allowed only when the current row has an action other than None; if the lookup
    /// throws, for example when NewListIndex is past the last row, the command is disabled and the
    /// exception is reported.
    /// </summary>
    private bool CanConfirm(object obj)
    {
      bool ret = false;
      try
      {
        if (PossibleActions[NewListIndex].SelectedAction != null)
        {
          if (PossibleActions[NewListIndex].SelectedAction.Item1 != Polon6000DeviceAction.None) ret = true;
        }
      }
      catch (Exception ex)
      {
        ret = false;
        ViewModelExceptionHandler?.Invoke(this, ex);
      }
      return ret;
    }

    /// <summary>
    /// Applies the chosen action to the current row and, if the worker is idle, starts the walk
    /// again from the new cursor position.
    /// </summary>
    private void Confirm(object obj)
    {
      try
      {
        if (PossibleActions[NewListIndex].SelectedAction != null)
        {
          ChangeAction(PossibleActions[NewListIndex].SelectedAction.Item1);
          if (!bw.IsBusy)
          {
            bw.RunWorkerAsync();
          }
        }
      }
      catch (Exception ex)
      {
        ViewModelExceptionHandler?.Invoke(this, ex);
      }
    }

    /// <summary>
    /// A cancelled run means the walker stopped on a row or reached the end, so the view is asked
    /// to select the current row.
    /// </summary>
    public void Bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      if (e.Cancelled)
      {
        if (SelectCurrentRow != null)
        {
          SelectCurrentRow.Invoke(this, new EventArgs());
        }
      }
      else if (e.Error != null)
      {
        ViewModelExceptionHandler?.Invoke(this, e.Error);
      }
    }

    /// <summary>
    /// Progress reports are not used.
    /// </summary>
    public void Bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {

    }

    /// <summary>
    /// Stops a running save and asks the worker to cancel; when no save was ever started, the
    /// worker is left running.
    /// </summary>
    public void CloseSaveThread()
    {
      if (SaveThread != null)
      {
        if (SaveThread.IsAlive)
        {
          SaveThread.Abort();
          SaveThread = null;
        }
        this.bw.CancelAsync();
      }
    }

    /// <summary>
    /// Removes every Slave6000 from both object lists before they are turned into rows, and frames
    /// the step in the updater log.
    /// </summary>
    public void RemoveOldTypeSlaves()
    {
      AddLogInfo("");
      AddLogInfo("> > R e m o w e Polon6000Slaves");
      OldAppObjects.RemoveAll(x => x is Slave6000);
      NewAppObjects.RemoveAll(x => x is Slave6000);
      AddLogInfo("- - - - - - - - - - - - - -");
      AddLogInfo("");
    }

    /// <summary>
    /// Walks both lists with the shared cursors on the dispatcher. Equal pairs are confirmed as
    /// DoNothing, a new-only row as Add and an old-only row as Remove, and both cursors then move
    /// on. The first unequal pair stops the walk and offers the choice list; past the last row,
    /// undecided empty rows are dropped and the walk ends. The loop leaves only after cancellation.
    /// </summary>
    public void Bw_DoWork(object sender, DoWorkEventArgs e)
    {
      ActualSelectedActionIndex = -1;
      try
      {
        Common.Tools.DispatcherBeginInvoke(() =>
        {
          // Cancellation is the only exit, so each stop path below calls CancelAsync.
          while (!bw.CancellationPending)
          {
            // While ChangeAction is editing, or before Init has finished, the loop just repeats
            // the check.
            if (isChangingAction == false)
            {
              ActualSelectedActionIndex = -1;
              if (isInitialized == true)
              {
                // Past the last row: rows still at None whose old and new sides are both empty are
                // removed from all three lists at the same index, keeping them aligned.
                if (NewListIndex >= PossibleActions.Count)
                {
                  if (PossibleActions.Any(x => x.SelectedAction.Item1 == Polon6000DeviceAction.None))
                  {
                    // Iterates a copy of the matching rows because PossibleActions shrinks inside
                    // the loop; each index is looked up again after the earlier removals.
                    foreach (var item in PossibleActions.Where(x => x.SelectedAction.Item1 == Polon6000DeviceAction.None).ToList())
                    {
                      int indx = PossibleActions.IndexOf(item);
                      if (IsDeviceListContainsEmptyElement(indx, OldList))
                      {
                        OldList.RemoveAt(indx);
                      }

                      if (IsDeviceListContainsEmptyElement(indx, NewList))
                      {
                        NewList.RemoveAt(indx);
                      }
                      if (IsActionListContainsIndex(indx))
                      {
                        PossibleActions.RemoveAt(indx);
                      }
                    }
                  }
                  this.bw.CancelAsync();
                }


                // Both sides present: compare them. A row counts as present when either its
                // DeviceElement or its SecondDeviceElement is set.
                if (IsDeviceListContainsElement(NewListIndex, NewList) && IsDeviceListContainsElement(OldListIndex, OldList))
                {
                  // Placeholder rows only carry SecondDeviceElement, so that one is used when
                  // DeviceElement is empty.
                  AppObject newObj = NewList[NewListIndex].DeviceElement != null ? NewList[NewListIndex].DeviceElement : NewList[NewListIndex].SecondDeviceElement;
                  AppObject oldObj = OldList[OldListIndex].DeviceElement != null ? OldList[OldListIndex].DeviceElement : OldList[OldListIndex].SecondDeviceElement;
                  if (newObj != null && oldObj != null)
                  {
                    string str = "";
                    // str receives the old-versus-new difference text, used as tooltip whichever
                    // way the comparison goes.
                    if (!CheckIfElementIsTheSameOnCurrentIndex(newObj, oldObj, ref str))
                    {
                      // Mismatch: the walk stops here, the row's choice list is shown with its
                      // first entry selected, and CanChangeAction allows one call of ChangeAction.
                      ActualSelectedActionIndex = NewListIndex;
                      PossibleActions[NewListIndex].ButtonConfirmEnabled = true;
                      PossibleActions[NewListIndex].SelectedAction = PossibleActions[NewListIndex].PossibleActions[0];
                      PossibleActions[NewListIndex].ComboBoxVisibility = Visibility.Visible;
                      PossibleActions[NewListIndex].ToolTipDifferenceText = str;
                      CanChangeAction = true;
                      e.Cancel = true;
                      this.bw.CancelAsync();
                      if (SelectCurrentRow != null)
                      {

                        SelectCurrentRow.Invoke(null, new EventArgs());
                      }

                    }
                    else
                    {
                      // Equal elements are confirmed as DoNothing; both rows store the action and
                      // the cursors move to the next row.
                      PossibleActions[NewListIndex].ButtonConfirmEnabled = false;
                      ActualSelectedActionIndex = -1;
                      PossibleActions[NewListIndex].SelectedAction = new Tuple<Polon6000DeviceAction, string>(Polon6000DeviceAction.DoNothing, dictionary.Instance[EnumHelper.Description(Polon6000DeviceAction.DoNothing)]);
                      PossibleActions[NewListIndex].LabelConfirmContent = dictionary.Instance["Confirmed"];
                      PossibleActions[NewListIndex].ComboBoxVisibility = Visibility.Collapsed;
                      PossibleActions[NewListIndex].ToolTipDifferenceText = str;
                      NewList[NewListIndex].ActionForElement = PossibleActions[NewListIndex].SelectedAction.Item1;
                      // The two cursors are equal in this flow, so both rows receive the action of
                      // the same action row.
                      OldList[OldListIndex].ActionForElement = PossibleActions[OldListIndex].SelectedAction.Item1;
                      CanChangeAction = false;
                      OldListIndex++;
                      NewListIndex++;
                      if (IsActionListContainsIndex(NewListIndex))
                      {
                        PossibleActions[NewListIndex].ButtonConfirmEnabled = false;
                      }

                    }
                  }
                  else
                  {
                    // A present row whose elements cannot be read is skipped without an action.
                    ActualSelectedActionIndex = -1;
                    if (IsActionListContainsIndex(NewListIndex))
                    {
                      PossibleActions[NewListIndex].ButtonConfirmEnabled = false;
                    }

                    OldListIndex++;
                    NewListIndex++;
                    if (IsActionListContainsIndex(NewListIndex))
                    {
                      PossibleActions[NewListIndex].ButtonConfirmEnabled = false;
                    }

                  }
                }
                else if (IsDeviceListContainsElement(NewListIndex, NewList) && !IsDeviceListContainsElement(OldListIndex, OldList))
                {
                  // Only the new side has an element, so it is marked as Add without asking the
                  // user.
                  ActualSelectedActionIndex = -1;
                  PossibleActions[NewListIndex].ButtonConfirmEnabled = false;
                  CanChangeAction = false;
                  PossibleActions[NewListIndex].SelectedAction = new Tuple<Polon6000DeviceAction, string>(Polon6000DeviceAction.Add, dictionary.Instance[EnumHelper.Description(Polon6000DeviceAction.Add)]);
                  PossibleActions[NewListIndex].LabelConfirmContent = dictionary.Instance["Confirmed"];
                  PossibleActions[NewListIndex].ToolTipDifferenceText = "";
                  NewList[NewListIndex].ActionForElement = PossibleActions[NewListIndex].SelectedAction.Item1;
                  OldList[OldListIndex].ActionForElement = PossibleActions[OldListIndex].SelectedAction.Item1;
                  PossibleActions[NewListIndex].ComboBoxVisibility = Visibility.Collapsed;
                  OldListIndex++;
                  NewListIndex++;
                  if (IsActionListContainsIndex(NewListIndex))
                  {
                    PossibleActions[NewListIndex].ButtonConfirmEnabled = false;
                  }

                }
                else if (!IsDeviceListContainsElement(NewListIndex, NewList) && IsDeviceListContainsElement(OldListIndex, OldList))
                {
                  // Only the old side has an element, so it is marked as Remove without asking the
                  // user.
                  ActualSelectedActionIndex = -1;
                  PossibleActions[NewListIndex].ButtonConfirmEnabled = false;
                  PossibleActions[NewListIndex].ToolTipDifferenceText = "";
                  CanChangeAction = false;
                  PossibleActions[NewListIndex].SelectedAction = new Tuple<Polon6000DeviceAction, string>(Polon6000DeviceAction.Remove, dictionary.Instance[EnumHelper.Description(Polon6000DeviceAction.Remove)]);
                  PossibleActions[NewListIndex].LabelConfirmContent = dictionary.Instance["Confirmed"];
                  NewList[NewListIndex].ActionForElement = PossibleActions[NewListIndex].SelectedAction.Item1;
                  OldList[OldListIndex].ActionForElement = PossibleActions[OldListIndex].SelectedAction.Item1;
                  PossibleActions[NewListIndex].ComboBoxVisibility = Visibility.Collapsed;
                  OldListIndex++;
                  NewListIndex++;
                  if (IsActionListContainsIndex(NewListIndex))
                  {
                    PossibleActions[NewListIndex].ButtonConfirmEnabled = false;
                  }

                }
                else
                {
                  // Neither side has an element; the row is passed over.
                  ActualSelectedActionIndex = -1;
                  OldListIndex++;
                  NewListIndex++;
                  if (IsActionListContainsIndex(NewListIndex))
                  {
                    PossibleActions[NewListIndex].ToolTipDifferenceText = "";
                    PossibleActions[NewListIndex].ButtonConfirmEnabled = false;

                  }

                }

              }
            }
          }
        }, DispatcherPriority.Normal);
        // When the worker was not asked to cancel by the time the dispatch call returns, the
        // current cursor row is reported as the selected one.
        if (!bw.CancellationPending)
        {
          ActualSelectedActionIndex = NewListIndex;

            if (SelectCurrentRow != null)
            {
              SelectCurrentRow.Invoke(null, new EventArgs());
            }


        }
      }
      catch (Exception exc)
      {
        ViewModelExceptionHandler?.Invoke(this, exc);
      }
    }

    /// <summary>
    /// Returns true as soon as one action row reports errors; an empty list gives false.
    /// </summary>
    public bool HasActionErrors()
    {
      bool has = false;
      foreach (var item in PossibleActions)
      {
        if (item.HasErrors)
        {
          has = true;
          break;
        }
      }
      return has;
    }
    /// <summary>
    /// Returns true when the two objects count as the same element at this position, and writes
    /// "old &lt;- -&gt; new" lines for the fields that were compared into dif. Each type has its
    /// own rule; when both are typed elements but no specific branch applies, the result is false
    /// and only the types go into dif. When types differ entirely, the result is false and dif is
    /// left as it was.
    /// </summary>
    private bool CheckIfElementIsTheSameOnCurrentIndex(AppObject newObj, AppObject oldObj, ref string dif)
    {
      //Czy urządzenie następuje w tym samym miejscu w odniesienu do starej konfiguracji
      bool isTheSame = false;
      // Centrals match on IP and Port.
      if (newObj is Polon6000 && oldObj is Polon6000)
      {
        Polon6000 newvalue = (Polon6000)newObj;
        Polon6000 oldvalue = (Polon6000)oldObj;
        if (newvalue.IP == oldvalue.IP && newvalue.Port == oldvalue.Port)
        {
          isTheSame = true;
        }
        dif = dictionary.Instance["IP"] + ": " + oldvalue.IP + " <- -> " + dictionary.Instance["IP"] + ": " + newvalue.IP + Environment.NewLine + dictionary.Instance["Port"] + ": " + oldvalue.Port + " <- -> " + dictionary.Instance["Port"] + ": " + newvalue.Port;
      }
      else if (newObj is Polon6000Group && oldObj is Polon6000Group)
      {
        // Groups match on GroupType alone and return at once, without setting a difference text.
        Polon6000Group newvalue = (Polon6000Group)newObj;
        Polon6000Group oldvalue = (Polon6000Group)oldObj;
        if (newvalue.GroupType == oldvalue.GroupType)
        {
          return true;
        }
      }
      else if (newObj is Polon6000Node && oldObj is Polon6000Node)
      {
        Polon6000Node newvalue = (Polon6000Node)newObj;
        Polon6000Node oldvalue = (Polon6000Node)oldObj;
        if (newvalue.NodeNumber == oldvalue.NodeNumber && newvalue.DeviceType == oldvalue.DeviceType)
        {
          isTheSame = true;
        }
        dif = dictionary.Instance["Node number"] + ": " + oldvalue.NodeNumber + " <- -> " + dictionary.Instance["Node number"] + ": " + newvalue.NodeNumber + Environment.NewLine + dictionary.Instance["Type"] + ": " + oldvalue.DeviceType + " <- -> " + dictionary.Instance["Type"] + ": " + newvalue.DeviceType;
      }
      else if (newObj is Polon6000CentralModule && oldObj is Polon6000CentralModule)
      {
        Polon6000CentralModule newvalue = (Polon6000CentralModule)newObj;
        Polon6000CentralModule oldvalue = (Polon6000CentralModule)oldObj;
        // Without lines in the old configuration, only the module number is compared; with lines,
        // the type must match too.
        if (HasLineInOldConfiguration == false)
        {
          if (newvalue.Nb == oldvalue.Nb)
          {
            isTheSame = true;
          }
          dif = dictionary.Instance["Module number"] + ": " + oldvalue.Nb + " <- -> " + dictionary.Instance["Module number"] + ": " + newvalue.Nb;
        }
        else
        {
          if (newvalue.DeviceType == oldvalue.DeviceType && newvalue.Nb == oldvalue.Nb)
          {
            isTheSame = true;
          }
          dif = dictionary.Instance["Module number"] + ": " + oldvalue.Nb + " <- -> " + dictionary.Instance["Module number"] + ": " + newvalue.Nb + Environment.NewLine + dictionary.Instance["Node number"] + ": " + oldvalue.NodeNb + " <- -> " + dictionary.Instance["Node number"] + ": " + newvalue.NodeNb + Environment.NewLine + dictionary.Instance["Type"] + ": " + oldvalue.DeviceType + " <- -> " + dictionary.Instance["Type"] + ": " + newvalue.DeviceType;
        }


      }
      else if (newObj is Polon6000Line && oldObj is Polon6000Line)
      {
        // Lines are tested before base linear elements, because the filters elsewhere in this
        // class exclude lines from base linear elements explicitly, meaning a line can pass that
        // wider test as well.
        Polon6000Line newvalue = (Polon6000Line)newObj;
        Polon6000Line oldvalue = (Polon6000Line)oldObj;
        if (newvalue.LineType == oldvalue.LineType && newvalue.Nb == oldvalue.Nb && newvalue.ModuleNumber == oldvalue.ModuleNumber && newvalue.LineNumber == oldvalue.LineNumber)
        {
          isTheSame = true;
        }
        dif = dictionary.Instance["Module number"] + ": " + oldvalue.ModuleNumber + " <- -> " + dictionary.Instance["Module number"] + ": " + newvalue.ModuleNumber + Environment.NewLine + dictionary.Instance["Loop number"] + ": " + oldvalue.Nb + " <- -> " + dictionary.Instance["Loop number"] + ": " + newvalue.Nb + Environment.NewLine + dictionary.Instance["Type"] + ": " + oldvalue.DeviceType + " <- -> " + dictionary.Instance["Type"] + ": " + newvalue.DeviceType;
      }
      else if (newObj is Polon6000Zone && oldObj is Polon6000Zone)
      {
        Polon6000Zone newvalue = (Polon6000Zone)newObj;
        Polon6000Zone oldvalue = (Polon6000Zone)oldObj;
        if (newvalue.Nb == oldvalue.Nb)
        {
          isTheSame = true;
        }
        dif = dictionary.Instance["Zone number"] + ": " + oldvalue.Nb + " <- -> " + dictionary.Instance["Zone number"] + ": " + newvalue.Nb;
      }
      else if (newObj is Polon6000BaseLinearElement && oldObj is Polon6000BaseLinearElement)
      {
        Polon6000BaseLinearElement newvalue = (Polon6000BaseLinearElement)newObj;
        Polon6000BaseLinearElement oldvalue = (Polon6000BaseLinearElement)oldObj;
        // Linear elements match on number and loop; with lines present, DeviceType and
        // SerialNumber must also match.
        if (HasLineInOldConfiguration == false)
        {
          if (newvalue.Nb == oldvalue.Nb && oldvalue.LoopNb == newvalue.LoopNb)
          {
            isTheSame = true;
          }
          dif = dictionary.Instance["Loop number"] + ": " + oldvalue.LoopNb + " <- -> " + dictionary.Instance["Loop number"] + ": " + newvalue.LoopNb + Environment.NewLine + dictionary.Instance["Element number"] + ": " + oldvalue.Nb + " <- -> " + dictionary.Instance["Element number"] + ": " + newvalue.Nb
                                    + Environment.NewLine + dictionary.Instance["Zone number"] + ": " + oldvalue.ZoneNb + " <- -> " + dictionary.Instance["Zone number"] + ": " + newvalue.ZoneNb;
        }
        else
        {
          if (newvalue.Nb == oldvalue.Nb && oldvalue.LoopNb == newvalue.LoopNb && newvalue.DeviceType == oldvalue.DeviceType && newvalue.SerialNumber == oldvalue.SerialNumber)
          {
            isTheSame = true;
          }
          dif = dictionary.Instance["Loop number"] + ": " + oldvalue.LoopNb + " <- -> " + dictionary.Instance["Loop number"] + ": " + newvalue.LoopNb + Environment.NewLine + dictionary.Instance["Element number"] + ": " + oldvalue.Nb + " <- -> " + dictionary.Instance["Element number"] + ": " + newvalue.Nb
                                  + Environment.NewLine + dictionary.Instance["Zone number"] + ": " + oldvalue.ZoneNb + " <- -> " + dictionary.Instance["Zone number"] + ": " + newvalue.ZoneNb
                                  + Environment.NewLine + dictionary.Instance["Serial number"] + ": " + oldvalue.SerialNumber + " <- -> " + dictionary.Instance["Serial number"] + ": " + newvalue.SerialNumber
                                  + Environment.NewLine + dictionary.Instance["Type"] + ": " + oldvalue.DeviceType + " <- -> " + dictionary.Instance["Type"] + ": " + newvalue.DeviceType;
        }
      }
      else if (newObj is Polon6000Output && oldObj is Polon6000Output)
      {
        Polon6000Output newvalue = (Polon6000Output)newObj;
        Polon6000Output oldvalue = (Polon6000Output)oldObj;
        // Outputs match on Nb, OutNb and LoopNb; with lines present, DeviceType must match as
        // well.
        if (HasLineInOldConfiguration == false)
        {
          if (newvalue.Nb == oldvalue.Nb && oldvalue.OutNb == newvalue.OutNb && oldvalue.LoopNb == newvalue.LoopNb)
          {
            isTheSame = true;
          }
          dif = dictionary.Instance["Loop number"] + ": " + oldvalue.LoopNb + " <- -> " + dictionary.Instance["Loop number"] + ": " + newvalue.LoopNb + Environment.NewLine + dictionary.Instance["Output number"] + ": " + oldvalue.Nb + " <- -> " + dictionary.Instance["Output Number"] + ": " + newvalue.Nb;
        }
        else
        {
          if (newvalue.Nb == oldvalue.Nb && oldvalue.OutNb == newvalue.OutNb && oldvalue.LoopNb == newvalue.LoopNb && newvalue.DeviceType == oldvalue.DeviceType)
          {
            isTheSame = true;
          }
          dif = dictionary.Instance["Loop number"] + ": " + oldvalue.LoopNb + " <- -> " + dictionary.Instance["Loop number"] + ": " + newvalue.LoopNb + Environment.NewLine + dictionary.Instance["Output number"] + ": " + oldvalue.OutNb + " <- -> " + dictionary.Instance["Output Number"] + ": " + newvalue.OutNb + Environment.NewLine + dictionary.Instance["Type"] + ": " + oldvalue.DeviceType + " <- -> " + dictionary.Instance["Type"] + ": " + newvalue.DeviceType;
        }
      }
      else if (newObj is Polon6000Input && oldObj is Polon6000Input)
      {
        Polon6000Input newvalue = (Polon6000Input)newObj;
        Polon6000Input oldvalue = (Polon6000Input)oldObj;

        // Inputs match on Nb, InpNb, LoopNb and IOType; with lines present, DeviceType must match
        // as well, and the difference text adds work mode and type.
        if (HasLineInOldConfiguration == false)
        {
          if (newvalue.Nb == oldvalue.Nb && oldvalue.InpNb == newvalue.InpNb && oldvalue.LoopNb == newvalue.LoopNb && oldvalue.IOType == newvalue.IOType)
          {
            isTheSame = true;
          }
          dif = dictionary.Instance["Loop number"] + ": " + oldvalue.LoopNb + " <- -> " + dictionary.Instance["Loop number"] + ": " + newvalue.LoopNb + Environment.NewLine + dictionary.Instance["Input number"] + ": " + oldvalue.Nb + " <- -> " + dictionary.Instance["Input number"] + ": " + newvalue.Nb + Environment.NewLine + dictionary.Instance["Zone number"] + ": " + oldvalue.ZoneNb + " <- -> " + dictionary.Instance["Zone number"] + ": " + newvalue.ZoneNb;
        }
        else
        {
          if (newvalue.Nb == oldvalue.Nb && oldvalue.IOType == newvalue.IOType && oldvalue.InpNb == newvalue.InpNb && oldvalue.LoopNb == newvalue.LoopNb && newvalue.DeviceType == oldvalue.DeviceType)
          {
            isTheSame = true;
          }
          dif = dictionary.Instance["Loop number"] + ": " + oldvalue.LoopNb + " <- -> " + dictionary.Instance["Loop number"] + ": " + newvalue.LoopNb + Environment.NewLine + dictionary.Instance["Input number"] + ": " + oldvalue.InpNb + " <- -> " + dictionary.Instance["Input number"] + ": " + newvalue.InpNb + Environment.NewLine + dictionary.Instance["Zone number"] + ": " + oldvalue.ZoneNb + " <- -> " + dictionary.Instance["Zone number"] + ": " + newvalue.ZoneNb + Environment.NewLine + dictionary.Instance["Work mode"] + ": " + Polon6000DeviceConfigurationHelper.GetInputStateDescription(oldvalue.WorkMode) + " <- -> " + dictionary.Instance["Work mode"] + ": " + Polon6000DeviceConfigurationHelper.GetInputStateDescription(newvalue.WorkMode) + Environment.NewLine + dictionary.Instance["Type"] + ": " + oldvalue.DeviceType + " <- -> " + dictionary.Instance["Type"] + ": " + newvalue.DeviceType;
        }
      }
      else if (newObj is IPolon6000Element && oldObj is IPolon6000Element)
      {
        // This fallback never reports a match; a missing DeviceType is shown as the translated
        // "Unknown".
        dif = dictionary.Instance["Type"] + ": " + (((IPolon6000Element)oldObj).DeviceType != null ? ((IPolon6000Element)oldObj).DeviceType : dictionary.Instance["Unknown"]) + " <- -> " + dictionary.Instance["Type"] + ": " + (((IPolon6000Element)newObj).DeviceType != null ? ((IPolon6000Element)newObj).DeviceType : dictionary.Instance["Unknown"]);
      }
      // Falls through with false for any pair not matched above.
      return isTheSame;
    }

    /// <summary>
    /// Creates an action row bound to this view model with its choice box hidden; callers set the
    /// starting action.
    /// </summary>
    private DataGridDeviceElementActionViewModel InitAction()
    {
      var action = new DataGridDeviceElementActionViewModel(nav, this);
      action.ComboBoxVisibility = Visibility.Collapsed;
      return action;
    }


    /// <summary>
    /// The window's log collection is only changed on the dispatcher, because this is also called
    /// from SaveThread and from the worker.
    /// </summary>
    private void AddLogInfo(string info)
    {
      Common.Tools.DispatcherBeginInvoke(() =>
      {
        var log = new Polon6000UpdaterLog();
        log.AddLogInfo(info);
        DeviceConfigurationWindow.UpdaterLogInformations.Add(log);
      }, DispatcherPriority.Normal);
    }

    /// <summary>
    /// Adds a prepared updater log as a single entry.
    /// </summary>
    private void AddLogInfo(Polon6000UpdaterLog info)
    {
      Common.Tools.DispatcherBeginInvoke(() =>
      {
        DeviceConfigurationWindow.UpdaterLogInformations.Add(info);
      }, DispatcherPriority.Normal);
    }

    /// <summary>
    /// Each string becomes its own log entry, in the given order, inside one dispatcher call.
    /// </summary>
    private void AddRangeLogInfo(List<string> info)
    {
      Common.Tools.DispatcherBeginInvoke(() =>
      {
        foreach (var item in info)
        {
          var log = new Polon6000UpdaterLog();
          log.AddLogInfo(item);
          DeviceConfigurationWindow.UpdaterLogInformations.Add(log);
        }
      }, DispatcherPriority.Normal);
    }

    /// <summary>
    /// Runs when an action row's validation changes after Init; it sets the window's validity flag,
    /// shows or hides the error text, and sets ButtonActionPositionEnabled to whether errors exist.
    /// </summary>
    public void Action_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
    {
      if (isInitialized)
      {
        Common.Tools.DispatcherBeginInvoke(() =>
        {
          var hasErr = HasActionErrors();
          DeviceConfigurationWindow.NoValidationError = !hasErr;
          ButtonActionPositionEnabled = hasErr;
          if (DeviceConfigurationWindow.NoValidationError == true)
          {
            DeviceConfigurationWindow.tbError.Visibility = Visibility.Collapsed;
          }
          else
          {
            DeviceConfigurationWindow.tbError.Visibility = Visibility.Visible;
          }
        }, DispatcherPriority.Normal);
      }
    }

    /// <summary>
    /// Lists the subtree under id depth first: the direct children in a fixed type order (groups,
    /// zones, nodes, lines, modules, other linear elements, inputs, outputs), each sorted by its
    /// numbers, and each followed at once by its own subtree. The ParentId links must form a tree,
    /// because a cycle would recurse without end. A parent with no children yields an empty list,
    /// never null.
    /// </summary>
    private List<AppObject> SortElementsForLineconfiguration(List<AppObject> source, long id)
    {
      List<AppObject> list = new List<AppObject>();

      var elementList = source.Where(x => x is SystemElem && ((SystemElem)x).ParentId == id).ToList();
      List<AppObject> sortedChildrenList = new List<AppObject>();

      if (elementList != null)
      {
        var group = elementList.OfType<Polon6000Group>().ToList();
        var zones = elementList.OfType<Polon6000Zone>().OrderBy(x => x.Nb).ToList();
        var nodes = elementList.OfType<Polon6000Node>().OrderBy(x => x.NodeNumber).ToList();
        var modules = elementList.OfType<Polon6000CentralModule>().OrderBy(x => x.ModuleType)
          .ThenBy(x => x.Nb).ToList();
        var lines = elementList.OfType<Polon6000Line>().OrderBy(x => x.LineType)
          .ThenBy(a => a.Nb).ToList();
        var baseElem = elementList.OfType<Polon6000BaseLinearElement>()
          .Where(x => !(x is Polon6000Line)).OrderBy(x => x.LoopNb)
          .ThenBy(x => x.Nb).ToList();

        var inputs = elementList.OfType<Polon6000Input>().OrderBy(x => x.InpNb).ToList();
        var outputs = elementList.OfType<Polon6000Output>().OrderBy(x => x.OutNb).ToList();


        // This type order, not the order in source, decides the row order, and so which old and
        // new rows meet at the same index.
        sortedChildrenList.AddRange(group);
        sortedChildrenList.AddRange(zones);
        sortedChildrenList.AddRange(nodes);
        sortedChildrenList.AddRange(lines);
        sortedChildrenList.AddRange(modules);
        sortedChildrenList.AddRange(baseElem);
        sortedChildrenList.AddRange(inputs);
        sortedChildrenList.AddRange(outputs);
      }

      // Putting each child's subtree straight after it is what lets DoActionOnChildren expect a
      // parent's direct children in the rows right after the parent.
      foreach (var item in sortedChildrenList)
      {
        list.Add(item);
        var result = SortElementsForLineconfiguration(source, item.Id);
        if (result != null)
        {
          list.AddRange(result);
        }
      }

      return list;
    }

    /// <summary>
    /// Fills NewList from NewAppObjects in the same order Init uses for the old side, and gives
    /// each row a tooltip with its name and type.
    /// </summary>
    public void InitNew()
    {
      List<AppObject> list = new List<AppObject>();
      // Without an old configuration, or with lines in it, the list starts with CurrentCentral
      // followed by its tree.
      if (this.ContainsOldConfiguration)
      {
        if (HasLineInOldConfiguration == false)
        {
          list = SortObjectsFromZoneConfiguration(this.NewAppObjects);
        }
        else
        {

          list.Add(this.CurrentCentral);
          list.AddRange(SortElementsForLineconfiguration(this.NewAppObjects, this.CurrentCentral.Id));
        }
      }
      else
      {
        list.Add(this.CurrentCentral);
        list.AddRange(SortElementsForLineconfiguration(this.NewAppObjects, this.CurrentCentral.Id));
      }

      // Central modules describe their type through the module helper; every other object is
      // passed as IPolon6000Element.
      foreach (AppObject item in list)
      {
        DataGridPolonConfigurationViewModel m = new DataGridPolonConfigurationViewModel(item);
        string text = "";
        if (item is Polon6000CentralModule)
        {
          text = Polon6000DeviceConfigurationHelper.GetModuleTypeDescription(item);
        }
        else
        {
          text = Polon6000DeviceConfigurationHelper.GetDeviceType(item as IPolon6000Element, NewAppObjects);
        }
        m.ToolTipDeviceText = item.Name + Environment.NewLine + dictionary.Instance["Type"] + ": " + text;
        newList.Add(m);
      }
    }

    /// <summary>
    /// Orders objects as: all Polon6000 objects, then the tree under CurrentCentral, then all lines
    /// by LineNumber, then all nodes by NodeNumber.
    /// </summary>
    private List<AppObject> SortObjectsFromZoneConfiguration(List<AppObject> listToSort)
    {
      List<AppObject> list = new List<AppObject>();
      var Groups = listToSort.OfType<Polon6000>().ToList();
      var Nodes = listToSort.OfType<Polon6000Node>().OrderBy(x => x.NodeNumber).ToList();
      var Modules = listToSort.OfType<Polon6000Line>().OrderBy(x => x.LineNumber).ToList();
      var FullLists = SortElementsForLineconfiguration(listToSort, this.CurrentCentral.Id);
      list.AddRange(Groups);
      list.AddRange(FullLists);
      list.AddRange(Modules);
      list.AddRange(Nodes);
      return list;
    }

    /// <summary>
    /// Prepares one comparison run: resets the cursor and flags, removes Slave6000 objects, builds
    /// OldList, builds NewList through InitNew, pads both lists to the same length and creates one
    /// action row per index set to None. The lists are appended to and not cleared, so it is meant
    /// to run once on empty lists. Errors are passed to ViewModelExceptionHandler.
    /// </summary>
    public void Init()
    {
      try
      {
        this.NewListIndex = 0;
        this.CanChangeAction = false;
        this.isInitialized = false;
        this.NewColumnName = dictionary.Instance["New configuration"];
        this.OldColumnName = dictionary.Instance["Old configuration"];
        this.ActionColumnName = dictionary.Instance["Possible actions"];
        // Slave objects are removed before any sort or row is built, so they never take part in
        // the comparison.
        if (OldAppObjects.Any(x => x is Slave6000))
        {
          RemoveOldTypeSlaves();
        }

        List<AppObject> list = new List<AppObject>();

        // Without lines, old objects use the zone-style order; otherwise they keep the order
        // OldAppObjects already has.
        if (this.ContainsOldConfiguration)
        {
          if (HasLineInOldConfiguration == false)
          {
            list = SortObjectsFromZoneConfiguration(OldAppObjects);
          }
          else
          {
            list = OldAppObjects;
          }
        }
        else
        {
          list = OldAppObjects;
        }

        // DeviceType is filled in on each old object before its row is built, which the type-based
        // comparisons depend on.
        foreach (AppObject value in list)
        {
          AppObject appObject = value;
          if (value is Polon6000CentralModule)
          {
            Polon6000CentralModule polon6000CentralModule = (Polon6000CentralModule)value;
            polon6000CentralModule.DeviceType = Polon6000DeviceConfigurationHelper.GetModuleTypeDescription(polon6000CentralModule);
            appObject = polon6000CentralModule;
          }
          else
          {
            IPolon6000Element polon6000Element = value as IPolon6000Element;
            if (polon6000Element != null)
            {
              polon6000Element.DeviceType = Polon6000DeviceConfigurationHelper.GetDeviceType(polon6000Element, list);
            }
          }

          DataGridPolonConfigurationViewModel m = new DataGridPolonConfigurationViewModel(appObject);
          string text = "";
          if (appObject is Polon6000CentralModule)
          {
            text = Polon6000DeviceConfigurationHelper.GetModuleTypeDescription(appObject);
          }
          else
          {
            text = Polon6000DeviceConfigurationHelper.GetDeviceType(appObject as IPolon6000Element, OldAppObjects);
          }
          m.ToolTipDeviceText = appObject.Name + Environment.NewLine + dictionary.Instance["Type"] + ": " + text;
          oldList.Add(m);
        }

        // NewList is built after OldList, and both must be complete before the padding below.
        this.InitNew();
        // One shared empty row fills every padding slot; since each slot holds the same instance,
        // IndexOf on it finds only the first.
        DataGridPolonConfigurationViewModel item = new DataGridPolonConfigurationViewModel(null);
        item.SecondDeviceElement = null;
        // Pads the shorter list at the end. For example, 7 old and 9 new rows give OldList two
        // padding rows, so both have 9.
        if (this.newList.Count() > this.oldList.Count())
        {
          while (this.oldList.Count() < this.newList.Count())
          {
            this.oldList.Add(item);
          }
        }
        else if (this.newList.Count() < this.oldList.Count())
        {
          while (this.oldList.Count() > this.newList.Count())
          {
            this.newList.Add(item);
          }
        }

        int num;
        if (newList.Count() >= oldList.Count())
        {
          num = newList.Count();
        }
        else
        {
          num = oldList.Count();
        }
        // One action row per index, each starting at None, so the walker treats every row as
        // undecided.
        for (int i = 0; i < num; i++)
        {
          DataGridDeviceElementActionViewModel dataGridDeviceElementActionViewModel = this.InitAction();
          dataGridDeviceElementActionViewModel.SelectedAction = new Tuple<Polon6000DeviceAction, string>(Polon6000DeviceAction.None, dictionary.Instance[EnumHelper.Description(Polon6000DeviceAction.None)]);
          this.PossibleActions.Add(dataGridDeviceElementActionViewModel);
        }
        // Set last, so the walker and the error handler only start once all three lists are
        // complete.
        this.isInitialized = true;
      }
      catch (Exception ex)
      {
        this.ViewModelExceptionHandler?.Invoke(this, ex);
      }
    }

    /// <summary>
    /// After an Add or Remove of a linear element other than a line, or of a central module other
    /// than PolonMLD61_6000 and PolonMLD62_6000, gives each direct child the same action. It counts
    /// the children and expects them in the rows right after the parent, which the tree sort
    /// produces. Both cursors move by that count; with other actions nothing happens.
    /// </summary>
    private void DoActionOnChildren(Polon6000DeviceAction action, AppObject obj)
    {
      if ((obj is Polon6000BaseLinearElement && !(obj is Polon6000Line)) || (obj is Polon6000CentralModule &&
            (!(obj is PolonMLD61_6000) && !(obj is PolonMLD62_6000))))
      {
        int indx = 0;
        int indx2 = 0;

        if (action == Polon6000DeviceAction.Add)
        {
          // Children are counted in NewList because added children exist only on the new side.
          var list = NewList.Where(x => x.DeviceElement is SystemElem && ((SystemElem)x.DeviceElement).ParentId == obj.Id).ToList();
          for (int i = 1; i <= list.Count(); i++)
          {
            indx++;
            indx2++;
            var dataItem = new DataGridPolonConfigurationViewModel(null);
            // Each placeholder records the old element now at that row and is inserted there,
            // pushing it down so the old side lines up with the new rows after the children.
            dataItem.SecondDeviceElement = OldList[OldListIndex + i].DeviceElement;
            dataItem.ActionForElement = action;
            OldList.Insert(OldListIndex + i, dataItem);
            // Every insert into OldList is matched by an empty row appended to NewList, keeping
            // the two counts equal.
            NewList.Add(new DataGridPolonConfigurationViewModel(null));
            if (IsActionListContainsIndex(OldListIndex + i))
            {
              PossibleActions[OldListIndex + i].SelectedAction = new Tuple<Polon6000DeviceAction, string>(action, dictionary.Instance[EnumHelper.Description(action)]);
              PossibleActions[OldListIndex + i].ComboBoxVisibility = Visibility.Collapsed;
              PossibleActions[OldListIndex + i].ButtonConfirmEnabled = true;
            }
            // Adds an action row whenever PossibleActions has no index equal to NewList's count,
            // so after each append it keeps pace with the lists; for example, with 10 action rows
            // and NewList now at 11, index 11 is missing and one row is added.
            if (!IsActionListContainsIndex(NewList.Count))
            {
              var act = InitAction();
              act.SelectedAction = new Tuple<Polon6000DeviceAction, string>(Polon6000DeviceAction.None, dictionary.Instance[EnumHelper.Description(Polon6000DeviceAction.None)]);
              PossibleActions.Add(act);
            }
          }
        }
        else if (action == Polon6000DeviceAction.Remove)
        {
          // For removal the roles swap: children are counted in OldList and placeholders are
          // inserted into NewList.
          var list = OldList.Where(x => x.DeviceElement is SystemElem && ((SystemElem)x.DeviceElement).ParentId == obj.Id).ToList();
          for (int i = 1; i <= list.Count(); i++)
          {
            indx++;
            indx2++;

            var dataItem = new DataGridPolonConfigurationViewModel();

            dataItem.SecondDeviceElement = NewList[NewListIndex + i].DeviceElement;
            dataItem.ActionForElement = action;
            NewList.Insert(NewListIndex + i, dataItem);
            OldList.Add(new DataGridPolonConfigurationViewModel(null));
            if (IsActionListContainsIndex(NewListIndex + i))
            {
              PossibleActions[NewListIndex + i].SelectedAction = new Tuple<Polon6000DeviceAction, string>(action, dictionary.Instance[EnumHelper.Description(action)]);
              PossibleActions[NewListIndex + i].ComboBoxVisibility = Visibility.Collapsed;
              PossibleActions[NewListIndex + i].ButtonConfirmEnabled = true;
            }

            if (!IsActionListContainsIndex(OldList.Count))
            {
              var act = InitAction();
              act.SelectedAction = new Tuple<Polon6000DeviceAction, string>(Polon6000DeviceAction.None, dictionary.Instance[EnumHelper.Description(Polon6000DeviceAction.None)]);
              PossibleActions.Add(act);
            }
          }
        }
        // Skips both cursors past the children; ChangeAction then adds one more step for the
        // parent itself.
        OldListIndex = OldListIndex + indx;
        NewListIndex = NewListIndex + indx2;
      }
    }

    /// <summary>
    /// Applies the action the user chose for the row where the walk stopped, only while
    /// CanChangeAction is true. Add inserts a placeholder into OldList and Remove inserts one into
    /// NewList, so the other side's element moves one row down and can be compared with the next
    /// row. Children of the element follow it, and both cursors finally move one step past the row.
    /// </summary>
    public void ChangeAction(Polon6000DeviceAction selected)
    {
      try
      {
        if (CanChangeAction)
        {
          isChangingAction = true;
          PossibleActions[NewListIndex].ComboBoxVisibility = Visibility.Collapsed;
          PossibleActions[NewListIndex].ButtonConfirmEnabled = true;
          PossibleActions[NewListIndex].LabelConfirmContent = dictionary.Instance["Confirmed"];
          // Picks the matching entry from the row's own choice list; if none matches, the
          // selection becomes null.
          PossibleActions[NewListIndex].SelectedAction = PossibleActions[NewListIndex].PossibleActions.Where(x => x.Item1 == selected).FirstOrDefault();
          if (selected == Polon6000DeviceAction.Add)
          {
            var dataItem = new DataGridPolonConfigurationViewModel(null);
            dataItem.SecondDeviceElement = OldList[OldListIndex].DeviceElement;
            dataItem.ActionForElement = selected;
            // Renumbering runs before the placeholder goes in. For example, with old zones 1 and 2
            // at rows 1 and 2 and a new zone 2 at row 2, old zone 2 becomes zone 3; after the
            // insert it sits at row 3, next to a new zone 3 if one follows.
            MovePosition(NewList[NewListIndex]);
            // The placeholder holds the old element that was at this row and takes its place.
            OldList.Insert(OldListIndex, dataItem);
            // Keeps the list lengths equal after the insert into OldList.
            NewList.Add(new DataGridPolonConfigurationViewModel(null));
            // The element on this row of NewList is still the added one, because the insert went
            // into OldList.
            DoActionOnChildren(selected, NewList[NewListIndex].DeviceElement);
            if (!IsActionListContainsIndex(NewList.Count))
            {
              var act = InitAction();
              act.SelectedAction = new Tuple<Polon6000DeviceAction, string>(Polon6000DeviceAction.None, dictionary.Instance[EnumHelper.Description(Polon6000DeviceAction.None)]);
              PossibleActions.Add(act);
            }
          }
          else if (selected == Polon6000DeviceAction.Remove)
          {
            // The placeholder holds the new element, which is pushed down one row so it can be
            // compared with the next old row.
            var dataItem = new DataGridPolonConfigurationViewModel();
            dataItem.SecondDeviceElement = NewList[NewListIndex].DeviceElement;
            dataItem.ActionForElement = selected;
            NewList.Insert(NewListIndex, dataItem);
            OldList.Add(new DataGridPolonConfigurationViewModel(null));
            // The element on this row of OldList is still the removed one, because the insert went
            // into NewList.
            DoActionOnChildren(selected, OldList[OldListIndex].DeviceElement);
            if (!IsActionListContainsIndex(OldList.Count))
            {
              var act = InitAction();
              act.SelectedAction = new Tuple<Polon6000DeviceAction, string>(Polon6000DeviceAction.None, dictionary.Instance[EnumHelper.Description(Polon6000DeviceAction.None)]);
              PossibleActions.Add(act);
            }
          }
          // Both cursors move past the handled row whatever the action was; Change and DoNothing
          // make no other change to the lists.
          NewListIndex++;
          OldListIndex++;
          CanChangeAction = false;
          isChangingAction = false;
        }
      }
      catch (Exception ex)
      {
        ViewModelExceptionHandler?.Invoke(this, ex);
      }
    }

    /// <summary>
    /// True when an action row exists at index; any index out of range, negative ones included,
    /// gives false.
    /// </summary>
    public bool IsActionListContainsIndex(int index)
    {
      bool contains = false;
      if (PossibleActions.ElementAtOrDefault(index) != null)
      {
        contains = true;
      }
      return contains;
    }

    /// <summary>
    /// True when the row exists and has either element set; a placeholder holding only
    /// SecondDeviceElement counts as present.
    /// </summary>
    private bool IsDeviceListContainsElement(int index, ObservableCollection<DataGridPolonConfigurationViewModel> list)
    {
      bool contains = false;
      DataGridPolonConfigurationViewModel el = null;
      if (list.ElementAtOrDefault(index) != null)
      {
        el = list[index];
        if (el.DeviceElement != null || el.SecondDeviceElement != null)
        {
          contains = true;
        }
      }
      else
      {
        contains = false;
      }
      return contains;
    }

    /// <summary>
    /// True only for an existing row with neither element set, such as padding; a missing index
    /// gives false.
    /// </summary>
    private bool IsDeviceListContainsEmptyElement(int index, ObservableCollection<DataGridPolonConfigurationViewModel> list)
    {
      bool contains = false;
      DataGridPolonConfigurationViewModel el = null;
      if (list.ElementAtOrDefault(index) != null)
      {
        el = list[index];
        if (el.DeviceElement == null && el.SecondDeviceElement == null)
        {
          contains = true;
        }
      }
      else
      {
        contains = false;
      }
      return contains;
    }

    /// <summary>
    /// Backing field of CanChangeNames; the constructor sets it to true.
    /// </summary>
    private bool canChangeNames;
    public bool CanChangeNames
    {
      get
      {
        return canChangeNames;
      }
      set
      {
        SetProperty(ref canChangeNames, value);
      }
    }
  }
}
