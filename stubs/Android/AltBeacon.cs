// Stand-in for the AltBeacon library (Org.Altbeacon.Beacon): it parses its beacon layouts, applies
// them to the advertisements that the phone receives, and hands the beacons of the regions being
// ranged to the range notifiers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Org.Altbeacon.Beacon
{
    public interface IBeaconConsumer
    {
        void OnBeaconServiceConnect();
    }

    public interface IRangeNotifier
    {
        void DidRangeBeaconsInRegion(ICollection<Beacon> p0, Region p1);
    }

    public class Identifier
    {
        private readonly byte[] value;

        private Identifier(byte[] value)
        {
            this.value = value;
        }

        /// <summary>A UUID, with dashes.</summary>
        public static Identifier Parse(string text)
        {
            return FromBytes(HexBytes(text.Replace("-", "")));
        }

        internal static Identifier FromBytes(byte[] bytes)
        {
            return new Identifier(bytes);
        }

        internal static byte[] HexBytes(string hex)
        {
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }

        /// <summary>16 bytes print as a UUID, 2 bytes as a decimal number, others as 0x hex.</summary>
        public override string ToString()
        {
            string hex = string.Concat(value.Select(b => b.ToString("x2")));
            if (value.Length == 16)
            {
                return hex.Insert(20, "-").Insert(16, "-").Insert(12, "-").Insert(8, "-");
            }
            if (value.Length == 2)
            {
                return ((value[0] << 8) | value[1]).ToString(CultureInfo.InvariantCulture);
            }
            return "0x" + hex;
        }

        public override bool Equals(object obj)
        {
            return obj is Identifier other && value.SequenceEqual(other.value);
        }

        public override int GetHashCode()
        {
            return value.Aggregate(17, (hash, b) => hash * 31 + b);
        }
    }

    public class Beacon
    {
        internal Beacon(IList<Identifier> identifiers, string bluetoothAddress, int rssi)
        {
            Identifiers = identifiers;
            BluetoothAddress = bluetoothAddress;
            Rssi = rssi;
        }

        internal IList<Identifier> Identifiers { get; }
        public Identifier Id1 => Identifiers.ElementAtOrDefault(0);
        public Identifier Id2 => Identifiers.ElementAtOrDefault(1);
        public Identifier Id3 => Identifiers.ElementAtOrDefault(2);
        public string BluetoothAddress { get; }
        public int Rssi { get; }
    }

    public class Region
    {
        public Region(string uniqueId, Identifier id1, Identifier id2, Identifier id3)
        {
            UniqueId = uniqueId;
            Identifiers = new[] { id1, id2, id3 };
        }

        public string UniqueId { get; }

        internal Identifier[] Identifiers { get; }

        /// <summary>A null identifier matches any value.</summary>
        internal bool Matches(Beacon beacon)
        {
            return Identifiers.Select((id, i) => id == null || id.Equals(beacon.Identifiers.ElementAtOrDefault(i))).All(match => match);
        }
    }

    public class BeaconParser
    {
        private readonly List<(int Start, int End, byte[] Value)> matches = new List<(int, int, byte[])>();
        private readonly List<(int Start, int End)> identifiers = new List<(int, int)>();
        private (int Start, int End)? power;

        /// <summary>
        /// Reads a layout such as "m:2-3=0215,i:4-19,p:24-24": m a byte range that must hold the
        /// given hex value, i an identifier's bytes, p the calibrated power byte (which must be there).
        /// </summary>
        public BeaconParser SetBeaconLayout(string layout)
        {
            foreach (string field in layout.Split(','))
            {
                string[] kindAndRange = field.Split(':');
                string[] rangeAndValue = kindAndRange[1].Split('=');
                string[] range = rangeAndValue[0].Split('-');
                int start = int.Parse(range[0], CultureInfo.InvariantCulture);
                int end = int.Parse(range[1], CultureInfo.InvariantCulture);
                switch (kindAndRange[0])
                {
                    case "m":
                        matches.Add((start, end, Identifier.HexBytes(rangeAndValue[1])));
                        break;
                    case "i":
                        identifiers.Add((start, end));
                        break;
                    case "p":
                        power = (start, end);
                        break;
                    default:
                        // Fields other than m, i and p throw here; the library's layouts also
                        // accept other field kinds, such as d for data fields.
                        throw new ArgumentException("unknown beacon layout field: " + field);
                }
            }
            return this;
        }

        /// <summary>The beacon in a manufacturer data block, or null when the layout does not match.</summary>
        internal Beacon FromScanData(byte[] data, int rssi, string bluetoothAddress)
        {
            int needed = identifiers.Select(i => i.End).Concat(matches.Select(m => m.End)).Concat(power.HasValue ? new[] { power.Value.End } : new int[0]).Max();
            if (data.Length <= needed || !matches.All(m => data.Skip(m.Start).Take(m.End - m.Start + 1).SequenceEqual(m.Value)))
            {
                return null;
            }
            var ids = identifiers.Select(i => Identifier.FromBytes(data.Skip(i.Start).Take(i.End - i.Start + 1).ToArray())).ToList();
            return new Beacon(ids, bluetoothAddress, rssi);
        }
    }

    public class BeaconManager
    {
        private static BeaconManager instance;
        private readonly List<IBeaconConsumer> consumers = new List<IBeaconConsumer>();
        private readonly List<IRangeNotifier> rangeNotifiers = new List<IRangeNotifier>();
        private readonly Dictionary<string, Region> rangedRegions = new Dictionary<string, Region>();

        /// <summary>
        /// The context is ignored here; the library uses it to reach its scanning service, while
        /// also keeping one manager per application.
        /// </summary>
        public static BeaconManager GetInstanceForApplication(Context context)
        {
            return instance ?? (instance = new BeaconManager());
        }

        public IList<BeaconParser> BeaconParsers { get; } = new List<BeaconParser>();
        public bool BackgroundMode { get; set; }
        /// <summary>
        /// These scan timings and BackgroundMode are only stored in this stub and change nothing;
        /// the library times its scan cycles by them.
        /// </summary>
        public long ForegroundScanPeriod { get; set; }
        public long ForegroundBetweenScanPeriod { get; set; }
        public long BackgroundScanPeriod { get; set; }
        public long BackgroundBetweenScanPeriod { get; set; }
        public bool ScheduledScanJobsEnabled { get; private set; }

        public void SetEnableScheduledScanJobs(bool enabled)
        {
            ScheduledScanJobsEnabled = enabled;
        }

        public void AddRangeNotifier(IRangeNotifier notifier)
        {
            rangeNotifiers.Add(notifier);
        }

        public void RemoveAllRangeNotifiers()
        {
            rangeNotifiers.Clear();
        }

        /// <summary>Connects the consumer to the scanning service; it hears of it on the main thread.</summary>
        public void Bind(IBeaconConsumer consumer)
        {
            consumers.Add(consumer);
            MainLooper.Post(() =>
            {
                if (consumers.Contains(consumer))
                {
                    consumer.OnBeaconServiceConnect();
                }
            });
        }

        public bool IsBound(IBeaconConsumer consumer)
        {
            return consumers.Contains(consumer);
        }

        public void Unbind(IBeaconConsumer consumer)
        {
            consumers.Remove(consumer);
        }

        public void StartRangingBeaconsInRegion(Region region)
        {
            rangedRegions[region.UniqueId] = region;
        }

        public void StopRangingBeaconsInRegion(Region region)
        {
            rangedRegions.Remove(region.UniqueId);
        }

        /// <summary>
        /// Empty in this stub, which has no region monitoring; the library stops the monitoring
        /// that was started for that region.
        /// </summary>
        public void StopMonitoringBeaconsInRegion(Region region)
        {
        }

        /// <summary>
        /// An advertisement that the phone received: its manufacturer data is parsed by each
        /// layout, and a beacon reaches the range notifiers of every ranged region it matches.
        /// </summary>
        internal static void OnAdvertisement(string bluetoothAddress, byte[] manufacturerData, int rssi)
        {
            BeaconManager manager = instance;
            if (manager == null || manager.consumers.Count == 0)
            {
                return;
            }
            Beacon beacon = manager.BeaconParsers.Select(p => p.FromScanData(manufacturerData, rssi, bluetoothAddress)).FirstOrDefault(b => b != null);
            if (beacon == null)
            {
                return;
            }
            foreach (Region region in manager.rangedRegions.Values.Where(r => r.Matches(beacon)).ToList())
            {
                foreach (IRangeNotifier notifier in manager.rangeNotifiers.ToList())
                {
                    // Each matching beacon is handed over at once, one per call. The library
                    // instead reports, once per scan cycle, every beacon seen in the region during
                    // that cycle, even when there were none.
                    notifier.DidRangeBeaconsInRegion(new List<Beacon> { beacon }, region);
                }
            }
        }
    }
}
