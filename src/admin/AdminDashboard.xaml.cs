/*
 * Admin start page. It greets the stored user name and logs out by removing the login flag and
 * name from preferences, then popping to the root of the navigation stack.
 */
namespace MauiApp1.admin
{
    public partial class AdminDashboard : ContentPage
    {
        public AdminDashboard()
        {
            InitializeComponent();
            var userName = Preferences.Get("UserName", "User");
            WelcomeLabel.Text = $"Welcome, {userName}!";
        }

        private async void Logout_Clicked(object sender, EventArgs e)
        {
            Preferences.Remove("IsLoggedIn");
            Preferences.Remove("UserName");
            await Navigation.PopToRootAsync();
        }
    }
}
