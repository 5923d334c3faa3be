/*
 * Converts entities to and from JSON with DataContractJsonSerializer, building a new serializer
 * and memory stream for every call.
 */
namespace RapidRepository.Database
{
    using System;
    using System.IO;
    using RapidRepository.DbC;
    using System.Runtime.Serialization.Json;
    using System.Text;
    
    public class Serialiser:ISerialiser
    {

        public string Serialise(Type type, object objectToSerialise)
        {
            Contract.Requires("type", type != null);
            Contract.Requires("objectToSerialise", objectToSerialise != null);

            // The data contract follows the type argument, which RapidContext takes from the
            // request's EntityType.
            var serialiser = new DataContractJsonSerializer(type);
            var stream = new MemoryStream();
            serialiser.WriteObject(stream, objectToSerialise);
            // The written bytes are decoded as UTF-8 into the returned string.
            var result = Encoding.UTF8.GetString(stream.ToArray(), 0, (int)stream.Length);
            stream.Dispose();

            return result;
        }

        public TEntity Deserialise<TEntity>(string stringToDeseralise)
        {
            Contract.Requires("stringToDeseralise", !string.IsNullOrEmpty(stringToDeseralise));
            // TEntity needs a public parameterless constructor; this instance is then replaced by
            // the one ReadObject returns.
            TEntity result = Activator.CreateInstance<TEntity>();

            var inputStream = new MemoryStream(Encoding.Unicode.GetBytes(stringToDeseralise));
            var deserialiser = new DataContractJsonSerializer(typeof(TEntity));
            result = (TEntity)deserialiser.ReadObject(inputStream);
            inputStream.Close();
            inputStream.Dispose();

            return result;
        }
    }
}
