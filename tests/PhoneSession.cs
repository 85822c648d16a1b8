using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace TireInsightBLE.Tests
{
    /// <summary>
    /// Starts the stand-in phone (the program of the README's start command) on a fresh HOME,
    /// feeds it commands and returns what it printed.
    /// </summary>
    public sealed class PhoneSession : IDisposable
    {
        /// <summary>A new car (four wheels) whose first two tyres are learned by hand, saved as "My car".</summary>
        public static readonly string[] LearnCar =
        {
            "tap btnNewVehicle", "tap newVehicleView[2]", "wait 1", "tap btnManual", "answer OK",
            "tap btnId[0]", "answer 1a2b3", "tap btnId[1]", "answer 0ABCD",
            "tap btnStore", "answer Default picture", "answer My car", "answer Later"
        };

        /// <summary>A new motorcycle whose two tyres are learned by hand, saved as "My bike".</summary>
        public static readonly string[] LearnBike =
        {
            "tap btnNewVehicle", "tap newVehicleView[0]", "wait 1", "tap btnManual", "answer OK",
            "tap btnId[0]", "answer F11A2B3", "tap btnId[1]", "answer F20ABCD",
            "tap btnStore", "answer Default picture", "answer My bike", "answer Later"
        };

        // Beacons of the two learned tyres: 250 kPa and 30 °C, then 400 kPa and 25 °C.
        public const string Tyre0 = "beacon AA:BB:CC:DD:EE:F1 4C000215B54ADC0067F911D996690800200C9A66A2B3C664C5";
        public const string Tyre1 = "beacon AA:BB:CC:DD:EE:F2 4C000215B54ADC0067F911D996690800200C9A66ABCD41A0C5";

        private readonly string home = Directory.CreateTempSubdirectory("phone-home").FullName;

        public string RunIn(string language, params string[] commands)
        {
            string phone = Path.Combine(AppContext.BaseDirectory, "Phone.dll");
            var start = new ProcessStartInfo("dotnet", "\"" + phone + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["HOME"] = home;
            start.Environment["LANG"] = language;
            using Process process = Process.Start(start);
            process.StandardInput.Write(string.Join("\n", commands) + "\n");
            process.StandardInput.Close();
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEndAsync();
            if (!process.WaitForExit(120_000))
            {
                process.Kill(true);
            }
            return output.Result + error.Result;
        }

        public string Run(params string[] commands)
        {
            return RunIn("en_US.UTF-8", commands);
        }

        /// <summary>What the phone printed after the n-th (from 1) time it took the command, up to the next command.</summary>
        public static string After(string output, string command, int time = 1)
        {
            string[] parts = output.Split("\n> ");
            string part = parts.Where(p => p.StartsWith(command + "\n")).ElementAtOrDefault(time - 1);
            return part ?? throw new InvalidOperationException("no output after: " + command + "\n" + output);
        }

        public void Dispose()
        {
            Directory.Delete(home, true);
        }
    }
}
