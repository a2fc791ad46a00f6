// Stands in for Xamarin.Forms.Platform.Android.VisualElementRenderer: holds the element and tells
// the derived renderer when it changes.
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public abstract class VisualElementRenderer<TElement> : IVisualElementRenderer
        where TElement : VisualElement
    {
        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        /// <summary>
        /// Always null in this stub; the real renderer is itself an Android view and returns
        /// itself.
        /// </summary>
        public virtual AView View => null;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = (TElement)element;
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
