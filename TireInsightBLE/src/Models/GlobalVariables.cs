namespace TireInsightBLE.Models
{
    public static class GlobalVariables
    {
        public static int TabPage = 1;                  // 1-based tab that MainPage.SwitchPage shows
        public static bool init_page;                   // true until the first run has a vehicle
        public static string carNew_page = "";
        public static bool jumpFromCarNew;
        public static bool lostBluetoothFirstWarn;
    }
}
