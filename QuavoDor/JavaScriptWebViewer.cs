using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuavoDor
{
    /// <summary>
    /// A web view whose page scripts shared code can run. The platform renderer sets
    /// EvaluateJavascript; it returns the script's result as JSON text.
    /// </summary>
    public class JavaScriptWebViewer : WebView
    {
        public Func<string, Task<string>> EvaluateJavascript { get; set; }
    }
}
