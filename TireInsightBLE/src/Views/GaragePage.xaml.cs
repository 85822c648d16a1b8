/*
 * Lets the user pick a saved vehicle, delete one, or create a new one from a carousel of vehicle
 * layouts. A single mode switch, LabelAndButtonStatus, decides which buttons, labels, list and
 * carousel are shown, and deleteFlag decides whether tapping a list row deletes or opens it.
 * Opening or creating a vehicle loads or fills the shared AppData and GlobalVariables, sends the
 * "TabChanged" and "ClearCarInfoResults" messages, then pops back to the root page. New vehicles
 * get an ID one above the highest ID read from the database when the page was built.
 */
using System.Collections.Generic;
using Rg.Plugins.Popup.Services;
using TireInsightBLE.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XFPopup.Views;

namespace TireInsightBLE.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GaragePage : ContentPage
    {
        /// <summary>
        /// Starting value for maxID before the saved rows are scanned, so the first vehicle in an
        /// empty database gets ID 1.
        /// </summary>
        private const int DefaultIdNum = 0;
        /// <summary>
        /// When true, a tapped list row is offered for deletion instead of being opened.
        /// </summary>
        private bool deleteFlag = false;
        /// <summary>
        /// Highest saved ID, shared by every instance because it is static; it is recomputed only
        /// in the constructor.
        /// </summary>
        private static int maxID = DefaultIdNum;
        private readonly List<CarouselViewItem> carouselViewItems;

        /// <summary>
        /// All three tables are indexed with item.Source.ToString() of the tapped carousel image,
        /// so each key must equal that text for one carousel file; a missing key throws
        /// KeyNotFoundException.
        /// </summary>
        public readonly Dictionary<string, int> dicWheelNumber = new Dictionary<string, int>()
        {
            {"File: addm2.png", 2},
            {"File: adda2.png", 2},
            {"File: adda4.png", 4},
            {"File: addc4.png", 4},
            {"File: addc4a2.png", 6},
            {"File: addc6.png", 6},
            {"File: addc4a4.png", 8}
        };

        /// <summary>
        /// Target type written to AppData.TargetType for each layout; only the first entry differs
        /// from the rest.
        /// </summary>
        public readonly Dictionary<string, string> dicTargetType = new Dictionary<string, string>()
        {
            { "File: addm2.png", "Motocycle" },
            { "File: adda2.png", "Car" },
            { "File: adda4.png", "Car" },
            { "File: addc4.png", "Car" },
            { "File: addc4a2.png", "Car" },
            { "File: addc6.png", "Car" },
            { "File: addc4a4.png", "Car" },
        };

        /// <summary>
        /// Picture used both as the default and as the current image of a new vehicle.
        /// </summary>
        public readonly Dictionary<string, string> dicCarPic = new Dictionary<string, string>()
        {
            { "File: addm2.png", "m2.png" },
            { "File: adda2.png", "a2.png" },
            { "File: adda4.png", "a4.png" },
            { "File: addc4.png", "car_cub368x763.png" },
            { "File: addc4a2.png", "c4a2.png" },
            { "File: addc6.png", "c6_1.png" },
            { "File: addc4a4.png", "c4a4.png" },
        };

        public GaragePage()
        {
            // The database read is queued on the main thread, and the list is filled once it
            // completes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                listView.ItemsSource = await App.Database.GetListViewItemAsync();

                // Reset before scanning so that a rebuilt page does not keep a stale maximum; for
                // saved IDs 1, 3 and 7 maxID ends at 7, and the next new vehicle gets 8.
                maxID = DefaultIdNum;
                foreach (var item in listView.ItemsSource)
                {
                    int resultId = ((ListViewItem)item).ID;
                    if (resultId > maxID)
                    {
                        maxID = resultId;
                    }
                }
            });

            InitializeComponent();
            InitLanguage();

            carouselViewItems = new List<CarouselViewItem>
            {
                new CarouselViewItem { newVehicleImage = "addm2.png" },
                new CarouselViewItem { newVehicleImage = "adda2.png" },
                new CarouselViewItem { newVehicleImage = "addc4.png" },
                new CarouselViewItem { newVehicleImage = "adda4.png" },
                new CarouselViewItem { newVehicleImage = "addc6.png" },
                new CarouselViewItem { newVehicleImage = "addc4a2.png" },
                new CarouselViewItem { newVehicleImage = "addc4a4.png" },
            };
            newVehicleView.ItemsSource = carouselViewItems;

            // carNew_page matching the text later shown on labelNewVehicle opens the page straight
            // in new-vehicle mode with the carousel; otherwise it opens in the normal garage mode
            // with the list.
            if (GlobalVariables.carNew_page.Equals(MultiLanguage.mainLan[70]))
            {
                LabelAndButtonStatus(true, false, false, true);
            }
            else
            {
                LabelAndButtonStatus(false, true, true, false);
            }

            listView.ItemSelected += async (sender, e) =>
            {
                // Clearing SelectedItem raises ItemSelected again with null, so that event must be
                // ignored.
                if (e.SelectedItem == null)
                {
                    return;
                }

                if (deleteFlag)
                {
                    var vehicle = e.SelectedItem as ListViewItem;

                    var result = await DisplayAlert(MultiLanguage.mainLan[74],
                        MultiLanguage.mainLan[74]+"  \"" + vehicle.Name + "\"",
                        MultiLanguage.mainLan[93], MultiLanguage.mainLan[94]);
                    if (result)
                    {
                        await App.Database.DeleteListViewItemAsync(vehicle);
                        listView.ItemsSource = await App.Database.GetListViewItemAsync();
                    }
                    else
                    {
                        // Clearing the selection on cancel lets the same row be tapped again.
                        listView.SelectedItem = null;
                    }
                }
                else  // car selected
                {
                    // Opening a vehicle loads its row into the shared data and moves to tab 1
                    // before the other pages are told to refresh.
                    DataBaseOper.LoadData(e.SelectedItem as ListViewItem);
                    GlobalVariables.TabPage = 1;

                    MessagingCenter.Send(this, "TabChanged");
                    MessagingCenter.Send(this, "ClearCarInfoResults");

                    // init_page is cleared on first use, so the Android busy popup is pushed at
                    // most once per run of the flag.
                    if (GlobalVariables.init_page)
                    {
                        GlobalVariables.init_page = false;

                        if (Device.RuntimePlatform == Device.Android)
                        {
                            await PopupNavigation.Instance.PushAsync(new ActivityIndPage(), true);
                        }
                    }

                    await Navigation.PopToRootAsync(true);
                }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            CarInfoPage.timerStop = true;
        }

        /// <summary>
        /// Returning true always consumes the back button; the app closes only if the user
        /// confirms.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var result = await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[16], MultiLanguage.mainLan[93], MultiLanguage.mainLan[94]);
                if (result)
                {
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
            });

            return true;
        }

        private void BtnGarage_Clicked(object sender, System.EventArgs e)
        {
            deleteFlag = false;
            LabelAndButtonStatus(false,true,true, false);
        }

        private void BtnDelete_Clicked(object sender, System.EventArgs e)
        {
            deleteFlag = true;
            LabelAndButtonStatus(true,false, false, false);
        }

        private void BtnNewVehicle_Clicked(object sender, System.EventArgs e)
        {
            LabelAndButtonStatus(true, false, false, true);
        }

        /// <summary>
        /// The list and the carousel with its indicator are always shown in opposite states; garage
        /// mode passes (false, true, true, false), delete mode (true, false, false, false) and
        /// new-vehicle mode (true, false, false, true).
        /// </summary>
        private void LabelAndButtonStatus(bool garageStatus, bool deleteStatus, bool newVehicleStatus, bool imageNewVehicleStatus)
        {
            btnGarage.IsEnabled = garageStatus;
            btnGarage.IsVisible = garageStatus;
            labelGarage.IsVisible = garageStatus;
            btnNewVehicle.IsEnabled = newVehicleStatus;
            btnNewVehicle.IsVisible = newVehicleStatus;
            labelNewVehicle.IsVisible = newVehicleStatus;
            btnDelete.IsVisible = deleteStatus;
            btnDelete.IsEnabled = deleteStatus;
            labelDelete.IsVisible = deleteStatus;

            listView.IsVisible = !imageNewVehicleStatus;
            listView.IsEnabled = !imageNewVehicleStatus;
            newVehicleView.IsVisible = imageNewVehicleStatus;
            newVehicleView.IsEnabled = imageNewVehicleStatus;
            indicatorView.IsVisible = imageNewVehicleStatus;
            indicatorView.IsEnabled = imageNewVehicleStatus;
        }

        private async void ImageBtnNewVehicle_Clicked(object sender, System.EventArgs e)
        {

            // Shared data is reset first so that no field of a previously opened vehicle carries
            // over into the new one.
            DataBaseOper.InitData();
            var item = (ImageButton)sender;

            GlobalVariables.TabPage = 4;
            GlobalVariables.jumpFromCarNew = true;

            GlobalVariables.lostBluetoothFirstWarn = false;

            // For example, the addc4a2.png image gives 6 wheels, type "Car" and picture c4a2.png.
            AppData.WheelNumber = dicWheelNumber[item.Source.ToString()];
            AppData.TargetType = dicTargetType[item.Source.ToString()];
            AppData.CarDefaultPic = dicCarPic[item.Source.ToString()];
            AppData.Image = dicCarPic[item.Source.ToString()];

            MessagingCenter.Send(this, "TabChanged");
            MessagingCenter.Send(this, "ClearCarInfoResults");

            // The ID must be set before StoreData so that the stored row does not reuse an
            // existing ID.
            AppData.ID = maxID + 1;

            var listviewItem = new ListViewItem();
            DataBaseOper.StoreData(ref listviewItem);

            if (GlobalVariables.init_page)
            {
                GlobalVariables.init_page = false;
                // The create button is disabled on first use so that a second tap during
                // navigation cannot store a duplicate vehicle.
                imageBtnNewVehicle.IsEnabled = false;

                if (Device.RuntimePlatform == Device.Android)
                {
                    await PopupNavigation.Instance.PushAsync(new ActivityIndPage(), true);
                }
            }

            await Navigation.PopToRootAsync(true);
        }

        private void InitLanguage()
        {
            Title = MultiLanguage.mainLan[64];
            labelGarage.Text = MultiLanguage.mainLan[69];
            labelNewVehicle.Text = MultiLanguage.mainLan[70];
            labelDelete.Text = MultiLanguage.mainLan[72];
        }

        private void BtnNewVehicle_SizeChanged(object sender, System.EventArgs e)
        {
            var view = (View)sender;

            // The fitted size lies between 10 and 50 for the button width and 2.5th of its height;
            // the same size is copied to the other two labels so all three match.
            labelNewVehicle.FontSize = FontSizer.CalculateMaxFontSize(
                labelNewVehicle,
                10, 50,
                view.Width, view.Height / 2.5, true, false);

            double size = labelNewVehicle.FontSize;
            labelDelete.FontSize = size;
            labelGarage.FontSize = size;
        }
    }
}
