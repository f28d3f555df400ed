/*
 * Reads the stored Id, asks BindEnggAcceptComplaintGrid for that user's rows and unwraps them in
 * two passes, because Data carries the table as JSON text. Each row is added to the bindable
 * collection. Any failure, including a non-success status, is only written to the console, so a
 * bound list just stays empty.
 */
using MauiApp1.Models;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;

namespace MauiApp1.MVVM
{
    /// <summary>
    /// Complaints assigned to the signed-in engineer and waiting to be accepted, loaded once when
    /// the view model is built.
    /// </summary>
    public class EnggAcceptComViewModel : BindableObject
    {
        public ObservableCollection<EnggAcceptComplaint> Acceptcomplaint { get; } = new ObservableCollection<EnggAcceptComplaint>();

        private readonly HttpClient _httpClient = new HttpClient();

        public EnggAcceptComViewModel()
        {
            // Not awaited, so the constructor returns before any rows arrive and the collection
            // fills in later.
            LoadAcceptComplaint();
        }

        private async void LoadAcceptComplaint()
        {
            var userId = Preferences.Get("Id", "User");
            var apiUrl = $"{Client.ApiService.BaseUrl}/API/BindEnggAcceptComplaintGrid?UserID={userId}";

            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync(apiUrl);
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception($"API Error: {response.StatusCode}");
                }
                string json = await response.Content.ReadAsStringAsync();
                var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                var outerResponse = JsonSerializer.Deserialize<OuterResponseEnggAcceptComplaint>(json, options);
                // A null Data adds nothing, and a null Table below is treated as an empty list.
                if (outerResponse?.Data != null)
                {
                    var apiResponse = JsonSerializer.Deserialize<ApiResponseEnggAcceptComplaint>(outerResponse.Data, options);
                    foreach (var item in apiResponse?.Table ?? new List<EnggAcceptComplaint>())
                    {
                        Acceptcomplaint.Add(item);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error fetching complaints to accept: " + ex.Message);
            }
        }
    }
}
