/*
 * Shows the app's login screen and, after a login succeeds, moves the user into the task list. The
 * constructor builds the controls, loads stored settings and wires one shared data adapter; each
 * time the page appears it re-translates and resizes the UI, checks the Location permission and
 * points the adapter at the environment chosen in settings. A login click checks the fields,
 * stores the settings, then calls the adapter to log in and load location codes. If the user has
 * several locations, a picker is shown first; the daily routine is then fetched and a tasks page
 * is opened with the same adapter. A toolbar menu opens settings and the probe test screens, and
 * messages go to labels updated on the main thread.
 */
namespace ValvoTec
{
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using Plugin.CurrentActivity;
    using System.Linq;

    using Xamarin.Forms;
	using BelneZa;
	using EldeLio.AppUtils;
	using EldeLio.Utils;
	using EldeLio.Models.AdminObjects;
	using EldeLio.Events;
    using ZalveRix.Obnolia2;
    using TempProbe = EldeLio.TempProbe;

    public class LoginPage : ContentPage
	{
		Entry m_userNameField;
		Image m_userNameImage;
		Entry m_passwordField;
		Image m_passwordImage;

		Button m_loginButton;
		/// <summary>
		/// Small label under the login button that shows the environment name; UpdateEnvWarning
		/// turns its text dark red when the environment is not production.
		/// </summary>
		Label m_envLabel;
		Label m_envWarningLabel;
		Label m_errorLabel;
		/// <summary>
		/// Shows progress and error messages raised by the data adapter, and the probe test
		/// readings; most login steps clear it before they start.
		/// </summary>
		Label m_debugLabel;

		Switch m_rememberMeCheckbox;
		Label m_rememberMeLabel;

		Label m_versionLabel;

        /// <summary>
        /// Created once in the constructor and shared with every later step: login, location
        /// selection, routine retrieval and the TasksPage opened afterwards.
        /// </summary>
        readonly Obnolia2DataAdapter m_dataAdapter;

		public LoginPage()
		{
            // BuildUi must run before LoadSettings, because LoadSettings writes into the switch
            // and entry fields that BuildUi creates.
            this.BuildUi();

			this.LoadSettings();

            // Localize libraries
            Xlt.SignalErrors = false;
            // Runs after LoadSettings so that the language code comes from the stored settings;
            // BuildUi used Xlt before this, so TranslateUi in OnAppearing sets the texts again.
            Obnolia2Lang.ApplyLanguage(AppCache.Settings.LanguageCode);

            this.m_dataAdapter = new Obnolia2DataAdapter();

            // Adapter events can arrive from any thread; ShowDebug posts the update to the main
            // thread.
            this.m_dataAdapter.Feedback += (sender, args) =>
            {
                this.ShowDebug(args.Message);
            };
            this.m_dataAdapter.Error += (sender, args) =>
            {
                this.ShowDebug($"{Xlt.M("WORD_ERROR", "Error")}: {args.Message}");
            };

            this.UpdateVersionLabel();

            this.m_loginButton.Clicked += this.OnLoginButtonClicked;
        }

		protected override void OnAppearing()
		{
			// Runs on every appearance, including the return from the settings page, so the
			// language, font sizes and environment chosen there take effect before the next login.
			base.OnAppearing();
            this.TranslateUi();
            this.ResizeUi();

            // Posted to the main thread, so the permission check and any prompts start after
            // OnAppearing returns rather than inside it.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await this.VerifyBluetoothPermissions();
            });

            this.UpdateEnvWarning();
            // The adapter host is set here and not in the constructor, so a login always uses the
            // environment currently selected in settings.
            this.m_dataAdapter.SetHost(Obnolia2DataUtils.GetEnvironmentBaseUrl());
            this.m_envLabel.Text = Obnolia2DataUtils.GetEnvironmentLabel();

            // The null-conditional call means nothing happens when no Bluetooth central interface
            // is returned.
            BelneZa.BTFactory.GetBtCentralInterface()?.Disconnect();
        }

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		private void TranslateUi()
		{
            this.Title = Xlt.M("LOGIN_TITLE", "Obnolia2");

            this.m_userNameField.Placeholder = Xlt.M("LOGIN_ENTER_NAME", "Enter user name");
            this.m_passwordField.Placeholder = Xlt.M("LOGIN_ENTER_PASS", "Enter password");
            this.m_loginButton.Text = Xlt.M("LOGIN_LOGIN", "Login");
            this.m_rememberMeLabel.Text = Xlt.M("LOGIN_REMEMBERME", "Remember me");

            // Add button border
            UIUtils.Buttonize(this.m_loginButton, 2, 2);
		}

        private async Task ShowSettingsScreen()
        {
            ObnoliaSettingsPage settingsPage = new ObnoliaSettingsPage();
            // Pushing this page makes the login page disappear; when it is popped, OnAppearing
            // reapplies any changed settings.
            await Navigation.PushAsync(settingsPage);
        }

        /// <summary>
        /// async void because it is passed as the toolbar item's action; exceptions thrown after an
        /// await are not returned to any caller.
        /// </summary>
        async void ShowMenu()
        {
            string settingsOption = Xlt.M("LOGIN_SETTINGS", "Settings");
            string bleTestOption = Xlt.M("LOGIN_BLE_QUALITY", "Bluetooth quality test");
            string bleQuickTemp = Xlt.M("LOGIN_QUICKTEMP", "Quick temp");
            string bleCalibration = Xlt.M("LOGIN_CALIBRATION", "Calibration");
            string tests1Option = "Internal tests 1";
            string tests2Option = "Internal tests 2";

            List<string> options = new List<string>() { settingsOption, bleTestOption, bleQuickTemp, bleCalibration };
            // Cancel returns the cancel text and dismissing the sheet can return null; neither
            // matches a case, so the switch does nothing.
            string action = await DisplayActionSheet(Xlt.M("WORD_MENU", "Menu"), Xlt.M("WORD_CANCEL", "Cancel"), null, options.ToArray());
            // Each case compares the returned text with the translated option text, ignoring case,
            // so the cases follow whatever language Xlt produced.
            switch (action)
            {
                case string x when x.Equals(settingsOption, StringComparison.InvariantCultureIgnoreCase):
                    await this.ShowSettingsScreen();
                    break;
                case string x when x.Equals(bleTestOption, StringComparison.InvariantCultureIgnoreCase):
                    TempProbeUtils.TestBleQuality(this.Navigation, AppCache.Settings.ProbeType);
                    break;
                case string x when x.Equals(bleQuickTemp, StringComparison.InvariantCultureIgnoreCase):
                    // The two float values and the null are passed to PerformQuickTemp unchanged;
                    // no login or location is needed for this path.
                    TempProbeUtils.PerformQuickTemp(this.Navigation, AppCache.Settings.ProbeType, -999f, -999f, null);
                    break;
                case string x when x.Equals(bleCalibration, StringComparison.InvariantCultureIgnoreCase):
                    // A new CalibrationVisuals with default values is created for each calibration
                    // run.
                    TempProbeUtils.CalibrationVisuals visuals = new TempProbeUtils.CalibrationVisuals();
                    TempProbeUtils.PerformProbeCalibration(this.Navigation, AppCache.Settings.ProbeType, null, visuals);
                    break;
                case string x when x.Equals(tests1Option, StringComparison.InvariantCultureIgnoreCase):
                    this.InternalTests1();
                    break;
                case string x when x.Equals(tests2Option, StringComparison.InvariantCultureIgnoreCase):
                    this.InternalTests2();
                    break;
            }
        }

        /// <summary>
        /// Builds the whole control tree once. From top to bottom it holds the logo, a form with
        /// the user-name row and a password row (with the login button and environment label at its
        /// right), the environment warning, the error label, the remember-me switch, and a footer
        /// with the debug label, version text and two logos.
        /// </summary>
        void BuildUi()
        {
            NavigationPage.SetHasNavigationBar(this, true);

            // 1) Image/Logo
            Image logo = new Image
            {
                Source = "th_logo_240.png",
                WidthRequest = 120,
                HeightRequest = 120,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
            };

            // 2a) Login Name
            this.m_userNameField = new Entry
            {
                Placeholder = Xlt.M("LOGIN_USERNAME", "Username"),
                Keyboard = Keyboard.Email,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Uis.BigFontSize,
                HeightRequest = Uis.LargeFontSize * 2,
            };

            // The image sits in front of the field, with a requested width of 1 and a height that
            // ResizeUi later sets to match the entry.
            StackLayout userNameFieldRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    {
                        this.m_userNameImage = new Image()
                        {
                           HeightRequest = Uis.BigFontSize * 1.8,
                           WidthRequest = 1,
                        }
                    },
                    {
                        this.m_userNameField
                    },
                }
            };

            // 2b) Password
            this.m_passwordField = new Entry
            {
                Placeholder = Xlt.M("LOGIN_PASSWORD", "Password"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                IsPassword = true,
            };

            // Stacks the environment label under the login button so that both sit at the end of
            // the password row.
            StackLayout loginButtonLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 0,
                Children =
                {
                    {
                        
                        this.m_loginButton = new Button()
                        {
                            Text = Xlt.M("LOGIN_LOGIN", "Login"),
                            FontSize = Uis.BigFontSize,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                        }
                    },
                    {
                        this.m_envLabel = new Label
                        {
                            Text = string.Empty,
                            FontSize = Uis.MicroFontSize * 1.05,
                            TextColor = Color.Gray,
                            HorizontalOptions = LayoutOptions.CenterAndExpand,
                        }
                    }
                }
            };

            StackLayout passwordFieldRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    {
                        this.m_passwordImage = new Image()
                        {
                           HeightRequest = Uis.BigFontSize * 1.8,
                           WidthRequest = 1,
                        }
                    },
                    {
                        this.m_passwordField
                    },

                    {
                        loginButtonLayout
                    },
                }
            };

            // A requested width of 500 keeps the form centered instead of stretched across wide
            // screens.
            StackLayout loginForm = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                WidthRequest = 500,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    userNameFieldRow,
                    passwordFieldRow,
                }
            };


            // 4) Error Message
            this.m_envWarningLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Uis.SmallerFontSize,
                TextColor = Color.DarkRed,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            // Visible from the start but empty; ShowError fills it, and the permission check
            // writes its status here.
            this.m_errorLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Uis.NormalFontSize,
                TextColor = Color.Red,
                IsVisible = true,
                VerticalOptions = LayoutOptions.FillAndExpand,
             };

            // 5) Info input
            StackLayout rememberMeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    // Remember me
                    {
                        this.m_rememberMeCheckbox = new Switch
                        {
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalOptions = LayoutOptions.Center,
                        }
                    },
                    {
                        this.m_rememberMeLabel = new Label
                        {
                            Text = Xlt.M("LOGIN_REMEMBER_ME", "remember me"),
                            VerticalOptions = LayoutOptions.Center,
                            FontSize = Uis.NormalFontSize,
                        }
                    }
                }
            };

            // Placed last with VerticalOptions End so the debug text and the version footer stay
            // at the bottom of the page.
            StackLayout tempReads = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.End,
                Children =
                {
                    {
                        // Debug
                        this.m_debugLabel = new Label
                        {
                            HorizontalTextAlignment = TextAlignment.Center,
                            FontSize = Uis.SmallFontSize,
                            TextColor = Color.DarkGray,
                            LineBreakMode = LineBreakMode.WordWrap,
                        }
                    },
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding = new Thickness(4, 4, 4, 4),
                        Children =
                        {
                            { // Images/Logo
                                new Image
                                {
                                    HeightRequest = 30,
                                    Source = ImageSource.FromFile("SafeTemps_h45.png"),
                                    HorizontalOptions = LayoutOptions.Start,
                                }
                            },
                            { // Info
                                this.m_versionLabel = new Label
                                {
                                    TextColor = UIAttr.GetUiColor(UIAttr.EUiElement.Remark),
                                    FontSize = Uis.SmallFontSize,
                                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                                    VerticalOptions = LayoutOptions.Center,
                                    LineBreakMode = LineBreakMode.WordWrap,
                                }
                            },
                            { // Images/Logo
                                new Image
                                {
                                    HeightRequest = 30,
                                    Source = ImageSource.FromFile("FentetorLogo_208x64.png"),
                                    HorizontalOptions = LayoutOptions.End,
                                }
                            },
                        }
                    }
                }
            };


            // Top padding is 4 on most platforms and 4 + 20 = 24 on iOS.
            int topDevice = 4;
            if (Device.RuntimePlatform == Device.iOS)
            {
                topDevice += 20;
            }
            StackLayout gridLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(4, topDevice, 4, 0),
                Children =
                {
                    logo,
                    loginForm,
                    this.m_envWarningLabel,
                    this.m_errorLabel,
                    rememberMeLayout,
                    tempReads
                }
            };


            this.Content = gridLayout;

            // Settings Menu
            ToolbarItem settingsToolbar = new ToolbarItem(Xlt.M("WORD_MENU", "Menu"), "ic_action_menu.png", ShowMenu, ToolbarItemOrder.Default, 0)
            {
                Order = ToolbarItemOrder.Primary,
            };
            // The toolbar item only appears because BuildUi turns the navigation bar on at its
            // start.
            this.ToolbarItems.Add(settingsToolbar);

        }

        /// <summary>
        /// Reapplies the font sizes from Uis when the page appears, so a changed scale shows
        /// without rebuilding the page. The entry height follows the font: with a BigFontSize of
        /// 20, controlHeight is 20 × 1.75 = 35, which is used for both entries' minimum height and
        /// both side images.
        /// </summary>
        void ResizeUi()
		{
            this.m_userNameField.FontSize = Uis.BigFontSize;
            this.m_passwordField.FontSize = Uis.BigFontSize;
            this.m_loginButton.FontSize = Uis.BigFontSize;
            this.m_rememberMeLabel.FontSize = Uis.NormalFontSize;
            this.m_versionLabel.FontSize = Uis.MicroFontSize;

            double controlHeight = this.m_userNameField.FontSize * 1.75;
            this.m_userNameField.MinimumHeightRequest = controlHeight;
            this.m_passwordField.MinimumHeightRequest = controlHeight;

            this.m_userNameImage.HeightRequest = controlHeight;
            this.m_passwordImage.HeightRequest = controlHeight;

            // The height is measured with the sample text "Ag", which has both a tall letter and a
            // descender, at the button's current font size.
            this.m_loginButton.HeightRequest = Uis.GetButtonHeight("Ag", this.m_loginButton.FontSize);

            // Forces a layout pass so the new sizes apply while the page is showing.
            base.ForceLayout();
		}

        void UpdateVersionLabel()
		{
            try
            {
                Device.BeginInvokeOnMainThread(() => 
                {
                    // The year is read from the clock when the label is set, and the app version
                    // comes from PSpecific.
                    this.m_versionLabel.Text = $"ValvoTec v.{PSpecific.AppVersion()}" + Environment.NewLine + 
                                               $"Copyright (c) 2016, {DateTime.Now.Year} Fentetor Int'l.";
                });
            }
            catch(Exception ex)
            {
                this.m_versionLabel.Text = $"{ex.Message}";
            }
		}

        private void UpdateEnvWarning()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Only the production environment hides the warning; every other environment value
                // shows it and colors the environment label dark red.
                if (Obnolia2DataUtils.GetApiEnvironment() == EObnolia2Environment.Production)
                {
                    this.m_envWarningLabel.Text = string.Empty;
                    this.m_envWarningLabel.IsVisible = false;
                    this.m_envLabel.TextColor = Color.Gray;
                }
                else
                {
                    this.m_envWarningLabel.Text = Xlt.M("LOGIN_WARN_BETA", "Warning, Beta environment is selected in Settings.");
                    this.m_envWarningLabel.IsVisible = true;
                    this.m_envLabel.TextColor = Color.DarkRed;
                }
            });
        }

        /// <summary>
        /// A null text clears the label. Because the update is posted to the main thread, the
        /// method can be called from any thread, but the text changes later, not when the call
        /// returns.
        /// </summary>
        private void ShowError(string text)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				this.m_errorLabel.Text = text ?? string.Empty;
            });
		}

		private void HideError()
		{
			this.ShowError(string.Empty);
		}

		private void ShowDebug(string text)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				this.m_debugLabel.Text = text ?? string.Empty;
            });
		}

		private void HideDebug()
		{
			this.ShowDebug(string.Empty);
		}

		/// <summary>
		/// Clears the debug text, then refuses to continue when either field is null or empty. A
		/// value made only of spaces passes this check.
		/// </summary>
		private async void OnLoginButtonClicked(object sender, EventArgs e)
		{
			this.HideDebug();
			if (string.IsNullOrEmpty(this.m_userNameField.Text) || string.IsNullOrEmpty(this.m_passwordField.Text))
			{
				await this.DisplayAlert(Xlt.M("LOGIN_CRED_ERROR", "Validation Error"), Xlt.M("LOGIN_CRED_INFO", "User name and Password are required"),
                                        Xlt.M("MSG_TRYAGAIN", "Please try again"));
				return;
			}

            // Accept Language
            m_dataAdapter.AcceptLanguage = AppCache.Settings.LanguageCode == ELanguage.French ? "fr-ca,en" : "en-ca,en";

            // The plain password is written to the settings here, but SaveSettings replaces it at
            // once with the encrypted form before saving.
            AppCache.Settings.UserName = this.m_userNameField.Text;
            AppCache.Settings.Password = this.m_passwordField.Text;
            this.SaveSettings();

            // The login reads the entry fields directly, not the values just saved in the
            // settings.
            await this.LoginAndRetrieveTasks();
		}

        /// <summary>
        /// Locks the UI with a progress message and unlocks it at the end in both the success and
        /// the failure paths. When a location picker is pushed, this method returns before the user
        /// chooses, so the unlock at the end runs while the picker is showing.
        /// </summary>
        private async Task LoginAndRetrieveTasks()
        {
            UIUtils.LockUI(true, Xlt.M("LOGIN_STARTED", "Login in progress"));
            this.HideDebug();

            bool success = await this.m_dataAdapter.Login(this.m_userNameField.Text, this.m_passwordField.Text);

            if (success)
            {
                int pageNo = 1;
                int pageSize = 100;

                // Asks for page 1 with a page size of 100, so that FindLocationCodeForId can name
                // the locations in the picker that follows.
                await this.m_dataAdapter.GetUserLocationCodes(pageNo, pageSize);
                await this.ChooseLocationAndRetrieveTasks();
            }
            else
            {
                var message = $"{Xlt.M("LOGIN_ERR_FAILED", "Unable to login")}. {Xlt.M("MSG_TRYAGAIN", "Please try again")}";
                await this.DisplayAlert(Xlt.M("WORD_ALERT", "Alert"), message, Xlt.M("WORD_OK", "Ok"));
            }

            UIUtils.LockUI(false, "");
        }

        /// <summary>
        /// A location list that is null, empty or has one entry goes straight to RetrieveTasks
        /// without setting an active location here. With two or more entries, a picker is built in
        /// which each item's key is the location id and its label shows the code found for that id.
        /// </summary>
        private async Task ChooseLocationAndRetrieveTasks()
        {
            if (this.m_dataAdapter.Data.User.locations != null && 
                this.m_dataAdapter.Data.User.locations.Count > 1)
            {
                List<string> locations = new List<string>(this.m_dataAdapter.Data.User.locations.Count);
                List<SelListItem> locationItems = new List<SelListItem>();
                foreach (long restaurantKey in this.m_dataAdapter.Data.User.locations)
                {
                    string restaurantName = this.m_dataAdapter.FindLocationCodeForId(restaurantKey);
                    locationItems.Add(new SelListItem(restaurantKey, $"{Xlt.M("WORD_RESTAURANT", "Restaurant")} {restaurantName}", $"id: {restaurantKey}"));
                }
                SelListPage selList = new SelListPage(locationItems, Xlt.M("LOGIN_LOCATION_SELECT", "Please select your location"), false);
                selList.ItemSelected += async (sender, e) =>
                {
                    // A null selection gives a null key, and null > 0 is false, so an empty
                    // selection and any key of zero or below are both ignored.
                    if (e.SelectedItem?.Key > 0)
                    {
                        this.m_dataAdapter.SetActiveLocation(e.SelectedItem.Key);
                        await this.RetrieveTasks();
                    }
                };

                Device.BeginInvokeOnMainThread(() =>
                {
                    // The push is posted to the main thread and not awaited, so this method
                    // finishes before the picker is on screen.
                    this.Navigation.PushAsync(selList);
                });
            }
            else
            {
                await this.RetrieveTasks();
            }
        }

        /// <summary>
        /// Requests the routine for the current local date and stores it on the shared data object,
        /// so the TasksPage gets it through the adapter.
        /// </summary>
        private async Task RetrieveTasks()
        {
            Obnolia2Data data = this.m_dataAdapter.Data;
            Obnolia2DailyRoutine dailyRoutine = await this.m_dataAdapter.GetDailyRoutine(DateTime.Now);
            data.Routine = dailyRoutine;

            // Show Routines Page
            if (this.m_dataAdapter.Data.Routine != null)
            {
                // Unlocks the UI before the push because the lock taken in LoginAndRetrieveTasks
                // is still in place on the direct path; on the picker path this call has no lock
                // to release.
                UIUtils.LockUI(false, "");

                this.HideDebug();

                TasksPage page = new TasksPage(this.m_dataAdapter);
                await this.Navigation.PushAsync(page);
            }
            else
            {
                // A null routine keeps the user on the login page with an alert. Login and
                // location state stay in the adapter, so the next button click starts the whole
                // login again.
                var message = $"{Xlt.M("LOGIN_ERR_NOROUTINE", "No routine loaded")}. {Xlt.M("MSG_TRYAGAIN", "Please try again")}.";
                await this.DisplayAlert(Xlt.M("WORD_ALERT", "Alert"), message, Xlt.M("WORD_OK", "Ok"));
            }
        }

        /// <summary>
        /// Checks the Location permission and writes its status to the error label. If the
        /// permission is missing, it explains why, requests it, and reads the result from the
        /// returned dictionary; when the key is absent it checks the status again. It updates the
        /// label again and shows a final alert if the permission is still not granted. Any
        /// exception is reported through UIUtils.ShowError with the value 2000.
        /// </summary>
        async Task VerifyBluetoothPermissions()
        {
            try
            {
                var status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);
                this.ShowLocationPermissionStatus(status == Plugin.Permissions.Abstractions.PermissionStatus.Granted);
                if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                {
                    await Application.Current.MainPage.DisplayAlert("Missing location permission", "In order to use Bluetooth this app needs to be granted the 'Location' permission.\n\nPlease choose 'Allow' when asked.", "OK");

                    var results = await Plugin.Permissions.CrossPermissions.Current.RequestPermissionsAsync(Plugin.Permissions.Abstractions.Permission.Location);
                    //Best practice to always check that the key exists
                    if (results.ContainsKey(Plugin.Permissions.Abstractions.Permission.Location))
                    {
                        status = results[Plugin.Permissions.Abstractions.Permission.Location];
                    }
                    else
                    {
                        status = await Plugin.Permissions.CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Location);
                    }

                    this.ShowLocationPermissionStatus(status == Plugin.Permissions.Abstractions.PermissionStatus.Granted);
                    if (status != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
                    {
                        await Application.Current.MainPage.DisplayAlert("Location Permission Denied", "The application will not be able to use Bluetooth.\n\nYou can kill the application, re-launch it and try again.", "OK");
                    }
                }
            }
            catch (Exception ex)
            {
                UIUtils.ShowError($"{Xlt.M("WORD_ERROR", "Error")}: {ex.Message}", 2000);
            }

        }

        private void ShowLocationPermissionStatus(bool isGranted)
        {
            // This post adds a second hop, because ShowError and HideError also post their update
            // to the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (isGranted)
                {
                    this.HideError();
                }
                else
                {
                    var message = Xlt.M("LOGIN_ERR_PERMISSIONS", "App permission to use Bluetooth/Location not granted");
                    this.ShowError($"{Xlt.M("WORD_ERROR", "Error")}: {message}");
                }
            });
        }

        /// <summary>
        /// Fills the remember-me switch from the stored settings and fills the credentials only
        /// when that switch is on; otherwise both fields are cleared. FirstTimeInitialization runs
        /// last, after the fields have been filled.
        /// </summary>
        private void LoadSettings()
        {
            AppCache.LoadSettings();
            
            // Login
            this.m_rememberMeCheckbox.IsToggled = AppCache.Settings.RememberMe;
            
            if (this.m_rememberMeCheckbox.IsToggled)
            {
                this.m_userNameField.Text = AppCache.Settings.UserName;
                // SaveSettings stores the password encrypted, so it is decrypted for the field.
                this.m_passwordField.Text = CryptUtils.DecryptString(AppCache.Settings.Password);
            }
            else
            {
                this.m_userNameField.Text = string.Empty;
                this.m_passwordField.Text = string.Empty;
            }

            // Check for firstrun
            this.FirstTimeInitialization();
        }

        private void FirstTimeInitialization()
        {
            // The flag is cleared and saved in the same block, so this runs only until the first
            // successful save.
            if (AppCache.Settings.FirstRun == true)
            {
                AppCache.Settings.FirstRun = false;

                // Default UIScale for tablet
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    // Tablets start with a UI scale of 1.25; other devices keep whatever scale the
                    // settings already hold.
                    AppCache.Settings.UiScale = 1.25;
                }

                AppCache.Settings.UserName = string.Empty;
                AppCache.Settings.Password = string.Empty;
                AppCache.SaveSettings();
            }
        }

        /// <summary>
        /// Stores the switch state along with the user name and the encrypted password;
        /// LoadSettings later uses the switch to decide whether to fill the fields.
        /// </summary>
        private void SaveSettings()
        {
            AppCache.Settings.RememberMe = this.m_rememberMeCheckbox.IsToggled;
            AppCache.Settings.UserName = this.m_userNameField.Text;
            AppCache.Settings.Password = CryptUtils.EncryptString(this.m_passwordField.Text);
            AppCache.SaveSettings();
        }

        private void InternalTests1()
        {
            // This sets the app-wide setting to Fahrenheit before the parameters below read it, so
            // the probe page opens showing Fahrenheit.
            AppCache.Settings.UseCelsius = false;
            string testProduct = "Test item";

            // The Celsius limits (5 to 15) and Fahrenheit limits (60 to 70) are given separately,
            // and ForceIndependentTempUnits is set with them.
            TempProbe.TempProbeParameters probeSettings = new TempProbe.TempProbeParameters
            {
                ProbeType = AppCache.Settings.ProbeType,
                MinTemperature = 5,
                MaxTemperature = 15,

                MinTemperatureF = 60,
                MaxTemperatureF = 70,
                ForceIndependentTempUnits = true,

                DemoMode = false,
                LastUsedProbe = AppCache.Settings.LastUsedProbe,

                ProductName = testProduct,
                ProductImageSource = string.Empty,
                ProductImageBytes = null,

                ViewCelsius = AppCache.Settings.UseCelsius,
                ShowBattery = true,

                ColorTempOk = Obnolia2Resources.GetThermalStateColor(TemperatureUtils.EThermalState.OK),
                ColorTempTooHot = Obnolia2Resources.GetThermalStateColor(TemperatureUtils.EThermalState.TooHot),
                ColorTempTooCold = Obnolia2Resources.GetThermalStateColor(TemperatureUtils.EThermalState.TooCold),
                ColorTempUnknown = Obnolia2Resources.GetThermalStateColor(TemperatureUtils.EThermalState.NA),

                AllowManualInput = true,
            };

            TempProbeBnPage page = new TempProbeBnPage(probeSettings);
            page.Complete += (s1, e1) =>
            {
                // Probe address, battery level and chosen unit are saved before the result is
                // checked, so they are stored for every result, including Empty and any other
                // value.
                AppCache.PersistProbeState(e1.ProbeAddress, e1.BatteryLevel, e1.ViewCelsius);

                switch (e1.Accepted)
                {
                    case TempProbe.TempProbeResultEventArgs.EProbeResult.Accepted:
                        {
                            float temp = e1.Temperature;
                            // Range is judged in the unit the user ended on, which the event
                            // reports. For example, a reading of 65 with ViewCelsius false is
                            // checked against the Fahrenheit range of 60 to 70.
                            TemperatureUtils.EThermalState thermalState = probeSettings.IsInRange(temp, e1.ViewCelsius);

                            var formattedTemp = TemperatureUtils.GetTemperatureLabel(temp, e1.ViewCelsius, false, "empty", "missed");
                            this.ShowDebug($"Measured: {formattedTemp}  ({thermalState})   View Celsius: {e1.ViewCelsius}");
                        }
                        break;

                    case TempProbe.TempProbeResultEventArgs.EProbeResult.Empty:
                        {
                            UIUtils.Toast("Empty", 1000, null);
                        }
                        break;

                    default:
                        break;
                }
            };

            Device.BeginInvokeOnMainThread(() =>
            {
                // Pushed on the main thread without awaiting it; the Complete handler above runs
                // when the probe page raises its result.
                this.Navigation.PushAsync(page);
            });
        }

        private void InternalTests2()
        {
        }
    }
}
