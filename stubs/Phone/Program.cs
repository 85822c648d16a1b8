// The stand-in phone: it plays Android for the app. It starts the activity marked MainLauncher,
// runs the main thread, prints the shown screen as text and reads one command a line (see
// shared/stand-ins.md and the README).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.OS;
using Org.Altbeacon.Beacon;
using Plugin.BluetoothLE;
using Xamarin.Forms;

namespace Phone
{
    public static class Program
    {
        public static int Main()
        {
            MainLooper.Prepare();
            // Android gives every app its data folder.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify));
            Type launcher = Assembly.Load("TireInsightBLE.Droid").GetTypes()
                .First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            ActivityManager.StartActivity(launcher);
            var screen = new Screen();
            screen.Settle();
            screen.Print();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + line);
                string[] parts = line.Split(' ', 2);
                string reply;
                try
                {
                    reply = Run(screen, parts[0], parts.Length > 1 ? parts[1].Trim() : "");
                }
                catch (CommandException e)
                {
                    reply = e.Message;
                }
                if (reply != null)
                {
                    Console.WriteLine(reply);
                }
                screen.Settle();
                screen.Print();
            }
            return 0;
        }

        /// <summary>Runs one command on the main thread; returns what the phone says back, if anything.</summary>
        private static string Run(Screen screen, string command, string args)
        {
            string[] words = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (screen.WaitsForUser() && "tap set drag menu tab".Split(' ').Contains(command))
            {
                return "a dialog is open: answer it first";
            }
            switch (command)
            {
                case "show":
                    return null;
                case "tap":
                    return screen.Tap(args);
                case "set":
                    return screen.Set(Word(words, 0), Number(words, 1));
                case "drag":
                    return screen.Drag(Word(words, 0), Number(words, 1), Number(words, 2));
                case "answer":
                    return screen.Answer(args.Length == 0 ? null : args == "\"\"" ? "" : args);
                case "menu":
                    return screen.OpenMenu();
                case "back":
                    return screen.Back();
                case "tab":
                    return screen.ShowTab((int)Number(words, 0));
                case "beacon":
                    return Beacon(words);
                case "bluetooth":
                    CrossBleAdapter.Current.SetAdapterState(args == "on");
                    return null;
                case "wait":
                    MainLooper.Wait(TimeSpan.FromSeconds(Number(words, 0)), screen.WaitsForUser);
                    return null;
                default:
                    return "unknown command: " + command;
            }
        }

        // An advertisement reaches the app only while the phone's Bluetooth is on.
        private static string Beacon(string[] words)
        {
            string address = Word(words, 0);
            byte[] data;
            try
            {
                data = Convert.FromHexString(Word(words, 1));
            }
            catch (FormatException)
            {
                throw new CommandException("not hex: " + words[1]);
            }
            // When no strength is given, the advertisement arrives with a fixed RSSI of -60, where
            // a real scan reports the strength it measured.
            int rssi = words.Length > 2 ? (int)Number(words, 2) : -60;
            if (CrossBleAdapter.Current.Status != AdapterStatus.PoweredOn)
            {
                return "bluetooth is off: nothing received";
            }
            BeaconManager.OnAdvertisement(address.ToUpperInvariant(), data, rssi);
            return null;
        }

        private static string Word(string[] words, int index)
        {
            return index < words.Length ? words[index] : throw new CommandException("missing argument " + (index + 1));
        }

        private static double Number(string[] words, int index)
        {
            return double.TryParse(Word(words, index), NumberStyles.Float, CultureInfo.InvariantCulture, out double number)
                ? number : throw new CommandException("not a number: " + words[index]);
        }

        private class CommandException : Exception
        {
            public CommandException(string message) : base(message)
            {
            }
        }
    }
}
