using ZalveRix.Obnolia2;
using Xamarin.Forms;

namespace ValvoTec
{
    public partial class App : Xamarin.Forms.Application
    {
        public App()
        {
            InitializeComponent();

            // Wrapping the login page in a NavigationPage lets later pages be pushed onto a
            // navigation stack.
            MainPage = new NavigationPage(new LoginPage()); 
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
