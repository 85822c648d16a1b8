// Stand-in for the Android OS: contexts, activities and services with the lifecycle that the
// stand-in phone runs, permissions (the phone grants every one asked), toasts and notifications
// (printed when they happen).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800
    }

    public enum ScreenOrientation
    {
        Portrait = 1
    }
}

namespace Android.Util
{
    public class DisplayMetrics
    {
    }
}

namespace Android.Content.Res
{
    public class Configuration
    {
        /// <summary>The user's text size; the phone's system setting is 1.</summary>
        public float FontScale { get; set; } = 1;

        public void SetToDefaults()
        {
            FontScale = 1;
        }

        public void SetTo(Configuration other)
        {
            FontScale = other.FontScale;
        }
    }

    public class Resources
    {
        internal Resources(Configuration configuration)
        {
            Configuration = configuration;
        }

        public Configuration Configuration { get; private set; }

        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        /// <summary>
        /// Keeps the given object itself and ignores the metrics, whereas Android copies the values
        /// into its own configuration.
        /// </summary>
        public void UpdateConfiguration(Configuration config, Android.Util.DisplayMetrics metrics)
        {
            Configuration = config;
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x4000000,
        SingleTop = 0x20000000
    }

    public class Intent
    {
        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Type Component { get; }

        public ActivityFlags Flags { get; private set; }

        public Dictionary<string, string> Extras { get; } = new Dictionary<string, string>();

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            Extras[name] = value;
            return this;
        }
    }

    public class Context
    {
        private Resources resources;

        internal Context(Configuration configuration)
        {
            resources = new Resources(configuration);
        }

        protected Context()
        {
        }

        public virtual Resources Resources => resources;

        public Context CreateConfigurationContext(Configuration overrideConfiguration)
        {
            return new Context(overrideConfiguration);
        }

        /// <summary>
        /// Only "notification" gives a service in this stub, and every other name gives null,
        /// unlike Android, which returns managers for many names such as "alarm" or "connectivity".
        /// </summary>
        public object GetSystemService(string name)
        {
            return name == "notification" ? NotificationManager.Instance : null;
        }

        public Permission CheckSelfPermission(string permission)
        {
            return ActivityManager.IsGranted(permission) ? Permission.Granted : Permission.Denied;
        }

        public void StartActivity(Type type)
        {
            ActivityManager.StartActivity(type);
        }

        public void StartService(Intent service)
        {
            ActivityManager.StartService(service);
        }

        /// <summary>
        /// This is the same as StartService in this stub, unlike Android 8 and later, which stops
        /// the app if the service does not call StartForeground within a few seconds.
        /// </summary>
        public void StartForegroundService(Intent service)
        {
            ActivityManager.StartService(service);
        }

        public virtual bool StopService(Intent name)
        {
            return ActivityManager.StopService(name.Component);
        }
    }

    public class ContextWrapper : Context
    {
        private Context baseContext;

        public override Resources Resources => baseContext.Resources;

        protected internal virtual void AttachBaseContext(Context @base)
        {
            baseContext = @base;
        }
    }
}

namespace Android.App
{
    using Android.Content;

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
    }

    public class Application : ContextWrapper
    {
        /// <summary>The application's context, with the phone's system configuration.</summary>
        public static Context Context { get; } = new Context(new Configuration());
    }

    public class Activity : ContextWrapper
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public void Finish()
        {
            ActivityManager.Finish(this);
        }

        /// <summary>
        /// Only OnCreate runs here, always with a null bundle, whereas Android goes on to call
        /// OnStart and OnResume.
        /// </summary>
        internal void PerformCreate()
        {
            OnCreate(null);
        }

        internal void PerformDestroy()
        {
            OnDestroy();
        }
    }

    public enum StartCommandResult
    {
        NotSticky = 2
    }

    [Flags]
    public enum StartCommandFlags
    {
    }

    public enum StopForegroundFlags
    {
        Remove = 1
    }

    public abstract class Service : ContextWrapper
    {
        private int foregroundId;

        public abstract IBinder OnBind(Intent intent);

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            return StartCommandResult.NotSticky;
        }

        public virtual void OnTaskRemoved(Intent rootIntent)
        {
        }

        public virtual void OnDestroy()
        {
        }

        /// <summary>
        /// On Android 8 and later, a notification whose channel was not created is only dropped and
        /// printed here, where Android crashes the app for a bad foreground notification.
        /// </summary>
        public void StartForeground(int id, Notification notification)
        {
            foregroundId = id;
            NotificationManager.Instance.Notify(id, notification);
        }

        public void StopForeground(bool removeNotification)
        {
            if (removeNotification)
            {
                NotificationManager.Instance.Cancel(foregroundId);
            }
        }

        public void StopForeground(StopForegroundFlags flags)
        {
            StopForeground(flags == StopForegroundFlags.Remove);
        }

        public void StopSelf()
        {
            ActivityManager.StopService(GetType());
        }
    }

    public enum NotificationImportance
    {
        High = 4
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Importance = importance;
        }

        public string Id { get; }
        public NotificationImportance Importance { get; set; }
        public bool Lights { get; private set; }
        public bool Vibration { get; private set; }
        public long[] VibrationPattern { get; private set; }

        public void EnableLights(bool lights)
        {
            Lights = lights;
        }

        public void EnableVibration(bool vibration)
        {
            Vibration = vibration;
        }

        public void SetVibrationPattern(long[] pattern)
        {
            VibrationPattern = pattern;
        }
    }

    public class Notification
    {
        internal string Title;
        internal string ChannelId;
    }

    public class NotificationManager
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        private readonly Dictionary<string, NotificationChannel> channels = new Dictionary<string, NotificationChannel>();
        private readonly Dictionary<int, Notification> shown = new Dictionary<int, Notification>();

        /// <summary>
        /// Replaces any channel with the same id, whereas Android keeps an existing channel's
        /// settings and only updates its name and description or lowers its importance.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
            channels[channel.Id] = channel;
        }

        internal void Notify(int id, Notification notification)
        {
            // From Android 8 on, a notification shows only in a channel that the app has created.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O && (notification.ChannelId == null || !channels.ContainsKey(notification.ChannelId)))
            {
                Console.WriteLine("notification dropped: no channel " + notification.ChannelId);
                return;
            }
            shown[id] = notification;
            Console.WriteLine("notification: " + notification.Title);
        }

        internal void Cancel(int id)
        {
            if (shown.TryGetValue(id, out Notification notification))
            {
                shown.Remove(id);
                Console.WriteLine("notification removed: " + notification.Title);
            }
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x8000000
    }

    public class PendingIntent
    {
        private PendingIntent(Intent intent)
        {
            Intent = intent;
        }

        public Intent Intent { get; }

        /// <summary>
        /// The requestCode and flags are ignored, so every call gives a new PendingIntent, whereas
        /// Android matches an existing one by request code and intent and applies flags such as
        /// UpdateCurrent.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(intent);
        }
    }

    /// <summary>
    /// The phone's system side: the activity stack, the running services and the granted
    /// permissions. Lifecycle calls arrive on the main thread after the call that asks for them.
    /// </summary>
    internal static class ActivityManager
    {
        private static readonly HashSet<string> granted = new HashSet<string>();
        private static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        private static int startId;

        public static List<Activity> Activities { get; } = new List<Activity>();

        public static void StartActivity(Type type)
        {
            MainLooper.Post(() =>
            {
                var activity = (Activity)Activator.CreateInstance(type);
                activity.AttachBaseContext(Application.Context);
                Activities.Add(activity);
                activity.PerformCreate();
            });
        }

        public static void Finish(Activity activity)
        {
            MainLooper.Post(() =>
            {
                if (Activities.Remove(activity))
                {
                    activity.PerformDestroy();
                }
            });
        }

        public static void StartService(Intent intent)
        {
            MainLooper.Post(() =>
            {
                if (!services.TryGetValue(intent.Component, out Service service))
                {
                    service = (Service)Activator.CreateInstance(intent.Component);
                    service.AttachBaseContext(Application.Context);
                    services[intent.Component] = service;
                }
                // Here startId counts across all services, whereas Android numbers start requests
                // per service.
                service.OnStartCommand(intent, 0, ++startId);
            });
        }

        public static bool StopService(Type type)
        {
            if (!services.TryGetValue(type, out Service service))
            {
                return false;
            }
            services.Remove(type);
            MainLooper.Post(service.OnDestroy);
            return true;
        }

        // Android grants reading the storage with writing it.
        public static bool IsGranted(string permission)
        {
            return granted.Contains(permission)
                || (permission == "android.permission.READ_EXTERNAL_STORAGE" && granted.Contains(Manifest.Permission.WriteExternalStorage));
        }

        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            // Grants even permissions that the app's manifest does not declare, where Android
            // denies those without asking.
            granted.UnionWith(permissions);
            Console.WriteLine("permissions granted: " + string.Join(", ", permissions.Select(p => p.Substring(p.LastIndexOf('.') + 1))));
            var results = permissions.Select(p => Permission.Granted).ToArray();
            MainLooper.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}

namespace Android.Support.V4.App
{
    using Android.App;
    using Android.Content;

    public static class ActivityCompat
    {
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            ActivityManager.RequestPermissions(activity, permissions, requestCode);
        }
    }

    public static class NotificationCompat
    {
        public class Builder
        {
            private readonly Notification notification = new Notification();

            public Builder(Context context, string channelId)
            {
                notification.ChannelId = channelId;
            }

            public int SmallIcon { get; private set; }
            public bool Ongoing { get; private set; }
            public PendingIntent ContentIntent { get; private set; }
            public int Priority { get; private set; }

            public Builder SetContentTitle(string title)
            {
                notification.Title = title;
                return this;
            }

            public Builder SetSmallIcon(int icon)
            {
                SmallIcon = icon;
                return this;
            }

            public Builder SetOngoing(bool ongoing)
            {
                Ongoing = ongoing;
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent)
            {
                ContentIntent = intent;
                return this;
            }

            public Builder SetPriority(int priority)
            {
                Priority = priority;
                return this;
            }

            public Builder SetChannelId(string channelId)
            {
                notification.ChannelId = channelId;
                return this;
            }

            /// <summary>
            /// Returns the same object on every call, so setters used after Build change
            /// notifications already built, whereas NotificationCompat builds a new one.
            /// </summary>
            public Notification Build()
            {
                return notification;
            }
        }
    }
}

namespace Android.Widget
{
    using Android.Content;

    public enum ToastLength
    {
        Short,
        Long
    }

    public class Toast
    {
        private readonly string text;

        private Toast(string text)
        {
            this.text = text;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text);
        }

        public void Show()
        {
            Console.WriteLine("toast: " + text);
        }
    }
}
