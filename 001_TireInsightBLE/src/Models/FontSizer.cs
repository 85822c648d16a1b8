namespace TireInsightBLE.Models
{
    public static class FontSizer
    {
        /// <summary>
        /// The largest font size between min and max at which the label's text fits the given
        /// area, found by measuring the label. With wordWrap the text may take several lines;
        /// with restoreFontSize the label keeps the font size it had.
        /// </summary>
        public static double CalculateMaxFontSize(Xamarin.Forms.Label label, double minFontSize, double maxFontSize,
            double containerWidth, double containerHeight, bool wordWrap, bool restoreFontSize = true)
        {
            double original = label.FontSize;
            double low = minFontSize;
            double high = maxFontSize;
            while (high - low > 0.5)
            {
                double middle = (low + high) / 2;
                label.FontSize = middle;
                var size = label.Measure(wordWrap ? containerWidth : double.PositiveInfinity, double.PositiveInfinity).Request;
                if (size.Width <= containerWidth && size.Height <= containerHeight)
                {
                    low = middle;
                }
                else
                {
                    high = middle;
                }
            }
            if (restoreFontSize)
            {
                label.FontSize = original;
            }
            return System.Math.Floor(low);
        }
    }
}
