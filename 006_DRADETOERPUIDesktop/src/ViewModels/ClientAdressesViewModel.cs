/*
 * Manages a client's addresses. The list passed in by the owner is the backing data, and Adresses
 * is a displayed collection holding only its active entries. Add and Edit open an editing window,
 * and their close callbacks write the result into both collections. Delete either deactivates an
 * entry or removes it, depending on its Id. The three SetDefault commands make the selected entry
 * the single default of one kind. Changing SelectedItem re-evaluates the CanExecute state of every
 * selection-dependent command.
 */
using DRADETO.ERP.UI.Desktop.Views;
using DRADETO.ERP.UI.Shared.Model.ToEdit;
using DRADETO.ERP.UI.Shared.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Fenvanex.Framework.Net.Core.Logging;
using Fenvanex.Framework.Net.UI.WPF.Services;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace DRADETO.ERP.UI.Desktop.ViewModels
{
    internal partial class ClientAdressesViewModel : ERPViewModelBase
    {
        /// <summary>
        /// Shared by reference with the owner. Add, Edit and Delete change it directly, so the
        /// owner sees every change, and inactive entries stay in it even though Adresses hides
        /// them.
        /// </summary>
        private readonly List<BClientAdresseToEdit> _parentAdressesList;
        private readonly IERPService _service;

        [ObservableProperty]
        private ObservableCollection<BClientAdresseToEdit> adresses;

        [ObservableProperty]
        private BClientAdresseToEdit? selectedItem;

        public ClientAdressesViewModel(IAppLogger logger, IDesktopUIService uiService, IERPService service, List<BClientAdresseToEdit> parentAdressesList) : base(logger, uiService)
        {
            _service = service;
            _parentAdressesList = parentAdressesList;

            LoadItems(parentAdressesList);
        }

        /// <summary>
        /// Without these notifications, controls bound to the five selection-dependent commands
        /// would keep their old enabled state after the selection changes.
        /// </summary>
        partial void OnSelectedItemChanged(BClientAdresseToEdit? value)
        {
            EditCommand.NotifyCanExecuteChanged();
            DeleteCommand.NotifyCanExecuteChanged();
            SetDefaultContractantCommand.NotifyCanExecuteChanged();
            SetDefaultFactureCommand.NotifyCanExecuteChanged();
            SetDefaultLivraisonCommand.NotifyCanExecuteChanged();
        }

        public void SetItems(List<BClientAdresseToEdit> adressesList)
        {
            LoadItems(adressesList);
        }

        public void LoadItems(List<BClientAdresseToEdit> adressesList)
        {
            if (adressesList != null)
            {
                // Only active entries are shown. A new collection replaces the old one, so the
                // view is told through the Adresses property change. A null list clears the
                // current collection instead of replacing it.
                var filterItem = adressesList.Where(a => a.IsActive).ToList();
                Adresses = new ObservableCollection<BClientAdresseToEdit>(filterItem);
            }
            else
            {
                Adresses?.Clear();
            }
        }

        private bool CanEditOrDelete() => SelectedItem != null;

        [RelayCommand]
        private void Add()
        {
            var model = new BClientAdresseToEdit
            {
                IsActive = true,
                Adresse = new BAdresseToEdit { IsActive = true }
            };

            // The dialog view model is built from the application's services, with the new model
            // passed as an extra constructor argument.
            var vm = ActivatorUtilities.CreateInstance<AdresseEditViewModel>(App.CurrentApp.Services, model);

            void Callback()
            {
                // Runs when the window closes. If Result is not a BClientAdresseToEdit, neither
                // list changes.
                if (vm.Result is BClientAdresseToEdit toSave)
                {
                    _parentAdressesList.Add(toSave);
                    Adresses.Add(toSave);
                }
            }

            UI.OpenWindow<AdresseEditView, object>(vm, null, false, Callback);
        }

        [RelayCommand(CanExecute = nameof(CanEditOrDelete))]
        private void Edit()
        {
            if (SelectedItem != null)
            {
                // The dialog edits a clone, so the original is untouched if no result comes back,
                // and the original reference can still be found in both lists.
                var editModel = SelectedItem.Clone();
                var vm = ActivatorUtilities.CreateInstance<AdresseEditViewModel>(App.CurrentApp.Services, editModel);

                void Callback()
                {
                    if (vm.Result is BClientAdresseToEdit toUpdate)
                    {
                        // If the original is missing from the parent list, the result is appended
                        // so the edit is kept. The displayed collection is updated only when the
                        // original is found there.
                        var index = _parentAdressesList.IndexOf(SelectedItem);
                        if (index >= 0)
                        {
                            _parentAdressesList[index] = toUpdate;
                        }
                        else
                        {
                            _parentAdressesList.Add(toUpdate);
                        }

                        var adrIndex = Adresses.IndexOf(SelectedItem);
                        if (adrIndex >= 0)
                        {
                            Adresses[adrIndex] = toUpdate;
                        }

                        // The old reference is no longer in the list, so the selection moves to
                        // the new instance to stay on the edited entry.
                        SelectedItem = toUpdate;
                    }
                }

                UI.OpenWindow<AdresseEditView, object>(vm, null, false, Callback);
            }
        }

        [RelayCommand(CanExecute = nameof(CanEditOrDelete))]
        private async Task DeleteAsync()
        {
            if (SelectedItem != null)
            {
                var confirm = await UI.ConfirmAsync<ValidationDialogView>("Êtes-vous sûr de vouloir supprimer cette adresse ?");
                if (confirm)
                {
                    var adrToDelete = SelectedItem;
                    // An entry with a positive Id stays in the parent list, flagged inactive
                    // together with its inner address. Any other entry is removed from the parent
                    // list. In both cases it leaves the displayed collection.
                    if (adrToDelete.Id.HasValue && adrToDelete.Id.Value > 0)
                    {
                        adrToDelete.IsActive = false;
                        if (adrToDelete.Adresse != null) adrToDelete.Adresse.IsActive = false;
                    }
                    else
                    {
                        _parentAdressesList.Remove(adrToDelete);
                    }
                    Adresses.Remove(adrToDelete);
                    // Clearing the selection also disables the selection-dependent commands
                    // through OnSelectedItemChanged.
                    SelectedItem = null;
                }
            }
        }

        [RelayCommand(CanExecute = nameof(CanEditOrDelete))]
        private void SetDefaultContractant()
        {
            if (SelectedItem != null)
            {
                foreach (var adr in Adresses)
                {
                    // Afterwards only the selected entry carries the default flag, and it also
                    // gains the matching role flag. Other entries keep their role flags. Example:
                    // if A was the default and B is selected, A ends with false, and B ends with
                    // true and IsContractant true.
                    adr.IsDefautContractant = (adr == SelectedItem);
                    if (adr == SelectedItem)
                    {
                        adr.IsContractant = true;
                    }
                }
                // Setting the property to null and then back raises two change notifications, so
                // bound views rebuild and re-read every item's flags.
                var temp = Adresses; Adresses = null; Adresses = temp;
            }
        }

        [RelayCommand(CanExecute = nameof(CanEditOrDelete))]
        private void SetDefaultFacture()
        {
            if (SelectedItem != null)
            {
                foreach (var adr in Adresses)
                {
                    // Same single-default rule as for the contracting party, applied to billing.
                    // The selected entry also becomes a billing address.
                    adr.IsDefautFacture = (adr == SelectedItem);
                    if (adr == SelectedItem)
                    {
                        adr.IsFacture = true;
                    }
                }
                // Rebinds the collection so the changed billing flags are displayed.
                var temp = Adresses; Adresses = null; Adresses = temp;
            }
        }

        [RelayCommand(CanExecute = nameof(CanEditOrDelete))]
        private void SetDefaultLivraison()
        {
            if (SelectedItem != null)
            {
                foreach (var adr in Adresses)
                {
                    // Same single-default rule, applied to delivery. The selected entry also
                    // becomes a delivery address.
                    adr.IsDefautLivraison = (adr == SelectedItem);
                    if (adr == SelectedItem)
                    {
                        adr.IsLivraison = true;
                    }
                }
                // Rebinds the collection so the changed delivery flags are displayed.
                var temp = Adresses; Adresses = null; Adresses = temp;
            }
        }
    }
}
