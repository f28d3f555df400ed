/*
 * Starts the app on a LoginPage wrapped in a NavigationPage, with that page's navigation bar
 * hidden.
 */
using SignInAndSignUpUI.Handlers;

namespace MauiApp1
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            var navPage = new LoginPage();
            NavigationPage.SetHasNavigationBar(navPage, false);
            MainPage = new NavigationPage(navPage);
            
        }
    }
}
