namespace TireInsightBLE.Interface
{
    /// <summary>Toast messages; the Android head implements it (ToastMsg).</summary>
    public interface IAndroidMsg
    {
        void ShortTime(string message);
        void LongTime(string message);
    }
}
