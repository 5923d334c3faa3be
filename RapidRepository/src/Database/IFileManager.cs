/*
 * Storage contract: one serialised string per entity, addressed by entity type and Guid id.
 */
namespace RapidRepository.Database
{
    using System;

    public interface IFileManager
    {
        void Save(Type type, Guid entityId, string serialisedObject);
        void Delete(Type type, Guid entityId);
        string GetFile<TEntity>(Guid fileName);
        string[] LoadFiles<TEntity>();
        bool Exists<TEntity>(Guid entityId);
    }
}
