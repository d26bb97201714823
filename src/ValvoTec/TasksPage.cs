/*
 * Lists the tasks that Obnolia2Common.GetTasksToPerformNow picks for the current moment from the
 * adapter's daily routine. The title sums up their time window, and a status line shows the last
 * refresh. UpdateTasks rebuilds the list at construction, on a 15-second timer that runs while the
 * page is shown, and after a reload or a completed log. Tapping a row resolves the task's log ID
 * and loads the log and its entries into the adapter's shared Data. It chooses between equipment
 * and temperature loading, marks a not-started log in progress and pushes a LogPage. If the
 * routine no longer covers today, the page pops itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using EldeLio.Utils;
using BelneZa;
using ZalveRix.Obnolia2;

using Xamarin.Forms;

namespace ValvoTec
{
    public class TasksPage : ContentPage
    {
        /// <summary>
        /// Passed on to LogPage as well. Its Data object carries Routine, CurrentLogId, CurrentLog
        /// and the loaded entries from one step to the next.
        /// </summary>
        private readonly Obnolia2DataAdapter m_dataAdapter;

        private ListView m_listView;
        private Label m_titleLabel;
        private Label m_statusLabel;

        public TasksPage(Obnolia2DataAdapter dataAdapter)
        {
            // BuildUI must run first: the lines below use m_listView, and UpdateTasks writes to
            // the labels it creates.
            BuildUI();

            NavigationPage.SetHasBackButton(this, true);

            m_dataAdapter = dataAdapter;
            Title = m_dataAdapter.GetCurrentLocationCode() + " - " + Xlt.M("LOGS_CRR_TASKS", "Current Tasks");

            // The collection is only ever cleared and refilled, never replaced, so the ItemsSource
            // set below stays bound for the page's lifetime.
            m_allItems = new ObservableCollection<DispObnolia2Task>();
            m_listView.ItemsSource = m_allItems;
            m_listView.ItemTapped += ItemSelected;

            CachedStrError = Xlt.M("WORD_ERROR", "Error");
            CachedStrOk = Xlt.M("WORD_OK", "Ok");
            CachedStrLogs = Xlt.M("LOGS_LOGS", "Logs");

            // Fills the list once before the page appears; the periodic refresh starts in
            // OnAppearing.
            UpdateTasks();
        }

        private readonly ObservableCollection<DispObnolia2Task> m_allItems = null;

        /// <summary>
        /// m_isFormActive follows OnAppearing and OnDisappearing. m_isTimerRunning records whether
        /// a StartTimer loop is still alive. Reappearing within one 15-second period therefore
        /// reuses the existing loop instead of starting a second one.
        /// </summary>
        bool m_isFormActive = false;
        bool m_isTimerRunning = false;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            m_isFormActive = true;
            if (!m_isTimerRunning)
            {
                m_isTimerRunning = true;
                // The callback fires every 15 seconds until it returns false.
                Device.StartTimer(TimeSpan.FromSeconds(15), TimerCallback);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // The timer is not stopped here; its next tick sees false, returns false and ends the
            // loop.
            m_isFormActive = false;
        }

        private bool TimerCallback()
        {
            UpdateTasks();
            // Returning false ends the StartTimer loop. Clearing the flag at the same moment lets
            // a later OnAppearing start a fresh timer.
            m_isTimerRunning = m_isFormActive;
            return m_isTimerRunning;
        }

        private void BuildUI()
        {
            double dScale = Uis.Scale;

            // The header bar and list rows share one height of 76 scaled by Uis.Scale; a scale of
            // 1.5 gives 114.
            double barH = 76 * dScale;
            int listRowH = (int)barH;

            StackLayout mainBar = new StackLayout { Orientation = StackOrientation.Horizontal,
                                                    HorizontalOptions = LayoutOptions.FillAndExpand,
                                                    VerticalOptions = LayoutOptions.Start,
                                                    HeightRequest = barH,
                                                    BackgroundColor = Obnolia2Resources.HeaderTasksBackColor };
            m_titleLabel = new Label { Text = "Logs",
                                       HorizontalOptions = LayoutOptions.CenterAndExpand,
                                       VerticalOptions = LayoutOptions.Center,
                                       LineBreakMode = LineBreakMode.WordWrap,
                                       TextColor = Obnolia2Resources.HeaderTextColor,
                                       FontSize = Uis.BigFontSize };
            mainBar.Children.Add(m_titleLabel);

            m_listView = new ListView {
                VerticalOptions = LayoutOptions.FillAndExpand,
                RowHeight = listRowH,                
                ItemTemplate = new DataTemplate(typeof(CustomCell))
            };

            StackLayout statusBar = new StackLayout { Orientation = StackOrientation.Horizontal,
                                                      VerticalOptions = LayoutOptions.End,
                                                      HeightRequest = Uis.LargeFontSize,
                                                      BackgroundColor = Obnolia2Resources.HeaderTasksBackColor };
            m_statusLabel = new Label { FontSize = Uis.SmallFontSize,
                                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                                        VerticalOptions = LayoutOptions.Center,
                                        TextColor = Obnolia2Resources.HeaderTextColor };
            statusBar.Children.Add(m_statusLabel);

            // Top padding is 4, or 24 on iOS.
            int nTopPad = 4;
            if (Device.RuntimePlatform == Device.iOS)
                nTopPad += 20;

            StackLayout layout = new StackLayout { Orientation = StackOrientation.Vertical,
                                                   VerticalOptions = LayoutOptions.FillAndExpand,
                                                   Padding = new Thickness(0, nTopPad, 0, 0) };
            layout.Children.Add(mainBar);
            layout.Children.Add(m_listView);
            layout.Children.Add(statusBar);
            Content = layout;

            // Add menu bar item            
            ToolbarItem reloadMenu = new ToolbarItem(Xlt.M("WORD_RELOAD", "Reload"), "ic_action_reload.png", ReloadAction, ToolbarItemOrder.Default);
            reloadMenu.Order = ToolbarItemOrder.Primary;
            // Tapping this item runs ReloadAction, which fetches today's routine again.
            ToolbarItems.Add(reloadMenu);
        }

        void DisplayTitle(string text)
        {
            // The label is set through BeginInvokeOnMainThread, so callers need not be on the UI
            // thread.
            Device.BeginInvokeOnMainThread(() => {
                m_titleLabel.Text = text;
            });
        }

        void DisplayStatus(string text)
        {
            Device.BeginInvokeOnMainThread(() => {
                m_statusLabel.Text = text;
            });
        }

        /// <summary>
        /// A failed reload is treated as needing a new login: after the alert, the page pops back.
        /// </summary>
        private async void ReloadAction()
        {
            bool bNeedLogin = false;

            var success = await ReloadData();
            if (!success)
                bNeedLogin = true;

            if (bNeedLogin)
            {
                await DisplayAlert(CachedStrError, Xlt.M("LOGS_ERR_COMM_DATA", "Communication or data error, please login again"), CachedStrOk);

                await Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Locks the UI and fetches today's routine into shared Data, storing it even when it is
        /// null. A null result returns false after unlocking; a result returns true after the list
        /// is rebuilt.
        /// </summary>
        private async Task<bool> ReloadData()
        {
            UIUtils.LockUI(true, Xlt.M("MSG_REQ_DATA", "Requesting data") + "...");

            {
                m_dataAdapter.Data.Routine = await m_dataAdapter.GetDailyRoutine(DateTime.Now);
            }

            if (m_dataAdapter.Data.Routine != null)
            {
                UpdateTasks();
                UIUtils.LockUI(false, "");
                return true;
            }
            else
            {
                UIUtils.LockUI(false, "");
                return false;
            }
        }

        private void UpdateTasks()
        {
            try
            {
                var localNow = DateTime.Now;
                // Tasks are listed only while the stored routine matches the current date;
                // otherwise the page shows a 3000 ms toast and pops.
                if (m_dataAdapter.Data.HasRoutineForDate(localNow))
                {
                    FindCurrentTasks(localNow);

                    // The timer flag follows m_isFormActive here as at every tick; OnAppearing
                    // starts a new timer only while it is false.
                    m_isTimerRunning = m_isFormActive;

                    DisplayStatus(Xlt.M("LOGS_LAST_UPDATE", "Last update") + ": " + Obnolia2Common.GetLogTimeLabel(localNow));
                }
                else
                {
                    UIUtils.Toast(Xlt.M("LOGS_NEXT_DAY", "Another day has started; please login again."), 3000, null);

                    Navigation.PopAsync();
                }
            }
            catch (Exception exc)
            {
                // Exceptions are only written to the console, and the page stays open.
                Console.WriteLine(exc);
            }
        }

        private void FindCurrentTasks(DateTime localNow)
        {
            // Rows are rebuilt from scratch on every update, so no row object survives a refresh.
            m_allItems.Clear();

            // A null routine yields an empty task list. The title then shows only the no-logs
            // text.
            List<Obnolia2Task> todayTasks = m_dataAdapter.Data.Routine?.GetUserTasks() ?? new List<Obnolia2Task>();

            var actableTasks = Obnolia2Common.GetTasksToPerformNow(localNow, todayTasks);
            if (actableTasks != null && actableTasks.Count > 0)
            {
                // Rows are ordered by each task's task field through its CompareTo.
                actableTasks.Sort((Obnolia2Task a, Obnolia2Task b) =>
                {
                    return a.task.CompareTo(b.task);
                });

                for (int i = 0; i < actableTasks.Count; ++i)
                {
                    var dispTask = new DispObnolia2Task(actableTasks[i]);
                    // Every row is recalculated against the same localNow, so rows and title
                    // reflect one instant.
                    dispTask.Recalc(localNow);
                    m_allItems.Add(dispTask);
                }
            }

            // The title receives all of the day's tasks, not just the shown ones, so it can find
            // the next start when nothing is shown.
            UpdateTitleBar(localNow, todayTasks);
        }

        readonly string CachedStrError;
        readonly string CachedStrOk;
        readonly string CachedStrLogs;

        private void UpdateTitleBar(DateTime localNow, List<Obnolia2Task> probingTasks)
        {
            // With rows shown, the title runs from the earliest scheduledDateTime to the latest
            // dueDateTime among them. Both millisecond values are converted to local time, and the
            // row count follows.
            if (m_allItems.Count > 0)
            {
                long earliestMillis = long.MaxValue;
                long latestMillis = long.MinValue;
                foreach (DispObnolia2Task dispTask in m_allItems)
                {
                    if (dispTask.Task.scheduledDateTime < earliestMillis)
                        earliestMillis = dispTask.Task.scheduledDateTime;
                    if (dispTask.Task.dueDateTime > latestMillis)
                        latestMillis = dispTask.Task.dueDateTime;
                }

                string earliestStr = string.Empty;
                if (earliestMillis != long.MaxValue)
                {
                    DateTime earliestLocalTime = Obnolia2Common.Obnolia2MillisToLocalTime(earliestMillis);
                    earliestStr = Obnolia2Common.GetLogTimeLabel(earliestLocalTime);
                }

                string latestStr = string.Empty;
                if (latestMillis != long.MinValue)
                {
                    DateTime latestLocalTime = Obnolia2Common.Obnolia2MillisToLocalTime(latestMillis);
                    latestStr = Obnolia2Common.GetLogTimeLabel(latestLocalTime);
                }

                DisplayTitle(string.Format("{0} - {1} ({2}: {3})", earliestStr, latestStr, CachedStrLogs, m_allItems.Count));
            }
            else
            {
                // With no rows, the code finds the nearest future start, moving any start earlier
                // than now forward by one day (86,400,000 ms). At 10:00, a 09:00 task counts as
                // tomorrow, 1,380 minutes away, and a 10:30 task counts as 30 minutes, so 30 wins.
                // A start exactly equal to now is never chosen.
                long nextMillis = long.MaxValue;
                long nowMillis = Obnolia2Common.LocalTimeToObnolia2Millis(localNow);
                foreach (Obnolia2Task task in probingTasks)
                {
                    long startMillis = task.scheduledDateTime;
                    if (startMillis < nowMillis)
                        startMillis += 24L * 60 * 60 * 1000;
                    if (startMillis > nowMillis && startMillis < nextMillis)
                        nextMillis = startMillis;
                }

                if (nextMillis < long.MaxValue)
                {
                    TimeSpan waitTime = TimeSpan.FromMilliseconds(nextMillis - nowMillis);
                    // Minutes are truncated and raised to at least 1, so a start 40 seconds away
                    // shows as 1 min.
                    int waitMinutes = (int)waitTime.TotalMinutes;
                    if (waitMinutes < 1)
                        waitMinutes = 1;

                    string noneStr = Xlt.M("LOGS_NONE_NOW", "No logs available at the moment");
                    string nextStr = string.Format(Xlt.M("LOGS_NEXT_IN", "Next log starts in {0} min"), waitMinutes);
                    DisplayTitle(noneStr + Environment.NewLine + nextStr);
                }
                else
                {
                    // Reached when the day has no tasks at all.
                    DisplayTitle(Xlt.M("LOGS_NONE_NOW", "No logs available at the moment"));
                }
            }
        }

        private void ItemSelected(object sender, ItemTappedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(()=> 
            {
                // Clearing SelectedItem removes the row highlight. Only DispObnolia2Task items
                // start a log.
                m_listView.SelectedItem = null;
                DispObnolia2Task eventModel = e.Item as DispObnolia2Task;
                if (eventModel != null)
                    StartLogForTask(eventModel);
            });
        }

        private async void StartLogForTask(DispObnolia2Task dispTask)
        {
            // Each loading step replaces the lock message, and every failure ends in an alert. The
            // LockUI(false) at the end runs after every path.
            UIUtils.LockUI(true, Xlt.M("LOGS_FINDING_ID", "Finding log ID..."));

            long logId = await m_dataAdapter.GetTaskLogId(dispTask.Task.id);
            // Only a positive log ID is accepted; zero or a negative value leads to the Log ID not
            // found alert.
            if (logId > 0)
            {
                UIUtils.LockUI(true, Xlt.M("LOGS_LOADING_STATE", "Loading log state..."));

                // The ID is stored in Data before loading, so the later loaders and the log page
                // read the same ID.
                m_dataAdapter.Data.CurrentLogId = logId;
                m_dataAdapter.Data.CurrentLog = await m_dataAdapter.GetTemperatureLog(m_dataAdapter.Data.CurrentLogId);

                if (m_dataAdapter.Data.CurrentLog != null)
                {
                    // The log's category picks the loader. Equipment logs need equipment entries
                    // and the equipment list; all others need temperature entries and menu items.
                    if (m_dataAdapter.Data.CurrentLog.IsCategoryEquipment())
                        await StartLogForEqpTask(dispTask);
                    else
                        await StartLogForTempTask(dispTask);
                }
                else
                {
                    await DisplayAlert(CachedStrError, Xlt.M("LOGS_ERR_NO_LOG", "Temperature log not found"), CachedStrOk);
                }
            }
            else
            {
                await DisplayAlert(CachedStrError, Xlt.M("LOGS_ERR_NO_ID", "Log ID not found"), CachedStrOk);
            }

            UIUtils.LockUI(false, "");
        }

        private async Task StartLogForEqpTask(DispObnolia2Task dispTask)
        {
            // Temperature entries and menu items from an earlier log are cleared, so Data holds
            // only this log's equipment data.
            m_dataAdapter.Data.CurrentTempLogEntries = null;
            m_dataAdapter.Data.LookMenuItems = null;

            UIUtils.LockUI(true, Xlt.M("LOGS_LOADING_ENTRIES", "Loading log entries..."));

            m_dataAdapter.Data.CurrentEqpTempLogEntries = await m_dataAdapter.GetEqpTemperatureLogEntries(m_dataAdapter.Data.CurrentLogId);

            if (m_dataAdapter.Data.CurrentEqpTempLogEntries != null)
            {
                UIUtils.LockUI(true, Xlt.M("LOGS_LOADING_MENU", "Loading menu items..."));

                m_dataAdapter.Data.LookEquipments = await m_dataAdapter.GetLookEquipments(m_dataAdapter.Data.CurrentLogId);

                if (m_dataAdapter.Data.LookEquipments != null)
                {
                    await RunLog(dispTask);
                }
                else
                {
                    await DisplayAlert(CachedStrError, Xlt.M("LOGS_ERR_NO_MENU", "No menu found"), CachedStrOk);
                }
            }
            else
            {
                await DisplayAlert(CachedStrError, Xlt.M("LOGS_ERR_NO_ENTRIES", "Log entries not found"), CachedStrOk);
            }
        }

        private async Task StartLogForTempTask(DispObnolia2Task dispTask)
        {
            UIUtils.LockUI(true, Xlt.M("LOGS_LOADING_ENTRIES", "Loading log entries..."));

            m_dataAdapter.Data.CurrentTempLogEntries = await m_dataAdapter.GetTemperatureLogEntries(m_dataAdapter.Data.CurrentLogId);

            if (m_dataAdapter.Data.CurrentTempLogEntries != null)
            {
                UIUtils.LockUI(true, Xlt.M("LOGS_LOADING_MENU", "Loading menu items..."));

                var menuItems = await m_dataAdapter.GetLookMenuItems(m_dataAdapter.Data.CurrentLogId);
                if (menuItems != null)
                {
                    m_dataAdapter.Data.LookMenuItems = menuItems;
                    // A non-null but empty menu list is still stored in Data, yet it stops with
                    // the No menu items found alert.
                    if (m_dataAdapter.Data.LookMenuItems?.Count > 0)
                    {
                        UIUtils.LockUI(true, Xlt.M("LOGS_LOADING_HISTORY", "Loading historical data..."));

                        // Loaded only on the temperature path, keyed by the current log's
                        // category.
                        m_dataAdapter.Data.OffStandardTooCold = await m_dataAdapter.GetOffStandardEntries(m_dataAdapter.Data.CurrentLog.logCategory, 12, -1);

                        await RunLog(dispTask);
                    }
                    else
                    {
                        await DisplayAlert(CachedStrError, Xlt.M("LOGS_ERR_NO_MENU_ITEMS", "No menu items found"), CachedStrOk);
                    }
                }
                else
                {
                    await DisplayAlert(CachedStrError, Xlt.M("LOGS_ERR_NO_MENU", "No menu found"), CachedStrOk);
                }
            }
            else
            {
                await DisplayAlert(CachedStrError, Xlt.M("LOGS_ERR_NO_ENTRIES", "Log entries not found"), CachedStrOk);
            }
        }

        private async Task RunLog(DispObnolia2Task dispTask)
        {
            // A not-started task is first marked in progress. A null result from MarkLogInProgress
            // means failure, and no page is opened then.
            if (dispTask.Task.IsNotStarted())
            {
                var success = await Obnolia2DataUtils.MarkLogInProgress(m_dataAdapter);
                if (success != null)
                {
                    await ShowLogPage(dispTask);
                }
                else
                {
                    await DisplayAlert(CachedStrError, Xlt.M("LOGS_ERR_MARK_INPRGRS", "Failed to mark the log IN PROGRESS"), CachedStrOk);
                }
            }
            else
            {
                UIUtils.LockUI(false, "");

                await ShowLogPage(dispTask);
            }
        }

        private async Task ShowLogPage(DispObnolia2Task dispTask)
        {
            // The completion state passed to LogPage is the one read at tap time.
            var isLogCompleted = dispTask.Task.IsCompleted();

            var logPage = new LogPage(m_dataAdapter, Obnolia2Common.GetTaskName(dispTask.Task.task), isLogCompleted, false);

            // When the log page reports completion, the routine is reloaded and the list rebuilt.
            // Unlike ReloadAction, this ignores a failed reload.
            logPage.Completed += async (sender, args) =>
            {
                await ReloadData();
            };

            await Navigation.PushAsync(logPage);
        }

        // ----------------------------------------------
        // CustomCell for ListView
        // ----------------------------------------------

        public class CustomCell : ViewCell
        {
            /// <summary>
            /// Each row shows a warning line with bound visibility above the bold task name, then a
            /// state image and an action image. Texts, visibility and images come from the bound
            /// item's WarningText, IsWarningVisible, NameText, StateImageSource and
            /// ActionImageSource.
            /// </summary>
            public CustomCell()
            {
                double dScale = Uis.Scale;

                var mainLayout = new StackLayout { Orientation = StackOrientation.Horizontal, 
                                                   HorizontalOptions = LayoutOptions.FillAndExpand,
                                                   Padding = new Thickness(8, 0, 8, 0) };

                var rowLayout = new StackLayout { Orientation = StackOrientation.Vertical, 
                                                  HorizontalOptions = LayoutOptions.StartAndExpand, 
                                                  VerticalOptions = LayoutOptions.CenterAndExpand,
                                                  Padding = new Thickness(4, 0, 0, 0) };

                Label warnLabel = new Label
                {
                    Text = "warn",
                    TextColor = Obnolia2Resources.ListWarnColor,
                    FontSize = Uis.NormalFontSize,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                warnLabel.SetBinding(Label.TextProperty, "WarningText");
                warnLabel.SetBinding(Label.IsVisibleProperty, "IsWarningVisible");

                Label nameLabel = new Label
                {
                    Text = "name",
                    FontSize = Uis.BigFontSize,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                };
                nameLabel.SetBinding(Label.TextProperty, "NameText");
                nameLabel.TextColor = Obnolia2Resources.ListTextColor;

                rowLayout.Children.Add(warnLabel);
                rowLayout.Children.Add(nameLabel);

                Image stateImage = new Image
                {
                    Source = "t2_check_64.png",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    WidthRequest = (int)(42 * dScale),
                    HeightRequest = (int)(42 * dScale)
                };
                stateImage.SetBinding(Image.SourceProperty, "StateImageSource");

                Image actionImage = new Image
                {
                    Source = "t2_view_64.png",
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.End,
                    WidthRequest = (int)(48 * dScale),
                    HeightRequest = (int)(48 * dScale)
                };
                actionImage.SetBinding(Image.SourceProperty, "ActionImageSource");

                mainLayout.Children.Add(rowLayout);
                mainLayout.Children.Add(stateImage);
                mainLayout.Children.Add(actionImage);

                View = mainLayout;
            }
        }
    }
}
