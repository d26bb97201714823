/*
 * Holds the shared colors and image file names used by the log and task rows, as static fields and
 * lookup methods. The row and task display classes read these directly for list striping,
 * temperature background colors, empty and automated icons, and task state icons.
 */
namespace ValvoTec {
  using EldeLio.AppUtils;
  using EldeLio.Utils;
  using System.Runtime.CompilerServices;
  using Xamarin.Forms;

  public static class Obnolia2Resources {
    // Header:
    public static Xamarin.Forms.Color HeaderTasksBackColor = Xamarin.Forms.Color.FromHex("4B70B9");
    public static Xamarin.Forms.Color HeaderLogBackColor = Xamarin.Forms.Color.FromHex("51525C");
    public static Xamarin.Forms.Color HeaderTextColor = Xamarin.Forms.Color.White;

    public static Xamarin.Forms.Color ListTextColor     = Xamarin.Forms.Color.FromHex("686868");
    public static Xamarin.Forms.Color ListWarnColor     = Xamarin.Forms.Color.FromHex("d76778");

    /// <summary>
    /// DispObnolia2LogItem picks among these background colors by the sign of the reading's
    /// thermal-state code.
    /// </summary>
    public static Xamarin.Forms.Color TempOkBackColor      = Xamarin.Forms.Color.White;
    public static Xamarin.Forms.Color TempTooLowBackColor  = Xamarin.Forms.Color.FromHex("ACB2F5"); // light blue
    public static Xamarin.Forms.Color TempTooHighBackColor = Xamarin.Forms.Color.FromHex("E3A4AC"); // light red

    public static Xamarin.Forms.Color TempOkTextColor      = Xamarin.Forms.Color.FromHex("408340");
    public static Xamarin.Forms.Color TempTooLowTextColor  = Xamarin.Forms.Color.FromHex("0092e4");
    public static Xamarin.Forms.Color TempTooHighTextColor = Xamarin.Forms.Color.FromHex("ff6666");

    /// <summary>
    /// DispObnolia2LogItem uses the alternate color for even row indexes and the primary color for
    /// odd ones.
    /// </summary>
    public static Xamarin.Forms.Color ListPrimaryColor   = Xamarin.Forms.Color.White;
    public static Xamarin.Forms.Color ListAlternateColor = Xamarin.Forms.Color.FromHex("F4F4F4");
    public static Xamarin.Forms.Color ListBorderColor    = Xamarin.Forms.Color.FromHex("CCCCCC");

    /// <summary>
    /// Maps a thermal state to its text color; states other than the three listed go to the default
    /// branch.
    /// </summary>
    public static Color GetThermalStateColor(TemperatureUtils.EThermalState state) {
      switch(state) {
      case TemperatureUtils.EThermalState.OK: return Obnolia2Resources.TempOkTextColor;
      case TemperatureUtils.EThermalState.TooHot: return Obnolia2Resources.TempTooHighTextColor;
      case TemperatureUtils.EThermalState.TooCold: return Obnolia2Resources.TempTooLowTextColor;
      default: return Obnolia2Resources.TempOkBackColor;
      }
    }

    /// <summary>
    /// DispObnolia2Task.Recalc chooses among these states; Unknown and unlisted states share the
    /// same icon.
    /// </summary>
    public static string GetStateImageSource(EObnolia2LogState state) {
      switch(state) {
      case EObnolia2LogState.Completed:                     return "t2_check_64.png";
      case EObnolia2LogState.NotCompletedClosed:            return "t2_fail_64.png";
      case EObnolia2LogState.NotCompletedClosedCanBackdate: return "t2_retry_64.png";
      case EObnolia2LogState.ClosingSoon:                   return "t2_problem_64.png";
      case EObnolia2LogState.OpenNotStarted:                return "t2_available_64.png";
      case EObnolia2LogState.OpenStarted:                   return "t2_inprogress_64.png";
      case EObnolia2LogState.Unknown:                       return "t2_unknown_64.png";
      default:                                           return "t2_unknown_64.png";
      }
    }

    public static string GetActionImageSource() {
      return "t2_view_64.png";
    }

    /// <summary>
    /// Picks one of two icons for the empty flag.
    /// </summary>
    public static string GetEmptyImageSource(bool empty) {
      if(!empty) {
        return "t2_empty_not_64.png";
      }
      return "t2_empty_yes_64.png";
    }

    /// <summary>
    /// Returns null when the entry is not automated, so the row binds no image.
    /// </summary>
    public static string GetAutomatedImageSource(bool automated) {
      if(!automated) {
        return null;
      }
      return "t2_bluetooth_64.png";
    }
  }
}
