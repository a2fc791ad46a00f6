// Stands in for android.content.Context: the app's resources and its content resolver.
namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public Android.Content.Res.Resources Resources { get; } = new Android.Content.Res.Resources();

        public ContentResolver ContentResolver { get; } = new ContentResolver();
    }
}
