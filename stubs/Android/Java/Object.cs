// Stands in for Java.Lang.Object (Mono.Android): the base of every Java-side object the app
// derives from or hands to Android (JSBridge, IValueCallback, web view interfaces).
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }
}
