namespace RapidRepository.View
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using RapidRepository.Context;
    using RapidRepository.Database;
    using RapidRepository.DbC;

    /// <summary>
    /// Maps each entity that passes every filter to a row carrying the entity's Id. Rows are stored
    /// like entities, under the view type, and read into memory at the first query.
    /// </summary>
    public class RapidView<TEntity, TView> : RapidView
        where TEntity : IRapidEntity
        where TView : IRapidView
    {
        private readonly Func<TEntity, TView> map;
        private readonly List<Func<TEntity, bool>> filters = new List<Func<TEntity, bool>>();
        private List<TView> rows;

        internal RapidView(Func<TEntity, TView> map)
        {
            Contract.Requires("map", map != null);
            this.map = map;
        }

        /// <summary>
        /// Keeps only the entities the filter accepts; returns this view, so filters chain.
        /// </summary>
        public RapidView<TEntity, TView> AddFilter(Func<TEntity, bool> filter)
        {
            Contract.Requires("filter", filter != null);
            filters.Add(filter);
            return this;
        }

        internal override void Apply(OperationRequest operationRequest, IFileManager fileManager, ISerialiser serialiser)
        {
            if (operationRequest.EntityType != typeof(TEntity))
            {
                return;
            }

            if (operationRequest.OperationRequestType == OperationRequestType.Delete)
            {
                Remove(operationRequest.EntityId, fileManager);
                return;
            }

            var entity = (TEntity)operationRequest.Entity;
            var id = operationRequest.OperationRequestType == OperationRequestType.Add ? entity.Id : operationRequest.EntityId;
            Save(entity, id, fileManager, serialiser);
        }

        /// <summary>
        /// Returns the rows, reading the stored ones the first time.
        /// </summary>
        internal IList<TView> Query(IFileManager fileManager, ISerialiser serialiser)
        {
            if (rows == null)
            {
                rows = fileManager.LoadFiles<TView>().Select(x => serialiser.Deserialise<TView>(x)).ToList();
            }

            return rows.ToList();
        }

        /// <summary>
        /// Replaces the stored rows with those of the given entities.
        /// </summary>
        internal void Synchronise(IEnumerable<TEntity> entities, IFileManager fileManager, ISerialiser serialiser)
        {
            foreach (var row in Query(fileManager, serialiser))
            {
                Remove(row.Id, fileManager);
            }

            foreach (var entity in entities)
            {
                Save(entity, entity.Id, fileManager, serialiser);
            }
        }

        private void Save(TEntity entity, Guid id, IFileManager fileManager, ISerialiser serialiser)
        {
            if (!filters.All(x => x(entity)))
            {
                Remove(id, fileManager);
                return;
            }

            var row = map(entity);
            row.Id = id;
            fileManager.Save(typeof(TView), id, serialiser.Serialise(typeof(TView), row));
            if (rows != null)
            {
                rows.RemoveAll(x => x.Id == id);
                rows.Add(row);
            }
        }

        private void Remove(Guid id, IFileManager fileManager)
        {
            if (fileManager.Exists<TView>(id))
            {
                fileManager.Delete(typeof(TView), id);
            }

            if (rows != null)
            {
                rows.RemoveAll(x => x.Id == id);
            }
        }
    }
}
