using DRADETO.ERP.Shared.Model.Service;
using Fenvanex.Framework.Net.UI.Core.Model;
using static DRADETO.ERP.Shared.Enums;
using DRADETO.ERP.Shared.Model;
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Desktop.ViewModels.Base;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentValidation;
using HandyControl.Data;
using HandyControl.Tools.Extension;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using FluentValidation.Results;
using GongSolutions.Wpf.DragDrop;
using System.Windows;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    /// <summary>
    /// ViewModel d'édition du fiche Company (CompanyEditView)
    /// </summary>
    internal partial class CompanyEditViewModel : ERPFormViewModelBase<BAppCompanyToEdit>, IDropTarget
    {
        #region ─── Ajouter ici les déclarations instances supplémentaire pur la vue Detail Edit Report ────────────────────────────

        // Double d'un champ déclaré dans CompanyEditViewModel.cs : hors build, la version construite est celle de CompanyEditViewModel.cs
#if OTHER_VERSION
        [ObservableProperty]
        public List<Tuple<DocumentType, string>> documentTypes;

        [ObservableProperty]
        public List<BDepartementConfigurationToEdit> departementsConfiguration;

        [ObservableProperty]
        public List<BAppNumberingToEdit> numberings;
#endif
        #endregion

        #region ─── Relance paramètres ──────────────────────────────────────────────────────────────────────

        [RelayCommand(CanExecute = nameof(CanCancelRelanceEdit))]
        private async Task CancelRelanceEdit()
        {
            if (DisplayedReport != null)
            {
                // Cancelling reloads the displayed report from the service rather than restoring a
                // local copy; on a failed call or null data the edited values stay on screen while
                // the edit mode is still closed.
                var result = await _service.CompanyReport_GetForEditAsync(DisplayedReport.AppCompanyId, DisplayedReport.ReportType);
                if (result.IsSuccess && result.Data is not null)
                {
                    // Only the entry whose ReportType matches is replaced, so the other reports
                    // keep their unsaved state; if the reloaded type is no longer in Reports,
                    // nothing is swapped and the edit mode is still left.
                    int index = Reports.FindIndex(r => r.ReportType == result.Data.ReportType);
                    if (index >= 0)
                    {
                        // Replacing an element of the list does not raise a change on its own, so
                        // the views bound to Reports and to the derived Displayed properties are
                        // notified by hand just after.
                        Reports[index] = result.Data;
                        OnPropertyChanged(nameof(Reports));
                        OnPropertyChanged(nameof(DisplayedReport));
                        OnPropertyChanged(nameof(DisplayedRelanceParametres));
                    }
                }
            }
            // Reached whether or not the reload succeeded, so Cancel always leaves the edit mode.
            IsEditingRelance = false;
            RefreshCommandsState();
        }

        // Double d'un champ déclaré dans CompanyEditViewModel.cs : hors build, la version construite est celle de CompanyEditViewModel.cs
#if OTHER_VERSION
        [ObservableProperty]
        public bool isEditingRelance;
#endif
        #endregion

        #region ─── Facturation paramètres ────────────────────────────────────────────────────────────────

        private bool CanEnterEditFacturationParametre()
        {
            // Entering edit needs at least one of the two settings blocks to be shown; with
            // neither there is nothing to edit.
            return !IsEditingFacturationParametres
                && (DisplayedDevisFacturationSettings != null
                    || DisplayedFactureFacturationSettings != null);
        }

        [RelayCommand(CanExecute = nameof(CanEnterEditFacturationParametre))]
        private void EnterEditFacturationParametre()
        {
            IsEditingFacturationParametres = true;
            RefreshCommandsState();
        }

        // Double d'un champ déclaré dans CompanyEditViewModel.cs : hors build, la version construite est celle de CompanyEditViewModel.cs
#if OTHER_VERSION
        [ObservableProperty]
        public bool isEditingFacturationParametres;
#endif

        private bool CanSaveFacturationParametre()
        {
            return IsEditingFacturationParametres
                && (DisplayedDevisFacturationSettings != null
                    || DisplayedFactureFacturationSettings != null);
        }

        [RelayCommand(CanExecute = nameof(CanSaveFacturationParametre))]
        async Task SaveFacturationParametreAsync()
        {
            // Only one settings block is saved per call: when the quote settings are present, the
            // invoice settings are never sent, even if both are shown.
            if (DisplayedDevisFacturationSettings != null)
            {
                var result = await _service.CompanyFacturationSettings_EditAsync(DisplayedDevisFacturationSettings);
                // The edit mode is only left on success, so a failed save keeps the form open with
                // the user's changes.
                if (HandleApiResult<bool>(result))
                {
                    IsEditingFacturationParametres = false;
                    RefreshCommandsState();
                    // Reports are reloaded after leaving edit mode so the Displayed settings
                    // reflect what the service stored.
                    await LoadReportsAsync();
                }
            }
            else if (DisplayedFactureFacturationSettings != null)
            {
                var result = await _service.CompanyFacturationSettings_EditAsync(DisplayedFactureFacturationSettings);
                if (HandleApiResult<bool>(result))
                {
                    IsEditingFacturationParametres = false;
                    RefreshCommandsState();
                    await LoadReportsAsync();
                }
            }
        }
        
        private bool CanCancelFacturationParametreEdit()
        {
            return IsEditingFacturationParametres;
        }

        [RelayCommand(CanExecute = nameof(CanCancelFacturationParametreEdit))]
        private async Task CancelFacturationParametreEdit()
        {
            // Recharger pour annuler les modifications
            if (DisplayedReport is not null)
            {
                var result = await _service.CompanyReport_GetForEditAsync(DisplayedReport.AppCompanyId, DisplayedReport.ReportType);

                if (result.IsSuccess && result.Data is not null)
                {
                    int index = Reports.FindIndex(r => r.ReportType == result.Data.ReportType);
                    if (index >= 0)
                    {
                        // Same swap-and-notify as the reminder cancel, raising the two settings
                        // properties instead of the reminder one.
                        Reports[index] = result.Data;
                        OnPropertyChanged(nameof(Reports));
                        OnPropertyChanged(nameof(DisplayedReport));
                        OnPropertyChanged(nameof(DisplayedDevisFacturationSettings));
                        OnPropertyChanged(nameof(DisplayedFactureFacturationSettings));
                    }
                }
            }

            // Reached even when the reload fails, so the user is never stuck in edit mode.
            IsEditingFacturationParametres = false;
            RefreshCommandsState();
        }
        #endregion

        
        public bool FilterTypesContratsActifs
        {
            get => filterTypesContratsActifs;
            set
            {
                // The guard stops a reload when the bound value is set to what it already holds.
                if (filterTypesContratsActifs != value)
                {
                    SetProperty(ref filterTypesContratsActifs, value);
                    // The reload is started without waiting, so the setter returns before the list
                    // is refreshed.
                    LoadTypesContratsCommand?.ExecuteAsync(null);
                }
            }
        }

        #region ─── Types de contrats ────────────────────────────────────────────────────────────────────────────────────────────────

        [RelayCommand]
        protected async Task LoadTypesContratsAsync()
        {
            // A company with no Id yet has no stored contract types, so the list is left as it is.
            if (ItemToEdit?.Id is int id)
            {
                // The filter flag is passed as read here; it changes before each reload triggered
                // by the setter.
                var result = await _service.TypesContrats_Search(new TypeContratSearchRequest { CompanyId = id, IsActive = filterTypesContratsActifs ? true : null }, default);
                if (HandleApiResult(result))
                {
                    CompanyTypeContrats = new ObservableCollection<BTypeContratToEdit>(_service.TryMapTypesContratsList(result.Data?.Items ?? []));
                }
            }
        }

        // Double d'un champ déclaré dans CompanyEditViewModel.cs : hors build, la version construite est celle de CompanyEditViewModel.cs
#if OTHER_VERSION
        [ObservableProperty]
        ObservableCollection<BTypeContratToEdit>? companyTypeContrats = null;
#endif

        [RelayCommand]
        private void AddTypeContrat()
        {
            // A new contract type needs the company Id as its owner; an unsaved company cannot
            // have one.
            if (ItemToEdit is null || ItemToEdit.Id is null) return;

            var newRib = new BTypeContratToEdit
            {
                CompanyId = ItemToEdit.Id.Value
            };

            var detailEditModalViewModel = ActivatorUtilities.CreateInstance<TypeContratEditViewModel>(
                App.CurrentApp.Services,
                newRib
            );

            // The list is reloaded when the edit window closes, whether the user saved or not.
            UI.OpenWindow<TypeContratEditView, object>(
                detailEditModalViewModel,
                null,
                false,
                new Action(async () =>
                {
                    await LoadTypesContratsAsync();
                }));
        }

        [RelayCommand]
        private void EditTypeContrat(BTypeContratToEdit typeContrat)
        {
            var detailEditModalViewModel = ActivatorUtilities.CreateInstance<TypeContratEditViewModel>(
                App.CurrentApp.Services, typeContrat);
            UI.OpenWindow<TypeContratEditView, object>(
                detailEditModalViewModel,
                null,
                false,
                new Action(async () =>
                {
                    await LoadTypesContratsAsync();
                }));
        }

        [RelayCommand]
        private async Task DeleteTypeContratAsync(BTypeContratToEdit typeContrat)
        {
            // No selection, or an item without Id (never stored): nothing to delete on the
            // service.
            if (typeContrat?.Id == null) return;

            var confirm = await UI.ConfirmAsync<ValidationDialogView>($"Supprimer le type de contrat '{typeContrat.Nom}' ?");
            if (confirm)
            {
                var result = await _service.TypeContrat_DeleteAsync(typeContrat.Id.Value);
                if (HandleApiResult(result))
                {
                    await LoadTypesContratsAsync();
                }
            }
        }

        #endregion
        #region ─── Ribs ────────────────────────────────────────────────────────────────────────────────────────────────

        // Double d'un champ déclaré dans CompanyEditViewModel.cs : hors build, la version construite est celle de CompanyEditViewModel.cs
#if OTHER_VERSION
        [ObservableProperty]
        ObservableCollection<BAppCompanyRIBToEdit>? companyRibs = null;

        [ObservableProperty]
        public bool isEditingNumbering;

        [ObservableProperty]
        public bool isEditingEmail;
#endif

        /// <summary>
        /// Not a command, unlike the other loaders; it is called after each RIB window closes or a
        /// RIB is deleted.
        /// </summary>
        protected async Task LoadRibsAsync()
        {
            if (ItemToEdit?.Id is int id)
            {
                var result = await _service.Rib_SearchAsync(id);
                if (HandleApiResult(result))
                {
                    CompanyRibs = new ObservableCollection<BAppCompanyRIBToEdit>(_service.TryMapRibsList(result.Data?.Items ?? []));
                }
            }
        }

        [RelayCommand]
        private void AddRib()
        {
            // Same rule as for contract types: a RIB is attached to the company Id, so an unsaved
            // company cannot get one.
            if (ItemToEdit is null || ItemToEdit.Id is null) return;

            var newRib = new BAppCompanyRIBToEdit
            {
                AppCompanyId = ItemToEdit.Id.Value
            };

            var detailEditModalViewModel = ActivatorUtilities.CreateInstance<RibEditViewModel>(
                App.CurrentApp.Services,
                newRib
            );

            UI.OpenWindow<RibEditView, object>(
                detailEditModalViewModel,
                null,
                false,
                new Action(async () =>
                {
                    await LoadRibsAsync();
                }));
        }

        /// <summary>
        /// The command depends on SelectedRib, while the RIB acted on is the command parameter.
        /// </summary>
        private bool CanEditRib() => SelectedRib is not null;

        [RelayCommand(CanExecute = nameof(CanEditRib))]
        private void EditRib(BAppCompanyRIBToEdit rib)
        {
            var detailEditModalViewModel = ActivatorUtilities.CreateInstance<RibEditViewModel>(
                App.CurrentApp.Services, rib);
            UI.OpenWindow<RibEditView, object>(
                detailEditModalViewModel,
                null,
                false,
                new Action(async () =>
                {
                    await LoadRibsAsync();
                }));
        }

        private bool CanDeleteRib() => SelectedRib is not null;

        [RelayCommand(CanExecute = nameof(CanDeleteRib))]
        private async Task DeleteRibAsync(BAppCompanyRIBToEdit rib)
        {
            // Id est nullable on vérifie que c'est bien renseigné
            if (rib.Id == null) return;

            var confirm = await UI.ConfirmAsync<ValidationDialogView>($"Supprimer le RIB '{rib.Name}' ?");
            if (confirm)
            {
                var result = await _service.Rib_DeleteAsync(rib.Id.Value);
                if (HandleApiResult(result))
                {
                    await LoadRibsAsync();
                }
            }
        }

        #endregion

        #region ─── Les fichiers ────────────────────────────────────────────────────────────────────────────────────────────────

        // Double d'un champ déclaré dans CompanyEditViewModel.cs : hors build, la version construite est celle de CompanyEditViewModel.cs
#if OTHER_VERSION
        [ObservableProperty]
        ObservableCollection<CompanyAppFileToList>? companyAppFiles = null;
#endif

        [RelayCommand]
        protected async Task LoadCompanyAppFilesAsync()
        {
            if (ItemToEdit?.Id is int id)
            {
                var result = await _service.CompanyAppFile_SearchAsync(new CompanyFileSearchRequest { CompanyId = id, IsActive = FilterOnlyActiveDocuments ? true : null });
                // The result is not checked for success; a null result leaves the list null, which
                // clears the shown files.
                CompanyAppFiles = result?.Data?.Items is { } items ? new ObservableCollection<CompanyAppFileToList>(items) : null;
            }
        }

        [RelayCommand]
        private void AddCompanyAppFile()
        {
            if (ItemToEdit is null || ItemToEdit.Id is null) return;

            var newFile = new BCompanyAppFileToEdit
            {
                CompanyId = ItemToEdit.Id.Value
            };

            var vm = ActivatorUtilities.CreateInstance<CompanyFileAddViewModel>(
                App.CurrentApp.Services, newFile);

            UI.OpenWindow<CompanyFileAddView, object>(
                vm,
                null,
                false,
                new Action(() => AddFileCloseAction(vm)));
        }

        void AddFileCloseAction(CompanyFileAddViewModel vm)
        {
            // Execute on an async command starts the reload without waiting for it.
            LoadCompanyAppFilesCommand.Execute(null);
        }

        [RelayCommand]
        private void EditCompanyAppFile()
        {
            if (SelectedCompanyAppFile is null) return;

            // Only the Id and CompanyId are copied; the edit view model gets the rest of the file
            // data elsewhere.
            var fileToEdit = new BCompanyAppFileToEdit
            {
                Id = SelectedCompanyAppFile.Id,
                CompanyId = SelectedCompanyAppFile.CompanyId
            };

            var vm = ActivatorUtilities.CreateInstance<CompanyFileEditViewModel>(
                App.CurrentApp.Services, fileToEdit);

            UI.OpenWindow<CompanyFileEditView, object>(
                vm,
                null,
                false,
                new Action(() => EditFileCloseAction(vm)));
        }

        void EditFileCloseAction(CompanyFileEditViewModel vm)
        {
            LoadCompanyAppFilesCommand.Execute(null);
        }

        [RelayCommand]
        private async Task DeleteCompanyAppFileAsync()
        {
            if (SelectedCompanyAppFile is null) return;
            // The delete call needs both the company and the file Id; a file without CompanyId is
            // skipped.
            if (SelectedCompanyAppFile.CompanyId is null) return;

            var confirm = await UI.ConfirmAsync<ValidationDialogView>(
                $"Supprimer le fichier '{SelectedCompanyAppFile.Name}' ?");
            if (confirm)
            {
                var result = await _service.CompanyAppFile_DeleteAsync(SelectedCompanyAppFile.CompanyId.Value, SelectedCompanyAppFile.Id.Value);
                if (HandleApiResult(result))
                    await LoadCompanyAppFilesAsync();
            }
        }

        bool CanOpenFile() => SelectedCompanyAppFile != null;

        [RelayCommand(CanExecute = nameof(CanOpenFile))]
        private async Task OpenFileAsync()
        {
            if (SelectedCompanyAppFile != null)
            {
                // IsBusy is reset in finally, so a failed download never leaves the screen busy.
                IsBusy = true;
                try
                {
                    await _service.DownloadAndOpenFileAsync(
                        SelectedCompanyAppFile.Id.Value,
                        SelectedCompanyAppFile?.Name ?? string.Empty,
                        SelectedCompanyAppFile?.Extension ?? ".pdf"
                    );
                }
                catch (Exception ex)
                {
                    // Download or open errors are shown to the user instead of breaking the
                    // command.
                    NotifyError("Impossible d'ouvrir le fichier : " + ex.Message);
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        #endregion

        #region ─── Paramétrage chorus ────────────────────────────────────────────────────────────────

        // Double d'un champ déclaré dans CompanyEditViewModel.cs : hors build, la version construite est celle de CompanyEditViewModel.cs
#if OTHER_VERSION
        [ObservableProperty]
        public BCompanyChorusSettingsToEdit chorusSettings;
#endif
        #endregion

    }
}
