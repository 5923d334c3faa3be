/*
 * Checks the two OperationRequest constructors, one taking an entity and one taking only an id. A
 * null entity or a null type must raise ArgumentException. Otherwise each test builds a request
 * for Add, Update or Delete and asserts that Entity, EntityId, EntityType and OperationRequestType
 * come back as expected. Every test creates its own objects, so the tests share no state and may
 * run in any order.
 */
using System;
using System.IO.IsolatedStorage;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Microsoft.Silverlight.Testing;
using RapidRepository;
using RapidRepository.Context;

namespace RapidRepository.Tests.Tests.Context
{
    [TestClass]
    public class OperationRequestTests : SilverlightTest
    {
        [TestMethod]
        [ExpectedException(typeof(ArgumentException))]
        public void Constructor_NullEntity_ThrowsException()
        {
            // Only the entity is null here and the type and operation are valid, so the
            // ArgumentException can only come from the entity check; the variable is never read.
            var item = new OperationRequest(null, typeof(FakeEntity), OperationRequestType.Add);
        }

        [TestMethod]
        [ExpectedException(typeof(ArgumentException))]
        public void Constructor_NullEntityType_ThrowsException()
        {
            // Mirrors the test above: the entity is valid and the type is null, so only the type
            // check can raise the exception.
            var item = new OperationRequest(new FakeEntity(), null, OperationRequestType.Add);
        }

        [TestMethod]
        public void Constructor_AddWithEntity_PopulatesProperties()
        {
            var entity = new FakeEntity();
            var item = new OperationRequest(entity, typeof(FakeEntity), OperationRequestType.Add);

            Assert.IsNotNull(item);
            Assert.AreEqual(entity, item.Entity);
            // For an Add the request's id is expected to be Guid.Empty; the entity's Id is not set
            // in this test.
            Assert.AreEqual(Guid.Empty, item.EntityId);
            Assert.AreEqual(typeof(FakeEntity), item.EntityType);
            Assert.AreEqual(OperationRequestType.Add, item.OperationRequestType);
        }

        [TestMethod]
        public void Constructor_UpdateWithEntity_PopulatesProperties()
        {
            // The entity gets a fresh Guid so that a correct EntityId can't match Guid.Empty by
            // chance.
            var entity = new FakeEntity { Id = Guid.NewGuid() };
            var item = new OperationRequest(entity, typeof(FakeEntity), OperationRequestType.Update);

            Assert.IsNotNull(item);
            Assert.AreEqual(entity, item.Entity);
            // For Update, and for Delete with an entity, EntityId must equal the entity's own Id.
            Assert.AreEqual(entity.Id, item.EntityId);
            Assert.AreEqual(typeof(FakeEntity), item.EntityType);
            Assert.AreEqual(OperationRequestType.Update, item.OperationRequestType);
        }

        [TestMethod]
        public void Constructor_DeleteWithEntity_PopulatesProperties()
        {
            var entity = new FakeEntity { Id = Guid.NewGuid() };
            var item = new OperationRequest(entity, typeof(FakeEntity), OperationRequestType.Delete);

            Assert.IsNotNull(item);
            Assert.AreEqual(entity, item.Entity);
            Assert.AreEqual(entity.Id, item.EntityId);
            Assert.AreEqual(typeof(FakeEntity), item.EntityType);
            Assert.AreEqual(OperationRequestType.Delete, item.OperationRequestType);
        }

        [TestMethod]
        public void Constructor_DeleteWithId_PopulatesProperties()
        {
            var entity = new FakeEntity { Id = Guid.NewGuid() };
            // This overload takes only the Guid, so the request carries an id and no entity;
            // Entity is expected to be null.
            var item = new OperationRequest(entity.Id, typeof(FakeEntity), OperationRequestType.Delete);

            Assert.IsNotNull(item);
            Assert.AreEqual(null, item.Entity);
            Assert.AreEqual(entity.Id, item.EntityId);
            Assert.AreEqual(typeof(FakeEntity), item.EntityType);
            Assert.AreEqual(OperationRequestType.Delete, item.OperationRequestType);
        }
    }
}
