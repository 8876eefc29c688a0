namespace Calsavex.NIS.Common.DeviceTrouble
{
    /// <summary>
    /// enum method for update trouble list
    /// </summary>
    public enum TroubleAction 
    {
        /// <summary>
        /// add is 0, so a default action is add.
        /// </summary>
        add,
        remove
    };

    /// <summary>
    /// method for update trouble list
    /// </summary>
    public enum UpdateTroubleAction 
    {
        add,
        remove,
        /// <summary>
        /// clear exists only here, not in TroubleAction.
        /// </summary>
        clear
    };

    /// <summary>
    /// delegate definition for changing trouble cache.
    /// </summary>
    public delegate void TroubleChangedEventHandler(object sender, TroubleChangedEventArgs e);
}
