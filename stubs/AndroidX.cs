// Stands in for AndroidX.Core's permission helpers: the grants live in this process, and a request is granted as a person tapping Allow would.
using Android.App;
using Android.Content.PM;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        /// <summary>
        /// The permissions this process holds; a test may clear them.
        /// </summary>
        public static readonly HashSet<string> Granted = new();

        public static Permission CheckSelfPermission(Activity context, string permission) =>
            Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// Stands in for the system's dialog: prints the request and grants it.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Console.WriteLine($"Permission request {requestCode}: {string.Join(", ", permissions)}");
            Content.ContextCompat.Granted.UnionWith(permissions);
        }
    }
}
