using SQLite;

namespace TireInsightBLE.Models
{
    /// <summary>
    /// One vehicle as the database keeps it; the arrays of AppData are stored as text.
    /// </summary>
    public class ListViewItem
    {
        [PrimaryKey]
        public int ID { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public string CarDefaultPic { get; set; }
        public string TargetType { get; set; }
        public int WheelNumber { get; set; }
        public bool CarIsLocked { get; set; }
        public string TireID { get; set; }
        public string LimitTemperature { get; set; }
        public string LimitPressure { get; set; }
        public string ShowPressure { get; set; }
        public TemperatureUnitList TemperatureUnit { get; set; }
        public PressureUnitList PressureUnit { get; set; }
    }
}
