/*
 * The projection type that the view tests map FakeEntity instances into.
 */
using System;

namespace RapidRepository.Tests.Tests
{
    public class FakeView : IRapidView
    {
        public string Property { get; set; }

        public byte[] MyImage { get; set; }

        public Guid Id { get; set; }
    }
}
