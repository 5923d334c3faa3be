/*
 * Tests the queue-then-save cycle of RapidRepository through RapidContext.CurrentContext.
 * Initialise queues a delete for each FakeEntity the repository returns and saves, so each test
 * starts from an empty store. The first test clears EntityCache.cachedEntities between saving and
 * reading, so values must come back from the stored files. The second test edits
 * context.operationRequests directly, to show that queued requests have no effect before
 * SaveChanges and that removed requests are never applied.
 */
using System.Linq;
using Microsoft.Silverlight.Testing;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using RapidRepository.Cache;
using RapidRepository.Context;

namespace RapidRepository.Tests.Tests.Repository
{
    /// <summary>
    /// Drives the repository as the phone app does: changes are queued, then saved to the files.
    /// </summary>
    [TestClass]
    public class RapidRepositoryTests : SilverlightTest
    {
        private RapidRepository<FakeEntity> repository;

        [TestInitialize]
        public void Initialise()
        {
            repository = new RapidRepository<FakeEntity>();
            foreach (var existingItem in repository.GetAll())
            {
                repository.Delete(existingItem);
            }
            // The deletes above are only queued; this call applies them.
            RapidContext.CurrentContext.SaveChanges();
        }

        [TestMethod]
        public void AddUpdateDelete_ObjectGraphReadBackFromFiles()
        {
            var entity = new FakeEntity
                {
                    Property = "test",
                    SubEntity = new FakeSubEntity { Property = "sub" },
                    MyImage = new byte[] { 12, 23, 34 }
                };
            entity.PropertyList.Add("item");
            repository.Add(entity);
            RapidContext.CurrentContext.SaveChanges();

            // With the cache cleared the entity can only come back from its file.
            EntityCache.cachedEntities.Clear();
            var saved = repository.GetById(entity.Id);
            // A different instance proves the entity was deserialised and not returned from the
            // cache.
            Assert.AreNotSame(entity, saved);
            Assert.AreEqual("test", saved.Property);
            Assert.AreEqual("item", saved.PropertyList.Single());
            Assert.AreEqual("sub", saved.SubEntity.Property);
            // The byte array is compared element by element: 12, 23, 34.
            CollectionAssert.AreEqual(entity.MyImage, saved.MyImage);

            saved.Property = "updated";
            repository.Update(saved);
            RapidContext.CurrentContext.SaveChanges();
            // Cleared again so that the updated value is read from the file.
            EntityCache.cachedEntities.Clear();
            Assert.AreEqual("updated", repository.GetById(entity.Id).Property);

            repository.Delete(entity.Id);
            RapidContext.CurrentContext.SaveChanges();
            Assert.IsFalse(repository.Exists(entity.Id));
        }

        [TestMethod]
        public void OperationRequests_QueuedUntilSaveChanges_DeletedRequestsDropped()
        {
            var context = RapidContext.CurrentContext;
            repository.Add(new FakeEntity { Property = "dropped" });
            repository.Add(new FakeEntity { Property = "kept" });
            // Both adds are still only queued, so nothing is stored yet.
            Assert.AreEqual(0, repository.GetAll().Count);

            // Index 0 is the first request queued, the "dropped" add.
            context.DeleteOperationRequest(context.operationRequests[0]);
            context.SaveChanges();
            var saved = repository.GetAll().Single();
            Assert.AreEqual("kept", saved.Property);

            repository.Delete(saved);
            // Discarding the queued delete means the save leaves the kept entity in place.
            context.DeleteAllOperationRequests();
            context.SaveChanges();
            Assert.IsTrue(repository.Exists(saved.Id));
        }
    }
}
