/*
 * A plain nested object that FakeEntity holds in its SubEntity property.
 */
namespace RapidRepository.Tests.Tests
{
    public class FakeSubEntity
    {
        public string Property { get; set; }
    }
}
