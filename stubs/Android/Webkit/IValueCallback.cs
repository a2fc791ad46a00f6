// Stands in for android.webkit.ValueCallback: receives the JSON text of an evaluated script.
namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }
}
