/*
 * Turns entities into strings and back for storage.
 */
namespace RapidRepository.Database
{
    using System;

    public interface ISerialiser
    {
        string Serialise(Type type, object objectToSerialise);
        TEntity Deserialise<TEntity>(string stringToDeseralise);
    }
}
