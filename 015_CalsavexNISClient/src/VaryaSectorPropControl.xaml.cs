/*
 * Edits a VaryaSector in a property panel. The control builds a VaryaSectorViewModel seeded from
 * the sector, binds to it, and listens for its validation changes. Edits land in the view model's
 * own properties until SetProp writes them back onto the sector and stores the result as Sector.
 * The parameterless constructor runs first because it loads the XAML controls that the other
 * constructor then labels.
 */
namespace Calsavex.NIS.Client
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;

    using Calsavex.NIS.Client.Helpers;
    using Calsavex.NIS.Common;

    using Translation;

    using static UserControlWithValidationInfo;

    /// <summary>
    /// Interaction logic for VaryaSectorPropControl.xaml
    /// </summary>
    public partial class VaryaSectorPropControl : ISetProp
    {
        private VaryaSectorViewModel viewModel;

        public VaryaSector Sector;

        private List<AppObject> objects;

        public VaryaSectorPropControl(VaryaSector varya, List<AppObject> objs)
            : this()
        {
            this.Sector = varya;

            if (this.viewModel == null)
            {
                this.viewModel = new VaryaSectorViewModel(new Navigator(), new global::Client.Core.TorlarenClient(), objs, this.Sector);
            }

            this.nUpDownSectorId.Title = this.viewModel.LabelSectorId;
            this.textBlockName_Title.Content = this.viewModel.LabelName;

            this.hasError = true;

            this.DataContext = this.viewModel;

            // Subscribing after seeding means the constructor's own assignments raise no
            // validation callback here.
            this.viewModel.ErrorsChanged += this.Errors;

            this.viewModel.AppObjects = objs;
            this.objects = objs;
        }

        public VaryaSectorPropControl()
        {
            this.InitializeComponent();
            // Lets the sector number span the full int range, matching the view model's MaxNumber.
            this.nUpDownSectorId.Max = int.MaxValue;
        }

        private void Errors(object sender, DataErrorsChangedEventArgs e)
        {
            // The flag becomes true when the view model has no errors, and only then is
            // OnValidationPropertyChanged raised, so listeners are told only when the input has
            // become valid.
            this.hasError = !this.viewModel.HasErrors;
            if (this.hasError && OnValidationPropertyChanged != null)
            {
                OnValidationPropertyChanged();
            }
        }

        public void SetProp()
        {
            // The view model updates the sector given to the constructor in place and returns that
            // same instance, so the caller's object already carries the edits.
            this.Sector = this.viewModel.GetNewAppObject<VaryaSector>();
        }
    }

    internal class VaryaSectorViewModel : BasePropControlViewModel
    {
        public int MaxNumber => int.MaxValue;

        public string LabelSectorId => dictionary.Instance["Number"];

        public string LabelSectorOrdinalNumber => dictionary.Instance["Lp"];

        public string LabelAreaNb => dictionary.Instance["Area"];

        public string LabelMonitoringUnitId => dictionary.Instance["Monitoring unit number"];

        private int sectorId;

        public int SectorId
        {
            get => this.sectorId;
            set => this.SetProperty(ref this.sectorId, value);
        }

        private int sectorOrdinalNb;

        public int SectorOrdinalNumber
        {
            get => this.sectorOrdinalNb;
            set => this.SetProperty(ref this.sectorOrdinalNb, value);
        }

        private int areaNb;

        public int AreaNb
        {
            get => this.areaNb;
            set => this.SetProperty(ref this.areaNb, value);
        }

        private int monitoringUnitNb;

        public int MonitoringUnitId
        {
            get => this.monitoringUnitNb;
            set => this.SetProperty(ref this.monitoringUnitNb, value);
        }

        public VaryaSectorViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, VaryaSector sec)
            : base(navigator, torlaren, objs)
        {
            // Nb maps to SectorId and MonitoringUnitFlmId to MonitoringUnitId. The PropertyChanged
            // handler is attached after these assignments, so seeding does not reach
            // OnPropChanged.
            this.MainObject = sec;
            this.Name = sec.Name;
            this.SectorId = sec.Nb;
            this.SectorOrdinalNumber = sec.SectorOrdinalNumber;
            this.AreaNb = sec.AreaNb;
            this.MonitoringUnitId = sec.MonitoringUnitFlmId;
            this.PropertyChanged += this.OnPropChanged;
        }

        public override T GetNewAppObject<T>()
        {
            var sec = (VaryaSector)this.MainObject;

            sec.Name = this.Name;
            sec.SectorOrdinalNumber = this.SectorOrdinalNumber;
            sec.Nb = this.SectorId;
            sec.AreaNb = this.AreaNb;
            sec.MonitoringUnitFlmId = this.MonitoringUnitId;

            // The as cast yields null when T is not a type the sector converts to.
            return sec as T;
        }

        private void OnPropChanged(object sender, PropertyChangedEventArgs e)
        {
            // Passes each property change on to the base class handler.
            this.OnPropertyNameChanged(sender, e);
        }
    }
}
