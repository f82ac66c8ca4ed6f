/*
 * View model for planning an intervention. It loads the intervention, then the active technicians,
 * and keeps three things in sync: a checkbox list of users, a responsable list built from the
 * checked users, and alert flags for the planned dates and the responsable. Users are loaded after
 * the entity because each checkbox starts from ItemToEdit.SelectedUsers. Each change to a user
 * item rebuilds the responsable list. Saving copies the checked users and the chosen responsable
 * back into ItemToEdit before sending it to the service. Two commands open the linked site and
 * devis in their own windows.
 */
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.Core.Model.DTO;
using Fenvanex.Framework.Net.UI.Core.Extensions;
using Fenvanex.Framework.Net.UI.Core.Messages;
using Fenvanex.Framework.Net.UI.Core.Model;
using Fenvanex.Framework.Net.UI.WPF.Services;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels;

internal partial class InterventionToPlanEditViewModel : ERPFormViewModelBase<BInterventionToPlan>
{
    public override string Title
    {
        get
        {
            // An item without an Id has not been saved yet, so the title shows the creation text.
            if (ItemToEdit is null || ItemToEdit.Id is null)
                return $"Nouvelle planification d'intervention";

            // The null-conditional on Site means an intervention without a site gets an empty site
            // name rather than an exception.
            return $"Planification de l'intervention du site {ItemToEdit?.Site?.Nom_Site}";
        }
    }

    public override string IconKey => "Pencil";

    public override string Subtitle
    {
        get
        {
            if (ItemToEdit is not null)
            {
                // The client name is shown only when the site carries one; every other case falls
                // through to the generic prompt.
                if (ItemToEdit.Site?.NomClient is not null)
                    return $"Site du client {ItemToEdit.Site.NomClient}";
            }

            return "Renseignez les informations de la nouvelle intervention";
        }
    }

    [ObservableProperty]
    private bool showRealisation;

    [ObservableProperty]
    private ObservableCollection<ModelBaseToSelect<AppUserToList>> allUsersToSelect;

    [ObservableProperty]
    private ObservableCollection<AppUserToList> usersForResponsable;

    [ObservableProperty]
    private int? selectedResponsableUserId;

    /// <summary>
    /// Called by the generated setter whenever the responsable changes, so the bound alert and
    /// SaveCommand's enabled state are read again.
    /// </summary>
    partial void OnSelectedResponsableUserIdChanged(int? value)
    {
        OnPropertyChanged(nameof(HasResponsableAlert));
        SaveCommand.NotifyCanExecuteChanged();
    }

    [ObservableProperty]
    private bool? isReadOnly = false;

    /// <summary>
    /// Indique si la date de début ou de fin de planification est manquée.
    /// </summary>
    public bool HasPlanifcationAlert
    {
        get
        {
            if (ItemToEdit is not null)
            {
                // True only when exactly one of the two planned dates is set. Both set or both
                // empty gives false; for example, a start date with no end date gives true.
                if ((ItemToEdit.Date_Planifiee_Debut is not null && ItemToEdit.Date_Planifiee_Fin is null)
                    || (ItemToEdit.Date_Planifiee_Debut is null && ItemToEdit.Date_Planifiee_Fin is not null))
                    return true;
            }

            return false;
        }
    }
    /// <summary>
    /// Indique le message d'alert de planification.
    /// </summary>
    public string? PlanifcationAlertMessage
    {
        get
        {
            if (ItemToEdit is not null)
            {
                // Mirrors HasPlanifcationAlert and returns null when there is nothing to report.
                if (ItemToEdit.Date_Planifiee_Debut is not null && ItemToEdit.Date_Planifiee_Fin is null)
                    return "Veuillez saisir une date de fin de planification";

                if (ItemToEdit.Date_Planifiee_Debut is null && ItemToEdit.Date_Planifiee_Fin is not null)
                    return "Veuillez saisir une date de début de planification";
            }
            return null;
        }
    }

    /// <summary>
    /// Indique si un responsable doit être sélectionné.
    /// </summary>
    public bool HasResponsableAlert
    {
        get
        {
            // AllUsersToSelect is created in the constructor, so this can run before users are
            // loaded. For example, one checked technician with no responsable gives false, while
            // two checked technicians with none chosen give true.
            var assignedUsers = AllUsersToSelect.Where(o => o.IsSelected);
            // Alerte responsable uniquement lorsque plus d'un technicien est sélectionné
            if (assignedUsers is not null && assignedUsers.Count() > 1)
            {
                if (SelectedResponsableUserId == null)
                    return true;
            }
            return false;
        }
    }



    /// <summary>
    /// Both collections start empty so the alert and refresh logic never see null. showRealisation
    /// is written to the backing field, so no change notification is raised during construction.
    /// </summary>
    public InterventionToPlanEditViewModel(IAppLogger appLogger, IDesktopUIService uiService, IERPService service,
        FilesViewModel interventionFilesViewModel, BInterventionToPlan instance, ERPAccountStore accountStore,
        bool showRealisation = false) : base(appLogger, uiService, service, accountStore, instance)
    {
        AllUsersToSelect = new();
        UsersForResponsable = new();
        this.showRealisation = showRealisation;
    }


    protected override async Task InitializeAsync()
    {
        await base.InitializeAsync();

        // Load entity and associated data in proper order
        await LoadEntityAsync();
        // Must run after LoadEntityAsync, since the assigned flags of the users are read from the
        // loaded ItemToEdit.
        await LoadUsersAsync();


    }

    /// <summary>
    /// The site and devis commands depend on the current item, so their availability is
    /// re-evaluated. Seeding SelectedResponsableUserId from the item also refreshes the responsable
    /// alert through its change hook.
    /// </summary>
    protected override void OnItemToEditChanged()
    {
        base.OnItemToEditChanged();

        ShowSiteCommand.NotifyCanExecuteChanged();
        ShowDevisCommand.NotifyCanExecuteChanged();

        if (ItemToEdit is not null)
            SelectedResponsableUserId = ItemToEdit.ResponsableUser?.Id;
    }

    protected override void OnItemToEditPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
    {
        base.OnItemToEditPropertyChanged(e);

        // A new SelectedUsers list on the item must be reflected in the responsable choices.
        if (e.PropertyName == nameof(BInterventionToPlan.SelectedUsers))
        {
            RefreshUsersForResponsable();
            OnPropertyChanged(nameof(HasResponsableAlert));
            SaveCommand.NotifyCanExecuteChanged();
        }
        if (e.PropertyName == nameof(BInterventionToPlan.ResponsableUser))
        {
            OnPropertyChanged(nameof(HasResponsableAlert));
            SaveCommand.NotifyCanExecuteChanged();
        }
        // Either date can switch the planning alert on or off, so both the flag and its message
        // are re-raised.
        if (e.PropertyName is nameof(BInterventionToPlan.Date_Planifiee_Debut) or nameof(BInterventionToPlan.Date_Planifiee_Fin))
        {
            OnPropertyChanged(nameof(HasPlanifcationAlert));
            OnPropertyChanged(nameof(PlanifcationAlertMessage));
            SaveCommand.NotifyCanExecuteChanged();
        }
    }

    protected override void RefreshCommandsState()
    {
        base.RefreshCommandsState();
    }
    /// <summary>
    /// For a saved item, a fresh copy is fetched for editing. Planned dates already present on the
    /// local item override the fetched ones, so dates supplied with the instance survive the
    /// reload. A failed or empty call yields null; a new or null item is returned unchanged.
    /// </summary>
    protected override async Task<BInterventionToPlan?> LoadEntityCoreAsync()
    {
        if (ItemToEdit is not null)
        {
            if (ItemToEdit.Id is not null)
            {
                var editResult = await _service.InterventionToPlan_GetForEditAsync(ItemToEdit.Id.Value);

                if (editResult is not null && HandleApiResult(editResult) && editResult.Data is not null)
                {
                    if (ItemToEdit.Date_Planifiee_Debut is not null)
                        editResult.Data.Date_Planifiee_Debut = ItemToEdit.Date_Planifiee_Debut;

                    if (ItemToEdit.Date_Planifiee_Fin is not null)
                        editResult.Data.Date_Planifiee_Fin = ItemToEdit.Date_Planifiee_Fin;

                    return editResult.Data;
                }

                return null;
            }
        }

        return ItemToEdit;
    }

    private async Task LoadUsersAsync()
    {
        // Only active technicians can be assigned.
        var req = new DRADETO.ERP.Shared.Model.Service.ErpUsersSearchRequest
        {
            IsActive = true,
            IsTechnicien = true
        };
        var result = await _service.ErpUsers_Search(req, CancellationToken.None);

        // If the search fails or returns no items, AllUsersToSelect keeps its previous content,
        // but the responsable list is still refreshed below.
        if (result is not null && HandleApiResult(result))
        {
            var users = result.Data?.Items;
            if (users is not null)
            {
                // Assigning a new collection raises a change for the whole list; users are added
                // in FullName order.
                AllUsersToSelect = new();
                foreach (var user in users.OrderBy(o => o.FullName))
                {
                    bool assigned = false;
                    if (ItemToEdit is not null && ItemToEdit.SelectedUsers is not null)
                        assigned = ItemToEdit.SelectedUsers.Any(o => o.Id == user.Id);

                    var item = new ModelBaseToSelect<AppUserToList>(user, assigned);
                    AllUsersToSelect.Add(item);

                    // Any property change on an item triggers a refresh, not only IsSelected.
                    item.PropertyChanged += AddedUser_PropertyChanged;
                }
            }
        }

        RefreshUsersForResponsable();
    }

    private void AddedUser_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        RefreshUsersForResponsable();
    }

    private void RefreshUsersForResponsable()
    {
        // Updates UsersForResponsable in place instead of rebuilding it: unchecked users are
        // removed, newly checked ones are added, and existing entries are kept. The ToList
        // snapshots allow the collection to be modified while it is being enumerated.
        var selectedUsers = AllUsersToSelect.Where(o => o.IsSelected).Select(o => o.ItemToSelect).ToList();
        // Add users
        foreach (var user in selectedUsers.Where(o => !UsersForResponsable.Any(u => u.Id == o.Id)).ToList())
        {
            UsersForResponsable.Add(user);
        }
        // Remove users
        foreach (var user in UsersForResponsable.Where(o => !selectedUsers.Any(u => u.Id == o.Id)).ToList())
        {
            UsersForResponsable.Remove(user);
        }
        // A responsable whose checkbox was cleared cannot stay selected. Setting null here raises
        // OnSelectedResponsableUserIdChanged.
        if (SelectedResponsableUserId is not null && !UsersForResponsable.Any(u => u.Id == SelectedResponsableUserId.Value))
            SelectedResponsableUserId = null;

        UsersForResponsable.Sort(o => o.LastName, false);

        OnPropertyChanged(nameof(HasResponsableAlert));
        SaveCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Returns the Id reported by the service, or null when there is no item or the call fails.
    /// </summary>
    protected override async Task<object?> SaveCoreAsync()
    {
        int? resultId = null;

        if (ItemToEdit is not null)
        {
            // Sélection users
            ItemToEdit.SelectedUsers = [];
            // The assignment list is replaced rather than merged, so unchecked users are dropped.
            // For a new intervention, InterventionId is copied while ItemToEdit.Id may still be
            // null.
            foreach (var user in AllUsersToSelect.Where(o => o.IsSelected))
            {
                ItemToEdit.SelectedUsers.Add(new InterventionUserToList
                {
                    Id = user.ItemToSelect.Id,
                    InterventionId = ItemToEdit.Id,
                    FirstName = user.ItemToSelect.FirstName,
                    LastName = user.ItemToSelect.LastName
                });
            }

            // Sélection responsable
            var responsable = UsersForResponsable.FirstOrDefault(u => u.Id == SelectedResponsableUserId);
            // The responsable is looked up among the checked users only. When no match is found,
            // the intervention is saved without a responsable.
            if (responsable is not null)
            {
                ItemToEdit.ResponsableUser = new InterventionUserToList
                {
                    Id = responsable.Id,
                    InterventionId = ItemToEdit.Id,
                    FirstName = responsable.FirstName,
                    LastName = responsable.LastName
                };
            }
            else
            {
                ItemToEdit.ResponsableUser = null;
            }

            var entityResult = await _service.InterventionToPlan_EditAsync(ItemToEdit);
            if (entityResult is not null && HandleApiResult(entityResult))
            {
                // resultId stays null when the service succeeds but returns no value.
                if (entityResult.Data.HasValue)
                    resultId = entityResult.Data.Value;
            }
        }

        return resultId;
    }

    private bool CanShowSite() => ItemToEdit is not null && ItemToEdit.Site is not null;
    [RelayCommand(CanExecute = nameof(CanShowSite))]
    private void ShowSite()
    {
        if (ItemToEdit is not null && ItemToEdit.Site is not null)
        {
            // Only the site Id is copied into the new edit object.
            var site = new BSiteToEdit
            {
                Id = ItemToEdit.Site.Id
            };

            var vm = ActivatorUtilities.CreateInstance<SiteEditViewModel>(App.CurrentApp.Services, site);
            // When the site window succeeds, an EntityChangedMessage for BSiteToEdit is broadcast
            // on the default weak messenger.
            UI.OpenWindow<SiteEditView, object>(vm,
                onSuccess: () => WeakReferenceMessenger.Default.Send(new EntityChangedMessage<BSiteToEdit>()));
        }
    }

    private bool CanShowDevis()
    {
        if (ItemToEdit is not null)
            return ItemToEdit.DevisId.HasValue;

        return false;
    }
    [RelayCommand(CanExecute = nameof(CanShowDevis))]
    private void ShowDevis()
    {
        if (ItemToEdit is not null)
        {
            if (ItemToEdit.DevisId.HasValue)
            {
                // The devis is opened with the current company Id from the account store. Unlike
                // the site window, no message is sent when it closes.
                var devis = new BDevisToEdit
                {
                    Id = ItemToEdit.DevisId,
                    CompanyId = _accountStore.CurrentCompanyId
                };

                var vm = ActivatorUtilities.CreateInstance<DevisEditViewModel>(App.CurrentApp.Services, devis);
                UI.OpenWindow<DevisEditView, object>(vm);
            }
        }
    }
}
