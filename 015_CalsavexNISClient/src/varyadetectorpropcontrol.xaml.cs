/*
 * Provides the property editor for a Varya detector as a WPF control plus a view model holding
 * editable copies of the detector's number, type, monitoring unit, sector, area, bypass flag, name
 * and parent device. The control keeps no detector of its own: its Detector property reads and
 * writes the view model's MainObject. The view model's constructor loads the values from
 * MainObject, and InitData loads them again each time the control's Loaded event fires. Changes to
 * the detector number are checked for duplicates among the detectors in AppObjects. Validation
 * changes go on to OnValidationPropertyChanged and OnSubDeviceAdded, and SetProp writes the edits
 * back onto the detector instance.
 */
#nullable disable
namespace Calsavex.NIS.Client;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using global::Client.Core;
using Common;
using Helpers;
using Translation;
using VaryaHelper = Common.VaryaHelper;

/// <summary>
/// Interaction logic for VaryaDetectorPropControl.xaml.
/// </summary>
public partial class VaryaDetectorPropControl : ISetProp
{
    /// <summary>
    /// Item property.
    /// </summary>
    public VaryaDetector Detector
    {
        get
        {
            // Both accessors go through viewModel, which the two-argument constructor creates
            // before it sets Detector. Reading casts MainObject, so it throws if the view model
            // holds anything other than a VaryaDetector.
            return (VaryaDetector)viewModel.MainObject;
        }

        set
        {
            viewModel.MainObject = value;
        }
    }

    private readonly VaryaDetectorPropViewModel viewModel;

    /// <summary>
    /// Sub device added event.
    /// </summary>
    public EventHandler OnSubDeviceAdded;

    private readonly List<AppObject> objects;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="varya">Детектор Варьи.</param>
    /// <param name="objs">Объекты Мониторинга.</param>
    public VaryaDetectorPropControl(VaryaDetector varya, List<AppObject> objs)
        : this()
    {
        if (viewModel == null)
        {
            // Created here because the parameterless constructor, reached through this(), only
            // loads the XAML. It has to exist before Detector is set below, since Detector stores
            // into the view model.
            viewModel = new VaryaDetectorPropViewModel(new Navigator(), new TorlarenClient(), objs, varya);
        }

        // Reloads the form from MainObject whenever WPF raises Loaded, which can happen more than
        // once if the control leaves and re-enters the visual tree. Edits not yet written by
        // SetProp are then replaced with the detector's stored values.
        Loaded += OnLoaded;
        // Assigns the same detector the view model already received, so MainObject stays the same
        // instance.
        Detector = varya;
        nUpDownDetectorNb.Title = viewModel.LabelDetectorNb;
        textBlockName_Title.Content = viewModel.LabelName;
        hasError = true;
        DataContext = viewModel;
        viewModel.ErrorsChanged += Errors;
        viewModel.AppObjects = objs;
        objects = objs;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        viewModel?.InitData();
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    public VaryaDetectorPropControl()
    {
        InitializeComponent();
        nUpDownDetectorNb.Max = int.MaxValue;
    }

    private void Errors(object sender, DataErrorsChangedEventArgs e)
    {
        // hasError receives the negation of HasErrors, so it is true when the view model reports
        // no errors, and only then is OnValidationPropertyChanged raised.
        hasError = !viewModel.HasErrors;
        if (hasError && OnValidationPropertyChanged != null)
        {
            OnValidationPropertyChanged();
        }

        // if Child Device
        if (OnSubDeviceAdded != null)
        {
            // Raised on every ErrorsChanged, whether or not errors remain, with the original
            // sender and DataErrorsChangedEventArgs as arguments.
            OnSubDeviceAdded(sender, e);
        }
    }

    /// <summary>
    /// Обновление объекта.
    /// </summary>
    public void SetProp()
    {
        // GetNewAppObject returns MainObject itself, so this assignment writes the same, now
        // updated, detector back into the view model.
        Detector = viewModel.GetNewAppObject<VaryaDetector>();
    }
}

/// <summary>
/// Backing view model for the detector form; its fields mirror the detector's properties until
/// GetNewAppObject writes them back.
/// </summary>
internal class VaryaDetectorPropViewModel : BasePropControlViewModel
{
    private int _detectorNb;
    private int _detectorType;
    private int _monitoringUnitId;
    private int _sectorId;
    private int _areaNb;
    private string _parentDeviceType = "";
    private int _parentDeviceNumber;
    private int _bypass;

    private string bypassText = "";

    public string ParentDeviceType
    {
        get
        {
            return _parentDeviceType;
        }

        set
        {
            SetProperty(ref _parentDeviceType, value);
        }
    }

    public int ParentDeviceNumber
    {
        get
        {
            return _parentDeviceNumber;
        }

        set
        {
            SetProperty(ref _parentDeviceNumber, value);
        }
    }

    public int DetectorNb
    {
        get
        {
            return _detectorNb;
        }

        set
        {
            SetProperty(ref _detectorNb, value);
        }
    }

    public string LabelParentDeviceType
    {
        get { return dictionary.Instance["Parent device type"]; }
    }

    public string LabelParentDeviceNumber
    {
        get { return dictionary.Instance["Parent device number"]; }
    }

    public string LabelDetectorNb
    {
        get { return dictionary.Instance["Number"]; }
    }

    public string BypassText
    {
        get
        {
            // Only the value 1 shows the translated Yes; any other value, such as 0 or 2, shows
            // No.
            if (Bypass == 1)
            {
                return dictionary.Instance["Yes"];
            }
            else
            {
                return dictionary.Instance["No"];
            }
        }
    }

    public string LabelDetectorType
    {
        get { return dictionary.Instance["Type"]; }
    }

    public string LabelMonitoringUnitId
    {
        get { return dictionary.Instance["Monitoring unit number"]; }
    }

    public string LabelSectorNb
    {
        get { return dictionary.Instance["Sector number"]; }
    }

    public string LabelAreaNb
    {
        get { return dictionary.Instance["Area"]; }
    }

    public string LabelBypass
    {
        get { return dictionary.Instance["Bypass"]; }
    }

    public string DetectorTypeText
    {
        get
        {
            // Computed from DetectorType through VaryaHelper on every read; it has no backing
            // field.
            return VaryaHelper.GetDetectorTypeText(DetectorType);
        }
    }

    public int DetectorType
    {
        get
        {
            return _detectorType;
        }

        set
        {
            SetProperty(ref _detectorType, value);
        }
    }

    public int MonitoringUnitNumber
    {
        get
        {
            return _monitoringUnitId;
        }

        set
        {
            SetProperty(ref _monitoringUnitId, value);
        }
    }

    public int SectorId
    {
        get
        {
            return _sectorId;
        }

        set
        {
            SetProperty(ref _sectorId, value);
        }
    }

    public int MaxNumber
    {
        get
        {
            return int.MaxValue;
        }
    }

    public int AreaNb
    {
        get
        {
            return _areaNb;
        }

        set
        {
            SetProperty(ref _areaNb, value);
        }
    }

    public int Bypass
    {
        get
        {
            return _bypass;
        }

        set
        {
            SetProperty(ref _bypass, value);
        }
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="navigator">Навигция.</param>
    /// <param name="torlaren">Adapter.</param>
    /// <param name="objs">Объекты.</param>
    /// <param name="det">VaryaDetector.</param>
    public VaryaDetectorPropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, VaryaDetector det)
        : base(navigator, torlaren, objs)
    {
        // The duplicate-number rule is registered before any value is loaded, so assigning
        // DetectorNb below already validates it. MainObject is set before DetectorNb, so the
        // detector being edited is left out of that check.
        AddRule(nameof(DetectorNb), () =>
        {
            return ValidateDetectorNumber();
        });

        PropertyChanged += OnPropChanged;
        MainObject = det;
        DetectorNb = det.DetectorNb;
        DetectorType = det.DetectorType;
        MonitoringUnitNumber = det.MonitoringUnitNumber;
        SectorId = det.SectorId;
        // The form's AreaNb holds the detector's PartitionNb.
        AreaNb = det.PartitionNb;
        Bypass = det.Bypass;
        Name = det.Name;
        ParentDeviceNumber = det.ParentDeviceNumber;
        ParentDeviceType = det.ParentDeviceType;
    }

    private RuleResult ValidateDetectorNumber()
    {
        // Fails when another VaryaDetector in AppObjects has the same DetectorNb but a different
        // Id. Example: AppObjects holds a detector with Id 5 and number 3; editing a detector with
        // Id 7 and number 3 fails, while editing Id 5 itself passes. With no MainObject or no
        // AppObjects, any number is accepted.
        if (MainObject != null
            && AppObjects != null
            && AppObjects.Where(x => x is VaryaDetector && ((VaryaDetector)x).DetectorNb == DetectorNb && x.Id != MainObject.Id).FirstOrDefault() != null)
        {
            return new RuleResult(dictionary.Instance["Area with this ordinal number already exists"]);
        }

        return RuleResult.Valid;
    }

    public override T GetNewAppObject<T>()
    {
        // Updates the existing MainObject instead of creating a new detector; "as T" yields null
        // if the detector cannot be cast to T.
        VaryaDetector det = (VaryaDetector)MainObject;
        det.DetectorNb = DetectorNb;
        det.DetectorType = DetectorType;
        det.MonitoringUnitNumber = MonitoringUnitNumber;
        det.SectorId = SectorId;
        det.PartitionNb = AreaNb;
        det.Bypass = Bypass;
        det.Name = Name;
        det.ParentDeviceNumber = ParentDeviceNumber;
        det.ParentDeviceType = ParentDeviceType;

        return det as T;
    }

    public override void InitData()
    {
        // The base class initializes first; then every editable field is reset from MainObject,
        // overwriting values set since construction.
        base.InitData();
        if (MainObject is not null)
        {
            DetectorNb = ((VaryaDetector)MainObject).DetectorNb;
            DetectorType = ((VaryaDetector)MainObject).DetectorType;
            MonitoringUnitNumber = ((VaryaDetector)MainObject).MonitoringUnitNumber;
            SectorId = ((VaryaDetector)MainObject).SectorId;
            AreaNb = ((VaryaDetector)MainObject).PartitionNb;
            Bypass = ((VaryaDetector)MainObject).Bypass;
            Name = ((VaryaDetector)MainObject).Name;
            ParentDeviceNumber = ((VaryaDetector)MainObject).ParentDeviceNumber;
            ParentDeviceType = ((VaryaDetector)MainObject).ParentDeviceType;
        }
    }

    private void OnPropChanged(object sender, PropertyChangedEventArgs e)
    {
        OnPropertyNameChanged(sender, e);
        // Only DetectorNb is validated here, so a clash created by renumbering another detector in
        // AppObjects is caught only when this detector's own number changes.
        if (e.PropertyName == nameof(DetectorNb))
        {
            Validate(nameof(DetectorNb));
        }
    }
}
