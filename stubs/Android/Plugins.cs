// Stand-ins for the Android side of the plug-ins: Xamarin.Essentials' Platform, Plugin.CurrentActivity,
// Rg.Plugins.Popup's Init and Plugin.Permissions' result handler.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.App;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        private const int FirstRequestCode = 24000;
        private static readonly Dictionary<int, TaskCompletionSource<bool>> requests = new Dictionary<int, TaskCompletionSource<bool>>();
        private static int nextRequestCode = FirstRequestCode;

        /// <summary>Lets Permissions ask the activity's OS for what it needs.</summary>
        public static void Init(Activity activity, Bundle bundle)
        {
            Permissions.IsGranted = permission => activity.CheckSelfPermission(permission) == Permission.Granted;
            Permissions.Request = permissions =>
            {
                var request = new TaskCompletionSource<bool>();
                int code = nextRequestCode++;
                requests[code] = request;
                ActivityCompat.RequestPermissions(activity, permissions, code);
                return request.Task;
            };
        }

        /// <summary>Completes the Permissions request that the result answers.</summary>
        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requests.TryGetValue(requestCode, out TaskCompletionSource<bool> request))
            {
                requests.Remove(requestCode);
                request.SetResult(true);
            }
        }
    }
}

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public Activity Activity { get; private set; }

        public void Init(Activity activity, Bundle bundle)
        {
            Activity = activity;
        }
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        /// <summary>Plugin.Permissions asks for nothing in this app, so no request waits for a result.</summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>The popups are shown by the phone itself: nothing to set up.</summary>
        public static void Init(Context context, Bundle bundle)
        {
        }
    }
}
