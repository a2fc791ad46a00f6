// Stands in for android.util.DisplayMetrics: a 1080x1920 phone screen at density 3 (360x640 dp).
namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; } = 1080;

        public int HeightPixels { get; } = 1920;

        public float Density { get; } = 3f;
    }
}
