// Stand-in for the Plugin.CurrentActivity and Plugin.Permissions packages: the members the app
// calls. A permission request asks on the console screen, as Android's dialog does, and the
// answer is kept.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Plugin.Permissions.Abstractions;

namespace Plugin.CurrentActivity
{
    public class CrossCurrentActivity
    {
        public static CrossCurrentActivity Current { get; } = new CrossCurrentActivity();

        public global::Android.App.Activity Activity { get; private set; }

        public void Init(global::Android.App.Activity activity, global::Android.OS.Bundle bundle)
        {
            Activity = activity;
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Location
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        private readonly Dictionary<Permission, PermissionStatus> m_answers = new Dictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            PermissionStatus status;
            return Task.FromResult(m_answers.TryGetValue(permission, out status) ? status : PermissionStatus.Denied);
        }

        /// <summary>
        /// Asks for each permission not yet granted, on the current page.
        /// </summary>
        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            foreach (Permission permission in permissions.Where(p => !m_answers.ContainsKey(p) || m_answers[p] != PermissionStatus.Granted))
            {
                Page page = Application.Current?.MainPage;
                // With no main page, this stub denies without asking, unlike Android, which shows
                // its own dialog.
                bool allowed = page != null && await page.DisplayAlert("Permission", "Allow the app to use " + permission + "?", "Allow", "Deny");
                m_answers[permission] = allowed ? PermissionStatus.Granted : PermissionStatus.Denied;
            }
            return permissions.ToDictionary(p => p, p => m_answers[p]);
        }

        /// <summary>
        /// Empty in this stub; Plugin.Permissions passes Android's results to the pending request
        /// here, whereas this stub takes them from the alert.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, global::Android.Content.PM.Permission[] grantResults)
        {
        }
    }

    public static class CrossPermissions
    {
        public static PermissionsImplementation Current
        {
            get { return PermissionsImplementation.Current; }
        }
    }
}
