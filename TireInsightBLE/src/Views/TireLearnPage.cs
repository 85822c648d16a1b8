/*
 * Lets the user assign a sensor ID to each tire of the current vehicle, either by typing it or by
 * a Bluetooth beacon scan, and then saves the vehicle record to the database. Tapping the manual
 * or deflation button sets learnState, loads AppData.tireID into the eight result labels and swaps
 * in the tire grid. Tapping a tire then validates a typed ID, or starts or cancels a one-second
 * polling timer that writes the first new beacon ID it sees. Saving copies the labels back into
 * AppData.tireID and inserts or updates the record, depending on existIDFlag. A "TabChanged"
 * message from MainPage or GaragePage stops the timer and returns to the two-button layout.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Essentials;
using TireInsightBLE.Models;
using TireInsightBLE.Interface;
using TireInsightBLE.AppResources;
using Plugin.Media;
using Plugin.BluetoothLE;
using TireInsightBLE.Droid;
using Plugin.Permissions;
using static Xamarin.Essentials.Permissions;
using Plugin.Media.Abstractions;

namespace TireInsightBLE.Views
{
    /// <summary>
    /// Content is switched between two layouts built from the same control instances. DefaultLayout
    /// holds the manual and deflation buttons; TireLearnPageLayout holds the car image, the tire
    /// buttons, and the save and exit buttons.
    /// </summary>
    public class TireLearnPage : ContentPage
    {
        /// <summary>
        /// Seconds of failed polling before a deflation scan gives up; the timer ticks once per
        /// second, so this is about two minutes.
        /// </summary>
        private const int CountdownSecond = 120;
        private const int AndroidIdLength = 7;          //AndroidID為7碼
        private const int IOSIdLength = 5;              //IOSID為5碼
        /// <summary>
        /// True while a deflation scan is counting down. LearnBeaconID uses it to decide whether a
        /// tap starts a scan or cancels the running one, and BtnStore_Clicked refuses to save while
        /// it is set.
        /// </summary>
        bool timerUsed = false;
        /// <summary>
        /// Set by HaveSameID when the database already has a record with AppData.ID.
        /// BtnStore_Clicked then updates that record and skips the picture and name prompts.
        /// </summary>
        bool existIDFlag = false;                       //已存在ID holder
        /// <summary>
        /// Remaining countdown value shown in the scanning label. CountDownIdScan decrements it on
        /// each failed poll.
        /// </summary>
        int second = CountdownSecond;
        private MyTimer _myTimer;                       //定時器
        /// <summary>
        /// Index (0–7) of the tire button tapped last, found by matching the sender against btnId.
        /// </summary>
        int tireIndex = 0;
        /// <summary>
        /// Positions of the fields in the list returned by IAltBeaconService.BeaconReceiveData;
        /// only the id slot is read here.
        /// </summary>
        private enum BeaconDataList
        {
            id = 0,
            temperature = 1,
            pressure = 2
        }
        /// <summary>
        /// Last beacon reading polled by the scan timer; null means nothing was received on that
        /// tick.
        /// </summary>
        public static List<string> beaconData;

        List<ImageButton> btnId;                        //顯示ID按鈕
        List<Label> lbResult;                           //清單標籤
        private enum BtnList { BtnStore, None }
        private enum LearnStateList { None, Manual, Deflation }
        LearnStateList learnState = LearnStateList.None;           //Learn頁面狀態
        /// <summary>
        /// Index of the tire label that the running deflation scan writes into. It is fixed when a
        /// scan starts, so taps on other tires are ignored until it ends.
        /// </summary>
        int deflationBtnId = 0;
        /// <summary>
        /// Label text saved when a scan starts, so that tapping the same tire again restores it
        /// instead of leaving the countdown text.
        /// </summary>
        string idBeforeCountDown = "";                              //放氣礙不會倒數時的ID 
        /// <summary>
        /// Keys for the per-tire prompt dictionaries in LearnBeaconID; tireIndex is cast to this
        /// type to pick the text.
        /// </summary>
        enum TireIndex { Tire0, Tire1, Tire2, Tire3, Tire4, Tire5, Tire6, Tire7 }

        ImageButton btnManual, btnDeflation, btnStore, btnLeave;
        Button btnLearning;
        Label labelManual, labelDeflation, fontSizeBaseResult, labelSave, labelExit, lbLearning;
        Image carImage;

        public TireLearnPage()
        {
			// All controls are created once here and reused by every layout rebuild, so their text
			// and font sizes survive switches between DefaultLayout and TireLearnPageLayout.
			btnId = new List<ImageButton>();
			lbResult = new List<Label>();

			btnManual = new ImageButton
			{
				BackgroundColor = Color.Transparent,
				Source = "btn.png",
				VerticalOptions = LayoutOptions.Center
			};

			btnDeflation = new ImageButton
			{
				BackgroundColor = Color.Transparent,
				Source = "btn.png",
				VerticalOptions = LayoutOptions.Center
			};
			btnStore = new ImageButton
			{
				BackgroundColor = Color.Transparent,
				Source = "btn.png",
				StyleId = "btnStore",
				VerticalOptions = LayoutOptions.Center
			};

			btnLeave = new ImageButton
			{
				BackgroundColor = Color.Transparent,
				Source = "btn.png",
				StyleId = "btnLeave",
				VerticalOptions = LayoutOptions.Center
			};
            
			// Never tapped (InputTransparent). It only gives a sized area whose SizeChanged event
			// drives lbLearning's font size.
			btnLearning = new Button
			{
				BackgroundColor = Color.Transparent,
				InputTransparent = true,
				VerticalOptions = LayoutOptions.Center
			};

			labelManual = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				InputTransparent = true,
				TextColor = Color.White,
				Text = MultiLanguage.mainLan[(int)ConstantText.MainText.Manual_Text]
			};

			labelDeflation = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				InputTransparent = true,
				TextColor = Color.White,
				Text = MultiLanguage.mainLan[(int)ConstantText.MainText.Deflation_State]
			};

			// Hidden sample text whose width stands for a full ID: seven characters on Android and
			// five elsewhere, matching AndroidIdLength and IOSIdLength. Sizing against it gives
			// every tire label the same font size, whatever ID each one currently shows.
			fontSizeBaseResult = new Label
			{
				InputTransparent = true,
				VerticalOptions = LayoutOptions.Center,
				IsVisible = false,
				Text = Device.RuntimePlatform == Device.Android ? "AAAAAAA" : "AAAAA",
			};

			labelSave = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				InputTransparent = true,
				TextColor = Color.White,
				Text = MultiLanguage.mainLan[(int)ConstantText.MainText.Save],
			};

			labelExit = new Label
			{
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				InputTransparent = true,
				TextColor = Color.White,
				Text = MultiLanguage.mainLan[(int)ConstantText.MainText.Learn_Exit]
			};

			lbLearning = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				InputTransparent = true
			};

			carImage = new Image()
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};

			// Eight label and button pairs are always built, the most TireLearnPageLayout can
			// place. Index i here is the same index used by tireIndex, TireIndex and
			// AppData.tireID.
			for (int i = 0; i < 8; i++)
			{
				lbResult.Add(new Label
				{
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center,
					HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Center,
					TextColor = Color.Black,
					InputTransparent = true,
				});
				btnId.Add(new ImageButton
				{
					BackgroundColor = Color.Transparent,
					Source = "frame1.png",
					Aspect = Aspect.AspectFit,
				});
				// Every tire button shares one handler, which finds its own index by comparing
				// element Ids.
				btnId[i].Clicked += LearnBeaconID;
				// Every tire button shares one sizer, so the last button to be resized sets the
				// font for all eight labels.
				btnId[i].SizeChanged += BtnLeft1_SizeChanged;
			}

			btnManual.Clicked += Manual_Clicked;
			btnManual.SizeChanged += BtnManual_SizeChanged;
			btnDeflation.Clicked += Deflation_Clicked;
			// Both mode buttons use the same sizer, which sets labelManual and then copies its
			// size to labelDeflation.
			btnDeflation.SizeChanged += BtnManual_SizeChanged;
			btnStore.Clicked += BtnStore_Clicked;
			btnStore.SizeChanged += BtnStore_SizeChanged;
			btnLearning.SizeChanged += LbLearning_SizeChanged;
			btnLeave.Clicked += BtnLeave_Clicked;

			BackgroundImageSource = "bg.jpg";
			Content = DefaultLayout();
			//MessagingCenter 讓換頁面時狀態重置
			MessagingCenter.Subscribe<MainPage>(this, "TabChanged", sender => {
				if (_myTimer != null) _myTimer.Stop();
				learnState = LearnStateList.None;
				Content = DefaultLayout();
				if (GlobalVariables.jumpFromCarNew == true)
				{
					GlobalVariables.jumpFromCarNew = false;
					DoesBlueToothOpen();
				}
			});
			// Same reset when the tab change comes from GaragePage.
			MessagingCenter.Subscribe<GaragePage>(this, "TabChanged", sender => {
				if (_myTimer != null) _myTimer.Stop();
				learnState = LearnStateList.None;
				Content = DefaultLayout();
				if (GlobalVariables.jumpFromCarNew == true)
				{
					GlobalVariables.jumpFromCarNew = false;
					DoesBlueToothOpen();
				}
			});
        }
        protected override void OnDisappearing()
        {
            // Stopping the timer and clearing timerUsed together means the next tire tap starts a
            // fresh scan instead of being read as a cancel.
            if (_myTimer != null)
            {
                _myTimer.Stop();
                timerUsed = false;
            }
            base.OnDisappearing();
        }
        protected override void OnAppearing()
        {
            // Any timer left over from an earlier visit is stopped on entry, and timerUsed is
            // cleared so the next tap starts a scan.
            if (_myTimer != null)
            {
                _myTimer.Stop();
                timerUsed = false;
            }
            CarInfoPage.timerStop = true;
            base.OnAppearing();
        }

        //進入畫面 ID顯示
        private void InitIdDisplay()
        {
            // Loops over AppData.tireID rather than the labels, so that array must not be longer
            // than the eight labels. Labels past its end keep their old text.
            for (int i = 0; i < AppData.tireID.Length; i++)
            {
                lbResult[i].Text = AppData.tireID[i];
            }
        }

        //倒數&掃描
        private void InitIdScanTimer()
        {
            // Builds the timer but does not start it; LearnBeaconID starts it when a tire is
            // tapped in deflation mode. Deflation_Clicked calls this before the mode can be used,
            // so _myTimer exists by then.
            timerUsed = false;
            second = CountdownSecond;
            _myTimer = new MyTimer(new TimeSpan(0, 0, 1), async () =>   //runnable
            {
                //取得beacon服務回傳的訊息
                beaconData = DependencyService.Get<IAltBeaconService>().BeaconReceiveData();
                // Each one-second tick either accepts a new ID, or calls CountDownIdScan when
                // nothing arrives or the ID is already on a label.
                if (beaconData != null) //有收到beacon訊息
                {
                    string newId = beaconData[(int)BeaconDataList.id];
                    bool newFlag = true;
                    // An ID counts as known if it contains any non-blank label text, not only if
                    // it equals it. For example, labels holding "1A2B3" make a beacon ID
                    // "FF1A2B3C" a repeat, so the scan keeps counting down.
                    for (int i = 0; i < lbResult.Count; i++)
                    {
                        if ((!string.IsNullOrWhiteSpace(lbResult[i].Text)) && (newId.Contains(lbResult[i].Text)))
                        {
                            newFlag = false;
                            break;
                        }
                    }
                    //新id結果寫入
                    if (newFlag)
                    {
                        //放氣學習：汽車時去掉前兩碼，取5碼
                        if (AppData.TargetType == "Car")
                        {
                            // For cars, characters 2–6 become the ID, e.g. "FF1A2B3C" becomes
                            // "1A2B3". The received ID needs at least seven characters for this
                            // slice.
                            newId = newId.Substring(2, 5);
                        }
                        // The result goes only to the label here; AppData.tireID is not changed
                        // until BtnStore_Clicked copies the labels back.
                        lbResult[deflationBtnId].Text = newId;
                        // The timer is stopped and timerUsed cleared before the alert is awaited,
                        // so the tire can be tapped for a new scan once the alert closes.
                        _myTimer.Stop();
                        timerUsed = false;
                        await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.WheelUpdateOK], newId, MultiLanguage.mainLan[(int)ConstantText.MainText.YES]);
                    }
                    else    //重掃
                    {
                        CountDownIdScan();
                    }
                }
                else    //重掃
                {
                    CountDownIdScan();
                }
            });
        }
        private void CountDownIdScan()
        {
            // Shows the value before decrementing, so a fresh count of 120 displays 120, 119, … 1.
            // The tick after second reaches 0 ends the scan. That is 121 failed polls.
            if (second > 0)
            {
                Vibration.Vibrate(200);
                lbResult[deflationBtnId].Text = second-- + "\n" + MultiLanguage.mainLan[(int)ConstantText.MainText.Deflation_iD_Fail];
            }
            else
            {
                // On timeout the label goes back to the stored AppData value, not to
                // idBeforeCountDown. The alert is not awaited.
                lbResult[deflationBtnId].Text = AppData.tireID[deflationBtnId];
                _myTimer.Stop();
                timerUsed = false;
                DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.Id_LearningNG], "", MultiLanguage.mainLan[(int)ConstantText.MainText.YES]);
            }
        }
        //詢問藍牙是否打開
        private async void DoesBlueToothOpen()
        {
            // On Android, location permission is requested first. If the adapter is powered off,
            // the user can let the app switch it on, or else sees a short toast. Other platforms
            // hand the check to IiOSBluetoothCheck.
            if (Device.RuntimePlatform == Device.Android)
            {
                await Xamarin.Essentials.Permissions.RequestAsync<LocationWhenInUse>(); //定位
                if (CrossBleAdapter.Current.Status == AdapterStatus.PoweredOff)
                {
                    bool answer = await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.Notice], MultiLanguage.mainLan[(int)ConstantText.MainText.Bluoth_Open], MultiLanguage.mainLan[(int)ConstantText.MainText.YES], MultiLanguage.mainLan[(int)ConstantText.MainText.NO]);
                    if (answer == true)
                    {
                        CrossBleAdapter.Current.SetAdapterState(true);
                    }
                    else
                    {
                        DependencyService.Get<IAndroidMsg>().ShortTime(MultiLanguage.mainLan[(int)ConstantText.MainText.Bluoth_Open]);
                    }
                }
            }
            else
            {
                DependencyService.Get<IiOSBluetoothCheck>().CheckBluetooth();
            }
        }

        //判斷已存在相同ID
        private async void HaveSameID()
        {
            // Reads every saved vehicle and sets existIDFlag if any has the current AppData.ID. It
            // never clears the flag, so callers reset it first. They do not await this method, so
            // the flag may become true only after they continue.
            List<ListViewItem> dataList = await App.Database.GetListViewItemAsync();
            foreach (ListViewItem item in dataList)
            {
                if (item.ID == AppData.ID)
                {
                    existIDFlag = true;
                }
            }
            if (dataList.Count > 0)
            {
                dataList.Clear();
            }
        }
        //ID輸入：點擊ID
        private async void LearnBeaconID(object sender, EventArgs e)
        {
            String returnid = null;
            ImageButton btn = (ImageButton)sender;
            // Element Id comparison maps the tapped button back to its slot. If no button matches,
            // tireIndex keeps its previous value.
            for (int i = 0; i < btnId.Count; i++)
            {
                if (btn.Id == btnId[i].Id)
                {
                    //0-頭顱=1,1-車頭左1印=2,2-車尾左1印=3,3-頭顱=4,4-頭顱座=5,5-車頭右1印=6,6-車尾右1印=7,7-頭顱座拿掉=8
                    tireIndex = i;
                    break;
                }
            }
            //要判斷車輪是幾輪,輪胎位置在左邊顯示是由上至下輸入1~n,輪胎位置在右邊顯示是由下至上也輸入1~n.
            //learnState==LearnStateList.Manual:手動輸入ID
            Dictionary<TireIndex, LanguageContent> tireInput = new Dictionary<TireIndex, LanguageContent>()
            {
                {TireIndex.Tire0, LanguageContent.TireInput_1},
                {TireIndex.Tire1,LanguageContent.TireInput_2},
                {TireIndex.Tire2,LanguageContent.TireInput_3},
                {TireIndex.Tire3,LanguageContent.TireInput_4},
                {TireIndex.Tire4,LanguageContent.TireInput_5},
                {TireIndex.Tire5,LanguageContent.TireInput_6},
                {TireIndex.Tire6,LanguageContent.TireInput_7},
                {TireIndex.Tire7,LanguageContent.TireInput_8}
            };
            Dictionary<TireIndex, LanguageContent> tireMessageSevenDigits = new Dictionary<TireIndex, LanguageContent>()
            {
                {TireIndex.Tire0, LanguageContent.TireMessageSevenDigits_1},
                {TireIndex.Tire1,LanguageContent.TireMessageSevenDigits_2},
                {TireIndex.Tire2,LanguageContent.TireMessageSevenDigits_3},
                {TireIndex.Tire3,LanguageContent.TireMessageSevenDigits_4},
                {TireIndex.Tire4,LanguageContent.TireMessageSevenDigits_5},
                {TireIndex.Tire5,LanguageContent.TireMessageSevenDigits_6},
                {TireIndex.Tire6,LanguageContent.TireMessageSevenDigits_7},
                {TireIndex.Tire7,LanguageContent.TireMessageSevenDigits_8}
            };
            Dictionary<TireIndex, LanguageContent> tireMessageFiveDigits = new Dictionary<TireIndex, LanguageContent>()
            {
                {TireIndex.Tire0, LanguageContent.TireMessageFiveDigits_1},
                {TireIndex.Tire1,LanguageContent.TireMessageFiveDigits_2},
                {TireIndex.Tire2,LanguageContent.TireMessageFiveDigits_3},
                {TireIndex.Tire3,LanguageContent.TireMessageFiveDigits_4},
                {TireIndex.Tire4,LanguageContent.TireMessageFiveDigits_5},
                {TireIndex.Tire5,LanguageContent.TireMessageFiveDigits_6},
                {TireIndex.Tire6,LanguageContent.TireMessageFiveDigits_7},
                {TireIndex.Tire7,LanguageContent.TireMessageFiveDigits_8}
            };
            // Manual entry: prompt for the ID, then check it is hex, not used on another tire, and
            // of the right length. Only then does it reach the label.
            if (learnState == LearnStateList.Manual)
            {
                string tireMessage;
                // Android motorcycles take seven-digit IDs and get the seven-digit hint. Every
                // other case gets the five-digit hint.
                if (Device.RuntimePlatform == Device.Android)
                {
                    //AppData.TargetType = "Car"時是汽車，"Motocycle"時是摩托車
                    if (AppData.TargetType == "Motocycle")
                    {
                        tireMessage = MultiLanguage.mainLan[(int)tireMessageSevenDigits[(TireIndex)tireIndex]];
                    }
                    else
                    {
                        tireMessage = MultiLanguage.mainLan[(int)tireMessageFiveDigits[(TireIndex)tireIndex]];
                    }
                }
                else
                {
                    tireMessage = MultiLanguage.mainLan[(int)tireMessageFiveDigits[(TireIndex)tireIndex]];
                }

                returnid = await DisplayPromptAsync(MultiLanguage.mainLan[(int)tireInput[(TireIndex)tireIndex]],
                tireMessage,
                MultiLanguage.mainLan[(int)ConstantText.MainText.YES], MultiLanguage.mainLan[(int)ConstantText.MainText.NO], null);

                // DisplayPromptAsync returns null when the user cancels, and the label is left
                // unchanged.
                if (returnid == null)
                {
                    return;
                }

                //驗證輸入ID是否為正確格式
                try
                {
                    //(10062)學習元件0後另外7的ID碼重複問題
                    switch (Regex.IsMatch(returnid, @"^[0-9A-Fa-f]+$"))    //判斷是否為16進位表示  
                    {
                        case true:  //是16進位表示 false: 不是16進位表示
                            break;
                        default://下面的ID是字母顯示這個
                            await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.InputNG],
                                               tireMessage,
                                               MultiLanguage.mainLan[(int)ConstantText.MainText.YES]);
                            return;
                    }
                    //(10062)學習元件0後另外7的ID碼重複問題
                    for (int i = 0; i < lbResult.Count; i++)
                    {
                        if (returnid.ToUpper() == lbResult[i].Text && i != tireIndex)
                        {
                            await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.iDRepeat], MultiLanguage.mainLan[(int)ConstantText.MainText.iDRepeatMessage], MultiLanguage.mainLan[(int)ConstantText.MainText.YES]);
                            return;
                        }
                    }
                }
                catch
                {
                    return;
                }

                //Android摩托車ID為7碼，其餘為5碼
                if (Device.RuntimePlatform == Device.Android)
                {
                    //AppData.TargetType ="Car"時是汽車，"Motocycle"時是摩托車
                    if (AppData.TargetType == "Motocycle")
                    {
                        // The length must equal exactly seven; "1a2b3c4" passes, while six or
                        // eight characters are rejected.
                        if (returnid.Length > AndroidIdLength || returnid.Length < AndroidIdLength)
                        {
                            await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.InputNG], tireMessage, MultiLanguage.mainLan[(int)ConstantText.MainText.YES]);
                            return;
                        }
                    }
                    else
                    {
                        if (returnid.Length > IOSIdLength || returnid.Length < IOSIdLength)
                        {
                            await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.InputNG], tireMessage, MultiLanguage.mainLan[(int)ConstantText.MainText.YES]);
                            return;
                        }
                    }
                }
                else
                {
                    // Non-Android platforms always need exactly five characters; e.g. "1a2b3"
                    // passes and is stored as "1A2B3".
                    if (returnid.Length > IOSIdLength
                        || returnid.Length < IOSIdLength)
                    {
                        await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.InputNG], tireMessage, MultiLanguage.mainLan[(int)ConstantText.MainText.YES]);
                        return;
                    }
                }
                lbResult[tireIndex].Text = returnid.ToUpper();
            }
            //放氣通訊learnState==LearnStateList.Deflation:放氣模式
            else if (learnState == LearnStateList.Deflation)
            {
                // Deflation mode: the first tap on a tire starts a scan for it, and a second tap
                // on the same tire cancels it. The Bluetooth check is not awaited, so the scan
                // starts without waiting for the user's answer.
                DoesBlueToothOpen();
                // While a scan is running, taps on any other tire are ignored.
                if (timerUsed == true)
                {
                    if (deflationBtnId != tireIndex)
                        return;
                }
                else
                {
                    deflationBtnId = tireIndex;
                }
                if (timerUsed == false)
                {
                    // Beacon scanning is started before the timer so the first tick can already
                    // find data. The current label text is saved so a cancel can put it back.
                    DependencyService.Get<IAltBeaconService>().StartScaning();      //啟動beacon掃描
                    idBeforeCountDown = lbResult[tireIndex].Text;
                    second = CountdownSecond;
                    CarInfoPage.timerStop = true;
                    _myTimer.Start();
                }
                else    
                {
                    // Cancel: the saved text replaces the countdown text and polling stops.
                    lbResult[tireIndex].Text = idBeforeCountDown;
                    if (_myTimer != null)
                    {
                        _myTimer.Stop();
                    }
                }
                // Flipped on every path that reaches here, so start and cancel alternate. The
                // timer callback also clears it when a scan succeeds or times out.
                timerUsed = !timerUsed;
            }
        }
        //點擊放氣
        private async void Deflation_Clicked(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.Notice], MultiLanguage.mainLan[(int)ConstantText.MainText.Deflation_State_Using], MultiLanguage.mainLan[(int)ConstantText.MainText.YES], MultiLanguage.mainLan[(int)ConstantText.MainText.NO]);

            // On confirm, the timer is built before the layout appears, so a tire tap can start
            // it. existIDFlag is cleared before HaveSameID, which may set it again.
            if (answer == true)
            {
                learnState = LearnStateList.Deflation;
                existIDFlag = false;
                InitIdScanTimer();
                InitIdDisplay();
                DoesBlueToothOpen();
                HaveSameID();
                carImage.Source = AppData.Image;
                lbLearning.Text = MultiLanguage.mainLan[(int)ConstantText.MainText.Learning];
                Content = TireLearnPageLayout(AppData.WheelNumber);
            }
        }
        //點擊手動
        private async void Manual_Clicked(object sender, EventArgs e)
        {
            bool answer = await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.Notice], MultiLanguage.mainLan[(int)ConstantText.MainText.Manual_UsingState], MultiLanguage.mainLan[(int)ConstantText.MainText.YES], MultiLanguage.mainLan[(int)ConstantText.MainText.NO]);

            // Manual mode builds no timer; only the labels, the existing-ID check and the tire
            // layout are prepared.
            if (answer == true)
            {
                learnState = LearnStateList.Manual;
                existIDFlag = false;
                InitIdDisplay();
                HaveSameID();
                carImage.Source = AppData.Image;
                lbLearning.Text = MultiLanguage.mainLan[(int)ConstantText.MainText.No_Learning];
                Content = TireLearnPageLayout(AppData.WheelNumber);
            }
        }
        //點擊儲存設定
        private async void BtnStore_Clicked(object sender, EventArgs e)
        {
            // Saving is refused while a deflation scan is counting down.
            if (timerUsed == true)
            {
                return;
            }
            // In deflation mode a warning is shown, but saving still goes on after it is
            // dismissed.
            if (lbLearning.Text == MultiLanguage.mainLan[(int)ConstantText.MainText.Learning]
               )
            {
                await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.Deflation_State], MultiLanguage.mainLan[(int)ConstantText.MainText.IdScan_Error_Learning], null, MultiLanguage.mainLan[(int)ConstantText.MainText.YES]);
            }
            //列表名稱及圖片的設置
            if (existIDFlag == false)
            {
                //讓使用者可以選擇圖片集儲存檔名
                string action = await DisplayActionSheet(MultiLanguage.mainLan[(int)ConstantText.MainText.TargePicture], MultiLanguage.mainLan[(int)ConstantText.MainText.NO], null, 
                                                         MultiLanguage.mainLan[(int)ConstantText.MainText.DefaultCarPicture], MultiLanguage.mainLan[(int)ConstantText.MainText.AddPictureLocal], MultiLanguage.mainLan[(int)ConstantText.MainText.AddPictureCamera]);
                if (action == null)
                {
                    return;
                }
                else if (action == MultiLanguage.mainLan[(int)ConstantText.MainText.DefaultCarPicture])
                {
                    AppData.Image = AppData.CarDefaultPic;
                }
                // If the user wants to pick an existing photo
                else if (action == MultiLanguage.mainLan[(int)ConstantText.MainText.AddPictureLocal])
                {
                    //add permission
                    try
                    {
                        // 先判斷手機的儲存空間權限是否打來
                        var storageStatus = await Xamarin.Essentials.Permissions.CheckStatusAsync<StorageRead>();

                        // If storage read access is missing, Android asks for it once and on
                        // refusal offers the app settings. iOS goes straight to that offer. Both
                        // then stop without a photo.
                        if (storageStatus != PermissionStatus.Granted)
                        {
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                storageStatus = await Xamarin.Essentials.Permissions.RequestAsync<StorageRead>();
                                if (storageStatus != PermissionStatus.Granted)
                                {
                                    var result = await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.AddPictureLocal], MultiLanguage.mainLan[(int)ConstantText.MainText.Permission_NoRead], MultiLanguage.mainLan[(int)ConstantText.MainText.YES], MultiLanguage.mainLan[(int)ConstantText.MainText.NO]);
                                    if (result == true)
                                    {
                                        CrossPermissions.Current.OpenAppSettings();//使用者按下確定則 系統進入設定頁面
                                    }
                                    return;
                                }
                            }
                            else if (Device.RuntimePlatform == Device.iOS)
                            {
                                var result = await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.AddPictureLocal], MultiLanguage.mainLan[(int)ConstantText.MainText.Permission_NoRead], MultiLanguage.mainLan[(int)ConstantText.MainText.YES], MultiLanguage.mainLan[(int)ConstantText.MainText.NO]);
                                if (result == true)
                                {
                                    CrossPermissions.Current.OpenAppSettings();//使用者按下確定則 系統進入設定頁面
                                }
                                return;
                            }
                        }
                        if (storageStatus == PermissionStatus.Granted)
                        {
                            var photo = await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                            {
                                PhotoSize = PhotoSize.Large
                            });
                            // A null photo means the picker was dismissed, and nothing is saved.
                            if (photo != null)
                            {
                                AppData.Image = photo.Path;
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                    catch
                    {
                        return;
                    }
                }
                // if the user wants to take a new photo
                else if (action == MultiLanguage.mainLan[(int)ConstantText.MainText.AddPictureCamera])
                {
                    try
                    {
                        //add permission
                        var storageStatus = await Xamarin.Essentials.Permissions.CheckStatusAsync<Camera>();
                        // Same permission flow as the gallery branch, but for the Camera
                        // permission.
                        if (storageStatus != PermissionStatus.Granted)
                        {
                            if (Device.RuntimePlatform == Device.Android)
                            {
                                storageStatus = await Xamarin.Essentials.Permissions.RequestAsync<Camera>();
                                if (storageStatus != PermissionStatus.Granted)
                                {
                                   var result = await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.AddPictureCamera],  MultiLanguage.mainLan[(int)ConstantText.MainText.Permission_NoRead], MultiLanguage.mainLan[(int)ConstantText.MainText.YES], MultiLanguage.mainLan[(int)ConstantText.MainText.NO]);
                                    if (result == true)
                                    {
                                        CrossPermissions.Current.OpenAppSettings();//使用者按下確定則 系統進入設定頁面
                                    }
                                    return;
                                }
                            }
                            else if (Device.RuntimePlatform == Device.iOS)
                            {
                                var result =  await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.AddPictureCamera], MultiLanguage.mainLan[(int)ConstantText.MainText.Permission_NoRead], MultiLanguage.mainLan[(int)ConstantText.MainText.YES], MultiLanguage.mainLan[(int)ConstantText.MainText.NO]);
                                if (result == true)
                                {
                                    CrossPermissions.Current.OpenAppSettings();//使用者按下確定則 系統進入設定頁面
                                }
                                return;
                            }
                        }
                        if (storageStatus == PermissionStatus.Granted)
                        {
                            var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions()  //相片選項訂定
                            {
                                PhotoSize = PhotoSize.Large
                            });
                            if (photo != null)
                            {
                                AppData.Image = photo.Path;
                            }
                            else
                            {
                                return;
                            }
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
                // The chosen picture is shown in the tire layout right away.
                carImage.Source = AppData.Image;
                //車輛名稱自定義
                String name = null;
                bool nameConflict = false;
                // Uses the non-short-circuit OR, so both conditions are always evaluated. The loop
                // repeats until a non-blank name that no saved vehicle uses; Cancel (null) leaves
                // without saving.
                while (String.IsNullOrWhiteSpace(name) | nameConflict) //立即檢查 true 才進去
                {
                    nameConflict = false;
                    name = await DisplayPromptAsync(MultiLanguage.mainLan[(int)ConstantText.MainText.WheelName],
                        MultiLanguage.mainLan[(int)ConstantText.MainText.AddWheelName],
                        MultiLanguage.mainLan[(int)ConstantText.MainText.YES], MultiLanguage.mainLan[(int)ConstantText.MainText.NO]
                        , null);
                    if (name == null)
                    {
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(name))
                    {
                        await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.Warning], MultiLanguage.mainLan[(int)ConstantText.MainText.NoEmpty], MultiLanguage.mainLan[(int)ConstantText.MainText.YES]);
                    }
                    // The database is queried even for a blank name. The blank name alone keeps
                    // the loop going.
                    List<ListViewItem> dataList = await App.Database.GetListViewItemAsync();
                    dataList.ForEach(vehicle =>
                    {
                        if (vehicle.Name == name)
                        {
                            nameConflict = true;
                        }
                    });
                    if (nameConflict)
                    {
                        await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.Warning], MultiLanguage.mainLan[(int)ConstantText.MainText.NameRepeat], MultiLanguage.mainLan[(int)ConstantText.MainText.YES]);
                    }
                    else
                    {
                        // TabPage is set to 1 here. On insert it stays 1 unless the user later
                        // picks the list, which sets it to 2.
                        AppData.Name = name;  //以上都沒問題 就將value 存入到class實體AppData
                        GlobalVariables.TabPage = 1; //跳到CarInfoPage
                    }
                }
            }
            //新增資料表中並修改與載入
            //實體設定轉換到實體項目內
            for (int i = 0; i < AppData.tireID.Length; i++)
            {
                AppData.tireID[i] = lbResult[i].Text;
            }

            // The item starts empty and is passed by reference to DataBaseOper.StoreData; what
            // comes back is what gets saved.
            ListViewItem item = new ListViewItem();

            DataBaseOper.StoreData(ref item);

            // existIDFlag picks an update of the existing record or an insert of a new one. Only
            // the update path shows a platform-specific toast.
            if (existIDFlag)
            {
                await App.Database.SaveListViewItemAsync(item, StoreMode.Update); //儲存單一個項目    
                if (Device.RuntimePlatform == Device.Android)
                {
                    DependencyService.Get<IAndroidMsg>().ShortTime(MultiLanguage.mainLan[(int)ConstantText.MainText.WheelUpdateOK]);
                }
                else
                {
                    DependencyService.Get<IiOSMsg>().ShowToast(MultiLanguage.mainLan[(int)ConstantText.MainText.WheelUpdateOK], 1000);
                }
                GlobalVariables.TabPage = 1; //不論是否是AddPage都會去CarInfoPage
            }
            else
            {
                await App.Database.SaveListViewItemAsync(item, StoreMode.Insert); //儲存單一個項目
                bool answer = await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.WheelAdd_Result_Title],
                                    MultiLanguage.mainLan[(int)ConstantText.MainText.WheelAdd_Result], MultiLanguage.mainLan[(int)ConstantText.MainText.WheelAdd_ToSelect], MultiLanguage.mainLan[(int)ConstantText.MainText.WheelAdd_Continue]);
                // Choosing the list option goes to tab 2; otherwise TabPage keeps the value set in
                // the name loop.
                if (answer == true)
                {
                    GlobalVariables.TabPage = 2; //跳到CarListPage
                }
            }
            // Broadcast with this page as sender after every completed save, whether update or
            // insert.
            MessagingCenter.Send(this, "CallMethod");
        }
        //點擊離開，不進入CarInfoPage
        private async void BtnLeave_Clicked(object sender, EventArgs e)
        {
            // The scan is stopped first, so leaving mid-scan also clears timerUsed.
            if (_myTimer != null)
            {
                _myTimer.Stop();
                timerUsed = false;
            }
            if (lbLearning.Text == MultiLanguage.mainLan[(int)ConstantText.MainText.Learning]
                )
            {
                await DisplayAlert(MultiLanguage.mainLan[(int)ConstantText.MainText.Deflation_State], MultiLanguage.mainLan[(int)ConstantText.MainText.IdScan_Error_Learning], null, MultiLanguage.mainLan[(int)ConstantText.MainText.YES]);
            }
            Content = DefaultLayout();
        }
        //語系sizer
        private void BtnManual_SizeChanged(object sender, EventArgs e)
        {
            View innerView = (View)sender;
            // Fits the label to the button's width and a third of its height, between 10 and 50
            // points. The deflation label copies the result so both mode labels match.
            labelManual.FontSize = FontSizer.CalculateMaxFontSize(labelManual, 10, 50,
                                innerView.Width, innerView.Height / 3.0, true, false);
            labelDeflation.FontSize = labelManual.FontSize;
        }
        //儲存語系sizer
        private void BtnStore_SizeChanged(object sender, EventArgs e)
        {
            View innerView = (View)sender;
            // Fits Save to the store button's width and 1/2.5 of its height. Exit copies the size
            // so both labels match.
            labelSave.FontSize = FontSizer.CalculateMaxFontSize(labelSave, 10, 50,
                                innerView.Width, innerView.Height / 2.5, true, false);
            labelExit.FontSize = labelSave.FontSize;
        }
        //語系sizer
        private void LbLearning_SizeChanged(object sender, EventArgs e)
        {
            View innerView = (View)sender;
            // Uses 1/1.2 of the row's width as a margin, with the full height of the transparent
            // btnLearning.
            lbLearning.FontSize = FontSizer.CalculateMaxFontSize(lbLearning, 10, 50,
                                innerView.Width / 1.2, innerView.Height, true, false);
        }
        //語系sizer
        private void BtnLeft1_SizeChanged(object sender, EventArgs e)
        {
            View innerView = (View)sender;
            // Sized against the hidden full-length sample rather than any real label. For example,
            // a label showing a short or empty ID gets the same font as one showing a full ID.
            double fontSize = FontSizer.CalculateMaxFontSize(fontSizeBaseResult, 10, 50,
                                innerView.Width / 1.2, innerView.Height, true, false);
            foreach (var item in lbResult)
            {
                item.FontSize = fontSize;
            }
        }

        //TireLearnPage，下兩個方塊，右手邊是manual輸入，左手邊是Deflation放氣啟動
        //進入此頁面即為default，學習類別沒被後方程式修改
        private Layout DefaultLayout()
        {
            //方形宮格
            Grid layout = new Grid();
            //生產2*4
            RowDefinition rowDefinition = new RowDefinition();
            // The same definition objects are added several times: four equal rows and two equal
            // columns. Only rows 0 and 1 receive children.
            ColumnDefinition columnDefinition = new ColumnDefinition();
            for (int i = 0; i < 4; i++)
            {
                layout.RowDefinitions.Add(rowDefinition);
            }
            layout.ColumnDefinitions.Add(columnDefinition);
            layout.ColumnDefinitions.Add(columnDefinition);
            //translate:手動，放氣
            Grid.SetColumnSpan(btnManual, 2);
            Grid.SetRow(btnManual, 0);
            // Each label is added after its button at the same cell so it draws on top. The labels
            // are InputTransparent, so taps reach the button.
            layout.Children.Add(btnManual);

            Grid.SetColumnSpan(labelManual, 2);
            Grid.SetRow(labelManual, 0);
            layout.Children.Add(labelManual);

            Grid.SetColumnSpan(btnDeflation, 2);
            Grid.SetRow(btnDeflation, 1);
            layout.Children.Add(btnDeflation);

            Grid.SetColumnSpan(labelDeflation, 2);
            Grid.SetRow(labelDeflation, 1);
            layout.Children.Add(labelDeflation);
            return layout;
        }

        //進入畫面切換到此layout進行輸入
        private Layout TireLearnPageLayout(int carType)
        {
            // carType is the wheel count. Columns are 120 | star | 120, with left tires in column
            // 0 and right tires in column 2. Row 0 is the status row, then carType/2 tire rows of
            // 155, then a 100-high button row.
            ScrollView layout = new ScrollView()
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Always
            };
            StackLayout stackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
            };
            Grid grid = new Grid()
            {
                Margin = new Thickness(10, 0, 10, 0)
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 120 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 120 });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) });
            for (int i = 0; i < (carType / 2); i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = 155 });
            }
            //汽車種類是2或是8,車胎區域大小不同
            if (carType == 2)
            {
                // Two wheels get one extra 155 row. The image spans all three columns in row 1,
                // both tires share row 2, and the buttons sit in row 3.
                grid.RowDefinitions.Add(new RowDefinition { Height = 155 });
                Grid.SetColumn(carImage, 0);
                Grid.SetColumnSpan(carImage, 3);
                Grid.SetRowSpan(carImage, 1);
                Grid.SetRow(carImage, 1);
            }
            else
            {
                Grid.SetColumn(carImage, 1);
                Grid.SetColumnSpan(carImage, 1);
                Grid.SetRow(carImage, 0);
                Grid.SetRowSpan(carImage, 2 + carType / 2);
            }
            grid.Children.Add(carImage);

            // Added after the tire rows, so it is always the last row, which is where btnRow
            // points.
            grid.RowDefinitions.Add(new RowDefinition { Height = 100 });
            Grid.SetColumnSpan(lbLearning, 3);
            Grid.SetRow(lbLearning, 0);
            grid.Children.Add(lbLearning);

            // Overlays the status label in row 0 and serves only as its size source.
            Grid.SetColumnSpan(btnLearning, 3);
            Grid.SetRow(btnLearning, 0);
            grid.Children.Add(btnLearning);

            // The hidden sample sits in a tire cell only so it is laid out; it never shows.
            grid.Children.Add(fontSizeBaseResult, 0, 2);
            for (int i = 0; i < carType; i++)
            {
                int column;
                // Even indices go to the left column and odd ones to the right, two per row. With
                // eight wheels, i = 6 and 7 land in row 4.
                if (i % 2 == 0)
                    column = 0;
                else
                    column = 2;
                int row;
                if (carType == 2)
                    row = 2;
                else
                    row = 1 + i / 2;
                grid.Children.Add(btnId[i], column, row);
                grid.Children.Add(lbResult[i], column, row);
            }

            //儲存與離開按鈕
            int btnRow;
            // Matches the last row added: 3 for two wheels, and 1 + carType/2 otherwise (e.g. 5
            // for eight wheels).
            if (carType == 2)
                btnRow = 3;
            else
                btnRow = 1 + carType / 2;
            grid.Children.Add(btnStore, 0, btnRow);
            grid.Children.Add(labelSave, 0, btnRow);
            grid.Children.Add(btnLeave, 2, btnRow);
            grid.Children.Add(labelExit, 2, btnRow);

            stackLayout.Children.Add(grid);
            layout.Content = stackLayout;
            return layout;
        }
    }
}
