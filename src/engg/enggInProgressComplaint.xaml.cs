/*
 * Engineer page that greets the stored user name. Tapping a ForwardComplaint row stores its number
 * under "ComplaintID" and opens enggComplaintSolved; the home button pushes a new enggDashboard.
 */
using MauiApp1.Models;
namespace MauiApp1.engg;

public partial class enggInProgressComplaint : ContentPage
{
	public enggInProgressComplaint()
	{
		InitializeComponent();
		var UserName = Preferences.Get("UserName", "User");
		Logininfo.Text = $"Welcome, {UserName}!";
	}

	private async void Button_Home_Clicked(object sender, EventArgs e)
	{
		// Pushes a new dashboard instead of popping, so each trip home adds one more page to the
		// navigation stack.
		await Navigation.PushAsync(new enggDashboard());
	}

	private async void engginprocess_ItemTapped(object sender, ItemTappedEventArgs e)
	{
		if (e.Item is not ForwardComplaint tappedComplaint) return;

		// enggComplaintSolved reads the complaint number back as a string.
		Preferences.Set("ComplaintID", Convert.ToString(tappedComplaint.ComplaintID));
		((ListView)sender).SelectedItem = null;
		await Navigation.PushAsync(new enggComplaintSolved());
	}
}
