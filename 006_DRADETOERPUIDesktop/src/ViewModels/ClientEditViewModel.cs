/*
 * Edits a single client record. Reference lists (civilités, legal forms, client types) and the
 * client itself come from the ERP service, and child view models for addresses, contacts and sites
 * are built only after that load, from the loaded entity. Edits to the entity's properties flow
 * back through OnItemToEditPropertyChanged, which refreshes the title, command states and address
 * list and starts server-side uniqueness checks that set the alert flags. Company data can be
 * pulled from the PAPI service, either by typing into the suggestion provider or by the
 * TryGetInfosEntreprise command, and mapped onto the entity.
 */
using System.Collections;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model;
using Fenvanex.Framework.Net.Core.Services.PAPIs;
using Fenvanex.Framework.Net.UI.Core.Services;
using Fenvanex.Framework.Net.UI.WPF.Controls.Providers;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Desktop.Services;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;

namespace DRADETO.ERP.UI.Desktop.ViewModels;
internal partial class ClientEditViewModel : ERPFormViewModelBase<BClientToEdit>
{
    [ObservableProperty] private List<string> civilites;
    [ObservableProperty] private List<string> formesJuridiques;
	/// <summary>
	/// ClientTypes is computed from this list, so the attribute raises its change notification
	/// whenever this list is replaced.
	/// </summary>
	[ObservableProperty] [NotifyPropertyChangedFor(nameof(ClientTypes))] 
	private List<ClientTypeToList> clientTypesAll;

    [ObservableProperty] private ClientAdressesViewModel clientAdressesVM;
    [ObservableProperty] private ClientContactsViewModel clientContactsVM;
    [ObservableProperty] private SitesListViewModel sitesListVM;

    [ObservableProperty] private bool? isReadOnly = false;

    // Services PAPI
	private readonly IPAPICompanyService _pAPICompanyService;

	// Données PAPI sélectionnées
    [ObservableProperty] private PAPICompanyResult selectedCompanyInfo;
    [ObservableProperty] private IAsyncSuggestionProvider companyInfosProvider;

	// Gestion des alertes
    [ObservableProperty] private bool siretHasAlert;
    [ObservableProperty] private bool codeClientHasAlert;
    [ObservableProperty] private bool codeComptaHasAlert;

    /// <summary>
    /// Used when the caller already holds the entity; _clientIdToEdit stays null, so loading falls
    /// back to the entity's own Id and saving returns the entity rather than its Id.
    /// </summary>
    public ClientEditViewModel(
        IAppLogger appLogger,
        ERPAccountStore accountStore,
        IDesktopUIService uiService,
        IERPService service,
        IPAPICompanyService pAPICompanyService,
        BClientToEdit instance) : base(appLogger, uiService, service, accountStore, instance)
    {
        _pAPICompanyService = pAPICompanyService;
        InitializeSuggestionProvider();
    }

    /// <summary>
    /// Used when opening by Id; starts from an empty entity, and a null or non-positive Id means a
    /// new client.
    /// </summary>
    public ClientEditViewModel(
        IAppLogger appLogger,
        ERPAccountStore accountStore,
        IDesktopUIService uiService,
        IERPService service,
		IPAPICompanyService pAPICompanyService,
        int? clientIdToEdit) : base(appLogger, uiService, service, accountStore, new BClientToEdit())
    {
		_pAPICompanyService = pAPICompanyService;
		_clientIdToEdit = clientIdToEdit;
        InitializeSuggestionProvider();
    }

    private readonly int? _clientIdToEdit;

    public override string Title => ItemToEdit?.Id == null
    ? "Nouveau client"
    : "Client : " + ItemToEdit?.Nom;

	public override string Subtitle => ItemToEdit?.Id == null
   ? "Renseigner les informations du nouveau client"
   : "Modifier les informations générales";

	public override string IconKey => "AccountEditOutline";

    /// <summary>
    /// Keeps active types plus the one the client currently has, so an existing client's
    /// deactivated type still appears. For example, inactive type 5 stays listed if assigned, and
    /// other inactive types drop out. Null while ClientTypesAll is null.
    /// </summary>
    public List<ClientTypeToList> ClientTypes => ClientTypesAll?.Where(
        o => o.IsActive || o.Id == ItemToEdit?.Client_Type?.Id).ToList();

    protected override void OnItemToEditChanged()
    {
        base.OnItemToEditChanged();
        // The ClientTypes filter and the command's CanExecute both read ItemToEdit, so they must
        // be re-evaluated when it is replaced.
        OnPropertyChanged(nameof(ClientTypes));
        TryGetInfosEntrepriseCommand.NotifyCanExecuteChanged();
    }

    private void InitializeSuggestionProvider()
    {
        CompanyInfosProvider = new AsyncSuggestionProvider(async filter =>
        {
            IEnumerable<PAPICompanyResult> results = [];

            // Blank or short filters skip the service call: "ab" yields an empty list, "abc"
            // triggers a search. A null service result is also turned into an empty list.
            if (!string.IsNullOrWhiteSpace(filter) && filter.Length >= 3)
            {
                results = await _pAPICompanyService.SearchAsync(filter);
            }

            return results ?? [];
        });
    }

    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();
        await LoadEntityAsync();

        if (ItemToEdit != null)
        {
            // The lists are made non-null before child view models receive them. The contacts view
            // model gets only an Id, which may be null for a client not yet saved.
            ItemToEdit.Adresses ??= [];
            ClientAdressesVM = ActivatorUtilities.CreateInstance<ClientAdressesViewModel>(App.CurrentApp.Services, ItemToEdit.Adresses);

            ItemToEdit.Contacts ??= [];
            ClientContactsVM = ActivatorUtilities.CreateInstance<ClientContactsViewModel>(App.CurrentApp.Services);
            ClientContactsVM.ClientId = ItemToEdit.Id ?? _clientIdToEdit;

            SitesListVM = ActivatorUtilities.CreateInstance<SitesListViewModel>(App.CurrentApp.Services, ItemToEdit);
        }
    }
    protected override void OnItemToEditPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
    {
        base.OnItemToEditPropertyChanged(e);
			
		if (e.PropertyName == nameof(BClientToEdit.Nom)
            || e.PropertyName == nameof(BClientToEdit.Siret))
        {
            OnPropertyChanged(nameof(Title));
            OnPropertyChanged(nameof(Subtitle));

            // CanGetInfosEntreprise depends on Nom and Siret, so the button state follows these
            // edits.
            TryGetInfosEntrepriseCommand.NotifyCanExecuteChanged();
        }

        if (e.PropertyName == nameof(BClientToEdit.Adresses)
            || e.PropertyName == nameof(BClientToEdit.MainAdresse))
        {
            // Re-pushes the address list to the child view model when the list or the main address
            // is replaced on the entity.
            ClientAdressesVM?.SetItems(ItemToEdit?.Adresses);
        }

        if (e.PropertyName == nameof(BClientToEdit.Siret))
        {
            // These checks are started without being awaited, so the alert flags update when each
            // service call finishes, once per edit of the field.
            CheckSiretCommand?.ExecuteAsync(null);
        }

        if (e.PropertyName == nameof(BClientToEdit.Code_Client))
        {
            CheckCodeClientCommand?.ExecuteAsync(null);
        }

        if (e.PropertyName == nameof(BClientToEdit.Code_Compta))
        {
            CheckCodeComptaCommand?.ExecuteAsync(null);
        }
    }

    /// <summary>
    /// The three reference lists are reloaded on every load, before the client. An explicit
    /// _clientIdToEdit wins over the entity's Id. With no positive Id the current entity is
    /// returned as is (new client). If a positive Id fails to load, the result is null.
    /// </summary>
    protected override async Task<BClientToEdit?> LoadEntityCoreAsync()
    {
        var civilitesResult = await _service.Civilites_GetList();
        Civilites = civilitesResult.Data;

        var formesResult = await _service.FormesJuridiques_GetList();
        FormesJuridiques = formesResult.Data;

        var clientTypesResult = await _service.ClientTypes_GetList();
        ClientTypesAll = clientTypesResult.Data;

        if ((_clientIdToEdit ?? ItemToEdit?.Id) is int clientId && clientId > 0)
        {
            var apiResult = await _service.Client_GetForEditAsync(clientId);

            if (apiResult is not null && HandleApiResult(apiResult) && apiResult.Data is not null)
            {
                return apiResult.Data;
            }
        }
        else
        {
            return ItemToEdit;
        }

        return null;
    }

    protected override async Task<object?> SaveCoreAsync()
    {
        if (ItemToEdit is not null)
        {
            if (!ItemToEdit.CompanyId.HasValue)
            {
                // A missing CompanyId is filled from the account's current company before sending.
                ItemToEdit.CompanyId = _accountStore.CurrentCompanyId;
            }

            var apiResult = await _service.Client_EditAsync(ItemToEdit);
            if (apiResult is not null && HandleApiResult(apiResult))
            {
                // The returned Id is written back so a new client gets its Id. When opened by Id
                // the caller receives that Id, otherwise the entity. A failed call or a missing Id
                // yields null.
                if (apiResult.Data.HasValue)
                {
                    ItemToEdit.Id = apiResult.Data.Value;

                    if (_clientIdToEdit.HasValue)
                    {
                        return apiResult.Data.Value;
                    }
                    return ItemToEdit;
                }
            }
        }
        return null;
    }
	private bool CanGetInfosEntreprise()
	{
		// Enabled when either Nom or Siret has non-blank text.
		return ItemToEdit != null
			   && (!string.IsNullOrWhiteSpace(ItemToEdit.Nom)
				   || !string.IsNullOrWhiteSpace(ItemToEdit.Siret));
	}

	#region Propriété Company Info si non géré par le client principal

	partial void OnSelectedCompanyInfoChanged(PAPICompanyResult value)
	{
		if (value != null && ItemToEdit != null)
		{
			// Picking a suggestion copies that company's data onto the entity being edited.
			BClientToEdit.MapPapiToEntity(value, ItemToEdit);
		}
	}

	[RelayCommand(CanExecute = nameof(CanGetInfosEntreprise))]
	private async Task TryGetInfosEntrepriseAsync()
	{
		if (ItemToEdit == null) return;

		string searchTerm = string.Empty;
		bool isSearchWithName = false;

		// Siret takes priority over the name; only a name search is flagged for the prefix
		// filtering below.
		if (!string.IsNullOrWhiteSpace(ItemToEdit.Siret))
		{
			searchTerm = ItemToEdit.Siret;

		}
		else if (!string.IsNullOrWhiteSpace(ItemToEdit.Nom))
		{
			searchTerm = ItemToEdit.Nom;
			isSearchWithName = true;
		}

		if (string.IsNullOrEmpty(searchTerm)) return;

		try
		{
			IsBusy = true;

			var results = await _pAPICompanyService.SearchAsync(searchTerm);
			// Returning inside try still runs the finally block, so IsBusy is reset on an empty
			// result too.
			if (results == null || !results.Any()) return;

			// A name search with several hits keeps those whose name starts with the term, using
			// the default case-sensitive StartsWith. If none match, all hits are kept. For
			// example, "DUPONT" with three hits of which one matches gets mapped, but two matches
			// give a warning.
			if (results.Count > 1 && isSearchWithName)
			{
				var filteredResults = results.Where(o => o.NomRaisonSociale?.StartsWith(searchTerm) ?? false).ToList();
				if (filteredResults.Count >= 1)
				{
					results = filteredResults;
				}
			}
			if (results.Count == 1)
			{
				BClientToEdit.MapPapiToEntity(results[0], ItemToEdit);
			}
			else
			{
				NotifyWarning($"Plusieurs résultats pour la recherche '{searchTerm}' !");
			}

		}
		catch (Exception ex)
		{
			// Failures are only logged, and the user sees no message.
			Log.Error(ex, "Erreur recherche PAPI");
		}
		finally
		{
			IsBusy = false;
		}
	}
	#endregion Propriété Company Info si non géré par le client principal

    #region Type de client

    private bool CanEditClientTypes() => true;

    [RelayCommand(CanExecute = nameof(CanEditClientTypes))]
    private void EditClientTypes()
    {
        var vm = ActivatorUtilities.CreateInstance<ClientTypesEditViewModel>(App.CurrentApp.Services);
        // When the types window closes, the types are reloaded so edits made there show up here.
        UI.OpenWindow<ClientTypesEditView, object>(vm, null, false, async () =>
        {
            await EditClientTypesClosedActionAsync(vm);
        });
    }

    private async Task EditClientTypesClosedActionAsync(ClientTypesEditViewModel vm)
    {
        var apiResult = await _service.ClientTypes_GetList();
        this.ClientTypesAll = apiResult.Data;

        // Replaces the client's type with the matching instance from the reloaded list, or clears
        // it if that type no longer exists. The intermediate null makes the final assignment
        // always differ from the current value.
        if (ItemToEdit != null && ItemToEdit.Client_Type != null && this.ClientTypesAll != null)
        {
            var modifiedInstance = this.ClientTypesAll.FirstOrDefault(o => o.Id == ItemToEdit.Client_Type.Id);
            ItemToEdit.Client_Type = null;
            ItemToEdit.Client_Type = modifiedInstance;
        }
    }

    #endregion

    #region Check d'unicité du client

    [RelayCommand]
    private async Task CheckSiret()
    {
        // An empty value clears the alert without calling the service. The client's own Id is sent
        // along with the value, and a null Data is treated as no conflict.
        if (ItemToEdit != null && !string.IsNullOrEmpty(ItemToEdit.Siret))
        {
            var apiResult = await _service.Client_CheckSiretExists(ItemToEdit.Id, ItemToEdit.Siret);
            SiretHasAlert = apiResult.Data ?? false;
        }
        else
        {
            SiretHasAlert = false;
        }
    }

    [RelayCommand]
    private async Task CheckCodeClient()
    {
        if (ItemToEdit != null && !string.IsNullOrEmpty(ItemToEdit.Code_Client))
        {
            var apiResult = await _service.Client_CheckCodeClientExists(ItemToEdit.Id, ItemToEdit.Code_Client);
            CodeClientHasAlert = apiResult.Data ?? false;
        }
        else
        {
            CodeClientHasAlert = false;
        }
    }

    [RelayCommand]
    private async Task CheckCodeCompta()
    {
        if (ItemToEdit != null && !string.IsNullOrEmpty(ItemToEdit.Code_Compta))
        {
            var apiResult = await _service.Client_CheckCodeComptaExists(ItemToEdit.Id, ItemToEdit.Code_Compta);
            CodeComptaHasAlert = apiResult.Data ?? false;
        }
        else
        {
            CodeComptaHasAlert = false;
        }
    }

    #endregion

}
