using TireInsightBLE.Droid;
using Xunit;

namespace TireInsightBLE.Tests
{
    /// <summary>The tyre sensor's beacon format, as BeaconData decodes it.</summary>
    public class BeaconDataTests
    {
        private const string SensorUuid = "b54adc00-67f9-11d9-9669-0800200c9a66";

        [Theory]
        // major 0xA2B3, minor 0xC664: top bit 1, 0x46 - 40 = 30 °C, 0x64 * 2.5 = 250 kPa
        [InlineData("AA:BB:CC:DD:EE:f1", "41651", "50788", "F11A2B3", "30", "250")]
        // major 0x0012 is padded to four digits; minor 0x2865: top bit 0, 0 °C, 0x65 * 2.5 = 252.5, cut to 252 kPa
        [InlineData("00:00:00:00:00:07", "18", "10341", "0700012", "0", "252")]
        // minor 0xFE00: 0x7E - 40 = 86 °C is read as 85 °C
        [InlineData("00:00:00:00:00:07", "18", "65024", "0710012", "85", "0")]
        public void AReadingIsTheIdTemperatureAndPressure(string address, string major, string minor, string id, string temperature, string pressure)
        {
            var reading = new BeaconData().BeaconProcess(address, -60, SensorUuid, major, minor);

            Assert.Equal(new[] { id, temperature, pressure }, reading);
        }

        [Fact]
        public void ABeaconWithAnotherUuidIsIgnored()
        {
            Assert.Null(new BeaconData().BeaconProcess("AA:BB:CC:DD:EE:F1", -60, "b54adc00-67f9-11d9-9669-0800200c9a67", "1", "1"));
        }
    }
}
