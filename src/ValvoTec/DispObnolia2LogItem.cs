/*
 * Wraps one temperature log entry and its menu item as a bindable list row, computing display
 * strings, colors and image names from the entry each time they are read. ToggleEmpty, SetEmpty
 * and SetTemperature change the entry first, then raise PropertyChanged for the reading-dependent
 * properties so bound views re-read them, and finally notify the shared change listener. Equipment
 * rows, detected from the entry's runtime type, show an alternate name, zone info and an automated
 * icon in place of the tray number and empty icon. Nothing here calls StaticPropertiesChanged, so
 * the owner must call it when the name, tray or row position changes.
 */
using ZalveRix.Obnolia2;
using System.ComponentModel;
using Xamarin.Forms;

namespace ValvoTec {
  public class DispObnolia2LogItem : System.ComponentModel.INotifyPropertyChanged {
    /// <summary>
    /// Optional receiver of item events; every call uses ?., so a null listener just skips
    /// notification.
    /// </summary>
    readonly IObnolia2ItemChangedListener m_changeListener;

    public bool     IsEquipment { get; set; }

    public IObnolia2LogEntry LogEntry { get; set; }
    public IObnolia2LookItem LookMenuItem { get; set; }

    public DispObnolia2LogItem(int rowIndex, IObnolia2LogEntry entry, IObnolia2LookItem look, IObnolia2ItemChangedListener listener) {
      // Fixed at construction from the entry's runtime type; assigning a different LogEntry later
      // does not update it.
      this.IsEquipment = entry is Obnolia2EqpTemperatureLogEntry ? true : false;
      this.RowIndex = rowIndex;
      this.LogEntry = entry;
      this.LookMenuItem = look;

      this.m_changeListener = listener;
    }

    // CACHED STUFF: change when log changes
    public int    RowIndex { get; private set; }
    
    // CACHED STUFF: up to date based on OnListChange for static values, OnPropsChange for activities that change temperature
    public Color  RowColor {
      get {
        // Even indexes get the alternate shade and odd ones the primary color, so rows 0, 2 and 4
        // are shaded and rows 1 and 3 are not.
        if(this.RowIndex % 2 == 0) {
          return Obnolia2Resources.ListAlternateColor;
        }
        return Obnolia2Resources.ListPrimaryColor;
      }
    }
    public string DispName {
      get { return this.LookMenuItem.GetName(); }
    }
    public string DispTray {
      get {
        // A tray of zero or below shows nothing; tray 3 shows "(#3)".
        if(this.LogEntry.GetTray() <= 0) { return ""; }
        return string.Format("(#{0})", this.LogEntry.GetTray());
      }
    }
    public string DispNameExtended {
      get {
        if(this.IsEquipment) {
          // If the cast fails the null-conditional gives null, which concatenation treats as
          // empty, leaving only the name and a trailing space.
          return DispName + " " + (this.LogEntry as Obnolia2EqpTemperatureLogEntry)?.GetAlternateName(); 
        }
        return DispName + " " + DispTray;
      }
    }
    // CACHED STUFF: based on PropsChanged for equipment items which can change
    public string DispItemInfo {
      get {
        if(this.IsEquipment) {
          // Zone name and zone note:
          string zoneName = (this.LogEntry as Obnolia2EqpTemperatureLogEntry)?.locationEquipment?.zone?.name;
          // Either part may come back null through the null-conditional chain; concatenation then
          // leaves the separator next to the other part.
          string zoneNote = (this.LogEntry as Obnolia2EqpTemperatureLogEntry)?.GetAutomatedTempReadingId();
          return zoneName + "  " + zoneNote;
        }
        // Non-equipment rows have no info text, and DispItemInfoVisibility hides the label for
        // them.
        return null;
      }
    }
    public bool DispItemInfoVisibility {
      get {
        return this.IsEquipment;
      }
    }

    // PROPS STUFF: up to date based on OnPropsChange, calcs can be replaced if they're extensive
    public string  EmptyImageSource {
      get {
        if(this.IsEquipment) {
          // For equipment that is not automated this returns a null source, so no image appears.
          return Obnolia2Resources.GetAutomatedImageSource(this.LogEntry.IsAutomated());
        }
        return Obnolia2Resources.GetEmptyImageSource(this.LogEntry.IsEmpty());
      }
    }
    public string ActionText {
      get {
        // Only the first reading is used, and the HasReading guard must come before indexing it;
        // empty entries hide the action even when a reading exists.
        if(!this.LogEntry.HasReading() || this.LogEntry.IsEmpty()) { return string.Empty; }
        return this.LogEntry.readings[0].GetActionAbbreviation();
      }
    }
    public bool ActionVisibility {
      get {
        if(!this.LogEntry.HasReading() || this.LogEntry.IsEmpty()) { return false; }
        return !string.IsNullOrWhiteSpace(this.ActionText);
      }
    }
    public string TemperatureText {
      get {
        if(!this.LogEntry.HasReading()) { return string.Empty; }
        // An empty entry that has a reading shows "--" instead of its value.
        if(this.LogEntry.IsEmpty())     { return "--"; }

        float temp = this.LogEntry.readings[0].GetTemperature();
        bool  isC  = this.LogEntry.readings[0].IsCelsius();
        // Shows one decimal place followed by the unit label, so 3.456 becomes "3.5" plus the
        // label for its units.
        return string.Format("{0:F1}{1}", temp, EldeLio.Utils.TemperatureUtils.GetUnitsLabel(isC));
      }
    }
    public Color TemperatureBackgroundColor {
      get {
        // The order of checks decides the color: automated entries are grey whatever their
        // reading, then an entry with no reading is white, then an empty one is grey.
        if(this.LogEntry.IsAutomated()) { return Color.LightGray; }
        if(!this.LogEntry.HasReading()) { return Color.White; }
        if(this.LogEntry.IsEmpty())     { return Color.LightGray; }

        Obnolia2TemperatureReading reading = this.LogEntry.readings[0];
        // Only the sign of the code matters: positive means too high, negative means too low, and
        // zero means within range.
        int thermalState = reading.GetThermalStateCode();
        if(thermalState > 0) { return Obnolia2Resources.TempTooHighBackColor; }
        if(thermalState < 0) { return Obnolia2Resources.TempTooLowBackColor; }
        return Obnolia2Resources.TempOkBackColor;
      }
    }

    public bool IsEditable() {
      // Automated entries are read-only; ToggleEmpty applies the same rule itself.
      return !this.LogEntry.IsAutomated();
    }

    public float? GetMinHoldingTemperature(bool isCelsius) {
      return this.LookMenuItem.GetMinHoldingTemperature(isCelsius);
    }

    public float? GetMaxHoldingTemperature(bool isCelsius) {
      return this.LookMenuItem.GetMaxHoldingTemperature(isCelsius);
    }

    /// <summary>
    /// The entry changes first so the PropertyChanged handlers read the new values, and the
    /// listener is told last, after the row has refreshed.
    /// </summary>
    public void ToggleEmpty() {
      if(this.LogEntry.IsAutomated()) { return; }
      this.LogEntry.ToggleEmpty();
      this.TemperaturePropertiesChanged();
      this.m_changeListener?.OnItemChanged();
    }

    public void SetEmpty() {
      this.LogEntry.SetEmpty();
      this.TemperaturePropertiesChanged();
      this.m_changeListener?.OnItemChanged();
    }

    /// <summary>
    /// The values go straight to the entry; the thermal-state code set here drives the sign test in
    /// TemperatureBackgroundColor.
    /// </summary>
    public void SetTemperature(float temperature, bool isCelsius, int statusActionCode, int thermalStateCode) {
      this.LogEntry.SetTemperature(temperature, isCelsius, statusActionCode, thermalStateCode);
      this.TemperaturePropertiesChanged();
      this.m_changeListener?.OnItemChanged();
    }

    /// <summary>
    /// Forwards to the listener with a flag saying whether this is an equipment row.
    /// </summary>
    public void ExplainActions() {
      this.m_changeListener?.OnExplainActions(this.IsEquipment);
    }

    /// <summary>
    /// The row reported is the argument, not this instance, so the listener receives whatever item
    /// the caller passes in.
    /// </summary>
    public void EmptyTouched(DispObnolia2LogItem logItem) {
      this.m_changeListener?.OnEmptyTouched(logItem);
    }

    // INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Covers the name, tray and row-color properties only; DispItemInfo is not raised here.
    /// </summary>
    public void StaticPropertiesChanged() {
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DispName"));
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DispTray"));
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DispNameExtended"));
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("RowColor"));
    }
    /// <summary>
    /// Called after each edit so the five reading-dependent properties re-read the entry.
    /// </summary>
    public void TemperaturePropertiesChanged() {
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("EmptyImageSource"));
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ActionText"));
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ActionVisibility"));
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TemperatureText"));
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TemperatureBackgroundColor"));
    }

  }
}
