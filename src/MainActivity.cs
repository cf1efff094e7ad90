/*
 * Android launcher activity that, when created on API level 31 or higher, checks the Bluetooth
 * scan, Bluetooth connect and fine location permissions and asks for all three together if any one
 * is missing. HasPermissions performs the check, and OnCreate decides whether to make the request.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Microsoft.Maui;

namespace NotVPR_Remote
{
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {
        /// <summary>
        /// Code that identifies this permission request to Android.
        /// </summary>
        private const int RequestBluetoothPermissionsId = 1000;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // API level 31 is Android 12, where Bluetooth scan and connect became runtime
            // permissions, so older versions skip the request.
            if ((int)Build.VERSION.SdkInt >= 31)
            {
                string[] permissions = new string[]
                {
                    Android.Manifest.Permission.BluetoothScan,
                    Android.Manifest.Permission.BluetoothConnect,
                    Android.Manifest.Permission.AccessFineLocation
                };

                if (!HasPermissions(permissions))
                {
                    ActivityCompat.RequestPermissions(this, permissions, RequestBluetoothPermissionsId);
                }
            }
        }

        /// <summary>
        /// Returns false at the first permission not granted, so one missing permission is enough
        /// to request all of them. An empty array yields true.
        /// </summary>
        private bool HasPermissions(string[] permissions)
        {
            foreach (string permission in permissions)
            {
                if (ContextCompat.CheckSelfPermission(this, permission) != Android.Content.PM.Permission.Granted)
                    return false;
            }
            return true;
        }
    }
}
