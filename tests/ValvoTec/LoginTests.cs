/*
 * Covers the login page. Each test starts its own AppRun as a fresh install and checks the title,
 * environment and menu text. Other tests check the refusal of empty fields and a wrong password,
 * the location choice for a user with several locations, remember-me across a restart, and the
 * tools the menu offers before sign-in. Start runs inside each test instead of the constructor, so
 * a test can pass its own arguments and restart the app.
 */
using System;
using EldeLio.AppUtils;
using Xunit;

namespace Tests.ValvoTec
{
    [Collection("StandIn")]
    public class LoginTests : IDisposable
    {
        private readonly AppRun m_app = new AppRun();

        public void Dispose()
        {
            m_app.Dispose();
        }

        [Fact]
        public void StartsOnTheLoginPageWithVersionAndEnvironment()
        {
            m_app.Start();
            Assert.Contains("ValvoTec v.1.0.0", Ui.Text);
            Assert.Contains("Production", Ui.Text);
            Assert.Contains("[m1 Menu]", Ui.Text);
        }

        [Fact]
        public void SignInRefusesEmptyFieldsAndAWrongPasswordThenOpensTheTaskList()
        {
            m_app.Start();
            Ui.Tap("(Login)");
            Ui.WaitFor("User name and Password are required");
            // "1" closes each error dialog before the next attempt.
            Ui.Do("1");
            m_app.SignIn("cook", "wrong");
            Ui.WaitFor("Unable to login");
            Ui.Do("1");
            m_app.SignIn("cook", "cook-pass");
            Ui.WaitFor("STORE-101 - Current Tasks");
            Assert.Contains("Cold Holding Unit", Ui.Text);
            Assert.Contains("Automated Equipment", Ui.Text);
            Assert.DoesNotContain("Cleaning", Ui.Text);
        }

        [Fact]
        public void ALocationIsPickedWhenTheUserHasSeveral()
        {
            m_app.Start();
            m_app.SignIn("manager", "manager-pass");
            Ui.WaitFor("Please select your location");
            Assert.Contains("Restaurant STORE-102", Ui.Text);
            Ui.Tap("Restaurant STORE-102");
            Ui.WaitFor("STORE-102 - Current Tasks");
        }

        [Fact]
        public void RememberMeKeepsTheCredentialsAcrossARestart()
        {
            m_app.Start();
            // The remember-me switch is found by its "switch off" label and turned on before
            // signing in.
            Ui.Do("toggle " + Ui.Num("switch off"));
            m_app.SignIn("cook", "cook-pass");
            Ui.WaitFor("Current Tasks");
            // The password must not be kept in the settings as typed.
            Assert.NotEqual("cook-pass", AppCache.Settings.Password);
            // The restart keeps the settings file, so the user name comes back filled in and a
            // single Login tap signs in.
            m_app.Start(forgetSettings: false);
            Assert.Contains("[Enter user name: cook]", Ui.Text);
            Ui.Tap("(Login)");
            Ui.WaitFor("STORE-101 - Current Tasks");
        }
    

        [Fact]
        public void TheMenuOpensTheQualityTestQuickTempAndCalibration()
        {
            m_app.Start();
            // Each tool returns to the login page: Quick temp after Accept, Calibration after
            // back, and the quality test after Cancel.
            Ui.Do("menu 1");
            Ui.Do("Quick temp");
            Ui.WaitFor("Expected: any temperature");
            Ui.WaitFor("3.4°C");
            Ui.Tap("(Accept)");
            Ui.WaitFor("(Login)");
            Ui.Do("menu 1");
            Ui.Do("Calibration");
            Ui.WaitFor("Put the probe in ice water (0 °C)");
            Ui.Do("back");
            Ui.WaitFor("(Login)");
            Ui.Do("menu 1");
            Ui.Do("Bluetooth quality test");
            Ui.WaitFor("Test in progress, remaining:");
            Ui.Tap("(Cancel)");
            Ui.WaitFor("(Login)");
        }
    }
}
