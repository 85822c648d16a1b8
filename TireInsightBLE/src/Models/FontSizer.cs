namespace TireInsightBLE.Models
{
    public static class FontSizer
    {
        /// <summary>
        /// The largest whole font size between min and max at which the label's text fits the
        /// given area (min when none fits), found by measuring the label. With wordWrap the text
        /// may take several lines; with restoreFontSize the label keeps the font size it had.
        /// </summary>
        public static double CalculateMaxFontSize(Xamarin.Forms.Label label, int minFontSize, int maxFontSize,
            double containerWidth, double containerHeight, bool wordWrap, bool restoreFontSize = true)
        {
            double original = label.FontSize;
            int low = minFontSize;
            int high = maxFontSize;
            while (low < high)
            {
                int middle = (low + high + 1) / 2;
                label.FontSize = middle;
                var size = label.Measure(wordWrap ? containerWidth : double.PositiveInfinity, double.PositiveInfinity).Request;
                if (size.Width <= containerWidth && size.Height <= containerHeight)
                {
                    low = middle;
                }
                else
                {
                    high = middle - 1;
                }
            }
            if (restoreFontSize)
            {
                label.FontSize = original;
            }
            return low;
        }
    }
}
