namespace TireInsightBLE.Interface
{
    /// <summary>The keep-alive foreground service; the Android head implements it (AndroidNotificationHelper).</summary>
    public interface IAndroidNotification
    {
        void StartService(string NewTitle);
        void StopService();
        string ServiceTitle();
    }
}
