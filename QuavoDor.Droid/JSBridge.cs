/*
 * Receives invokeAction calls from page script and forwards the string to the renderer's current
 * element. It holds the renderer only through a weak reference, so calls are dropped once the
 * renderer has been collected.
 */
using System;
using Java.Interop;

namespace QuavoDor.Droid
{
    public class JSBridge : Java.Lang.Object
    {
        readonly WeakReference<HybridWebViewRenderer> hybridWebViewRenderer;

        public JSBridge(HybridWebViewRenderer hybridRenderer)
        {
            hybridWebViewRenderer =
                new WeakReference<HybridWebViewRenderer>(hybridRenderer);
        }

        [Android.Webkit.JavascriptInterface]
        [Export("invokeAction")]
        public void InvokeAction(string data)
        {
            HybridWebViewRenderer hybridRenderer;

            if (hybridWebViewRenderer != null && hybridWebViewRenderer.TryGetTarget(out hybridRenderer))
            {
                hybridRenderer.Element.InvokeAction(data);
            }
        }
    }
}
