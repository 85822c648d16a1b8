/*
 * Turns one beacon sighting into a tyre reading. A beacon with the one UUID tested below yields
 * three strings, in the order sensor ID, temperature, pressure, which CarInfoPage reads by those
 * indices. Any other UUID gives null.
 */
using System;
using System.Collections.Generic;

namespace TireInsightBLE.Droid
{
    public class BeaconData
    {
        public List<string> BeaconProcess(string macAddr, int rssi, string UUID, string major, string minor)
        {
            if (UUID == "b54adc00-67f9-11d9-9669-0800200c9a66")
            {
                List<string> formatList = new List<string>();
                string[] beacon = macAddr.Split(':');
                string major_hex = Convert.ToString(int.Parse(major), 16);
                string minor_hex = Convert.ToString(int.Parse(minor), 16);

                major_hex = major_hex.Length == 4 ? major_hex : major_hex.PadLeft(4, '0');
                minor_hex = minor_hex.Length == 4 ? minor_hex : minor_hex.PadLeft(4, '0');

                // The ID is the last MAC byte, then the top bit of minor, then major's four hex
                // digits. For example, major 4660 is "1234" and minor 25700 is "6464"; its first
                // digit 6 is 0110, so a MAC ending in F1 gives "F101234".
                string fourth = minor_hex.Substring(0, 1);

                string fourth_Bin = Convert.ToString(Convert.ToInt32(fourth, 16), 2);

                string concat3 = fourth_Bin.PadLeft(4, '0').Substring(0, 1) + major_hex;

                string id = (beacon[5] + concat3).ToUpper();
                Console.WriteLine("===ID: {0}===", id);

                string str_t = minor_hex.Substring(0, 2);
                // The & 0x7f drops the top bit that went into the ID. "64" is 100, so 60 °C; the
                // pressure byte "64" gives 100 × 2.5 = 250 kPa.
                int raw_temperature = Convert.ToByte(str_t, 16) & 0x7f;
                int temperature = raw_temperature - 40;

                if (temperature == 86) temperature = 85;

                string str_h = minor_hex.Substring(2, 2);
                int pressure = (int)(Convert.ToInt32(str_h, 16) * 2.5);


                formatList.Add(id);
                formatList.Add(temperature.ToString());
                formatList.Add(pressure.ToString());

                return formatList;

            }

            else
            {
                return null;
            }
        }
    }
}
