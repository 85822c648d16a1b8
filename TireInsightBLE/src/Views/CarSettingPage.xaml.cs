/*
 * Edits the alert limits of the current vehicle for each wheel: a temperature ceiling plus low and
 * high pressure limits, shown in °C or °F and in kPa, psi or Bar. On appearing, the stored limits
 * are copied from AppData into the wheelData grid, and the radio buttons, sliders and labels are
 * synced to the stored units. The sliders hold Celsius and psi, while wheelData,
 * AppData.limitPressure and AppData.showPressure hold kPa (psi × 6.895). Choosing a wheel tab
 * loads its row into the sliders, and prompts and slider events keep the labels in the current
 * unit. Save and Default write rows back into wheelData and AppData, then persist through
 * DataBaseOper.StoreData and App.Database. A lock toggle dims and disables the controls, and
 * separate handlers change the photo, the name and the locked flag, each saving at once.
 */
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using System;
using System.Collections.Generic;
using System.Linq;
using TireInsightBLE.Interface;
using TireInsightBLE.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TireInsightBLE.Views
{
#pragma warning disable CS0618 // 類型或成員已被取代
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarSettingPage : ContentPage
    {
        /// <summary>
        /// Guards isInCall so that CarImage_Clicked runs only one photo flow at a time, even when
        /// the button is tapped again while a dialog is open.
        /// </summary>
        private object syncLock = new object();
        public enum CarSettingDataList
        {
            CelsiusChecked = 0,                 //摄式
            FahrenheitChecked = 1,              //华式
            TemperatureValue = 2,
            PsiChecked = 3,                     //Psi
            KpaChecked = 4,                     //kPa
            BarChecked = 5,                     //Bar
            LowPressureLimitationValue = 6,
            HighPressureLimitationValue = 7
        }
        /// <summary>
        /// BtnDefault_Clicked writes these defaults straight into the sliders, so temperature is in
        /// Celsius and both pressures are in psi. Once stored, 26.1 psi × 6.895 ≈ 179.96 kPa and
        /// 43.5 psi × 6.895 ≈ 299.93 kPa.
        /// </summary>
        private const double DefaultTemperatureValue = 80;
        private const double DefaultLowPressureValue = 26.1;
        private const double DefaultHighPressureValue = 43.5;
        /// <summary>
        /// These min/max pairs only fill the range labels in GroupUnit_Changed. The pressure
        /// prompts parse those label texts back to validate entries, so changing a constant here
        /// also changes the range a typed value must fall in.
        /// </summary>
        private const double MinimumKpaValue = 50;
        private const double MaximumKpaValue = 637;
        private const double MinimumPsiValue = 7;
        private const double MaximumPsiValue = 92;
        private const double MinimumBarValue = 0.5;
        private const double MaximumBarValue = 6.37;
        public bool LockSta = true;
        /// <summary>
        /// One row per wheel index (0–7) and one column per CarSettingDataList entry.
        /// LoadingSetting and BtnDefault_Clicked loop to AppData.tireID.Length, so that length must
        /// not exceed the 8 rows.
        /// </summary>
        public double[,] wheelData = new double[8, 8];
        /// <summary>
        /// Holds the last photo picked or taken in CarImage_Clicked; its Path goes into
        /// AppData.Image and its stream feeds the on-page image.
        /// </summary>
        public MediaFile _mediaFile;                                // 照片檔案
        /// <summary>
        /// A prompt handler sets this flag just before it writes a slider. The slider's
        /// ValueChanged handler then clears it once instead of reformatting the label, so the label
        /// keeps the text the user typed.
        /// </summary>
        public bool btnInsertFlag = false;                          // 判斷是否按下按鈕代表的指令
        /// <summary>
        /// These are the current display units. The radio handlers update them, and BtnSave_Clicked
        /// copies them to AppData.nowTemperatureUnit and AppData.nowPressureUnit.
        /// </summary>
        public TemperatureUnitList TempUnit = TemperatureUnitList.UnitC;
        private PressureUnitList PressureUnit = PressureUnitList.Kpa;
        /// <summary>
        /// True while CarImage_Clicked is between its entry guard and its finally block.
        /// </summary>
        private bool isInCall = false;
        public CarSettingPage()
        {
            InitializeComponent();
            InitLanguage();
            // When MainPage sends TabChanged, the page locks itself again: the lock icon is reset,
            // and every settings control is dimmed to 0.3 and disabled, just as a lock through
            // LockBtn_Clicked does.
            MessagingCenter.Subscribe<MainPage>(this, "TabChanged", (sender) =>
            {
                lockBtn.Source = "lock_57x57.png";
                CarSettingOpacity_Enable(0.3, false);
            });
        }
        /// <summary>
        /// 初始化label 的LANGUAGE
        /// </summary>
        private void InitLanguage()
        {
            //車輛輪胎設定
            frontWheel.Text = MultiLanguage.mainLan[57];
            rearWheel.Text = MultiLanguage.mainLan[58];
            // The A1 and A2 captions are fixed text, not entries from the language table.
            a1Wheel.Text = "A1";
            a2Wheel.Text = "A2";
            upperTemperature.Text = MultiLanguage.mainLan[62];
            pressureUnit.Text = MultiLanguage.mainLan[60];
            tireMonitorRange.Text = MultiLanguage.mainLan[63];
            lowerTirePressureValue.Text = MultiLanguage.mainLan[89];
            upperTirePressureValue.Text = MultiLanguage.mainLan[88];
            labelDefault.Text = MultiLanguage.mainLan[61];
            labelSave.Text = MultiLanguage.mainLan[14];
            lbLockCheckBox.Text = MultiLanguage.mainLan[96];
        }
        /// <summary>
        /// 開始切換到這一頁的時候，讀取資料庫的資訊到頁面
        /// </summary>
        protected override void OnAppearing()
        {
            // Sets CarInfoPage's timer-stop flag while this page is open; Default and Save set it
            // again before they run.
            CarInfoPage.timerStop = true;
            // Loads the limits and syncs the unit radios, sliders and labels before the wheel-tab
            // visibility below is decided.
            LoadingSetting();
            // An unnamed vehicle shows a placeholder name; LockBtn_Clicked also does nothing while
            // the name is empty.
            if (string.IsNullOrEmpty(AppData.Name))
            {
                carName.Text = "NoID";
            }
            else
            {
                carName.Text = AppData.Name;
            }
            // Picks the wheel tabs to show. A motorcycle uses front and rear only, a two-wheel car
            // hides every tab, and 4, 6 or 8 wheels add one tab per axle pair. Any other wheel
            // count leaves visibility as it was before.
            if (AppData.TargetType == "Motocycle")
            {
                frontWheel.IsVisible = true;
                rearWheel.IsVisible = true;
                a1Wheel.IsVisible = false;
                a2Wheel.IsVisible = false;
            }
            else if (AppData.TargetType == "Car" && AppData.WheelNumber == 2)
            {
                frontWheel.IsVisible = false;
                rearWheel.IsVisible = false;
                a1Wheel.IsVisible = false;
                a2Wheel.IsVisible = false;
            }
            else if (AppData.WheelNumber == 4)
            {
                frontWheel.IsVisible = true;
                rearWheel.IsVisible = true;
                a1Wheel.IsVisible = false;
                a2Wheel.IsVisible = false;
            }
            else if (AppData.WheelNumber == 6)
            {
                frontWheel.IsVisible = true;
                rearWheel.IsVisible = true;
                a1Wheel.IsVisible = true;
                a2Wheel.IsVisible = false;
            }
            else if (AppData.WheelNumber == 8)
            {
                frontWheel.IsVisible = true;
                rearWheel.IsVisible = true;
                a1Wheel.IsVisible = true;
                a2Wheel.IsVisible = true;
            }
            // Refits the name font to its current bounds, since carName.Text may have just
            // changed.
            CarName_SizeChanged(carName, null);
            // The photo is hidden for an unnamed vehicle.
            carImage.IsVisible = !string.IsNullOrEmpty(AppData.Name);
            carImage.Source = AppData.Image;
            lockCheckBox.IsChecked = AppData.CarIsLocked;
            GlobalVariables.TabPage = 2;
            // The page reopens with the first wheel tab selected.
            frontWheel.IsChecked = true;
        }
        /// <summary>
        /// 從資料庫讀取wheelData資訊，並連動到頁面
        /// </summary>
        private void LoadingSetting()
        {
            //讀取所有手機內舊的數值
            for (int n = 0; n < AppData.tireID.Length; n++)
            {
                // limitTemperature column 0 is the Celsius ceiling. In limitPressure, column 0 is
                // the high limit and column 1 the low limit, both in kPa. Only values are loaded
                // here; the *Checked columns keep whatever was last written to them.
                wheelData[n, (int)CarSettingDataList.TemperatureValue] = AppData.limitTemperature[n, 0];
                wheelData[n, (int)CarSettingDataList.HighPressureLimitationValue] = AppData.limitPressure[n, 0];
                wheelData[n, (int)CarSettingDataList.LowPressureLimitationValue] = AppData.limitPressure[n, 1];
            }

            // The units come from AppData as a whole, not from the per-row *Checked columns.
            TempUnit = AppData.nowTemperatureUnit;
            PressureUnit = AppData.nowPressureUnit;
            // Runs after wheelData and the units are filled, because the handlers it calls read
            // both.
            DisplayLoading();
        }
        /// <summary>
        /// 連動temperature and pressure 單位的相關event
        /// </summary>
        private void DisplayLoading()
        {
            //連動Radio Button
            if (TempUnit == TemperatureUnitList.UnitC)
                tempC.IsChecked = true;
            else
                tempF.IsChecked = true;
            // GroupTemp_Changed reads tempC.IsChecked rather than its sender, so passing tempC
            // works whichever unit is checked. It refreshes the range labels, the temperature
            // label and TempUnit.
            GroupTemp_Changed(tempC, null);
            if (PressureUnit == PressureUnitList.Psi)
                unitpsi.IsChecked = true;
            else if (PressureUnit == PressureUnitList.Kpa)
                unitkPa.IsChecked = true;
            else
                unitBar.IsChecked = true;
            // GroupUnit_Changed likewise checks the radio states itself. GroupWheel_Changed runs
            // last so that the sliders and labels show the selected wheel's stored row in the
            // units just chosen.
            GroupUnit_Changed(unitpsi, null);
            GroupWheel_Changed(frontWheel, null);
        }
        /// <summary>
        /// 系統預設值部分的更新
        /// </summary>
        private void MotocycleDataProcess()
        {
            // Motorcycle rows are fixed: 0 is the front wheel and 1 the rear. The selected wheel
            // gets the page values, and the other wheel only has its showPressure rebuilt.
            int frontIndex = 0;
            int rearIndex = 1;
            // Whole-psi versions of the slider values, used only for showPressure in psi mode.
            // AwayFromZero turns 32.5 into 33.
            double lowPressureIntegral = Math.Round(lowSlider.Value, 0, MidpointRounding.AwayFromZero);
            double highPressureIntegral = Math.Round(highSlider.Value, 0, MidpointRounding.AwayFromZero);
            if (frontWheel.IsChecked)
            {
                wheelData[frontIndex, (int)CarSettingDataList.CelsiusChecked] = Convert.ToDouble(tempC.IsChecked);
                wheelData[frontIndex, (int)CarSettingDataList.FahrenheitChecked] = Convert.ToDouble(tempF.IsChecked);
                wheelData[frontIndex, (int)CarSettingDataList.TemperatureValue] = tempSlider.Value;
                wheelData[frontIndex, (int)CarSettingDataList.PsiChecked] = Convert.ToDouble(unitpsi.IsChecked);
                wheelData[frontIndex, (int)CarSettingDataList.KpaChecked] = Convert.ToDouble(unitkPa.IsChecked);
                wheelData[frontIndex, (int)CarSettingDataList.BarChecked] = Convert.ToDouble(unitBar.IsChecked);
                // Converts the slider's psi to stored kPa; for example, 32 psi × 6.895 = 220.64
                // kPa.
                wheelData[frontIndex, (int)CarSettingDataList.LowPressureLimitationValue] = lowSlider.Value * 6.895;
                wheelData[frontIndex, (int)CarSettingDataList.HighPressureLimitationValue] = highSlider.Value * 6.895;
                // In psi mode, showPressure keeps a whole psi value converted to kPa, so a psi
                // display shows an integer: a slider at 32.4 gives 32, which becomes 220.64 kPa.
                // The other wheel gets the same treatment from its stored kPa: 225 / 6.895 ≈
                // 32.63, rounded to 33, becomes 227.535 kPa.
                if (unitpsi.IsChecked)
                {
                    AppData.showPressure[frontIndex, 1] = lowPressureIntegral * 6.895;
                    AppData.showPressure[frontIndex, 0] = highPressureIntegral * 6.895;
                    double lowTemp = wheelData[rearIndex, (int)CarSettingDataList.LowPressureLimitationValue] / 6.895;
                    double highTemp = wheelData[rearIndex, (int)CarSettingDataList.HighPressureLimitationValue] / 6.895;
                    double lowR = Math.Round(lowTemp, MidpointRounding.AwayFromZero);
                    double highR = Math.Round(highTemp, MidpointRounding.AwayFromZero);
                    AppData.showPressure[rearIndex, 1] = lowR * 6.895;
                    AppData.showPressure[rearIndex, 0] = highR * 6.895;
                }
                else
                {
                    // Outside psi mode, showPressure takes the unrounded kPa for both wheels.
                    AppData.showPressure[frontIndex, 1] = lowSlider.Value * 6.895;
                    AppData.showPressure[frontIndex, 0] = highSlider.Value * 6.895;
                    AppData.showPressure[rearIndex, 1] = wheelData[rearIndex, (int)CarSettingDataList.LowPressureLimitationValue];
                    AppData.showPressure[rearIndex, 0] = wheelData[rearIndex, (int)CarSettingDataList.HighPressureLimitationValue];
                }
                // The limit arrays take the unrounded slider values, so the rounding above affects
                // showPressure only.
                AppData.limitTemperature[frontIndex, 0] = tempSlider.Value;
                AppData.limitPressure[frontIndex, 1] = lowSlider.Value * 6.895;
                AppData.limitPressure[frontIndex, 0] = highSlider.Value * 6.895;
            }
            else
            {
                // The rear branch mirrors the front one with the two indices swapped.
                wheelData[rearIndex, (int)CarSettingDataList.CelsiusChecked] = Convert.ToDouble(tempC.IsChecked);
                wheelData[rearIndex, (int)CarSettingDataList.FahrenheitChecked] = Convert.ToDouble(tempF.IsChecked);
                wheelData[rearIndex, (int)CarSettingDataList.TemperatureValue] = tempSlider.Value;
                wheelData[rearIndex, (int)CarSettingDataList.PsiChecked] = Convert.ToDouble(unitpsi.IsChecked);
                wheelData[rearIndex, (int)CarSettingDataList.KpaChecked] = Convert.ToDouble(unitkPa.IsChecked);
                wheelData[rearIndex, (int)CarSettingDataList.BarChecked] = Convert.ToDouble(unitBar.IsChecked);
                wheelData[rearIndex, (int)CarSettingDataList.LowPressureLimitationValue] = lowSlider.Value * 6.895;
                wheelData[rearIndex, (int)CarSettingDataList.HighPressureLimitationValue] = highSlider.Value * 6.895;
                if (unitpsi.IsChecked)
                {
                    AppData.showPressure[rearIndex, 1] = lowPressureIntegral * 6.895;
                    AppData.showPressure[rearIndex, 0] = highPressureIntegral * 6.895;
                    double lowTemp = wheelData[frontIndex, (int)CarSettingDataList.LowPressureLimitationValue] / 6.895;
                    double highTemp = wheelData[frontIndex, (int)CarSettingDataList.HighPressureLimitationValue] / 6.895;
                    double lowR = Math.Round(lowTemp, MidpointRounding.AwayFromZero);
                    double highR = Math.Round(highTemp, MidpointRounding.AwayFromZero);
                    AppData.showPressure[frontIndex, 1] = lowR * 6.895;
                    AppData.showPressure[frontIndex, 0] = highR * 6.895;
                }
                else
                {
                    AppData.showPressure[rearIndex, 1] = lowSlider.Value * 6.895;
                    AppData.showPressure[rearIndex, 0] = highSlider.Value * 6.895;
                    AppData.showPressure[frontIndex, 1] = wheelData[frontIndex, (int)CarSettingDataList.LowPressureLimitationValue];
                    AppData.showPressure[frontIndex, 0] = wheelData[frontIndex, (int)CarSettingDataList.HighPressureLimitationValue];
                }
                AppData.limitTemperature[rearIndex, 0] = tempSlider.Value;
                AppData.limitPressure[rearIndex, 1] = lowSlider.Value * 6.895;
                AppData.limitPressure[rearIndex, 0] = highSlider.Value * 6.895;
            }
        }
        /// <summary>
        /// 系統預設值部分的更新
        /// </summary>
        private void CarDataProcess()
        {
            // Car wheels are edited in pairs. The checked tab sets startnum to 0, 2, 4 or 6
            // (front, rear, A1, otherwise A2), and rows startnum and startnum + 1 receive
            // identical values.
            int startnum;
            // Starts with all eight rows; each edited row is removed below. For example, with rear
            // selected, rows 2 and 3 are written and otherNum ends as {0, 1, 4, 5, 6, 7}.
            List<int> otherNum = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7 };
            if (frontWheel.IsChecked)
            {
                startnum = 0;
            }
            else if (rearWheel.IsChecked)
            {
                startnum = 2;
            }
            else if (a1Wheel.IsChecked)
            {
                startnum = 4;
            }
            else
            {
                startnum = 6;
            }
            // Whole-psi slider values, used as in MotocycleDataProcess: 36.5 psi rounds to 37,
            // which becomes 255.115 kPa in showPressure.
            double lowPressureIntegral = Math.Round(lowSlider.Value, 0, MidpointRounding.AwayFromZero);
            double highPressureIntegral = Math.Round(highSlider.Value, 0, MidpointRounding.AwayFromZero);
            for (int n = startnum; n < startnum + 2; n++)
            {
                otherNum.Remove(n);
                wheelData[n, (int)CarSettingDataList.CelsiusChecked] = Convert.ToDouble(tempC.IsChecked);
                wheelData[n, (int)CarSettingDataList.FahrenheitChecked] = Convert.ToDouble(tempF.IsChecked);
                wheelData[n, (int)CarSettingDataList.TemperatureValue] = tempSlider.Value;
                wheelData[n, (int)CarSettingDataList.PsiChecked] = Convert.ToDouble(unitpsi.IsChecked);
                wheelData[n, (int)CarSettingDataList.KpaChecked] = Convert.ToDouble(unitkPa.IsChecked);
                wheelData[n, (int)CarSettingDataList.BarChecked] = Convert.ToDouble(unitBar.IsChecked);
                wheelData[n, (int)CarSettingDataList.LowPressureLimitationValue] = lowSlider.Value * 6.895;
                wheelData[n, (int)CarSettingDataList.HighPressureLimitationValue] = highSlider.Value * 6.895;
                // In psi mode, showPressure gets the integer psi converted to kPa; the limit
                // arrays below still take the exact slider values.
                if (unitpsi.IsChecked)
                {
                    AppData.showPressure[n, 1] = lowPressureIntegral * 6.895;
                    AppData.showPressure[n, 0] = highPressureIntegral * 6.895;
                }
                else
                {
                    AppData.showPressure[n, 1] = lowSlider.Value * 6.895;
                    AppData.showPressure[n, 0] = highSlider.Value * 6.895;
                }
                AppData.limitTemperature[n, 0] = tempSlider.Value;
                AppData.limitPressure[n, 1] = lowSlider.Value * 6.895;
                AppData.limitPressure[n, 0] = highSlider.Value * 6.895;
            }
            // Rows not edited keep their limits. Only their showPressure is rebuilt from the
            // stored kPa for the unit being saved, so every row matches that unit. This loop
            // covers all eight rows whatever the wheel count.
            foreach (int n in otherNum)
            {
                if (unitpsi.IsChecked)
                {
                    double lowTemp = wheelData[n, (int)CarSettingDataList.LowPressureLimitationValue] / 6.895;
                    double highTemp = wheelData[n, (int)CarSettingDataList.HighPressureLimitationValue] / 6.895;
                    double lowR = Math.Round(lowTemp, MidpointRounding.AwayFromZero);
                    double highR = Math.Round(highTemp, MidpointRounding.AwayFromZero);
                    AppData.showPressure[n, 1] = lowR * 6.895;
                    AppData.showPressure[n, 0] = highR * 6.895;
                }
                else
                {
                    AppData.showPressure[n, 1] = wheelData[n, (int)CarSettingDataList.LowPressureLimitationValue];
                    AppData.showPressure[n, 0] = wheelData[n, (int)CarSettingDataList.HighPressureLimitationValue];
                }
            }
        }
        /// <summary>
        /// 改變temperature unit
        /// 到這頁的時候會先call這個function
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GroupTemp_Changed(object sender, EventArgs e)
        {
            // The range labels are 60–80 °C. In Fahrenheit the same range is shown converted: 60 ×
            // 1.8 + 32 = 140 and 80 × 1.8 + 32 = 176. TempBtn_Clicked validates typed values
            // against these label texts.
            if (tempC.IsChecked)
            {
                tempMin.Text = "60";
                tempMax.Text = "80";
                // The slider holds Celsius; only the label is converted.
                lbTemperature.Text = tempSlider.Value.ToString("#");
                TempUnit = TemperatureUnitList.UnitC;
            }
            else
            {
                tempMin.Text = "140";
                tempMax.Text = "176";
                // For example, a slider at 70 °C is shown as 158.
                lbTemperature.Text = (tempSlider.Value * 1.8 + 32).ToString("#");
                TempUnit = TemperatureUnitList.UnitF;
            }
        }
        /// <summary>
        /// 改變wheel unit
        /// 到這頁的時候會先call這個function
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GroupWheel_Changed(object sender, EventArgs e)
        {
            // Maps the checked tab to the row loaded into the controls. For a car, the first row
            // of each pair (0, 2, 4 or 6) stands for both wheels, because CarDataProcess writes
            // the pair identically.
            int wheelIndex;
            if (AppData.TargetType == "Motocycle")
            {
                if (frontWheel.IsChecked)
                    wheelIndex = 0;
                else
                    wheelIndex = 1;
            }
            else if (frontWheel.IsChecked)
            {
                wheelIndex = 0;
            }
            else if (rearWheel.IsChecked)
            {
                wheelIndex = 2;
            }
            else if (a1Wheel.IsChecked)
            {
                wheelIndex = 4;
            }
            else
            {
                wheelIndex = 6;
            }
            // The sliders take Celsius and psi (stored kPa / 6.895). Their ValueChanged handlers
            // may reformat the labels, and the label lines below then set them again from the
            // stored row.
            tempSlider.Value = wheelData[wheelIndex, (int)CarSettingDataList.TemperatureValue];
            lowSlider.Value = wheelData[wheelIndex, (int)CarSettingDataList.LowPressureLimitationValue] / 6.895;
            highSlider.Value = wheelData[wheelIndex, (int)CarSettingDataList.HighPressureLimitationValue] / 6.895;
            if (tempC.IsChecked)
                lbTemperature.Text = wheelData[wheelIndex, (int)CarSettingDataList.TemperatureValue].ToString("#");
            else
                lbTemperature.Text = (wheelData[wheelIndex, (int)CarSettingDataList.TemperatureValue] * 1.8 + 32).ToString("#");
            // Formats the stored kPa in the checked unit. For 300 kPa the label shows "300" in
            // kPa, 300 / 6.895 ≈ 43.51 shown as "44" in psi, and 300 × 0.01 shown as "3.00" in
            // Bar.
            if (unitkPa.IsChecked)
            {
                lbLowPressure.Text = wheelData[wheelIndex, (int)CarSettingDataList.LowPressureLimitationValue].ToString("#");
                lbHighPressure.Text = wheelData[wheelIndex, (int)CarSettingDataList.HighPressureLimitationValue].ToString("#");
            }
            else if (unitpsi.IsChecked)
            {
                lbLowPressure.Text = (wheelData[wheelIndex, (int)CarSettingDataList.LowPressureLimitationValue] / 6.895).ToString("#");
                lbHighPressure.Text = (wheelData[wheelIndex, (int)CarSettingDataList.HighPressureLimitationValue] / 6.895).ToString("#");
            }
            else
            {
                lbLowPressure.Text = (wheelData[wheelIndex, (int)CarSettingDataList.LowPressureLimitationValue] * 0.01).ToString("0.00");
                lbHighPressure.Text = (wheelData[wheelIndex, (int)CarSettingDataList.HighPressureLimitationValue] * 0.01).ToString("0.00");
            }
        }
        /// <summary>
        /// 改變Pressure unit
        /// 到這頁的時候會先call這個function
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GroupUnit_Changed(object sender, EventArgs e)
        {
            // Each branch sets the range labels for its unit, rewrites the value labels from the
            // psi sliders (kPa = psi × 6.895, Bar = psi × 0.06895) and records the unit for
            // saving. For example, 40 psi is shown as "276" kPa, "40" psi or "2.76" Bar.
            if (unitkPa.IsChecked)
            {
                lowPressureMin.Text = MinimumKpaValue.ToString();
                lowPressureMax.Text = MaximumKpaValue.ToString();
                highPressureMin.Text = MinimumKpaValue.ToString();
                highPressureMax.Text = MaximumKpaValue.ToString();
                lbLowPressure.Text = (6.895 * lowSlider.Value).ToString("#");
                lbHighPressure.Text = (6.895 * highSlider.Value).ToString("#");
                PressureUnit = PressureUnitList.Kpa;
            }
            else if (unitpsi.IsChecked)
            {
                lowPressureMin.Text = MinimumPsiValue.ToString();
                lowPressureMax.Text = MaximumPsiValue.ToString();
                highPressureMin.Text = MinimumPsiValue.ToString();
                highPressureMax.Text = MaximumPsiValue.ToString();
                lbLowPressure.Text = lowSlider.Value.ToString("#");
                lbHighPressure.Text = highSlider.Value.ToString("#");
                PressureUnit = PressureUnitList.Psi;
            }
            else
            {
                lowPressureMin.Text = MinimumBarValue.ToString();
                lowPressureMax.Text = MaximumBarValue.ToString();
                highPressureMin.Text = MinimumBarValue.ToString();
                highPressureMax.Text = MaximumBarValue.ToString();
                lbLowPressure.Text = (0.06895 * lowSlider.Value).ToString("0.00");
                lbHighPressure.Text = (0.06895 * highSlider.Value).ToString("0.00");
                PressureUnit = PressureUnitList.Bar;
                // Caps only the Bar label text at 6.37, which applies once the slider passes about
                // 92.4 psi; the slider value itself is unchanged.
                Double.TryParse(lbHighPressure.Text, out double tmp);
                if (tmp > MaximumBarValue)
                    lbHighPressure.Text = "6.37";
            }
            // Runs for every unit. In kPa mode, a label above 637 is replaced with "637"; for
            // example, a slider at 93 psi gives 641.2. Only the text changes. If the text fails to
            // parse, tmp2 stays 0 and nothing is capped.
            Double.TryParse(lbHighPressure.Text, out double tmp2);
            if (tmp2 > MaximumKpaValue)
                lbHighPressure.Text = "637";
        }
        /// <summary>
        /// 切換設定項目的鎖定狀態，鎖定時停用所有設定項目
        /// 按下鎖定按鈕後會被call到這個function
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void LockBtn_Clicked(object sender, EventArgs e)
        {
            // With no vehicle name, the click does nothing and shows no message.
            if (string.IsNullOrEmpty(AppData.Name))
            {
                return;
            }
            // Except drops empty entries (and duplicates), so a count of zero means no tire ID is
            // stored. In that case the alert is shown and the lock state is left unchanged.
            if (AppData.tireID.Except(new string[] { "" }).Count() == 0)
            {
                await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[115], MultiLanguage.mainLan[12]);
                return;
            }
            else
            {
                // tempBtn.IsEnabled serves as the lock state: if it is enabled the page is
                // unlocked, so this click locks it, and the other way round.
                if (tempBtn.IsEnabled)
                {
                    lockBtn.Source = "lock_57x57.png";
                    CarSettingOpacity_Enable(0.3, false);
                }
                else
                {
                    lockBtn.Source = "unlock_57x57.png";
                    CarSettingOpacity_Enable(1, true);
                }
            }
        }
        /// <summary>
        /// Applies one opacity and one enabled state to every settings control. Locking and
        /// TabChanged pass 0.3 and false, and unlocking passes 1 and true. btnCarName is only
        /// enabled or disabled; the carName label is the part that gets dimmed.
        /// </summary>
        private void CarSettingOpacity_Enable(double opa, bool enable)
        {
            groupTemperature.Opacity = opa;
            groupWheel.Opacity = opa;
            groupUnit.Opacity = opa;
            tempBtn.Opacity = opa;
            lbTemperature.Opacity = opa;
            tempSlider.Opacity = opa;
            lowPressureBtn.Opacity = opa;
            highPressureBtn.Opacity = opa;
            lbLowPressure.Opacity = opa;
            lbHighPressure.Opacity = opa;
            lowSlider.Opacity = opa;
            highSlider.Opacity = opa;
            btnDefault.Opacity = opa;
            btnSave.Opacity = opa;
            carImage.Opacity = opa;
            lockCheckBox.Opacity = opa;
            labelDefault.Opacity = opa;
            labelSave.Opacity = opa;
            carName.Opacity = opa;
            lbLockCheckBox.Opacity = opa;

            groupWheel.IsEnabled = enable;
            groupTemperature.IsEnabled = enable;
            groupUnit.IsEnabled = enable;
            tempBtn.IsEnabled = enable;
            lbTemperature.IsEnabled = enable;
            tempSlider.IsEnabled = enable;
            lowPressureBtn.IsEnabled = enable;
            highPressureBtn.IsEnabled = enable;
            lbLowPressure.IsEnabled = enable;
            lbHighPressure.IsEnabled = enable;
            lowSlider.IsEnabled = enable;
            highSlider.IsEnabled = enable;
            btnDefault.IsEnabled = enable;
            labelDefault.IsEnabled = enable;
            btnSave.IsEnabled = enable;
            labelSave.IsEnabled = enable;
            carImage.IsEnabled = enable;
            lockCheckBox.IsEnabled = enable;
            btnCarName.IsEnabled = enable;
            lbLockCheckBox.IsEnabled = enable;
        }
        /// <summary>
        /// 讀取曾下的值，設定溫度
        /// 且更新temperature slider
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Obsolete]
        async void TempBtn_Clicked(object sender, EventArgs e)
        {
            // The prompt shows the range taken from the labels. Its maximum length is 2 characters
            // in Celsius (60–80) and 3 in Fahrenheit (140–176). Cancelling returns null, which
            // ends the handler.
            string tmp;
            if (tempC.IsChecked)
                tmp = await DisplayPromptAsync(MultiLanguage.mainLan[62], "(" + tempMin.Text + " - " + tempMax.Text + ")°C", MultiLanguage.mainLan[12], MultiLanguage.mainLan[13], lbTemperature.Text, 2, Keyboard.Numeric);
            else
                tmp = await DisplayPromptAsync(MultiLanguage.mainLan[62], "(" + tempMin.Text + " - " + tempMax.Text + ")°F", MultiLanguage.mainLan[12], MultiLanguage.mainLan[13], lbTemperature.Text, 3, Keyboard.Numeric);
            if (tmp == null) return;
            try
            {
                //下限值與上限值是否為正確
                Int16 tmpMin = Convert.ToInt16(tempMin.Text);
                // Both bounds are parsed from the range labels set by GroupTemp_Changed. Text that
                // is not numeric, or that is outside the Int16 range, throws into the catch block
                // and shows the same alert as a range error.
                Int16 tmpMax = Convert.ToInt16(tempMax.Text);
                //輸入值是否為正確
                double tmpInput = Math.Round(Convert.ToDouble(tmp), 0, MidpointRounding.AwayFromZero);
                // The entry is rounded to a whole degree before the check: in Celsius, 79.6
                // becomes 80 and passes, while 80.5 becomes 81 and fails.
                if (tmpInput < tmpMin || tmpInput > tmpMax)
                {
                    await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[91], MultiLanguage.mainLan[12]);
                    return;
                }
                else
                {
                    // The flag is raised before the slider is written, so TempSlider_ValueChanged
                    // uses it up instead of overwriting the label with text derived from the
                    // slider.
                    btnInsertFlag = true;
                    if (tempF.IsChecked)
                        tempSlider.Value = UnitConverters.FahrenheitToCelsius(tmpInput);
                    else
                        tempSlider.Value = tmpInput;
                    // The label shows the rounded entry in the displayed unit, for example "150"
                    // in Fahrenheit while the slider holds about 65.56 °C.
                    lbTemperature.Text = tmpInput.ToString();
                }
            }
            catch
            {
                await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[91], MultiLanguage.mainLan[12]);
                return;
            }
            btnInsertFlag = false;                                  // no ValueChanged clears it when the value stays the same
        }
        /// <summary>
        /// 壓力：低壓
        /// 讀取曾下的值，設定壓力
        /// 且更新pressure slider
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Obsolete]
        async void LowPressureBtn_Clicked(object sender, EventArgs e)
        {
            string tmp;
            // The prompt follows the checked unit and shows the range labels set by
            // GroupUnit_Changed; a maximum length of -1 leaves the input length unlimited.
            if (unitpsi.IsChecked)
                tmp = await DisplayPromptAsync(MultiLanguage.mainLan[63], MultiLanguage.mainLan[89] + "(" + lowPressureMin.Text + " - " + lowPressureMax.Text + ")psi", MultiLanguage.mainLan[12], MultiLanguage.mainLan[13], lbLowPressure.Text, -1, Keyboard.Numeric);
            else if (unitkPa.IsChecked)
                tmp = await DisplayPromptAsync(MultiLanguage.mainLan[63], MultiLanguage.mainLan[89] + "(" + lowPressureMin.Text + " - " + lowPressureMax.Text + ")kPa", MultiLanguage.mainLan[12], MultiLanguage.mainLan[13], lbLowPressure.Text, -1, Keyboard.Numeric);
            else
                tmp = await DisplayPromptAsync(MultiLanguage.mainLan[63], MultiLanguage.mainLan[89] + "(" + lowPressureMin.Text + " - " + lowPressureMax.Text + ")Bar", MultiLanguage.mainLan[12], MultiLanguage.mainLan[13], lbLowPressure.Text, -1, Keyboard.Numeric);
            if (tmp == null) return;
            try
            {
                //下限值與上限值是否為正確
                double tmpMin = Convert.ToDouble(lowPressureMin.Text);
                // Both bounds come from the low-pressure range labels, so they follow the unit
                // that is checked at this moment.
                double tmpMax = Convert.ToDouble(lowPressureMax.Text);
                //輸入值是否為正確
                if (unitBar.IsChecked)
                {
                    // Bar accepts two decimals and is converted to psi for the slider: 2.5 bar /
                    // 0.06895 ≈ 36.26 psi.
                    double tmpInput = Math.Round(Convert.ToDouble(tmp), 2, MidpointRounding.AwayFromZero);
                    if (tmpInput < tmpMin || tmpInput > tmpMax)
                    {
                        await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[91], MultiLanguage.mainLan[12]);
                        return;
                    }
                    else
                    {
                        btnInsertFlag = true;
                        lowSlider.Value = tmpInput / 0.06895;
                        lbLowPressure.Text = tmpInput.ToString();
                    }
                }
                else if (unitpsi.IsChecked)
                {
                    // psi entries are rounded to whole numbers and go into the slider unchanged.
                    double tmpInput = Math.Round(Convert.ToDouble(tmp), 0, MidpointRounding.AwayFromZero);
                    if (tmpInput < tmpMin || tmpInput > tmpMax)
                    {
                        await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[91], MultiLanguage.mainLan[12]);
                        return;
                    }
                    else
                    {
                        btnInsertFlag = true;
                        lowSlider.Value = tmpInput;
                        lbLowPressure.Text = tmpInput.ToString();
                    }
                }
                else
                {
                    // kPa entries are rounded to whole numbers and converted for the slider: 250
                    // kPa / 6.895 ≈ 36.26 psi.
                    double tmpInput = Math.Round(Convert.ToDouble(tmp), 0, MidpointRounding.AwayFromZero);
                    if (tmpInput < tmpMin || tmpInput > tmpMax)
                    {
                        await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[91], MultiLanguage.mainLan[12]);
                        return;
                    }
                    else
                    {
                        btnInsertFlag = true;
                        lowSlider.Value = tmpInput / 6.895;
                        lbLowPressure.Text = tmpInput.ToString();
                    }
                }
            }
            catch
            {
                // A parse failure shows a different message from the one shown for an out-of-range
                // value.
                await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[90], MultiLanguage.mainLan[12]);
                return;
            }
            btnInsertFlag = false;                                  // no ValueChanged clears it when the value stays the same
        }
        /// <summary>
        /// 壓力：高壓
        /// 讀取曾下的值，設定壓力
        /// 且更新pressure slider
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [Obsolete]
        async void HighPressureBtn_Clicked(object sender, EventArgs e)
        {
            string tmp;
            // Works like LowPressureBtn_Clicked, using the high-pressure labels and slider. The
            // high value is not compared with the low one here; BtnSave_Clicked does that
            // comparison.
            if (unitpsi.IsChecked)
                tmp = await DisplayPromptAsync(MultiLanguage.mainLan[63], MultiLanguage.mainLan[88] + "(" + highPressureMin.Text + " - " + highPressureMax.Text + ")psi", MultiLanguage.mainLan[12], MultiLanguage.mainLan[13], lbHighPressure.Text, -1, Keyboard.Numeric);
            else if (unitkPa.IsChecked)
                tmp = await DisplayPromptAsync(MultiLanguage.mainLan[63], MultiLanguage.mainLan[88] + "(" + highPressureMin.Text + " - " + highPressureMax.Text + ")kPa", MultiLanguage.mainLan[12], MultiLanguage.mainLan[13], lbHighPressure.Text, -1, Keyboard.Numeric);
            else
                tmp = await DisplayPromptAsync(MultiLanguage.mainLan[63], MultiLanguage.mainLan[88] + "(" + highPressureMin.Text + " - " + highPressureMax.Text + ")Bar", MultiLanguage.mainLan[12], MultiLanguage.mainLan[13], lbHighPressure.Text, -1, Keyboard.Numeric);
            if (tmp == null) return;
            try
            {
                //下限值與上限值是否為正確
                double tmpMin = Convert.ToDouble(highPressureMin.Text);
                double tmpMax = Convert.ToDouble(highPressureMax.Text);
                //輸入值是否為正確
                if (unitBar.IsChecked)
                {
                    // Bar keeps two decimals: 4.0 bar / 0.06895 ≈ 58.01 psi on the slider.
                    double tmpInput = Math.Round(Convert.ToDouble(tmp), 2, MidpointRounding.AwayFromZero);
                    if (tmpInput < tmpMin || tmpInput > tmpMax)
                    {
                        await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[91], MultiLanguage.mainLan[12]);
                        return;
                    }
                    else
                    {
                        btnInsertFlag = true;
                        highSlider.Value = tmpInput / 0.06895;
                        lbHighPressure.Text = tmpInput.ToString();
                    }
                }
                else if (unitpsi.IsChecked)
                {
                    double tmpInput = Math.Round(Convert.ToDouble(tmp), 0, MidpointRounding.AwayFromZero);
                    if (tmpInput < tmpMin || tmpInput > tmpMax)
                    {
                        await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[91], MultiLanguage.mainLan[12]);
                        return;
                    }
                    else
                    {
                        btnInsertFlag = true;
                        highSlider.Value = tmpInput;
                        lbHighPressure.Text = tmpInput.ToString();
                    }
                }
                else
                {
                    // kPa is rounded to whole numbers: 320 kPa / 6.895 ≈ 46.41 psi on the slider.
                    double tmpInput = Math.Round(Convert.ToDouble(tmp), 0, MidpointRounding.AwayFromZero);
                    if (tmpInput < tmpMin || tmpInput > tmpMax)
                    {
                        await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[91], MultiLanguage.mainLan[12]);
                        return;
                    }
                    else
                    {
                        btnInsertFlag = true;
                        highSlider.Value = tmpInput / 6.895;
                        lbHighPressure.Text = tmpInput.ToString();
                    }
                }
            }
            catch
            {
                await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[90], MultiLanguage.mainLan[12]);
                return;
            }
            btnInsertFlag = false;                                  // no ValueChanged clears it when the value stays the same
        }
        /// <summary>
        /// 溫度SLIDER調整時執行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TempSlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // The label follows the slider in the displayed unit unless a prompt has just raised
            // the flag; in that case the flag is cleared once and the typed text stays. For
            // example, a slider at 65.56 °C is shown as "150" in Fahrenheit.
            if (!btnInsertFlag && tempC.IsChecked)
                lbTemperature.Text = tempSlider.Value.ToString("#");
            else if (!btnInsertFlag)
                lbTemperature.Text = (tempSlider.Value * 1.8 + 32).ToString("#");
            else
                btnInsertFlag = false;
        }
        /// <summary>
        /// low壓力SLIDER調整時執行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LowSlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // kPa and Bar are computed from the psi slider: 36.26 psi is shown as "250" kPa or
            // "2.50" Bar. psi uses the "0" format rather than "#".
            if (!btnInsertFlag && unitkPa.IsChecked)
                lbLowPressure.Text = (6.895 * lowSlider.Value).ToString("#");
            else if (!btnInsertFlag && unitpsi.IsChecked)
                lbLowPressure.Text = lowSlider.Value.ToString("0");
            else if (!btnInsertFlag)
                lbLowPressure.Text = (0.06895 * lowSlider.Value).ToString("0.00");
            else
                btnInsertFlag = false;
        }
        /// <summary>
        /// high壓力SLIDER調整時執行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HighSlider_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Mirrors LowSlider_ValueChanged for the high-pressure label.
            if (!btnInsertFlag && unitkPa.IsChecked)
                lbHighPressure.Text = (6.895 * highSlider.Value).ToString("#");
            else if (!btnInsertFlag && unitpsi.IsChecked)
                lbHighPressure.Text = highSlider.Value.ToString("0");
            else if (!btnInsertFlag)
                lbHighPressure.Text = (0.06895 * highSlider.Value).ToString("0.00");
            else
                btnInsertFlag = false;
        }
        /// <summary>
        /// 按下尚預設值按鈕後執行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void BtnDefault_Clicked(object sender, EventArgs e)
        {
            CarInfoPage.timerStop = true;
            // Asks for confirmation; declining returns before anything is changed or saved.
            if (await DisplayAlert(MultiLanguage.mainLan[9], MultiLanguage.mainLan[61], MultiLanguage.mainLan[93], MultiLanguage.mainLan[94]))
            {
                // The sliders and radios are reset first because the loop below copies their
                // states and values into every row.
                tempSlider.Value = DefaultTemperatureValue;
                lowSlider.Value = DefaultLowPressureValue;
                highSlider.Value = DefaultHighPressureValue;
                unitkPa.IsChecked = true;
                tempC.IsChecked = true;

                // Every row up to tireID.Length gets the same 80 °C and about 179.96 / 299.93 kPa.
                // showPressure here takes the unrounded kPa, since the unit is reset to kPa.
                for (int n = 0; n < AppData.tireID.Length; n++)
                {
                    wheelData[n, (int)CarSettingDataList.CelsiusChecked] = Convert.ToDouble(tempC.IsChecked);
                    wheelData[n, (int)CarSettingDataList.FahrenheitChecked] = Convert.ToDouble(tempF.IsChecked);
                    wheelData[n, (int)CarSettingDataList.TemperatureValue] = tempSlider.Value;
                    wheelData[n, (int)CarSettingDataList.PsiChecked] = Convert.ToDouble(unitpsi.IsChecked);
                    wheelData[n, (int)CarSettingDataList.KpaChecked] = Convert.ToDouble(unitkPa.IsChecked);
                    wheelData[n, (int)CarSettingDataList.BarChecked] = Convert.ToDouble(unitBar.IsChecked);
                    wheelData[n, (int)CarSettingDataList.LowPressureLimitationValue] = lowSlider.Value * 6.895;
                    wheelData[n, (int)CarSettingDataList.HighPressureLimitationValue] = highSlider.Value * 6.895;
                    AppData.limitTemperature[n, 0] = tempSlider.Value;
                    AppData.limitPressure[n, 0] = highSlider.Value * 6.895;
                    AppData.limitPressure[n, 1] = lowSlider.Value * 6.895;
                    AppData.showPressure[n, 0] = highSlider.Value * 6.895;
                    AppData.showPressure[n, 1] = lowSlider.Value * 6.895;
                }
                // Resets the stored units to °C and kPa to match the radios checked above.
                AppData.nowTemperatureUnit = TemperatureUnitList.UnitC;
                AppData.nowPressureUnit = PressureUnitList.Kpa;
            }
            else
            {
                return;
            }
            // StoreData fills itemTemp through ref, and the item is then saved with
            // StoreMode.Update; every save on this page follows this same pair of steps.
            ListViewItem itemTemp = new ListViewItem();
            DataBaseOper.StoreData(ref itemTemp);
            await App.Database.SaveListViewItemAsync(itemTemp, StoreMode.Update);
            // Shows the confirmation through the platform-specific toast service; any platform
            // other than Android uses the iOS service.
            if (Device.RuntimePlatform == Device.Android)
            {
                DependencyService.Get<IAndroidMsg>().ShortTime(MultiLanguage.mainLan[113]);
            }
            else
            {
                DependencyService.Get<IiOSMsg>().ShowToast(MultiLanguage.mainLan[113]);
            }
        }
        /// <summary>
        /// 按下儲存按鈕後執行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void BtnSave_Clicked(object sender, EventArgs e)
        {
            CarInfoPage.timerStop = true;
            // Compares the label texts, which are both in the current unit, so the check holds in
            // any unit. A low limit above the high one stops the save with an alert but still
            // sends ClearCarInfoResults; equal values pass.
            if (Convert.ToDouble(lbLowPressure.Text) > Convert.ToDouble(lbHighPressure.Text))
            {
                await DisplayAlert(MultiLanguage.mainLan[90], MultiLanguage.mainLan[92], MultiLanguage.mainLan[12]);
                MessagingCenter.Send(this, "ClearCarInfoResults");
                return;
            }
            // Motorcycles use the fixed front/rear rows, and any other target type uses the paired
            // eight-row layout.
            if (AppData.TargetType == "Motocycle")
            {
                MotocycleDataProcess();
            }
            else
            {
                CarDataProcess();
            }
            // The units are copied after the row processing; both process methods read the radio
            // states directly rather than these fields.
            AppData.nowTemperatureUnit = TempUnit;
            AppData.nowPressureUnit = PressureUnit;
            ListViewItem itemTemp = new ListViewItem();
            DataBaseOper.StoreData(ref itemTemp);
            await App.Database.SaveListViewItemAsync(itemTemp, StoreMode.Update);
            if (Device.RuntimePlatform == Device.Android)
            {
                DependencyService.Get<IAndroidMsg>().ShortTime(MultiLanguage.mainLan[113]);
            }
            else
            {
                DependencyService.Get<IiOSMsg>().ShowToast(MultiLanguage.mainLan[113]);
            }
            // Sent after a successful save, just as on the rejected path above.
            MessagingCenter.Send(this, "ClearCarInfoResults");
        }
        /// <summary>
        /// 點照相按鈕後執行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void CarImage_Clicked(object sender, EventArgs e)
        {
            // A second tap while the flow is awaiting returns at once. The finally block clears
            // the flag on every exit, including the early returns inside the try block.
            lock (syncLock)
            {
                if (isInCall)
                    return;
                isInCall = true;
            }

            try
            {
                await CrossMedia.Current.Initialize();

                //first ask what the user what to do
                string action = await DisplayActionSheet(MultiLanguage.mainLan[77], MultiLanguage.mainLan[13], null, MultiLanguage.mainLan[81], MultiLanguage.mainLan[80], MultiLanguage.mainLan[79]);
                //holds our final image
                ImageSource carImageSource = AppData.Image;
                // The options are matched by their localized text. Cancelling or dismissing the
                // sheet falls into the last else branch, and nothing is saved.
                if (action == MultiLanguage.mainLan[81])
                {
                    // The default-picture option updates both AppData.Image and the displayed
                    // source without any permission check.
                    carImageSource = AppData.CarDefaultPic;
                    AppData.Image = AppData.CarDefaultPic;
                }
                else if (action == MultiLanguage.mainLan[80])
                {
                    try
                    {
                        //check permission
                        Xamarin.Essentials.PermissionStatus status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.StorageRead>();
                        // On Android the permission is requested; if it is still denied, the user
                        // is offered the app settings. On iOS there is no request, and the
                        // settings offer comes at once; both cases then return. On any other
                        // platform a denied status falls through: no photo is picked, and the
                        // current image is applied again and saved.
                        if (status != Xamarin.Essentials.PermissionStatus.Granted)
                        {
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.StorageRead>();
                                if (status != Xamarin.Essentials.PermissionStatus.Granted)
                                {
                                    if (await DisplayAlert(MultiLanguage.mainLan[80], MultiLanguage.mainLan[100], MultiLanguage.mainLan[12], MultiLanguage.mainLan[13]))
                                    {
                                        CrossPermissions.Current.OpenAppSettings();
                                    }
                                    return;
                                }
                            }
                            else if (Device.RuntimePlatform == Device.iOS)
                            {
                                if (await DisplayAlert(MultiLanguage.mainLan[80], MultiLanguage.mainLan[100], MultiLanguage.mainLan[12], MultiLanguage.mainLan[13]))
                                {
                                    CrossPermissions.Current.OpenAppSettings();
                                }
                                return;
                            }
                        }
                        if (status == Xamarin.Essentials.PermissionStatus.Granted)
                        {
                            //取得相片來源
                            _mediaFile = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions { PhotoSize = PhotoSize.Large });

                            // The file path is stored in AppData.Image for persistence, while the
                            // on-page image is loaded from the file stream.
                            if (_mediaFile != null)
                            {
                                AppData.Image = _mediaFile.Path;
                            }

                            // A null result means the picker returned no file; the handler returns
                            // before the page or the database changes.
                            if (_mediaFile == null)
                            {
                                return;
                            }
                            //save the pre-loaded image to the data model 
                            carImageSource = ImageSource.FromStream(_mediaFile.GetStream);
                        }
                    }
                    catch
                    {
                        // Any exception during the permission check or the picking ends the flow
                        // silently, with nothing saved.
                        return;
                    }
                }
                else if (action == MultiLanguage.mainLan[79])
                {
                    try
                    {
                        //check permission
                        Xamarin.Essentials.PermissionStatus status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.Camera>();
                        // The camera path repeats the gallery permission flow with the Camera
                        // permission, then uses TakePhotoAsync instead of PickPhotoAsync.
                        if (status != Xamarin.Essentials.PermissionStatus.Granted)
                        {
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                status = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.Camera>();
                                if (status != Xamarin.Essentials.PermissionStatus.Granted)
                                {
                                    if (await DisplayAlert(MultiLanguage.mainLan[79], MultiLanguage.mainLan[100], MultiLanguage.mainLan[12], MultiLanguage.mainLan[13]))
                                    {
                                        CrossPermissions.Current.OpenAppSettings();
                                    }
                                    return;
                                }
                            }
                            else if (Device.RuntimePlatform == Device.iOS)
                            {
                                if (await DisplayAlert(MultiLanguage.mainLan[79], MultiLanguage.mainLan[100], MultiLanguage.mainLan[12], MultiLanguage.mainLan[13]))
                                {
                                    CrossPermissions.Current.OpenAppSettings();
                                }
                                return;
                            }
                        }
                        if (status == Xamarin.Essentials.PermissionStatus.Granted)
                        {
                            //取得相片來源
                            _mediaFile = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions { PhotoSize = PhotoSize.Large });

                            if (_mediaFile != null)
                            {
                                AppData.Image = _mediaFile.Path;
                            }

                            if (_mediaFile == null)
                            {
                                return;
                            }
                            //save the pre-loaded image to the data model 
                            carImageSource = ImageSource.FromStream(_mediaFile.GetStream);
                        }
                    }
                    catch
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
                // Reached after the default picture, a successful pick or capture, or the
                // fall-through case above; the image is then shown and saved.
                carImage.Source = carImageSource;
                carImage.Aspect = Aspect.AspectFit;
                ListViewItem itemTemp = new ListViewItem();
                DataBaseOper.StoreData(ref itemTemp);
                await App.Database.SaveListViewItemAsync(itemTemp, StoreMode.Update);
                carImageSource = null;
            }
            finally
            {
                lock (syncLock)
                {
                    isInCall = false;
                }
            }
        }
        /// <summary>
        /// 點車輛名稱修改圖標後執行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void CarName_Clicked(object sender, EventArgs e)
        {
            string name = null;
            bool nameConflict = false;
            // Repeats the prompt until a name that is not blank and not used by another vehicle is
            // saved, or until the user cancels. Because name starts as null, the prompt is shown
            // at least once, and nameConflict is reset on each pass.
            while (string.IsNullOrWhiteSpace(name) | nameConflict)
            {
                nameConflict = false;
                // The prompt starts with the current name, and a null result means the user
                // cancelled.
                name = await DisplayPromptAsync(null, MultiLanguage.mainLan[76], MultiLanguage.mainLan[12], MultiLanguage.mainLan[13], carName.Text, -1, null, "");
                if (name == null) return;
                if (string.IsNullOrWhiteSpace(name))
                {
                    await DisplayAlert(MultiLanguage.mainLan[90], MultiLanguage.mainLan[84], MultiLanguage.mainLan[12]);
                }
                else
                {
                    // A conflict is any stored vehicle with a different ID and exactly the same
                    // name; the == comparison is case-sensitive.
                    List<ListViewItem> itemTemps = await App.Database.GetListViewItemAsync();
                    itemTemps.ForEach(vehicle =>
                    {
                        if (vehicle.Name == name && vehicle.ID != AppData.ID)
                        {
                            nameConflict = true;
                        }
                    });
                    if (nameConflict)
                    {
                        await DisplayAlert(MultiLanguage.mainLan[90], MultiLanguage.mainLan[95], MultiLanguage.mainLan[12]);
                    }
                    else
                    {
                        // AppData.Name is set before the item is built and saved, and the label is
                        // updated only after the save.
                        AppData.Name = name;
                        ListViewItem itemTemp = new ListViewItem();
                        DataBaseOper.StoreData(ref itemTemp);
                        await App.Database.SaveListViewItemAsync(itemTemp, StoreMode.Update);
                        carName.Text = name;
                        var el = (View)sender;
                        // The font size is fitted to the bounds of the control that raised the
                        // click, within 24–50, whereas CarName_SizeChanged measures against the
                        // label itself.
                        carName.FontSize = FontSizer.CalculateMaxFontSize(carName, 24, 50, el.Width, el.Height, true);
                    }
                }
            }
        }
        /// <summary>
        /// 按下鎖定按鈕後執行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void LockCheckBox_CheckChanged(object sender, EventArgs e)
        {
            // Each change of the checkbox is written to AppData and saved at once.
            AppData.CarIsLocked = lockCheckBox.IsChecked;
            ListViewItem itemTemp = new ListViewItem();
            DataBaseOper.StoreData(ref itemTemp);
            await App.Database.SaveListViewItemAsync(itemTemp, StoreMode.Update);
        }
        private void BtnDefault_SizeChanged(object sender, EventArgs e)
        {
            var el = (View)sender;
            // Fits labelDefault within the button's width and 1/2.5 of its height, then copies
            // that size to the other labels so they all match.
            labelDefault.FontSize = FontSizer.CalculateMaxFontSize(labelDefault, 10, 50, el.Width, el.Height / 2.5, true);
            var maxTmp = labelDefault.FontSize;
            labelSave.FontSize = maxTmp;
            lbTemperature.FontSize = maxTmp;
            lbLowPressure.FontSize = maxTmp;
            lbHighPressure.FontSize = maxTmp;
        }
        private void GroupTemp_SizeChanged(object sender, EventArgs e)
        {
            var el = (View)sender;
            // The size is measured on the fontSizeBaseLbTemperatureUnit label, within the group's
            // width and height / 1.2, and then applied to every radio button on the page.
            tempC.TextFontSize = FontSizer.CalculateMaxFontSize(fontSizeBaseLbTemperatureUnit, 10, 50, el.Width, el.Height / 1.2, true);
            var maxTmp = tempC.TextFontSize;
            tempF.TextFontSize = maxTmp;
            frontWheel.TextFontSize = maxTmp;
            rearWheel.TextFontSize = maxTmp;
            a1Wheel.TextFontSize = maxTmp;
            a2Wheel.TextFontSize = maxTmp;
            unitpsi.TextFontSize = maxTmp;
            unitkPa.TextFontSize = maxTmp;
            unitBar.TextFontSize = maxTmp;
        }
        private void TireMonitorRange_SizeChanged(object sender, EventArgs e)
        {
            var el = (View)sender;
            // The range caption is fitted to its own bounds, and its size is shared with the other
            // section captions.
            tireMonitorRange.FontSize = FontSizer.CalculateMaxFontSize(tireMonitorRange, 10, 50, el.Width, el.Height, true);
            var maxTmp = tireMonitorRange.FontSize;
            upperTemperature.FontSize = maxTmp;
            lowerTirePressureValue.FontSize = maxTmp;
            upperTirePressureValue.FontSize = maxTmp;
            lbLockCheckBox.FontSize = maxTmp;
        }
        private void CarName_SizeChanged(object sender, EventArgs e)
        {
            var el = (View)sender;
            // Also called from OnAppearing so the name fits after a vehicle change; the font size
            // stays within 24–50.
            carName.FontSize = FontSizer.CalculateMaxFontSize(carName, 24, 50, el.Width, el.Height, true);
        }
    }
#pragma warning restore CS0618 // 類型或成員已被取代
}
