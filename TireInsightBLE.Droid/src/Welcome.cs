/*
 * Splash activity: turns the BLE adapter off, loads stored data for every locked vehicle in the
 * database, then opens MainActivity and closes itself.
 */
using Plugin.BluetoothLE;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace TireInsightBLE.Droid
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation, NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class Welcome : Activity
    {
        //启动页
        protected async override void OnCreate(Bundle bundle)
        {
            CrossBleAdapter.Current.SetAdapterState(false);
            base.OnCreate(bundle);

            // OnCreate is async void, so control returns to Android while this read is pending,
            // and MainActivity opens only after it completes.
            var tmpItems = await App.Database.GetListViewItemAsync();

            tmpItems.ForEach(vehicle =>
            {
                if (vehicle.CarIsLocked)
                    Models.DataBaseOper.LoadData(vehicle);
            });
            StartActivity(typeof(MainActivity));
            // With NoHistory this keeps the splash off the back stack.
            this.Finish();
        }
    }
}
