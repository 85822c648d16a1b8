using System.Linq;
using Xunit;
using static TireInsightBLE.Tests.PhoneSession;

namespace TireInsightBLE.Tests
{
    /// <summary>The rules that the jobs rest on, run on the stand-in phone.</summary>
    public class RuleTests
    {
        [Fact]
        public void AnIdTypedByHandMustBeHexOfTheRightLengthAndNotTakenByAnotherTyre()
        {
            using var phone = new PhoneSession();
            // "12G45" has a non-hex character and "1234" is one digit short. Lowercase "1a2b3" is
            // accepted, and that same ID then typed for the second tyre must be refused.
            string output = phone.Run("tap btnNewVehicle", "tap newVehicleView[2]", "wait 1", "tap btnManual", "answer OK",
                "tap btnId[0]", "answer 12G45", "answer OK", "tap btnId[0]", "answer 1234", "answer OK",
                "tap btnId[0]", "answer 1a2b3", "tap btnId[1]", "answer 1A2B3");

            // The message numbers tyres from 1, so btnId[0] is tyre 1.
            Assert.Contains("dialog: \"Invalid input\" \"Enter the 5-digit ID of tyre 1 (0-9, A-F)\"", After(output, "answer 12G45"));
            Assert.Contains("dialog: \"Invalid input\"", After(output, "answer 1234"));
            Assert.Contains("lbResult[0] \"1A2B3\"", After(output, "answer 1a2b3"));
            string repeated = After(output, "answer 1A2B3");
            Assert.Contains("dialog: \"Duplicate ID\"", repeated);
            // A label line that ends right after its name means the refused ID left the second
            // tyre empty.
            Assert.Contains("lbResult[1]\n", repeated);
        }

        [Fact]
        public void AMotorcycleTyreMatchesAllSevenIdCharactersAndIsMarkedOutsideItsLimits()
        {
            using var phone = new PhoneSession();
            // Following the decoding in BeaconDataTests, minor FD64 gives top bit 1, 0x7D - 40 =
            // 85 °C and 0x64 * 2.5 = 250 kPa, with ID F1 + 1 + A2B3 = F11A2B3. Minor 4628 gives
            // top bit 0, 30 °C and 100 kPa for F20ABCD. The third beacon gives F30ABCD, which
            // differs from F20ABCD only in its first two characters.
            string output = phone.Run(LearnBike.Concat(new[]
            {
                // 250 kPa at 85 °C, then 100 kPa at 30 °C; a beacon of another sensor
                "beacon AA:BB:CC:DD:EE:F1 4C000215B54ADC0067F911D996690800200C9A66A2B3FD64C5", "wait 1",
                "beacon AA:BB:CC:DD:EE:F2 4C000215B54ADC0067F911D996690800200C9A66ABCD4628C5", "wait 1",
                "beacon AA:BB:CC:DD:EE:F3 4C000215B54ADC0067F911D996690800200C9A66ABCD4664C5", "wait 1"
            }).ToArray());

            Assert.Contains("lbResult[0] \"250 kPa\\n85 °C\" [red]", After(output, "wait 1", 2));
            Assert.Contains("lbResult[1] \"100 kPa\\n30 °C\" [red]", After(output, "wait 1", 3));
            // The F3 beacon must not replace the second tyre's reading, because its ID matches
            // F20ABCD in its last five characters only.
            Assert.Contains("lbResult[1] \"100 kPa\\n30 °C\" [red]", After(output, "wait 1", 4));
        }

        [Fact]
        public void LimitsOutOfRangeOrLowOverHighAreRefused()
        {
            using var phone = new PhoneSession();
            // 100 psi is refused as a limit at once. Low 40 over high 30 passes entry but is
            // refused when saving.
            string output = phone.Run(LearnCar.Concat(new[]
            {
                "tab 2", "tap lockBtn", "tap unitpsi", "tap highPressureBtn", "answer 100", "answer OK",
                "tap lowPressureBtn", "answer 40", "tap highPressureBtn", "answer 30", "tap btnSave"
            }).ToArray());

            Assert.Contains("dialog: \"Notice\" \"Out of range\"", After(output, "answer 100"));
            Assert.Contains("dialog: \"Warning\" \"The low limit must not exceed the high limit\"", After(output, "tap btnSave"));
            // No toast means the refused settings were not saved.
            Assert.DoesNotContain("toast:", After(output, "tap btnSave"));
        }

        [Fact]
        public void ANewVehicleCannotTakeTheNameOfASavedOne()
        {
            using var phone = new PhoneSession();
            // The second vehicle is first given the saved name "My car", which is refused. The
            // name is then asked for again and "Second car" is accepted, so the garage lists both
            // vehicles.
            string output = phone.Run(LearnCar.Concat(new[]
            {
                "menu", "tap ListViewMenu[1]", "tap newVehicleView[1]", "wait 1", "tap btnManual", "answer OK", "tap btnId[0]", "answer 22222",
                "tap btnStore", "answer Default picture", "answer My car", "answer OK", "answer Second car", "answer Later",
                "menu", "tap ListViewMenu[0]"
            }).ToArray());

            Assert.Contains("dialog: \"Warning\" \"This name already exists\"", After(output, "answer My car", 2));
            // The third "answer OK" is the one that closes the duplicate-name warning; the earlier
            // two follow btnManual.
            Assert.Contains("prompt: \"Vehicle name\"", After(output, "answer OK", 3));
            string garage = After(output, "tap ListViewMenu[0]");
            Assert.Contains("listView[0] \"car_cub368x763.png My car\"", garage);
            Assert.Contains("listView[1] \"a2.png Second car\"", garage);
        }

        [Fact]
        public void AVehicleNameLeftEmptyIsAskedForAgain()
        {
            using var phone = new PhoneSession();
            // The first 11 steps of LearnCar end with the picture choice, so the next answer is
            // the vehicle's name and is given empty.
            string output = phone.Run(LearnCar.Take(11).Concat(new[]
            {
                "answer \"\"", "answer OK", "answer My car", "answer Later",
                "tab 2", "tap lockBtn", "tap btnCarName", "answer \"\"", "answer OK", "answer", "show"
            }).ToArray());

            Assert.Contains("dialog: \"Warning\" \"Must not be empty\"", After(output, "answer \"\""));
            Assert.Contains("prompt: \"Vehicle name\"", After(output, "answer OK", 2));
            Assert.Contains("dialog: \"Warning\" \"Must not be empty\"", After(output, "answer \"\"", 2));
            // When renaming from the settings tab, the prompt after an empty name has an empty
            // title and a different message. A bare answer there leaves the name "My car"
            // unchanged.
            Assert.Contains("prompt: \"\" \"Enter the vehicle's name\"", After(output, "answer OK", 3));
            Assert.Contains("Label carName \"My car\"", After(output, "show"));
        }

        [Theory]
        [InlineData("de_DE.UTF-8", "Neues Fahrzeug")]
        [InlineData("fr_FR.UTF-8", "New vehicle")]
        public void TheTextsFollowThePhonesLanguageAndFallBackToEnglish(string language, string newVehicle)
        {
            using var phone = new PhoneSession();
            Assert.Contains("btnNewVehicle \"" + newVehicle + "\"", phone.RunIn(language, "show"));
        }
    }
}
