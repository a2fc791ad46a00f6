// Stands in for android.content.ContentValues: a column -> value map for a provider insert.
using System.Collections.Generic;

namespace Android.Content
{
    public class ContentValues : Java.Lang.Object
    {
        internal Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

        public void Put(string key, string value)
        {
            Values[key] = value;
        }

        public void Put(string key, int value)
        {
            Values[key] = value;
        }

        public void Put(string key, long value)
        {
            Values[key] = value;
        }
    }
}
