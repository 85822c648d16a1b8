using System.Linq;
using Xunit;
using static TireInsightBLE.Tests.PhoneSession;

namespace TireInsightBLE.Tests
{
    /// <summary>One test a job, run on the stand-in phone as a user runs it.</summary>
    public class JobTests
    {
        [Fact]
        public void FirstRunLeadsThroughTheGarageToANewVehicleOnTheLearnTab()
        {
            using var phone = new PhoneSession();
            string output = phone.Run("tap btnNewVehicle", "tap newVehicleView[2]", "wait 1");

            // With no saved vehicle, the first screen printed is the AboutPage under a
            // NavigationPage.
            Assert.Contains("screen: NavigationPage > AboutPage\n#1 Label lbTitle \"TireInsightBLE TPMS\"", output);
            Assert.Contains("item newVehicleView[2] \"addc4.png\"", After(output, "tap btnNewVehicle"));
            string vehicle = After(output, "tap newVehicleView[2]");
            Assert.Contains("4 ID learning*", vehicle);
            // Opening the vehicle shows a busy popup, which must be gone one second later.
            Assert.Contains("popup: ActivityIndPage", vehicle);
            Assert.DoesNotContain("popup:", After(output, "wait 1"));
        }

        [Fact]
        public void TyresLearnedByHandAreSavedAndWatched()
        {
            using var phone = new PhoneSession();
            string output = phone.Run(LearnCar);

            // The ID was typed as "0ABCD" in LearnCar, and the label for the second tyre shows it.
            Assert.Contains("lbResult[1] \"0ABCD\"", After(output, "answer 0ABCD"));
            // "answer Later" is the last step of LearnCar, after the name is given, so from here
            // the saved car is on its info tab and announced by a notification.
            string watched = After(output, "answer Later");
            Assert.Contains("notification: My car", watched);
            Assert.Contains("1 Car info*", watched);
            Assert.Contains("lbCarName \"My car\"", watched);
        }

        [Fact]
        public void ADeflatedTyreIsLearnedFromItsBeacon()
        {
            using var phone = new PhoneSession();
            string output = phone.Run("tap btnNewVehicle", "tap newVehicleView[1]", "wait 1", "tap btnDeflation", "answer OK",
                "tap btnId[1]", "wait 2", Tyre0, "wait 1", "answer OK",
                "tap btnId[0]", "tap btnLeave", "answer OK", "tap btnManual", "answer OK", "tap btnStore");

            string counting = After(output, "wait 2");
            // Splitting on the text gives one more piece than there are occurrences, so this
            // asserts exactly two 200 ms vibrations during the two-second wait.
            Assert.Equal(2, counting.Split("vibrate: 200 ms").Length - 1);
            // During the countdown the second tyre's label shows 119 and "Waiting for signal".
            Assert.Contains("lbResult[1] \"119\\nWaiting for signal\"", counting);
            // The first "wait 1" follows the choice of vehicle, so the second one is the wait
            // after the Tyre0 beacon.
            string learned = After(output, "wait 1", 2);
            Assert.Contains("lbResult[1] \"1A2B3\"", learned);
            Assert.Contains("dialog: \"Tyre ID updated\" \"1A2B3\"", learned);
            Assert.Contains("dialog: \"Vehicle picture\"", After(output, "tap btnStore"));
        }

        [Fact]
        public void CarInfoShowsTheReadingsInTheChosenUnitsAndMarksThoseOutOfLimits()
        {
            using var phone = new PhoneSession();
            string output = phone.Run(LearnCar.Concat(new[]
            {
                Tyre0, "wait 1", Tyre1, "wait 1",
                "tab 2", "tap lockBtn", "tap unitpsi", "tap tempF", "tap btnSave", "tab 1", Tyre0, "wait 1"
            }).ToArray());

            // Three "wait 1" commands come before this one: one in LearnCar, then one after Tyre0
            // and one after Tyre1. The screen dump lists both labels. The 400 kPa tyre carries
            // [red], while a label ending in a newline has no mark.
            string kpa = After(output, "wait 1", 3);
            Assert.Contains("lbResult[0] \"250 kPa\\n30 °C\"\n", kpa);
            Assert.Contains("lbResult[1] \"400 kPa\\n25 °C\" [red]", kpa);
            Assert.Contains("toast: Settings saved", After(output, "tap btnSave"));
            // Tyre0 again after switching to psi and °F: 250 / 6.895 = 36.26 is shown as 36 psi,
            // and 30 * 1.8 + 32 = 86 °F.
            Assert.Contains("lbResult[0] \"36 psi\\n86 °F\"\n", After(output, "wait 1", 4));
        }

        [Fact]
        public void BluetoothSwitchedOffWarnsOnce()
        {
            using var phone = new PhoneSession();
            // While Bluetooth is off, the warning appears once as a dialog and once as a toast
            // after Cancel. A beacon is then not received, and three more seconds bring no new
            // dialog.
            string output = phone.Run(LearnCar.Concat(new[] { "bluetooth off", "wait 2", "answer Cancel", Tyre0, "wait 3" }).ToArray());

            Assert.Contains("dialog: \"Notice\" \"Bluetooth is off, please turn it on\" [OK] [Cancel]", After(output, "wait 2"));
            Assert.Contains("toast: Bluetooth is off, please turn it on", After(output, "answer Cancel"));
            Assert.Contains("bluetooth is off: nothing received", After(output, Tyre0));
            Assert.DoesNotContain("dialog:", After(output, "wait 3"));
        }

        [Theory]
        [InlineData("Car")]
        [InlineData("Motocycle")]
        public void SavedPressureLimitsComeBackAsSaved(string vehicle)
        {
            using var phone = new PhoneSession();
            // The limits are typed in psi, saved, and checked again after leaving and re-entering
            // the settings tab. They must read back as typed, and saving them again unchanged is
            // still accepted.
            string output = phone.Run((vehicle == "Car" ? LearnCar : LearnBike).Concat(new[]
            {
                "tab 2", "tap lockBtn", "tap unitpsi", "tap lowPressureBtn", "answer 30", "tap highPressureBtn", "answer 40",
                "tap btnSave", "tab 1", "tab 2", "tap lockBtn", "tap btnSave"
            }).ToArray());

            string reentered = After(output, "tab 2", 2);
            Assert.Contains("lbLowPressure \"30\"", reentered);
            Assert.Contains("lbHighPressure \"40\"", reentered);
            Assert.Contains("toast: Settings saved", After(output, "tap btnSave", 2));
        }

        [Fact]
        public void DraggedTyresSwapTheirIds()
        {
            using var phone = new PhoneSession();
            // The two boxes are dragged by equal and opposite offsets, which swaps their places.
            // After saving, the IDs learned in LearnCar appear in swapped order when the tab is
            // opened again.
            string output = phone.Run(LearnCar.Concat(new[]
            {
                "tab 3", "tap carImage", "drag boxViewsList[0] 216 0", "drag boxViewsList[1] -216 0", "tap btnSave", "tab 1", "tab 3"
            }).ToArray());

            string saved = After(output, "tap btnSave");
            Assert.Contains("toast: Tyre positions saved", saved);
            Assert.Contains("btnResultList[0] \"0ABCD\"", After(output, "tab 3", 2));
            Assert.Contains("btnResultList[1] \"1A2B3\"", After(output, "tab 3", 2));
        }

        [Fact]
        public void TheGarageLoadsAndDeletesSavedVehicles()
        {
            using var phone = new PhoneSession();
            string output = phone.Run(LearnCar.Concat(new[]
            {
                "menu", "tap ListViewMenu[1]", "tap newVehicleView[0]", "menu", "tap ListViewMenu[0]", "tap listView[0]",
                "menu", "tap ListViewMenu[0]", "tap btnDelete", "tap listView[0]", "answer Yes"
            }).ToArray());

            // The first tap of ListViewMenu[0] opens the garage, which lists the saved car with
            // its default picture and name.
            Assert.Contains("item listView[0] \"car_cub368x763.png My car\"", After(output, "tap ListViewMenu[0]"));
            string loaded = After(output, "tap listView[0]");
            Assert.Contains("1 Car info*", loaded);
            Assert.Contains("lbCarName \"My car\"", loaded);
            // After btnDelete, tapping the same list item asks for confirmation instead of loading
            // the vehicle.
            Assert.Contains("dialog: \"Delete vehicle\" \"Delete vehicle  \"My car\"\" [Yes] [No]", After(output, "tap listView[0]", 2));
            Assert.DoesNotContain("listView[0]", After(output, "answer Yes"));
        }

        [Fact]
        public void ALockedVehicleOpensAtTheNextStart()
        {
            using var phone = new PhoneSession();
            // Both runs use this session's HOME, so the second start sees the vehicle that the
            // first run saved as locked.
            string first = phone.Run(LearnCar.Concat(new[] { "tab 2", "tap lockBtn", "tap lockCheckBox", "menu", "tap ListViewMenu[0]" }).ToArray());
            string second = phone.Run("show");

            Assert.Contains("dialog: \"Notice\" \"Vehicle locked\" [OK]", After(first, "tap ListViewMenu[0]"));
            // On a start with a locked vehicle, the first lines are the granted permissions and
            // the notification, and the app opens straight on that vehicle's info page.
            Assert.StartsWith("permissions granted: CAMERA, WRITE_EXTERNAL_STORAGE, ACCESS_FINE_LOCATION\nnotification: My car\n"
                + "screen: NavigationPage > MainPage > NavigationPage > TabbedPage \"TireInsightBLE TPMS\" > CarInfoPage \"Car info\"", second);
        }

        [Fact]
        public void TheVehicleTakesANewNameAndPicture()
        {
            using var phone = new PhoneSession();
            string picture = System.IO.Path.Combine(System.IO.Directory.CreateTempSubdirectory("gallery").FullName, "car.png");
            System.IO.File.WriteAllBytes(picture, new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            string output = phone.Run(LearnCar.Concat(new[]
            {
                "tab 2", "tap lockBtn", "tap carImage", "answer Choose from gallery", "answer " + picture,
                "tap btnCarName", "answer Family car", "menu", "tap ListViewMenu[0]"
            }).ToArray());

            Assert.Contains("prompt: \"gallery\"", After(output, "answer Choose from gallery"));
            Assert.Contains("ImageButton carImage \"picture\"", After(output, "answer " + picture));
            // The garage lists the picked file's path as the vehicle's picture, next to the new
            // name.
            Assert.Contains("item listView[0] \"" + picture + " Family car\"", After(output, "tap ListViewMenu[0]"));
        }

        [Fact]
        public void LeavingTheAppEndsIt()
        {
            using var phone = new PhoneSession();
            string output = phone.Run(LearnCar.Concat(new[] { "back", "answer No", "menu", "tap ListViewMenu[2]", "answer Yes", "show" }).ToArray());

            Assert.Contains("dialog: \"Notice\" \"Leave the app?\" [Yes] [No]", After(output, "back"));
            Assert.Contains("dialog: \"Notice\" \"Leave the app?\" [Yes] [No]", After(output, "tap ListViewMenu[2]"));
            // After Yes the app ends before it reads "show", so nothing follows the echo of this
            // answer.
            Assert.Equal("answer Yes\n", After(output, "answer Yes"));
        }
    }
}
