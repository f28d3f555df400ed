/*
 * Holds a bindable list of firms and the selected one, loaded from the firm dropdown endpoint. The
 * constructor sets an empty list and starts the load without awaiting it. When the response
 * arrives, the decoded firms replace the collection, and the setter's PropertyChanged makes bound
 * pickers refresh. Errors are logged to the console and leave the empty list in place.
 */
using MauiApp1.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Text.Json;

namespace MauiApp1.MVVM
{
    public class FirmNameViewModel : BindableObject
    {
        private ObservableCollection<FirmName> _firmName;
        private FirmName _selectedFirmName;

        public ObservableCollection<FirmName> FirmName
        {
            get => _firmName;
            set
            {
                _firmName = value;
                OnPropertyChanged(nameof(FirmName));
            }
        }

        public FirmName SelectedFirmName
        {
            get => _selectedFirmName;
            set
            {
                _selectedFirmName = value;
                // Raised on every assignment, even when the same firm is selected again.
                OnPropertyChanged(nameof(SelectedFirmName));
            }
        }

        private readonly HttpClient _httpClient = new HttpClient();

        public FirmNameViewModel()
        {
            FirmName = new ObservableCollection<FirmName>();
            LoadFirmName();
        }

        private async void LoadFirmName()
        {
            var apiUrl = $"{Client.ApiService.BaseUrl}/API/GetFirmDropdown";
            try
            {
                HttpResponseMessage response = await _httpClient.GetAsync(apiUrl);
                if (response.IsSuccessStatusCode)
                {
                    string json = await response.Content.ReadAsStringAsync();
                    var outerResponse = JsonSerializer.Deserialize<OuterResponseFirmName>(
                        json,
                        new JsonSerializerOptions { PropertyNameCaseInsensitive = true }
                    );
                    // Data is a JSON string that needs a second deserialization into the Table
                    // wrapper. If Data is absent, the method ends without changing the list.
                    if (outerResponse?.Data != null)
                    {
                        var apiResponse = JsonSerializer.Deserialize<ApiResponseFirmName>(
                            outerResponse.Data,
                            new JsonSerializerOptions { PropertyNameCaseInsensitive = true }
                        );
                        // A null Table gives an empty list, so this step never assigns null.
                        FirmName = new ObservableCollection<FirmName>(
                            apiResponse?.Table ?? new List<FirmName>()
                        );
                        return;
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
