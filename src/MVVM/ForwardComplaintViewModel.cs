/*
 * Loads the current user's pending complaints into a bindable list, with a selected complaint for
 * the view. The constructor creates the list and starts the request without awaiting it. The user
 * id comes from stored preferences and goes into the query string. The reply is an envelope whose
 * Data string holds JSON with a Table array. Unlike the other loaders in these view models, this
 * one clears and refills the existing collection in place, so the ForwardComplaint property keeps
 * the same instance.
 */
using MauiApp1.Models;
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;

namespace MauiApp1.MVVM
{
    public class ForwardComplaintViewModel : BindableObject
    {
        private ObservableCollection<ForwardComplaint> _ForwardComplaint;
        private ForwardComplaint _selectedForwardComplaint;

        public ObservableCollection<ForwardComplaint> ForwardComplaint
        {
            get => _ForwardComplaint;
            set
            {
                _ForwardComplaint = value;
                OnPropertyChanged(nameof(ForwardComplaint));
            }
        }

        public ForwardComplaint SelectedForwardComplaint
        {
            get => _selectedForwardComplaint;
            set
            {
                _selectedForwardComplaint = value;
                OnPropertyChanged(nameof(SelectedForwardComplaint));
            }
        }

        private readonly HttpClient _httpClient = new HttpClient();

        public ForwardComplaintViewModel()
        {
            ForwardComplaint = new ObservableCollection<ForwardComplaint>();
            LoadForwardComplaint();
        }

        private async void LoadForwardComplaint()
        {
            // get user id from Preferences
            var userId = Preferences.Get("Id", "User");
            // If no Id is stored, Preferences.Get returns the default "User", and that text is
            // sent as UserID.
            var apiUrl = $"{Client.ApiService.BaseUrl}/API/BindPendingComplaintGrid?UserID={userId}";

            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string json = await response.Content.ReadAsStringAsync();
                    var outerResponse = JsonSerializer.Deserialize<OuterResponseForwardComplaint>(
                        json,
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true }
                    );

                    if (outerResponse?.Data != null)
                    {
                        var apiResponse = JsonSerializer.Deserialize<ApiResponseForwardComplaint>(
                            outerResponse.Data,
                            new JsonSerializerOptions { PropertyNameCaseInsensitive = true }
                        );

                        // With a null Table the current items are kept rather than cleared. An
                        // empty Table array, by contrast, does empty the list.
                        if (apiResponse?.Table != null)
                        {
                            // Clear and each Add raise their own CollectionChanged, so a bound
                            // list updates item by item; three rows give one Reset followed by
                            // three Add notifications.
                            ForwardComplaint.Clear();

                            foreach (var item in apiResponse.Table)
                            {
                                ForwardComplaint.Add(item);
                            }

                            return;
                        }
                    }
                }
                else
                {
                    throw new Exception($"API Error: {response.StatusCode}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error fetching complaint categories: " + ex.Message);
            }
        }
    }
}
