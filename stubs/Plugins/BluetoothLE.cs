// Stand-in for Plugin.BluetoothLE (not served by any registry): the phone's Bluetooth adapter switch.
namespace Plugin.BluetoothLE
{
    public enum AdapterStatus
    {
        PoweredOff,
        PoweredOn
    }

    public interface IAdapter
    {
        AdapterStatus Status { get; }
        void SetAdapterState(bool enable);
    }

    public static class CrossBleAdapter
    {
        public static IAdapter Current { get; } = new Adapter();

        private class Adapter : IAdapter
        {
            /// <summary>
            /// The adapter starts switched on in this stub, rather than at the phone's real state.
            /// </summary>
            public AdapterStatus Status { get; private set; } = AdapterStatus.PoweredOn;

            public void SetAdapterState(bool enable)
            {
                Status = enable ? AdapterStatus.PoweredOn : AdapterStatus.PoweredOff;
            }
        }
    }
}
