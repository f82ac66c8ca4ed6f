/*
 * Shows the bound view model's sites on a Leaflet map inside a WebView2 control, and passes files
 * dropped onto the view to that view model. Binding a view model, or a change of its
 * TotalItemsCount, calls UpdateMap. UpdateMap starts the browser engine once, then builds a whole
 * HTML page and loads it in place of the previous one. The page has one marker for the central
 * point and one for each site that has coordinates, and each site's icon and popup text come from
 * its alert data. Only the started engine is kept between updates.
 */
using DRADETO.ERP.Shared.Constants;
using DRADETO.ERP.UI.Desktop.ViewModels;
using Microsoft.Web.WebView2.Core;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace DRADETO.ERP.UI.Desktop.Views
{
    public partial class SitesCartoView : UserControl
    {
        /// <summary>
        /// Set only after the WebView2 engine has been created successfully; until then every
        /// UpdateMap awaits the shared start task.
        /// </summary>
        private bool _isMapInitialized = false;
        /// <summary>
        /// Shared start task for the engine; a faulted task is replaced on the next update, so a
        /// failed start is retried instead of rethrowing the same failure each time.
        /// </summary>
        private System.Threading.Tasks.Task? _mapInitTask;
        /// <summary>
        /// The view model currently subscribed to, kept so the handler can be removed from it when
        /// the DataContext changes.
        /// </summary>
        private SitesCartoViewModel? _viewModel;

        public SitesCartoView()
        {
            InitializeComponent();
            // Subscribing to the change, rather than reading DataContext once, lets the view
            // follow a view model that is set or replaced after construction.
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_viewModel != null)
            {
                // Unhooking the old view model stops its later property changes from redrawing
                // this view.
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }

            // Any other DataContext type gives null, which leaves the view unsubscribed and the
            // current page as it was.
            _viewModel = DataContext as SitesCartoViewModel;

            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += OnViewModelPropertyChanged;
                UpdateMap();
            }
        }

        private void OnViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only TotalItemsCount triggers a redraw; any other property change, CurrentItems
            // included, is ignored here.
            if (_viewModel != null && e.PropertyName == nameof(SitesCartoViewModel.TotalItemsCount))
            {
                UpdateMap();
            }
        }

        /// <summary>
        /// Async void because event handlers call it; exceptions raised inside the try block are
        /// caught below, so a failed update leaves the previous page on screen.
        /// </summary>
        private async void UpdateMap()
        {
            if (_viewModel == null || MapWebView == null) return;

            // Sites lacking either coordinate cannot be placed and are dropped; a null
            // CurrentItems gives a null list, which shows the overlay instead of the map.
            var currentSites = _viewModel.CurrentItems?.Where(s => s.Latitude.HasValue && s.Longitude.HasValue).ToList();

            // Toggle map and overlay visibility based on data
            if (currentSites != null && currentSites.Count > 0)
            {
                MapWebView.Visibility = Visibility.Visible;
                NoCoordinatesOverlay.Visibility = Visibility.Collapsed;
            }
            else
            {
                MapWebView.Visibility = Visibility.Collapsed;
                NoCoordinatesOverlay.Visibility = Visibility.Visible;
            }

            try
            {
                if (!_isMapInitialized)
                {
                    // One shared start: a second call awaits it instead of failing, and both read
                    // the sites loaded meanwhile.
                    if (_mapInitTask == null || _mapInitTask.IsFaulted)
                        _mapInitTask = InitializeMapAsync();
                    await _mapInitTask;
                    // Read again after the await because the items may have changed while the
                    // engine started; the visibility above was set from the earlier list.
                    currentSites = _viewModel.CurrentItems?.Where(s => s.Latitude.HasValue && s.Longitude.HasValue).ToList();
                }

                // Invariant culture keeps a dot as the decimal separator: 45.5 becomes "45.5" even
                // under a French culture, where "45,5" would turn into two separate values inside
                // the JavaScript array.
                var lat = _viewModel.CentralPointLatitude.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                var lng = _viewModel.CentralPointLongitude.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                // HTML-encoded for the popup markup, then JavaScript-encoded because the text sits
                // inside a single-quoted script string; a null name gives an empty bold title.
                var centralName = System.Web.HttpUtility.JavaScriptStringEncode(System.Net.WebUtility.HtmlEncode(_viewModel.CentralPointName ?? ""));

                var sb = new StringBuilder();
                // The icon definitions come first so that marker lines naming them, such as
                // OriginIcon, find those variables already declared; the doubled braces produce
                // literal JavaScript braces.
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


                    var mainMarker = L.marker([{lat}, {lng}], {{icon: {"OriginIcon"}}}).addTo(map)
                        .bindPopup('<b>{centralName}</b> (Site actuel)')
                        .openPopup();
                    markers.push(mainMarker.getLatLng());
                ");

                if (currentSites != null)
                {
                    foreach (var site in currentSites)
                    {
                        var siteName = System.Net.WebUtility.HtmlEncode(site.Nom_Site ?? "Site");
                        var clientName = System.Net.WebUtility.HtmlEncode(site.NomClient ?? "");
                        var pLat = site.Latitude.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        var pLng = site.Longitude.Value.ToString(System.Globalization.CultureInfo.InvariantCulture);

                        // Popup text starts with the site and client names; each alert matched
                        // below appends one line.
                        string siteAlerts = $"<b>{siteName}</b><br/>{clientName}<br/>";
                        // Errors and warnings both count in iErrorCnt, while planned interventions
                        // count in iInfoCnt; their sum decides the multiple-events override.
                        int iErrorCnt = 0;
                        int iInfoCnt = 0;

                        // Kept when the site has no alert data or none of the checks below match.
                        string finalIconVar = "DefaultIcon";

                        // --- ANALYSE ALERTES ---
                        if (site.SiteAlerte != null)
                        {
                            // Within each category the first matching level wins, so a site gets
                            // at most one popup line per category.
                            if (site.SiteAlerte.Alerte_Intervention_Cloche == DRADETO.ERP.Shared.Enums.NiveauAlerte.Error)
                            {
                                iErrorCnt++;
                                finalIconVar = "IntClocheErrorIcon";
                                siteAlerts += $"Alerte : <i>{site.SiteAlerte.Alerte_Intervention_Cloche_Html}</i><br/>";
                            }
                            else if (site.SiteAlerte.Alerte_Intervention_Cloche == DRADETO.ERP.Shared.Enums.NiveauAlerte.Warning)
                            {
                                iErrorCnt++;
                                finalIconVar = "IntClocheWarningIcon";
                                siteAlerts += $"Attention : <i>{site.SiteAlerte.Alerte_Intervention_Cloche_Html}</i><br/>";
                            }
                            else if (site.SiteAlerte.Prochaine_Intervention_CE_Cloche_Planifiee != null)
                            {
                                iInfoCnt++;
                                finalIconVar = "IntClocheOKIcon";
                                siteAlerts += $"Information : <i>{site.SiteAlerte.Info_Intervention_Cloche_Html}</i><br/>";
                            }
                            else if (site.SiteAlerte.Prochaine_Intervention_CE_Cloche_NonPlanifiee == true)
                            {
                                // An unplanned intervention counts toward errors for the override,
                                // not toward information.
                                iErrorCnt++;
                                finalIconVar = "IntClocheWarningIcon";
                                siteAlerts += $"Attention : <i>{site.SiteAlerte.Info_Intervention_Cloche_Html}</i><br/>";
                            }

                            if (site.SiteAlerte.Alerte_Intervention_Paratonnerre == DRADETO.ERP.Shared.Enums.NiveauAlerte.Error)
                            {
                                iErrorCnt++;
                                finalIconVar = "IntParatErrorIcon";
                                siteAlerts += $"Alerte : <i>{site.SiteAlerte.Alerte_Intervention_Paratonnerre_Html}</i><br/>";
                            }
                            else if (site.SiteAlerte.Alerte_Intervention_Paratonnerre == DRADETO.ERP.Shared.Enums.NiveauAlerte.Warning)
                            {
                                iErrorCnt++;
                                finalIconVar = "IntParatWarningIcon";
                                siteAlerts += $"Attention : <i>{site.SiteAlerte.Alerte_Intervention_Paratonnerre_Html}</i><br/>";
                            }
                            else if (site.SiteAlerte.Prochaine_Intervention_CE_Paratonnerre_Planifiee != null)
                            {
                                iInfoCnt++;
                                finalIconVar = "IntParatOKIcon";
                                siteAlerts += $"Attention : <i>{site.SiteAlerte.Info_Intervention_Paratonnerre_Html}</i><br/>";
                            }
                            else if (site.SiteAlerte.Prochaine_Intervention_CE_Paratonnerre_NonPlanifiee == true)
                            {
                                iErrorCnt++;
                                finalIconVar = "IntParatWarningIcon";
                                siteAlerts += $"Attention : <i>{site.SiteAlerte.Info_Intervention_Paratonnerre_Html}</i><br/>";
                            }

                            if (site.SiteAlerte.Alerte_Depannage == DRADETO.ERP.Shared.Enums.NiveauAlerte.Error)
                            {
                                iErrorCnt++;
                                finalIconVar = "DepannageNonPlanifieIcon";
                                siteAlerts += $"Alerte : <i>{site.SiteAlerte.Alerte_Depannage_Html}</i><br/>";
                            }
                            else if (site.SiteAlerte.Alerte_Depannage == DRADETO.ERP.Shared.Enums.NiveauAlerte.Warning)
                            {
                                iErrorCnt++;
                                finalIconVar = "IntParatWarningIcon";
                                siteAlerts += $"Attention : <i>{site.SiteAlerte.Alerte_Depannage_Html}</i><br/>";
                            }

                            if (site.SiteAlerte.Alerte_Travaux == DRADETO.ERP.Shared.Enums.NiveauAlerte.Error)
                            {
                                iErrorCnt++;
                                finalIconVar = "TravauxNonPlanifieIcon";
                                siteAlerts += $"Alerte : <i>{site.SiteAlerte.Alerte_Travaux_Html}</i><br/>";
                            }
                            else if (site.SiteAlerte.Alerte_Travaux == DRADETO.ERP.Shared.Enums.NiveauAlerte.Warning)
                            {
                                iErrorCnt++;
                                finalIconVar = "IntParatWarningIcon";
                                siteAlerts += $"Attention : <i>{site.SiteAlerte.Alerte_Travaux_Html}</i><br/>";
                            }

                            // Override Si plus d'une alerte
                            if ((iInfoCnt + iErrorCnt) > 1)
                            {
                                // Example: a Cloche error plus a Travaux warning gives two errors,
                                // so MultipleEventsAlertIcon; planned Cloche and Paratonnerre
                                // interventions give two infos and no error, so
                                // MultipleEventsOKIcon. With a single event, the category icon
                                // chosen above stays.
                                if (iErrorCnt > 0)
                                {
                                    finalIconVar = "MultipleEventsAlertIcon";
                                }
                                else
                                {
                                    finalIconVar = "MultipleEventsOKIcon";
                                }
                            }
                        }

                        // The whole popup string is JavaScript-encoded because it sits inside
                        // single quotes, while the names in it were HTML-encoded earlier.
                        // Redeclaring m with var for each site is valid JavaScript, and each
                        // position is pushed for the bounds fit.
                        sb.AppendLine($@"
                        var m = L.marker([{pLat}, {pLng}], {{icon: {finalIconVar}}})
                            .addTo(map)
                            .bindPopup('{System.Web.HttpUtility.JavaScriptStringEncode(siteAlerts)}');
                        markers.push(m.getLatLng());
                    ");
                    }
                }

                // The page first centres on the central point at zoom 10, then refits. The central
                // marker is always in markers, so one site makes two entries and the view fits
                // both with 50-pixel padding; with no site, only the central point remains and
                // zoom 15 is used. The doubled braces in the tile URL become Leaflet's {s}, {z},
                // {x} and {y} placeholders.
                var html = $@"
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
        var map = L.map('map').setView([{lat}, {lng}], 10);
        L.tileLayer('https://{{s}}.tile.openstreetmap.org/{{z}}/{{x}}/{{y}}.png', {{
            attribution: '© OpenStreetMap contributors',
            referrerPolicy: 'no-referrer-when-downgrade'
        }}).addTo(map);
        
        var markers = [];
        
        {sb.ToString()}
        
        if (markers.length > 1) {{
            var bounds = L.latLngBounds(markers);
            map.fitBounds(bounds, {{ padding: [50, 50] }});
        }} else if (markers.length === 1) {{
            map.setView(markers[0], 15);
        }}
    </script>
</body>
</html>";

                // Loading a new string replaces the whole previous page, so markers from the
                // earlier build disappear.
                MapWebView.NavigateToString(html);
            }
            catch (Exception)
            {
                // Errors are ignored in designer or on failed initialization
            }
        }

        private async System.Threading.Tasks.Task InitializeMapAsync()
        {
            // Extra browser arguments make every request from this control, tile requests
            // included, carry the given user agent string.
            var options = new CoreWebView2EnvironmentOptions(null, null, null, false, null)
            {
                AdditionalBrowserArguments = "--user-agent=\"DRADETO-ERP-DesktopApp/1.0\""
            };
            var environment = await CoreWebView2Environment.CreateAsync(null, null, options);
            // The engine must be attached to this control before NavigateToString can be used.
            await MapWebView.EnsureCoreWebView2Async(environment);
            // Reached only when both awaits succeed; an exception leaves the flag false and the
            // task faulted.
            _isMapInitialized = true;
        }

        private void UserControl_DragOver(object sender, DragEventArgs e)
        {
            // Only file drops are accepted; other data keeps the default effect and stays
            // unhandled.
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
                // The paths go on exactly as WPF provides them; nothing happens when the
                // DataContext is not a SitesCartoViewModel.
                if (DataContext is ViewModels.SitesCartoViewModel viewModel)
                {
                    viewModel.AddFilesDropped(files);
                }
            }
        }
    }
}
