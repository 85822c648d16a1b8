/*
 * Builds the side menu's item list and routes each tap. Selecting an entry does one of three
 * things: it shows a locked-car alert; it opens GaragePage after storing a menu title in
 * GlobalVariables.carNew_page and, on Android, stopping the beacon scan; or it asks the user to
 * confirm closing the app. Titles are read from MultiLanguage.mainLan when the page is
 * constructed, so they reflect the language loaded at that moment. After each tap the handler
 * clears the selection so the same entry can be chosen again.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TireInsightBLE.Models;
using Xamarin.Essentials;
using TireInsightBLE.Droid;

namespace TireInsightBLE.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        List<HomeMenuItem> menuItems;

        public MenuPage()
        {
            InitializeComponent();
            menuItems = new List<HomeMenuItem>
            {
                new HomeMenuItem {Id = MenuItemType.Garage, Title = MultiLanguage.mainLan[69] },     // 검삽일지
                new HomeMenuItem {Id = MenuItemType.CarNewItem, Title = MultiLanguage.mainLan[70] },   // 차량정보
                new HomeMenuItem {Id = MenuItemType.CloseApp, Title = MultiLanguage.mainLan[75] }     // 종료
            };
            ListViewMenu.ItemsSource = menuItems;

            ListViewMenu.BackgroundColor = Color.Black;

            ListViewMenu.ItemSelected += async (sender, e) =>
            {
                // This handler also fires when the selection is cleared at the end, and this check
                // ignores that second event.
                if (e.SelectedItem == null)
                    return;

                // Garage and CarNewItem take the same path, and differ only in which title is
                // written to carNew_page.
                switch (((HomeMenuItem)e.SelectedItem).Id)
                {
                    case MenuItemType.Garage:             // 검삽일지
                        // While AppData.CarIsLocked is true, no page opens. Only an alert is
                        // shown, and the selection is still cleared afterwards.
                        if (AppData.CarIsLocked == true)
                        {
                            await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[96], MultiLanguage.mainLan[12]);
                        }
                        else
                        {
                            GlobalVariables.carNew_page = MultiLanguage.mainLan[69];
                            // The Android beacon scan is stopped before the page is pushed; on
                            // other platforms no scan call is made.
                            if (Device.RuntimePlatform == Device.Android)
                                DependencyService.Get<IAltBeaconService>().StopScanning(); // 스캔 중지
                            await Navigation.PushAsync(new GaragePage(), false);
                        }
                        break;
                    case MenuItemType.CarNewItem:         // 차량정보
                        if (AppData.CarIsLocked == true)
                        {
                            await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[96], MultiLanguage.mainLan[12]);
                        }
                        else
                        {
                            GlobalVariables.carNew_page = MultiLanguage.mainLan[70];
                            if (Device.RuntimePlatform == Device.Android)
                                DependencyService.Get<IAltBeaconService>().StopScanning(); // 스캔 중지
                            await Navigation.PushAsync(new GaragePage(), false);
                        }
                        break;
                    case MenuItemType.CloseApp:           // 종료
                        // With both accept and cancel labels, DisplayAlert returns true only when
                        // the accept button is pressed.
                        var result1 = await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[16], MultiLanguage.mainLan[93], MultiLanguage.mainLan[94]);

                        if (result1 == true)
                        {
                            // Kill ends the process at once, without the usual app lifecycle
                            // callbacks.
                            Process.GetCurrentProcess().Kill();
                        }
                        break;

                }

                // Without this reset, tapping the item that is already selected would raise no
                // ItemSelected event.
                ListViewMenu.SelectedItem = null;
            };

        }
    }
}
