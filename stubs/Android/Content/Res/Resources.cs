// Stands in for android.content.res.Resources: the current configuration and display metrics.
namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Configuration Configuration => new Configuration();

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();
    }
}
