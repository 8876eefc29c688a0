namespace CalreVan.Request.Client
{
    /// <summary>
    /// Whether a subscription body starts or stops the service.
    /// </summary>
    public enum SubscriptionState
    {
        Start,
        Stop,
    }
}
