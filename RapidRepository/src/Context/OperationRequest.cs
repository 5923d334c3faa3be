namespace RapidRepository.Context
{
    using System;
    using RapidRepository.DbC;

    /// <summary>
    /// One queued add, update or delete, applied by RapidContext.SaveChanges.
    /// </summary>
    public class OperationRequest
    {
        /// <summary>
        /// Queues a change of the given entity; EntityId is Guid.Empty for an Add, else the
        /// entity's Id.
        /// </summary>
        public OperationRequest(object entity, Type entityType, OperationRequestType operationRequestType)
        {
            Contract.Requires("entity", entity != null);
            Contract.Requires("entityType", entityType != null);

            Entity = entity;
            EntityId = operationRequestType == OperationRequestType.Add ? Guid.Empty : ((IRapidEntity)entity).Id;
            EntityType = entityType;
            OperationRequestType = operationRequestType;
        }

        /// <summary>
        /// Queues a change by id alone; Entity stays null.
        /// </summary>
        public OperationRequest(Guid entityId, Type entityType, OperationRequestType operationRequestType)
        {
            Contract.Requires("entityType", entityType != null);

            EntityId = entityId;
            EntityType = entityType;
            OperationRequestType = operationRequestType;
        }

        /// <summary>The entity to add or update, or null for a delete by id.</summary>
        public object Entity { get; private set; }

        /// <summary>The id of the entity's file and cache entry.</summary>
        public Guid EntityId { get; private set; }

        /// <summary>The type the entity is stored under.</summary>
        public Type EntityType { get; private set; }

        /// <summary>Add, Update or Delete.</summary>
        public OperationRequestType OperationRequestType { get; private set; }
    }
}
