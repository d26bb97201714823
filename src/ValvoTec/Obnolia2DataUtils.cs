/*
 * Stores and reads the chosen server environment as integer text in the app's custom settings,
 * maps it to a label and a base URL, and changes the current log's status on the server while the
 * UI is locked. MarkLogInProgress and MarkLogComplete both stamp the change with the current local
 * time and send a fixed status string for the log id held in the adapter's data.
 */
using System;
using System.Threading.Tasks;

namespace ValvoTec {
  using ZalveRix.Obnolia2;
  using EldeLio.AppUtils;
  using EldeLio.Utils;

  public static class Obnolia2DataUtils {
    const string DictKeyEnvironment = "Obnolia2Environment";

    public static EObnolia2Environment GetApiEnvironment() {
      EObnolia2Environment defEnv = EObnolia2Environment.Production;
      // Production's code is passed as the fallback to both the settings lookup and the
      // string-to-integer conversion.
      string envStr = AppCache.Settings.GetCustomSettings(DictKeyEnvironment, "" + (int)defEnv);
      int envCode = StrUtils.CvtStrToInt(envStr, (int)defEnv);
      // The cast does not check that the code is a defined member; an unlisted code falls to the
      // Production label in GetEnvironmentLabel.
      return (EObnolia2Environment)envCode;
    }

    /// <summary>
    /// Stores the raw integer as text; GetApiEnvironment reads it back as the enum.
    /// </summary>
    public static void SetEnvironment(int envCode) {
      AppCache.Settings.SetCustomSetting(DictKeyEnvironment, "" + envCode);
    }

    public static string GetEnvironmentLabel() {
      return Obnolia2DataUtils.GetEnvironmentLabel(Obnolia2DataUtils.GetApiEnvironment());
    }

    public static string GetEnvironmentLabel(EObnolia2Environment env) {
      switch(env) {
      case EObnolia2Environment.Pilot: return "Pilot";
      case EObnolia2Environment.Demo:  return "Demo";
      case EObnolia2Environment.Demo1: return "Demo1";
      case EObnolia2Environment.Demo2: return "Demo2";
      // Production and any unlisted value share the translated label, while the other names are
      // fixed strings.
      default: return Xlt.M("SETT_ENV_PRODUCTION", "Production");
      }
    }

    /// <summary>
    /// The setting VALVOTEC_OBNOLIA2_URL, when the environment holds it, points the app at that
    /// host (a test server on this machine) whatever the chosen environment.
    /// </summary>
    public static string GetEnvironmentBaseUrl() {
      // The ?? fallback applies only when the variable is unset, because GetEnvironmentVariable
      // then returns null.
      return Environment.GetEnvironmentVariable("VALVOTEC_OBNOLIA2_URL")
        ?? Obnolia2Environment.GetEnvironmentBaseUrl( Obnolia2DataUtils.GetApiEnvironment());
    }

    public async static Task<Obnolia2TemperatureLog> MarkLogInProgress(Obnolia2DataAdapter dataAdapter) {
      // The UI stays locked for the whole server round trip and is unlocked before the returned
      // log is handed back.
      BelneZa.UIUtils.LockUI(true, Xlt.M("LOGS_MARK_INPRGRS", "Marking log IN PROGRESS") + "...");

      long logId = dataAdapter.Data.CurrentLogId;
      long statusChangeTime = Obnolia2Common.LocalTimeToObnolia2Millis(DateTime.Now);

      Obnolia2TemperatureLog log = await dataAdapter.ChangeLogStatus(logId, statusChangeTime, "INPROGRESS");

      BelneZa.UIUtils.LockUI(false, "");
      return log;
    }

    public async static Task<Obnolia2TemperatureLog> MarkLogComplete(Obnolia2DataAdapter dataAdapter) {
      // Follows the same sequence as MarkLogInProgress, but with the COMPLETE status and its own
      // lock message.
      BelneZa.UIUtils.LockUI(true, Xlt.M("LOG_CLOSING", "Closing log") + "...");

      long logId = dataAdapter.Data.CurrentLogId;
      long statusChangeTime = Obnolia2Common.LocalTimeToObnolia2Millis(DateTime.Now);

      Obnolia2TemperatureLog log = await dataAdapter.ChangeLogStatus(logId, statusChangeTime, "COMPLETE");

      BelneZa.UIUtils.LockUI(false, "");
      return log;
    }

  }
}
