/*
 * Declares the contracts shared across the application: device element shapes for several
 * integrations, commands for doors, partitions and detectors, log and alarm handling, client
 * messaging, panel and tool window behaviour, configuration updates and the server-side repository
 * hub. The interfaces hold no state or logic and only fix member signatures. Several build on each
 * other, such as ILogElement adding log and damage callbacks to IAlarmCommit, IUniteElement
 * extending IPhoneDevice, and IListecMeasurent joining element, trouble and measurement contracts.
 * Some pairs, such as the two SNMP trap receivers, the two logical-child contracts and the two
 * expander contracts, have the same members but stay separate types.
 */
using Obvaria;
using CalreVan.OAXMLMessages;
using Lextm.SharpSnmpLib.Messaging;
using Quasaren.Common.Interfaces.Devices;
using Calsavex.NIS.Common.AccessAreas;
using Calsavex.NIS.Common.AccessGroups;
using Calsavex.NIS.Common.AccessHolders;
using Calsavex.NIS.Common.CardFormats;
using Calsavex.NIS.Common.Cards;
using Calsavex.NIS.Common.ClientSide;
using Calsavex.NIS.Common.Counters;
using Calsavex.NIS.Common.DeviceTrouble;
using Calsavex.NIS.Common.Devices;
using Calsavex.NIS.Common.Essential;
using Calsavex.NIS.Common.Essential.Integrations.Listec;
using Calsavex.NIS.Common.Essential.Integrations.Listec.ProtocolInfo;
using Calsavex.NIS.Common.Essential.MeasureData;
using Calsavex.NIS.Common.HolidaySchedules;
using Calsavex.NIS.Common.Repositories;
using Calsavex.NIS.Common.WeekSchedules;
using Calsavex.NIS.Providers;
using Bellarel.Common.Nodes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Utilities.Communication;
using DorsaTor.Essential;

namespace Calsavex.NIS.Common
{
    public interface ISettingOrder
    {
        void setOrderSettings(List<Order> orders);
        List<Order> SettingOrder { get; set; }
        Order getSettingOrder(Order o);
        List<Order> PossibleOrders { get; }
    }
    /// <summary>
    /// SetElementLogAndState receives a 16-bit unsigned value, so data ranges from 0 to 65535, and
    /// reports its outcome as a bool.
    /// </summary>
    public interface ICDGElement
    {
        CDGElemType ElemType { get; }
        int RegisterAddress { get; set; }
        bool SetElementLogAndState(UInt16 data);
    }

    public interface ICDGElemState
    {
        bool CanConnect { get; }
    }

    /// <summary>
    /// Adds first, second and third alarm flags to the CanConnect inherited from ICDGElemState, so
    /// one object answers both kinds of query.
    /// </summary>
    public interface ICDGAlarmingElemState : ICDGElemState
    {
        bool IsFirstAlarm { get; }
        bool IsSecondAlarm { get; }
        bool IsThirdAlarm { get; }
    }

    public interface ICDGOutput
    {
        int RegisterAddress { get; set; }
        int Pulses { get; set; }
    }

    /// <summary>
    /// The constraint lets SetConfig accept only a T that implements CDG.IData. Register address
    /// and pulse count still come from the non-generic ICDGOutput, so code can hold any output
    /// through that base interface.
    /// </summary>
    public interface ICDGOutput<T> : ICDGOutput where T : CDG.IData
    {
        void SetConfig(T Conf);
    }

    public interface IRange
    {
        List<int> GetRemoteRange();
        List<int> Range { get; }
    }
    /// <summary>
    /// IRange works with plain int lists; this variant returns Tuple&lt;uint, string&gt; items
    /// instead, each pairing a number in Item1 with a text in Item2.
    /// </summary>
    public interface IRangeAmbient
    {
        List<Tuple<uint, string>> GetRemoteRange();
        List<Tuple<uint, string>> Range { get; }
    }
    public interface IPhoneDevice
    {
        string PhoneNumber { get; set; }
        long Id { get; set; }
        string Name { get; set; }
    }

    public interface ISetValueChanged
    {
        void SetValueChanged(AppObject appObjectWithAcualValue);
    }
    /// <summary>
    /// Internal, as are ISiemensElement and ILogWriter: only code inside this assembly can name
    /// them.
    /// </summary>
    internal interface INMSElem
    {
        string Path { get; set; }
        int QUASARENId { get; set; }
    }
    internal interface ISiemensElement
    {
        bool isActiveElement { get; set; }
    }
    public interface ISaveable
    {
        bool Save();
    }
    public interface IImages
    {
        Hashtable ImagesNames { get; }
        string ImagePath { get; }
        string ImageFolder { get; set; }
    }
    public interface ILogicalChild
    {
        long LogicalParentID { get; set; }
        Type TypeofParent { get; }
    }

    /// <summary>
    /// Same members as ILogicalChild, but a separate type, so a class implementing one does not
    /// satisfy the other.
    /// </summary>
    public interface IPolon6000LogicalChild
    {
        long LogicalParentID { get; set; }
        Type TypeofParent { get; }
    }

    public interface IAccessControl
    {
        void UnlockDoor(int idx);
        void LockDoor(int idx);
    }

    public interface IAlarmSystem
    {
        void ArmPartition(int idx);
        void DisarmPartition(int idx);
    }

    public interface IByPassCommand
    {
        void ByPassDetector(int id);
        void UnByPassDetector(int id);
    }

    public interface IProgramAlarm
    {
        void SetProgramAlarm(long Id, bool val);
    }

    public interface IAnimatableElement
    {
        void AnimateElement();
    }

    /// <summary>
    /// Start and stop are separate calls on the same IAnimatableElement, whose AnimateElement is
    /// the method being driven.
    /// </summary>
    public interface IElementAnimator
    {
        void StartElementAnimation(IAnimatableElement element);
        void StopElementAnimation(IAnimatableElement element);
    }

    public interface IAlarmCommit
    {
        void OnAlarmCommit(ILogAdapter alarm);

        void OnMuteAlarm(ILogAdapter alarm);

    }

    /// <summary>
    /// Each send comes in two forms: one for everyone (SendToAll, SendLog) and one narrowed by a
    /// CommandTargetItem together with the source object (SendToTarget, SendLogForTarget).
    /// </summary>
    public interface IClients
    {
        void SendToAll(MessageType msgType, object value);

        void SendToTarget(MessageType msgType, object value,
            CommandTargetItem target, object source);

        void SendLog(Log l);

        void SendLogForTarget(Log l, CommandTargetItem target, object source);

        void StartListener();

        void SendApplicationCommand(ApplicationReaction applicationReaction, object source);
        void UpdateLoggedUserForAll();

        bool CheckIfActualisation();

    }

    public interface IEditablePartition
    {
        int PartitionNb { get; set; }
        long ParentId { get; set; }
    }

    public interface ICommandOutput
    {
        int commandOutputNb { get; set; }
        int PartitionNb { get; set; }
        long ParentId { get; set; }
        string Name { get; set; }
    }

    public interface IMoxaElement
    {
        int Nb { get; set; }
        string Name { get; set; }
        bool isActive { get; set; }
    }

    public interface IDefaultSettings
    {
        void SetDefaultSettings(long id);

        long Id { get; set; }
        string TranslatedTypeName { get; }
    }

    public interface IText
    {
        void AdjustText();

        string Text { get; set; }

        Calsavex.NIS.Common.BaseClasses.Font MyFont { get; set; }
    }

    public interface IDBLoader
    {
        void LoadFromDB();
    }

    public interface IInstanceFactory<T>
    {
        T CreateInstance(object syncRoot, bool forceDefault);
    }

    public interface ITransferXmlToDb
    {
        void TransferXmlConfigurationToDB();
    }

    /// <summary>
    /// Version here is System.Version, whose components compare as numbers, so 2.9 sorts below
    /// 2.10.
    /// </summary>
    public interface IUpdater
    {
        Version ReleaseVersion { get; }

        bool RequiresUpdate(Version version);

        bool PerformUpdate(Version version);
    }

    /// <summary>
    /// Takes the version as a name string, not as a System.Version like IUpdater.
    /// </summary>
    public interface IConfigurationUpdater
    {
        void UpdateConfiguration(string versionName);
    }

    /// <summary>
    /// Builds an IUpdater for a given configuration directory and log directory, both passed as
    /// plain path strings.
    /// </summary>
    public interface IConfigurationUpdaterFabric
    {
        IUpdater getUpdater(string configurationDirectory, string logDirectory);
    }

    /// <summary>
    /// Implementers also take IAlarmCommit's commit and mute callbacks, so one object covers new
    /// logs, damage commits, alarm commits and mutes.
    /// </summary>
    public interface ILogElement : IAlarmCommit
    {
        void OnNewLog(ILogAdapter log);
        void OnDamageCommit(Damage damage);
    }

    /// <summary>
    /// Both handlers have the sender and event-args shape of SharpSnmpLib listener events, so an
    /// implementer's methods can be attached to a trap listener's ExceptionRaised and
    /// MessageReceived events.
    /// </summary>
    public interface ISNMPTrapReceivingDevice
    {
        long Id { get; set; }
        string IP { get; set; }
        int TrapPort { get; set; }
        int AgentPort { get; set; }
        bool IsDeviceLicenseExpired { get; }

        void TrapExceptionRaised(object sender, ExceptionRaisedEventArgs e);

        void TrapListener_MessageReceived(object sender, MessageReceivedEventArgs e);
    }

    /// <summary>
    /// Same members as ISNMPTrapReceivingDevice but a distinct type, so the two are not
    /// interchangeable.
    /// </summary>
    public interface ISNMPObvariaTrapReceivingDevice
    {
        long Id { get; set; }
        string IP { get; set; }
        int TrapPort { get; set; }
        int AgentPort { get; set; }
        bool IsDeviceLicenseExpired { get; }

        void TrapExceptionRaised(object sender, ExceptionRaisedEventArgs e);

        void TrapListener_MessageReceived(object sender, MessageReceivedEventArgs e);
    }

    /// <summary>
    /// Extends IPhoneDevice, so a unit also carries PhoneNumber, Id and Name. Both availability
    /// callbacks carry a DateTime and a hasError flag along with the response or status.
    /// </summary>
    public interface IUniteElement : IPhoneDevice
    {
        bool IsConnected { get; }
        bool SetConnectedState(bool val);

        void OnAvailabilityResponse(AvailabilityResponse resp, DateTime dt, bool hasError);

        void OnAvailabilityStatus(AvailabilityStatus resp, DateTime dt, bool hasError);
    }

    public interface IVersionable
    {
        int Version { get; }
    }

    public interface IOwner
    {
      Calsavex.NIS.Common.ClientSide.ClientType Owner { get; set; }
    }

    public interface IDeviceElementBroker
    {
        long DeviceElementId { get; }
        AppObject DeviceElement { get; }
        void AddChild(AppObject child);
    }

    /// <summary>
    /// The constraint means each factory returns a type implementing IDeviceElementBroker, built
    /// from one AppObject device element.
    /// </summary>
    public interface IDeviceElementBrokerFactory<T> where T: IDeviceElementBroker
    {
        T CreateBrokerInstance(AppObject deviceElement);
    }

    /// <summary>
    /// isActive and message are ref, so the caller must assign both before the call and sees any
    /// changes made by the implementation afterwards. The bool return is separate from them.
    /// </summary>
    public interface IUpdateConfiguration
    {
        bool UpdateConfiguration(List<AppObject> newElements, progressReportDel progressReporter,
            ref bool isActive, ref string message);
    }

    public interface ISlidableElement
    {
        UserControl CustomControl { get; }

        void Init();
    }

    public interface IEditTimeTrigger
    {
        bool EditTriggerTime { get; set; }
    }

    public interface IPassword
    {
        bool PasswordRequired { get; set; }
    }

    public interface IPermission
    {
        bool RemovePersonel();
    }

    public interface IAscomElement
    {
        long Id { get; set; }
        string Name { get; set; }
        bool HasActive(State state);
        bool IsConnected { get; }
    }

    /// <summary>
    /// StartEditMode pairs with two exits, ExitEditMode and ExitEditModeWithoutChanges, and
    /// InEditMode reports which side the window is on.
    /// </summary>
    public interface IPanelWindow
    {
        int MonitorNb { get; }
        void OpenPanel(Panel panel, long pointId, double zoomValue);
        void SetAlarm(ILogAdapter log);
        void MuteAlarms(ILogAdapter log);
        void RemoveAlarmFromBar(ILogAdapter log);
        void SortAlarmBar();
        void UpdateAlarmBarSettings();
        void ClosePanelWindow(bool remove);
        void StartEditMode();
        void ExitEditMode();
        void ExitEditModeWithoutChanges();
        long ShownPanelId { get; }
        bool InEditMode { get; }
        void RefreshStatusBar();
        StartupMonitorParameters ActualMonitorParameters { get; }
        string FullDescription { get; }
        IPanelWindowLayoutManager PanelWindowLayoutManager { get; set; }
    }

    /// <summary>
    /// In DockUndock and DockUndockCfgMenu, outDock is an out parameter, so every implementation
    /// must assign it before returning. The CfgMenu variants also take a height.
    /// </summary>
    public interface IPanelWindowLayoutManager
    {
        SlidableBarsDockStatus ResizeViaSlidableBars();
        SlidableBarsDockStatus ResizeViaSlidableBarsCfgMenu(long height);

        void DockUndock(SlidableBarsDockStatus dockStatus, SlidableBarPosition position,
            out SlidableBarsDockStatus outDock);

        void DockUndockCfgMenu(long height, SlidableBarsDockStatus dockStatus, SlidableBarPosition position,
            out SlidableBarsDockStatus outDock);

        void ResizeBottomRow(long height);
    }

    /// <summary>
    /// Handed to IToolWindow.Init, it gives a tool window the save, exit, change and filter actions
    /// plus the command bindings and visual elements of the edited panel.
    /// </summary>
    public interface IEditedPanelMediator
    {
        Action SaveAction { get; }
        Action PropertyIsChangingAction { get; }
        Action<List<VisualElement>> ChangeTypeOccuredAction { get; }
        Action<VisualElement, string, sbyte> FilterElements { get; }
        Action ExitAction { get; }
        List<CommandBinding> CommandBindings { get; }
        List<VisualElement> VisualElements { get; }
    }

    public interface IToolWindow
    {
        void DragedOver();
        void SetDragAndDrop();
        bool DoDrop { get; }
        void RefreshSelectedItems();
        void ExpanOrCollapse();
        bool Expanded { get; }
        void SetVisibility(bool isVisible);
        void Init(IEditedPanelMediator editedPanelMediator);
        void RefreshItemsCount();
    }

    public interface IAppObjectsTree
    {
        List<AppObject> UncheckedAppObjectsRecurency();
        List<AppObject> CheckedAppObjectsRecurency { get; }
        event RoutedEventHandler AfterClickedElement;
        /// <summary>
        /// When a call goes through this interface, the defaults declared here apply whatever the
        /// implementing class declares: checkboxes off, names only, type null.
        /// </summary>
        void Init(List<AppObject> appObjects, bool showCheckBoxes = false, bool showOnlyName = true, Type type = null);
        void SelectTreeRecurent(bool value);
        List<AppObject> GetSelectedAppObjects();
        void SetHasCheckUncheckAll(bool visible);
        void SetHasCheckUncheckAll(bool visible, bool checkState);
        TreeView TreeView { get; }
        void Refresh();
    }

    /// <summary>
    /// SaveWaitHandler is a ManualResetEvent: once set, it stays signalled and lets every waiter
    /// through until it is reset.
    /// </summary>
    public interface IBackupElement
    {
        System.Threading.ManualResetEvent SaveWaitHandler { get; }
        void Block();
        void Unblock();
    }

    public interface ICDGPossibleDamage
    {
        List<CDGDamageInfo> PossibleDamages { get; }
        long Id { get; set; }
        void UpdateStatusInfo(CDGTroubleStatus ts);
    }

    public interface IKaDeElementUpdatable
    {
        long ControllerID { get; }
        long Id { get; }
    }

    public interface IListecElementTrouble : IDeviceTrouble
    {
        /// <summary>
        /// new states that this Id hides an Id inherited through IDeviceTrouble. Callers holding
        /// this interface get the settable long declared here.
        /// </summary>
        new long Id { get; set; }
        List<ListecPossibleDamage> PossibleDamages { get; }
    }

    /// <summary>
    /// A Listec zone or sensor: an element read from the central that also carries trouble and
    /// temperature measures.
    /// </summary>
    public interface IListecMeasurent : IListecElement, IListecElementTrouble, IMeasurment
    {
    }

    /// <summary>
    /// Marks the Listec inputs, relays and main board outputs.
    /// </summary>
    public interface IListecInputOutput
    {
    }

    public interface IBellarelDamageDescription
    {
        List<PossibleDamageElement> PossibleDiagnostics { get; }
        void UpdateStatusInfo(Calsavex.NIS.Common.Essential.Integrations.Bellarel.BellarelTroubleStatusInfo ts);
    }

    /// <summary>
    /// IListecMeasurent combines this with IListecElementTrouble, which also declares long Id {
    /// get; set; }, so one public Id property on a class serves both.
    /// </summary>
    public interface IMeasurment
    {
        bool IsConnected { get; }
        bool IsLicenseExpired { get; }

        long Id { get; set; }

        List<MeasureSettings> MeasureSettings { get; set; }

        List<MeasureResult> ActualMeasureData { get; set; }

        string Name { get; set; }

        bool AddOrUpdateMeasure(MeasureResult data);

        void SetMeasureChanged(AppObject appObjectWithAcualValue);
    }

    /// <summary>
    /// Add, Substract, Multiply and Divide take one operand, while SetSum, SetDifference,
    /// SetProduct and SetQuotient take two. All of them report through a bool and hand the value
    /// out, and SetValue hands back an oldValue.
    /// </summary>
    public interface INumericVariable<T>
    {
        T Value { get; set; }
        T NegativeValue { get; }
        T Minimum { get; }
        T Maximum { get; }
        bool SetValue(T newValue, out T oldValue);
        bool Add(T value, out T result);
        bool Substract(T value, out T result);
        bool Multiply(T value, out T result);
        bool Divide(T value, out T result);
        bool SetSum(T value0, T value1, out T result);
        bool SetDifference(T value0, T value1, out T result);
        bool SetProduct(T value0, T value1, out T result);
        bool SetQuotient(T value0, T value1, out T result);
        T Negate();
    }

    /// <summary>
    /// LReaders can be replaced as a whole list, while PossibleReaders is read-only.
    /// </summary>
    public interface IReaders
    {
        List<Door> LReaders { get; set; }
        List<Door> PossibleReaders { get; }
    }

    public interface IGalaxyElement
    {
        long GetParentId();
    }

    public interface IReplayWindowFactory
    {
        Window Create(Log log);
    }

    public interface ISimulator
    {
        List<StateValueDouble> ListStateValueDouble { get; set; }
        bool IsAutomaticChangeState { get; set; }
    }

    /// <summary>
    /// Panel windows are addressed by monitor number. HasPanelWindow checks one, AddPanelWindow and
    /// AddConfigurationPanelWindow return an IPanelWindow for it, and ReplacePanelWindow takes a
    /// Panel and a monitor.
    /// </summary>
    public interface IMainWindow
    {
        int ScreenNumber { get; }
        void RefreshLocationSizeAndPanel();

        void SetLostConnection();

        IPanelWindow AddPanelWindow(int monitorNb);
        IPanelWindow AddConfigurationPanelWindow(int monitorNb);
        bool HasPanelWindow(int monitorNb);
        void ReplacePanelWindow(Panel panel, int monitor);
        void Minimize();
        void Maximize();
        void SetActivate();
    }

    /// <summary>
    /// Mixes the wrapped Log with WPF types such as Dispatcher, Brush, Visibility and BitmapImage,
    /// so a view can use these members without converting them. Playback is carried by Playbacks,
    /// SelectedPlayback, IsPlaying and the start and stop methods.
    /// </summary>
    public interface ILogAdapter
    {
        bool HasDescriptionWithAdditionaInfo { get; }
        string StatusText { get; }
        string Priority { get; set; }
        AlarmPlaySoundElement AlarmSound { get; set; }
        ICamera Camera { get; }
        bool CanPlayback { get; }
        string CardNumber { get; }
        string Category { get; }
        long CategoryId { get; }
        string Details { get; }
        string DevDesc { get; }
        string DeviceElementInformation { get; }
        long DeviceId { get; }
        string DeviceName { get; }
        Dispatcher Dispatcher { get; set; }
        Brush FontBrushColor { get; }
        bool HasDeviceElementInformation { get; }
        bool IsAlarm { get; }
        bool IsAlarmCanBeMuted { get; }
        bool IsAlarmMuted { get; set; }
        bool IsDeviceLog { get; }
        bool IsPhotoPath { get; }
        Visibility IsPhotoVisible { get; set; }
        bool IsPlaying { get; set; }
        bool IsUserLog { get; }
        bool IsWorking { get; }
        Log Log { get; }
        Visibility MuteVisible { get; set; }
        string Name { get; }
        bool NoPlayback { get; set; }
        string PersonName { get; }
        BitmapImage PhotoPath { get; }
        ObservableCollection<LogAdapter.PlaybackItem> Playbacks { get; }
        LogAdapter.PlaybackItem SelectedPlayback { get; set; }
        LogStatus Status { get; }
        DateTime Time { get; }
        string TypeDescription { get; }
        string UserName { get; }
        void RefreshMuteVisibility();
        void StartPlayback();
        void StopPlayback();
    }

    internal interface ILogWriter
    {
        void AddLog(Log log);
        void AddAditionalInfo(AdditionalLogInformation information);
        void Stop();
    }

    public interface IVaryaExpander
    {
        int ExpanderId { get; set; }
        int ExpanderType { get; set; }
        string SerialNumber { get; set; }
    }

    /// <summary>
    /// Same members as IVaryaExpander, kept as a separate type.
    /// </summary>
    public interface IObvariaExpander
    {
        int ExpanderId { get; set; }
        int ExpanderType { get; set; }
        string SerialNumber { get; set; }
    }

    /// <summary>
    /// Adds a settable ParentId to IHasChildrenToChangeParentId.
    /// </summary>
    public interface IKantechRestElement : IHasChildrenToChangeParentId
    {
        long ParentId { get; set; }
    }

    /// <summary>
    /// Gathers the server's shared services. Every repository here is keyed by a long id, and only
    /// PerformanceCounterInstance and ServerState can be replaced through this interface.
    /// </summary>
    public interface ITorlaren
    {
        PerformanceMonitor PerformanceCounterInstance { get; set; }
        TorlarenServerState ServerState { get; set; }
        IIdProvider IdProvider { get; }
        IValbeBexMediator ValbeBexMediator { get; }
        IValbeBexEventBuilderFactory ValbeBexEventBuilderFactory { get; }
        IRepository<long, AppObject> AppObjects { get; }
        IRepository<long, AccessArea> AccessAreas { get; }
        IRepository<long, AccessGroup> AccessGroups { get; }
        IRepository<long, CompositeCard> Cards { get; }
        IRepository<long, CompositePerson> AccessHolders { get; }
        IRepository<long, Schedule> Schedules { get; }
        IRepository<long, CompositeWeekSchedule> WeekSchedules { get; }
        IRepository<long, CompositeHolidaySchedule> HolidaySchedules { get; }
        IRepository<long, CompositeCardFormat> CardFormats { get; }
        IRepository<long, DorsaTor.Essential.User> Users { get; }
        IDeviceCountersFactory<DeviceCounters, CountersReceiver> DeviceCounters { get; }
    }
}
