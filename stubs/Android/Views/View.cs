// Stands in for android.view.View: the base of native views (the web view here).
namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Android.Content.Context context)
        {
            Context = context;
        }

        public Android.Content.Context Context { get; }
    }
}
