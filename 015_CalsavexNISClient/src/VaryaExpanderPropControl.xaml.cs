/*
 * Provides the property editor for a Varya expander: a WPF control bound to a view model that
 * holds editable copies of the expander's number, serial number, type, central unit number, bypass
 * flag and name. The control's constructor builds the view model from the expander, sets field
 * titles from its translated labels and passes the view model's validation changes on to
 * OnValidationPropertyChanged. The view model re-checks that the serial number is not blank
 * whenever it changes. Nothing is written back until SetProp calls GetNewAppObject, which copies
 * the edited values onto the expander instance held as MainObject.
 */
namespace Calsavex.NIS.Client;

using System.Collections.Generic;
using System.ComponentModel;
using global::Client.Core;
using Common;
using Helpers;
using Translation;
using VaryaHelper = Common.VaryaHelper;

/// <summary>
/// Interaction logic for VaryaExpanderPropControl.xaml.
/// </summary>
public partial class VaryaExpanderPropControl : ISetProp
{
    /// <summary>
    /// Item property.
    /// </summary>
    public VaryaExpander Expander;

    private readonly VaryaExpanderPropViewModel viewModel;
    private readonly List<AppObject> objects;

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="varya">VaryaExpander.</param>
    /// <param name="objs">Объекты Мониторинга.</param>
    public VaryaExpanderPropControl(VaryaExpander varya, List<AppObject> objs)
        : this()
    {
        Expander = varya;
        if (viewModel == null)
        {
            // The view model is built here because the parameterless constructor, reached first
            // through this(), only loads the XAML and does not create it; the expander passed in
            // becomes its MainObject.
            viewModel = new VaryaExpanderPropViewModel(new Navigator(), new TorlarenClient(), objs, Expander);
        }

        nUpDownExpanderNb.Title = viewModel.LabelExpanderNb;
        textBlockName_Title.Content = viewModel.LabelName;
        // hasError starts as true before any validation has run; Errors later overwrites it from
        // the view model's error state.
        hasError = true;
        DataContext = viewModel;
        viewModel.ErrorsChanged += Errors;
        viewModel.AppObjects = objs;
        objects = objs;
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    public VaryaExpanderPropControl()
    {
        InitializeComponent();
        // Lets the number field go up to int.MaxValue, the same bound the view model exposes as
        // MaxNumber.
        nUpDownExpanderNb.Max = int.MaxValue;
    }

    /// <summary>
    /// Runs on each ErrorsChanged from the view model. hasError receives the negation of HasErrors,
    /// so it is true when the view model reports no errors, and only then is
    /// OnValidationPropertyChanged raised, if anyone subscribed.
    /// </summary>
    private void Errors(object sender, DataErrorsChangedEventArgs e)
    {
        hasError = !viewModel.HasErrors;
        if (hasError && OnValidationPropertyChanged != null)
        {
            OnValidationPropertyChanged();
        }
    }

    /// <summary>
    /// Обновление объекта.
    /// </summary>
    public void SetProp()
    {
        // GetNewAppObject returns the view model's MainObject, which is the expander given to the
        // constructor, so this field normally ends up pointing at that same, now updated,
        // instance.
        Expander = viewModel.GetNewAppObject<VaryaExpander>();
    }
}

/// <summary>
/// Backing view model for the expander form; its fields mirror the expander's properties until
/// GetNewAppObject writes them back.
/// </summary>
internal class VaryaExpanderPropViewModel : BasePropControlViewModel
{
    private int _expanderNb;
    /// <summary>
    /// Non-empty default; the constructor replaces it with the expander's SerialNumber.
    /// </summary>
    private string _expanderSerialNumber = "0";
    private int _expanderType;
    private int _CentralUnitNumber;
    private int _bypass;
    private string bypassText = "";

    public int ExpanderNb
    {
        get
        {
            return _expanderNb;
        }

        set
        {
            SetProperty(ref _expanderNb, value);
        }
    }

    public string ExpanderTypeText
    {
        get
        {
            // Computed from ExpanderType through VaryaHelper on every read; it has no backing
            // field.
            return VaryaHelper.GetExpanderTypeText(ExpanderType);
        }
    }

    public int ExpanderType
    {
        get
        {
            return _expanderType;
        }

        set
        {
            SetProperty(ref _expanderType, value);
        }
    }

    public int CentralUnitNumber
    {
        get
        {
            return _CentralUnitNumber;
        }

        set
        {
            SetProperty(ref _CentralUnitNumber, value);
        }
    }

    public int MaxNumber
    {
        get
        {
            // Fixed upper bound for number inputs bound to this view model.
            return int.MaxValue;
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

    public string ExpanderSerialNumber
    {
        get
        {
            return _expanderSerialNumber;
        }

        set
        {
            SetProperty(ref _expanderSerialNumber, value);
        }
    }

    public string LabelExpanderNb
    {
        get { return dictionary.Instance["Number"]; }
    }

    public string LabelExpanderSerialNumber
    {
        get { return dictionary.Instance["Serial number"]; }
    }

    public string LabelExpanderType
    {
        get { return dictionary.Instance["Type"]; }
    }

    public string LabelCentralUnitNumber
    {
        get { return dictionary.Instance["Central unit number"]; }
    }

    public string LabelBypass
    {
        get { return dictionary.Instance["Bypass"]; }
    }

    public string BypassText
    {
        get
        {
            // Only the value 1 shows the translated Yes; 0, 2 or any other value shows No.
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

    private RuleResult ValidateSerialNumber()
    {
        // The whitespace check also covers empty strings, so null, "" and "   " all fail, while
        // "0" passes.
        if (string.IsNullOrEmpty(_expanderSerialNumber) || string.IsNullOrWhiteSpace(_expanderSerialNumber))
        {
            return new RuleResult(dictionary.Instance["Serial number must be not empty"]);
        }

        return RuleResult.Valid;
    }

    /// <summary>
    /// Конструктор.
    /// </summary>
    /// <param name="navigator">Навигция.</param>
    /// <param name="torlaren">Adapter.</param>
    /// <param name="objs">Объекты.</param>
    /// <param name="exp">Expander.</param>
    public VaryaExpanderPropViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, VaryaExpander exp)
        : base(navigator, torlaren, objs)
    {
        // Subscribed before the values are loaded, so the assignments below can pass through
        // OnPropChanged just as later edits do.
        PropertyChanged += OnPropChanged;
        MainObject = exp;
        ExpanderNb = exp.ExpanderId;
        ExpanderSerialNumber = exp.SerialNumber;
        ExpanderType = exp.ExpanderType;
        // The central unit number is stored on the expander as FluNumber.
        CentralUnitNumber = exp.FluNumber;
        Bypass = exp.Bypass;
        Name = exp.Name;

        // The serial number rule is registered last; after that, each change to
        // ExpanderSerialNumber re-runs it through OnPropChanged.
        AddRule(nameof(ExpanderSerialNumber), () =>
        {
            return ValidateSerialNumber();
        });
    }

    public override T GetNewAppObject<T>()
    {
        // Updates the existing MainObject instead of creating a new expander. The cast throws if
        // MainObject is not a VaryaExpander, and "as T" yields null if the expander cannot be cast
        // to T.
        VaryaExpander exp = (VaryaExpander)MainObject;
        exp.ExpanderId = ExpanderNb;
        exp.SerialNumber = ExpanderSerialNumber;
        exp.ExpanderType = ExpanderType;
        exp.FluNumber = CentralUnitNumber;
        exp.Bypass = Bypass;
        exp.Name = Name;
        return exp as T;
    }

    private void OnPropChanged(object sender, PropertyChangedEventArgs e)
    {
        // Every change goes to the base handler first; only ExpanderSerialNumber changes trigger
        // validation, so the other fields are not checked.
        OnPropertyNameChanged(sender, e);
        if (e.PropertyName == nameof(ExpanderSerialNumber))
        {
            Validate(nameof(ExpanderSerialNumber));
        }
    }
}
