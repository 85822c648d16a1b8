/*
 * Keeps the app running in the background by starting an Android service in the foreground with an
 * ongoing notification. Shared code reaches AndroidNotificationHelper through the Xamarin.Forms
 * dependency registration; StartService stores the title in static state and launches DataSource,
 * whose OnStartCommand asks its own helper to build the notification and then promotes the service
 * to the foreground. Removing the app's task removes the notification, stops the service and kills
 * the process.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using TireInsightBLE.Interface;
using TireInsightBLE.Droid;

[assembly: Xamarin.Forms.Dependency(typeof(TireInsightBLE.Droid.AndroidNotificationHelper))]

namespace TireInsightBLE.Droid
{
    public class AndroidNotificationHelper : IAndroidNotification
    {
        static Context context = Application.Context;
        /// <summary>
        /// Static so that the separate helper instance inside DataSource reads the title set by the
        /// instance that started the service.
        /// </summary>
        static string title = "";
        static string foregroundChannelId = "1641";


        public void StartService(string NewTitle)
        {
            title = NewTitle;
            var intent = new Intent(context, typeof(DataSource));

            // From Android O, a background start needs StartForegroundService, and the service
            // must then call StartForeground, which OnStartCommand does.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                context.StartForegroundService(intent);
            }
            else
            {
                context.StartService(intent);
            }
        }

        public void StopService()
        {
            var intent = new Intent(context, typeof(DataSource));
            context.StopService(intent);
        }


        public string ServiceTitle()
        {
            return title;
        }

        public Notification NotificationRegister()
        {


            var uiIntent = new Intent(context, typeof(MainActivity));
            uiIntent.AddFlags(ActivityFlags.SingleTop | ActivityFlags.ClearTop);
            uiIntent.PutExtra("Title", "Message");


            // UpdateCurrent replaces the extras of an existing pending intent with request code 0
            // instead of keeping stale ones.
            var pendingIntent = PendingIntent.GetActivity(context, 0, uiIntent, PendingIntentFlags.UpdateCurrent);
            var notificationBuilder = new NotificationCompat.Builder(context, foregroundChannelId)
                .SetContentTitle(title)
                .SetSmallIcon(Resource.Drawable.ic_stat_name)
                .SetOngoing(true)
                .SetContentIntent(pendingIntent)
                .SetPriority(1);


            // Notification channels exist only from Android O; this runs on every start, and
            // re-creating the same channel id does not add a second channel.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                //Notification Channel Configuration.
               NotificationChannel serviceChannel = new NotificationChannel(foregroundChannelId, "Title", NotificationImportance.High);
               serviceChannel.Importance = NotificationImportance.High;
               serviceChannel.EnableLights(true);
               serviceChannel.EnableVibration(true);
               serviceChannel.SetVibrationPattern(new long[] { 0l });

                NotificationManager manager = context.GetSystemService("notification") as NotificationManager;

                if(manager != null)
                {
                    // The channel id is attached only when the manager was found and the channel
                    // was actually created.
                    notificationBuilder.SetChannelId(foregroundChannelId);
                    manager.CreateNotificationChannel(serviceChannel);
                }

            }

            return notificationBuilder.Build();
        }



    }


    [Service()]
    public class DataSource : Service
    {
        AndroidNotificationHelper _AndroidNotificationHelper = new AndroidNotificationHelper();

        /// <summary>
        /// Notification id passed to StartForeground.
        /// </summary>
        public const int ServiceRunningNotifID = 1640;

        public override IBinder OnBind(Intent intent)
        {
            // Null means the service cannot be bound; it only runs through start calls.
            return null;
        }


        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Notification notification = _AndroidNotificationHelper.NotificationRegister();
            StartForeground(ServiceRunningNotifID, notification);
            // NotSticky: if the system kills the service, it is not restarted.
            return StartCommandResult.NotSticky;
        }

        public override void OnDestroy()
        {

            base.OnDestroy();
        }

        public override bool StopService(Intent name)
        {
            return base.StopService(name);
        }


        public override void OnTaskRemoved(Intent rootIntent)
        {
            //Stop foreground Notification Service.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {  
                // Both branches remove the notification; the flag overload exists only from
                // Android N.
                StopForeground(StopForegroundFlags.Remove);  
            }
            else
            {
                StopForeground(true);
            }
            StopSelf();
            StopService(rootIntent);
            base.OnTaskRemoved(rootIntent);
            // Ends the whole app process once the task is removed.
            Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
        }
    }
} 
