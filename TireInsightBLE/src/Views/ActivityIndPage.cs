using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace XFPopup.Views
{
    /// <summary>
    /// Shown over the app while the main page loads; MainPage closes it.
    /// </summary>
    public class ActivityIndPage : PopupPage
    {
        private ActivityIndicator indicator = new ActivityIndicator
        {
            IsRunning = true,
            Color = Color.White,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };

        public ActivityIndPage()
        {
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.5);
            Content = indicator;
        }
    }
}
