/*
 * Shows one temperature log as a list of rows, one per food item or piece of equipment, and lets
 * the user record a reading for each, mark rows empty, then save or complete the log. The
 * constructor builds the layout, fills m_allItems from the adapter's current entries and wires the
 * buttons. Tapping a row sends food items to the probe page and equipment to a typed input. Both
 * paths go through TemperatureMeasured, which stores an in-range reading directly and sends an
 * out-of-range one to the off-standard action page. Item changes set m_isDirty; UploadEntries
 * clears it only when the server returns a result, and completing the log requires that flag to be
 * clear.
 */
using EldeLio.AppUtils;
using ZalveRix.Obnolia2;
using EldeLio.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BelneZa;
using EldeLio.TempProbe;
using Xamarin.Forms;

namespace ValvoTec
{
  /// <summary>
  /// Each row item gets this page as its listener, so the page can update progress and the Save
  /// button when a row changes.
  /// </summary>
  public class LogPage : ContentPage, IObnolia2ItemChangedListener
  {
    private readonly Obnolia2DataAdapter m_dataAdapter;
    /// <summary>
    /// Holds every row in display order and is the list view's ItemsSource; progress counts and the
    /// bulk-empty action all walk this collection.
    /// </summary>
    private ObservableCollection<DispObnolia2LogItem> m_allItems;
    private readonly bool m_demoMode; // disconnected mode ONLY TO DEBUG UI... NEVER USE IN PRODUCTION
    /// <summary>
    /// Fixed at construction from the current log's category and chooses between equipment and food
    /// behaviour everywhere on the page.
    /// </summary>
    private readonly bool m_isEquipment;
    /// <summary>
    /// Starts from the caller's value and becomes false only when Edit locked log succeeds; while
    /// true, row taps and empty toggles only show a toast.
    /// </summary>
    private bool m_isLocked;
    /// <summary>
    /// Set by OnItemChanged and cleared only by a successful upload; it enables Save, and
    /// CompleteLogAndExit marks the log complete only when it is false.
    /// </summary>
    private bool m_isDirty;
    private ListView m_listView;
    private Label m_statusLabel;
    private Button m_saveButton;
    private Button m_completeButton;
    /// <summary>
    /// Starts with an empty delegate, so raising it never finds it null; GoBack raises it after the
    /// page is popped.
    /// </summary>
    public event EventHandler<EventArgs> Completed = delegate { };
    private readonly TapGestureRecognizer m_emptyMenuTapRecognizer = new TapGestureRecognizer();
    /// <summary>
    /// These widths are shared by the caption grid in BuildUI and the row grid in CustomCell, so
    /// header columns line up with row columns; changing one changes both.
    /// </summary>
    private const int FieldWidthTemp = 90;
    private const int FieldWidthEmpty = 50;
    private const int FieldWidthAction = 60;

    /// <summary>
    /// The order matters: m_isEquipment must be set before BuildUI, which picks captions from it,
    /// and BuildUI must create the list view and buttons before they are wired below.
    /// </summary>
    public LogPage(Obnolia2DataAdapter dataAdapter, string title, bool locked, bool demoMode)
    {
      m_dataAdapter = dataAdapter;
      // A missing current log gives null here and so counts as a food log.
      m_isEquipment = (m_dataAdapter.Data.CurrentLog?.IsCategoryEquipment()) ?? false;
      m_isLocked = locked;
      m_demoMode = demoMode;
      BuildUI();
      NavigationPage.SetHasBackButton(this, false);
      Title = title;
      // Items are built after the UI so the collection exists when it is assigned as the list
      // source on the next line.
      BuildItems();
      
      m_listView.ItemsSource = m_allItems;
      m_listView.ItemTapped += ItemSelected;
      // Starts clean and with Complete disabled; UpdateUi then posts the real button states to the
      // main thread.
      m_isDirty = false;
      m_completeButton.IsEnabled = false;

      m_saveButton.Clicked += (sender, args) =>
      {
        SaveItems();
      };

      m_completeButton.Clicked += (sender, args) =>
      {
        CompleteLogAndExit();
      };

      m_emptyMenuTapRecognizer.Tapped += (sender, args) =>
      {
        ShowEmptyMenu();
      };

      UpdateUi();
      UIUtils.Buttonize(m_saveButton, 2, 2);
      UIUtils.Buttonize(m_completeButton, 2, 2);
    }


    /// <summary>
    /// Builds one display item per entry and numbers them from 0 in the order they are added.
    /// </summary>
    private void BuildItems()
    {
      m_allItems = new ObservableCollection<DispObnolia2LogItem>();
      int baseIndex = 0;

      if (m_isEquipment)
      {
        // Equipment entries are sorted in place on the adapter's list, so the upload later sends
        // them in this same order.
        Obnolia2Common.SortEquipmentList(m_dataAdapter.Data.CurrentEqpTempLogEntries);

        foreach(Obnolia2EqpTemperatureLogEntry logEntry in m_dataAdapter.Data.CurrentEqpTempLogEntries)
        {
          Obnolia2LookEquipmentListed lookEquipment = Obnolia2Common.FindMatchingLookEquipmentListed(m_dataAdapter.Data.LookEquipments, logEntry.locationEquipment.equipment);

          // An equipment entry with no matching look equipment gets no row; the index only
          // advances for added rows, so indices stay contiguous (three entries with the middle one
          // unmatched give indices 0 and 1).
          if (lookEquipment != null)
          {
            m_allItems.Add(new DispObnolia2LogItem(baseIndex++, logEntry, lookEquipment, this));
          }
        }
      }
      else
      {
        // For food logs every combined entry becomes a row, pairing each log entry with its menu
        // item.
        List<Obnolia2CombinedLogEntry> combo = Obnolia2Common.GetCombinedTempLogEntries(m_dataAdapter.Data.CurrentTempLogEntries, m_dataAdapter.Data.LookMenuItems);

        foreach (Obnolia2CombinedLogEntry item in combo)
        {
          m_allItems.Add(new DispObnolia2LogItem(baseIndex++, item.LogEntry, item.LookMenuItem, this));
        }
      }
    }


    /// <summary>
    /// Offers to mark unread food rows empty, either every one or only those whose tray is above 1;
    /// locked or equipment logs do nothing.
    /// </summary>
    private async void ShowEmptyMenu()
    {
      if (!m_isLocked && !m_isEquipment)
      {
        string optAll = Xlt.M("LOG_EMPTY_ALL", "All not measured");
        string optAllIn2 = Xlt.M("LOG_EMPTY_ONLY2", "All #2 not measured");
        String action = await DisplayActionSheet(Xlt.M("LOG_Q_MAKE_EMPTY", "Make entries empty?"), Xlt.M("WORD_CANCEL", "Cancel"), null,
          optAll, optAllIn2);

        // A dismissed sheet gives null; any other text that matches neither option, such as the
        // cancel label, falls through and changes nothing.
        if (action == null)
        {
          return;
        }

        if (action.Equals(optAll, StringComparison.OrdinalIgnoreCase))
        {
          MarkNotMeasuredEmpty(true);
        }
        else if (action.Equals(optAllIn2, StringComparison.OrdinalIgnoreCase))
        {
          MarkNotMeasuredEmpty(false);
        }
      }
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      UpdateUi();
    }


    /// <summary>
    /// Choices are matched by their translated text, so the labels built here must be the same
    /// strings compared below.
    /// </summary>
    private async void ShowMenu()
    {
      string editOption = Xlt.M("LOG_MENU_EDIT_LOCKED", "Edit locked log");
      string exitOption = Xlt.M("LOG_MENU_EXIT", "Exit log");

      List<string> choices = new List<String>();

      // Edit locked log is offered only while the log is locked; Exit log is always present.
      if (m_isLocked)
      {
        choices.Add(editOption);
      }
      choices.Add(exitOption);

      String action = await DisplayActionSheet(Xlt.M("WORD_MENU", "Menu"), Xlt.M("WORD_CANCEL", "Cancel"), null,
        choices.ToArray());

      if (action != null)
      {
        if (action.Equals(exitOption, StringComparison.InvariantCultureIgnoreCase))
        {
          ExitLogOptionSelected();
        }
        else if (action.Equals(editOption, StringComparison.InvariantCultureIgnoreCase))
        {
          EditLogOptionSelected();
        }
      }
    }


    /// <summary>
    /// Called when a row's data changes; marks the page dirty so Save becomes enabled.
    /// </summary>
    public void OnItemChanged()
    {
      m_isDirty = true;
      UpdateUi();
    }


    /// <summary>
    /// Only food logs can toggle empty here; on an equipment log the touch is ignored, and a locked
    /// log shows a toast instead.
    /// </summary>
    public void OnEmptyTouched(DispObnolia2LogItem logItem)
    {
      if (!m_isEquipment)
      {
        if (m_isLocked)
        {
          UIUtils.Toast(Xlt.M("LOG_LOCKED", "Locked log; Use Menu / Edit locked log"), 1000, null);
        }
        else
        {
          logItem.ToggleEmpty();
        }
      }
    }


    /// <summary>
    /// Recomputes progress on the main thread, so it can be called from any callback. With 10 rows
    /// and 7 measured the label reads "Progress: 7 of 10" and Complete is disabled; with 10 of 10
    /// it reads "All items done" and Complete is enabled. An empty list gives 0 of 0, which counts
    /// as done.
    /// </summary>
    private void UpdateUi()
    {
      Device.BeginInvokeOnMainThread(() =>
      {
        int total = m_allItems.Count;
        int measured = CountMeasuredItems();
        m_statusLabel.Text = measured >= total ? Xlt.M("MSG_PRGRS_DONE", "All items done") :
          string.Format(Xlt.M("MSG_PRGRS_GOING", "Progress: {0} of {1}"), measured, total);
        m_completeButton.IsEnabled = (measured >= total);
        m_saveButton.IsEnabled = m_isDirty;
      });
    }


    /// <summary>
    /// Shows a legend of the off-standard action codes; equipment and food logs use different code
    /// sets. The alert is not awaited, so the method returns while it is still shown.
    /// </summary>
    public void OnExplainActions(bool isEquipment)
    {
      StringBuilder sb = new StringBuilder();

      if (isEquipment)
      {
        sb.Append("MP = " + Xlt.M("ACTION_MP", "Move Product")).Append(Environment.NewLine);
        sb.Append("SC = " + Xlt.M("ACTION_SC", "Service Call")).Append(Environment.NewLine);
        sb.Append("DF = " + Xlt.M("ACTION_DF", "Defrost Cycle")).Append(Environment.NewLine);
        sb.Append("XTH = " + Xlt.M("ACTION_XTH", "Missing or broken thermometer")).Append(Environment.NewLine);
      }
      else
      {
        sb.Append("IT = " + Xlt.M("ACTION_IN", "Increase Temperature")).Append(Environment.NewLine);
        sb.Append("DT = " + Xlt.M("ACTION_DT", "Decrease Temperature")).Append(Environment.NewLine);
        sb.Append("IP = " + Xlt.M("ACTION_IP", "Insufficient Product")).Append(Environment.NewLine);
        sb.Append("TA = " + Xlt.M("ACTION_TA", "Throw Away")).Append(Environment.NewLine);
        sb.Append("R = " + Xlt.M("ACTION_R", "Restock")).Append(Environment.NewLine);
      }

      DisplayAlert(Xlt.M("ACTION_HEADING", "OFF-STANDARD REASON CODES"), sb.ToString(), Xlt.M("WORD_OK", "OK"));
    }


    /// <summary>
    /// A row counts as measured when its entry has a reading or is automated; rows marked empty
    /// count only if HasReading reports them.
    /// </summary>
    private int CountMeasuredItems()
    {
      int measured = 0;

      foreach (DispObnolia2LogItem logItem in m_allItems)
      {
        if (logItem.LogEntry.HasReading() || logItem.LogEntry.IsAutomated())
        {
          measured++;
        }
      }

      return measured;
    }


    /// <summary>
    /// Uses the same rule as the progress label, so an empty log is always done.
    /// </summary>
    public bool IsAllDone()
    {
      int measured = CountMeasuredItems();
      return (measured >= m_allItems.Count);
    }


    /// <summary>
    /// Runs on the main thread and clears the selection first so the tapped row does not stay
    /// highlighted.
    /// </summary>
    private void ItemSelected(object sender, ItemTappedEventArgs e)
    {
      Device.BeginInvokeOnMainThread(() =>
      {
        m_listView.SelectedItem = null;

        if (m_isLocked)
        {
          UIUtils.Toast(Xlt.M("LOG_LOCKED", "Locked log; Use Menu / Edit locked log"), 1000, null);
        }
        else if ((e.Item is DispObnolia2LogItem item) && item.IsEditable())
        {
          if (m_isEquipment)
          {
            EnterTemp(item);
          }
          else
          {
            MeasureTempUsingProbe(item);
          }
        }
      });
    }



    /// <summary>
    /// Opens the probe page with the item's holding range in both units, so the probe page can
    /// colour the reading in whichever unit is shown.
    /// </summary>
    private void MeasureTempUsingProbe(DispObnolia2LogItem logItem)
    {
      string productName = logItem.DispNameExtended;

      // setup parameters for probe
      TempProbeParameters param = new TempProbeParameters
      {
        ProbeType = AppCache.Settings.ProbeType,
        MinTemperature = logItem.GetMinHoldingTemperature(true),
        MaxTemperature = logItem.GetMaxHoldingTemperature(true),
        MinTemperatureF = logItem.GetMinHoldingTemperature(false),
        MaxTemperatureF = logItem.GetMaxHoldingTemperature(false),
        ForceIndependentTempUnits = true,
        DemoMode = m_demoMode,
        LastUsedProbe = AppCache.Settings.LastUsedProbe,
        ProductName = productName,
        ProductImageSource = string.Empty,
        ProductImageBytes = null,
        ViewCelsius = AppCache.Settings.UseCelsius,
        ShowBattery = true,
        ColorTempOk = Obnolia2Resources.GetThermalStateColor(TemperatureUtils.EThermalState.OK),
        ColorTempTooHot = Obnolia2Resources.GetThermalStateColor(TemperatureUtils.EThermalState.TooHot),
        ColorTempTooCold = Obnolia2Resources.GetThermalStateColor(TemperatureUtils.EThermalState.TooCold),
        ColorTempUnknown = Obnolia2Resources.GetThermalStateColor(TemperatureUtils.EThermalState.NA),
        AllowManualInput = true
      };

      // prepare dialog
      TempProbeBnPage tempPage = new TempProbeBnPage(param);

      // completed handler
      tempPage.Complete += (s1, e1) =>
      {
        // The probe address, battery and unit choice are stored for every outcome, including
        // cancel.
        AppCache.PersistProbeState(e1.ProbeAddress, e1.BatteryLevel, e1.ViewCelsius);

        switch (e1.Accepted)
        {
          case TempProbeResultEventArgs.EProbeResult.Accepted:
            // Converted to Fahrenheit when the user viewed Fahrenheit, so the value stored matches
            // what was shown; for example 5 °C becomes 41 °F. TemperatureMeasured converts it back
            // to Celsius for the range check.
            float notConvertedTemperature = e1.Temperature;

            if (!e1.ViewCelsius)
            {
              // convert to fahrenheit to match the displayed units
              notConvertedTemperature = TemperatureUtils.ToFahrenheit(e1.Temperature);
            }

            TemperatureMeasured(logItem, notConvertedTemperature, e1.ViewCelsius);
            break;
          // Empty from the probe page marks the row empty without a temperature.
          case TempProbeResultEventArgs.EProbeResult.Empty:
            logItem.SetEmpty();
            break;
          // Any unlisted result is treated like Cancelled and changes nothing.
          default:
          case TempProbeResultEventArgs.EProbeResult.Cancelled:
            break;
        }
      };

      // push page
      Device.BeginInvokeOnMainThread(() =>
      {
        // PushAsync is not awaited; the Complete handler above runs later when the probe page
        // reports a result.
        Navigation.PushAsync(tempPage);
      });
    }


    /// <summary>
    /// Equipment temperatures are typed in the current unit setting, with the expected range shown
    /// as the prompt.
    /// </summary>
    private async void EnterTemp(DispObnolia2LogItem logItem)
    {
      bool isCelsius = AppCache.Settings.UseCelsius;
      string productName = logItem.DispNameExtended;
      string holdingRange = BuildTempRangeLabel(logItem.GetMinHoldingTemperature(isCelsius), logItem.GetMaxHoldingTemperature(isCelsius), isCelsius);


      // show input field
      string answer = await UIUtils.InputText(holdingRange, productName, "", UIUtils.EInputKbdType.Phone);

      // A blank or whitespace answer is taken as cancel and changes nothing.
      if (!string.IsNullOrWhiteSpace(answer))
      {
        // Text that does not parse gives -999, which then goes through the same IsTempValid check
        // as any other value; a rejected value shows an error with the raw text.
        float temperatureValue = StrUtils.CvtStrToFloat(answer, -999.0f);

        // does the value make sense?
        if (TemperatureUtils.IsTempValid(temperatureValue))
        {
          TemperatureMeasured(logItem, temperatureValue, isCelsius);
        }
        else
        {
          UIUtils.ShowError(string.Format(Xlt.M("ERR_TEMP_BAD_NUMBER", "Invalid number: [{0}]"), answer), 2000);
        }
      }
    }


    /// <summary>
    /// Converts Fahrenheit bounds to Celsius before building the label and passes the display unit
    /// separately; a null bound stays null, and the "any temperature" text is passed for the label
    /// helper to use.
    /// </summary>
    private static string BuildTempRangeLabel(float? minTemp, float? maxTemp, bool isCelsius)
    {
      float? minCelsius = minTemp;
      float? maxCelsius = maxTemp;

      if (!isCelsius)
      {
        if (minTemp != null)
        {
          minCelsius = TemperatureUtils.ToCelsius(minTemp.Value);
        }

        if (maxTemp != null)
        {
          maxCelsius = TemperatureUtils.ToCelsius(maxTemp.Value);
        }
      }

      string holdingRange = Xlt.M("PROBE_EXPECTED", "Expected:") + " " +
        TemperatureUtils.GetTemperatureRangeLabel(minCelsius, maxCelsius, isCelsius,
        Xlt.M("PROBE_TEMP_RANGE", "to"),
        Xlt.M("PROBE_TEMP_ANY", "any temperature"));
      return (holdingRange);
    }


    /// <summary>
    /// The range check always works in Celsius, while the item stores the temperature in the unit
    /// it was taken in. An in-range reading is stored at once with the fixed action value 1 and its
    /// thermal code; any other state asks the user for an action.
    /// </summary>
    private void TemperatureMeasured(DispObnolia2LogItem logItem, float temperature, bool isCelsius)
    {
      float temperatureInCelsius = isCelsius ? temperature : TemperatureUtils.ToCelsius(temperature);

      // figure out if the temp in within standard
      TemperatureUtils.EThermalState resultingState = Obnolia2Common.GetHoldingThermalState(temperatureInCelsius, isCelsius, logItem.LookMenuItem);

      if (resultingState == TemperatureUtils.EThermalState.OK)
      {
        int thermalCode = TemperatureUtils.GetThermalStateCode(resultingState);

        // mark log entry
        logItem.SetTemperature(temperature, isCelsius, 1, thermalCode);
      }
      else
      {
        HandleOffStandardMeasurement(logItem, temperature, isCelsius);
      }
    }


    /*
     * Here the temperature is NOT within holding range; 
     * the user must pick an action IN /DT /TA /R /IP
     */
    private async void HandleOffStandardMeasurement(DispObnolia2LogItem logItem, float temperature, bool isCelsius)
    {
      // Works out the actions that apply to this temperature, then opens the action page with a
      // suggested default; the row changes only if the user accepts.
      float temperatureCelsius = isCelsius ? temperature : TemperatureUtils.ToCelsius(temperature);

      IObnolia2LogEntry entry = logItem.LogEntry;
      IObnolia2LookItem look = logItem.LookMenuItem;

      // prepare selection page
      int[] availableOffStandardActions = Obnolia2OperationalRules.GetAvailableOffStandardActions(temperatureCelsius, isCelsius, logItem.LookMenuItem);

      // Non equipment temperatures
      if (!m_isEquipment)
      {
        // use offstandard util to figure out what we must do next
        Obnolia2OffStandardUtils offStandardUtils = new Obnolia2OffStandardUtils(m_dataAdapter.Data.PreviousLogEntries, m_dataAdapter.Data.OffStandardTooCold);
        // Food log entries are Obnolia2TemperatureLogEntry, so this cast relies on m_isEquipment
        // being false here. The previous reading for the same menu item and tray drives the
        // suggested action.
        int previousReadingThermalCode = offStandardUtils.GetPreviousReadingThermalCode(((Obnolia2TemperatureLogEntry)(logItem.LogEntry)).menuItem, logItem.LogEntry.GetTray());
        // Together with the previous thermal code this feeds the default suggestion, so a food
        // item's history can change which action is preselected.
        bool anyTooCold = offStandardUtils.IsAnyTooCold(((Obnolia2TemperatureLogEntry)(logItem.LogEntry)).menuItem, logItem.LogEntry.GetTray());

        // try to figure out what is a good suggestion
        int defaultAction = Obnolia2OperationalRules.GetDefaultOffStandardAction(temperatureCelsius, isCelsius, logItem.LookMenuItem, previousReadingThermalCode, anyTooCold);
        OffStandardPage selListPage = new OffStandardPage(look.GetName(), entry.GetTray(), availableOffStandardActions, defaultAction);

        selListPage.Completed += (object sender, OffStandardPage.SelListResultEventArgs args) =>
        {
          if (args.Accepted)
          {
            // The thermal state is worked out again here so the stored code matches the
            // temperature saved with the chosen action.
            TemperatureUtils.EThermalState resultingState = Obnolia2Common.GetHoldingThermalState(temperatureCelsius, isCelsius, look);
            int thermalCode = TemperatureUtils.GetThermalStateCode(resultingState);
            logItem.SetTemperature(temperature, isCelsius, args.SelectedAction, thermalCode);
          }
        };

        // The page is pushed and this method returns; the temperature is written later, only from
        // the Completed handler.
        await Navigation.PushAsync(selListPage);
      }
      else
      {
        // Equipment temperatures

        // there's no entry default because there's no previous reading in equipment
        int defaultAction = Obnolia2OperationalRules.GetDefaultOffStandardAction(temperatureCelsius, isCelsius, look, 0, false);
        // Equipment uses the same action page and the same save step as food, differing only in
        // the default suggestion.
        OffStandardPage selListPage = new OffStandardPage(look.GetName(), entry.GetTray(), availableOffStandardActions, defaultAction);

        selListPage.Completed += (object sender, OffStandardPage.SelListResultEventArgs args) =>
        {
          if (args.Accepted)
          {
            TemperatureUtils.EThermalState resultingState = Obnolia2Common.GetHoldingThermalState(temperatureCelsius, isCelsius, look);
            int thermalCode = TemperatureUtils.GetThermalStateCode(resultingState);
            logItem.SetTemperature(temperature, isCelsius, args.SelectedAction, thermalCode);
          }
        };

        await Navigation.PushAsync(selListPage);
      }
    }


    /// <summary>
    /// Leaves at once when every row is measured; otherwise asks for confirmation first.
    /// </summary>
    private async void ExitLogOptionSelected()
    {
      if (IsAllDone())
      {
        await GoBack();
      }
      else
      {
        AskExit();
      }
    }


    /// <summary>
    /// Asks the server to put the log back in progress before unlocking it; in demo mode a new log
    /// object stands in for the reply, so unlocking always succeeds there.
    /// </summary>
    private async void EditLogOptionSelected()
    {
      Obnolia2TemperatureLog editedLog = (m_demoMode) ? (new Obnolia2TemperatureLog()) : (await Obnolia2DataUtils.MarkLogInProgress(m_dataAdapter));

      if (editedLog != null)
      {
        m_isLocked = false;
        UIUtils.Toast(Xlt.M("LOG_CAN_EDIT_NOW", "You can edit the log now"), 1000, null);
      }
      else
      {
        await DisplayAlert(Xlt.M("WORD_ERROR", "Error"), Xlt.M("LOGS_ERR_MARK_INPRGRS", "Failed to mark the log IN PROGRESS"), Xlt.M("WORD_OK", "OK"));
      }
    }


    /// <summary>
    /// Returning false lets the back navigation go ahead when the log is done; true keeps the page.
    /// The confirmation runs on a new thread so this handler returns at once, and AskExit moves the
    /// dialog back onto the main thread.
    /// </summary>
    protected override bool OnBackButtonPressed()
    {
      if (IsAllDone())
      {
        return (false);
      }

      new Thread(new ThreadStart(AskExit)).Start();

      // stay in this page while the log is incomplete
      return (true);
    }


    /// <summary>
    /// Posts the abort question to the main thread, so callers on any thread can use it; No leaves
    /// the page open.
    /// </summary>
    private void AskExit()
    {
      Device.BeginInvokeOnMainThread(async () =>
      {
        bool answer = await DisplayAlert(Xlt.M("TEMPLOG_LOG_INCOMPLETE", "Log not complete"), Xlt.M("TEMPLOG_ASK_ABORT_LOG", "Are you sure you want to abort the temperature log?"), Xlt.M("WORD_YES", "Yes"), Xlt.M("WORD_NO", "No"));

        if (answer)
        {
          await GoBack();
        }
      });
    }


    /// <summary>
    /// Uploads only when dirty. The second check tests whether the upload cleared the flag: if it
    /// is still set, the send failed and an error is shown.
    /// </summary>
    private async void SaveItems()
    {
      if (m_isDirty)
      {
        await UploadEntries();
        UpdateUi();
      }

      if (m_isDirty)
      {
        string errMsg = Xlt.M("LOG_ERR_NOT_SENT", "Log not sent") + Environment.NewLine +
          " " + Xlt.M("MSG_TRYAGAIN", "Please try again");
        await DisplayAlert(Xlt.M("WORD_ERROR", "Error"), errMsg, Xlt.M("WORD_OK", "OK"));
      }
    }


    /// <summary>
    /// When the upload fails, m_isDirty stays set and nothing else happens, so the user stays on
    /// the page. Once it is clean the log is marked complete; if that fails an error is shown, but
    /// the page still goes back.
    /// </summary>
    private async void CompleteLogAndExit()
    {
      if (m_isDirty)
      {
        await UploadEntries();
      }

      // will only mark the log as complete if THERE ARE NO DIRTY ITEMS
      if (!m_isDirty)
      {
        Obnolia2TemperatureLog updatedLog = (m_demoMode) ? (new Obnolia2TemperatureLog()) : (await Obnolia2DataUtils.MarkLogComplete(m_dataAdapter));
        
        if (updatedLog == null)
        {
          await DisplayAlert(Xlt.M("WORD_ERROR", "Error"), Xlt.M("LOGS_ERR_MARK_CMPLT", "Failed to mark the log COMPLETE"), Xlt.M("WORD_OK", "OK"));
        }

        await GoBack();
      }
    }


    /// <summary>
    /// Locks the UI while sending. Equipment entries are each wrapped in a sending object, while
    /// food entries go as the adapter's own list. The dirty flag is cleared only when the save
    /// returns a non-null result. In demo mode it waits one second and always succeeds.
    /// </summary>
    private async Task UploadEntries()
    {
      UIUtils.LockUI(true, Xlt.M("MSG_SENDING_DATA", "Sending data") + "...");

      if (!m_demoMode)
      {
        long logId = m_dataAdapter.Data.CurrentLogId;
        // The same timestamp is sent with every entry in this upload.
        long nowMillis = Obnolia2Common.LocalTimeToObnolia2Millis(DateTime.Now);

        if (m_isEquipment)
        {
          List<Obnolia2EqpTemperatureLogEntryForSending> temps = new List<Obnolia2EqpTemperatureLogEntryForSending>();

          foreach (Obnolia2EqpTemperatureLogEntry entry in m_dataAdapter.Data.CurrentEqpTempLogEntries)
          {
            Obnolia2EqpTemperatureLogEntryForSending entryToSave = new Obnolia2EqpTemperatureLogEntryForSending(entry);
            temps.Add(entryToSave);
          }

          List<Obnolia2EqpTemperatureLogEntry> result = await m_dataAdapter.SaveEqpTemperatureLogEntries(logId, nowMillis, temps);

          if (result != null)
          {
            m_isDirty = false;
          }
        }
        else
        {
          List<Obnolia2TemperatureLogEntry> temps = m_dataAdapter.Data.CurrentTempLogEntries;
          List<Obnolia2TemperatureLogEntry> result = await m_dataAdapter.SaveTemperatureLogEntries(logId, nowMillis, temps);

          if (result != null)
          {
            m_isDirty = false;
          }
        }
      }
      else
      {
        await Task.Delay(1000);
        m_isDirty = false;
      }
      UIUtils.LockUI(false, "");
    }


    /// <summary>
    /// Pops before raising Completed, so listeners run after this page has left the navigation
    /// stack.
    /// </summary>
    private async Task GoBack()
    {
      // goto dashboard
      await Navigation.PopAsync();

      Completed?.Invoke(this, new EventArgs());
    }


    /// <summary>
    /// Builds a caption row, the list of rows and a bottom bar with Save, Complete and the progress
    /// label. The caption height is 65% of the row height, and the columns scale with Uis.Scale; at
    /// scale 1.5 the rows are 114 high and the fixed columns are 135, 75 and 90 wide.
    /// </summary>
    private void BuildUI()
    {
      double scale = Uis.Scale;
      double itemHeightShort = 76 * scale;
      Grid captions = new Grid();
      captions.RowDefinitions.Add(new RowDefinition { Height = new GridLength(itemHeightShort * 0.65, GridUnitType.Absolute) });
      captions.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
      captions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(FieldWidthTemp * scale, GridUnitType.Absolute) });
      captions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(FieldWidthEmpty * scale, GridUnitType.Absolute) });
      captions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(FieldWidthAction * scale, GridUnitType.Absolute) });
      captions.BackgroundColor = Obnolia2Resources.HeaderLogBackColor;

      string itemCaption = m_isEquipment ? Xlt.M("UNIT_EQP", "EQUIPMENT").ToUpper() : Xlt.M("LOG_BAR_ITEM", "ITEM");
      // The third column is labelled AUTO for equipment and EMPTY for food, matching how
      // CountMeasuredItems treats automated entries as measured.
      string emptyCaption = m_isEquipment ? Xlt.M("LOG_BAR_AUTO", "AUTO") : Xlt.M("LOG_BAR_EMPTY", "EMPTY");

      captions.Children.Add(new Label
      {
        Text = itemCaption,
        FontSize = Uis.SmallerFontSize,
        TextColor = Color.White,
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.StartAndExpand,
        Margin = new Thickness(4, 0, 0, 0)
      }, 0, 0);

      captions.Children.Add(new Label
      {
        Text = Xlt.M("LOG_BAR_TEST", "TEST"),
        FontSize = Uis.SmallerFontSize,
        TextColor = Color.White,
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.Center
      }, 1, 0);

      Label labelEmpty = new Label
      {
        Text = emptyCaption,
        FontSize = Uis.SmallerFontSize,
        TextColor = Color.White,
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.Center
      };

      captions.Children.Add(labelEmpty, 2, 0);

      captions.Children.Add(new Label
      {
        Text = Xlt.M("LOG_BAR_ACTION", "ACTION"),
        FontSize = Uis.SmallerFontSize,
        TextColor = Color.White,
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.Center
      }, 3, 0);

      // Tapping the EMPTY caption opens the bulk-empty menu; ShowEmptyMenu ignores it for
      // equipment or locked logs.
      labelEmpty.GestureRecognizers.Add(m_emptyMenuTapRecognizer);

      m_listView = new ListView
      {
        VerticalOptions = LayoutOptions.FillAndExpand,
        RowHeight = (int)itemHeightShort,
        ItemTemplate = new DataTemplate(typeof(CustomCell))
      };

      StackLayout botArea = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        VerticalOptions = LayoutOptions.End,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        BackgroundColor = Obnolia2Resources.HeaderTasksBackColor
      };

      StackLayout hb = new StackLayout
      {
        Orientation = StackOrientation.Horizontal,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        Margin = new Thickness(0, 8, 0, 2)
      };

      m_saveButton = new Button
      {
        Text = Xlt.M("WORD_SAVE", "Save"),
        FontSize = Uis.BiggerFontSize,
        HorizontalOptions = LayoutOptions.CenterAndExpand,
        WidthRequest = 180
      };

      m_completeButton = new Button
      {
        Text = Xlt.M("WORD_COMPLETE", "Complete"),
        FontSize = Uis.BiggerFontSize,
        HorizontalOptions = LayoutOptions.CenterAndExpand,
        WidthRequest = 180
      };

      hb.Children.Add(m_saveButton);
      hb.Children.Add(m_completeButton);

      m_statusLabel = new Label
      {
        FontSize = Uis.SmallFontSize,
        HorizontalOptions = LayoutOptions.CenterAndExpand,
        VerticalOptions = LayoutOptions.Center,
        TextColor = Obnolia2Resources.HeaderTextColor
      };


      botArea.Children.Add(hb);
      botArea.Children.Add(m_statusLabel);

      int offset = 4;

      // iOS gets 20 extra units of top padding, so the top padding is 24 there and 4 elsewhere.
      if (Device.RuntimePlatform == Device.iOS)
      {
        offset += 20;
      }

      StackLayout root = new StackLayout
      {
        Orientation = StackOrientation.Vertical, 
        VerticalOptions = LayoutOptions.FillAndExpand,
        Padding = new Thickness(0, offset, 0, 0)
      };

      root.Children.Add(captions);
      root.Children.Add(m_listView);
      root.Children.Add(botArea);

      Content = root;

      // The toolbar menu is the only way to reach Edit locked log and Exit log, since the back
      // button is hidden.
      ToolbarItem tbi = new ToolbarItem(Xlt.M("WORD_MENU", "Menu"), "ic_action_menu.png", ShowMenu, ToolbarItemOrder.Default, 0) { Order = ToolbarItemOrder.Primary };
      ToolbarItems.Add(tbi);
    }


    /// <summary>
    /// Only unread rows change. With all false, a tray-1 row is skipped and a tray-2 row is set
    /// empty, while rows that already have a reading are left as they are.
    /// </summary>
    private void MarkNotMeasuredEmpty(bool all)
    {
      foreach(DispObnolia2LogItem logItem in m_allItems)
      {
        if (!logItem.LogEntry.HasReading())
        {
          if (all || (logItem.LogEntry.GetTray() > 1))
          {
            logItem.SetEmpty();
          }
        }
      }
    }


    /// <summary>
    /// One list row with four columns whose widths match the page's caption grid. Every shown value
    /// comes from bindings on the row's item, and the empty and action taps are passed to that
    /// item.
    /// </summary>
    public class CustomCell : ViewCell
    {
      private readonly TapGestureRecognizer m_localTapEmptyItemRecognizer = new TapGestureRecognizer();
      private readonly TapGestureRecognizer m_localTapActionRecognizer = new TapGestureRecognizer();

      public CustomCell()
      {
        m_localTapEmptyItemRecognizer.Tapped += (s, e) =>
        {
          EmptyItemTapped(s, e as TappedEventArgs);
        };
        // Binding CommandParameter to "." makes the tap's Parameter the row's own item, which the
        // handlers below rely on.
        m_localTapEmptyItemRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

        m_localTapActionRecognizer.Tapped += (s, e) =>
        {
          ActionTapped(s, e as TappedEventArgs);
        };
        m_localTapActionRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

        double scale = Uis.Scale;

        StackLayout productArea = new StackLayout
        {
          Orientation = StackOrientation.Vertical, 
          HorizontalOptions = LayoutOptions.StartAndExpand, 
          VerticalOptions = LayoutOptions.CenterAndExpand,
          Padding = new Thickness(4, 0, 0, 0)
        };

        Label l1 = new Label
        {
          Text = "name",
          FontSize = Uis.BiggerFontSize,
          HorizontalOptions = LayoutOptions.StartAndExpand,
          LineBreakMode = LineBreakMode.TailTruncation
        };
        l1.SetBinding(Label.TextProperty, new Binding("DispNameExtended"));
        l1.TextColor = Obnolia2Resources.ListTextColor;

        Label l2 = new Label
        {
          Text = "info",
          FontSize = Uis.SmallerFontSize,
          HorizontalOptions = LayoutOptions.StartAndExpand,
          LineBreakMode = LineBreakMode.TailTruncation
        };
        l2.SetBinding(Label.TextProperty, new Binding("DispItemInfo"));
        l2.TextColor = Obnolia2Resources.ListTextColor;
        l2.SetBinding(Label.IsVisibleProperty, new Binding("DispItemInfoVisibility"));

        productArea.Children.Add(l1);
        productArea.Children.Add(l2);

        Frame tempField = new Frame
        {
          VerticalOptions = LayoutOptions.Center,
          HorizontalOptions = LayoutOptions.Center,
          WidthRequest = (int)(80 * scale),
          HeightRequest = (int)(32 * scale)
        };

        tempField.BackgroundColor = Color.Transparent;
        // The frame's background follows the item's temperature colour; the transparent value set
        // just before it is only the starting value.
        tempField.SetBinding(BackgroundColorProperty, "TemperatureBackgroundColor");
        tempField.BorderColor = Color.Gray;
        tempField.Padding = 0;

        Label lTemp = new Label
        {
          Text = "0.0",
          FontSize = Uis.BiggerFontSize,
          HorizontalOptions = LayoutOptions.Center,
          VerticalOptions = LayoutOptions.Center
        };
        lTemp.SetBinding(Label.TextProperty, new Binding("TemperatureText"));

        tempField.Content = lTemp;

        Image emptyImage = new Image
        {
          Source = "t2_check_64.png", 
          VerticalOptions = LayoutOptions.Center,
          HorizontalOptions = LayoutOptions.Center,
          WidthRequest = (int)(32 * scale),
          HeightRequest = (int)(32 * scale),
          Margin = new Thickness(8, 0)
        };
        // The image source is bound, so the default picture set above only shows until the binding
        // takes effect.
        emptyImage.SetBinding(Image.SourceProperty, new Binding("EmptyImageSource"));
        emptyImage.GestureRecognizers.Add(m_localTapEmptyItemRecognizer);

        Frame actionField = new Frame
        {
          VerticalOptions = LayoutOptions.Center,
          HorizontalOptions = LayoutOptions.Center,
          WidthRequest = (int)(32 * scale),
          HeightRequest = (int)(32 * scale)
        };

        actionField.BackgroundColor = Color.Transparent;
        actionField.BorderColor = Color.Gray;
        actionField.Padding = 0;
        // The action box is shown only when the item says so; its tap asks the item to explain the
        // action codes.
        actionField.SetBinding(IsVisibleProperty, new Binding("ActionVisibility")); 

        Label lAction = new Label
        {
          FontSize = Uis.NormalFontSize,
          HorizontalOptions = LayoutOptions.Center,
          VerticalOptions = LayoutOptions.Center
        };
        lAction.SetBinding(Label.TextProperty, new Binding("ActionText"));

        actionField.Content = lAction;
        actionField.GestureRecognizers.Add(m_localTapActionRecognizer);

        Grid mainArea = new Grid();
        mainArea.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        mainArea.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(FieldWidthTemp * scale, GridUnitType.Absolute) });
        mainArea.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(FieldWidthEmpty * scale, GridUnitType.Absolute) });
        mainArea.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(FieldWidthAction * scale, GridUnitType.Absolute) });
        // The row background follows the item's RowColor.
        mainArea.SetBinding(BackgroundColorProperty, "RowColor");

        mainArea.Children.Add(productArea, 0, 0);
        mainArea.Children.Add(tempField, 1, 0);
        mainArea.Children.Add(emptyImage, 2, 0);
        mainArea.Children.Add(actionField, 3, 0);

        View = mainArea;
      }


      /// <summary>
      /// Does nothing unless the parameter is a log item; the item itself is passed as the
      /// argument.
      /// </summary>
      private void EmptyItemTapped(object s, TappedEventArgs e)
      {
        if (e?.Parameter is DispObnolia2LogItem logItem)
        {
          logItem.EmptyTouched(logItem);
        }
      }


      /// <summary>
      /// Asks the tapped item to show the action-code legend; taps whose parameter is not a log
      /// item are ignored.
      /// </summary>
      private void ActionTapped(object s, TappedEventArgs e)
      {
        if (e?.Parameter is DispObnolia2LogItem logItem)
        {
          logItem.ExplainActions();
        }
      }
    }
  }
}
