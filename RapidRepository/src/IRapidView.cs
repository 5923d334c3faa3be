namespace RapidRepository
{
    using System;

    /// <summary>
    /// A row of a stored view; its Id is the Id of the entity it was mapped from.
    /// </summary>
    public interface IRapidView
    {
        Guid Id { get; set; }
    }
}
