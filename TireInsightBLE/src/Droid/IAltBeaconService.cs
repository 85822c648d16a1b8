using System.Collections.Generic;

namespace TireInsightBLE.Droid
{
    /// <summary>
    /// The tyre sensors' beacon scanner; the Android head's MainActivity implements it.
    /// </summary>
    public interface IAltBeaconService
    {
        void StartScaning();
        void StopScanning();
        /// <summary>The last reading: sensor ID, temperature (°C), pressure (kPa); null when nothing new.</summary>
        List<string> BeaconReceiveData();
    }
}
