// Stands in for Android.Support.V4.Content.ContextCompat: whether the app holds a permission.
using Android.Content.PM;

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Android.Content.Context context, string permission)
        {
            return GrantedPermissions.Has(permission) ? Permission.Granted : Permission.Denied;
        }
    }
}
