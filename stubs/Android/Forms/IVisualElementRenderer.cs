// Stands in for Xamarin.Forms.Platform.Android.IVisualElementRenderer: what the platform knows of
// a renderer: its element, its native view.
using System;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable, IDisposable
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }
}
