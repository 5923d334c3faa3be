using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.Silverlight.Testing;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using RapidRepository.Cache;
using RapidRepository.Context;

namespace RapidRepository.Tests.Tests.Cache
{
    /// <summary>
    /// Checks that a background eager load does not overwrite edits or bring back deletions made
    /// while it runs. EntityCache state is static and shared, so each test resets it before and
    /// after.
    /// </summary>
    [TestClass]
    public class EntityCacheTests : SilverlightTest
    {
        private RapidRepository<FakeEntity> repository;

        [TestInitialize]
        public void Initialise()
        {
            repository = new RapidRepository<FakeEntity>();

            var results = repository.GetAll();
            foreach (var item in results)
            {
                repository.Delete(item);
            }

            RapidContext.CurrentContext.SaveChanges();

            // eagerLoadedTypes may be null. Clearing it stops one test's eager load from carrying
            // over into the next.
            if (EntityCache.eagerLoadedTypes != null)
            {
                EntityCache.eagerLoadedTypes.Clear();
            }
        }

        [TestCleanup]
        public void Cleanup()
        {
            //clean the repository
            var results = repository.GetAll();
            foreach (var item in results)
            {
                repository.Delete(item);
            }

            RapidContext.CurrentContext.SaveChanges();

            if (EntityCache.eagerLoadedTypes != null)
            {
                EntityCache.eagerLoadedTypes.Clear();
            }
        }

        [TestMethod]
        [Tag("A")]
        public void EagerLoad_EntityUpdatedBeforeEagerLoadCompletes_UpdatedValuesPreserved()
        {
            List<FakeEntity> entities = SaveEntities();
            var id = entities[0].Id;

            //test vars - makes this a little bit more reliable
            EntityCache.sleep = 30;

            // The edits below are meant to happen while this load is still in progress.
            EntityCache.EagerLoad<FakeEntity>();

            //when eager load has fired update the properties on an entity
            FakeEntity entity = repository.GetById(id);
            entity.Property = "UpdatedString";
            repository.Update(entity);
            RapidContext.CurrentContext.SaveChanges();

            //now wait for eager load to complete
            var cache = EntityCache.cachedEntities.Where(x => x.EntityType == typeof(FakeEntity)).First();

            // This busy-waits on IsDirty with no timeout. If the flag never clears, the test hangs
            // rather than fails.
            while (cache.IsDirty)
            {
                Thread.Sleep(100);
            }

            //check that cache is not populated with eager loaded results
            var results = repository.GetById(id); //should have updated properties
            // This passes only if the saved update wins over the older copy read by the eager
            // load.
            Assert.AreEqual("UpdatedString", results.Property);
        }

        [TestMethod]
        [Tag("b")]
        public void EagerLoad_EntityDeletedBeforeEagerLoadCompletes_DeletedEntityNotReloaded()
        {
            List<FakeEntity> entities = SaveEntities();
            var id = entities[0].Id;

            //test vars - makes this a little bit more reliable
            EntityCache.sleep = 30;

            EntityCache.EagerLoad<FakeEntity>();

            //when eager load has fired delete the entity
            FakeEntity entity = repository.GetById(id);
            repository.Delete(entity);
            RapidContext.CurrentContext.SaveChanges();

            //now wait for eager load to complete
            var cache = EntityCache.cachedEntities.Where(x => x.EntityType == typeof(FakeEntity)).First();

            while (cache.IsDirty)
            {
                Thread.Sleep(100);
            }

            //check that cache is not populated with eager loaded results
            var results = repository.Exists(id);
            Assert.IsFalse(results);
        }

        private List<FakeEntity> SaveEntities()
        {
            var entities = new List<FakeEntity>();
            for (int i = 0; i < 25; i++)
            {
                var item = new FakeEntity { Property = string.Format("Property{0}", i.ToString()) };
                entities.Add(item);
                repository.Add(item);
            }

            // The records are saved before the cache is cleared, so any reload has to read them
            // back from storage.
            RapidContext.CurrentContext.SaveChanges();

            //clear the cached entities
            EntityCache.cachedEntities.Clear();

            return entities;
        }
    }
}
