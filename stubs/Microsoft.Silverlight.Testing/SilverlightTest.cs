// Stand-in for the phone's unit test framework (not served by any registry): the members the
// tests use. MSTest runs the tests themselves.
using System;

namespace Microsoft.Silverlight.Testing
{
    /// <summary>Base class of the phone's test classes; it adds nothing here.</summary>
    public class SilverlightTest
    {
    }

    /// <summary>Names a tag by which the runner can pick tests.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
    public class TagAttribute : Attribute
    {
        public TagAttribute(string tag)
        {
            Tag = tag;
        }

        public string Tag { get; private set; }
    }
}
