// Stands in for Xamarin.Forms.Platform.Android.ViewRenderer: a renderer showing its element with
// one native view (Control), disposed with the renderer.
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View
        where TNativeView : AView
    {
        public TNativeView Control { get; private set; }

        public override AView View => Control;

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Control?.Dispose();
                Control = null;
            }
            base.Dispose(disposing);
        }
    }
}
