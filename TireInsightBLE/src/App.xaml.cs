/*
 * Application entry point that prepares shared state before any page is shown. The constructor
 * turns on the BLE adapter and picks the UI language table from the device culture, storing it in
 * MultiLanguage.mainLan. It then builds the first page, which depends on AppData.CarIsLocked. The
 * car database is opened lazily at CarInfo.db3 under local application data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.DeviceOrientation;
using TireInsightBLE.Models;
using TireInsightBLE.AppResources;
using TireInsightBLE.Views;
using Plugin.BluetoothLE;
using TireInsightBLE.Data;
using System.IO;

namespace TireInsightBLE
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public static bool restartApp;
        /// <summary>
        /// Windows three-letter language codes mapped to language tables; some codes share a table,
        /// such as ZHH and CHT both using table 1.
        /// </summary>
        public readonly Dictionary<string, string[]> languageDetect = new Dictionary<string, string[]>
        {
            {"ZHH",MultiLanguage.TsLanguage(1, ResourceFiles.Language) },
            {"CHT",MultiLanguage.TsLanguage(1, ResourceFiles.Language) },
            {"CHS",MultiLanguage.TsLanguage(2, ResourceFiles.Language) },
            {"ENU",MultiLanguage.TsLanguage(3, ResourceFiles.Language) },
            {"JPN",MultiLanguage.TsLanguage(4, ResourceFiles.Language) },
            {"EST",MultiLanguage.TsLanguage(5, ResourceFiles.Language) },
            {"ESN",MultiLanguage.TsLanguage(5, ResourceFiles.Language) },
            {"DEU",MultiLanguage.TsLanguage(6, ResourceFiles.Language) },
        };

        private static CarInfoDatabase database;
        public static CarInfoDatabase Database
        {
            get
            {
                // Created on first access and reused afterwards.
                if (database == null)
                {
                    database = new CarInfoDatabase(
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CarInfo.db3"));
                }
                return database;
            }
        }

        public App()
        {
            // Set before InitializeComponent so the experimental RadioButton is enabled when the
            // XAML loads.
            Device.SetFlags(new string[] {
                "RadioButton_Experimental"
            });

            InitializeComponent();
            CrossBleAdapter.Current.SetAdapterState(true);
            // Must run before the pages are built so they read the chosen language.
            LanguageDetect();

            // A locked car opens MainPage on tab 1; otherwise the app starts at AboutPage with
            // init_page set.
            if (AppData.CarIsLocked)
            {
                GlobalVariables.TabPage = 1;
                MainPage = new NavigationPage(new MainPage());
            }
            else
            {
                GlobalVariables.init_page = true;
                MainPage = new NavigationPage(new AboutPage());
            }
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }


        protected override void OnResume()
        {

            // Handle when your app resumes
        }

        void LanguageDetect()
        {
            string LanguageMark = CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName;
            if (languageDetect.ContainsKey(LanguageMark))
            {
                MultiLanguage.mainLan = languageDetect[LanguageMark];
            }
            else
            {
                // Unlisted cultures fall back to table 3, the same table as ENU.
                MultiLanguage.mainLan = MultiLanguage.TsLanguage(3, ResourceFiles.Language);
            }
        }
    }
}
