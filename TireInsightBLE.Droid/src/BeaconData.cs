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
                string[] beacon;

                beacon = macAddr.Split(':');
                string first = Convert.ToString(int.Parse(major), 16);
                string minor_hex = Convert.ToString(int.Parse(minor), 16);

                first = first.Length == 4 ? first : first.PadLeft(4, '0');
                minor_hex = minor_hex.Length == 4 ? minor_hex : minor_hex.PadLeft(4, '0');

                string fourth = minor_hex.Substring(0, 1);

                string fourth_Bin = Convert.ToString(Convert.ToInt32(fourth, 16), 2);

                string concat3 = fourth_Bin.PadLeft(4, '0').Substring(0, 1) + first;

                string id = (beacon[5] + concat3).ToUpper();
                Console.WriteLine("===ID: {0}===", id);

                string str_t = minor_hex.Substring(0, 2);
                int int_32 = Convert.ToByte(str_t, 16) & 0x7f;
                int id_temp = int_32 - 40;

                if (id_temp == 86) id_temp = 85;

                string str_h = minor_hex.Substring(2, 2);
                int id_h = (int)(Convert.ToInt32(str_h, 16) * 2.5);


                formatList.Add(id);
                formatList.Add(id_temp.ToString());
                formatList.Add(id_h.ToString());

                return formatList;

            }

            else
            {
                return null;
            }
        }
    }
}
