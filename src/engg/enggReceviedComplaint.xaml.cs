/*
 * A MAUI page that greets the engineer by the saved user name and lets them tap a listed complaint
 * to mark it 'In Process' after a confirmation prompt. On confirmation the complaint id is posted
 * as JSON to the UpdateComplaintStatus endpoint. On success a fresh instance of this same page is
 * pushed; otherwise the status code or exception message is shown in an alert.
 */
using MauiApp1.MVVM;
using MauiApp1.Models;
using Microsoft.Maui.Storage;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
namespace MauiApp1.engg;

public partial class enggReceviedComplaint : ContentPage
{
	bool _isPanelTranslated;
	/// <summary>
	/// Created per page instance, so each page pushed after an update creates its own client.
	/// </summary>
	private readonly HttpClient _httpClient;
	public enggReceviedComplaint()
	{
		InitializeComponent();
		// Falls back to "User" when no name has been saved.
		var UserName = Preferences.Get("UserName", "User");
		_httpClient = new HttpClient();
		Logininfo.Text = $"Welcome, {UserName}!";
	}

	private async void Button_Home_Clicked(object sender, EventArgs e)
	{
		await Navigation.PushAsync(new enggDashboard());
	}

	private async void enggrec_ItemTapped(object sender, ItemTappedEventArgs e)
	{
		if (e.Item == null) return;

		// Get the tapped ticket
		var tappedComplaint = e.Item as EnggAcceptComplaint;

		if (tappedComplaint == null) return;

		bool isConfirmed = await App.Current.MainPage.DisplayAlert(
			"Confirmation",
			"Do you want to mark the complaint as 'In Process'?",
			"Yes",
			"No");

		if (isConfirmed)
		{
			// Update the complaint status if confirmed
			await UpdateComplaintStatusAsync(tappedComplaint.ComplaintID);
		}

		// Deselect the item
		((ListView)sender).SelectedItem = null;
	}

	public async Task UpdateComplaintStatusAsync(int complaintId)
	{
		var ID = Convert.ToString(complaintId);
		if (string.IsNullOrWhiteSpace(ID)) return;

		try
		{
			// The id is sent as a string; for example, 42 is serialized as {"id":"42"}.
			var payload = new
			{
				id = ID
			};

			// Serialize the object to JSON
			var json = Newtonsoft.Json.JsonConvert.SerializeObject(payload);
			var content = new StringContent(json, Encoding.UTF8, "application/json");

			var url = $"{Client.ApiService.BaseUrl}/API/UpdateComplaintStatus";

			// Send POST request
			var response = await _httpClient.PostAsync(url, content);

			if (response.IsSuccessStatusCode)
			{
				// Parse the response
				var responseContent = await response.Content.ReadAsStringAsync();
				var dataResponse = JsonDocument.Parse(responseContent);

				// Pushes a new copy of this page on top of the current one rather than returning
				// to it.
				await Navigation.PushAsync(new enggReceviedComplaint());
			}
			else
			{
				await DisplayAlert("Error", $"Complaint not updated: {response.StatusCode}", "OK");
			}
		}
		catch (Exception ex)
		{
			await DisplayAlert("Error", ex.Message, "OK");
		}
	}
}
