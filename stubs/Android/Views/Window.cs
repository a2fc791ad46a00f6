// Stands in for android.view.Window and the WindowFeatures enum: the features the activity asks
// for before its content is set.
using System.Collections.Generic;

namespace Android.Views
{
    public enum WindowFeatures
    {
        ActionBar = 8,
    }

    public class Window : Java.Lang.Object
    {
        internal ISet<WindowFeatures> Features { get; } = new HashSet<WindowFeatures>();

        public bool RequestFeature(WindowFeatures featureId)
        {
            Features.Add(featureId);
            return true;
        }
    }
}
