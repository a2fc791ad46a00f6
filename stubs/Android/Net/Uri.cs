// Stands in for android.net.Uri: a parsed URI string (content://authority/path/segments).
namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;

        Uri(string text)
        {
            this.text = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public string LastPathSegment
        {
            get
            {
                var path = text.Split('?', '#')[0].TrimEnd('/');
                var slash = path.LastIndexOf('/');
                // Unlike Android, the segment comes back as written, without percent-decoding.
                return slash < 0 || path.Substring(0, slash).EndsWith("/") ? null : path.Substring(slash + 1);
            }
        }

        public override string ToString()
        {
            return text;
        }

        public override bool Equals(object obj)
        {
            return obj is Uri other && other.text == text;
        }

        public override int GetHashCode()
        {
            return text.GetHashCode();
        }
    }
}
