/*
 * Checks that changes in the Settings screen are written as soon as they are made, by reloading
 * AppCache settings from disk in the middle of the test and checking each value. Dispose also sets
 * the language back to English and applies it, so the French text chosen here does not reach later
 * tests that look for English text.
 */
using System;
using EldeLio.AppUtils;
using EldeLio.TempProbe;
using Xunit;

namespace Tests.ValvoTec
{
    [Collection("StandIn")]
    public class SettingsTests : IDisposable
    {
        private readonly AppRun m_app = new AppRun();

        public void Dispose()
        {
            m_app.Dispose();
            // Runs after every test, even a failed one, because xUnit disposes each test instance.
            AppCache.Settings.LanguageCode = global::EldeLio.Models.AdminObjects.ELanguage.English;
            global::ValvoTec.Obnolia2Lang.ApplyLanguage(AppCache.Settings.LanguageCode);
        }

        private static void OpenSettings()
        {
            Ui.Do("menu 1");
            // "1" picks the first menu entry, which opens Settings.
            Ui.Do("1");
            Ui.WaitFor("==== Settings ====");
        }

        [Fact]
        public void LanguageUnitsScaleProbeAndEnvironmentAreSavedAtOnce()
        {
            m_app.Start();
            OpenSettings();
            // Units and probe model change with one tap, while UI scale and environment open a
            // list and need back to return.
            Ui.Tap("Temperature units");
            Ui.WaitFor("| °F");
            Ui.Tap("Temperature probe model");
            Ui.WaitFor("| Smart");
            Ui.Tap("UI scale");
            Ui.WaitFor("125%");
            Ui.Tap("125%");
            Ui.Do("back");
            Ui.WaitFor("| 125%");
            Ui.Tap("Environment");
            Ui.Tap("Demo1");
            Ui.Do("back");
            Ui.WaitFor("| Demo1");

            // Reloading from the file shows that each change was saved without a separate save
            // step.
            AppCache.LoadSettings();
            Assert.False(AppCache.Settings.UseCelsius);
            Assert.True(AppCache.Settings.TempUnitsChanged);
            Assert.Equal(ETempProbeType.SmartKType, AppCache.Settings.ProbeType);
            Assert.Equal(1.25, AppCache.Settings.UiScale);
            // Demo1 is stored as "4" under the Obnolia2Environment custom key; "" is the fallback
            // when the key is missing.
            Assert.Equal("4", AppCache.Settings.GetCustomSettings("Obnolia2Environment", ""));

            // One tap switches the language to French, so the login button reads "(Connexion)" and
            // the beta-environment warning is shown in French.
            Ui.Tap("Language");
            Ui.WaitFor("Langue | Langue préférée | Français");
            Ui.Do("back");
            Ui.WaitFor("(Connexion)");
            Assert.Contains("Demo1", Ui.Text);
            Assert.Contains("Attention, un environnement bêta est choisi dans les paramètres.", Ui.Text);
        }
    }
}
