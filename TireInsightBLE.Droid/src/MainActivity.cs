/*
 * Starts Xamarin.Forms and its plugins, asks for any missing runtime permissions, and ranges
 * iBeacon-style frames with AltBeacon. The beacon manager and BeaconData are static, so they
 * outlive one activity instance. Each ranging batch overwrites static identifier and RSSI
 * properties. BeaconReceiveData passes those values to BeaconData.BeaconProcess and clears Id1
 * after a non-null result. OnDestroy stops ranging, unbinds and drops the manager, and both
 * AttachBaseContext and the Resources override reset the configuration to defaults.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Runtime;
using Android.Widget;
using Android.OS;

using Android.Support.V4.App;

using Xamarin.Forms.Platform.Android;
using Xamarin.Essentials;
using Plugin.CurrentActivity;

using Org.Altbeacon.Beacon;

using TireInsightBLE.Droid;

using Plugin.Permissions;
using Plugin.Media;

[assembly: Xamarin.Forms.Dependency(typeof(TireInsightBLE.Droid.MainActivity))]

namespace TireInsightBLE.Droid
{
    [Activity(Label = "TireInsightBLE BLE TPMS", Icon = "@mipmap/icon_launcher", Theme = "@style/MainTheme", MainLauncher = false,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsAppCompatActivity, IAltBeaconService, IBeaconConsumer, IRangeNotifier
    {
        /// <summary>
        /// Shared by every instance of the activity. Null means no manager has been made yet or
        /// OnDestroy has released it, and OnCreate uses that to choose between building a new
        /// manager and reusing the current one.
        /// </summary>
        public static BeaconManager _beaconManager = null;
        public static BeaconData _beaconData = new BeaconData();

        [Obsolete]
        protected override void OnCreate(Bundle savedInstanceState)
        {

            // These are assigned before base.OnCreate so Forms uses these layouts when it builds
            // its tab bar and toolbar.
            FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
            
            base.OnCreate(savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);

            // RequestPermissions is asynchronous. OnCreate goes on without waiting, so beacon
            // setup can run before location access has been granted.
            PermissionsGet();

            if (_beaconManager == null)
            {
                try
                {
                    _beaconManager = BeaconManager.GetInstanceForApplication(this);
                    var parser = new BeaconParser();
                    // This is the common iBeacon layout: bytes 2-3 must be 0215, bytes 4-19 are
                    // id1 (16 bytes), bytes 20-21 are id2, bytes 22-23 are id3, and byte 24 is the
                    // power.
                    parser.SetBeaconLayout("m:2-3=0215,i:4-19,i:20-21,i:22-23,p:24-24");
                    _beaconManager.BeaconParsers.Add(parser);
                    _beaconManager.SetEnableScheduledScanJobs(false);
                    _beaconManager.BackgroundMode = false;
                    _beaconManager.AddRangeNotifier(this);
                    // Binding connects the beacon service and then calls OnBeaconServiceConnect,
                    // which is where ranging starts.
                    _beaconManager.Bind(this);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("============Beacon Error:" + ex.ToString() + "======================");
                    // BeaconOnDestroy unbinds only if the manager is bound, and _beaconManager
                    // stays non-null here. A later OnCreate in the same process therefore takes
                    // the else branch.
                    BeaconOnDestroy();
                }
            }
            else
            {
                // A manager left over from an earlier instance is reused, and ranging is restarted
                // directly without binding again.
                OnBeaconServiceConnect();
            }

            LoadApplication(new App());
        }

        private void PermissionsGet()
        {
            List<string> Permissions_list = new List<string>();
            // One request code covers the whole batch of permissions.
            const int RequestLocationId = 101;
            if(this.CheckSelfPermission(Manifest.Permission.Camera) != Permission.Granted)
            {
                Permissions_list.Add(Manifest.Permission.Camera);
            }
            if (this.CheckSelfPermission(Manifest.Permission.WriteExternalStorage) != Permission.Granted)
            {
                Permissions_list.Add(Manifest.Permission.WriteExternalStorage);
            }
            if (this.CheckSelfPermission(Manifest.Permission.AccessFineLocation) != Permission.Granted)
            {
                Permissions_list.Add(Manifest.Permission.AccessFineLocation);
            }

            // The request is skipped when every permission is already granted.
            if(Permissions_list.Count > 0)
            {
                ActivityCompat.RequestPermissions(this, Permissions_list.ToArray(), RequestLocationId);
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // The result is forwarded to both Essentials and Plugin.Permissions so that any
            // permission request either of them is waiting on can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }


        // This is Beacon Event Handler ---------------------------------------

        public static Int32 Rssi { get; set; }
        /// <summary>
        /// These hold the last values written by DidRangeBeaconsInRegion and are read by
        /// BeaconReceiveData.
        /// </summary>
        public static String BluetoothAddress { get; set; }
        public static String Id1 { get; set; }
        public static String Id2 { get; set; }
        public static String Id3 { get; set; }

        public void OnBeaconServiceConnect()
        {
            // A 200 ms foreground scan with no gap gives back-to-back short cycles, and each cycle
            // produces a ranging callback. The background values have no effect while
            // BackgroundMode is false.
            _beaconManager.ForegroundScanPeriod = 200;
            _beaconManager.ForegroundBetweenScanPeriod = 0;
            _beaconManager.BackgroundScanPeriod = 2000;
            _beaconManager.BackgroundBetweenScanPeriod = 1000;
            _beaconManager.BackgroundMode = false;
            // id1 is fixed and id2 and id3 are null wildcards, so only beacons with this id1 are
            // reported, whatever their other identifiers.
            _beaconManager.StartRangingBeaconsInRegion(new Region("myRangingRegion", Identifier.Parse("b54adc00-67f9-11d9-9669-0800200c9a66"), null, null));
        }

        public void DidRangeBeaconsInRegion(ICollection<Beacon> p0, Region p1)
        {
            // An empty batch leaves the previous values in place.
            if (!p0.Any())
            {
                return;
            }

            // Every beacon in the batch overwrites the same properties, so with three beacons only
            // the values of the last one enumerated remain.
            foreach (var e in p0)
            {
                Id1 = e.Id1.ToString();
                Id2 = e.Id2.ToString();
                Id3 = e.Id3.ToString();
                BluetoothAddress = e.BluetoothAddress.ToString();
                Rssi = e.Rssi;
            }
        }

        /// <summary>
        /// Applies the same settings and region as OnBeaconServiceConnect.
        /// </summary>
        public void StartScaning()
        {
            _beaconManager.ForegroundScanPeriod = 200;
            _beaconManager.ForegroundBetweenScanPeriod = 0;
            _beaconManager.BackgroundScanPeriod = 2000;
            _beaconManager.BackgroundBetweenScanPeriod = 1000;
            _beaconManager.BackgroundMode = false;
            _beaconManager.StartRangingBeaconsInRegion(new Region("myRangingRegion", Identifier.Parse("b54adc00-67f9-11d9-9669-0800200c9a66"), null, null));
        }

        public void StopScanning()
        {
            // Clears Id1 only. The manager keeps ranging, so the next non-empty batch sets Id1
            // again.
            Id1 = "";
        }

        public List<string> BeaconReceiveData()
        {
            List<string> beaconData = new List<string>();
            // When BeaconProcess returns a list, Id1 is cleared before the list is returned. When
            // it returns null, the stored values stay as they are and the caller gets null.
            if ((beaconData = _beaconData.BeaconProcess(BluetoothAddress, Rssi, Id1, Id2, Id3)) != null)
            {
                Id1 = "";
                return beaconData;
            }
            return null;
        }

        public void BeaconOnDestroy()
        {
            // The IsBound check means this is a no-op when binding never happened or has already
            // been undone.
            if (_beaconManager != null && _beaconManager.IsBound(this))
            {
                _beaconManager.RemoveAllRangeNotifiers();
                _beaconManager.Unbind(this);
            }
        }

        protected override void AttachBaseContext(Context @base)
        {
            // SetToDefaults overwrites the copied configuration, so settings such as the system
            // font scale do not reach the new context.
            Configuration config = new Configuration();
            config.SetTo(@base.Resources.Configuration);
            config.SetToDefaults();
            Context newBase = @base.CreateConfigurationContext(config);
            base.AttachBaseContext(newBase);
        }

        protected override void OnDestroy()
        {
            // The region has the same unique id and identifier as the one ranging was started
            // with. A manager that was never made or bound has nothing to stop.
            if (_beaconManager != null && _beaconManager.IsBound(this))
            {
                _beaconManager.StopMonitoringBeaconsInRegion(new Region("myRangingRegion", Identifier.Parse("b54adc00-67f9-11d9-9669-0800200c9a66"), null, null));
                _beaconManager.StopRangingBeaconsInRegion(new Region("myRangingRegion", Identifier.Parse("b54adc00-67f9-11d9-9669-0800200c9a66"), null, null));
            }
            BeaconOnDestroy();
            // Clearing the field makes the next OnCreate build and bind a fresh manager instead of
            // reusing this one.
            _beaconManager = null;
            base.OnDestroy();
        }


        [Obsolete]
        public override Android.Content.Res.Resources Resources
        {
            get
            {
                // Every read resets the shared Resources object to the default configuration. This
                // keeps the defaults applied in AttachBaseContext in force for any later resource
                // lookup.
                Android.Content.Res.Resources res = base.Resources;
                Android.Content.Res.Configuration config = new Android.Content.Res.Configuration();
                config.SetToDefaults();
                res.UpdateConfiguration(config, res.DisplayMetrics);

                return res;
            }
        }
    }
}
