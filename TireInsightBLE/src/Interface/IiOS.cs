namespace TireInsightBLE.Interface
{
    /// <summary>Toast messages on iOS. There is no iOS head: nothing implements it here.</summary>
    public interface IiOSMsg
    {
        void ShowToast(string message, double duration = 1000);
    }

    /// <summary>The Bluetooth check on iOS. There is no iOS head: nothing implements it here.</summary>
    public interface IiOSBluetoothCheck
    {
        void CheckBluetooth();
    }
}
