using DRADETO.ERP.UI.Desktop.ViewModels;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Services;
using Fenvanex.Framework.Net.Core.Config;
using Fenvanex.Framework.Net.Core.Extensions;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Services;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Extensions;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.UI.Desktop.Services;
using HandyControl.Themes;
using HandyControl.Tools;
using Mapster;
using MapsterMapper;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Http;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;
using System.Windows.Threading;
using DRADETO.ERP.UI.Shared.Model;      // Pour BAuthenticatedUser
using Fenvanex.Framework.Net.UI.WPF.ViewModels;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using DRADETO.ERP.UI.Shared.Mapping; // Pour le scan du Mapster
using System.Reflection;
using System.Diagnostics;

namespace DRADETO.ERP.UI.Desktop
{
    public partial class App : Application
    {
        private readonly IAppLogger _logger;

        #region ---- Infos de version ----
        public static string AppName { get; private set; }
        public static string AppVersion { get; private set; }
        public static string AppCopyright { get; private set; }
        public static string AppCompanyName { get; private set; }
        public static string AppDescription { get; private set; }

        static App()
        {
            // Lire les métadonnées de l'assemblée compilée
            Assembly assembly = Assembly.GetExecutingAssembly();
            FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(assembly.Location);

            AppName = assembly.GetName().Name ?? fileVersion.ProductName;
            AppVersion = $"Version {assembly.GetName().Version}";
            AppCopyright = fileVersion.LegalCopyright;
            AppCompanyName = fileVersion.CompanyName;
            AppDescription = "Solution de gestion intégrée pour le pilotage des activités campanaires.";
        }
        #endregion

        /// <summary>
        /// Represents the service provider
        /// </summary>
        public IServiceProvider Services { get; }

        /// <summary>
        /// Represents the configuration of the application
        /// </summary>
        public IConfiguration Configuration { get; }

        /// <summary>
        /// Represents the singleton instance of <see cref="App"/> casted to <see cref="App"/>
        /// </summary>
        public static App CurrentApp => (App)Application.Current;
       

        public App()
        {
            // 1. Chargement de la configuration depuis le fichier appsettings.json
            var environment = Environment.GetEnvironmentVariable("DOTNET_ENVIRONMENT") ?? "Production";

            var builder = new ConfigurationBuilder()
                .SetBasePath(AppDomain.CurrentDomain.BaseDirectory)
                .AddJsonFile("appsettings.json", optional: false, reloadOnChange: true)
                .AddJsonFile($"appsettings.{environment}.json", optional: true, reloadOnChange: true);

            Configuration = builder.Build();

            // 2. Utilisation de la configuration pour construire les services
            Services = ConfigureServices;

            // Resolving the logger first means it already exists if a later step in this
            // constructor or a handler reports a fatal error.
            _logger = Services.GetRequiredService<IAppLogger>();
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;


            var mapsterConfig = TypeAdapterConfig.GlobalSettings;

            // 1. Force la validation stricte (Recommandé pour la qualité du code)
            mapsterConfig.RequireDestinationMemberSource = true;

            // 2. Scan avec l'assembly CORRECT (Shared)
            mapsterConfig.Scan(typeof(ERPMappingProfile).Assembly);

            // 3. Compilation explicite pour attraper les erreurs au démarrage
            try
            {
                // Passing false compiles the mappings without full validation here; the stricter
                // Compile(true) runs later in ConfigureServices, after the service provider is
                // built.
                mapsterConfig.Compile(false);
            }
            catch (AggregateException ex)
            {
                // Every mapping failure is logged before rethrowing, so one bad profile cannot
                // hide the others.
                foreach (var innerEx in ex.InnerExceptions)
                {
                    _logger.Error(innerEx);
                }
                // The rethrow runs inside the constructor, so the application never starts with a
                // broken mapping configuration.
                throw;
            }

            // --- APPLIQUER LA CONFIGURATION UI GLOBALE ---
            // Applique le style de fenêtre par défaut de HandyControl
            HandyControl.Tools.ConfigHelper.Instance.SetWindowDefaultStyle();
            // This runs after the HandyControl default window style is set, so the XAML resources
            // load with that style in place.
            InitializeComponent();
        }

        /// <summary>
        /// Each read of this property builds a new service collection and provider and reconfigures
        /// NLog, so it should be read once, in the constructor.
        /// </summary>
        private IServiceProvider ConfigureServices
        {
            get
            {
                var services = new ServiceCollection();

                // 1. Initialisation manuelle de NLog (AVANT le build)
                NLog.LogManager.Configuration = NLogConfigurationBuilder.CreateConfig("desktopapp", new[] { new LogRule("DRADETO.ERP.UI.*", NLog.LogLevel.Debug) });

                // 5. Services d'Application (Logs, etc.)
                services.AddTransient(typeof(IAppLogger<>), typeof(AppLogger<>));
                // The non-generic logger resolves to a logger categorised under App, so anything
                // asking for IAppLogger logs as App.
                services.AddTransient(typeof(IAppLogger), typeof(AppLogger<App>));

                // --- SERVICE SINGLETON (NOTIFICATIONS GROWL) ---
                // NLog ne s'injecte pas : on instancie le logger manuellement.
                var growlService = new GrowlNotificationService(new NLogAdapter("GrowlService"));
                // The growl service is registered as a ready-made instance, so the container hands
                // out that one object.
                services.AddSingleton(growlService);
                // ------------------------------------------------

                // ---------------------------------------------------------
                // AUTHENTIFICATION & CONNEXION
                // ---------------------------------------------------------

                // 1. Configuration de l'URL de l'API (Depuis appsettings.json)
                var baseUrl = this.Configuration["ApiSettings:BaseUrl"]
              ?? throw new InvalidOperationException("L'URL de l'API est manquante dans appsettings.json");

                // 2. Configuration du Stockage de Compte (ERPAccountStore)
                services.AddSingleton<ERPAccountStore>();
                // The base-type registration forwards to the ERPAccountStore singleton, so both
                // types share a single account state.
                services.AddSingleton<AccountStoreBase<BAuthenticatedUser>>(sp => sp.GetRequiredService<ERPAccountStore>());

                // 3. Configuration de la Sécurité (Cookies & Handler)
                var cookies = new CookieContainer();
                // The same container is registered here and given to the primary handler, so
                // cookies set by login are sent on later API calls.
                services.AddSingleton(cookies);
                // The handler is transient because the HTTP client factory needs a fresh
                // delegating handler for each pipeline it builds.
                services.AddTransient<AuthenticatingHandler<BAuthenticatedUser>>();

                // 4. Configuration du Client HTTP (Nommé "FenvanexAPI")
                services.AddHttpClient("FenvanexAPI", client =>
                {
                    // A malformed ApiSettings:BaseUrl throws here, when the named client is first
                    // created, not at startup.
                    client.BaseAddress = new Uri(baseUrl);
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                }).AddHttpMessageHandler<AuthenticatingHandler<BAuthenticatedUser>>()
                  .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
                  {
                      CookieContainer = cookies,
                      UseCookies = true
                  });

                // Configuration de PAPI depuis la librairie du framework
                services.AddPAPIClient(cfg =>
                {
                    cfg.UserAgent = "DRADETO-ERP-Desktop";
                });

                // ---- Mapster settings ----
                services.AddMapster();

                // ---- Services Internes ----
                services.AddTransient<ISecurityService<BAuthenticatedUser>, ERPSecurityService>();
                services.AddTransient<IFileService, ERPFileService>();
                services.AddSingleton<IERPService, ERPService>();

                // Enregistre la configuration du framework (AppFrameworkConfig)
                if (AppName == null && Assembly.GetExecutingAssembly().GetName().Name == null)
                    throw new InvalidOperationException("Assembly name is null.");
                services.AddSingleton<Fenvanex.Framework.Net.UI.WPF.Configuration.IFrameworkConfiguration, AppFrameworkConfig>();
                services.AddSingleton(typeof(ILocalConfigService<>), typeof(LocalConfigService<>));

                
                // Service UI spécifique Desktop
                services.AddSingleton<ErpUIService>();
                // These three registrations forward to ErpUIService, so every UI service interface
                // gets the same instance.
                services.AddSingleton<HandyControlUIService>(sp => sp.GetRequiredService<ErpUIService>());
                services.AddSingleton<IUIService>(sp => sp.GetRequiredService<ErpUIService>());
                services.AddSingleton<IDesktopUIService>(sp => sp.GetRequiredService<ErpUIService>());

                // initialisation du service de ViewModel (EXTENSION CENTRALISÉE)
                services.AddFenvanexViewModels();

                // ---- ViewModels ----
                services.AddTransient<DesktopValidationViewModelBase<object>>();
                // Only these two view models are registered here; the rest come from
                // AddFenvanexViewModels.
                services.AddTransient<LoginViewModelBase<BAuthenticatedUser>, LoginViewModel>();

                // ---- Views ----
                services.AddSingleton<MainWindow>();


                var provider = services.BuildServiceProvider();

                // Resolving IMapper right away forces Mapster's container setup to run before the
                // validated compile below.
                provider.GetRequiredService<MapsterMapper.IMapper>();
                var mainAppLogger = provider.GetRequiredService<IAppLogger<App>>();

                // The fatal handler here gets the logger from the new provider, because the
                // _logger field is not assigned until this property returns.
                try
                {

                    // Compile avec vérification
                    TypeAdapterConfig.GlobalSettings.Compile(true);
                }
                catch (Exception ex)
                {
                    HandleFatalException("ConfigureServices - Mapster", ex, mainAppLogger);
                }

                return provider;
            }
        }

        /// <summary>
        /// Because the method is async void, an exception thrown after the await reaches the
        /// dispatcher handler, not a caller.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {

            // Forcer l'injection de la culture
            var culture = System.Globalization.CultureInfo.GetCultureInfo("fr-FR");
            // The culture must be set before base.OnStartup and before any window is created, so
            // every binding formats numbers and dates as fr-FR.
            System.Globalization.CultureInfo.CurrentCulture = culture;
            System.Globalization.CultureInfo.CurrentUICulture = culture;
            // Pour HandyControl
            HandyControl.Tools.ConfigHelper.Instance.SetLang("fr-FR");

            // Force WPF à utiliser la culture fr-FR pour tous les FrameworkElements
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(culture.IetfLanguageTag))
            );

            // Appeler la méthode de base
            base.OnStartup(e);

            // Le thème choisi dans les paramètres (SettingsViewModel) est rétabli au démarrage.
            DRADETO.ERP.UI.Desktop.Extensions.ThemeExtensions.AppTheme_SetTheme(Services.GetRequiredService<ILocalConfigService<DRADETO.ERP.UI.Desktop.Configuration.ERPUserConfig>>().Get(null).IsDarkMode);

            // 2. Lancement Différé
            var mainViewModel = Services.GetRequiredService<MainWindow>();
            // If the window's DataContext is not a MainViewModel, no window is shown and the
            // application stays open with nothing on screen.
            var viewModel = mainViewModel.DataContext as MainViewModel;

            if (viewModel != null)
            {
                mainViewModel.Show();
                // The window is shown before InitializeCommand runs, so initial loading happens
                // while the window is visible.
                await viewModel.InitializeCommand.ExecuteAsync(null);
            }
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            HandleFatalException("UI Thread", e.Exception);
            // The exception is marked as handled only after HandleFatalException returns, and that
            // method always exits the process.
            e.Handled = true;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject may not be an Exception, in which case a null is logged along with
            // the message.
            HandleFatalException("AppDomain", e.ExceptionObject as Exception);
        }

        private void TaskScheduler_UnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            HandleFatalException("Task Scheduler", e.Exception);
            // SetObserved runs only if HandleFatalException returns, and it always exits before
            // that.
            e.SetObserved();
        }

        /// <summary>
        /// Every path through this method ends the process with exit code 1 once the user closes
        /// the message box.
        /// </summary>
        private void HandleFatalException(string source, Exception? ex, IAppLogger? internalLogger = null)
        {
            var msg = $"Crash critique détecté dans {source}";

            // On utilise le logger secondaire s'il est fourni, sinon on tente le champ principal
            if (internalLogger != null) internalLogger.Fatal(ex, msg);
            else _logger?.Fatal(ex, msg);

            // 2. Alerte Visuelle
            MessageBox.Show(
                $"Une erreur critique est survenue ({source}).\n\n" +
                "L'application doit fermer. Un rapport d'erreur a été généré.",
                "Erreur Fatale",
                MessageBoxButton.OK,
                MessageBoxImage.Error);

            // 3. Arrêt immédiat (Fail Fast)
            Environment.Exit(1);
        }
    }
}
