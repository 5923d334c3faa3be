/*
 * Queues add, update and delete requests and applies them in one batch in SaveChanges. Each
 * request is written through the file manager and serialiser, mirrored in the static EntityCache
 * and then passed to every registered view. Reads try the cache first and otherwise deserialise
 * stored files, caching what they load. CurrentContext exposes one shared instance, and the view
 * registry is static, so it is shared by every instance. Nothing reaches storage until SaveChanges
 * runs.
 */
namespace RapidRepository.Context
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using RapidRepository.Database;
    using RapidRepository.DbC;
    using RapidRepository.Cache;
    using RapidRepository.View;
    
    public class RapidContext
    {
        private static object syncRoot = new object();
        private static RapidContext context = null;

        private IFileManager fileManager;
        private ISerialiser serialiser;

        public RapidContext() : this(new FileManager(), new Serialiser())
        {
        }

        /// <summary>
        /// Pending requests, run in insertion order by SaveChanges and emptied afterwards; the list
        /// is public, so code that adds to it directly bypasses the null check in
        /// AddOperationRequest.
        /// </summary>
        public List<OperationRequest> operationRequests = new List<OperationRequest>();

        /// <summary>
        /// The registered views by view type, shared by every context.
        /// </summary>
        public static Dictionary<Type, RapidView> rapidViews = new Dictionary<Type, RapidView>();

        /// <summary>
        /// Both collaborators are required; a null one fails the contract with ArgumentException.
        /// </summary>
        public RapidContext(IFileManager fileManager, ISerialiser serialiser)
        {
            Contract.Requires("fileManager", fileManager != null);
            Contract.Requires("serialiser", serialiser != null);

            this.fileManager = fileManager;
            this.serialiser = serialiser;
        }

        public static RapidContext CurrentContext
        {
            get
            {
                // Double-checked: the outer test skips the lock once the instance exists, and the
                // inner test stops two threads that both saw null from each creating a context.
                if (context == null)
                {
                    lock (syncRoot)
                    {
                        if (context == null)
                        {
                            context = new RapidContext();
                        }
                    }
                }

                return context;
            }
        }

        /// <summary>
        /// Requests are handled one at a time: storage, then cache, then every registered view,
        /// before the next request starts.
        /// </summary>
        public void SaveChanges()
        {
            foreach (var operationRequest in operationRequests)
            {
                switch (operationRequest.OperationRequestType)
                {
                    case OperationRequestType.Add:
                        ((IRapidEntity)operationRequest.Entity).Id = Guid.NewGuid();
                        var serialisedAddedEntity = serialiser.Serialise(operationRequest.EntityType, operationRequest.Entity);
                        fileManager.Save(operationRequest.EntityType, ((IRapidEntity)operationRequest.Entity).Id, serialisedAddedEntity);
                        AddToCache(operationRequest.EntityType, (IRapidEntity)operationRequest.Entity);
                        break;
                    case OperationRequestType.Update:
                        var serialisedUpdatedEntity = serialiser.Serialise(operationRequest.EntityType, operationRequest.Entity);
                        // The file to overwrite is chosen by the request's EntityId, not the
                        // entity's own Id.
                        fileManager.Save(operationRequest.EntityType, operationRequest.EntityId, serialisedUpdatedEntity);
                        EntityCache.Update(operationRequest.EntityType, operationRequest.EntityId, operationRequest.Entity);
                        break;
                    case OperationRequestType.Delete:
                        // FileManager.Delete throws InvalidOperationException when the base or
                        // type folder is absent.
                        fileManager.Delete(operationRequest.EntityType, operationRequest.EntityId);
                        EntityCache.Remove(operationRequest.EntityType, operationRequest.EntityId);
                        break;
                }

                // Every view receives every request; nothing here filters by entity type.
                foreach (var rapidView in rapidViews.Values)
                {
                    rapidView.Apply(operationRequest, fileManager, serialiser);
                }
            }

            // Reached only when the loop completes; if a step throws, all requests stay queued,
            // including ones already stored.
            DeleteAllOperationRequests();
        }

        public void AddOperationRequest(OperationRequest operationRequest)
        {
            Contract.Requires("operationRequest", operationRequest != null);
            operationRequests.Add(operationRequest);
        }

        public void DeleteOperationRequest(OperationRequest operationRequest)
        {
            Contract.Requires("operationRequest", operationRequest != null);
            // Removes the first request equal to this one; a request that is not in the list is
            // ignored.
            operationRequests.Remove(operationRequest);
        }

        public void DeleteAllOperationRequests()
        {
            operationRequests.Clear();
        }

        public TEntity GetById<TEntity>(Guid id)
        {
            Contract.Requires("id", id != Guid.Empty);

            var result = EntityCache.GetById<TEntity>(id);
            if (result != null)
            {
                return result;
            }
            else
            {
                // If the type folder is missing, GetFile returns an empty string, which
                // Deserialise rejects with ArgumentException.
                var newEntity = fileManager.GetFile<TEntity>(id);
                var deserialisedEntity = serialiser.Deserialise<TEntity>(newEntity);
                // The entity is cached under its own deserialised Id; TEntity must implement
                // IRapidEntity or this cast throws.
                AddToCache(typeof(TEntity), (IRapidEntity)deserialisedEntity);
                return deserialisedEntity;
            }
        }

        public IList<TEntity> GetAll<TEntity>()
        {
            var results = EntityCache.GetAll<TEntity>();
            // The cache answers only for a type whose eager load has finished; otherwise, or when
            // it holds no entity of the type, the files are read.
            if (results != null && results.Count() > 0)
            {
                return results;
            }
            else
            {
                // Every file of the type is read and each entity is cached as it is deserialised;
                // an absent folder yields an empty list.
                var serialisedEntities = fileManager.LoadFiles<TEntity>();
                IList<TEntity> entities = new List<TEntity>();
                foreach (var serialisedEntity in serialisedEntities)
                {
                    var deserialisedEntity = serialiser.Deserialise<TEntity>(serialisedEntity);
                    entities.Add(deserialisedEntity);
                    AddToCache(typeof(TEntity), (IRapidEntity)deserialisedEntity);
                }

                return entities;
            }
        }

        /// <summary>
        /// Looks in the cache, then for the entity's file.
        /// </summary>
        public bool Exists<TEntity>(Guid id)
        {
            return EntityCache.GetById<TEntity>(id) != null || fileManager.Exists<TEntity>(id);
        }

        /// <summary>
        /// Returns the rows of the registered view TView of TEntity.
        /// </summary>
        public IList<TView> Query<TEntity, TView>() where TEntity : IRapidEntity where TView : IRapidView
        {
            return GetView<TEntity, TView>().Query(fileManager, serialiser);
        }

        /// <summary>
        /// Rebuilds the stored rows of the registered view TView from every saved TEntity.
        /// </summary>
        public void SynchroniseView<TEntity, TView>() where TEntity : IRapidEntity where TView : IRapidView
        {
            // The entity list comes from GetAll, so it may be served from the cache rather than
            // from the files.
            GetView<TEntity, TView>().Synchronise(GetAll<TEntity>(), fileManager, serialiser);
        }

        private static RapidView<TEntity, TView> GetView<TEntity, TView>() where TEntity : IRapidEntity where TView : IRapidView
        {
            // Throws KeyNotFoundException if no view is registered under TView, and
            // InvalidCastException if that view was registered for another entity type.
            return (RapidView<TEntity, TView>)rapidViews[typeof(TView)];
        }

        private static void AddToCache(Type entityType, IRapidEntity entity)
        {
            EntityCache.Add(entityType, entity.Id, entity);
        }
    }
}
