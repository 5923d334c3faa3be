namespace RapidRepository.Cache
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The cached entities of one type, by id. EntityCache guards every access with its lock.
    /// </summary>
    public class EntityTypeCache
    {
        internal readonly Dictionary<Guid, object> entities = new Dictionary<Guid, object>();

        /// <summary>
        /// Ids added, updated or removed while an eager load runs; the load leaves them alone.
        /// </summary>
        internal readonly HashSet<Guid> changedIds = new HashSet<Guid>();

        internal EntityTypeCache(Type entityType)
        {
            EntityType = entityType;
        }

        /// <summary>The type whose entities this entry holds.</summary>
        public Type EntityType { get; private set; }

        /// <summary>True while an eager load of the type is running.</summary>
        public bool IsDirty { get; internal set; }

        /// <summary>True once an eager load has put every stored entity of the type here.</summary>
        internal bool IsComplete { get; set; }
    }
}
