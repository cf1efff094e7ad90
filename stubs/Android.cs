// Stands in for the parts of Android (Mono.Android) that src/ uses; no Android exists here.
using Android.Content.PM;

namespace Android.App
{
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public LaunchMode LaunchMode { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }
    }

    public sealed class ApplicationAttribute : Attribute
    {
    }

    public class Activity
    {
        /// <summary>
        /// Android's Activity.OnCreate does real work, and it throws SuperNotCalledException when
        /// an override skips it. In this stub it is empty.
        /// </summary>
        protected virtual void OnCreate(OS.Bundle savedInstanceState)
        {
        }

        protected virtual void OnDestroy()
        {
        }

        /// <summary>
        /// What Android calls when it creates the activity.
        /// </summary>
        public void PerformCreate(OS.Bundle savedInstanceState) => OnCreate(savedInstanceState);

        /// <summary>
        /// What Android calls when it destroys the activity.
        /// </summary>
        public void PerformDestroy() => OnDestroy();
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        SingleTop = 1
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Build
    {
        /// <summary>
        /// The stub's SdkInt can be set. On Android, Build.VERSION.SdkInt is read-only and reports
        /// the device's API level.
        /// </summary>
        public static class VERSION
        {
            /// <summary>
            /// The stand-in phone's API level; a test may set it.
            /// </summary>
            public static int SdkInt { get; set; } = 34;
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }

    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
        }

        public bool IsApplication { get; set; }
    }
}

namespace _Microsoft.Android.Resource.Designer
{
    public class ResourceConstant
    {
    }
}
