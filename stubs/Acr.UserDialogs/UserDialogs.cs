// Stand-in for the Acr.UserDialogs package: the members the app calls. Loading notices and toasts
// print a line on the console screen; a prompt goes through the current page's
// DisplayPromptAsync.
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Acr.UserDialogs
{
    public enum InputType
    {
        Default,
        Phone
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Text { get; set; }
        public InputType InputType { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
    }

    public class PromptResult
    {
        public bool Ok { get; set; }
        public string Text { get; set; }
    }

    public interface IUserDialogs
    {
        void ShowLoading(string title = null);
        void HideLoading();
        IDisposable Toast(string title, TimeSpan? dismissTimer = null);
        Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; private set; }

        public static void Init(global::Android.App.Activity activity)
        {
            // The activity is ignored here; the package's Init uses it to show native dialogs over
            // the app.
            Instance = new ConsoleDialogs();
        }

        private class ConsoleDialogs : IUserDialogs
        {
            public void ShowLoading(string title = null)
            {
                ConsoleScreen.Current?.Notice("Loading: " + title);
            }

            public void HideLoading()
            {
                ConsoleScreen.Current?.Notice("Loading done");
            }

            public IDisposable Toast(string title, TimeSpan? dismissTimer = null)
            {
                ConsoleScreen.Current?.Notice(title);
                // dismissTimer is ignored: the package's toast closes after its duration or on
                // Dispose, while disposing this object changes nothing on the screen.
                return new CancellationTokenSource();
            }

            public async Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null)
            {
                Page page = Application.Current?.MainPage;
                // cancelToken is ignored, unlike the package, whose prompt closes when the token
                // is cancelled.
                string text = page == null ? null : await page.DisplayPromptAsync(config.Title, config.Message, config.OkText, config.CancelText,
                    null, -1, config.InputType == InputType.Phone ? Keyboard.Telephone : Keyboard.Default, config.Text ?? "");
                return new PromptResult { Ok = text != null, Text = text };
            }
        }
    }
}
