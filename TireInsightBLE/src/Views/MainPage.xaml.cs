/*
 * Acts as the app's master-detail shell. It titles its tabs from localized strings and listens for
 * messages from other pages that toggle tab swiping or jump to a stored tab. It also asks for
 * confirmation before killing the process on back. On Android, if popups are still stacked when
 * the page appears, a timer closes them all after its first one-second tick and then stops itself.
 * Each appearance also locks the screen to portrait.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Plugin.DeviceOrientation;
using Plugin.DeviceOrientation.Abstractions;
using Rg.Plugins.Popup.Services;
using TireInsightBLE.Interface;
using TireInsightBLE.Models;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace TireInsightBLE.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        private MyTimer _myTimer;
        /// <summary>
        /// Countdown for the popup-closing timer; InitTimer resets it to 1 so the first tick
        /// reaches zero.
        /// </summary>
        private int second = 1;
        public MainPage()
        {
            InitializeComponent();
            InitLanguage();
            if (Device.RuntimePlatform == Device.Android)
            {
                ToolbarItems.Add(new ToolbarItem { IconImageSource = "title" });
            }
            MessagingCenter.Subscribe<TireChangedInfoPage>(this, "DisableTabSwipe", (sender) =>
            {
                EnableSwipe(false);
            });
            MessagingCenter.Subscribe<TireChangedInfoPage>(this, "EnableTabSwipe", (sender) =>
            {
                EnableSwipe(true);
            });
            MessagingCenter.Subscribe<TireLearnPage>(this, "CallMethod", (sender) =>
            {
                SwitchPage();
            });
            MessagingCenter.Subscribe<GaragePage>(this, "TabChanged", (sender) =>
            {
                SwitchPage();
            });
        }

        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The first button (text index 93) returns true, and only that answer kills the
                // process.
                var answer = await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[16], MultiLanguage.mainLan[93], MultiLanguage.mainLan[94]);
                if (answer)
                {
                    Process.GetCurrentProcess().Kill();
                }
            });
            // Returning true always cancels the default back navigation, so the page stays unless
            // the process is killed.
            return true;
        }

        protected override void OnAppearing()
        {
            if (Device.RuntimePlatform == Device.Android && PopupNavigation.PopupStack.Count != 0)
            {
                //當離開程式再進來會出現先前搜尋的popup視窗 => _myTimer 會離開後再進來第一次進來就會跳出來
                //關閉所有popup視窗
                InitTimer();
                _myTimer.Start();
            }
            base.OnAppearing();
            //強制顯示Portrait直向畫面
            CrossDeviceOrientation.Current.LockOrientation(DeviceOrientations.Portrait);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Hides the master pane so the menu is not left open when the page returns.
            this.IsPresented = false;
        }
        public void SwitchPage()
        {
            var children = tab.Children.GetEnumerator();
            // TabPage counts MoveNext calls, so it works as a 1-based position: a value of 3
            // selects the third child.
            for (int i = 0; i < GlobalVariables.TabPage; i++)
            {
                //MoveNext的作用會傳回新位置
                children.MoveNext();
            }
            tab.CurrentPage = children.Current;
        }

        private void Tab_CurrentPageChanged(object sender, EventArgs e)
        {
            // Subscribers listen for TabChanged from GaragePage senders, so this send from
            // MainPage does not re-trigger SwitchPage here.
            MessagingCenter.Send(this, "TabChanged");
            // Swiping turned off by TireChangedInfoPage is restored on any tab change.
            EnableSwipe(true);
        }

        private void InitTimer()
        {
            second = 1;
            // Each tick decrements second, taking it from 1 to 0 on the first tick, so popups are
            // closed about one second after appearing.
            _myTimer = new MyTimer(new TimeSpan(0, 0, 1), async () =>
            {
                second--;
                if (second == 0)
                {
                    await PopupNavigation.Instance.PopAllAsync();
                    _myTimer.Stop();
                }
            });
        }

        private void InitLanguage()
        {
            tab.Title = MultiLanguage.mainLan[64];
            carInfo.Title = MultiLanguage.mainLan[1];
            carSetting.Title = MultiLanguage.mainLan[2];
            tireChangedInfo.Title = MultiLanguage.mainLan[3];
            tireLearn.Title = MultiLanguage.mainLan[4];
            about.Title = MultiLanguage.mainLan[5];
        }

        private void EnableSwipe(bool enable)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                // Android toggles swipe paging between tabs; iOS instead toggles the master-detail
                // gesture.
                tab.On<Android>().SetIsSwipePagingEnabled(enable);
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                IsGestureEnabled = enable;
            }
        }
    }
}
