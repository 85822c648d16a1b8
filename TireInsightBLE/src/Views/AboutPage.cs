/*
 * On a first run, shows the title and version with two buttons that push the garage page. It notes
 * which button was tapped in carNew_page. When the page appears again and init_page has been
 * cleared by then, it replaces the whole app with MainPage on the tab chosen by
 * GlobalVariables.TabPage. On later runs it only shows the title and version.
 */
using System;
using TireInsightBLE.Models;
using Xamarin.Forms;

namespace TireInsightBLE.Views
{
    /// <summary>
    /// The app's title and version. On a first run it is the first page and leads to the garage;
    /// once the garage has given a vehicle it opens the main page on the tab that follows.
    /// </summary>
    public class AboutPage : ContentPage
    {
        /// <summary>
        /// Read once at construction, so OnAppearing can tell that init_page changed while the
        /// garage was open.
        /// </summary>
        private readonly bool firstRun = GlobalVariables.init_page;
        private Label lbTitle = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            TextColor = Color.Black,
            FontSize = 24
        };
        private Label lbVersion = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            TextColor = Color.Black
        };
        private Button btnGarage = new Button();
        private Button btnNewVehicle = new Button();

        public AboutPage()
        {
            lbTitle.Text = MultiLanguage.mainLan[64];
            lbVersion.Text = typeof(AboutPage).Assembly.GetName().Version.ToString(3);
            btnGarage.Text = MultiLanguage.mainLan[69];
            btnNewVehicle.Text = MultiLanguage.mainLan[70];
            btnGarage.Clicked += OpenGarage;
            btnNewVehicle.Clicked += OpenGarage;
            btnGarage.IsVisible = btnNewVehicle.IsVisible = firstRun;
            BackgroundImageSource = "bg.jpg";
            NavigationPage.SetHasNavigationBar(this, false);
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children = { lbTitle, lbVersion, btnGarage, btnNewVehicle }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // On the first appearance the flag still equals firstRun, so nothing happens. On later
            // runs firstRun is false and the page never switches.
            if (firstRun && !GlobalVariables.init_page)
            {
                var mainPage = new MainPage();
                // Setting a new MainPage drops this page and the garage from navigation.
                Application.Current.MainPage = new NavigationPage(mainPage);
                mainPage.SwitchPage();
            }
        }

        private async void OpenGarage(object sender, EventArgs e)
        {
            // Both buttons share this handler and differ only by text, so rows 69 and 70 must hold
            // different texts.
            GlobalVariables.carNew_page = ((Button)sender).Text;
            await Navigation.PushAsync(new GaragePage(), false);
        }
    }
}
