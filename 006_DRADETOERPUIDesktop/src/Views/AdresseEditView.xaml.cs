/*
 * Shows the address edit window and, when its map tab is selected, draws the address's coordinates
 * on an embedded web map. The handler reads latitude, longitude and title from the view model's
 * edited item, sets up the WebView2 browser once, then builds a Leaflet page using OpenStreetMap
 * tiles and loads it as a string.
 */
using System;
using System.Net;
using System.Text.Json;
using System.Windows;
using DRADETO.ERP.UI.Desktop.ViewModels;
using HandyControl.Controls;
using Microsoft.Web.WebView2.Core;

namespace DRADETO.ERP.UI.Desktop.Views
{
    /// <summary>
    /// Interaction logic for AdresseEditView.xaml
    /// </summary>
    public partial class AdresseEditView : HandyControl.Controls.Window
    {
        /// <summary>
        /// Set only after the WebView2 core is created successfully, so a start that fails is tried
        /// again on the next tab selection.
        /// </summary>
        private bool _isMapInitialized = false;
        
        public AdresseEditView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs on every selection of the tab and rebuilds the page each time, so the map follows
        /// the current coordinates.
        /// </summary>
        private async void TabItem_Selected(object sender, RoutedEventArgs e)
        {
            if (DataContext is AdresseEditViewModel vm)
            {
                // Both coordinates must be present; if either is missing, no page is loaded.
                if (vm.ItemToEdit != null && vm.ItemToEdit.Adresse != null && vm.ItemToEdit.Adresse.Latitude.HasValue && vm.ItemToEdit.Adresse.Longitude.HasValue)
                {
                    var lat = vm.ItemToEdit.Adresse.Latitude.Value;
                    var lng = vm.ItemToEdit.Adresse.Longitude.Value;

                    try
                    {
                        if (!_isMapInitialized)
                        {
                            var env = await CoreWebView2Environment.CreateAsync(null, null, new CoreWebView2EnvironmentOptions
                            {
                                AdditionalBrowserArguments = "--user-agent=\"DRADETO-ERP-DesktopApp/1.0\""
                            });
                            await MapWebView.EnsureCoreWebView2Async(env);
                            _isMapInitialized = true;
                        }

                        // HTML-encoded because the popup renders markup, then serialized into a
                        // quoted JavaScript string; a null title becomes "Adresse".
                        string popupLiteral = JsonSerializer.Serialize(WebUtility.HtmlEncode(vm.ItemToEdit.Adresse.Titre ?? "Adresse"));

                        // Doubled braces emit literal braces for the CSS, the script and the tile
                        // URL template; coordinates use the invariant culture so 48.85 is never
                        // written as 48,85 under a French culture, which would break the array.
                        // The map opens at zoom 15.
                        string mapHtml = $@"
<!DOCTYPE html>
<html>
<head>
    <meta charset='utf-8' />
    <meta name='viewport' content='width=device-width, initial-scale=1.0'>
    <link rel='stylesheet' href='https://unpkg.com/leaflet@1.9.4/dist/leaflet.css'/>
    <script src='https://unpkg.com/leaflet@1.9.4/dist/leaflet.js'></script>
    <style>
        html, body, #map {{ height: 100%; margin: 0; padding: 0; }}
    </style>
</head>
<body>
    <div id='map'></div>
    <script>
        var map = L.map('map').setView([{lat.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {lng.ToString(System.Globalization.CultureInfo.InvariantCulture)}], 15);
        L.tileLayer('https://{{s}}.tile.openstreetmap.org/{{z}}/{{x}}/{{y}}.png', {{
            attribution: '© OpenStreetMap contributors',
            referrerPolicy: 'no-referrer-when-downgrade'
        }}).addTo(map);
        L.marker([{lat.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {lng.ToString(System.Globalization.CultureInfo.InvariantCulture)}]).addTo(map)
            .bindPopup({popupLiteral})
            .openPopup();
    </script>
</body>
</html>";
                        MapWebView.NavigateToString(mapHtml);
                    }
                    catch (Exception)
                    {
                        // Handle or ignore WebView errors silently if runtime isn't installed
                    }
                }
            }
        }
    }
}
