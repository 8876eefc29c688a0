namespace Quasaren.Common.Interfaces
{
    /// <summary>
    /// Powoduje prze³adowywanie formy bez utraty danych (do sprawdzenia)
    /// </summary>
    public interface IRefreshForm
    {
        /// <summary>
        /// Returns whether the reload succeeded.
        /// </summary>
        bool NRefreshForm();
    }
}
