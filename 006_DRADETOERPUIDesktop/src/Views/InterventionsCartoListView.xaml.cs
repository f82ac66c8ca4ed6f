/*
 * Shows a list of sites next to a Leaflet map hosted in WebView2 and keeps the two in sync. When
 * the DataContext becomes an InterventionsCartoListViewModel, the view listens to its
 * PropertyChanged. A change in TotalItemsCount regenerates the whole HTML page, with one marker
 * per located site. A change in SelectedItem runs selectMarker on the page already loaded.
 * Clicking a marker posts a JSON message back, which selects the matching site and scrolls the
 * list to it, while a flag keeps that selection from echoing back into the page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

using DRADETO.ERP.Shared.Model;
using Microsoft.Web.WebView2.Core;

using DRADETO.ERP.UI.Desktop.ViewModels;
using System.Linq;
using System.Text;
using System.ComponentModel;
using DRADETO.ERP.Shared.Constants;
using static DRADETO.ERP.Shared.Enums;
using System.Globalization;

namespace DRADETO.ERP.UI.Desktop.Views
{
    public partial class InterventionsCartoListView : UserControl
    {
        #region Fields
        /// <summary>
        /// Set only after the WebView2 core is ready and the message handler is attached; until
        /// then selection scripts are skipped.
        /// </summary>
        private bool _isMapInitialized;
        /// <summary>
        /// Holds the single initialization run so that overlapping UpdateMap calls await the same
        /// task; it is replaced only when it has faulted.
        /// </summary>
        private System.Threading.Tasks.Task _mapInitTask;
        /// <summary>
        /// The view model currently subscribed to, kept so that its handler can be removed when the
        /// DataContext changes.
        /// </summary>
        private InterventionsCartoListViewModel _viewModel;
        /// <summary>
        /// True while a map click is pushing its selection into the view model, so
        /// HighlightSelectedSite does not send it back to the page.
        /// </summary>
        private bool _isUpdatingSelectionFromMap;
        #endregion

        public InterventionsCartoListView()
        {
            InitializeComponent();
            // The view model is picked up on every DataContext change, including the first
            // assignment after construction.
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_viewModel != null)
            {
                // Unsubscribe from the previous view model first, so a replaced one no longer
                // drives this view.
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }

            // Any other DataContext type leaves _viewModel null, and the map is then left as it
            // is.
            _viewModel = DataContext as InterventionsCartoListViewModel;

            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += OnViewModelPropertyChanged;
                // Draw the map at once for the new view model instead of waiting for a property
                // change.
                UpdateMap();
            }
        }

        private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (_viewModel == null)
            {
                return;
            }

            // A change in item count rebuilds the whole page; a selection change only runs a
            // script on the page already loaded.
            if (e.PropertyName == nameof(_viewModel.TotalItemsCount))
            {
                UpdateMap();
            }
            else if (e.PropertyName == nameof(_viewModel.SelectedItem))
            {
                HighlightSelectedSite();
            }
        }

        /// <summary>
        /// Runs selectMarker with the selected site's Id on the loaded page, which opens that
        /// marker's popup and zooms to at least level 13. An Id with no marker does nothing on the
        /// page.
        /// </summary>
        private async void HighlightSelectedSite()
        {
            if (_isUpdatingSelectionFromMap)
            {
                return;
            }

            // Before initialization there is no page to run the script in. UpdateMap instead
            // applies the selection through selectedId when it builds the page.
            if (_viewModel == null || MapWebView == null || !_isMapInitialized)
            {
                return;
            }

            SiteToList? selected = _viewModel.SelectedItem;
            if (selected == null)
            {
                return;
            }

            // The Id is inserted as a plain number literal; selectMarker exists only in the page
            // that UpdateMap generates.
            string script = $"selectMarker({selected.Id});";
            try
            {
                // Script failures are caught, so a page still loading leaves the selection shown
                // as it was.
                await MapWebView.ExecuteScriptAsync(script);
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Handles messages posted by marker click handlers, shaped as { type: 'site_click', id: N
        /// }. Invalid JSON and messages of any other shape are ignored.
        /// </summary>
        private void OnMapWebMessageReceived(object? sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                using var doc = System.Text.Json.JsonDocument.Parse(e.WebMessageAsJson);
                var root = doc.RootElement;
                if (root.TryGetProperty("type", out var typeElement) && typeElement.GetString() == "site_click")
                {
                    if (root.TryGetProperty("id", out var idElement) && idElement.TryGetInt32(out int siteId))
                    {
                        if (_viewModel != null)
                        {
                            // Only sites in CurrentItems can be selected from the map, so clicking
                            // a marker whose site is not in that collection changes nothing.
                            var site = _viewModel.CurrentItems?.FirstOrDefault(s => s.Id == siteId);
                            // Skipping a site that is already selected avoids clearing and
                            // re-adding the same selection.
                            if (site != null && _viewModel.SelectedItem != site)
                            {
                                _isUpdatingSelectionFromMap = true;
                                try
                                {
                                    // Clearing and then adding leaves this site as the only entry
                                    // in SelectedItems.
                                    _viewModel.SelectedItems.Clear();
                                    _viewModel.SelectedItems.Add(site);

                                    // Bonus: on scroll dans la liste pour afficher l'item
                                    ListBox_Sites.ScrollIntoView(site);
                                }
                                finally
                                {
                                    // Reset in finally so that an exception cannot leave the guard
                                    // set and block every later highlight.
                                    _isUpdatingSelectionFromMap = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// Rebuilds the whole map page in four steps: it makes sure WebView2 is initialized,
        /// computes a center, writes JavaScript for each located site, then navigates to the
        /// generated HTML. Errors are caught inside because the method is async void.
        /// </summary>
        private async void UpdateMap()
        {
            // Only sites with both latitude and longitude get markers. This list is taken before
            // any await.
            var sitesToDisplay = _viewModel?.SitesToDisplay?.Where(s => s.Latitude.HasValue && s.Longitude.HasValue).ToList();
            if (_viewModel == null || MapWebView == null)
            {
                return;
            }
            // Every rebuild shows the map and hides the no-coordinates overlay.
            MapWebView.Visibility = Visibility.Visible;
            NoCoordinatesOverlay.Visibility = Visibility.Hidden;
            
            if (!_isMapInitialized)
            {
                try
                {
                    // One shared start: a second call awaits it instead of failing, and both read
                    // the sites loaded meanwhile.
                    if (_mapInitTask == null || _mapInitTask.IsFaulted)
                        _mapInitTask = InitializeMapAsync();
                    // On failure the exception is caught and _isMapInitialized stays false. The
                    // faulted task makes the next call retry.
                    await _mapInitTask;
                    sitesToDisplay = _viewModel.SitesToDisplay?.Where(s => s.Latitude.HasValue && s.Longitude.HasValue).ToList();
                }
                catch (System.Exception) { }
            }

            try
            {
                string centerLat = null;
                string centerLon = null;
                if (sitesToDisplay != null && sitesToDisplay.Count > 0)
                {
                    var center = GetCenter(sitesToDisplay);
                    // GetCenter throws ArgumentException on an empty list, so it is only called
                    // when at least one located site exists.
                    if (center != null)
                    {
                        // Invariant culture keeps '.' as the decimal separator; under a culture
                        // using ',' the number would split the JavaScript array literal into extra
                        // elements.
                        centerLat = center.Item1.ToString(CultureInfo.InvariantCulture);
                        centerLon = center.Item2.ToString(CultureInfo.InvariantCulture);
                    }
                }
                // Collects the icon definitions and then the per-site marker code, which the page
                // inserts after selectMarker is defined.
                StringBuilder sb = new StringBuilder();
                // Icon definitions are written before any marker code, since each marker refers to
                // its icon by the name held in iconName.
                sb.AppendLine(@$"
                    {CartoIcons.Origin_IconDefinition}
                    {CartoIcons.InterventionClocheError_IconDefinition}
                    {CartoIcons.InterventionClocheWarning_IconDefinition}
                    {CartoIcons.InterventionClocheOK_IconDefinition}
                    {CartoIcons.InterventionParatonnerreError_IconDefinition}
                    {CartoIcons.InterventionParatonnerreWarning_IconDefinition}
                    {CartoIcons.InterventionParatonnerreOK_IconDefinition}
                    {CartoIcons.DepannagePlanifie_IconDefinition}
                    {CartoIcons.DepannageNonPlanifie_IconDefinition}
                    {CartoIcons.TravauxPlanifie_IconDefinition}
                    {CartoIcons.TravauxNonPlanifie_IconDefinition}
                    {CartoIcons.MultipleEventsOK_IconDefinition}
                    {CartoIcons.MultipleEventsAlert_IconDefinition}
                    {CartoIcons.Default_IconDefinition}


                ");

                if (sitesToDisplay != null)
                {
                    foreach (var point in sitesToDisplay)
                    {
                        // Name and client are HTML-encoded because the popup content is rendered
                        // as HTML; a null name shows as "Site".
                        string escapedNom = System.Net.WebUtility.HtmlEncode(point.Nom_Site ?? "Site");
                        string escapedClient = System.Net.WebUtility.HtmlEncode(point.NomClient ?? "");
                        string popupHtml = $"<b>{escapedNom}</b><br/>{escapedClient}<br/>";
                        // Kept when the site has no SiteAlerte or no category matches below.
                        string iconName = "DefaultIcon";

                        // Each category may overwrite iconName, so the last matching category sets
                        // the icon. niveauBin counts categories in warning or error, and
                        // niveauVert counts planned interventions without an alert.
                        if (point.SiteAlerte != null)
                        {
                            int niveauBin = 0;
                            int niveauVert = 0;

                            // Within a category only the first true branch applies: Error, then
                            // Warning, then a planned next intervention, then an unplanned one.
                            // The unplanned case counts as a warning and uses the warning icon.
                            if (point.SiteAlerte.Alerte_Intervention_Cloche == NiveauAlerte.Error)
                            {
                                niveauBin++;
                                iconName = "IntClocheErrorIcon";
                                popupHtml += $"Alerte : <i>{point.SiteAlerte.Alerte_Intervention_Cloche_Html}</i><br/>";
                            }
                            else if (point.SiteAlerte.Alerte_Intervention_Cloche == NiveauAlerte.Warning)
                            {
                                niveauBin++;
                                iconName = "IntClocheWarningIcon";
                                popupHtml += $"Attention : <i>{point.SiteAlerte.Alerte_Intervention_Cloche_Html}</i><br/>";
                            }
                            else if (point.SiteAlerte.Prochaine_Intervention_CE_Cloche_Planifiee.HasValue)
                            {
                                niveauVert++;
                                iconName = "IntClocheOKIcon";
                                popupHtml += $"Information : <i>{point.SiteAlerte.Info_Intervention_Cloche_Html}</i><br/>";
                            }
                            else if (point.SiteAlerte.Prochaine_Intervention_CE_Cloche_NonPlanifiee)
                            {
                                niveauBin++;
                                iconName = "IntClocheWarningIcon";
                                popupHtml += $"Attention : <i>{point.SiteAlerte.Info_Intervention_Cloche_Html}</i><br/>";
                            }

                            if (point.SiteAlerte.Alerte_Intervention_Paratonnerre == NiveauAlerte.Error)
                            {
                                niveauBin++;
                                iconName = "IntParatErrorIcon";
                                popupHtml += $"Alerte : <i>{point.SiteAlerte.Alerte_Intervention_Paratonnerre_Html}</i><br/>";
                            }
                            else if (point.SiteAlerte.Alerte_Intervention_Paratonnerre == NiveauAlerte.Warning)
                            {
                                niveauBin++;
                                iconName = "IntParatWarningIcon";
                                popupHtml += $"Attention : <i>{point.SiteAlerte.Alerte_Intervention_Paratonnerre_Html}</i><br/>";
                            }
                            else if (point.SiteAlerte.Prochaine_Intervention_CE_Paratonnerre_Planifiee.HasValue)
                            {
                                niveauVert++;
                                iconName = "IntParatOKIcon";
                                popupHtml += $"Information : <i>{point.SiteAlerte.Info_Intervention_Paratonnerre_Html}</i><br/>";
                            }
                            else if (point.SiteAlerte.Prochaine_Intervention_CE_Paratonnerre_NonPlanifiee)
                            {
                                niveauBin++;
                                iconName = "IntParatWarningIcon";
                                popupHtml += $"Attention : <i>{point.SiteAlerte.Info_Intervention_Paratonnerre_Html}</i><br/>";
                            }

                            // Dépannage and travaux react only to alert levels: Error picks the
                            // NonPlanifie icon and Warning the Planifie one.
                            if (point.SiteAlerte.Alerte_Depannage == NiveauAlerte.Error)
                            {
                                niveauBin++;
                                iconName = "DepannageNonPlanifieIcon";
                                popupHtml += $"Alerte : <i>{point.SiteAlerte.Alerte_Depannage_Html}</i><br/>";
                            }
                            else if (point.SiteAlerte.Alerte_Depannage == NiveauAlerte.Warning)
                            {
                                niveauBin++;
                                iconName = "DepannagePlanifieIcon";
                                popupHtml += $"Attention : <i>{point.SiteAlerte.Alerte_Depannage_Html}</i><br/>";
                            }

                            if (point.SiteAlerte.Alerte_Travaux == NiveauAlerte.Error)
                            {
                                niveauBin++;
                                iconName = "TravauxNonPlanifieIcon";
                                popupHtml += $"Alerte : <i>{point.SiteAlerte.Alerte_Travaux_Html}</i><br/>";
                            }
                            else if (point.SiteAlerte.Alerte_Travaux == NiveauAlerte.Warning)
                            {
                                niveauBin++;
                                iconName = "TravauxPlanifieIcon";
                                popupHtml += $"Attention : <i>{point.SiteAlerte.Alerte_Travaux_Html}</i><br/>";
                            }

                            // Plusieurs types en même temps
                            if ((niveauVert + niveauBin) > 1)
                            {
                                if (niveauBin > 0)
                                {
                                    iconName = "MultipleEventsAlertIcon";
                                }
                                else
                                {
                                    iconName = "MultipleEventsOKIcon";
                                }
                            }
                        }

                        // Serializing turns the HTML into a quoted and escaped JavaScript string
                        // literal for bindPopup.
                        string popupScript = System.Text.Json.JsonSerializer.Serialize(popupHtml);

                        // Each marker is stored in markersMap by site Id, which selectMarker and
                        // the initial selection use. Its click posts the site_click message that
                        // OnMapWebMessageReceived handles, and its position goes into markers so
                        // the view can be fitted to all of them.
                        sb.AppendLine($@"
                        var m = L.marker([{point.Latitude.Value.ToString(CultureInfo.InvariantCulture)}, {point.Longitude.Value.ToString(CultureInfo.InvariantCulture)}], {{icon: {iconName}}})
                            .addTo(map)
                            .bindPopup({popupScript});
                        markersMap[{point.Id}] = m;
                        m.on('click', function() {{
                            window.chrome.webview.postMessage({{ type: 'site_click', id: {point.Id} }});
                        }});
                        markers.push(m.getLatLng());
                    ");
                    }
                }
                // A JavaScript null literal when nothing is selected, so the page opens no popup.
                string selectedIdScript = "null";
                if (_viewModel.SelectedItem != null)
                {
                    selectedIdScript = _viewModel.SelectedItem.Id.ToString();
                }

                // The page creates the map at the computed center at zoom 10, adds the tile layer,
                // defines selectMarker and adds the markers. It then fits the view to all markers
                // with 50px padding, or zooms to 15 on a single one, and finally opens the
                // selected site's popup. Braces are doubled to escape them in the interpolated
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
        var map = L.map('map').setView([{centerLat}, {centerLon}], 10);
        L.tileLayer('https://{{s}}.tile.openstreetmap.org/{{z}}/{{x}}/{{y}}.png', {{
            attribution: '© OpenStreetMap contributors',
            referrerPolicy: 'no-referrer-when-downgrade'
        }}).addTo(map);
        
        var markers = [];
        var markersMap = {{}};
        
        function selectMarker(siteId) {{
            var marker = markersMap[siteId];
            if (marker) {{
                marker.openPopup();
                map.setView(marker.getLatLng(), Math.max(map.getZoom(), 13));
            }}
        }}

        {sb.ToString()}
        
        if (markers.length > 1) {{
            var bounds = L.latLngBounds(markers);
            map.fitBounds(bounds, {{ padding: [50, 50] }});
        }} else if (markers.length === 1) {{
            map.setView(markers[0], 15);
        }}

        var selectedId = {selectedIdScript};
        if (selectedId !== null) {{
            var selMarker = markersMap[selectedId];
            if (selMarker) {{
                selMarker.openPopup();
            }}
        }}
    </script>
</body>
</html>";

                // Navigating replaces the page, so markersMap and any open popup are rebuilt from
                // scratch.
                MapWebView.NavigateToString(html);
            }
            catch (System.Exception) { }
        }
        /// <summary>
        /// Creates a WebView2 environment with the default browser and user data folders plus a
        /// custom user-agent argument, then binds it to MapWebView. The flag is set last, so it
        /// becomes true only when every step has succeeded.
        /// </summary>
        private async System.Threading.Tasks.Task InitializeMapAsync()
        {
            var options = new Microsoft.Web.WebView2.Core.CoreWebView2EnvironmentOptions
            {
                AdditionalBrowserArguments = "--user-agent=\"DRADETO-ERP-DesktopApp/1.0\""
            };
            var env = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(null, null, options);
            await MapWebView.EnsureCoreWebView2Async(env);
            // Attached here, after the core exists, so that marker clicks reach
            // OnMapWebMessageReceived.
            MapWebView.WebMessageReceived += OnMapWebMessageReceived;
            _isMapInitialized = true;
        }

        #region Handling Drag and Drop
        private void UserControl_DragOver(object sender, System.Windows.DragEventArgs e)
        {
            // Only file drags are marked as copy and handled; any other data keeps the default
            // drag effects.
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                // Accept the drag-and-drop operation
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
        }

        private void UserControl_Drop(object sender, System.Windows.DragEventArgs e)
        {
            if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
            {
                // Get the file paths
                string[] files = (string[])e.Data.GetData(System.Windows.DataFormats.FileDrop);

                // Pass files to ViewModel
                if (DataContext is SitesCartoViewModel viewModel)
                {
                    viewModel.AddFilesDropped(files);
                }
            }
        }
        #endregion
        /// <summary>
        /// Averages the sites as unit vectors on a sphere and converts the mean back to degrees.
        /// Example: two points at latitude 0 and longitude 179 and -179 give x ≈ -2 and y ≈ 0,
        /// hence a longitude of 180 rather than the 0 a plain average would give. Sites lacking a
        /// coordinate are skipped, and it throws when none has both.
        /// </summary>
        public static Tuple<double, double> GetCenter(List<SiteToList> sites)
        {
            double x_total = 0, y_total = 0, z_total = 0;
            int count = 0;

            foreach (var p in sites)
            {
                // Conversion radians
                if (!p.Latitude.HasValue)
                    continue;
                if (!p.Longitude.HasValue)
                    continue;
                double latRad = DegreesToRadians(p.Latitude.Value);
                double lonRad = DegreesToRadians(p.Longitude.Value);

                // Conversion en coordonnées cartésiennes (rayon = 1)
                x_total += Math.Cos(latRad) * Math.Cos(lonRad);
                y_total += Math.Cos(latRad) * Math.Sin(lonRad);
                z_total += Math.Sin(latRad);

                count++;
            }

            if (count == 0)
                throw new ArgumentException("Aucun point fourni.");

            // Moyennage
            x_total /= count;
            y_total /= count;
            z_total /= count;

            // Conversion inverse en sphérique
            double lonCenter = Math.Atan2(y_total, x_total);
            double hyp = Math.Sqrt(x_total * x_total + y_total * y_total);
            double latCenter = Math.Atan2(z_total, hyp);

            // Conversion en degrés
            return new Tuple<double, double>(RadiansToDegrees(latCenter), RadiansToDegrees(lonCenter));
        }

        // Fonctions utilitaires
        private static double DegreesToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        private static double RadiansToDegrees(double radians)
        {
            return radians * 180.0 / Math.PI;
        }
    }
}
