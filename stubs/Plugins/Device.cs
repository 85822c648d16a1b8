// Stand-ins for Plugin.Permissions' app settings, Plugin.DeviceOrientation and Xamarin.Essentials'
// device calls (the served Xamarin.Essentials is a reference build whose device calls throw).
using System;
using System.Threading.Tasks;

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; } = new CrossPermissions();

        public void OpenAppSettings()
        {
            // Only prints a line here; the library's call opens the app's settings screen on the
            // device.
            Console.WriteLine("settings: app permissions");
        }
    }
}

namespace Plugin.DeviceOrientation.Abstractions
{
    public enum DeviceOrientations
    {
        Portrait
    }
}

namespace Plugin.DeviceOrientation
{
    using Plugin.DeviceOrientation.Abstractions;

    public class CrossDeviceOrientation
    {
        public static CrossDeviceOrientation Current { get; } = new CrossDeviceOrientation();

        public DeviceOrientations LockedOrientation { get; private set; }

        public void LockOrientation(DeviceOrientations orientation)
        {
            // Only records the value here; the library also locks the screen's rotation on the
            // device.
            LockedOrientation = orientation;
        }
    }
}

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        /// <summary>
        /// This stub has only Denied and Granted; Xamarin.Essentials also has other statuses, such
        /// as Unknown.
        /// </summary>
        Denied,
        Granted
    }

    public static class Permissions
    {
        // Set by Platform.Init: whether the OS holds a permission, and the OS's request for them.
        internal static Func<string, bool> IsGranted = permission => false;
        internal static Func<string[], Task> Request = permissions => Task.CompletedTask;

        public abstract class BasePermission
        {
            internal abstract string[] AndroidPermissions { get; }
        }

        public class StorageRead : BasePermission
        {
            internal override string[] AndroidPermissions => new[] { "android.permission.READ_EXTERNAL_STORAGE" };
        }

        public class Camera : BasePermission
        {
            internal override string[] AndroidPermissions => new[] { "android.permission.CAMERA" };
        }

        public class LocationWhenInUse : BasePermission
        {
            internal override string[] AndroidPermissions => new[] { "android.permission.ACCESS_FINE_LOCATION" };
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return Task.FromResult(Array.TrueForAll(new TPermission().AndroidPermissions, p => IsGranted(p)) ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        public static async Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            if (await CheckStatusAsync<TPermission>() != PermissionStatus.Granted)
            {
                await Request(new TPermission().AndroidPermissions);
            }
            return await CheckStatusAsync<TPermission>();
        }
    }

    public static class Vibration
    {
        public static void Vibrate(double duration)
        {
            // Prints the duration here; Xamarin.Essentials makes the device vibrate.
            Console.WriteLine($"vibrate: {duration} ms");
        }
    }

    public static class UnitConverters
    {
        public static double FahrenheitToCelsius(double fahrenheit)
        {
            return (fahrenheit - 32) / 1.8;
        }
    }
}
