namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// Interface used in Settings() 
    /// </summary>
    public interface ISetUserTab
    {
        /// <summary>
        /// Sets up the user tab of the settings view.
        /// </summary>
        void SetUserTab();
    }
}
