using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace BelneZa
{
    /// <summary>
    /// Dialog and look helpers shared by the pages, built on Acr.UserDialogs.
    /// </summary>
    public static class UIUtils
    {
        public enum EInputKbdType
        {
            Default,
            Phone
        }

        /// <summary>
        /// Shows a loading notice with the message while the UI waits on work, and hides it.
        /// </summary>
        public static void LockUI(bool lockOn, string message)
        {
            if (lockOn)
                UserDialogs.Instance.ShowLoading(message);
            else
                UserDialogs.Instance.HideLoading();
        }

        public static void Toast(string message, int durationMs = 2000, Color? backgroundColor = null)
        {
            UserDialogs.Instance.Toast(message, TimeSpan.FromMilliseconds(durationMs));
        }

        public static void ShowError(string message, int durationMs = 3000)
        {
            Toast(message, durationMs, Color.Red);
        }

        /// <summary>
        /// Gives a button a border and rounded corners, scaled with the UI.
        /// </summary>
        public static void Buttonize(Button button, int borderWidth = 1, int cornerRadius = 4)
        {
            button.BorderWidth = borderWidth;
            button.CornerRadius = (int)(cornerRadius * Uis.Scale);
            button.BorderColor = UIAttr.GetUiColor(UIAttr.EUiElement.Heading);
            button.FontSize = Uis.NormalFontSize;
        }

        /// <summary>
        /// Asks for a line of text; null when cancelled.
        /// </summary>
        public static async Task<string> InputText(string message, string title, string initialText, EInputKbdType kbdType)
        {
            var result = await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                Title = title,
                Message = message,
                Text = initialText,
                InputType = kbdType == EInputKbdType.Phone ? InputType.Phone : InputType.Default,
            });
            return result.Ok ? result.Text : null;
        }
    }
}
