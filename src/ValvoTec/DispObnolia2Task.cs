/*
 * Holds the display state for one task row: its name, state icon and an optional warning, all
 * plain settable properties that raise no change notification. The constructor sets placeholder
 * values, and Recalc must be called with the current local time to fill them in from the task's
 * completion flag and due time.
 */
using ZalveRix.Obnolia2;
using System;

namespace ValvoTec {
  public class DispObnolia2Task {
    public bool IsWarningVisible       { get; set; }
    public string WarningText          { get; set; }
    public string NameText             { get; set; }
    public string StateImageSource     { get; set; }
    public string ActionImageSource    { get; set; }

    public Obnolia2Task Task { get; }

    public DispObnolia2Task(Obnolia2Task task) {
      this.Task              = task;
      this.IsWarningVisible  = true;
      this.ActionImageSource = Obnolia2Resources.GetActionImageSource();
      this.StateImageSource  = Obnolia2Resources.GetStateImageSource(EObnolia2LogState.Unknown);
      this.WarningText       = string.Empty;
      this.NameText          = "{task type}";
    }

    /// <summary>
    /// The completed path and the path for more than 30 minutes left hide the warning but leave the
    /// previous WarningText in place.
    /// </summary>
    public void Recalc(DateTime localNow) {
      this.NameText = Obnolia2Common.GetTaskName(this.Task.task);
      if(this.Task.IsCompleted()) {
        this.IsWarningVisible = false;
        this.StateImageSource = Obnolia2Resources.GetStateImageSource(EObnolia2LogState.Completed);
        return;
      }

      // Both times are in the task's millisecond scale. Integer division truncates, so 0.5 seconds
      // left becomes 0, which counts as past due.
      long nowMillis   = Obnolia2Common.LocalTimeToObnolia2Millis(localNow);
      long secUntilDue = ((this.Task.dueDateTime - nowMillis) / 1000);
      if( secUntilDue > 0 ) {
        long minUntilDue = secUntilDue / 60;
        // Within 30 minutes the row warns: 299 seconds gives 4 minutes and the under-five message,
        // while 1800 seconds gives "Only 30 minutes left".
        if( minUntilDue <= 30) {
          if(minUntilDue < 5) {
            this.WarningText = EldeLio.Utils.Xlt.M("LOGS_HURRY_5MIN", "Less than 5 minutes left");
          }
          else {
            this.WarningText = string.Format(EldeLio.Utils.Xlt.M("LOGS_HURRY_XMIN", "Only {0} minutes left"), minUntilDue);
          }
          this.IsWarningVisible = true;
          this.StateImageSource = Obnolia2Resources.GetStateImageSource(EObnolia2LogState.ClosingSoon);
          return;
        }
        // With more than 30 minutes left there is no warning, and the icon shows whether work has
        // started.
        this.IsWarningVisible = false;
        if(this.Task.IsStarted()) {
          this.StateImageSource = Obnolia2Resources.GetStateImageSource(EObnolia2LogState.OpenStarted);
          return;
        }
        this.StateImageSource = Obnolia2Resources.GetStateImageSource(EObnolia2LogState.OpenNotStarted);
        return;
      }
      // Reached when zero or fewer seconds remain and the task is not completed.
      this.WarningText      = EldeLio.Utils.Xlt.M("LOGS_EXPIRED", "Log expired");
      this.IsWarningVisible = true;
      this.StateImageSource = Obnolia2Resources.GetStateImageSource(EObnolia2LogState.NotCompletedClosedCanBackdate); // secret state, not shown:
    }
  }
}
