// Stands in for Java.Interop.ExportAttribute (Mono.Android.Export): the Java name under which a
// method is exposed; the web view stand-in calls JavaScript interface methods by this name.
using System;

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
