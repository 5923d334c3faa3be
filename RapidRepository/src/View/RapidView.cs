namespace RapidRepository.View
{
    using RapidRepository.Context;
    using RapidRepository.Database;

    /// <summary>
    /// A registered view, kept in step with its entity type by RapidContext.SaveChanges.
    /// </summary>
    public abstract class RapidView
    {
        /// <summary>
        /// Writes or removes the row of the entity that the saved request changed, when it is of
        /// this view's entity type.
        /// </summary>
        internal abstract void Apply(OperationRequest operationRequest, IFileManager fileManager, ISerialiser serialiser);
    }
}
