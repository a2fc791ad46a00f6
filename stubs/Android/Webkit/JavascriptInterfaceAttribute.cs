// Stands in for android.webkit.JavascriptInterface: marks the methods of an object added with
// AddJavascriptInterface that page script may call.
using System;

namespace Android.Webkit
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }
}
