// Stands in for android.os.Bundle: the saved state handed to OnCreate (none on a fresh start).
namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }
}
