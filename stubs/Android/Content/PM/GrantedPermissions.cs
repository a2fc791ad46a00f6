// Stands in for the package manager's record of the runtime permissions the user granted the app.
// A fresh install has none.
using System.Collections.Generic;

namespace Android.Content.PM
{
    static class GrantedPermissions
    {
        static readonly HashSet<string> Granted = new HashSet<string>();

        internal static bool Has(string permission)
        {
            lock (Granted)
            {
                return Granted.Contains(permission);
            }
        }

        internal static void Grant(IEnumerable<string> permissions)
        {
            lock (Granted)
            {
                Granted.UnionWith(permissions);
            }
        }
    }
}
