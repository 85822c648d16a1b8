/*
 * Shows the current vehicle's tire sensor IDs laid out around a car image and lets the user
 * reassign them by dragging. Each of eight slots stacks a frame image, a button showing an ID and
 * a transparent BoxView that carries one shared pan recognizer. Panning a BoxView moves all three
 * together. Tapping the car image toggles an edit mode. Saving maps each dragged frame to the slot
 * it was dropped on, writes the resulting IDs back to AppData.tireID and the database, then resets
 * every translation. OnAppearing must run before a save, because it records the slot positions and
 * half-gap thresholds that the drop tests read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using TireInsightBLE.Interface;
using TireInsightBLE.Models;
using Rg.Plugins.Popup.Services;

namespace TireInsightBLE.Views
{
    public class TireChangedInfoPage : ContentPage
    {
        /// <summary>
        /// Translation value for a slot at rest; a tire whose TranslationX and TranslationY both
        /// equal it counts as not moved when saving.
        /// </summary>
        private const int OriginalCoordinate = 0;
        /// <summary>
        /// Opacity of the page's controls while locked; UnLockTireChange also reads btnSave.Opacity
        /// against EnableOpacity to decide which way to toggle.
        /// </summary>
        private const double DisableOpacity = 0.5;
        private const double EnableOpacity = 1;
        /// <summary>
        /// Re-entry guard for UnLockTireChange, read and written only under syncLock, so a second
        /// tap while the alert is awaited returns at once.
        /// </summary>
        private bool isInCall = false;
        private object syncLock = new object();
        /// <summary>
        /// Half the horizontal distance between slot 0 and slot 1, set in OnAppearing;
        /// CheckXPosition compares a dropped X against it to choose the column.
        /// </summary>
        private double xCompareValue;
        /// <summary>
        /// Half the vertical gap between rows (or, with two wheels, between the tire row and the
        /// save button); CheckYPosition accepts a drop within this distance of a slot's Y.
        /// </summary>
        private double yCompareValueOffset;
        private List<Button> btnResultList = new List<Button>();
        private List<ImageButton> btnTireList = new List<ImageButton>();
        // make boxView frame
        private List<BoxView> boxViewsList = new List<BoxView>();
        /// <summary>
        /// Layout X of each frame image, appended in OnAppearing and cleared in OnDisappearing so
        /// that index 0 always refers to the current appearance.
        /// </summary>
        private List<double> positionX = new List<double>();
        private List<double> positionY = new List<double>();
        // save frame coordinate
        private static double[] xCordinate = new double[8];
        /// <summary>
        /// Static, so the eight drag offsets are shared by every instance of the page; they are
        /// written only on iOS when a pan completes and are zeroed by InitializeCoordinate.
        /// </summary>
        private static double[] yCordinate = new double[8];
        private List<double> translationX = new List<double>();
        private List<double> translationY = new List<double>();
        private List<string> currentResult = new List<string>();
        /// <summary>
        /// Per save, the Id of the slot each wheel's frame landed on, in wheel order; duplicates or
        /// a wrong count reject the save.
        /// </summary>
        private List<Guid> movedFrameId = new List<Guid>();
        /// <summary>
        /// The sensor ID shown in each landed slot, parallel to movedFrameId; entry i becomes the
        /// new ID of slot i.
        /// </summary>
        private List<string> movedResult = new List<string>();
        // lock warning message
        private Label lbLockHint = new Label
        {
            HorizontalOptions = LayoutOptions.CenterAndExpand,
            VerticalOptions = LayoutOptions.Center,
            TextColor = Color.Black
        };
        /// <summary>
        /// Transparent to input and placed over the hint row, so its SizeChanged event only
        /// supplies the area used to size the lock hint font.
        /// </summary>
        private Button btnLockHint = new Button
        {
            BackgroundColor = Color.Transparent,
            InputTransparent = true,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };
        // make car image
        private ImageButton carImage = new ImageButton
        {
            BackgroundColor = Color.Transparent,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };
        // determine font size for tire sensor ID
        private Label fontSizeBaseResult = new Label
        {
            InputTransparent = true,
            HorizontalOptions = LayoutOptions.Center,
            IsVisible = false,
            Text = Device.RuntimePlatform == Device.Android ? "0000000" : "00000"
        };
        /// <summary>
        /// Disabled outside edit mode by EnableTireRotation; clicking it commits the dragged
        /// arrangement.
        /// </summary>
        private ImageButton btnSave = new ImageButton
        {
            BackgroundColor = Color.Transparent,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            Source = "btn.png"
        };
        private Label lbSave = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            InputTransparent = true,
            TextColor = Color.White
        };
        // define btn list
        private enum BtnList
        {
            btnTireLeft,
            btnTireRight,
            none
        }
        // matrix setting
        private enum Position
        {
            /// <summary>
            /// The numeric values double as indices: 0 is the left grid column and the first left
            /// slot, and 1 is the first right slot, with the right grid column computed as Right +
            /// 1.
            /// </summary>
            Left,
            Right
        }

        public TireChangedInfoPage()
        {
            // One recognizer is attached to all eight BoxViews; BvResultPanUpdated tells them
            // apart by comparing the sender's Id.
            PanGestureRecognizer panGestureRecognizer = new PanGestureRecognizer();
            panGestureRecognizer.PanUpdated += BvResultPanUpdated;
            // Set frames
            for (int i = 0; i < 8; i++)
            {
                boxViewsList.Add(new BoxView());
                boxViewsList[i].GestureRecognizers.Add(panGestureRecognizer);
                btnTireList.Add(new ImageButton());
                btnResultList.Add(new Button());
                // Any result button resizing recomputes one shared font size for all of them.
                btnResultList[i].SizeChanged += BtnTireLeft_SizeChanged;
            }
            // btn sizechanged event execution
            btnLockHint.SizeChanged += LockHint_SizeChanged;
            // btn click event execution - when to enable change frame
            carImage.Clicked += UnLockTireChange;
            btnSave.SizeChanged += BtnSave_SizeChanged;
            btnSave.Clicked += BtnSave_Clicked;
            // set initialize value
            foreach (Button btnResult in btnResultList)
            {
                btnResult.BackgroundColor = Color.Transparent;
                btnResult.Text = "";
                btnResult.TextColor = Color.Black;
            }
            foreach (ImageButton btnTire in btnTireList)
            {
                btnTire.BackgroundColor = Color.Transparent;
                btnTire.InputTransparent = true;
                btnTire.Aspect = Aspect.Fill;
                // Frame images ignore input so that touches reach the BoxView added above them in
                // the same grid cell.
                btnTire.Source = "frame1.png";
            }
            foreach (BoxView boxView in boxViewsList)
            {
                boxView.BackgroundColor = Color.Transparent;
                // BoxViews start disabled, so no pan can run until edit mode is switched on.
                boxView.IsEnabled = false;
            }
            // set sensor id
            UpdateSensorID();
            // set label string
            lbSave.Text = MultiLanguage.mainLan[14];
            lbLockHint.Text = MultiLanguage.mainLan[119];
            // The layout is built here and built again in OnAppearing with the wheel count current
            // at that moment.
            Content = TireChangedLayout(AppData.WheelNumber);
            BackgroundImageSource = "bg.jpg";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            UpdateSensorID();
            // Every appearance starts locked, with all slots back at their grid positions.
            InitializeCoordinate();
            TireChangedInfoOpacity(DisableOpacity);
            InformationVisibility();
            carImage.Source = AppData.Image;
            carImage.Aspect = Aspect.Fill;
            // The grid is rebuilt so that a changed wheel count or car image takes effect.
            Content = TireChangedLayout(AppData.WheelNumber);
            // Save current sensor id
            currentResult.Clear();
            foreach (Button btnResult in btnResultList)
            {
                currentResult.Add(btnResult.Text);
            }
            // set coordinate data
            for (int i = 0; i < btnTireList.Count; i++)
            {
                // The X and Y of the frame images are captured as each slot's home position, which
                // the save logic adds translations to.
                positionX.Add(btnTireList[i].X);
                positionY.Add(btnTireList[i].Y);
            }
            // Example: slot 0 at X 0 and slot 1 at X 300 give a threshold of 150, so a drop at X
            // 120 falls in the left column.
            xCompareValue = (positionX[1] - positionX[0]) / 2;
            if (AppData.WheelNumber == 2)
            {
                // With two wheels there is no second tire row, so the save button's Y stands in as
                // the next row for the half-gap.
                yCompareValueOffset = (btnSave.Y - positionY[0]) / 2;
            }
            else
            {
                yCompareValueOffset = (positionY[2] - positionY[0]) / 2;
            }
            // Sets a static flag on CarInfoPage each time this page appears.
            CarInfoPage.timerStop = true;
        }

        protected override void OnDisappearing()
        {
            // These lists are appended to on each appearance, so they are emptied here; otherwise
            // the index-based lookups would read old entries.
            positionX.Clear();
            positionY.Clear();
            EnableTireRotation(false);
            base.OnDisappearing();
        }

        private void InformationVisibility()
        {
            // Tire slots, save controls and the car image are shown only when AppData.Name is
            // non-empty.
            bool isEnableInformation = !string.IsNullOrEmpty(AppData.Name);
            for (int i = 0; i < btnResultList.Count; i++)
            {
                btnResultList[i].IsVisible = isEnableInformation;
                btnTireList[i].IsVisible = isEnableInformation;
            }
            btnSave.IsVisible = isEnableInformation;
            lbSave.IsVisible = isEnableInformation;
            lbLockHint.IsVisible = isEnableInformation;
            carImage.IsEnabled = isEnableInformation;
            carImage.IsVisible = isEnableInformation;
        }

        /// <summary>
        /// Toggles whether slots can be dragged and whether saving is allowed; the opacity is
        /// changed separately by TireChangedInfoOpacity.
        /// </summary>
        private void EnableTireRotation(bool enable)
        {
            foreach (BoxView box in boxViewsList)
            {
                box.IsEnabled = enable;
            }
            btnSave.IsEnabled = enable;
        }

        /// <summary>
        /// Tap handler on the car image that switches edit mode on or off, or shows an alert when
        /// there are no IDs to rearrange.
        /// </summary>
        private async void UnLockTireChange(object sender, EventArgs args)
        {
            lock (syncLock)
            {
                if (isInCall)
                {
                    return;
                }
                isInCall = true;
            }
            try
            {
                string[] nullArray = new string[] { "" };
                // Except removes every empty string, so the count is non-zero only when at least
                // one tire ID is not empty.
                if (AppData.tireID.Except(nullArray).Count() != 0)
                {
                    // The save button's opacity serves as the mode flag: anything other than full
                    // opacity means locked, so this tap unlocks.
                    if (btnSave.Opacity != EnableOpacity)
                    {
                        TireChangedInfoOpacity(EnableOpacity);
                        // Tab swiping is switched off while editing, presumably so pan gestures
                        // are not taken as swipes, and switched back on when locking.
                        MessagingCenter.Send(this, "DisableTabSwipe");
                        EnableTireRotation(true);
                    }
                    else
                    {
                        TireChangedInfoOpacity(DisableOpacity);
                        MessagingCenter.Send(this, "EnableTabSwipe");
                        EnableTireRotation(false);
                    }
                    // Toggling either way discards any drags not yet saved.
                    InitializeCoordinate();
                }
                else
                {
                    await DisplayAlert(MultiLanguage.mainLan[9],
                                       MultiLanguage.mainLan[115],
                                       MultiLanguage.mainLan[12]);
                }
            }
            finally
            {
                // Runs even if the alert throws, so the guard never stays set.
                lock (syncLock)
                {
                    isInCall = false;
                }
            }
        }

        private void TireChangedInfoOpacity(double opa)
        {
            lbSave.Opacity = opa;
            btnSave.Opacity = opa;
            foreach (Button btnResult in btnResultList)
            {
                btnResult.Opacity = opa;
            }
            foreach (ImageButton btnTire in btnTireList)
            {
                btnTire.Opacity = opa;
            }
        }

        /// <summary>
        /// Copies AppData.tireID into the result buttons by index; this depends on the array
        /// holding no more than the eight buttons.
        /// </summary>
        private void UpdateSensorID()
        {
            for (int i = 0; i < AppData.tireID.Length; i++)
            {
                btnResultList[i].Text = AppData.tireID[i];
            }
        }

        /// <summary>
        /// Resolves where each dragged frame was dropped, then applies the resulting ID arrangement
        /// only if every wheel maps to a different slot.
        /// </summary>
        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            // Translations are read from the frame images, which BvResultPanUpdated keeps equal to
            // their BoxViews.
            foreach (ImageButton btnTire in btnTireList)
            {
                translationX.Add(btnTire.TranslationX);
                translationY.Add(btnTire.TranslationY);
            }
            for (int i = 0; i < AppData.WheelNumber; i++)
            {
                if (translationX[i] != OriginalCoordinate || translationY[i] != OriginalCoordinate)
                {
                    // The drop point is the slot's home position plus its drag offset, in the same
                    // grid coordinates as positionX and positionY.
                    double checkX = positionX[i] + translationX[i];
                    double checkY = positionY[i] + translationY[i];
                    // CheckXPosition returns 0 or 1, and stepping by 2 visits only the slots of
                    // that column, for example 1, 3, 5, 7 on the right.
                    for (int index = CheckXPosition(checkX); index < AppData.WheelNumber; index += 2)
                    {
                        if (CheckYPosition(index, checkY))
                        {
                            movedResult.Add(btnResultList[index].Text);
                            movedFrameId.Add(btnResultList[index].Id);
                        }
                    }
                }
                else
                {
                    // An untouched slot keeps its own ID and marks itself as occupied.
                    movedResult.Add(btnResultList[i].Text);
                    movedFrameId.Add(btnResultList[i].Id);
                }
            }
            // Rejected when two frames landed on the same slot or a drop hit no slot, leaving
            // fewer entries than wheels. Example: with 4 wheels, dropping frames 0 and 2 both on
            // slot 2 gives Ids [2,2,1,3], where Distinct yields 3.
            if (movedFrameId.Count != movedFrameId.Distinct().Count() || movedFrameId.Count != AppData.WheelNumber)
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    DependencyService.Get<IAndroidMsg>().ShortTime(MultiLanguage.mainLan[116]);
                }
                else
                {
                    // On iOS the message is shown with a duration argument of 1000.0.
                    DependencyService.Get<IiOSMsg>().ShowToast(MultiLanguage.mainLan[116], 1000.0);
                }
            }
            else
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    DependencyService.Get<IAndroidMsg>().ShortTime(MultiLanguage.mainLan[65]);
                }
                else
                {
                    DependencyService.Get<IiOSMsg>().ShowToast(MultiLanguage.mainLan[65], 1000.0);
                }
                // Alter tire id
                for (int sensorCount = 0; sensorCount < movedFrameId.Count; sensorCount++)
                {
                    btnResultList[sensorCount].Text = movedResult[sensorCount];
                    AppData.tireID[sensorCount] = movedResult[sensorCount];
                    ListViewItem record = new ListViewItem();
                    // A new record is passed by ref to DataBaseOper.StoreData and then saved in
                    // Update mode, once per wheel.
                    DataBaseOper.StoreData(ref record);
                    await App.Database.SaveListViewItemAsync(record, StoreMode.Update);
                }
                MessagingCenter.Send(this, "ClearCarInfoResults");
            }
            // Temporary lists are emptied whether the save succeeded or not, so the next save
            // starts empty.
            movedResult.Clear();
            movedFrameId.Clear();
            translationY.Clear();
            translationX.Clear();
            // Every frame snaps back to its grid position, now showing the new IDs if the save was
            // accepted.
            InitializeCoordinate();
        }

        /// <summary>
        /// Zeroes the translation of all three views in every slot and clears the iOS drag bases,
        /// covering all eight slots whatever the wheel count.
        /// </summary>
        private void InitializeCoordinate()
        {
            for (int i = 0; i < btnResultList.Count; i++)
            {
                // initialize
                btnResultList[i].TranslationX = OriginalCoordinate;
                btnResultList[i].TranslationY = OriginalCoordinate;
                boxViewsList[i].TranslationX = OriginalCoordinate;
                boxViewsList[i].TranslationY = OriginalCoordinate;
                btnTireList[i].TranslationX = OriginalCoordinate;
                btnTireList[i].TranslationY = OriginalCoordinate;
                xCordinate[i] = OriginalCoordinate;
                yCordinate[i] = OriginalCoordinate;
            }
        }

        /// <summary>
        /// Keeps a slot's BoxView, ID button and frame image together while dragging, with
        /// platform-specific handling of the cumulative pan totals.
        /// </summary>
        private void BvResultPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            BoxView boxView = (BoxView)sender;
            // find boxView number
            int index = 0;
            for (int i = 0; i < boxViewsList.Count; i++)
            {
                if (boxViewsList[i].Id == boxView.Id)
                {
                    index = i;
                    break;
                }
            }
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    {
                        if (Device.RuntimePlatform == Device.Android)
                        {
                            // On Android the running total is added to the current translation at
                            // every update.
                            boxView.TranslationX += e.TotalX;
                            boxView.TranslationY += e.TotalY;
                        }
                        else if (Device.RuntimePlatform == Device.iOS)
                        {
                            // On iOS the total since the pan started is added to the offset stored
                            // when the previous pan completed.
                            boxView.TranslationX = xCordinate[index] + e.TotalX;
                            boxView.TranslationY = yCordinate[index] + e.TotalY;
                        }
                        btnResultList[index].TranslationX = boxView.TranslationX;
                        btnResultList[index].TranslationY = boxView.TranslationY;
                        btnTireList[index].TranslationX = boxView.TranslationX;
                        btnTireList[index].TranslationY = boxView.TranslationY;
                    }
                    break;
                case GestureStatus.Completed:
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            // Stores the final offset so the next iOS pan on this slot continues
                            // from where it was left.
                            xCordinate[index] = boxView.TranslationX;
                            yCordinate[index] = boxView.TranslationY;
                        }
                    }
                    break;
                default:
                    // Do nothing
                    break;
            }
        }

        /// <summary>
        /// Returns 0 (left) when the absolute X is under the half-gap threshold, otherwise 1
        /// (right); the result is used as a starting slot index.
        /// </summary>
        private int CheckXPosition(double xValue)
        {
            if (Math.Abs(xValue) < xCompareValue)
            {
                return (int)Position.Left;
            }
            else
            {
                return (int)Position.Right;
            }
        }

        private bool CheckYPosition(int index, double yValue)
        {
            // Example: a slot at Y 300 with an offset of 100 accepts drops strictly between 200
            // and 400; a drop exactly on either bound matches no slot.
            double top = positionY[index] - yCompareValueOffset;
            double bottom = positionY[index] + yCompareValueOffset;
            if (yValue > top && yValue < bottom)
            {
                return true;
            }
            return false;
        }

        private void LockHint_SizeChanged(object sender, EventArgs e)
        {
            View view = (View)sender;
            // The hint font is fitted between sizes 10 and 50 into the full width and half the
            // height of the overlay button.
            lbLockHint.FontSize = FontSizer.CalculateMaxFontSize(lbLockHint, 10, 50, view.Width, view.Height / 2, true, false);
        }

        private void BtnSave_SizeChanged(object sender, EventArgs e)
        {
            View view = (View)sender;
            lbSave.FontSize = FontSizer.CalculateMaxFontSize(lbSave, 10, 50, view.Width, view.Height / 2, true, false);
        }

        private void BtnTireLeft_SizeChanged(object sender, EventArgs e)
        {
            View view = (View)sender;
            // Divides the button width before fitting the sample text; the wheel count must be 2,
            // 4, 6 or 8, or the lookup throws.
            Dictionary<int, double> dic = new Dictionary<int, double>
            {
                { 2, 1.4 },
                { 4, 1.0 },
                { 6, 1.8 },
                { 8, 2.0 },
            };
            // Sizing uses the hidden sample label of fixed digits, not the real IDs, so every
            // result button gets the same font size whatever its text.
            double baseFontSize = FontSizer.CalculateMaxFontSize(fontSizeBaseResult, 10, 50, view.Width / dic[AppData.WheelNumber], view.Height, true, false);
            foreach (Button btnResult in btnResultList)
            {
                btnResult.FontSize = baseFontSize;
            }
        }

        /// <summary>
        /// Builds a three-column grid (star, half star, star) with a half-star hint row, one row
        /// per axle, and the save button in the last row.
        /// </summary>
        private Layout TireChangedLayout(int carType)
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
            RowDefinition rowConstraint = new RowDefinition();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) });
            // One row per axle. For example, 6 wheels add three rows, at indices 1 to 3.
            for (int i = 0; i < carType / 2; i++)
            {
                grid.RowDefinitions.Add(rowConstraint);
            }
            // Lock warning label
            Grid.SetColumnSpan(lbLockHint, 3);
            Grid.SetRow(lbLockHint, 0);
            grid.Children.Add(lbLockHint);
            Grid.SetColumnSpan(btnLockHint, 3);
            Grid.SetRow(btnLockHint, 0);
            grid.Children.Add(btnLockHint);
            // set car image area
            if (carType == 2)
            {
                // With two wheels the car image gets its own star row across all columns, and the
                // tire row below it is fixed at 200 units.
                grid.RowDefinitions.Add(new RowDefinition { Height = 200 });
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
                // With 4 or more wheels the car occupies the middle column from the hint row down
                // through all axle rows, for example rows 0 to 3 with 4 wheels.
                Grid.SetRowSpan(carImage, 2 + carType / 2);
            }
            grid.Children.Add(carImage);
            // Set base label for font size (FontSizeProperty)
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) });
            // Invisible and used only to measure text for the ID font size.
            grid.Children.Add(fontSizeBaseResult, 0, 2);

            for (int disTireCount = 0; disTireCount < carType; disTireCount++)
            {
                int positionColumn;
                int positionRow;

                if (disTireCount % 2 == 0)
                {
                    positionColumn = (int)Position.Left;
                }
                else
                {
                    // Odd slots go to column 2, leaving the middle column to the car image.
                    positionColumn = (int)Position.Right + 1;
                }
                if (carType == 2)
                {
                    positionRow = 2;
                }
                else
                {
                    // Each pair of slots shares an axle row; slot 5 of 6 lands in row 3.
                    positionRow = 1 + disTireCount / 2;
                }
                grid.Children.Add(btnTireList[disTireCount], positionColumn, positionRow);
                grid.Children.Add(btnResultList[disTireCount], positionColumn, positionRow);      // btnResult in grid
                // Added last in the cell, so the BoxView draws on top and receives the pan.
                grid.Children.Add(boxViewsList[disTireCount], positionColumn, positionRow);       // boxView in grid
            }
            int btnSaveRow;
            if (carType == 2)
            {
                btnSaveRow = 3;
            }
            else
            {
                // The row right after the last axle, which the final half-star row definition
                // provides.
                btnSaveRow = 1 + carType / 2;
            }
            Grid.SetColumnSpan(btnSave, 3);
            Grid.SetRow(btnSave, btnSaveRow);

            grid.Children.Add(btnSave);
            Grid.SetColumnSpan(lbSave, 3);
            Grid.SetRow(lbSave, btnSaveRow);

            grid.Children.Add(lbSave);
            return grid;
        }
        
    }
}
