/*
 * The database stores these unit members by number, so reordering them changes saved vehicles.
 */
namespace TireInsightBLE.Models
{
    public enum TemperatureUnitList { UnitC, UnitF }

    public enum PressureUnitList { Psi, Kpa, Bar }

    public enum StoreMode { Insert, Update }

    public enum MenuItemType { Garage, CarNewItem, CloseApp }
}
