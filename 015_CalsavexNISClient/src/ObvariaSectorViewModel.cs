/*
 * Copies an ObvariaSector's name, number, ordinal number, area and monitoring unit id into
 * bindable properties and writes them back in GetNewAppObject. SectorId maps to the sector's Nb,
 * and MonitoringUnitId maps to its MonitoringUnitFlmId. Property changes are only forwarded to the
 * base handler.
 */
using Calsavex.NIS.Client.Helpers;
using Calsavex.NIS.Common;
using System.Collections.Generic;
using System.ComponentModel;
using Translation;

namespace Calsavex.NIS.Client
{
    /// <summary>
    /// Edits an ObvariaSector in place. Unlike the monitoring unit, it registers no validation
    /// rules.
    /// </summary>
    internal class ObvariaSectorViewModel : BasePropControlViewModel
    {
        private int sectorId;
        private int sectorOrdinalNb;
        private int areaNb;
        private int monitoringUnitNb;
        public int MaxNumber { get => int.MaxValue; }
        public string LabelSectorId { get => dictionary.Instance["Number"]; }
        public string LabelSectorOrdinalNumber { get => dictionary.Instance["Lp"]; }
        public string LabelAreaNb { get => dictionary.Instance["Area"]; }
        public string LabelMonitoringUnitId { get => dictionary.Instance["Monitoring unit number"]; }
        public int SectorId { get => this.sectorId; set => SetProperty(ref this.sectorId, value); }
        public int SectorOrdinalNumber { get => this.sectorOrdinalNb; set => SetProperty(ref this.sectorOrdinalNb, value); }
        public int AreaNb { get => this.areaNb; set => SetProperty(ref this.areaNb, value); }
        public int MonitoringUnitId { get => this.monitoringUnitNb; set => SetProperty(ref this.monitoringUnitNb, value); }

        string name = "";

        public ObvariaSectorViewModel(INavigator navigator, ITorlaren torlaren, List<AppObject> objs, ObvariaSector sec) : base(navigator, torlaren, objs)
        {
            // sec must be non-null, or reading its Name throws. It becomes the object that
            // GetNewAppObject later edits in place.
            this.MainObject = sec;
            Name = sec.Name;
            SectorId = sec.Nb;
            SectorOrdinalNumber = sec.SectorOrdinalNumber;
            AreaNb = sec.AreaNb;
            MonitoringUnitId = sec.MonitoringUnitFlmId;
            // Attached after the copies, so the initial values are not forwarded through
            // OnPropChanged.
            this.PropertyChanged += this.OnPropChanged;
        }

        public override T GetNewAppObject<T>()
        {
            // The explicit cast throws if MainObject is not an ObvariaSector. The edits land on
            // the original sector, not on a copy.
            ObvariaSector sector = (ObvariaSector)MainObject;

            sector.Name = Name;
            sector.SectorOrdinalNumber = SectorOrdinalNumber;
            sector.Nb = SectorId;
            sector.AreaNb = AreaNb;
            sector.MonitoringUnitFlmId = MonitoringUnitId;
            // Returns null when T is neither ObvariaSector nor a type it converts to by reference.
            // The write-back above has already happened either way.
            if (sector is T newSector)
            {
                return newSector;
            }
            else return null;
        }

        private void OnPropChanged(object sender, PropertyChangedEventArgs e)
        {
            // With no rules registered, a property change only gets the base handling.
            base.OnPropertyNameChanged(sender, e);
        }
    }
}
