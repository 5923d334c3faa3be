namespace RapidRepository
{
    using System;
    using System.Collections.Generic;
    using RapidRepository.Context;
    using RapidRepository.DbC;
    using RapidRepository.View;

    /// <summary>
    /// Adds, updates and deletes entities of one type through the current context, where they wait
    /// until SaveChanges, and reads them and their views.
    /// </summary>
    public class RapidRepository<TEntity> where TEntity : IRapidEntity
    {
        /// <summary>
        /// Queues the entity to be added; SaveChanges gives it its Id.
        /// </summary>
        public virtual TEntity Add(TEntity entity)
        {
            RapidContext.CurrentContext.AddOperationRequest(new OperationRequest(entity, typeof(TEntity), OperationRequestType.Add));
            return entity;
        }

        /// <summary>
        /// Queues the entity to be saved under its Id.
        /// </summary>
        public virtual TEntity Update(TEntity entity)
        {
            RapidContext.CurrentContext.AddOperationRequest(new OperationRequest(entity, typeof(TEntity), OperationRequestType.Update));
            return entity;
        }

        /// <summary>
        /// Queues the entity with the id to be deleted.
        /// </summary>
        public virtual void Delete(Guid id)
        {
            RapidContext.CurrentContext.AddOperationRequest(new OperationRequest(id, typeof(TEntity), OperationRequestType.Delete));
        }

        /// <summary>
        /// Queues the entity to be deleted.
        /// </summary>
        public virtual void Delete(TEntity entity)
        {
            RapidContext.CurrentContext.AddOperationRequest(new OperationRequest(entity, typeof(TEntity), OperationRequestType.Delete));
        }

        /// <summary>
        /// Returns the saved entity with the id.
        /// </summary>
        public TEntity GetById(Guid id)
        {
            return RapidContext.CurrentContext.GetById<TEntity>(id);
        }

        /// <summary>
        /// Returns every saved entity of the type.
        /// </summary>
        public IList<TEntity> GetAll()
        {
            return RapidContext.CurrentContext.GetAll<TEntity>();
        }

        /// <summary>
        /// Tells whether an entity with the id is saved.
        /// </summary>
        public bool Exists(Guid id)
        {
            return RapidContext.CurrentContext.Exists<TEntity>(id);
        }

        /// <summary>
        /// Returns the rows of the registered view.
        /// </summary>
        public IList<TView> Query<TView>() where TView : IRapidView
        {
            return RapidContext.CurrentContext.Query<TEntity, TView>();
        }

        /// <summary>
        /// Registers a view of this entity type, replacing an earlier one of the same view type.
        /// </summary>
        public static RapidView<TEntity, TView> AddView<TView>(Func<TEntity, TView> map) where TView : IRapidView
        {
            Contract.Requires("map", map != null);
            var view = new RapidView<TEntity, TView>(map);
            RapidContext.rapidViews[typeof(TView)] = view;
            return view;
        }

        /// <summary>
        /// Rebuilds the view's stored rows from every saved entity.
        /// </summary>
        public static void SynchroniseView<TView>() where TView : IRapidView
        {
            RapidContext.CurrentContext.SynchroniseView<TEntity, TView>();
        }
    }
}
