/*
 * Provides an edit form for one VaryaArea and the view model behind it. The control copies the
 * area's values into a VaryaAreaViewModel, binds to it, and listens for ErrorsChanged to update
 * hasError. The view model validates the area number and ordinal number for uniqueness against the
 * other areas in AppObjects. SetProp writes the edited values back onto the same area object.
 * SNMPAgentKeyValue pairs a display name with a VaryaIODevice.
 */
using Client.Core;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Interaction logic for VaryaAreaPropControl.xaml
    /// </summary>
    public partial class VaryaAreaPropControl : UserControlWithValidationInfo, ISetProp
    {
        private VaryaAreaViewModel viewModel;
        public VaryaArea Area;
        private List<AppObject> objects;

        /// <summary>
        /// this() runs first, so the XAML elements already exist and their Max values are set
        /// before titles and bindings are assigned here.
        /// </summary>
        public VaryaAreaPropControl(VaryaArea varya, List<AppObject> objs) : this()
        {
            Area = varya;
            if (viewModel == null)
                viewModel = new VaryaAreaViewModel(new Navigator(), new TorlarenClient(), objs, Area);
            nUpDownAreaNb.Title = viewModel.LabelAreaId;
            nUpDownAreaOrdinalNumber.Title = viewModel.LabelAreaOrdinalNumber;
            textBlockName_Title.Content = viewModel.LabelName;
            hasError = true;
            DataContext = viewModel;
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objs;
            objects = objs;
        }
        public VaryaAreaPropControl()
        {
            InitializeComponent();
            nUpDownAreaNb.Max = Int32.MaxValue;
            nUpDownAreaOrdinalNumber.Max = Int32.MaxValue;
        }
        /// <summary>
        /// Listeners are notified only when hasError comes out true after negating HasErrors.
        /// </summary>
        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            hasError = !viewModel.HasErrors;
            if (hasError)
                if (OnValidationPropertyChanged != null)
                    OnValidationPropertyChanged();

        }
        /// <summary>
        /// The edited values are copied onto the VaryaArea held as MainObject. The result of the
        /// base GetNewAppObject call then replaces Area.
        /// </summary>
        public void SetProp()
        {
            Area = viewModel.GetNewAppObject<VaryaArea>();
        }
    }
    /// <summary>
    /// Holds an editable copy of a VaryaArea's fields. Two rules require AreaId and
    /// AreaOrdinalNumber to be unique among the other VaryaArea entries in AppObjects.
    /// </summary>
    class VaryaAreaViewModel : BasePropControlViewModel
    {
        string name = "";
        string desc = "";
        string enabledText = "";

        private int areaId = 0;
        public int AreaId
        {
            get { return areaId; }
            set
            {
                SetProperty(ref areaId, value, nameof(AreaId));
            }
        }
        private int areaType = 0;
        public int AreaType
        {
            get { return areaType; }
            set
            {
                SetProperty(ref areaType, value, nameof(AreaType));
            }
        }
        private int areaOrdinalNb = 0;
        public int AreaOrdinalNumber
        {
            get { return areaOrdinalNb; }
            set
            {
                SetProperty(ref areaOrdinalNb, value, nameof(AreaOrdinalNumber));
            }
        }
        private int enabled = 0;
        public int Enabled
        {
            get { return enabled; }
            set
            {
                SetProperty(ref enabled, value, nameof(Enabled));
            }
        }
        public string Description
        {
            get { return desc; }
            set
            {
                SetProperty(ref desc, value, nameof(Description));
            }
        }

        public string LabelDescription
        {
            get { return dictionary.Instance["Description"]; }
        }
        public string LabelAreaId
        {
            get { return dictionary.Instance["Number"]; }
        }
        public string LabelAreaOrdinalNumber
        {
            get { return dictionary.Instance["Lp"]; }
        }
        public string LabelAreaType
        {
            get { return dictionary.Instance["Area type"]; }
        }
        public string LabelEnabled
        {
            get { return dictionary.Instance["enabled"]; }
        }
        /// <summary>
        /// Only the value 1 shows the "Yes" text; 0 and every other value show "No".
        /// </summary>
        public string EnabledText
        {
            get { if (Enabled == 1) { return dictionary.Instance["Yes"]; } else return dictionary.Instance["No"]; }
        }

        public VaryaAreaViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, VaryaArea area) : base(navigator, torlaren, objs)
        {
            this.AddRule("AreaId", () => { return ValidateAreaId(); });
            this.AddRule("AreaOrdinalNumber", () => { return ValidateAreaOrdinalNumber(); });
            // The handler is attached before the area's values are copied in, so any change
            // notifications those assignments raise already reach OnPropChanged.
            PropertyChanged += OnPropChanged;
            MainObject = area;
            AreaId = area.PartitionNb;
            AreaOrdinalNumber = area.AreaOrdinalNb;
            Enabled = area.IsEnabled;
            Name = area.Name;
            Description = area.Description;
            AreaType = area.AreaType;
        }
        /// <summary>
        /// The area being edited is excluded by Id. For example, with a stored area Id 5 and
        /// PartitionNb 3, editing area Id 7 with AreaId 3 fails, while editing area 5 itself with 3
        /// passes. The rule also passes when MainObject or AppObjects is null.
        /// </summary>
        RuleResult ValidateAreaId()
        {

            if (MainObject != null && AppObjects != null)
            {
                var isExist = AppObjects.Where(x =>
                x is VaryaArea varya &&
                varya.PartitionNb ==
                AreaId
                && !(x.Id == MainObject.Id)
                ).FirstOrDefault();


                if (isExist != null)
                    return new RuleResult(dictionary.Instance["Area with this number already exists"]);
            }
            return RuleResult.Valid;
        }
        /// <summary>
        /// Same matching as ValidateAreaId, but compared on AreaOrdinalNb. Two areas may therefore
        /// share a number as long as their ordinal numbers differ, and the other way round.
        /// </summary>
        RuleResult ValidateAreaOrdinalNumber()
        {

            if (MainObject != null && AppObjects != null)
            {
                var isExist = AppObjects.Where(x =>
                x is VaryaArea varya &&
                varya.AreaOrdinalNb ==
                AreaOrdinalNumber
                && !(x.Id == MainObject.Id)
                ).FirstOrDefault();


                if (isExist != null)
                    return new RuleResult(dictionary.Instance["Area with this ordinal number already exists"]);
            }
            return RuleResult.Valid;

        }
        /// <summary>
        /// Writes the fields back onto the existing MainObject rather than a fresh instance, then
        /// defers to the base implementation for the returned object.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            var area = (VaryaArea)MainObject;
            area.AreaOrdinalNb = AreaOrdinalNumber;
            area.PartitionNb = AreaId;
            area.IsEnabled = Enabled;
            area.Name = Name;
            area.Description = Description;
            area.AreaType = AreaType;
            return base.GetNewAppObject<T>();
        }
        /// <summary>
        /// Matches the Int32.MaxValue limit given to both numeric fields in the control.
        /// </summary>
        public int MaxNumber
        {
            get
            {
                return Int32.MaxValue;
            }
        }

        /// <summary>
        /// The base handler runs first. After that, only the two properties that have rules are
        /// re-validated.
        /// </summary>
        private void OnPropChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnPropertyNameChanged(sender, e);

            if (e.PropertyName == nameof(AreaId))
            {
                Validate(nameof(AreaId));
            }
            if (e.PropertyName == nameof(AreaOrdinalNumber))
            {
                Validate(nameof(AreaOrdinalNumber));
            }
        }
    }
    /// <summary>
    /// Name is a display label kept beside the device it describes.
    /// </summary>
    class SNMPAgentKeyValue
    {
        public VaryaIODevice Device { get; set; }
        public string Name { get; set; }
        public SNMPAgentKeyValue(string n, VaryaIODevice dev)
        {
            Name = n;
            Device = dev;
        }
    }
}
