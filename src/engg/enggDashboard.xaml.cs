/*
 * Engineer home page that greets the saved user name, pushes a fresh page for each button, and on
 * logout clears the stored login keys before returning to the first page.
 */
using Microsoft.Maui.Storage;

namespace MauiApp1.engg
{
    public partial class enggDashboard : ContentPage
    {
        public enggDashboard()
        {
            InitializeComponent();

            // Falls back to "User" when no UserName key is stored.
            var userName = Preferences.Get("UserName", "User");

            WelcomeLabel.Text = $"Welcome, {userName}!";
        }

        private async void AcceptComplaint_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new enggReceviedComplaint());
        }

        private async void ComplaintAction_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new enggInProgressComplaint());
        }

        private async void ProfileUpdate_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new enggProfileUpdate());
        }

        private async void Logout_Clicked(object sender, EventArgs e)
        {
            // Both keys go before popping, so the saved login state no longer holds the flag or
            // name.
            Preferences.Remove("IsLoggedIn");
            Preferences.Remove("UserName");
            // Discards every page pushed above the first one on this navigation stack.
            await Navigation.PopToRootAsync();
        }
    }
}
