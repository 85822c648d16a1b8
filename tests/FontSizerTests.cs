/*
 * Checks that FontSizer.CalculateMaxFontSize returns the largest font size in the given range at
 * which the label's text fits the given box, with and without the last flag, and leaves the
 * label's own font size as it was.
 */
using TireInsightBLE.Models;
using Xamarin.Forms;
using Xunit;

namespace TireInsightBLE.Tests
{
    public class FontSizerTests
    {
        [Fact]
        public void TheFontSizeIsTheLargestAtWhichTheTextFits()
        {
            // The phone's platform measures text at 0.55 of the font size a character and 1.2 a line.
            Forms.Init(Android.App.Application.Context, null);
            var label = new Label { Text = "0000000 0000000", FontSize = 14, IsPlatformEnabled = true };

            Assert.Equal(12, FontSizer.CalculateMaxFontSize(label, 10, 50, 100, 100, false));
            Assert.Equal(27, FontSizer.CalculateMaxFontSize(label, 10, 50, 100, 100, true));
            Assert.Equal(10, FontSizer.CalculateMaxFontSize(label, 10, 50, 20, 5, true));
            // The search must not leave a trial size on the label, so the label keeps its own 14.
            Assert.Equal(14, label.FontSize);
        }
    }
}
