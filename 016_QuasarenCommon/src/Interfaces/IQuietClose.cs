namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// Interfejs do zapisywania wszystkich zmian w oknie forms
    /// </summary>
    public interface IQuietClose : IClose, ISave
    {  
        /// <summary>
        /// Takes the save-and-close path without asking the user.
        /// </summary>
        bool SaveQuiet(); // zamyka okno z zapisaniem wszyskich zmian
    }
}
