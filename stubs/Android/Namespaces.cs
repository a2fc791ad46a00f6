// Stands in for namespaces that QuavoDor.Droid's MainActivity and HybridWebViewRenderer import but
// use nothing from: Android.Runtime, Android.Widget, Android.Graphics.Drawables (Mono.Android) and
// Lottie.Forms.Droid (the Lottie animation package for Forms on Android). A namespace exists only
// with a type in it, so each holds one empty internal class.
namespace Android.Runtime
{
    static class NamespaceAnchor
    {
    }
}

namespace Android.Widget
{
    static class NamespaceAnchor
    {
    }
}

namespace Android.Graphics.Drawables
{
    static class NamespaceAnchor
    {
    }
}

namespace Lottie.Forms.Droid
{
    static class NamespaceAnchor
    {
    }
}
