/*
 * Checks that a vehicle's state, held in the static AppData fields, survives a round trip through
 * DataBaseOper and CarInfoDatabase. It also checks that the tab-separated language table is read
 * by column and has a text for every row the program uses. The database test depends on call
 * order: InitData resets AppData, StoreData copies AppData into a ListViewItem, and the database
 * saves or reads that row. LoadData then copies a stored row back into AppData.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using TireInsightBLE.AppResources;
using TireInsightBLE.Data;
using TireInsightBLE.Models;
using Xunit;

namespace TireInsightBLE.Tests
{
    /// <summary>The vehicle's database row and the text table.</summary>
    public class DataTests
    {
        [Fact]
        public async Task AStoredVehicleComesBackWholeAndIsUpdatedAndDeleted()
        {
            // A new temporary folder is used each time, so the database starts with no rows and
            // the later Single and Empty checks see only this test's row.
            string path = Path.Combine(Directory.CreateTempSubdirectory("garage").FullName, "CarInfo.db3");
            var database = new CarInfoDatabase(path);
            DataBaseOper.InitData();
            // These are the defaults after InitData: 80 °C for the temperature limit, and pressure
            // limits of 43.5 and 26.1 psi converted to kPa at 6.895 kPa per psi, so 43.5 * 6.895 =
            // 299.9325.
            Assert.Equal(new object[] { 80.0, 43.5 * 6.895, 26.1 * 6.895, "", "" }, new object[] { AppData.limitTemperature[7, 0], AppData.limitPressure[7, 0], AppData.limitPressure[7, 1], AppData.tireID[0], AppData.Name });
            AppData.ID = 7;
            AppData.Name = "Truck";
            AppData.Image = "/pictures/truck.png";
            AppData.CarDefaultPic = "c6_1.png";
            AppData.TargetType = "Car";
            AppData.WheelNumber = 6;
            AppData.CarIsLocked = true;
            AppData.tireID[5] = "0ABCD";
            AppData.limitTemperature[2, 0] = 70;
            AppData.limitPressure[3, 0] = 321.5;
            AppData.showPressure[3, 1] = 200.25;
            AppData.nowTemperatureUnit = TemperatureUnitList.UnitF;
            AppData.nowPressureUnit = PressureUnitList.Bar;
            var item = new ListViewItem();
            // StoreData takes the item by ref and fills it from AppData, and the same item is
            // reused for the update below.
            DataBaseOper.StoreData(ref item);
            await database.SaveListViewItemAsync(item, StoreMode.Insert);

            // AppData is reset before loading, so the values checked next can only have come from
            // the stored row and not from the fields set above.
            DataBaseOper.InitData();
            DataBaseOper.LoadData((await database.GetListViewItemAsync()).Single());

            // tireID[4] and limitTemperature[3, 0] were never set, so they must come back as the
            // defaults "" and 80.
            Assert.Equal(new object[] { 7, "Truck", "/pictures/truck.png", "c6_1.png", "Car", 6, true, "0ABCD", "", 70.0, 321.5, 200.25, 80.0, TemperatureUnitList.UnitF, PressureUnitList.Bar },
                new object[] { AppData.ID, AppData.Name, AppData.Image, AppData.CarDefaultPic, AppData.TargetType, AppData.WheelNumber, AppData.CarIsLocked, AppData.tireID[5], AppData.tireID[4],
                    AppData.limitTemperature[2, 0], AppData.limitPressure[3, 0], AppData.showPressure[3, 1], AppData.limitTemperature[3, 0], AppData.nowTemperatureUnit, AppData.nowPressureUnit });

            AppData.Name = "Van";
            DataBaseOper.StoreData(ref item);
            // Update must rewrite the existing row; an inserted second row would make Single below
            // throw.
            await database.SaveListViewItemAsync(item, StoreMode.Update);
            Assert.Equal("Van", (await database.GetListViewItemAsync()).Single().Name);
            await database.DeleteListViewItemAsync(item);
            Assert.Empty(await database.GetListViewItemAsync());
        }

        [Fact]
        public void ALanguageIsOneColumnOfTheTable()
        {
            // Each line is a row number followed by tab-separated columns, and column 3 is the
            // third text after the number. Rows 1 and 3 give "c" and "f", and the missing rows 0
            // and 2 are left as "".
            Assert.Equal(new[] { "", "c", "", "f" }, MultiLanguage.TsLanguage(3, "1\ta\tb\tc\n3\td\te\tf\n"));
        }

        [Fact]
        public void EveryRowTheCodeUsesHasATextInEveryLanguage()
        {
            string root = Path.GetFullPath(Path.Combine(System.AppContext.BaseDirectory, "../../../.."));
            // The row numbers come from every mainLan[n] index written in the program's source,
            // plus the values of the two enums.
            var rows = Directory.GetFiles(Path.Combine(root, "TireInsightBLE", "src"), "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), @"mainLan\[(\d+)\]").Select(m => int.Parse(m.Groups[1].Value)))
                .Concat(System.Enum.GetValues(typeof(ConstantText.MainText)).Cast<int>())
                .Concat(System.Enum.GetValues(typeof(LanguageContent)).Cast<int>())
                .Distinct().ToList();
            // A row known to be used must be in the list, which shows that the source scan found
            // the files and did not collect only the enum values.
            Assert.Contains(119, rows);

            // Columns 1 to 6 are the six languages, and every collected row needs a non-blank text
            // in each of them.
            for (int column = 1; column <= 6; column++)
            {
                string[] texts = MultiLanguage.TsLanguage(column, ResourceFiles.Language);
                Assert.All(rows, row => Assert.False(string.IsNullOrWhiteSpace(texts[row]), "row " + row + ", column " + column));
            }
        }
    }
}
