using System.ComponentModel;

namespace Calsavex.NIS.Common
{
    /// <summary>
    /// Sort settings for the alarm bar. The defaults are no sort column, ascending direction and
    /// ascending execution date.
    /// </summary>
    [System.Serializable]
    public class AlarmBarSortSettings
    {
        /// <summary>
        /// Okreslenie kolumny sortowania
        /// </summary>
        public EnumLogField SortType { get; set; }

        /// <summary>
        /// Okreslenie kierunku sortowania kolumny np. Czy ma zaczynaèæ z maæego wartoœci czy od najwiêkszej
        /// </summary>
        public ListSortDirection? Direction { get; set; }

        /// <summary>
        /// Aktualizowanie Date W wiadomoœci na moment jej wyœwietlenia w oknie akcji a ja chce aby mia³a sortowan¹ date poczatkowa 
        /// </summary>
        public bool? AscendingExecutionDate { get; set; }

        public AlarmBarSortSettings()
        {
            SortType = EnumLogField.None;
            Direction = ListSortDirection.Ascending;
            AscendingExecutionDate = true;
        }
        /// <summary>
        /// The cast throws for an object of another type, and a null argument throws when its
        /// members are read. GetHashCode is not based on these fields, so equal instances can hash
        /// differently in hashed collections.
        /// </summary>
        public override bool Equals(object obj)
        {
            AlarmBarSortSettings valeToCompare = (AlarmBarSortSettings)obj;
            
            if(this.SortType == valeToCompare.SortType&&this.Direction == valeToCompare.Direction
                &&this.AscendingExecutionDate == valeToCompare.AscendingExecutionDate)
            {
                return true;
            }
            return false;
        }
        public override int GetHashCode()
        {

            return base.GetHashCode();
        }
    }
}
