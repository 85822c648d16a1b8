/*
 * Shows the loaded vehicle's tyres as tyre frames around the car picture and polls the beacon
 * scanner once a second while the page is shown. Each reading is matched to a tyre slot by its
 * sensor ID in AppData.tireID. It is then converted into the vehicle's units and coloured red when
 * out of limits. Other pages stop polling through the static timerStop and empty the labels
 * through the ClearCarInfoResults message. OnAppearing rebuilds the layout and restarts polling
 * each time the page shows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Plugin.BluetoothLE;
using TireInsightBLE.AppResources;
using TireInsightBLE.Droid;
using TireInsightBLE.Interface;
using TireInsightBLE.Models;
using Xamarin.Forms;

namespace TireInsightBLE.Views
{
    /// <summary>
    /// Watches the loaded vehicle's tyres: each tyre shows its last pressure and temperature,
    /// in red when they are out of the vehicle's limits.
    /// </summary>
    public class CarInfoPage : ContentPage
    {
        /// <summary>
        /// Static, so a page that takes over can stop polling without holding this page;
        /// OnAppearing clears it again.
        /// </summary>
        public static bool timerStop;                   // set by the pages that take over
        /// <summary>
        /// Indices into the scanner's list, in the order BeaconData builds it.
        /// </summary>
        private enum BeaconDataList
        {
            id = 0,
            temperature = 1,
            pressure = 2
        }
        private MyTimer _myTimer;
        private List<Label> lbResult = new List<Label>();
        private List<Image> imgTire = new List<Image>();
        private Image carImage = new Image
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };
        private Label lbCarName = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            TextColor = Color.Black
        };

        public CarInfoPage()
        {
            // Eight labels and frames are made once; the layout uses the first WheelNumber of
            // them, so it expects at most eight wheels.
            for (int i = 0; i < 8; i++)
            {
                lbResult.Add(new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Color.Black,
                    InputTransparent = true
                });
                imgTire.Add(new Image { Aspect = Aspect.Fill, Source = "frame1.png" });
            }
            // MessagingCenter matches on the sender type, so each of the three pages needs its own
            // subscription for the same message.
            MessagingCenter.Subscribe<GaragePage>(this, "ClearCarInfoResults", sender => ClearResults());
            MessagingCenter.Subscribe<CarSettingPage>(this, "ClearCarInfoResults", sender => ClearResults());
            MessagingCenter.Subscribe<TireChangedInfoPage>(this, "ClearCarInfoResults", sender => ClearResults());
            BackgroundImageSource = "bg.jpg";
            Content = CarInfoLayout(AppData.WheelNumber);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            carImage.Source = AppData.Image;
            lbCarName.Text = AppData.Name;
            // Rebuilding here picks up a WheelNumber that another page changed since the
            // constructor ran.
            Content = CarInfoLayout(AppData.WheelNumber);
            if (Device.RuntimePlatform == Device.Android && !string.IsNullOrEmpty(AppData.Name))
            {
                // The keep-alive service keeps the app watching while it is in the background.
                IAndroidNotification keepAlive = DependencyService.Get<IAndroidNotification>();
                // The title is compared so the service restarts only when the vehicle changed, not
                // on each return to this page.
                if (keepAlive.ServiceTitle() != AppData.Name)
                {
                    keepAlive.StartService(AppData.Name);
                }
            }
            timerStop = false;
            // Stopping the old timer first keeps one one-second loop per page; otherwise each
            // appearance would add another.
            _myTimer?.Stop();
            _myTimer = new MyTimer(new TimeSpan(0, 0, 1), ReadBeacon);
            _myTimer.Start();
        }

        private async void ReadBeacon()
        {
            if (timerStop)
            {
                _myTimer.Stop();
                return;
            }
            if (string.IsNullOrEmpty(AppData.Name))
            {
                return;
            }
            // The flag is set before the await because ticks keep coming while the alert is open.
            // It is never cleared here, so the question comes once per run. Later ticks with
            // Bluetooth off go on to read the scanner.
            if (Device.RuntimePlatform == Device.Android && CrossBleAdapter.Current.Status == AdapterStatus.PoweredOff
                && !GlobalVariables.lostBluetoothFirstWarn)
            {
                GlobalVariables.lostBluetoothFirstWarn = true;
                bool answer = await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.Notice], MultiLanguage.mainLan[(int)ConstantText.MainText.Bluoth_Open], MultiLanguage.mainLan[(int)ConstantText.MainText.YES], MultiLanguage.mainLan[(int)ConstantText.MainText.NO]);
                if (answer)
                {
                    CrossBleAdapter.Current.SetAdapterState(true);
                }
                else
                {
                    DependencyService.Get<IAndroidMsg>().ShortTime(MultiLanguage.mainLan[(int)ConstantText.MainText.Bluoth_Open]);
                }
                return;
            }
            // Null means no new reading, and the labels keep their last values.
            List<string> beaconData = DependencyService.Get<IAltBeaconService>().BeaconReceiveData();
            if (beaconData != null)
            {
                ShowReading(beaconData);
            }
        }

        private void ShowReading(List<string> beaconData)
        {
            // A car keeps five of the seven ID characters, as TireLearnPage stores them.
            string id = beaconData[(int)BeaconDataList.id];
            if (AppData.TargetType == "Car")
            {
                // "F101234" becomes "01234"; an ID shorter than seven characters throws here.
                // Other target types compare the whole ID.
                id = id.Substring(2, 5);
            }
            // The first matching slot wins, and a sensor learned into a slot at or beyond
            // WheelNumber is ignored.
            int n = Array.IndexOf(AppData.tireID, id);
            if (n < 0 || n >= AppData.WheelNumber)
            {
                return;
            }
            double temperature = double.Parse(beaconData[(int)BeaconDataList.temperature], CultureInfo.InvariantCulture);
            double pressure = double.Parse(beaconData[(int)BeaconDataList.pressure], CultureInfo.InvariantCulture);
            string pressureText;
            // Readings arrive in kPa: 250 shows as "36 psi" (250 / 6.895 = 36.26), "250 kPa" or
            // "2.50 Bar"; 60 °C shows as "140 °F".
            if (AppData.nowPressureUnit == PressureUnitList.Psi)
                pressureText = (pressure / 6.895).ToString("0") + " psi";
            else if (AppData.nowPressureUnit == PressureUnitList.Kpa)
                pressureText = pressure.ToString("0") + " kPa";
            else
                pressureText = (pressure * 0.01).ToString("0.00") + " Bar";
            string temperatureText;
            if (AppData.nowTemperatureUnit == TemperatureUnitList.UnitC)
                temperatureText = temperature.ToString("0") + " °C";
            else
                temperatureText = (temperature * 1.8 + 32).ToString("0") + " °F";
            lbResult[n].Text = pressureText + "\n" + temperatureText;
            // Limits are compared in kPa and °C whatever the display unit. A value equal to a
            // limit is within it, and only a high temperature limit exists. With the defaults, 250
            // kPa and 60 °C stay black.
            bool outOfLimits = pressure < AppData.showPressure[n, 1] || pressure > AppData.showPressure[n, 0]
                || temperature > AppData.limitTemperature[n, 0];
            lbResult[n].TextColor = outOfLimits ? Color.Red : Color.Black;
        }

        private void ClearResults()
        {
            foreach (Label result in lbResult)
            {
                result.Text = "";
                result.TextColor = Color.Black;
            }
        }

        /// <summary>
        /// carType is the wheel count. Row 0 is a half-height name row, and each pair of tyres gets
        /// a row with the left tyre in column 0 and the right in column 2. The car picture takes
        /// the narrower middle column from row 0 down.
        /// </summary>
        private Layout CarInfoLayout(int carType)
        {
            Grid grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(),
                    new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star)},
                    new ColumnDefinition()
                }
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) });
            for (int i = 0; i < carType / 2; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition());
            }
            grid.Children.Add(lbCarName, 0, 3, 0, 1);
            // set car image area
            if (carType == 2)
            {
                // With two wheels the picture instead spans the full width of row 1, and both
                // tyres sit side by side in an extra 200-unit row 2.
                grid.RowDefinitions.Add(new RowDefinition { Height = 200 });
                grid.Children.Add(carImage, 0, 3, 1, 2);
            }
            else
            {
                grid.Children.Add(carImage, 1, 2, 0, 1 + carType / 2);
            }
            // Even n goes left and odd n right: with four wheels, tyres 0 and 1 fill row 1 and
            // tyres 2 and 3 fill row 2. Frame and label share a cell, with the label drawn on top.
            for (int n = 0; n < carType; n++)
            {
                int column = (n % 2 == 0) ? 0 : 2;
                int row = (carType == 2) ? 2 : 1 + n / 2;
                grid.Children.Add(imgTire[n], column, row);
                grid.Children.Add(lbResult[n], column, row);
            }
            return grid;
        }
    }
}
