using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.Core.Services.Abstractions;
using Fenvanex.Framework.Net.UI.Core.ViewModels;
using Fenvanex.Framework.Net.UI.WPF.Configuration;
using Fenvanex.Framework.Net.UI.WPF.Services;
using CommunityToolkit.Mvvm.Input;
using System;

namespace Fenvanex.Framework.Net.UI.WPF.ViewModels;

/// <summary>
/// ViewModel de base spécialisé pour la gestion de listes en mode Desktop.
/// <para>
/// Cette classe étend <see cref="ListViewModelBase{TEntity}"/> en injectant l'implémentation 
/// Desktop du service UI et en gérant la persistance automatique des paramètres de l'utilisateur.
/// </para>
/// </summary>
/// <typeparam name="TEntity">Le type de l'entité affichée dans la liste (doit être un objet de classe).</typeparam>
/// <typeparam name="TSettings">Le type de configuration spécifique à la liste (doit hériter de <see cref="ListViewConfigBase"/>).</typeparam>
public abstract class DesktopListViewModelBase<TEntity, TSettings> : ListViewModelBase<TEntity>, IHasSettings<TSettings>
	where TEntity : class, new()
	where TSettings : ListViewConfigBase, new()
{
	private readonly IDesktopUIService? _uiService;
	protected readonly ILocalConfigService<TSettings>? _settingsService;

	/// <summary>
	/// Accesseur typé pour profiter de la navigation multi-fenêtres de l'UI Service Desktop.
	/// </summary>
	protected override IUIService UI => _uiService!;

	/// <summary>
	/// Obtient la configuration actuelle de la vue.
	/// L'initialisation par défaut avec <see cref="Activator.CreateInstance{T}"/> garantit 
	/// que les commandes liées à cette propriété ne plantent pas avant le chargement effectif des settings.
	/// </summary>
	public TSettings CurrentSettings { get; protected set; } = new();

	/// <summary>
	/// Constructeur principal injectant les dépendances nécessaires au fonctionnement de la vue.
	/// </summary>
	/// <param name="logger">Service de journalisation.</param>
	/// <param name="uiService">Service d'interaction utilisateur (spécifique Desktop).</param>
	/// <param name="settingsService">Service de sauvegarde local des paramètres.</param>
	public DesktopListViewModelBase(IAppLogger? logger,IDesktopUIService? uiService, ILocalConfigService<TSettings>? settingsService)
		: base(logger, uiService)
	{
		// Ties the messaging token to this instance's ViewModelKey.
		MessageToken = ViewModelKey;
		_uiService = uiService;
		_settingsService = settingsService;

		// Runs last so the settings service is already assigned; called earlier, LoadSettings
		// would return at once and only defaults would apply.
		InitializeDefaultState();
	}

	/// <summary>
	/// Constructeur sans paramètres.
	/// <para>
	/// Il déclenche l'exécution du constructeur principal en injectant des valeurs nulles ou vides.
	/// Il est indispensable pour que le concepteur XAML de Visual Studio puisse instancier 
	/// le ViewModel afin de prévisualiser l'interface graphique.
	/// On utilise la null-forgiving operator (!) pour éviter les erreurs de compilation.
	/// </para>
	/// </summary>
	protected DesktopListViewModelBase() : this(null!, null!, null!) { }

	#region Gestion de la Configuration

	/// <summary>
	/// Charge les paramètres sauvegardés depuis le disque pour cette instance de ViewModel.
	/// Si aucune configuration n'est trouvée, assure un retour à la safe config.
	/// </summary>
	public void LoadSettings()
	{
		// Without a service, as under the designer constructor, the default settings stay in
		// place.
		if (_settingsService == null) return;
		// Settings are keyed by the concrete type name, so every instance of the same list class
		// shares one saved entry.
		var saved = _settingsService.Get(GetType().Name);
		// A missing entry falls back to fresh defaults.
		CurrentSettings = saved ?? new TSettings();
	}

	/// <summary>
	/// Applique les paramètres enregistrés à l'état actuel du ViewModel de liste.
	/// </summary>
	protected virtual void InitializeDefaultState()
	{
		// The flag marks the sort assignments below as a restore rather than a user change;
		// finally clears it even if loading throws.
		_isInitializing = true;
		try
		{
			LoadSettings();

			this.SortMemberPath = CurrentSettings.SortMemberPath;
			this.SortDirection = CurrentSettings.SortDirection;
		}
		finally
		{
			_isInitializing = false;
		}
	}

	/// <summary>
	/// Sauvegarde l'état visuel actuel du ViewModel dans l'objet de paramètres et force la persistance. 
	/// </summary>
	public void SaveSettings()
	{
		// Copies the live sort state into the settings object before persisting.
		this.CurrentSettings.SortMemberPath = this.SortMemberPath;
		this.CurrentSettings.SortDirection = this.SortDirection;
		// Requires a settings service; Cleanup checks for one before calling.
		_settingsService!.Save(GetType().Name, this.CurrentSettings);
	}

	#endregion

	#region Commandes et Actions

	/// <summary>
	/// Met à jour les commandes dépendant de l'état du formulaire.
	/// Typiquement utilisé pour réactiver le bouton "Rechercher" si l'utilisateur change de critère.
	/// </summary>
	protected override void RefreshCommandsState()
	{
		// Only the search command's enabled state is re-evaluated here.
		SearchCommand.NotifyCanExecuteChanged();
	}

	/// <summary>
	/// Exécute les tâches de nettoyage lors de la fermeture de la vue (en gérant notamment la persistance des réglages).
	/// </summary>
	protected override void Cleanup()
	{
		// Saves before base cleanup runs, while the sort state is still set.
		if (_settingsService != null)
		{
			SaveSettings();
		}
		base.Cleanup();
	}
	#endregion
}
