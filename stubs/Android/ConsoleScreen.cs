// Stand-in for the Android screen and the Xamarin.Forms renderers: a console screen. One UI thread
// runs the pages; after each change it prints the current page (title, toolbar items m1, m2…,
// then its views in order, each Entry, Button, Switch, list row and tappable element numbered)
// and it takes commands: tap N, type N text, toggle N, menu N, back, show, quit. Forms' own
// alerts, action sheets and prompts are printed with numbered choices and answered by the next
// line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class ConsoleScreen : SynchronizationContext
    {
        private class Control
        {
            public Element Element;
            public ListView List;
            public int Row;
        }

        private class Dialog
        {
            public string Text;
            public Action<string> Answer;
        }

        private readonly BlockingCollection<Action> m_queue = new BlockingCollection<Action>();
        private readonly Thread m_thread;
        private readonly TextWriter m_out;
        private readonly object m_outLock = new object();
        private readonly List<Control> m_controls = new List<Control>();
        private readonly List<ToolbarItem> m_menu = new List<ToolbarItem>();
        private readonly Queue<Dialog> m_dialogs = new Queue<Dialog>();
        private readonly ManualResetEventSlim m_quit = new ManualResetEventSlim();
        private Application m_app;
        private Page m_shownPage;
        private string m_lastScreen = string.Empty;
        private static readonly TimeSpan MinPrintInterval = TimeSpan.FromSeconds(1);
        private DateTime m_shownAt;
        private bool m_refreshPending;
        private readonly Timer m_refreshTimer;

        public static ConsoleScreen Current { get; private set; }

        /// <summary>
        /// The dialog waiting for an answer, or null.
        /// </summary>
        public string DialogText
        {
            get { return Invoke(() => m_dialogs.Count > 0 ? m_dialogs.Peek().Text : null); }
        }

        /// <summary>
        /// Exceptions that escaped the app's code on the UI thread.
        /// </summary>
        public List<Exception> Errors { get; } = new List<Exception>();

        public bool IsUiThread
        {
            get { return Thread.CurrentThread == m_thread; }
        }

        public ConsoleScreen(TextWriter output)
        {
            m_out = output;
            Current = this;
            m_refreshTimer = new Timer(_ => Post(() => { m_refreshPending = false; Refresh(); }));
            m_thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            m_thread.Start();
            Invoke(() =>
            {
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) =>
                    Ask("Alert: " + args.Title, args.Message, new[] { args.Accept, args.Cancel }.Where(b => b != null).ToArray(),
                        answer => args.SetResult(answer == args.Accept)));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) =>
                    Ask("Choose: " + args.Title, null, new[] { args.Destruction }.Concat(args.Buttons ?? new string[0]).Concat(new[] { args.Cancel }).Where(b => b != null).ToArray(),
                        answer => args.SetResult(answer)));
                // An empty answer gives null, the same result as Cancel, so empty text can't be
                // submitted; on Android, pressing OK with an empty field gives an empty string.
                MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) =>
                    Ask("Prompt: " + args.Title, args.Message + (string.IsNullOrEmpty(args.InitialValue) ? "" : "\n(now: " + args.InitialValue + ")"), null,
                        answer => args.SetResult(string.IsNullOrEmpty(answer) ? null : answer)));
            });
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Post(() => d(state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Invoke(() => d(state));
        }

        public void Post(Action action)
        {
            if (!m_queue.IsAddingCompleted)
                m_queue.Add(action);
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it.
        /// </summary>
        public void Invoke(Action action)
        {
            Invoke(() => { action(); return true; });
        }

        public T Invoke<T>(Func<T> func)
        {
            if (IsUiThread)
                return func();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
            return result;
        }

        private void Loop()
        {
            SetSynchronizationContext(this);
            foreach (Action action in m_queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    // An exception is recorded and printed, and the loop goes on with the next
                    // action; on Android, an exception that escapes the UI thread ends the app.
                    Errors.Add(ex);
                    Write("!! " + ex.GetType().Name + ": " + ex.Message);
                }
                if (m_queue.Count == 0)
                    Refresh();
            }
        }

        /// <summary>
        /// Shows the application's main page (on the UI thread).
        /// </summary>
        public void Load(Application application)
        {
            // The new application replaces the old one's page and dialogs.
            m_shownPage?.SendDisappearing();
            m_shownPage = null;
            m_dialogs.Clear();
            m_app = application;
            Application.Current = application;
            if (application.MainPage is NavigationPage navigation)
            {
                // Pages appear and disappear as the stack changes, as on a device.
                navigation.Pushed += (s, e) => UpdateShownPage();
                navigation.Popped += (s, e) => UpdateShownPage();
                navigation.PoppedToRoot += (s, e) => UpdateShownPage();
            }
            application.SendStart();
            Refresh();
        }

        /// <summary>
        /// A line on the screen outside the page, such as a toast or a loading notice.
        /// </summary>
        public void Notice(string text)
        {
            Write("* " + text);
        }

        public void Quit()
        {
            m_quit.Set();
        }

        /// <summary>
        /// Reads commands from the input until it ends or "quit".
        /// </summary>
        public void Run(TextReader input)
        {
            Write("Commands: tap N, type N text, toggle N, menu N, back, show, quit");
            string line;
            while (!m_quit.IsSet && (line = input.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                Invoke(() => Enter(line));
                WaitIdle();
            }
            m_queue.CompleteAdding();
        }

        /// <summary>
        /// Waits, up to a second, until the UI thread has no work left.
        /// </summary>
        public void WaitIdle()
        {
            for (int i = 0; i < 100 && !Invoke(() => m_queue.Count == 0); i++)
                Thread.Sleep(10);
        }

        /// <summary>
        /// Takes one line, as typed: the answer to a waiting dialog, or a command.
        /// </summary>
        public void Enter(string line)
        {
            if (!IsUiThread)
            {
                Post(() => Enter(line));
                return;
            }
            if (m_dialogs.Count > 0)
            {
                Dialog dialog = m_dialogs.Dequeue();
                bool waiting = m_dialogs.Count > 0;
                dialog.Answer(line);
                if (waiting)
                    Write(m_dialogs.Peek().Text);
                else if (m_dialogs.Count == 0)
                    Show();
                return;
            }
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;
            int number;
            bool hasNumber = words.Length > 1 && int.TryParse(words[1].TrimStart('m'), out number) && number > 0;
            number = hasNumber ? int.Parse(words[1].TrimStart('m')) : 0;
            Control control = hasNumber && number <= m_controls.Count ? m_controls[number - 1] : null;
            switch (words[0])
            {
            case "show":
                Show();
                break;
            case "back":
                // When no page handles back, Android closes the activity, while this stub only
                // prints a notice and the app keeps running.
                if (m_app?.MainPage?.SendBackButtonPressed() != true)
                    Notice("Nothing to go back to");
                break;
            case "menu":
                if (hasNumber && number <= m_menu.Count)
                    ((IMenuItemController)m_menu[number - 1]).Activate();
                else
                    Notice("No menu item " + (words.Length > 1 ? words[1] : ""));
                break;
            case "tap":
                if (control == null)
                    Notice("Nothing numbered " + (words.Length > 1 ? words[1] : ""));
                else
                    Tap(control);
                break;
            case "type":
                if (control?.Element is Entry entry && entry.IsEnabled)
                {
                    // The whole text is set at once and Completed is sent right after, so
                    // TextChanged fires once; on a device the text changes key by key and
                    // Completed comes only from the keyboard's return key.
                    entry.Text = words.Length > 2 ? words[2] : string.Empty;
                    entry.SendCompleted();
                }
                else
                    Notice("No text field numbered " + (words.Length > 1 ? words[1] : ""));
                break;
            case "toggle":
                if (control?.Element is Switch sw && sw.IsEnabled)
                    sw.IsToggled = !sw.IsToggled;
                else
                    Notice("No switch numbered " + (words.Length > 1 ? words[1] : ""));
                break;
            default:
                Notice("Commands: tap N, type N text, toggle N, menu N, back, show, quit");
                break;
            }
        }

        private void Tap(Control control)
        {
            if (control.List != null)
                control.List.NotifyRowTapped(control.Row, null);
            else if (control.Element is Button button)
            {
                if (button.IsEnabled)
                    button.SendClicked();
            }
            else if (control.Element is Switch sw)
                sw.IsToggled = !sw.IsToggled;
            else if (control.Element is View view && view.IsEnabled)
            {
                foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                    tap.SendTapped(view);
            }
        }

        private void Ask(string title, string message, string[] buttons, Action<string> answer)
        {
            var sb = new StringBuilder("---- " + title + " ----\n");
            if (!string.IsNullOrEmpty(message))
                sb.Append(message).Append('\n');
            if (buttons == null)
                sb.Append("(type the answer; an empty line cancels)");
            else
            {
                for (int i = 0; i < buttons.Length; i++)
                    sb.Append(' ').Append(i + 1).Append(") ").Append(buttons[i]).Append('\n');
                sb.Append("(answer with a number)");
            }
            var dialog = new Dialog
            {
                Text = sb.ToString(),
                Answer = line =>
                {
                    if (buttons == null)
                        answer(line);
                    else
                    {
                        int choice;
                        answer(int.TryParse(line.Trim(), out choice) && choice >= 1 && choice <= buttons.Length
                            ? buttons[choice - 1]
                            : buttons.FirstOrDefault(b => b.Equals(line.Trim(), StringComparison.OrdinalIgnoreCase)));
                    }
                },
            };
            m_dialogs.Enqueue(dialog);
            if (m_dialogs.Count == 1)
                Write(dialog.Text);
        }

        /// <summary>
        /// Sends Appearing and Disappearing when the current page changes, and prints the page
        /// when its text has changed.
        /// </summary>
        private void Refresh()
        {
            UpdateShownPage();
            string text = Render();
            if (text == m_lastScreen || m_dialogs.Count > 0)
                return;
            // A page that changes all the time (a scan status, say) is printed once a second.
            TimeSpan sinceShown = DateTime.UtcNow - m_shownAt;
            // A screen is printed at most once a second, and later changes wait for the timer,
            // while a device draws every change as it happens.
            if (sinceShown >= MinPrintInterval)
                Show();
            else if (!m_refreshPending)
            {
                m_refreshPending = true;
                m_refreshTimer.Change(MinPrintInterval - sinceShown, Timeout.InfiniteTimeSpan);
            }
        }

        private void UpdateShownPage()
        {
            Page page = CurrentPage();
            if (page != m_shownPage)
            {
                Page old = m_shownPage;
                m_shownPage = page;
                old?.SendDisappearing();
                if (page != null)
                {
                    // On a device, each element is marked as platform-enabled when its renderer is
                    // made; here the whole tree under the main page is marked before the page
                    // appears.
                    EnablePlatform(m_app.MainPage);
                    page.SendAppearing();
                }
            }
        }

        private void Show()
        {
            m_shownAt = DateTime.UtcNow;
            m_lastScreen = Render();
            Write(m_lastScreen);
        }

        private static void EnablePlatform(Element element)
        {
            if (element is VisualElement visual)
                visual.IsPlatformEnabled = true;
            foreach (Element child in ((IElementController)element).LogicalChildren)
                EnablePlatform(child);
        }

        private Page CurrentPage()
        {
            Page page = m_app?.MainPage;
            while (page is IPageContainer<Page> container && container.CurrentPage != null)
                page = container.CurrentPage;
            return page;
        }

        /// <summary>
        /// The current page as text, numbering what can be used.
        /// </summary>
        public string Render()
        {
            if (!IsUiThread)
                return Invoke(Render);
            m_controls.Clear();
            m_menu.Clear();
            Page page = CurrentPage();
            if (page == null)
                return string.Empty;
            var sb = new StringBuilder();
            sb.Append("==== ").Append(page.Title).Append(" ====\n");
            var items = page.ToolbarItems.Where(t => t.IsEnabled).ToList();
            if (items.Count > 0)
            {
                m_menu.AddRange(items);
                sb.Append(string.Join("  ", items.Select((t, i) => "[m" + (i + 1) + " " + t.Text + "]"))).Append('\n');
            }
            foreach (Element child in ((IElementController)page).LogicalChildren)
                RenderElement(child, sb, false);
            return sb.ToString();
        }

        private void RenderElement(Element element, StringBuilder sb, bool interactiveOnly)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            bool tappable = element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
            switch (element)
            {
            case Button button:
                Number(sb, element, "(" + (button.Text ?? ImageName(button.ImageSource)) + ")" + (button.IsEnabled ? "" : " (disabled)"));
                return;
            case Entry entry:
                string shown = entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? new string('*', entry.Text.Length) : entry.Text;
                Number(sb, element, "[" + entry.Placeholder + ": " + shown + "]" + (entry.IsEnabled ? "" : " (disabled)"));
                return;
            case Switch sw:
                Number(sb, element, "switch " + (sw.IsToggled ? "on" : "off"));
                return;
            case ListView list:
                RenderList(list, sb);
                return;
            case Label label:
                string text = label.FormattedText?.ToString() ?? label.Text;
                if (tappable)
                    Number(sb, element, text);
                else if (!interactiveOnly && !string.IsNullOrEmpty(text))
                    sb.Append(text).Append('\n');
                return;
            case ActivityIndicator busy:
                if (busy.IsRunning && !interactiveOnly)
                    sb.Append("(busy)\n");
                return;
            case ProgressBar progress:
                if (!interactiveOnly)
                    sb.Append("(progress ").Append((int)(progress.Progress * 100)).Append("%)\n");
                return;
            case WebView web:
                if (!interactiveOnly)
                    sb.Append("(web page ").Append((web.Source as UrlWebViewSource)?.Url).Append(")\n");
                return;
            case Image image:
                if (tappable)
                    Number(sb, element, ImageName(image.Source));
                return;
            }
            if (tappable)
            {
                Number(sb, element, string.Join(" ", Texts(element)));
                interactiveOnly = true;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
                RenderElement(child, sb, interactiveOnly);
        }

        private void RenderList(ListView list, StringBuilder sb)
        {
            var cells = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int row = 0; row < cells.Count; row++)
            {
                Cell cell = cells[row];
                string text = cell is TextCell textCell ? textCell.Text + (string.IsNullOrEmpty(textCell.Detail) ? "" : " - " + textCell.Detail)
                    : cell is ViewCell viewCell ? string.Join(" | ", Texts(viewCell.View)) : cell.ToString();
                m_controls.Add(new Control { List = list, Row = row });
                sb.Append('[').Append(m_controls.Count).Append("] ").Append(text).Append('\n');
                if (cell is ViewCell withView && withView.View != null)
                {
                    EnablePlatform(withView.View);
                    RenderElement(withView.View, sb, true);
                }
            }
        }

        private static IEnumerable<string> Texts(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            string text = (element as Label)?.Text ?? (element as Button)?.Text ?? (element is Image image ? ImageName(image.Source) : null);
            if (!string.IsNullOrEmpty(text))
                yield return text;
            if (element == null)
                yield break;
            foreach (Element child in ((IElementController)element).LogicalChildren)
                foreach (string inner in Texts(child))
                    yield return inner;
        }

        private static string ImageName(ImageSource source)
        {
            return source is FileImageSource file && !string.IsNullOrEmpty(file.File) ? "image:" + file.File : null;
        }

        private void Number(StringBuilder sb, Element element, string text)
        {
            m_controls.Add(new Control { Element = element });
            sb.Append("  [").Append(m_controls.Count).Append("] ").Append(text).Append('\n');
        }

        private void Write(string text)
        {
            lock (m_outLock)
            {
                m_out.WriteLine(text);
                m_out.Flush();
            }
        }
    }
}
