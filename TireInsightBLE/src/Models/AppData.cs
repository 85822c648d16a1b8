namespace TireInsightBLE.Models
{
    /// <summary>
    /// The vehicle that is loaded now. Limits are kept in kPa and °C: [n, 0] is the high limit,
    /// [n, 1] the low one.
    /// </summary>
    public static class AppData
    {
        public static int ID;
        public static string Name = "";
        public static string Image = "";
        public static string CarDefaultPic = "";
        public static string TargetType = "";           // "Car" or "Motocycle"
        public static int WheelNumber;
        public static bool CarIsLocked;
        public static string[] tireID = { "", "", "", "", "", "", "", "" };
        public static double[,] limitTemperature = new double[8, 1];
        public static double[,] limitPressure = new double[8, 2];
        public static double[,] showPressure = new double[8, 2];
        public static TemperatureUnitList nowTemperatureUnit = TemperatureUnitList.UnitC;
        public static PressureUnitList nowPressureUnit = PressureUnitList.Kpa;
    }
}
