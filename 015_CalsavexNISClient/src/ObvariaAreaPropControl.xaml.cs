/*
 * Provides the property editor for an ObvariaArea: the control builds an ObvariaAreaViewModel from
 * the area and the list of app objects, binds it as DataContext and relays the view model's error
 * changes as validation notifications. The view model copies the area's fields into bindable
 * properties and checks that the area number and the ordinal number are not used by another
 * ObvariaArea. SetProp writes the edited values back into the same area object. A small class
 * pairing a name with a device is also declared.
 */
using Client.Core;
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Calsavex.NIS.Client
{
    public partial class ObvariaAreaPropControl : UserControlWithValidationInfo, ISetProp
    {
        /// <summary>
        /// Created only in the argument constructor; a control built with the parameterless
        /// constructor alone leaves it null.
        /// </summary>
        ObvariaAreaViewModel viewModel = null;
        public ObvariaArea Area;
        List<AppObject> objects;

        /// <summary>
        /// The parameterless constructor runs first, so the numeric controls exist and have their
        /// maxima before their titles are set here.
        /// </summary>
        public ObvariaAreaPropControl(ObvariaArea obvaria, List<AppObject> objs): this()
        {
            this.Area = obvaria;

            if (viewModel == null)
            {
                viewModel = new ObvariaAreaViewModel(new Navigator(), new TorlarenClient(), objs,Area);
            }


            nUpDownAreaNb.Title = viewModel.LabelAreaId;

            nUpDownAreaOrdinalNumber.Title = viewModel.LabelAreaOrdinalNumber;
            textBlockName_Title.Content = viewModel.LabelName;

            // hasError starts true here; after that, Errors sets it from the view model's
            // HasErrors on each error change.
            hasError = true;
            DataContext = viewModel;
            // With this subscription, each change in the view model's errors runs Errors.
            viewModel.ErrorsChanged += Errors;
            viewModel.AppObjects = objs;
            this.objects = objs;
        }

        public ObvariaAreaPropControl()
        {
            InitializeComponent();
            this.nUpDownAreaNb.Max = int.MaxValue;

            this.nUpDownAreaOrdinalNumber.Max = int.MaxValue;
        }

        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            // hasError takes the inverse of HasErrors, so it is true when the view model reports
            // no errors, and only in that case is OnValidationPropertyChanged raised.
            hasError = !viewModel.HasErrors;

            if (hasError)
            {
                OnValidationPropertyChanged?.Invoke();
                return;
            }
        }

        public void SetProp()
        {
            // GetNewAppObject writes the edited values into the area held as MainObject before
            // calling the base method, so the Area passed to the constructor holds them even
            // before this assignment.
            this.Area = viewModel.GetNewAppObject<ObvariaArea>();
        }

    }

    class ObvariaAreaViewModel : BasePropControlViewModel
    {
        public int AreaId { get => areaId; set => SetProperty(ref areaId, value); }
        public int AreaType { get => areaType; set => SetProperty(ref areaType, value); }

        public int AreaOrdinalNumber { get => areaOrdinalNb; set => SetProperty(ref areaOrdinalNb, value); }

        public int Enabled { get => enabled; set => SetProperty(ref enabled, value); }

        public string Description { get => desc; set => SetProperty(ref desc, value); }          
       
        public string LabelDescription => Translation.dictionary.Instance["Description"];

        public string LabelAreaId => Translation.dictionary.Instance["Number"];

        public string LabelAreaOrdinalNumber => Translation.dictionary.Instance["Lp"];

        public string LabelAreaType => Translation.dictionary.Instance["Area type"];

        public string LabelEnabled => Translation.dictionary.Instance["enabled"];

        /// <summary>
        /// Any Enabled value other than 1, such as 0 or 2, shows the translated "No".
        /// </summary>
        public string EnabledText
        {
            get
            {
                if (Enabled == 1)
                {
                    return Translation.dictionary.Instance["Yes"];
                }
                return  Translation.dictionary.Instance["No"];
            }
        }

        private string name = "";
        private string desc = "";
        private string enabledText = "";

        private int areaId = 0;
        private int areaType = 0;
        private int areaOrdinalNb = 0;
        private int enabled = 0;

        /// <summary>
        /// PropertyChanged is subscribed and MainObject is set before the area's fields are copied,
        /// so any validation these assignments trigger already excludes this area by Id.
        /// </summary>
        public ObvariaAreaViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs,ObvariaArea area) : base(navigator, torlaren, objs)
        {
            AddRule(nameof(AreaId), () => ValidateAreaId());
            AddRule(nameof(AreaOrdinalNumber), () => ValidateAreaOrdinalNumber());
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
        /// An area number is valid only when no other ObvariaArea in AppObjects has the same
        /// PartitionNb. The edited area is excluded by Id, so it can keep its own number. For
        /// example, if area Id 5 has number 3, then setting area Id 7 to 3 fails, while area Id 5
        /// keeping 3 passes. When MainObject or AppObjects is null, the number is always valid.
        /// </summary>
        private RuleResult ValidateAreaId()
        {
            if (MainObject != null && AppObjects!=null && AppObjects.Where(x => x is ObvariaArea && (x as ObvariaArea).PartitionNb == AreaId && x.Id != MainObject.Id).FirstOrDefault() != null)
            {
                return new RuleResult(Translation.dictionary.Instance["Area with this number already exists"]);
            }
            return RuleResult.Valid;
        }

        /// <summary>
        /// Applies the ValidateAreaId rule to AreaOrdinalNumber with its own message: if area Id 5
        /// has ordinal 2, then area Id 7 with ordinal 2 fails, while area Id 5 keeping 2 passes.
        /// </summary>
        private RuleResult ValidateAreaOrdinalNumber()
        {
            if (MainObject != null && AppObjects != null && AppObjects.Where(x => x is ObvariaArea && (x as ObvariaArea).AreaOrdinalNb == AreaOrdinalNumber && x.Id != MainObject.Id).FirstOrDefault() != null)
            {
                return new RuleResult(Translation.dictionary.Instance["Area with this ordinal number already exists"]);
            }
            return RuleResult.Valid;
        }

        /// <summary>
        /// Writes the edited values into the area held in MainObject rather than a new instance.
        /// MainObject must be an ObvariaArea, or the cast yields null.
        /// </summary>
        public override T GetNewAppObject<T>()
        {
            ObvariaArea area = MainObject as ObvariaArea;

            area.AreaOrdinalNb = this.AreaOrdinalNumber;
            area.PartitionNb = this.AreaId;
            area.IsEnabled = this.Enabled;

            area.Name = this.Name;
            area.Description = this.Description;          
            area.AreaType = this.AreaType;

            return base.GetNewAppObject<T>();
        }

        public int MaxNumber => int.MaxValue;

        /// <summary>
        /// Forwards each change to OnPropertyNameChanged, then re-runs a rule only for the two
        /// numbered properties, the only ones given rules in the constructor.
        /// </summary>
        private void OnPropChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyNameChanged(sender, e);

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
    /// Pairs a display name with an ObvariaIODevice; the constructor stores both as given, without
    /// checking either for null.
    /// </summary>
    class ObvariaSNMPAgentKeyValue
    {
        public ObvariaIODevice Device { get; set; }
        public string Name { get; set; }

        public ObvariaSNMPAgentKeyValue(string n, ObvariaIODevice dev)
        {
            this.Name = n;
            this.Device = dev;
        }
    }
}
