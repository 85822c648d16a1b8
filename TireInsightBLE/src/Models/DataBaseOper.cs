/*
 * Copies the static AppData fields to a ListViewItem row and back, and resets them for a new
 * vehicle. The eight-slot tire IDs are stored as comma-joined text, and each limit array is stored
 * flattened as semicolon-joined numbers. LoadData undoes StoreData field by field, giving "" or 0
 * for anything missing. That way a row saved with fewer values, or a null column, still loads.
 */
using System;
using System.Globalization;
using System.Linq;

namespace TireInsightBLE.Models
{
    /// <summary>
    /// Moves the loaded vehicle (AppData) into and out of its database row.
    /// </summary>
    public static class DataBaseOper
    {
        private const double DefaultTemperature = 80;           // °C
        /// <summary>
        /// The factor 6.895 is the one CarInfoPage divides by to show psi, so these are 26.1 and
        /// 43.5 psi kept in kPa (about 180 and 300).
        /// </summary>
        private const double DefaultLowPressure = 26.1 * 6.895;  // kPa
        private const double DefaultHighPressure = 43.5 * 6.895; // kPa

        /// <summary>
        /// A new vehicle: no name, no sensor IDs, the default limits and units.
        /// </summary>
        public static void InitData()
        {
            AppData.Name = "";
            AppData.CarIsLocked = false;
            for (int n = 0; n < AppData.tireID.Length; n++)
            {
                AppData.tireID[n] = "";
                AppData.limitTemperature[n, 0] = DefaultTemperature;
                // Column 0 is the high limit and column 1 the low one. limitTemperature has only
                // one column, so only [n, 0] is set. ID, Image, CarDefaultPic, TargetType and
                // WheelNumber keep their previous values.
                AppData.limitPressure[n, 0] = AppData.showPressure[n, 0] = DefaultHighPressure;
                AppData.limitPressure[n, 1] = AppData.showPressure[n, 1] = DefaultLowPressure;
            }
            AppData.nowTemperatureUnit = TemperatureUnitList.UnitC;
            AppData.nowPressureUnit = PressureUnitList.Kpa;
        }

        public static void StoreData(ref ListViewItem item)
        {
            item.ID = AppData.ID;
            item.Name = AppData.Name;
            item.Image = AppData.Image;
            item.CarDefaultPic = AppData.CarDefaultPic;
            item.TargetType = AppData.TargetType;
            item.WheelNumber = AppData.WheelNumber;
            item.CarIsLocked = AppData.CarIsLocked;
            item.TireID = string.Join(",", AppData.tireID);
            item.LimitTemperature = Join(AppData.limitTemperature);
            item.LimitPressure = Join(AppData.limitPressure);
            item.ShowPressure = Join(AppData.showPressure);
            item.TemperatureUnit = AppData.nowTemperatureUnit;
            item.PressureUnit = AppData.nowPressureUnit;
        }

        public static void LoadData(ListViewItem item)
        {
            AppData.ID = item.ID;
            AppData.Name = item.Name ?? "";
            AppData.Image = item.Image ?? "";
            AppData.CarDefaultPic = item.CarDefaultPic ?? "";
            AppData.TargetType = item.TargetType ?? "";
            AppData.WheelNumber = item.WheelNumber;
            AppData.CarIsLocked = item.CarIsLocked;
            // Null TireID becomes "", which splits to a single empty entry, so every slot gets "".
            // IDs past the eighth are dropped.
            string[] ids = (item.TireID ?? "").Split(',');
            for (int n = 0; n < AppData.tireID.Length; n++)
            {
                AppData.tireID[n] = n < ids.Length ? ids[n] : "";
            }
            Split(item.LimitTemperature, AppData.limitTemperature);
            Split(item.LimitPressure, AppData.limitPressure);
            Split(item.ShowPressure, AppData.showPressure);
            AppData.nowTemperatureUnit = item.TemperatureUnit;
            AppData.nowPressureUnit = item.PressureUnit;
        }

        private static string Join(double[,] values)
        {
            // Cast walks the 2D array row by row: [8, 2] gives 16 numbers in the order
            // [0,0];[0,1];[1,0]…. "R" with the invariant culture writes '.' decimals that parse
            // back to the same double.
            return string.Join(";", values.Cast<double>().Select(v => v.ToString("R", CultureInfo.InvariantCulture)));
        }

        private static void Split(string text, double[,] values)
        {
            string[] parts = (text ?? "").Split(';');
            int columns = values.GetLength(1);
            // Each flat index goes back to its cell by the array's own column count: with two
            // columns, i = 5 lands in [2, 1]. A missing or unparsable part leaves 0 there.
            for (int i = 0; i < values.Length; i++)
            {
                values[i / columns, i % columns] = i < parts.Length && double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0;
            }
        }
    }
}
