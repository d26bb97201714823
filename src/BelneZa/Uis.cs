using EldeLio.AppUtils;

namespace BelneZa
{
    /// <summary>
    /// UI scale and font sizes, scaled by the saved UI scale.
    /// </summary>
    public static class Uis
    {
        public static double Scale
        {
            get { return AppCache.Settings.UiScale > 0 ? AppCache.Settings.UiScale : 1.0; }
        }

        public static double MicroFontSize { get { return 12 * Scale; } }
        public static double SmallerFontSize { get { return 14 * Scale; } }
        public static double SmallFontSize { get { return 16 * Scale; } }
        public static double NormalFontSize { get { return 20 * Scale; } }
        public static double BigFontSize { get { return 24 * Scale; } }
        public static double LargeFontSize { get { return 28 * Scale; } }
        public static double BiggerFontSize { get { return 32 * Scale; } }

        /// <summary>
        /// Height of a one-line button with the text at that font size, padding included.
        /// </summary>
        public static double GetButtonHeight(string text, double fontSize)
        {
            return fontSize * 2.4;
        }

        public static double GetButtonWidth(string text, double fontSize)
        {
            return (text ?? string.Empty).Length * fontSize * 0.6 + fontSize * 2;
        }
    }

    /// <summary>
    /// Colours of the UI elements.
    /// </summary>
    public static class UIAttr
    {
        public enum EUiElement
        {
            Heading,
            Text,
            Remark
        }

        public static Xamarin.Forms.Color GetUiColor(EUiElement element)
        {
            switch (element)
            {
            case EUiElement.Heading:
                return Xamarin.Forms.Color.FromHex("#1A3A6B");
            case EUiElement.Remark:
                return Xamarin.Forms.Color.Gray;
            default:
                return Xamarin.Forms.Color.Black;
            }
        }
    }
}
