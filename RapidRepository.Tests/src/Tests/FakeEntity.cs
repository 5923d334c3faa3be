/*
 * An entity stored by the repository in tests, with scalar, list, nested and byte-array members.
 */
using System;
using System.Collections.Generic;

namespace RapidRepository.Tests.Tests
{
    public class FakeEntity : IRapidEntity
    {
        public Guid Id { get; set; }

        public string Property { get; set; }

        public IList<string> PropertyList { get; set; }

        public FakeSubEntity SubEntity { get; set; }

        public byte[] MyImage { get; set; }

        public FakeEntity()
        {
            // The list starts empty rather than null.
            PropertyList = new List<string>();
        }
    }
}
