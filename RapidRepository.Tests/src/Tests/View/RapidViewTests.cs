/*
 * Tests views over FakeEntity, each registered with a map expression and optional filters and then
 * read back as FakeView items through the repository's Query. Each test registers its own view and
 * seeds entities with CreateEntities. It then checks counts or contents after saves, updates,
 * deletes or an explicit SynchroniseView call. Initialise and Cleanup both delete every stored
 * FakeEntity, commit through the shared context and clear the static view registrations, so
 * neither data nor views carry over between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Microsoft.Silverlight.Testing;
using RapidRepository.Context;

namespace RapidRepository.Tests.Tests.View
{
    [TestClass, Tag("v")]
    public class RapidViewTests : SilverlightTest
    {
        /// <summary>
        /// Runs before each test and repeats Cleanup's work, so a test starts from an empty store
        /// even if an earlier run stopped before its cleanup.
        /// </summary>
        [TestInitialize]
        public void Initialise()
        {
            repository = new RapidRepository<FakeEntity>();
            foreach (var existingItem in repository.GetAll())
            {
                repository.Delete(existingItem);
            }
            // The deletions are committed through the shared context before the view registrations
            // are cleared.
            RapidContext.CurrentContext.SaveChanges();

            RapidContext.rapidViews.Clear();
        }

        [TestCleanup]
        public void Cleanup()
        {
            foreach (var itemToDelete in repository.GetAll())
            {
                repository.Delete(itemToDelete);
            }
            RapidContext.CurrentContext.SaveChanges();

            RapidContext.rapidViews.Clear();
        }

        /// <summary>
        /// Reset before every test; views are registered statically on
        /// RapidRepository&lt;FakeEntity&gt;, not on this instance.
        /// </summary>
        private RapidRepository<FakeEntity> repository;

        [TestMethod, ExpectedException(typeof (ArgumentException))]
        public void View_NullMapExpression_ThrowsException()
        {
            // A null map is expected to be rejected with ArgumentException at registration time.
            RapidRepository<FakeEntity>.AddView<FakeView>(null);
        }

        [TestMethod, ExpectedException(typeof (ArgumentException))]
        public void View_NullFilterExpression_ThrowsExpression()
        {
            // AddView returns an object whose AddFilter calls chain, and passing a null filter
            // must throw ArgumentException.
            RapidRepository<FakeEntity>.AddView<FakeView>(
                x => new FakeView
                    {
                        Property = x.Property
                    }).AddFilter(null);
        }

        [TestMethod]
        public void View_NoSavedEntities_ReturnsEmptyViewList()
        {
            RapidRepository<FakeEntity>.AddView<FakeView>(
                x => new FakeView
                    {
                        Property = x.Property
                    });

            // With the view registered but nothing saved, the query must yield an empty list, not
            // null.
            var list = repository.Query<FakeView>().ToList();
            Assert.IsNotNull(list);
            Assert.AreEqual(0, list.Count);
        }

        [TestMethod]
        public void View_HasEntities_NoFilters_ReturnsCorrectView()
        {
            RapidRepository<FakeEntity>.AddView<FakeView>(
                x => new FakeView
                    {
                        Property = x.Property
                    });
            CreateEntities(2);

            var list = repository.Query<FakeView>().ToList();
            Assert.IsNotNull(list);
            // The map sets only Property, so non-empty Ids show that the repository itself fills
            // each view item's Id from its entity.
            Assert.IsTrue(list.All(x => x.Id != Guid.Empty));
            Assert.AreEqual(2, list.Count);
        }

        [TestMethod]
        public void View_HasEntities_OneFilter_NoMatches_ReturnsEmptyViewList()
        {
            // Guid.NewGuid() gives a fresh value on each call, so this filter matches no stored
            // entity.
            RapidRepository<FakeEntity>.AddView<FakeView>(
                x => new FakeView
                    {
                        Property = x.Property
                    })
                .AddFilter(x => x.Id == Guid.NewGuid());
            CreateEntities(2);

            var list = repository.Query<FakeView>().ToList();
            Assert.IsNotNull(list);
            Assert.AreEqual(0, list.Count);
        }

        [TestMethod]
        public void View_HasEntities_OneFilter_HasMatches_ReturnsFilteredView()
        {
            // CreateEntities(2) stores TestProperty1 and TestProperty2; only the first contains
            // "1", giving one view item.
            RapidRepository<FakeEntity>.AddView<FakeView>(
                x => new FakeView
                    {
                        Property = x.Property
                    })
                .AddFilter(x => x.Property.Contains("1"));
            CreateEntities(2);

            var list = repository.Query<FakeView>().ToList();
            Assert.IsNotNull(list);
            Assert.AreEqual(1, list.Count);
        }

        [TestMethod]
        public void View_HasEntities_MultipleFilters_NoMatches_ReturnsFilteredView()
        {
            // Neither filter can match: the Guid is new per call, and no Property equals "Test"
            // exactly because every value starts with "TestProperty".
            RapidRepository<FakeEntity>.AddView<FakeView>(
                x => new FakeView
                    {
                        Property = x.Property
                    })
                .AddFilter(x => x.Id == Guid.NewGuid())
                .AddFilter(x => x.Property == "Test");
            CreateEntities(2);

            var list = repository.Query<FakeView>().ToList();
            Assert.IsNotNull(list);
            Assert.AreEqual(0, list.Count);
        }

        [TestMethod]
        public void View_HasEntities_MultipleFilters_HasMatches_ReturnsFilteredView()
        {
            // With ten entities, "1" appears only in TestProperty1 and TestProperty10, while
            // "Test" is in all ten. The expected count of 2 therefore requires an item to pass
            // every filter, not just one.
            RapidRepository<FakeEntity>.AddView<FakeView>(
                x => new FakeView
                    {
                        Property = x.Property
                    })
                .AddFilter(x => x.Property.Contains("1"))
                .AddFilter(x => x.Property.Contains("Test"));
            CreateEntities(10);

            var list = repository.Query<FakeView>().ToList();
            Assert.IsNotNull(list);
            Assert.AreEqual(2, list.Count);
        }

        [TestMethod]
        public void View_EntityUpdated_ViewUpdated()
        {
            RapidRepository<FakeEntity>.AddView<FakeView>(
                x => new FakeView
                    {
                        Property = x.Property
                    });
            var entities = CreateEntities(10);
            // entities[2] holds TestProperty3; its Id is read from the instance after SaveChanges,
            // so the test relies on the saved object carrying its assigned Id.
            var idToModify = entities[2].Id;

            const string newProperty = "MyNewValue";
            var existingItem = repository.GetById(idToModify);
            existingItem.Property = newProperty;
            repository.Update(existingItem);
            // The view item, matched by the entity's Id, is expected to show the new value once
            // this save runs.
            RapidContext.CurrentContext.SaveChanges();

            var modifiedView = repository.Query<FakeView>().Where(x => x.Id == idToModify).FirstOrDefault();
            Assert.IsNotNull(modifiedView);
            Assert.AreEqual(newProperty, modifiedView.Property);
        }

        [TestMethod]
        public void View_EntityDeleted_ViewUpdated()
        {
            RapidRepository<FakeEntity>.AddView<FakeView>(
                x => new FakeView
                    {
                        Property = x.Property
                    });
            var entities = CreateEntities(10);
            var idToModify = entities[2].Id;

            var existingItem = repository.GetById(idToModify);
            // After the delete is saved, no view item may remain with the deleted entity's Id.
            repository.Delete(existingItem);
            RapidContext.CurrentContext.SaveChanges();

            var modifiedView = repository.Query<FakeView>().Where(x => x.Id == idToModify).FirstOrDefault();
            Assert.IsNull(modifiedView);
        }

        [TestMethod]
        public void Synchronise_NoEntities_NoFilters_NoLoadedView_ViewIsSynchronised()
        {
            RapidRepository<FakeEntity>.AddView<FakeView>(
                x => new FakeView { Property = x.Property });

            // Synchronising with no stored entities must still leave a queryable, empty view.
            RapidRepository<FakeEntity>.SynchroniseView<FakeView>();

            var view = repository.Query<FakeView>();
            Assert.IsNotNull(view);
            Assert.AreEqual(0, view.Count);
        }

        [TestMethod]
        public void Synchronise_HasEntities_NoFilters_NoLoadedView_ViewIsSynchronised()
        {
            // The entities are saved before the view exists, so the two items can reach the view
            // only through SynchroniseView.
            CreateEntities(2);

            RapidRepository<FakeEntity>.AddView<FakeView>(
                x => new FakeView { Property = x.Property });

            RapidRepository<FakeEntity>.SynchroniseView<FakeView>();

            var view = repository.Query<FakeView>();
            Assert.IsNotNull(view);
            Assert.AreEqual(2, view.Count);
        }

        [TestMethod]
        public void Synchronise_HasEntities_HasFilter_NoLoadedView_ViewIsSynchronised()
        {
            CreateEntities(2);

            RapidRepository<FakeEntity>.AddView<FakeView>(
                x => new FakeView { Property = x.Property })
                .AddFilter(x => x.Property.Contains("1"));

            // Filters also apply during synchronisation: of TestProperty1 and TestProperty2, only
            // the first is kept.
            RapidRepository<FakeEntity>.SynchroniseView<FakeView>();

            var view = repository.Query<FakeView>();
            Assert.IsNotNull(view);
            Assert.AreEqual(1, view.Count);
        }

        [TestMethod]
        public void Synchronise_HasEntities_HasFilter_HasLoadedView_ViewIsSynchronised()
        {
            CreateEntities(2);

            RapidRepository<FakeEntity>.AddView<FakeView>(
                x => new FakeView {Property = x.Property})
                .AddFilter(x => x.Property.Contains("1"));

            // Querying before synchronising loads the view and finds it empty, because the
            // entities predate the registration. The sync must then refresh this already loaded
            // view.
            var originalView = repository.Query<FakeView>();
            Assert.AreEqual(0, originalView.Count);

            RapidRepository<FakeEntity>.SynchroniseView<FakeView>();

            var view = repository.Query<FakeView>();
            Assert.IsNotNull(view);
            Assert.AreEqual(1, view.Count);
        }

        /// <summary>
        /// Adds numberOfEntities entities, commits them with a single SaveChanges, and returns them
        /// in creation order so that tests can pick one by index.
        /// </summary>
        private List<FakeEntity> CreateEntities(int numberOfEntities)
        {
            var entities = new List<FakeEntity>();
            for (var i = 0; i < numberOfEntities; i++)
            {
                // Numbering starts at 1, so n entities get suffixes 1 to n; with 10,
                // TestProperty10 also contains "1", which the filter counts depend on.
                var entity = CreateEntity((i + 1).ToString());
                entities.Add(entity);

                repository.Add(entity);
            }

            RapidContext.CurrentContext.SaveChanges();

            return entities;
        }

        private static FakeEntity CreateEntity(string propertyValue)
        {
            // Every entity gets the same fixed eight-byte image so that the byte-array member is
            // stored too; Id is not set here.
            return new FakeEntity
                {
                    Property = "TestProperty" + propertyValue,
                    MyImage = new byte[] {12, 23, 34, 45, 56, 67, 78, 89}
                };
        }
    }
}
