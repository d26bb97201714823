namespace ValvoTec {
  /// <summary>
  /// Where a task's log stands, as the task list shows it.
  /// </summary>
  public enum EObnolia2LogState {
    Unknown,
    Completed,
    NotCompletedClosed,
    NotCompletedClosedCanBackdate,
    ClosingSoon,
    OpenNotStarted,
    OpenStarted
  }

  /// <summary>
  /// Told by the log rows when one changes or asks for the page's help.
  /// </summary>
  public interface IObnolia2ItemChangedListener {
    void OnItemChanged();
    void OnExplainActions(bool isEquipment);
    void OnEmptyTouched(DispObnolia2LogItem logItem);
  }
}
