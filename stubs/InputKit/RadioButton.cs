// Stand-in for Plugin.InputKit (not served by any registry): radio buttons built from Forms views,
// one checked at a time within their group.
using System;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public class RadioButtonGroupView : StackLayout
    {
        internal void Select(RadioButton selected)
        {
            foreach (View child in Children)
            {
                if (child is RadioButton radio && radio != selected)
                {
                    radio.IsChecked = false;
                }
            }
        }
    }

    public class RadioButton : ContentView
    {
        private readonly Label label = new Label();
        private bool isChecked;

        public RadioButton()
        {
            Content = label;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                IsChecked = true;
                Checked?.Invoke(this, EventArgs.Empty);
            };
            GestureRecognizers.Add(tap);
        }

        /// <summary>Raised when a tap checks the button.</summary>
        public event EventHandler Checked;

        public string Text
        {
            get => label.Text;
            set => label.Text = value;
        }

        public Color TextColor
        {
            get => label.TextColor;
            set => label.TextColor = value;
        }

        public double TextFontSize
        {
            get => label.FontSize;
            set => label.FontSize = value;
        }

        /// <summary>
        /// Color and CircleColor are only stored in this stub and nothing draws them, unlike
        /// InputKit, which uses them to color the button.
        /// </summary>
        public Color Color { get; set; }

        public Color CircleColor { get; set; }

        public bool IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                OnPropertyChanged();
                if (value)
                {
                    (Parent as RadioButtonGroupView)?.Select(this);
                }
            }
        }
    }
}
