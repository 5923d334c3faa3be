namespace RapidRepository
{
    using System;

    /// <summary>
    /// An entity that the repository stores; SaveChanges gives an added entity its Id.
    /// </summary>
    public interface IRapidEntity
    {
        Guid Id { get; set; }
    }
}
