namespace Telvorix.AnalirLight.Contracts.Enums
{
    /// <summary>
    /// The namespace DeclaracaoQueueViewModel imports; the status kinds of a declaration in the queue.
    /// </summary>
    public enum DeclaracaoSyncStatus
    {
        Stored,
        Synced,
        Retry,
        Failed
    }
}
