// Stand-in for the Java interop types of Mono.Android: a Java object, a Java string and the
// attribute that exports a method to Java (and so to a WebView's script) under a name.
using System;

namespace Java.Lang
{
    public class Object
    {
    }

    public class String : Object
    {
        readonly string value;

        public String(string value)
        {
            this.value = value;
        }

        public override string ToString() => value;
    }
}

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
