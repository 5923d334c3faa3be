namespace RapidRepository.Cache
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using RapidRepository.Database;

    /// <summary>
    /// Holds the entities read or saved through any context, by type and id. EagerLoad fills a
    /// type's whole set on a background thread, so every member takes the same lock.
    /// </summary>
    public static class EntityCache
    {
        private static readonly object syncRoot = new object();

        /// <summary>One entry per entity type.</summary>
        public static List<EntityTypeCache> cachedEntities = new List<EntityTypeCache>();

        /// <summary>The types whose eager load has started; a type in it is not loaded again.</summary>
        public static List<Type> eagerLoadedTypes = new List<Type>();

        /// <summary>The pause in milliseconds after each entity an eager load reads, for the tests.</summary>
        public static int sleep;

        /// <summary>
        /// Caches the entity under the id, replacing what was there.
        /// </summary>
        public static void Add(Type entityType, Guid id, object entity)
        {
            lock (syncRoot)
            {
                var cache = GetOrCreate(entityType);
                cache.entities[id] = entity;
                MarkChanged(cache, id);
            }
        }

        /// <summary>
        /// Caches the updated entity under the id.
        /// </summary>
        public static void Update(Type entityType, Guid id, object entity)
        {
            Add(entityType, id, entity);
        }

        /// <summary>
        /// Drops the entity with the id, if it is cached.
        /// </summary>
        public static void Remove(Type entityType, Guid id)
        {
            lock (syncRoot)
            {
                var cache = GetOrCreate(entityType);
                cache.entities.Remove(id);
                MarkChanged(cache, id);
            }
        }

        /// <summary>
        /// Returns the cached entity, or default when it is not cached.
        /// </summary>
        public static T GetById<T>(Guid id)
        {
            lock (syncRoot)
            {
                var cache = Find(typeof(T));
                object entity;
                return cache != null && cache.entities.TryGetValue(id, out entity) ? (T)entity : default(T);
            }
        }

        /// <summary>
        /// Returns every entity of the type once its eager load has finished, else null: a cache
        /// that holds only some of them does not answer.
        /// </summary>
        public static IList<T> GetAll<T>()
        {
            lock (syncRoot)
            {
                var cache = Find(typeof(T));
                if (cache == null || cache.IsDirty || !cache.IsComplete)
                {
                    return null;
                }

                return cache.entities.Values.Cast<T>().ToList();
            }
        }

        /// <summary>
        /// Reads every stored entity of the type on a background thread, unless the type's load has
        /// already started. The type's entry is dirty until it is done, and entities added, updated
        /// or removed meanwhile are kept as they are.
        /// </summary>
        public static void EagerLoad<T>()
        {
            EntityTypeCache cache;
            lock (syncRoot)
            {
                if (eagerLoadedTypes == null)
                {
                    eagerLoadedTypes = new List<Type>();
                }

                if (eagerLoadedTypes.Contains(typeof(T)))
                {
                    return;
                }

                eagerLoadedTypes.Add(typeof(T));
                cache = GetOrCreate(typeof(T));
                cache.IsDirty = true;
            }

            ThreadPool.QueueUserWorkItem(x => Load<T>(cache));
        }

        private static void Load<T>(EntityTypeCache cache)
        {
            try
            {
                var serialiser = new Serialiser();
                foreach (var serialisedEntity in new FileManager().LoadFiles<T>())
                {
                    var entity = serialiser.Deserialise<T>(serialisedEntity);
                    var id = ((IRapidEntity)entity).Id;
                    lock (syncRoot)
                    {
                        if (!cache.changedIds.Contains(id) && !cache.entities.ContainsKey(id))
                        {
                            cache.entities[id] = entity;
                        }
                    }

                    Thread.Sleep(sleep);
                }

                cache.IsComplete = true;
            }
            finally
            {
                lock (syncRoot)
                {
                    cache.changedIds.Clear();
                    cache.IsDirty = false;
                }
            }
        }

        private static void MarkChanged(EntityTypeCache cache, Guid id)
        {
            if (cache.IsDirty)
            {
                cache.changedIds.Add(id);
            }
        }

        private static EntityTypeCache Find(Type entityType)
        {
            return cachedEntities.FirstOrDefault(x => x.EntityType == entityType);
        }

        private static EntityTypeCache GetOrCreate(Type entityType)
        {
            var cache = Find(entityType);
            if (cache == null)
            {
                cache = new EntityTypeCache(entityType);
                cachedEntities.Add(cache);
            }

            return cache;
        }
    }
}
