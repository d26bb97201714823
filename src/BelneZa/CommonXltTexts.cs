/*
 * Holds five commonly used translated words as static properties. The static constructor fills
 * them through Xlt.M, each with an English fallback. The temperature helper passes the cached
 * Empty and Missed words on as its placeholder texts.
 */
using EldeLio.Utils;

namespace BelneZa
{
	/// <summary>
	/// Frequently used XLT texts.
	/// </summary>
	public static class CommonXltTexts
	{
		public static string Empty { get; private set; }
		public static string Missed { get; private set; }
		public static string Yes { get; private set; }
		public static string No { get; private set; }
		public static string Na { get; private set; }

		static CommonXltTexts ()
		{
			Initialize ();
		}

		/// <summary>
		/// Calling this again re-reads every text, so the cached words follow a translation change;
		/// GetTemperatureLabel uses whatever Empty and Missed hold at call time.
		/// </summary>
		public static void Initialize()
		{
			Empty = Xlt.M ("QUICKTEMP_EMPTY", "Empty");
			Missed = Xlt.M ("WORD_MISSED", "Missed");
			Yes = Xlt.M("WORD_YES", "Yes");
			No = Xlt.M("WORD_NO", "No");
			Na = Xlt.M("WORD_NA", "N/A");
		}

		/// <summary>
		/// Construct a temperature label.
		/// </summary>
		/// <param name="temp">value</param>
		/// <param name="isCelsius">scale</param>
		/// <returns>label</returns>
		public static string GetTemperatureLabel(float? temp, bool isCelsius)
		{
			return (TemperatureUtils.GetTemperatureLabel(temp, isCelsius, false, Empty, Missed));
		}
	}
}
