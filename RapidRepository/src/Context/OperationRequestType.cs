namespace RapidRepository.Context
{
    /// <summary>
    /// The kind of change an OperationRequest queues.
    /// </summary>
    public enum OperationRequestType
    {
        Add,
        Update,
        Delete
    }
}
