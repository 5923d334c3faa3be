/*
 * Tests Serialiser through the ISerialiser interface. Serialise takes a type and an object and
 * returns a string, and Deserialise<T> turns such a string back into a T. A null type or null
 * object, and a null or empty string for Deserialise, must raise ArgumentException. The round-trip
 * test feeds Serialise's output straight into Deserialise.
 */
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Microsoft.Silverlight.Testing;
using RapidRepository.Database;

namespace RapidRepository.Tests.Tests.Database
{
    [TestClass]
    public class SerialiserTests : SilverlightTest
    {
        private ISerialiser serialiser;

        [TestInitialize]
        public void Initialise()
        {
            // A new instance is created before each test, so no test sees state left by another.
            serialiser = new Serialiser();
        }

        [TestMethod]
        [ExpectedException(typeof(ArgumentException))]
        public void Serialise_NullType_ThrowsException()
        {
            // The object is valid and only the type is null, so the exception can only come from
            // the type check.
            serialiser.Serialise(null, new object());
        }

        [TestMethod]
        [ExpectedException(typeof(ArgumentException))]
        public void Serialise_NullObjectToSerialise_ThrowsException()
        {
            serialiser.Serialise(typeof(FakeEntity), null);
        }

        [TestMethod]
        public void Serialise_ValidArguments_ReturnsSerialisedObject()
        {
            var entity = new FakeEntity { Property = "test" };

            var results = serialiser.Serialise(typeof(FakeEntity), entity);
            Assert.IsNotNull(results);
            // Only checks that the property name and its value appear in the output, not the exact
            // format.
            Assert.IsTrue(results.Contains("Property"));
            Assert.IsTrue(results.Contains("test"));
        }

        [TestMethod]
        [ExpectedException(typeof(ArgumentException))]
        public void Deserialise_NullStringToDeseralise_ThrowsException()
        {
            serialiser.Deserialise<FakeEntity>(null);
        }

        [TestMethod]
        [ExpectedException(typeof(ArgumentException))]
        public void Deserialise_EmptyStringToDeseralise_ThrowsException()
        {
            // An empty string is rejected just as null is.
            serialiser.Deserialise<FakeEntity>(string.Empty);
        }

        [TestMethod]
        public void Deserialise_ValidArguments_ReturnsObject()
        {
            var entity = new FakeEntity { Property = "test" };
            var serialisedValue = serialiser.Serialise(typeof(FakeEntity), entity);

            var results = serialiser.Deserialise<FakeEntity>(serialisedValue);

            Assert.IsNotNull(results);
            // Only Property is compared; the Id is left unset and is not checked.
            Assert.AreEqual(entity.Property, results.Property);
        }
    }
}
