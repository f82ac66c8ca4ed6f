/*
 * Lists sites bound to a SitesListViewModel and plots the geolocated sites from its CurrentItems
 * on a Leaflet map hosted in a WebView2 control. The view follows DataContext changes and
 * subscribes to the view model's PropertyChanged event. While the map is visible, it calls
 * UpdateMap when the item count or the visibility flag changes. UpdateMap creates the WebView2
 * core once, then builds a complete HTML page with one marker per site and navigates to it. Files
 * dropped onto the control are passed to the view model.
 */
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using DRADETO.ERP.UI.Desktop.ViewModels;
using Microsoft.Web.WebView2.Core;
using DRADETO.ERP.Shared.Model;
using System.Text;
using System.Globalization;
using System.Net;
using System.Web;

namespace DRADETO.ERP.UI.Desktop.Views;

/// <summary>
/// Interaction logic for The Sites's ListView
/// </summary>
public partial class SitesListView : UserControl
{
    #region Private Fields

    /// <summary>
    /// Set after the WebView2 core is created, so later refreshes skip the environment setup and
    /// only navigate.
    /// </summary>
    private bool _isMapInitialized = false;
    /// <summary>
    /// Kept so that the handler can be detached from the previous view model when the DataContext
    /// is replaced.
    /// </summary>
    private SitesListViewModel? _viewModel;

    #endregion Private Fields

    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SitesListView"/> class.
    /// </summary>
    public SitesListView()
    {
        this.InitializeComponent();
        this.DataContextChanged += OnDataContextChanged;
    }

    #endregion Public Constructors

    #region Private Methods

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Unsubscribing first stops a replaced view model from still redrawing this view's map.
        if (_viewModel != null)
        {
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
        }

        // A DataContext of any other type leaves the field null, which disables all map updates.
        _viewModel = DataContext as SitesListViewModel;

        if (_viewModel != null)
        {
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            // Draws right away, because the handler only reacts to later property changes.
            if (_viewModel.IsMapVisible)
            {
                UpdateMap();
            }
        }
    }

    private void OnViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (_viewModel != null && _viewModel.IsMapVisible)
        {
            // Any other property change is ignored, and nothing is drawn while the map is hidden.
            if (e.PropertyName == nameof(SitesListViewModel.TotalItemsCount) || e.PropertyName == nameof(SitesListViewModel.IsMapVisible))
            {
                UpdateMap();
            }
        }
    }

    private async void UpdateMap()
    {
        if (_viewModel == null || MapWebView == null) return;

        // Sites that lack either coordinate are dropped, so three sites, one of them without a
        // Longitude, give two markers.
        var sites = _viewModel.CurrentItems?.Where(s => s.Latitude.HasValue && s.Longitude.HasValue).ToList();

        // When CurrentItems is null or no site has coordinates, the overlay is shown in place of
        // the map.
        if (sites == null || !sites.Any())
        {
            MapWebView.Visibility = Visibility.Collapsed;
            NoCoordinatesOverlay.Visibility = Visibility.Visible;
            return;
        }

        MapWebView.Visibility = Visibility.Visible;
        NoCoordinatesOverlay.Visibility = Visibility.Collapsed;

        try
        {
            if (!_isMapInitialized)
            {
                var env = await CoreWebView2Environment.CreateAsync(null, null, new CoreWebView2EnvironmentOptions
                {
                    AdditionalBrowserArguments = "--user-agent=\"DRADETO-ERP-DesktopApp/1.0\""
                });
                // NavigateToString needs an initialized CoreWebView2, so this await must finish
                // before navigation.
                await MapWebView.EnsureCoreWebView2Async(env);
                _isMapInitialized = true;
            }

            StringBuilder markersJs = new StringBuilder();
            foreach (var site in sites)
            {
                // Names are HTML-encoded here, and the whole popup is JavaScript-string-encoded
                // below, so quotes or line breaks cannot close the single-quoted literal. A null
                // name falls back to "Site".
                string popup = $"<b>{WebUtility.HtmlEncode(site.Nom_Site ?? "Site")}</b><br/>{WebUtility.HtmlEncode(site.NomClient ?? "")}";
                // The invariant culture keeps a decimal point: under a French culture, 45.5 would
                // print as "45,5" and split into two array numbers.
                markersJs.AppendLine($@"
                        var m = L.marker([{site.Latitude!.Value.ToString(CultureInfo.InvariantCulture)}, {site.Longitude!.Value.ToString(CultureInfo.InvariantCulture)}])
                            .addTo(map)
                            .bindPopup('{HttpUtility.JavaScriptStringEncode(popup)}');
                        markers.push(m.getLatLng());
                    ");
            }

            // The first site only sets the starting view, which the script then refits.
            var first = sites.First();
            string initLat = first.Latitude!.Value.ToString(CultureInfo.InvariantCulture);
            string initLon = first.Longitude!.Value.ToString(CultureInfo.InvariantCulture);

            // With two or more markers, the script fits the bounds with 50-pixel padding. With
            // exactly one, it zooms to level 15. Braces are doubled to escape the interpolated
            // string.
            string html = $@"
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
        var map = L.map('map').setView([{initLat}, {initLon}], 10);
        L.tileLayer('https://{{s}}.tile.openstreetmap.org/{{z}}/{{x}}/{{y}}.png', {{
            attribution: '© OpenStreetMap contributors',
            referrerPolicy: 'no-referrer-when-downgrade'
        }}).addTo(map);
        
        var markers = [];
        
        {markersJs}
        
        if (markers.length > 1) {{
            var bounds = L.latLngBounds(markers);
            map.fitBounds(bounds, {{ padding: [50, 50] }});
        }} else if (markers.length === 1) {{
            map.setView(markers[0], 15);
        }}
    </script>
</body>
</html>";

            // Replaces the whole page, so each refresh reloads the tiles and markers.
            MapWebView.NavigateToString(html);
        }
        catch (Exception)
        {
            // Silently ignore map loading errors
        }
    }

    #endregion Private Methods

    #region Drag and Drop

    private void UserControl_DragOver(object sender, DragEventArgs e)
    {
        // Only file drops are marked as handled with a Copy effect, and other data is left alone.
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            e.Effects = DragDropEffects.Copy;
            e.Handled = true;
        }
    }

    private void UserControl_Drop(object sender, DragEventArgs e)
    {
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

            // The drop is ignored unless the DataContext is a SitesListViewModel.
            if (DataContext is SitesListViewModel vm)
            {
                vm.AddFilesDropped(files);
            }
        }
    }
    #endregion Drag and Drop
}
