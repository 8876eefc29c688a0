namespace CalreVan.Response
{
    /// <summary>
    /// The three confirmations a request can get: Status Type 1, 2 and 3.
    /// </summary>
    public enum OAPResponseStatusResultEnum
    {
        Acceptance = 1,
        Availability = 2,
        Delivery = 3,
    }

    /// <summary>
    /// One expected confirmation of a request. IsUsed tells whether it is expected at all; Value
    /// stays null until the confirmation arrives, and Status then holds it.
    /// </summary>
    public class OAPResponseStatusResult
    {
        public OAPResponseStatusResult(OAPResponseStatusResultEnum type, bool isUsed)
        {
            Type = type;
            IsUsed = isUsed;
        }

        public OAPResponseStatusResultEnum Type { get; private set; }
        public bool IsUsed { get; private set; }
        public bool? Value { get; set; }
        public ResponseStatus Status { get; set; }
    }
}
