/*
 * Draws an interactive map of the view model's sites in an embedded WebView2 browser and keeps the
 * map and the site list selection in step. A new view model, or a change to its item count or
 * coordinate flag, makes UpdateMap build a whole Leaflet HTML page, with one marker per located
 * site and its icon chosen from the site's alerts, and load it into the browser. A selection
 * change in the list calls the page's selectMarker function through a script, and a marker click
 * posts a message back that selects the matching site in the list. A flag set around map-driven
 * selection stops that selection from being sent straight back to the map. The browser environment
 * is created once, on the first map update, and that shared task is awaited by every later update
 * until it completes.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Text;
using System.Globalization;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Web.WebView2.Core;
using DRADETO.ERP.Shared.Model;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Constants;
using DRADETO.ERP.UI.Desktop.ViewModels;
using DRADETO.ERP.UI.Shared.Services;

namespace DRADETO.ERP.UI.Desktop.Views
{
    public partial class SitesCartoViewAlt : UserControl
    {
        /// <summary>
        /// Set only after the WebView2 core exists and the message handler is attached; scripts are
        /// not run before then.
        /// </summary>
        private bool _isMapInitialized = false;
        /// <summary>
        /// Pending or finished browser setup, shared so overlapping UpdateMap calls await one
        /// setup; it is replaced only when it faulted.
        /// </summary>
        private Task? _mapInitTask;
        /// <summary>
        /// View model whose PropertyChanged this control is subscribed to, kept so the handler can
        /// be removed when the DataContext changes.
        /// </summary>
        private SitesCartoViewModel? _viewModel;
        /// <summary>
        /// True only while a marker click is writing the list selection, so HighlightSelectedSite
        /// ignores the selection change it causes.
        /// </summary>
        private bool _isUpdatingSelectionFromMap = false;

        public SitesCartoViewAlt()
        {
            InitializeComponent();

            // Listen for DataContext changes to subscribe to ViewModel property changes
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old view model to the new one. A
        /// DataContext that is not a SitesCartoViewModel leaves the field null and nothing
        /// subscribed.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribe from previous ViewModel
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }

            _viewModel = DataContext as SitesCartoViewModel;

            // Subscribe to new ViewModel
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += OnViewModelPropertyChanged;
                // Update map with initial data
                UpdateMap();
            }
        }

        private void OnViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_viewModel == null) return;

            // Count or coordinate changes rebuild the whole page; a selection change only runs a
            // script in the page already loaded.
            if (e.PropertyName == nameof(SitesCartoViewModel.TotalItemsCount) ||
                e.PropertyName == nameof(SitesCartoViewModel.HasCoordinates))
                UpdateMap();
            else if (e.PropertyName == nameof(SitesCartoViewModel.SelectedItem))
                HighlightSelectedSite();
        }

        private async void HighlightSelectedSite()
        {
            // Skip if selection was triggered by map click (avoid circular update)
            if (_isUpdatingSelectionFromMap)
                return;

            // Without an initialized browser there is no page holding selectMarker, so the call is
            // skipped.
            if (_viewModel == null || MapWebView == null || !_isMapInitialized)
                return;

            if (_viewModel.SelectedItem == null)
                return;

            var selectedId = _viewModel.SelectedItem.Id;
            // The id goes in as a bare number, for example selectMarker(42);, matching the numeric
            // keys used in markersMap on the page.
            var jsCommand = $"selectMarker({selectedId});";

            try
            {
                await MapWebView.ExecuteScriptAsync(jsCommand);
            }
            catch (System.Exception)
            {
                // Ignore script errors if navigation hasn't completed
            }
        }

        private void OnMapWebMessageReceived(object sender, Microsoft.Web.WebView2.Core.CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                // The page posts a plain object, so the JSON is expected to look like
                // {"type":"site_click","id":42}; other types, or a non-integer id, are ignored.
                using var doc = System.Text.Json.JsonDocument.Parse(e.WebMessageAsJson);
                var root = doc.RootElement;
                if (root.TryGetProperty("type", out var typeElem) && typeElem.GetString() == "site_click")
                {
                    if (root.TryGetProperty("id", out var idElem) && idElem.TryGetInt32(out var siteId))
                    {
                        if (_viewModel != null)
                        {
                            // Only sites in the current list can be selected; already selected
                            // sites are skipped, so clicking the same marker twice does nothing.
                            var siteNode = _viewModel.CurrentItems?.FirstOrDefault(s => s.Id == siteId);
                            if (siteNode != null && _viewModel.SelectedItem != siteNode)
                            {
                                // The flag is reset in finally so a failure during selection
                                // cannot leave map highlighting switched off.
                                _isUpdatingSelectionFromMap = true;
                                try
                                {
                                    _viewModel.SelectedItems.Clear();
                                    _viewModel.SelectedItems.Add(siteNode);
                                    // Brings the clicked site into view in the list, since the
                                    // marker may belong to a row scrolled out of sight.
                                    ListBox_Sites.ScrollIntoView(siteNode);
                                }
                                finally
                                {
                                    _isUpdatingSelectionFromMap = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Ignore JSON parse errors
            }
        }

        private async void UpdateMap()
        {
            if (_viewModel == null || MapWebView == null) return;

            // Sites without both latitude and longitude get no marker; a null item list leaves
            // this null and only the central point is drawn.
            var sitesWithCoordinates = _viewModel.CurrentItems?
                .Where(s => s.Latitude.HasValue && s.Longitude.HasValue)
                .ToList();

            // The map is shown and the no-coordinates overlay hidden on every update, whatever the
            // item list holds.
            MapWebView.Visibility = Visibility.Visible;
            NoCoordinatesOverlay.Visibility = Visibility.Collapsed;

            try
            {
                if (!_isMapInitialized)
                {
                    // A faulted setup is started again, so a later update can retry browser
                    // creation.
                    if (_mapInitTask == null || _mapInitTask.IsFaulted)
                        _mapInitTask = InitializeMapAsync();
                    await _mapInitTask;

                    // The list is read again after the await, so items that changed while the
                    // browser was being set up are drawn.
                    sitesWithCoordinates = _viewModel.CurrentItems?
                        .Where(s => s.Latitude.HasValue && s.Longitude.HasValue)
                        .ToList();
                }

                // Invariant culture keeps a dot as decimal separator in the generated script, so
                // 48.85 is written as 48.85 and not 48,85 under a French culture. If the central
                // point coordinates are null, Value throws and the catch below stops the page from
                // loading.
                var mainLat = _viewModel.CentralPointLatitude!.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                var mainLng = _viewModel.CentralPointLongitude!.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // The name is HTML-encoded for the popup markup, then the whole popup is
                // JSON-serialized into a quoted JavaScript string literal.
                string centralPointNameSafe = System.Net.WebUtility.HtmlEncode(_viewModel.CentralPointName ?? "");
                string centralPointPopupJs = System.Text.Json.JsonSerializer.Serialize($"<b>{centralPointNameSafe}</b> (Site actuel)");

                var sb = new StringBuilder();

                // The icon variable names assigned to iconVarName below are used as JavaScript
                // variables, so each must be declared by one of these definitions. The central
                // marker is pushed into markers first, so markers always holds at least one point.
                sb.AppendLine($@"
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


                    var mainMarker = L.marker([{mainLat}, {mainLng}], {{icon: OriginIcon}}).addTo(map)
                        .bindPopup({centralPointPopupJs})
                        .openPopup();
                    markers.push(mainMarker.getLatLng());
                ");

                if (sitesWithCoordinates != null)
                {
                    foreach (var site in sitesWithCoordinates)
                    {
                        string siteNameSafe = System.Net.WebUtility.HtmlEncode(site.Nom_Site ?? "Site");
                        string clientNameSafe = System.Net.WebUtility.HtmlEncode(site.NomClient ?? "");
                        string tooltipContent = $"<b>{siteNameSafe}</b><br/>{clientNameSafe}<br/>";
                        // Used when a site has no alert data or none of the checks below match.
                        var iconVarName = "DefaultIcon";
                        if (site.SiteAlerte != null)
                        {
                            // Counts the categories that added a line to the popup: NbError for
                            // alerts, warnings and unplanned interventions, NbOK for planned ones.
                            int NbError = 0;
                            int NbOK = 0;

                            // Each category takes at most one branch, checked as error, then
                            // warning, then planned, then unplanned.
                            if(site.SiteAlerte.Alerte_Intervention_Cloche== NiveauAlerte.Error)
                            {
                                NbError++;
                                iconVarName = "IntClocheErrorIcon";
                                tooltipContent += $"Alerte : <i>{site.SiteAlerte.Alerte_Intervention_Cloche_Html}</i><br/>";
                            }
                            else if (site.SiteAlerte.Alerte_Intervention_Cloche == NiveauAlerte.Warning)
                            {
                                NbError++;
                                iconVarName = "IntClocheWarningIcon";
                                tooltipContent += $"Attention : <i>{site.SiteAlerte.Alerte_Intervention_Cloche_Html}</i><br/>";
                            }
                            else if(site.SiteAlerte.Prochaine_Intervention_CE_Cloche_Planifiee != null)
                            {
                                NbOK++;
                                iconVarName = "IntClocheOKIcon";
                                tooltipContent += $"Information : <i>{site.SiteAlerte.Info_Intervention_Cloche_Html}</i><br/>";
                            }
                            else if (site.SiteAlerte.Prochaine_Intervention_CE_Cloche_NonPlanifiee)
                            {
                                NbError++;
                                iconVarName = "IntClocheWarningIcon";
                                tooltipContent += $"Attention : <i>{site.SiteAlerte.Info_Intervention_Cloche_Html}</i><br/>";
                            }

                            // Each later category that matches overwrites the icon, so with a
                            // single event the last matching category sets it.
                            if (site.SiteAlerte.Alerte_Intervention_Paratonnerre == NiveauAlerte.Error)
                            {
                                NbError++;
                                iconVarName = "IntParatErrorIcon";
                                tooltipContent += $"Alerte : <i>{site.SiteAlerte.Alerte_Intervention_Paratonnerre_Html}</i><br/>";
                            }
                            else if (site.SiteAlerte.Alerte_Intervention_Paratonnerre == NiveauAlerte.Warning)
                            {
                                NbError++;
                                iconVarName = "IntParatWarningIcon";
                                tooltipContent += $"Attention : <i>{site.SiteAlerte.Alerte_Intervention_Paratonnerre_Html}</i><br/>";
                            }
                            else if (site.SiteAlerte.Prochaine_Intervention_CE_Paratonnerre_Planifiee != null)
                            {
                                NbOK++;
                                iconVarName = "IntParatOKIcon";
                                tooltipContent += $"Information : <i>{site.SiteAlerte.Info_Intervention_Paratonnerre_Html}</i><br/>";
                            }
                            else if (site.SiteAlerte.Prochaine_Intervention_CE_Paratonnerre_NonPlanifiee)
                            {
                                NbError++;
                                iconVarName = "IntParatWarningIcon";
                                tooltipContent += $"Attention : <i>{site.SiteAlerte.Info_Intervention_Paratonnerre_Html}</i><br/>";
                            }

                            // Breakdowns and works have only error and warning levels; with
                            // neither, they add nothing to the counts or popup.
                            if (site.SiteAlerte.Alerte_Depannage == NiveauAlerte.Error)
                            {
                                NbError++;
                                iconVarName = "DepannageNonPlanifieIcon";
                                tooltipContent += $"Alerte : <i>{site.SiteAlerte.Alerte_Depannage_Html}</i><br/>";
                            }
                            else if (site.SiteAlerte.Alerte_Depannage == NiveauAlerte.Warning)
                            {
                                NbError++;
                                iconVarName = "DepannagePlanifieIcon";
                                tooltipContent += $"Attention : <i>{site.SiteAlerte.Alerte_Depannage_Html}</i><br/>";
                            }

                            if (site.SiteAlerte.Alerte_Travaux == NiveauAlerte.Error)
                            {
                                NbError++;
                                iconVarName = "TravauxNonPlanifieIcon";
                                tooltipContent += $"Alerte : <i>{site.SiteAlerte.Alerte_Travaux_Html}</i><br/>";
                            }
                            else if (site.SiteAlerte.Alerte_Travaux == NiveauAlerte.Warning)
                            {
                                NbError++;
                                iconVarName = "TravauxPlanifieIcon";
                                tooltipContent += $"Attention : <i>{site.SiteAlerte.Alerte_Travaux_Html}</i><br/>";
                            }

                            // Two or more counted events replace the category icon. For example, a
                            // bell error plus a works warning gives NbError 2 and the alert icon,
                            // while planned bell and lightning rod interventions give NbOK 2,
                            // NbError 0 and the OK icon.
                            if((NbOK + NbError) > 1)
                            {
                                if(NbError > 0)
                                {
                                    iconVarName = "MultipleEventsAlertIcon";
                                }
                                else
                                {
                                    iconVarName = "MultipleEventsOKIcon";
                                }
                            }
                        }

                        // Each marker is stored in markersMap under its site id for selectMarker
                        // and for the selection restored at page load, and its click posts the
                        // site_click message read by OnMapWebMessageReceived.
                        sb.AppendLine($@"
                        var m = L.marker([{site.Latitude!.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {site.Longitude!.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)}], {{icon: {iconVarName}}})
                            .addTo(map)
                            .bindPopup({System.Text.Json.JsonSerializer.Serialize(tooltipContent)});
                        markersMap[{site.Id}] = m;
                        m.on('click', function() {{
                            window.chrome.webview.postMessage({{ type: 'site_click', id: {site.Id} }});
                        }});
                        markers.push(m.getLatLng());
                    ");
                    }
                }

                // Written into the page as a JavaScript null or a number, so the current
                // selection's popup opens once the page has loaded.
                string selectedIdJs = "null";
                if (_viewModel.SelectedItem != null)
                {
                    selectedIdJs = _viewModel.SelectedItem.Id.ToString();
                }

                // markers, markersMap and selectMarker are declared before the generated marker
                // code that uses them. With no located sites, markers holds only the central point
                // and the view is set on it at zoom 15; with any site, the map fits all points.
                var htmlContent = $@"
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
        var map = L.map('map').setView([{mainLat}, {mainLng}], 10);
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

        var selectedId = {selectedIdJs};
        if (selectedId !== null) {{
            var selMarker = markersMap[selectedId];
            if (selMarker) {{
                selMarker.openPopup();
            }}
        }}
    </script>
</body>
</html>";

                // Replaces the whole page, so every marker is rebuilt and earlier script state is
                // lost on each update.
                MapWebView.NavigateToString(htmlContent);
            }
            catch (System.Exception)
            {
                // Ignore map initialization and rendering errors
            }
        }

        /// <summary>
        /// Creates the browser environment with a custom user agent argument, attaches the message
        /// handler and then marks the map ready.
        /// </summary>
        private async Task InitializeMapAsync()
        {
            var options = new CoreWebView2EnvironmentOptions
            {
                AdditionalBrowserArguments = "--user-agent=\"DRADETO-ERP-DesktopApp/1.0\""
            };

            // Null browser folder and user data folder make WebView2 use its defaults.
            var environment = await CoreWebView2Environment.CreateAsync(null, null, options);
            await MapWebView.EnsureCoreWebView2Async(environment);

            MapWebView.WebMessageReceived += OnMapWebMessageReceived;

            _isMapInitialized = true;
        }

        /// <summary>
        /// Offers a copy effect only for file drops; other drag data keeps the default effect.
        /// </summary>
        private void UserControl_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Passes the dropped file paths to the view model and does nothing if the DataContext is
        /// not a SitesCartoViewModel.
        /// </summary>
        private void UserControl_Drop(object sender, DragEventArgs e)
        {

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // load the file
                string[] fileNames = (string[])e.Data.GetData(DataFormats.FileDrop);
                var vm = this.DataContext as SitesCartoViewModel;
                if (vm != null)
                {
                    vm.AddFilesDropped(fileNames);
                }
            }
        }
    }
}
